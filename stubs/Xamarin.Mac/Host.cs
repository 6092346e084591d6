// Stand-in for the Cocoa run time: launch from Info.plist and the main storyboard, the main loop, windows, alerts and panels.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using AppKit;
using Foundation;

namespace Xamarin.Mac
{
    // The main thread's queue: work posted from any thread, and the console's command lines.
    internal static class MainLoop
    {
        static readonly BlockingCollection<object> work = new BlockingCollection<object>();
        static readonly BlockingCollection<object> commands = new BlockingCollection<object>();
        static readonly object endOfInput = new object();
        static int mainThread;

        public static void Post(Action action) => work.Add(action);

        // Runs the action on the main thread and waits for it.
        public static void Invoke(Action action)
        {
            if (Thread.CurrentThread.ManagedThreadId == mainThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(new Action(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                }));
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        // Makes this thread the main thread; standard input is read on a thread of its own.
        public static void Start()
        {
            mainThread = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    commands.Add(line);
                commands.Add(endOfInput);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        // Runs posted work until the next command line comes; null at the end of input.
        public static string NextCommand()
        {
            while (true)
            {
                BlockingCollection<object>.TakeFromAny(new[] { work, commands }, out var item);
                if (item is Action action)
                    Run(action);
                else
                    return item == endOfInput ? null : (string)item;
            }
        }

        // Runs posted work until done() holds or the time is up.
        public static bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!done())
            {
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                    return false;
                if (work.TryTake(out var item, left < TimeSpan.FromMilliseconds(100) ? left : TimeSpan.FromMilliseconds(100)))
                    Run((Action)item);
            }
            return true;
        }

        // An exception escaping main-thread work is printed, and the loop goes on.
        public static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Host.Print("EXCEPTION " + e.GetType().Name + ": " + Host.OneLine(e.Message + " " + e.StackTrace?.Split('\n')[0].Trim()));
            }
        }

        // So that BackgroundWorker events and awaits started on the main thread come back to it.
        class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    // Windows on screen, the answers the user gave ahead, and what is printed.
    internal static class Host
    {
        static readonly object printLock = new object();
        internal static readonly List<NSWindow> Windows = new List<NSWindow>();
        internal static readonly Queue<nint> Answers = new Queue<nint>();
        internal static readonly Queue<string[]> OpenAnswers = new Queue<string[]>();

        public static void Print(string line)
        {
            lock (printLock)
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
        }

        public static string OneLine(string text) => (text ?? "").Replace("\r", "").Replace("\n", "\\n");

        public static NSWindow FrontWindow => Windows.LastOrDefault();

        // "<kind> <controller class>: <title>", as the WINDOW lines show a window.
        public static string Describe(NSWindow window)
        {
            var controller = window.ContentViewController;
            return window.Kind + " " + (controller != null ? controller.GetType().Name : "NSWindow") + ": " + OneLine(window.Title);
        }

        // What Cocoa does at launch: Info.plist names the main storyboard; its application scene
        // gives the delegate, its initial controller the main window.
        public static void Launch(string[] args)
        {
            MainLoop.Start();
            var plist = XDocument.Load(Path.Combine(NSBundle.MainBundle.ResourcePath, "Info.plist"));
            var key = plist.Descendants("key").First(k => k.Value == "NSMainStoryboardFile");
            var storyboard = NSStoryboard.FromName(((XElement)key.NextNode).Value, null);
            storyboard.Loaded.LoadApplicationScene();
            var app = NSApplication.SharedApplication;
            Show(((NSWindowController)storyboard.InstantiateInitialController()).Window, "main");
            app.Delegate?.DidFinishLaunching(new NSNotification("NSApplicationDidFinishLaunchingNotification", app));
            string line;
            while ((line = MainLoop.NextCommand()) != null)
                MainLoop.Run(() => CommandConsole.Run(line));
            Print("END");
            Environment.Exit(0);
        }

        public static void Show(NSWindow window, string kind)
        {
            if (window.Visible)
                return;
            window.Kind = kind;
            var controller = window.ContentViewController;
            controller?.ViewWillAppear();
            window.Visible = true;
            Windows.Add(window);
            Print("WINDOW OPEN " + Describe(window));
            controller?.ViewDidAppear();
        }

        public static void Close(NSWindow window)
        {
            if (!window.Visible)
                return;
            window.Visible = false;
            Windows.Remove(window);
            Print("WINDOW CLOSE " + Describe(window));
            var controller = window.ContentViewController;
            controller?.ViewWillDisappear();
            (window.Delegate as NSWindowDelegate)?.WillClose(new NSNotification("NSWindowWillCloseNotification", window));
        }

        // A controller presented in a window of its own: modal window or sheet.
        public static void Present(NSViewController controller, string kind)
        {
            var window = new NSWindow { ContentViewController = controller, Title = controller.Title ?? "" };
            Show(window, kind);
        }

        // Prints the alert with the answer it gets: the next "answer N", else the first button (1000).
        public static nint Alert(NSAlert alert, string kind, List<string> buttons)
        {
            nint answer;
            lock (Answers)
                answer = Answers.Count > 0 ? Answers.Dequeue() : 1000;
            Print(kind + " " + alert.AlertStyle + ": " + OneLine(alert.MessageText) + " | " + OneLine(alert.InformativeText)
                + " [" + string.Join("|", buttons.Count > 0 ? buttons : new List<string> { "OK" }) + "] -> " + answer);
            return answer;
        }

        // The paths of the next "open", or null for "cancel-open" or none given.
        public static string[] TakeOpenAnswer()
        {
            lock (OpenAnswers)
                return OpenAnswers.Count > 0 ? OpenAnswers.Dequeue() : null;
        }

        public static void Exit()
        {
            var app = NSApplication.SharedApplication;
            app.Delegate?.WillTerminate(new NSNotification("NSApplicationWillTerminateNotification", app));
            Print("TERMINATE");
            Environment.Exit(0);
        }
    }
}
