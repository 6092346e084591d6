/*
 * Exports hand-made mailboxes through the full window flow with different filter settings on page
 * Tab31, then checks which messages come out as PDFs by their file names. Message builds one mbox
 * entry. Attached supplies a multipart head whose attachment body and closing boundary the caller
 * appends. Export reuses the ExportTests command list and splices the Tab31 clicks in before its
 * last Next click.
 */
using System.IO;
using System.Linq;
using MacMBoxExport;
using Xunit;

namespace MacMBoxExport.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// The constant ends right after the attachment's headers and blank line, so the caller's
        /// text becomes the content of notes.txt and must end with --B--.
        /// </summary>
        const string Attached = "MIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"B\"\n\n--B\nContent-Type: text/plain\n\nBody\n"
            + "--B\nContent-Type: text/plain; name=\"notes.txt\"\nContent-Disposition: attachment; filename=\"notes.txt\"\n\n";

        static string Message(string from, string to, string subject, string rest = "Content-Type: text/plain\n\nBody\n")
        {
            // All messages share the envelope line and the Date, so only From, To, Subject and
            // rest tell them apart; rest defaults to a plain-text body.
            return "From sender@example.com Mon Mar  4 10:00:00 2024\nFrom: " + from + "\nTo: " + to + "\nSubject: " + subject
                + "\nDate: Mon, 04 Mar 2024 10:00:00 +0000\n" + rest + "\n";
        }

        // Writes the mailbox, exports it with the filter page (Tab31) set by the commands given, returns the PDF names.
        static string[] Export(ProgramRunner runner, string[] messages, params string[] tab31)
        {
            string dir = Path.Combine(runner.Home, "mail");
            Directory.CreateDirectory(dir);
            string mailbox = Path.Combine(dir, "box" + ConstantsDll.EightFive);
            File.WriteAllText(mailbox, string.Concat(messages));
            var commands = ExportTests.Export(mailbox).ToList();
            // LastIndexOf puts the Tab31 clicks before the Next click that comes just before the
            // wait on StopButton.
            commands.InsertRange(commands.LastIndexOf("click NextButton"), tab31);
            // The row must count every message as found, whatever the filters keep.
            Assert.Contains("ROW Tab4Table 0: " + mailbox + " | " + messages.Length + " | ", runner.Run(commands.ToArray()));
            return ExportTests.Pdfs(runner).Select(Path.GetFileName).ToArray();
        }

        [Fact]
        public void ALaterMessageEqualInTheChosenFieldsIsSkippedAsADuplicate()
        {
            var runner = new ProgramRunner();
            string[] pdfs = Export(runner, new[]
            {
                Message("Alice <alice@example.com>", "bob@example.com", "One", Attached + "Words A\n--B--\n"),
                Message("Alice <alice@example.com>", "bob@example.com", "Two", Attached + "Words B\n--B--\n"),
                Message("Alice <alice@example.com>", "carol@example.com", "Three", Attached + "Words A\n--B--\n")
            }, "click Tab31MainSetting", "click Tab31From", "click Tab31Att");

            // Duplicates are judged on From and the attachment only. Three repeats the sender and
            // attachment text of One and is skipped even though its To differs; Two is kept
            // because its attachment text differs.
            Assert.Equal(new[] { "One-04_03_2024.pdf", "Two-04_03_2024.pdf" }, pdfs);
        }

        [Fact]
        public void OnlyMessagesMatchingTheFromToAndSubjectFiltersAreExported()
        {
            var runner = new ProgramRunner();
            string[] pdfs = Export(runner, new[]
            {
                Message("Alice <alice@example.com>", "bob@example.com", "Q1-report one"),
                Message("Carol <carol@example.com>", "bob@example.com", "Q1-report two"),
                Message("Alice <alice@example.com>", "dave@example.com", "Q1-report three"),
                Message("Alice <alice@example.com>", "bob@example.com", "Q1 figures")
            }, "click Tab31MainSettingS", "click Tab31FromS", "type Tab31FromSText alice@example.com", "click Tab31ToS", "type Tab31ToSText bob",
                "click Tab31SubS", "type Tab31SubSText q1-report");

            // Only the first message passes all three filters: the second has another sender, the
            // third another recipient, and the fourth lacks "-report". q1-report matching
            // Q1-report shows case is ignored, and bob matches part of an address.
            Assert.Equal(new[] { "Q1-report one-04_03_2024.pdf" }, pdfs);
        }

        // Sent at the same time, received an hour apart: the radios choose which time the filters compare.
        [Fact]
        public void TheDateTypeRadiosChooseTheReceivedOrTheSentTime()
        {
            string[] messages =
            {
                Message("Alice <alice@example.com>", "bob@example.com", "One", "Received: from a by b; Mon, 04 Mar 2024 11:00:00 +0000\nContent-Type: text/plain\n\nBody\n"),
                Message("Carol <carol@example.com>", "dave@example.com", "Two", "Received: from a by b; Mon, 04 Mar 2024 12:00:00 +0000\nContent-Type: text/plain\n\nBody\n")
            };
            // With Tab31Time and the default radio, both are exported, so the times compared
            // differ. After DateTypeA, Two is skipped as a duplicate of One, so the times compared
            // there are equal.
            Assert.Equal(2, Export(new ProgramRunner(), messages, "click Tab31MainSetting", "click Tab31Time").Length);
            Assert.Equal(new[] { "One-04_03_2024.pdf" }, Export(new ProgramRunner(), messages, "click DateTypeA", "click Tab31MainSetting", "click Tab31Time"));
        }
    }
}
