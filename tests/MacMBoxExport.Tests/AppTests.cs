/*
 * Runs the program through ProgramRunner with scripted commands (click, open, wait, show, answer,
 * resize, quit, close) and checks the text transcript it returns. Where the program hands an
 * address or path to the system, a recording shell script takes the place of xdg-open, and the
 * tests read back what it logged. The tests cover the help, support, buy and log buttons and menu
 * items, a full mailbox export ending in its completion alert, the About dialog, the quit and
 * close confirmations, and how the table columns follow a window resize.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MacMBoxExport;
using Xunit;

namespace MacMBoxExport.Tests
{
    public class AppTests
    {
        // Puts a recording stand-in for the system's opener (.NET on Linux hands URLs and files to
        // xdg-open) on the program's PATH; returns the file it writes each argument to.
        static string RecordOpener(ProgramRunner runner)
        {
            // Both files sit under the runner's own home, so each test gets its own log.
            string bin = Path.Combine(runner.Home, "bin"), log = Path.Combine(runner.Home, "opened.txt");
            Directory.CreateDirectory(bin);
            string script = Path.Combine(bin, "xdg-open");
            // The script appends its first argument as one line per call, so the line count equals
            // the number of opens.
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" >> \"" + log + "\"\n");
            // The script won't run without the execute bit; File.SetUnixFileMode throws on
            // Windows, so these tests need a Unix-like system.
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            runner.PathPrefix = bin;
            return log;
        }

        // The opener runs beside the program, so its lines may come a little after the program ends.
        static string[] Opened(string log, int count)
        {
            // Polls at most 100 times, 100 ms apart (about 10 s), then returns whatever is logged
            // even if it has fewer than count lines.
            for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < count); i++)
                Thread.Sleep(100);
            // Lines are sorted so the comparison doesn't depend on which opener finished first; a
            // missing log gives an empty array, so the assertions fail rather than throw.
            return File.Exists(log) ? File.ReadAllLines(log).OrderBy(l => l).ToArray() : new string[0];
        }

        [Fact]
        public void HelpSupportBuyAndTheLogButtonsHandTheirAddressesToTheSystemOpener()
        {
            var runner = new ProgramRunner();
            string log = RecordOpener(runner);
            // The log buttons need an existing file to hand on, so the saving log is created in
            // the product folder on the runner's desktop first.
            string savingLog = runner.Desktop + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/SavingLog.txt";
            Directory.CreateDirectory(Path.GetDirectoryName(savingLog));
            File.WriteAllText(savingLog, "log");
            string[] menu = ConstantsDll.titles;

            // Five buttons and then four menu items; titles[2] is left out because it opens the
            // About dialog (see the About test).
            string output = runner.Run("click Help", "click Support", "click Buy", "click Reports", "click  ",
                "click " + menu[0], "click " + menu[1], "click " + menu[3], "click " + menu[4]);

            // One entry per click in the same order: the Reports button, the button titled with a
            // single space and menu item 4 all open the saving log.
            var expected = new[] { ConstantsDll.HELPURL, ConstantsDll.SUPPORTURL, ConstantsDll.BUYURL, savingLog, savingLog,
                ConstantsDll.HELPURL, ConstantsDll.SUPPORTURL, ConstantsDll.BUYURL, savingLog }.OrderBy(l => l);
            Assert.Equal(expected, Opened(log, 9));
            Assert.DoesNotContain("ALERT", output);
            Assert.DoesNotContain("EXCEPTION", output);
        }

        [Fact]
        public void TheCompletionAlertsOkOpensTheReportAndTheOutputFolder()
        {
            var runner = new ProgramRunner();
            string log = RecordOpener(runner);
            string mailbox = Path.Combine(runner.Home, "a." + ConstantsDll.EightFive), dest = Path.Combine(runner.Home, "out");
            // A single-message mbox: the "From " separator line, two headers, a blank line and a
            // one-line body.
            File.WriteAllText(mailbox, "From a@b.c Mon Jan  1 00:00:00 2024\nFrom: a@b.c\nSubject: Hi\n\nHello\n");
            Directory.CreateDirectory(dest);

            // Adds the mailbox, moves on, waits for the export to complete, picks the destination
            // folder, steps twice more, then waits until StopButton shows ConstantsDll.SixThree.
            string output = runner.Run("open " + mailbox, "click Tab1AddFiles", "click NextButton", "wait Tab2WaitMessage2 complete",
                "click NextButton", "open " + dest, "click Tab3Box2DestBrowseButton", "click NextButton", "click NextButton",
                "wait StopButton " + ConstantsDll.SixThree);

            // With no answer queued, the alert got 1000, its first button (Ok), as in the quit
            // test below.
            Assert.Contains("[Ok|Cancel] -> 1000", output);
            string[] opened = Opened(log, 2);
            Assert.Equal(2, opened.Length);
            Assert.Contains(runner.Desktop + "/" + ConstantsDll.PRODUCTROOTDIR + "/" + ConstantsDll.PRODUCTNAMEDIR + "/" + ConstantsDll.FourNine, opened);
            // The second open is a folder created inside dest, not dest itself.
            Assert.Contains(opened, path => path.StartsWith(dest + "/") && Directory.Exists(path));
        }

        [Fact]
        public void AboutNamesTheTrialEditionAndItsLinksAndOkWork()
        {
            var runner = new ProgramRunner();
            string log = RecordOpener(runner);

            string output = runner.Run("click About us", "show Text3", "click Website", "click Support", "click Sales", "click OK",
                "click " + ConstantsDll.titles[2], "show Text3", "click OK", "show ActLic");

            // The dialog is opened twice, by the About us button and by menu item 2, and both
            // times Text3 shows the demo product name and OK closes it.
            Assert.Equal(2, Regex.Matches(output, "WINDOW OPEN modal AboutUsDlg").Count);
            Assert.Equal(2, Regex.Matches(output, "SHOW Text3: " + ConstantsDll.PRODUCTNAMEDEMO + "\n").Count);
            Assert.Equal(2, Regex.Matches(output, "WINDOW CLOSE modal AboutUsDlg").Count);
            Assert.Contains("SHOW ActLic", output);
            Assert.Equal(new[] { ConstantsDll.WEBSITEURL, ConstantsDll.SUPPORTURL, ConstantsDll.BUYURL }.OrderBy(l => l), Opened(log, 3));
        }

        [Fact]
        public void QuitAndTheCloseButtonAskAndOnlyExitOrYesEndTheProgram()
        {
            string quit = new ProgramRunner().Run("quit", "show ActLic", "answer 1001", "quit", "show ActLic");
            // The first quit gets the default 1000 (No), so the program carries on and answers the
            // next show. "answer 1001" makes the second quit pick Exit, which terminates, so the
            // last show never runs and only one echo is found.
            Assert.Matches("SHEET Warning: Exit Application \\|[^\n]*\\[No\\|Exit\\] -> 1000\n> show ActLic\nSHOW ActLic", quit);
            Assert.Matches("\\[No\\|Exit\\] -> 1001\nTERMINATE\n", quit);
            Assert.Single(Regex.Matches(quit, "> show ActLic"));

            // After Yes the window goes and the view's disappearance ends the process (killed).
            string close = new ProgramRunner().Run("close", "show ActLic", "answer 1001", "close", "show ActLic");
            // Close asks with a critical alert and No/Yes buttons rather than a sheet with
            // No/Exit.
            Assert.Matches("ALERT Critical: Exit Application \\|[^\n]*\\[No\\|Yes\\] -> 1000\n> show ActLic\nSHOW ActLic", close);
            Assert.Matches("\\[No\\|Yes\\] -> 1001\nWINDOW CLOSE main ViewController", close);
            Assert.Single(Regex.Matches(close, "> show ActLic"));
        }

        [Fact]
        public void ResizingFitsThePage5ColumnsToTheWidthAndKeepsTheMinimumSize()
        {
            var columns = new[] { "Tab4TableColumn1", "Tab4TableColumn2", "Tab4TableColumn3", "Tab4TableColumn4" };
            var show = columns.Select(c => "show " + c).ToArray();
            string output = new ProgramRunner().Run(show.Concat(new[] { "resize 1000 700" }).Concat(show)
                .Concat(new[] { "resize 500 400" }).Concat(show).ToArray());

            // Each show prints a column's width; three rounds of four columns give 12 values.
            var widths = Regex.Matches(output, "SHOW Tab4TableColumn\\d: [^\n]*\\(width ([0-9.]+)\\)")
                .Select(m => double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(12, widths.Length);
            double before = widths.Take(4).Sum(), wide = widths.Skip(4).Take(4).Sum(), back = widths.Skip(8).Sum();
            // Widening the window from its starting 734-point width to 1000 adds 1000 − 734 = 266
            // points, all of it across these four columns (checked to 3 decimals).
            Assert.Equal(before + 1000 - 734, wide, 3);
            // Asking for 500 × 400 leaves the window at its minimum of 734 × 595, so the widths
            // return to their first sum.
            Assert.Contains("WINDOW SIZE main ViewController: " + ConstantsDll.PRODUCTNAMEDEMO + " (734 x 595)", output);
            Assert.Equal(before, back, 3);
        }
    }
}
