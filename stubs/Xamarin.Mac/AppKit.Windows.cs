// Stand-in for AppKit's application, windows, view controllers, storyboards, alerts and panels: it prints what would be shown and takes the user's answers from the command console.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using Xamarin.Mac;

namespace AppKit
{
    public enum NSApplicationTerminateReply : ulong { Cancel = 0, Now = 1, Later = 2 }
    public enum NSWindowButton : ulong { CloseButton = 0, MiniaturizeButton = 1, ZoomButton = 2 }
    public enum NSWindowOrderingMode : long { Below = -1, Out = 0, Above = 1 }
    public enum NSAlertStyle : ulong { Warning = 0, Informational = 1, Critical = 2 }

    [Flags]
    public enum NSWindowStyle : ulong { Borderless = 0, Titled = 1, Closable = 2, Miniaturizable = 4, Resizable = 8 }

    public class NSColor : NSObject
    {
        NSColor(double r, double g, double b, double alpha = 1)
        {
            CGColor = new CGColor(r, g, b, alpha);
        }

        public CGColor CGColor { get; }

        public static NSColor FromRgb(int red, int green, int blue) => new NSColor(red / 255.0, green / 255.0, blue / 255.0);

        public static NSColor Black => new NSColor(0, 0, 0);
        public static NSColor White => new NSColor(1, 1, 1);
        public static NSColor Red => new NSColor(1, 0, 0);
        public static NSColor LightGray => new NSColor(2 / 3.0, 2 / 3.0, 2 / 3.0);
        public static NSColor Clear => new NSColor(0, 0, 0, 0);
        /// <summary>
        /// Label and DisabledControlText are fixed opaque colors here, while AppKit's system colors
        /// change with the appearance, as in dark mode.
        /// </summary>
        public static NSColor Label => Black;
        public static NSColor DisabledControlText => LightGray;
    }

    public class NSFont : NSObject
    {
        NSFont(nfloat size)
        {
            PointSize = size;
        }

        public nfloat PointSize { get; }

        public static NSFont SystemFontOfSize(nfloat size) => new NSFont(size);
        /// <summary>
        /// Each font records only its size; bold and fixed-pitch fonts are not told apart from the
        /// system font.
        /// </summary>
        public static NSFont BoldSystemFontOfSize(nfloat size) => new NSFont(size);
        public static NSFont UserFixedPitchFontOfSize(nfloat size) => new NSFont(size);
    }

    public enum NSImageName
    {
        Caution, Computer, DotMac, Info, InfoTemplate, StatusAvailable, StatusUnavailable, StopProgressFreestandingTemplate
    }

    public class NSImage : NSObject
    {
        public NSImage(string path)
        {
            Name = path;
        }

        public string Name { get; }

        /// <summary>
        /// An image is made for any name or path without loading anything, where AppKit gives null
        /// when no such image is found.
        /// </summary>
        public static NSImage ImageNamed(string name) => new NSImage(name);

        public static NSImage ImageNamed(NSImageName name) => new NSImage(name.ToString());
    }

    public class NSScreen : NSObject
    {
        public static NSScreen MainScreen { get; } = new NSScreen();

        /// <summary>
        /// A fixed rectangle, not the real screen less menu bar and Dock as in AppKit.
        /// </summary>
        public CGRect VisibleFrame => new CGRect(0, 0, 1440, 875);
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification)
        {
        }

        public virtual void WillTerminate(NSNotification notification)
        {
        }

