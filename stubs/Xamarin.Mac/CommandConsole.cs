// Stand-in for the user: the command console read from standard input, one command a line, run on the main loop.
//
// Commands (NAME: an outlet of the front window's controller, else the title of a button in that window):
//   open PATH[;PATH...] | cancel-open   the next NSOpenPanel answers OK with these paths | Cancel (unanswered: Cancel)
//   answer N                            the next NSAlert (modal or sheet) returns N (unanswered: 1000)
//   click NAME                          press it (check box / radio change state first): its Activated event, else action, else segue
//   type NAME TEXT                      set a text field's value to the rest of the line
//   pick NAME INDEX                     select item INDEX of a pop-up button, then fire its action
//   row NAME I[,J..]                    select rows of a table view
//   tick NAME ROW                       press the check box in row ROW of a table or outline view
//   wait NAME TEXT [S]                  run posted main-thread work until NAME's text contains TEXT (default 60 s)
//   show NAME                           print NAME's text, or every row of a table or outline view
//   close | resize W H | quit           the front window's close button; set its content size; Cmd-Q
// Lines printed to standard output (one each, flushed; new lines inside texts written as \n):
//   > COMMAND                                            each command as read
//   WINDOW OPEN|CLOSE|TITLE <kind> <Controller>: <title>  kind: main, modal, sheet, window
//   WINDOW SIZE <kind> <Controller>: <title> (<w> x <h>) after resize: the content size the window took
//   ALERT <Style>: <MessageText> | <InformativeText> [<button>|<button>...] -> <answer>   (RunModal)
//   SHEET <Style>: <MessageText> | <InformativeText> [<button>|...] -> <answer>           (BeginSheet)
//   OPENPANEL OK <path>;<path>... | OPENPANEL Cancel
//   SHOW <NAME>: <text>[ [on|off|mixed]][ (disabled)][ (hidden)]
//   SHOW <NAME>: <title> (width <w>)                  a table column
//   SHOW <NAME>: <n> rows   then per row:  ROW <NAME> <i>: <cell> | <cell>...   (outline views: ROW <NAME> <i> L<level>: ...)
//                           a check box in a cell shows as [x], [ ] or [-], before the cell's texts
//   WAIT <NAME>: OK <text> | WAIT <NAME>: TIMEOUT <text>
//   EXCEPTION <Type>: <message> at <frame>               an exception escaped main-thread work or a command
//   ERROR <message>                                      the command could not be done
//   TERMINATE                                            the application terminated (quit); END: end of input
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Xamarin.Mac
{
    internal static class CommandConsole
    {
        static void Execute(string line)
        {
            line = line.TrimStart().TrimEnd('\r');
            if (line.Trim().Length == 0 || line.StartsWith("#"))
                return;
            Host.Print("> " + line);
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1);
            // A name of spaces only (a button titled " ") is kept as written.
            rest = rest.Trim().Length > 0 ? rest.Trim() : rest;
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var window = Host.FrontWindow;
            switch (verb)
            {
                case "open":
                    lock (Host.OpenAnswers)
                        Host.OpenAnswers.Enqueue(rest.Split(';', StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "cancel-open":
                    lock (Host.OpenAnswers)
                        Host.OpenAnswers.Enqueue(null);
                    break;
                case "answer":
                    lock (Host.Answers)
                        Host.Answers.Enqueue((nint)long.Parse(rest));
                    break;
                case "click":
                    Usable<NSControl>(rest).PerformClick(null);
                    break;
                case "type":
                    var field = Find(args[0]);
                    var text = rest.Substring(args[0].Length).Trim();
                    if (field is NSTextView textView)
                        textView.Value = text;
                    else
                        Usable<NSControl>(args[0]).StringValue = text;
                    break;
                case "pick":
                    var popUp = Usable<NSPopUpButton>(args[0]);
                    var index = int.Parse(args[1]);
                    if (index < 0 || index >= popUp.ItemCount)
                        throw new ConsoleError(args[0] + " has no item " + index);
                    popUp.SelectItem(index);
                    popUp.SendAction();
                    break;
                case "row":
                    Find<NSTableView>(args[0]).SelectRows(args[1].Split(',').Select(i => nuint.Parse(i)));
                    break;
                case "tick":
                    var table = Find<NSTableView>(args[0]);
                    var row = int.Parse(args[1]);
                    if (row < 0 || row >= table.Rows.Count)
                        throw new ConsoleError(args[0] + " has no row " + row);
                    var box = table.Rows[row].Cells.SelectMany(Tree).OfType<NSButton>().FirstOrDefault(b => b.IsCheckBox)
                        ?? throw new ConsoleError("row " + row + " of " + args[0] + " has no check box");
                    box.PerformClick(null);
                    break;
                case "wait":
                    var target = Find(args[0]);
                    var words = args.Skip(1).ToList();
                    var seconds = 60.0;
                    if (words.Count > 1 && double.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s))
                    {
                        seconds = s;
                        words.RemoveAt(words.Count - 1);
                    }
                    var wanted = string.Join(" ", words);
                    var ok = MainLoop.RunUntil(() => Text(target).Contains(wanted), TimeSpan.FromSeconds(seconds));
                    Host.Print("WAIT " + args[0] + ": " + (ok ? "OK " : "TIMEOUT ") + Host.OneLine(Text(target)));
                    break;
                case "show":
                    Show(rest, Find(rest));
                    break;
                case "close":
                    if (window == null)
                        throw new ConsoleError("no window");
                    if (!window.StandardWindowButton(NSWindowButton.CloseButton).Enabled)
                        throw new ConsoleError("the close button is disabled");
                    window.PerformClose(null);
                    break;
                case "resize":
                    if (window == null)
                        throw new ConsoleError("no window");
                    // As a user's drag, the size stops at the window's minimum content size.
                    window.SetContentSize(new CGSize(Math.Max(double.Parse(args[0], CultureInfo.InvariantCulture), window.ContentMinSize.Width),
                        Math.Max(double.Parse(args[1], CultureInfo.InvariantCulture), window.ContentMinSize.Height)));
                    var content = window.ContentRectFor(window.Frame);
                    Host.Print("WINDOW SIZE " + Host.Describe(window) + " (" + Number(content.Width) + " x " + Number(content.Height) + ")");
                    break;
                case "quit":
                    NSApplication.SharedApplication.Terminate(null);
                    break;
                default:
                    throw new ConsoleError("unknown command " + verb);
            }
        }

        class ConsoleError : Exception
        {
            public ConsoleError(string message) : base(message)
            {
            }
        }

        // Runs a command, printing ERROR when it can't be done.
        public static void Run(string line)
        {
            try
            {
                Execute(line);
            }
            catch (ConsoleError e)
            {
                Host.Print("ERROR " + e.Message);
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                Host.Print("ERROR missing or bad arguments: " + line.Trim());
            }
        }

        // The outlet of the front controller, else a button with this title in the front window.
        static object Find(string name)
        {
            var window = Host.FrontWindow ?? throw new ConsoleError("no window");
            for (var type = window.ContentViewController?.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                var property = type.GetProperty(name, flags);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property.GetValue(window.ContentViewController) ?? throw new ConsoleError(name + " is not connected");
                var field = type.GetField(name, flags);
                if (field != null)
                    return field.GetValue(window.ContentViewController) ?? throw new ConsoleError(name + " is not connected");
            }
            var buttons = Tree(window.ContentView).OfType<NSButton>().Where(b => b.Title == name).OrderBy(b => b.Hidden).ToList();
            return buttons.FirstOrDefault() ?? throw new ConsoleError("no " + name + " in the front window");
        }

        static T Find<T>(string name) where T : class => Find(name) as T ?? throw new ConsoleError(name + " is not a " + typeof(T).Name);

        static T Usable<T>(string name) where T : NSControl
        {
            var control = Find<T>(name);
            if (control.Hidden || !control.Enabled)
                throw new ConsoleError(name + " is " + (control.Hidden ? "hidden" : "disabled"));
            return control;
        }

        static IEnumerable<NSView> Tree(NSView view) => view == null ? new NSView[0] : new[] { view }.Concat(view.Subviews.SelectMany(Tree));

        static void Show(string name, object target)
        {
            if (target is NSTableView table)
            {
                Host.Print("SHOW " + name + ": " + table.Rows.Count + " rows");
                for (var i = 0; i < table.Rows.Count; i++)
                    Host.Print("ROW " + name + " " + i + (table is NSOutlineView ? " L" + table.Rows[i].Level : "") + ": " + RowText(table.Rows[i]));
                return;
            }
            var text = Text(target);
            if (target is NSButton button && button.IsCheckBox)
                text += button.State == NSCellStateValue.On ? " [on]" : button.State == NSCellStateValue.Off ? " [off]" : " [mixed]";
            if (target is NSControl control && !control.Enabled)
                text += " (disabled)";
            if (target is NSView view && view.Hidden)
                text += " (hidden)";
            Host.Print("SHOW " + name + ": " + Host.OneLine(text));
        }

        static string RowText(TableRow row) => string.Join(" | ", row.Cells.Select(CellText));

        // What a user reads from a control.
        static string Text(object target)
        {
            switch (target)
            {
                case NSTableView table:
                    return string.Join("\n", table.Rows.Select(RowText));
                case NSControl control:
                    return control.TitleText;
                case NSTextView textView:
                    return textView.Value;
                case NSProgressIndicator progress:
                    return progress.DoubleValue.ToString(CultureInfo.InvariantCulture);
                case NSTabView tabView:
                    return tabView.Selected?.Label ?? "";
                case NSTabViewItem item:
                    return item.Label + (item.TabView?.Selected == item ? " (selected)" : "");
                case NSBox box:
                    return box.Title ?? "";
                case NSTableColumn column:
                    return column.Title + " (width " + Number(column.Width) + ")";
                default:
                    return target is NSView ? "" : target?.ToString() ?? "";
            }
        }

        static string Number(double value) => value.ToString(CultureInfo.InvariantCulture);

        // A cell view's check boxes first, then its texts.
        static string CellText(NSView view)
        {
            if (view is NSButton box && box.IsCheckBox)
                return (box.State == NSCellStateValue.On ? "[x]" : box.State == NSCellStateValue.Off ? "[ ]" : "[-]") + (box.Title.Length > 0 ? " " + box.Title : "");
            if (view is NSControl control)
                return control.TitleText;
            if (view == null)
                return "";
            var parts = view.Subviews.OrderBy(v => v is NSButton b && b.IsCheckBox ? 0 : 1).Select(CellText).Where(t => t.Length > 0);
            return string.Join(" ", parts);
        }
    }
}
