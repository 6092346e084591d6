/*
 * Drives pages 1 and 2 of the program through ProgramRunner and asserts on the lines it prints for
 * tables, alerts and waits. Each test has its own runner and so its own home, and Mailbox and
 * Folder build the inputs inside it. Tree rows print as "ROW table index Llevel: [state] text",
 * where [x] is ticked, [ ] is not and [-] is partly ticked, so assertions pin both order and tick
 * state. One test also reads /proc while the program runs to see which files it holds open.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MacMBoxExport;
using Xunit;

namespace MacMBoxExport.Tests
{
    // Pages 1 and 2 of the window: the inputs list, the scan into the tree, the ticks that pick
    // what goes on to page 3.
    public class PagesTests
    {
        readonly ProgramRunner runner = new ProgramRunner();

        // An MBOX file of `count` messages in the test's home; with folders, each message carries
        // the folder header the scan reads.
        string Mailbox(string name, int count = 1, string folders = null)
        {
            // Each message is a "From " separator line, headers, a blank line and a body; with
            // count 2 and folders "Inbox,Sent" the file holds subjects s0 and s1, each with a
            // folder header ending in that text. Count 0 gives an empty file.
            var text = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                text.Append("From a@b.c Mon Jan  1 00:00:00 2024\nFrom: a@b.c\nTo: d@e.f\nSubject: s" + i + "\n");
                if (folders != null)
                    text.Append(ConstantsDll.EightSix + ": " + ConstantsDll.EightSeven + folders + "\n");
                text.Append("\nbody\n\n");
            }
            string path = Path.Combine(runner.Home, name);
            // Creates the parent so names such as "in/..." work whether or not Folder ran first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
            return path;
        }

        /// <summary>
        /// CreateDirectory does nothing if the folder exists and returns it, so this gives the full
        /// path either way.
        /// </summary>
        string Folder(string name) => Directory.CreateDirectory(Path.Combine(runner.Home, name)).FullName;

        [Fact]
        public void AddFilesListsEachMailboxOnceAndRefusesOtherFiles()
        {
            string a = Mailbox("a." + ConstantsDll.EightFive), b = Mailbox("b." + ConstantsDll.EightFive);
            File.WriteAllText(Path.Combine(runner.Home, "notes.txt"), "x");

            // a is added again in a second pass, to show that a duplicate is not listed twice.
            string output = runner.Run("open " + a + ";" + b + ";" + Path.Combine(runner.Home, "notes.txt"),
                "click Tab1AddFiles", "open " + a, "click Tab1AddFiles", "show Tab1Table");

            Assert.Contains("ALERT Warning: Invalid File | notes.txt", output);
            // Two rows in the order given, a then b: the text file was refused and the second a
            // was dropped.
            Assert.Contains("SHOW Tab1Table: 2 rows\nROW Tab1Table 0: " + a + "\nROW Tab1Table 1: " + b + "\n", output);
        }

        [Fact]
        public void AddedFolderIsScannedForItsMailboxes()
        {
            string folder = Folder("in");
            Mailbox("in/" + ConstantsDll.EightFive);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");

            // The same folder is added twice, and the table still shows one row.
            string output = runner.Run("open " + folder, "click Tab1AddFolder", "open " + folder, "click Tab1AddFolder",
                "show Tab1Table", "click NextButton", "wait Tab2WaitMessage2 complete", "show Tab2Table");

            Assert.Contains("SHOW Tab1Table: 1 rows\nROW Tab1Table 0: " + folder + "\n", output);
            // The folder is a level-1 row and its mailbox a level-2 row under it, shown by file
            // name only.
            Assert.Contains("ROW Tab2Table 1 L1: [x] " + folder + "\nROW Tab2Table 2 L2: [x] " + ConstantsDll.EightFive + "\n", output);
            Assert.DoesNotContain("No Data", output);
        }

        [Fact]
        public void TheScanLeavesNoMailboxOpen()
        {
            string a = Mailbox("a." + ConstantsDll.EightFive), folder = Folder("in"), b = Mailbox("in/" + ConstantsDll.EightFive);
            // Run on a task so the test can inspect the live process; the final wait keeps the
            // program alive after the scan.
            var run = Task.Run(() => runner.Run("open " + a, "click Tab1AddFiles", "open " + folder, "click Tab1AddFolder",
                "click NextButton", "wait Tab2WaitMessage2 complete", "wait Tab2WaitMessage2 never 4"));

            // The files the program holds open, last read while it waits after the scan.
            string[] open = null;
            while (!run.IsCompleted)
            {
                // Numeric /proc entries are process ids.
                foreach (string proc in Directory.GetDirectories("/proc").Where(d => char.IsDigit(Path.GetFileName(d)[0])))
                    try
                    {
                        // environ is NUL-separated, so the trailing \0 matches this home exactly
                        // rather than a longer path beginning with it.
                        if (File.ReadAllText(proc + "/environ").Contains("HOME=" + runner.Home + "\0"))
                            open = Directory.GetFiles(proc + "/fd").Select(fd => new FileInfo(fd).LinkTarget).ToArray();
                    }
                    catch (IOException) { }
                    catch (System.UnauthorizedAccessException) { }
                // Processes that vanish or cannot be read throw and are skipped; the loop polls
                // every 200 ms, and open keeps the last list read.
                Thread.Sleep(200);
            }

            Assert.Contains("WAIT Tab2WaitMessage2: OK File(s) scanning is complete", run.Result);
            // Fails if the program's process was never found.
            Assert.NotNull(open);
            Assert.DoesNotContain(a, open);
            Assert.DoesNotContain(b, open);
        }

        [Fact]
        public void RemoveTakesTheSelectedRowsAndRemoveAllTheRest()
        {
            string a = Mailbox("a." + ConstantsDll.EightFive), b = Mailbox("b." + ConstantsDll.EightFive);
            string folder = Folder("in");

            // Tab1Table then holds a, b and the folder, so selecting rows 0 and 2 removes a and
            // the folder and leaves b.
            string output = runner.Run("open " + a + ";" + b, "click Tab1AddFiles", "open " + folder, "click Tab1AddFolder",
                "row Tab1Table 0,2", "click Tab1Remove", "show Tab1Table", "click NextButton",
                "wait Tab2WaitMessage2 complete", "show Tab2Table", "click BackButton", "click Tab1RemoveAll",
                "show Tab1Table", "click NextButton");

            Assert.Contains("SHOW Tab1Table: 1 rows\nROW Tab1Table 0: " + b + "\n", output);
            Assert.Contains("SHOW Tab2Table: 2 rows\nROW Tab2Table 0 L0: [x] Root\nROW Tab2Table 1 L1: [x] " + b + "\n", output);
            Assert.Contains("SHOW Tab1Table: 0 rows", output);
            // After Remove All, Next finds no inputs.
            Assert.Contains("ALERT Warning: No Data Found", output);
        }

        [Fact]
        public void NextScansEachMailboxIntoTheTree()
        {
            // a holds two messages with the folder header; b holds one message without it.
            string a = Mailbox("a." + ConstantsDll.EightFive, 2, "Inbox,Sent"), b = Mailbox("b." + ConstantsDll.EightFive);

            string output = runner.Run("open " + a + ";" + b, "click Tab1AddFiles", "click NextButton",
                "wait Tab2WaitMessage2 complete", "show TabView", "show NextButton", "show Tab2Table");

            Assert.Contains("SHOW TabView: Tab2", output);
            // The newline right after Next shows there is no "(disabled)" suffix once the scan
            // completes.
            Assert.Contains("SHOW NextButton: Next\n", output);
            Assert.Contains("ROW Tab2Table 1 L1: [x] " + a + "\n", output);
            Assert.Contains("L1: [x] " + b + "\n", output);
        }

        [Fact]
        public void StopButtonEndsTheScan()
        {
            // 20000 messages keep the scan of big running long enough for Stop to land before b is
            // reached.
            string big = Mailbox("big." + ConstantsDll.EightFive, 20000, "A"), b = Mailbox("b." + ConstantsDll.EightFive);

            string output = runner.Run("open " + big + ";" + b, "click Tab1AddFiles", "click NextButton",
                "answer 1000", "click Tab2StopButton", "wait Tab2WaitMessage2 aborted", "show Tab2Table");

            Assert.Contains("WAIT Tab2WaitMessage2: OK File(s) scanning is aborted", output);
            // Only the output after the final table dump is searched, because the earlier echoed
            // commands name b too.
            Assert.DoesNotContain(b, output.Substring(output.IndexOf("SHOW Tab2Table")));
        }

        [Fact]
        public void InputsWithoutMailboxGetTheNoDataAlert()
        {
            // Count 0 gives an empty mailbox, and the folder holds only a text file, so neither
            // input yields a mailbox.
            string empty = Mailbox("empty." + ConstantsDll.EightFive, 0), folder = Folder("in");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");

            string output = runner.Run("open " + empty, "click Tab1AddFiles", "open " + folder, "click Tab1AddFolder",
                "click NextButton", "wait Tab2WaitMessage2 complete", "show NextButton");

            Assert.Contains("ALERT Critical: No Data | No valid mbox file found", output);
            Assert.Contains("SHOW NextButton: Next (disabled)", output);
        }

        [Fact]
        public void OnlyTickedMailboxesGoOnToPage3AndTheExport()
        {
            string a = Mailbox("a." + ConstantsDll.EightFive), c = Mailbox("c." + ConstantsDll.EightFive);
            string folder = Folder("in");
            string b = Mailbox("in/b" + ConstantsDll.EightFour), dest = Folder("out");

            // Rows: 0 Root, 1 a, 2 c, 3 the folder, 4 its mailbox b.
            string output = runner.Run("open " + a + ";" + c, "click Tab1AddFiles", "open " + folder, "click Tab1AddFolder",
                "click NextButton", "wait Tab2WaitMessage2 complete", "tick Tab2Table 1", "tick Tab2Table 4",
                "show Tab2Table", "click NextButton", "show TabView", "open " + dest, "click Tab3Box2DestBrowseButton",
                "click NextButton", "click NextButton", "wait StopButton " + ConstantsDll.SixThree, "show Tab4Table");

            // The ticks at rows 1 and 4 clear a and b, which start ticked; the folder shows [ ]
            // because its one mailbox is clear, and Root shows [-] because c is still ticked.
            Assert.Contains("ROW Tab2Table 0 L0: [-] Root\nROW Tab2Table 1 L1: [ ] " + a + "\nROW Tab2Table 2 L1: [x] " + c
                + "\nROW Tab2Table 3 L1: [ ] " + folder + "\nROW Tab2Table 4 L2: [ ] " + Path.GetFileName(b) + "\n", output);
            Assert.Contains("SHOW TabView: Tab3", output);
            // Only c reaches the export table.
            Assert.Contains("SHOW Tab4Table: 1 rows\nROW Tab4Table 0: " + c + " |", output);
        }

        [Fact]
        public void BackReturnsToThePageBeforeWithItsChoicesKept()
        {
            string a = Mailbox("a." + ConstantsDll.EightFive), b = Mailbox("b." + ConstantsDll.EightFive);

            string output = runner.Run("open " + a + ";" + b, "click Tab1AddFiles", "click NextButton",
                "wait Tab2WaitMessage2 complete", "tick Tab2Table 2", "click NextButton", "click BackButton",
                "show TabView", "show Tab2Table", "click BackButton", "show TabView", "show Tab1Table");

            // After Next and Back the tree keeps b unticked, and a second Back shows page 1 with
            // both inputs.
            Assert.Contains("SHOW TabView: Tab2\n> show Tab2Table\nSHOW Tab2Table: 3 rows\nROW Tab2Table 0 L0: [-] Root\nROW Tab2Table 1 L1: [x] " + a
                + "\nROW Tab2Table 2 L1: [ ] " + b + "\n", output);
            Assert.Contains("SHOW TabView: Tab1\n> show Tab1Table\nSHOW Tab1Table: 2 rows\n", output);
        }
    }
}