        public virtual NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender) => NSApplicationTerminateReply.Now;
    }

    public class NSApplication : NSObject
    {
        public static NSApplication SharedApplication { get; } = new NSApplication();

        public NSApplicationDelegate Delegate { get; set; }

        public NSWindow MainWindow => Host.Windows.FirstOrDefault(w => w.Kind == "main");

        public static void Init()
        {
        }

        public static void Main(string[] args) => Host.Launch(args);

        // Presenting a modal window does not block here, so there is no modal loop to stop; the
        // window stays until its controller closes it.
        public void StopModal()
        {
        }

        public void Terminate(NSObject sender)
        {
            // A Later reply keeps the application running as Cancel does; AppKit waits for
            // ReplyToApplicationShouldTerminate.
            var reply = Delegate?.ApplicationShouldTerminate(this) ?? NSApplicationTerminateReply.Now;
            if (reply == NSApplicationTerminateReply.Now)
                Host.Exit();
        }
    }

    public class NSWindowDelegate : NSObject, INSWindowDelegate
    {
        public virtual bool WindowShouldClose(NSObject sender) => true;

        public virtual void WillClose(NSNotification notification)
        {
        }

        public virtual void DidResize(NSNotification notification)
        {
        }
    }

    public interface INSWindowDelegate
    {
    }

    public class NSWindow : NSObject
    {
        string title = "";
        NSView contentView;
        NSViewController contentViewController;
        readonly Dictionary<NSWindowButton, NSButton> standardButtons = new Dictionary<NSWindowButton, NSButton>();

        public NSWindow()
        {
            ContentView = new NSView(new CGRect(0, 0, 480, 270));
        }

        // How the window was shown: main, modal, sheet or window.
        internal string Kind { get; set; } = "window";
        internal bool Visible { get; set; }

        public INSWindowDelegate Delegate { get; set; }
        public CGRect Frame { get; private set; } = new CGRect(200, 200, 480, 292);
        public CGSize ContentMinSize { get; set; }
        public NSWindowStyle StyleMask { get; set; } = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable;
        public NSScreen Screen => NSScreen.MainScreen;

        public string Title
        {
            get => title;
            set
            {
                title = value ?? "";
                if (Visible)
                    Host.Print("WINDOW TITLE " + Host.Describe(this));
            }
        }

        public NSView ContentView
        {
            get => contentView;
            set
            {
                if (contentView != null)
                    contentView.OwnerWindow = null;
                contentView = value;
                value.OwnerWindow = this;
                SetContentSize(value.Frame.Size);
            }
        }

        public NSViewController ContentViewController
        {
            get => contentViewController;
            set
            {
                contentViewController = value;
                ContentView = value.View;
            }
        }

        public NSButton StandardWindowButton(NSWindowButton button)
        {
            if (!standardButtons.TryGetValue(button, out var b))
                standardButtons[button] = b = new NSButton { Title = button.ToString() };
            return b;
        }

        /// <summary>
        /// A 22-point title bar is taken off whatever StyleMask holds, even Borderless, where
        /// AppKit derives the content rectangle from the style mask.
        /// </summary>
        public CGRect ContentRectFor(CGRect frame) => new CGRect(frame.X, frame.Y, frame.Width, frame.Height - 22);

        public void SetContentSize(CGSize size) => SetFrame(new CGRect(Frame.X, Frame.Y, size.Width, size.Height + 22), true, false);

        // The content view follows the frame, and the delegate hears of the resize.
        public void SetFrame(CGRect frame, bool display, bool animate)
        {
            // DidResize is called on every call, even at an unchanged size, with nothing posted to
            // the notification center; AppKit posts the resize notification only when the size
            // changes.
            Frame = frame;
            contentView?.SetFrameSize(ContentRectFor(frame).Size);
            contentView?.LayoutSubtreeIfNeeded();
            (Delegate as NSWindowDelegate)?.DidResize(new NSNotification("NSWindowDidResizeNotification", this));
        }

        // The close button: the delegate may refuse.
        public void PerformClose(NSObject sender)
        {
            if (!StandardWindowButton(NSWindowButton.CloseButton).Enabled)
                return;
            if (Delegate is NSWindowDelegate d && !d.WindowShouldClose(this))
                return;
            Close();
        }

        public void Close() => Host.Close(this);
    }

    public class NSWindowController : NSObject
    {
        public NSWindow Window { get; set; }
    }

    public class NSStoryboardSegue : NSObject
    {
        public NSStoryboardSegue(string identifier, NSObject destination)
        {
            Identifier = identifier;
            DestinationController = destination;
        }

        public string Identifier { get; }
        public NSObject DestinationController { get; }
    }

    public class NSStoryboard : NSObject
    {
        internal Storyboard Loaded { get; }

        NSStoryboard(Storyboard loaded)
        {
            Loaded = loaded;
        }

        public static NSStoryboard FromName(string name, NSBundle bundle) => new NSStoryboard(Storyboard.Load(name));

        public NSObject InstantiateInitialController() => Loaded.InstantiateInitial();

        public NSObject InstantiateControllerWithIdentifier(string identifier) => Loaded.InstantiateById(identifier);
    }

    public class NSViewController : NSObject
    {
        NSView view;
        bool viewLoaded;

        public NSViewController()
        {
        }

        protected NSViewController(IntPtr handle) : base(handle)
        {
        }

        public string Title { get; set; }
        public CGSize PreferredContentSize { get; set; }
        public virtual NSObject RepresentedObject { get; set; }

        // The view loads on first use: from the storyboard, or LoadView. ViewDidLoad follows.
        public NSView View
        {
            get
            {
                if (!viewLoaded)
                {
                    viewLoaded = true;
                    if (view == null)
                        LoadView();
                    view ??= new NSView();
                    ViewDidLoad();
                }
                return view;
            }
            set => view = value;
        }

        public virtual void LoadView()
        {
        }

        public virtual void ViewDidLoad()
        {
        }

        public virtual void ViewWillAppear()
        {
        }

        public virtual void ViewDidAppear()
        {
        }

        public virtual void ViewWillDisappear()
        {
        }

        public virtual void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
        }

        public void PresentViewControllerAsModalWindow(NSViewController controller) => Host.Present(controller, "modal");

        public void PresentViewControllerAsSheet(NSViewController controller) => Host.Present(controller, "sheet");

        public void DismissViewController(NSViewController controller) => controller.View.Window?.Close();
    }

    public class NSAlert : NSObject
    {
        readonly List<string> buttons = new List<string>();

        public NSAlertStyle AlertStyle { get; set; }
        public string MessageText { get; set; } = "";
        public string InformativeText { get; set; } = "";
        public NSImage Icon { get; set; }

        public NSButton AddButton(string title)
        {
            buttons.Add(title);
            // The button returned is not tied to the alert, so changes to it never reach what
            // RunModal shows.
            return new NSButton { Title = title };
        }

        public nint RunModal() => Host.Alert(this, "ALERT", buttons);

        // The answer goes to the handler on the next turn of the main loop, as when the sheet ends.
        public void BeginSheet(NSWindow window, Action<nint> handler)
        {
            var answer = Host.Alert(this, "SHEET", buttons);
            MainLoop.Post(() => handler?.Invoke(answer));
        }
    }

    public class NSOpenPanel : NSObject
    {
        public static NSOpenPanel OpenPanel => new NSOpenPanel();

        public bool CanChooseFiles { get; set; } = true;
        public bool CanChooseDirectories { get; set; }
        public bool AllowsMultipleSelection { get; set; }
        public NSUrl Url => Urls.FirstOrDefault();
        public NSUrl[] Urls { get; private set; } = new NSUrl[0];

        // OK (1) with the paths of the console's last "open", or Cancel (0).
        public nint RunModal()
        {
            var paths = Host.TakeOpenAnswer();
            Urls = (paths ?? new string[0]).Select(p => new NSUrl(p)).ToArray();
            Host.Print("OPENPANEL " + (paths == null ? "Cancel" : "OK " + string.Join(";", paths)));
            return paths == null ? 0 : 1;
        }
    }

    public class NSPasteboard : NSObject
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static readonly string NSPasteboardTypeString = "public.utf8-plain-text";

        /// <summary>
        /// Strings set here stay in this object and never reach the system pasteboard.
        /// </summary>
        public static NSPasteboard GeneralPasteboard { get; } = new NSPasteboard();

        /// <summary>
        /// Always returns 0 here, where AppKit returns the pasteboard's new change count.
        /// </summary>
        public nint DeclareTypes(string[] types, NSObject owner)
        {
            values.Clear();
            return 0;
        }

        public bool SetStringForType(string value, string type)
        {
            values[type] = value;
            return true;
        }
    }
}
