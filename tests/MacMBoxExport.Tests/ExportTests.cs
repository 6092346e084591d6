/*
 * Drives the whole program through ProgramRunner with scripted window commands, then checks what
 * lands on its Desktop and what it prints. WriteMailbox makes an mbox whose file name carries
 * ConstantsDll.EightFive. Export turns that file into the command list that walks the wizard from
 * adding the file to the results table, with page-3 options spliced in. Pdfs collects the PDFs
 * afterwards. Commands are plain strings (open, click, type, wait, answer, show), and the asserts
 * match printed lines that start with ROW, ALERT or SHOW. ExportRulesTests, the second class,
 * calls the engine's naming and path helpers directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using MacMBoxExport;
using Xunit;

namespace MacMBoxExport.Tests
{
    public class ExportTests
    {
        // A mailbox's file name carries the mailbox marker, as the window asks.
        static string WriteMailbox(string dir, int count, bool withAttachment)
        {
            var sb = new StringBuilder();
            // Messages are numbered from 1, giving subjects Message 1 to Message count. All share
            // one Date, so their PDF names differ only by subject.
            for (int i = 1; i <= count; i++)
            {
                sb.Append("From sender@example.com Mon Mar  4 10:00:00 2024\n");
                sb.Append("From: Sender <sender@example.com>\nTo: bob@example.com\n");
                sb.Append("Subject: Message " + i + "\nDate: Mon, 04 Mar 2024 10:00:00 +0000\n");
                // Only the last message gets the attachment, so count 1 with withAttachment gives
                // a single multipart message.
                if (withAttachment && i == count)
                {
                    // A plain text part, then notes.txt holding "Attached words", closed by --B--
                    // and a blank line before the next separator.
                    sb.Append("MIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"B\"\n\n");
                    sb.Append("--B\nContent-Type: text/plain\n\nBody " + i + "\n");
                    sb.Append("--B\nContent-Type: text/plain; name=\"notes.txt\"\nContent-Disposition: attachment; filename=\"notes.txt\"\n\nAttached words\n--B--\n\n");
                }
                else
                {
                    // The blank line after each body sets it apart from the next "From " separator
                    // line.
                    sb.Append("Content-Type: text/plain\n\nBody " + i + "\n\n");
                }
            }
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "box" + ConstantsDll.EightFive);
            File.WriteAllText(path, sb.ToString());
            return path;
        }

        // Page 1 to page 5: add the mailbox, scan it, keep every tick, set the page-3 options.
        internal static string[] Export(string mailbox, params string[] page3)
        {
            // The first steps open the file, add it, move to page 2, wait for the scan to complete
            // and move to page 3, where the page3 clicks go. Two more Next clicks follow, then a
            // wait on StopButton for ConstantsDll.SixThree with 120 as its last argument, then the
            // table rows are shown.
            return new[] { "open " + mailbox, "click Tab1AddFiles", "click NextButton", "wait Tab2WaitMessage2 complete",
                "click NextButton" }
                .Concat(page3)
                .Concat(new[] { "click NextButton", "click NextButton", "wait StopButton " + ConstantsDll.SixThree + " 120", "show Tab4Table" })
                .ToArray();
        }

        internal static string[] Pdfs(ProgramRunner runner)
        {
            // All subfolders are searched because the PDFs land several levels down. Sorting by
            // path gives asserts a fixed order to index into.
            return Directory.GetFiles(runner.Desktop, "*.pdf", SearchOption.AllDirectories).OrderBy(f => f).ToArray();
        }

        [Fact]
        public void AMailboxTakenWholeBecomesOnePdfAMessageInTheRunAndMailboxFolders()
        {
            var runner = new ProgramRunner();
            string mailbox = WriteMailbox(Path.Combine(runner.Home, "mail"), 2, false);
            // With no page-3 options, the defaults give one PDF per message.
            string output = runner.Run(Export(mailbox));

            string[] pdfs = Pdfs(runner);
            Assert.Equal(2, pdfs.Length);
            // Desktop / run folder / the mailbox's folder / its mailbox / Subject-dd_mm_yyyy.pdf
            string mailboxDir = Path.GetDirectoryName(pdfs[0]);
            Assert.Equal("box" + ConstantsDll.EightFive, Path.GetFileName(mailboxDir));
            // Three levels up from the mailbox folder must be Desktop itself.
            Assert.Equal(runner.Desktop, Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(mailboxDir))));
            // Names follow Subject-dd_mm_yyyy, and the sort puts Message 1 first, so pdfs[1] is
            // Message 2.
            Assert.Equal(new[] { "Message 1-04_03_2024.pdf", "Message 2-04_03_2024.pdf" }, pdfs.Select(Path.GetFileName));
            Assert.Contains("Body 2", EngineTests.Run("pdftotext", pdfs[1], "-"));
            // No file name under Desktop may hold a backslash.
            Assert.Empty(Directory.GetFiles(runner.Desktop, "*\\*", SearchOption.AllDirectories));
            // Row columns: the mailbox path, messages found, messages exported and the status
            // text.
            Assert.Contains("ROW Tab4Table 0: " + mailbox + " | 2 | 2 | " + ConstantsDll.FiveTwo, output);
            Assert.Contains("ALERT Informational: " + ConstantsDll.SixSeven, output);
        }

        [Fact]
        public void MergeAndEmbedPutTheAttachmentIntoThePdfAndTheFolderGoesUnlessKept()
        {
            var runner = new ProgramRunner();
            string mailbox = WriteMailbox(Path.Combine(runner.Home, "mail"), 1, true);
            // With CheckPDF1 and CheckPDF4, the attachment's text must appear among the PDF's
            // pages and the file must be embedded in it. No notes.txt may remain on Desktop.
            runner.Run(Export(mailbox, "click CheckPDF1", "click CheckPDF4"));

            string pdf = Pdfs(runner).Single();
            Assert.Contains("Attached words", EngineTests.Run("pdftotext", pdf, "-"));
            Assert.Contains("notes.txt", EngineTests.Run("pdfdetach", "-list", pdf));
            Assert.Empty(Directory.GetFiles(runner.Desktop, "notes.txt", SearchOption.AllDirectories));

            var keeper = new ProgramRunner();
            mailbox = WriteMailbox(Path.Combine(keeper.Home, "mail"), 1, true);
            // A fresh runner with CheckPDF3 in place of CheckPDF4 must leave exactly one saved
            // notes.txt.
            keeper.Run(Export(mailbox, "click CheckPDF1", "click CheckPDF3"));
            Assert.Single(Directory.GetFiles(keeper.Desktop, "notes.txt", SearchOption.AllDirectories));
        }

        [Fact]
        public void MergeTurnsEveryKindOfAttachmentIntoPages()
        {
            var runner = new ProgramRunner();
            // Base64 data sent as image/png, used both as the inline cid:dot@x image and as the
            // attachment c.png.
            string png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC";
            var docx = new MemoryStream();
            // leaveOpen true keeps the MemoryStream usable after the archive is disposed.
            // Disposing writer and then zip flushes the entry and finishes the archive before
            // ToArray runs. The result is a zip holding only word/document.xml.
            using (var zip = new System.IO.Compression.ZipArchive(docx, System.IO.Compression.ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
                writer.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Word words</w:t></w:r></w:p></w:body></w:document>");
            // The same build for e.ppt: a zip with a single slide, sent as
            // application/vnd.ms-powerpoint.
            var ppt = new MemoryStream();
            using (var zip = new System.IO.Compression.ZipArchive(ppt, System.IO.Compression.ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry("ppt/slides/slide1.xml").Open()))
                writer.Write("<p:sld xmlns:p=\"p\" xmlns:a=\"a\"><a:p><a:t>Slide words</a:t></a:p></p:sld>");
            // The blank line that ends a part's headers comes from body, so body starts either
            // with more header lines followed by a blank line, or with a newline.
            string Part(string type, string name, string body) =>
                "--B\nContent-Type: " + type + "\nContent-Disposition: attachment; filename=\"" + name + "\"\n" + body + "\n";
            // The subject is a UTF-8 base64 encoded word, so the PDF name must come out decoded.
            // The HTML body carries an onclick and a script that would write "Scripted", and d.eml
            // goes unencoded as message/rfc822.
            string mbox = "From a@example.com Mon Mar  4 10:00:00 2024\nFrom: a@example.com\nTo: b@example.com\n" +
                "Subject: =?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Grüße")) + "?=\nDate: Mon, 04 Mar 2024 10:00:00 +0000\n" +
                "MIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"B\"\n\n" +
                "--B\nContent-Type: multipart/related; boundary=\"R\"\n\n" +
                "--R\nContent-Type: text/html\n\n<p onclick=\"go()\">Html body</p><img src=\"cid:dot@x\"><script>document.write('Scripted')</script>\n" +
                "--R\nContent-Type: image/png\nContent-ID: <dot@x>\nContent-Transfer-Encoding: base64\n\n" + png + "\n--R--\n" +
                Part("application/vnd.openxmlformats-officedocument.wordprocessingml.document", "a.docx", "Content-Transfer-Encoding: base64\n\n" + Convert.ToBase64String(docx.ToArray())) +
                Part("text/html", "b.html", "\n<p>Html words</p>") +
                Part("application/vnd.ms-powerpoint", "e.ppt", "Content-Transfer-Encoding: base64\n\n" + Convert.ToBase64String(ppt.ToArray())) +
                Part("image/png", "c.png", "Content-Transfer-Encoding: base64\n\n" + png) +
                Part("message/rfc822", "d.eml", "\nFrom: c@example.com\nSubject: Inner\nContent-Type: text/plain\n\nInner words") +
                "--B--\n";
            // This message is written by hand here, and its name still carries EightFive so the
            // window takes it as a mailbox.
            Directory.CreateDirectory(Path.Combine(runner.Home, "mail"));
            string mailbox = Path.Combine(runner.Home, "mail", "box" + ConstantsDll.EightFive);
            File.WriteAllText(mailbox, mbox);
            // Only CheckPDF1 is set, so every attachment kind must be turned into pages of the one
            // PDF.
            runner.Run(Export(mailbox, "click CheckPDF1"));

            string pdf = Pdfs(runner).Single();
            Assert.StartsWith("Grüße-04_03_2024", Path.GetFileName(pdf));
            string text = EngineTests.Run("pdftotext", pdf, "-");
            foreach (string words in new[] { "Html body", "Word words", "Html words", "Inner words", "Slide words" })
                Assert.Contains(words, text);
            // The body's script doesn't run in its page.
            Assert.DoesNotContain("Scripted", text);
            // The inline image and the attached one, each on its page.
            Assert.True(EngineTests.Run("pdfimages", "-list", pdf).Split('\n').Count(l => l.Contains(" image ")) >= 2);
        }

        [Fact]
        public void RasterizeRebuildsThePagesFromImages()
        {
            var runner = new ProgramRunner();
            string mailbox = WriteMailbox(Path.Combine(runner.Home, "mail"), 1, false);
            // With CheckPDF2 alone, the pages must be images with no extractable text, and no .png
            // file may be left under Desktop.
            runner.Run(Export(mailbox, "click CheckPDF2"));

            string pdf = Pdfs(runner).Single();
            Assert.DoesNotContain("Body 1", EngineTests.Run("pdftotext", pdf, "-"));
            Assert.Contains("image", EngineTests.Run("pdfimages", "-list", pdf));
            Assert.Empty(Directory.GetFiles(runner.Desktop, "*.png", SearchOption.AllDirectories));
        }

        [Fact]
        public void TheTrialEditionExportsAtMost25MessagesAMailbox()
        {
            var runner = new ProgramRunner();
            // 27 messages against a limit of 25: the row shows 27 found and 25 exported, and
            // exactly 25 PDFs are written.
            string mailbox = WriteMailbox(Path.Combine(runner.Home, "mail"), 27, false);
            string output = runner.Run(Export(mailbox));

            Assert.Equal(25, Pdfs(runner).Length);
            Assert.Contains("ROW Tab4Table 0: " + mailbox + " | 27 | 25 |", output);
            // The trial notice follows the completion alert.
            Assert.Contains("ALERT Informational: " + ConstantsDll.SevenZero + " | " + ConstantsDll.SixEight, output);
        }

        [Fact]
        public void ADateRangeThatCantBeReadIsShownAndNothingIsExported()
        {
            var runner = new ProgramRunner();
            string mailbox = WriteMailbox(Path.Combine(runner.Home, "mail"), 1, false);
            // The date pop-ups hold the hidden table's placeholders, so no date can be read.
            string output = runner.Run("open " + mailbox, "click Tab1AddFiles", "click NextButton", "wait Tab2WaitMessage2 complete",
                "click NextButton", "click NextButton", "click Tab31MainSettingS", "click Tab31Date", "click NextButton", "show TabView");

            // Only the start of the warning text, "System.", is checked; the view must stay on
            // Tab31 and no PDF may be made.
            Assert.Contains("ALERT Warning: System.", output);
            Assert.Contains("SHOW TabView: Tab31\n", output);
            Assert.Empty(Pdfs(runner));
        }

        [Fact]
        public void StopEndsTheRunAndTheMailboxShowsIt()
        {
            var runner = new ProgramRunner();
            string mailbox = WriteMailbox(Path.Combine(runner.Home, "mail"), 20, false);
            // The stop steps go in just before the final wait, so the run is still going when
            // StopButton is clicked.
            var commands = Export(mailbox).ToList();
            int at = commands.FindIndex(c => c.StartsWith("wait StopButton"));
            commands.InsertRange(at, new[] { "wait Tab4Table | 1 | 30", "answer 1000", "click StopButton" });
            string output = runner.Run(commands.ToArray());

            Assert.Contains("ALERT Informational: " + ConstantsDll.FiveOne, output);
            // The row keeps 20 as the found count, holds any number exported and shows FiveOne as
            // its status; fewer than 20 PDFs exist.
            Assert.Matches("ROW Tab4Table 0: [^|]* \\| 20 \\| [0-9]+ \\| " + ConstantsDll.FiveOne, output);
            Assert.True(Pdfs(runner).Length < 20);
        }
    }
}

namespace MacMBoxExport.Tests
{
    public class ExportRulesTests
    {
        static readonly MboxExporter Engine = new MboxExporter();

        [Fact]
        public void NamingPatternsBuildTheNameFromSubjectFromAndDate()
        {
            // Subject holds ':', '/' and '?', which can't go into a file name, and the Date
            // carries a time so the time patterns have one to show.
            string eml = "From: ann@example.com\r\nTo: bob@example.com\r\nSubject: Re: a/b?\r\n" +
                "Date: Tue, 05 Mar 2024 14:05:09 +0000\r\nContent-Type: text/plain\r\n\r\nHi\r\n";
            var mail = Aspose.Email.MailMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(eml)));
            var mapi = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mail, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);

            // Characters a file name can't hold are dropped; day and month are two digits.
            Assert.Equal("Re ab-05_03_2024", Engine.GetSavingName(mapi, mail, 7, 0));
            // Pattern 1 gives From-Subject-year; 6 appends the date plus an underscore and
            // HH.mm.ss; 12 is the date plus the hour; 15 returns the third argument, 7, as text;
            // 16 gives an empty name.
            Assert.Equal("ann@example.com-Re ab-2024", Engine.GetSavingName(mapi, mail, 7, 1));
            Assert.Equal("ann@example.com-Re ab-05_03_2024_14.05.09", Engine.GetSavingName(mapi, mail, 7, 6));
            Assert.Equal("05_03_2024_14", Engine.GetSavingName(mapi, mail, 7, 12));
            Assert.Equal("7", Engine.GetSavingName(mapi, mail, 7, 15));
            Assert.Equal("", Engine.GetSavingName(mapi, mail, 7, 16));
            // For an attachment: From, then the date as year-month-day without leading zeros, then
            // the file name, joined by " - ".
            Assert.Equal("ann@example.com - 2024-3-5 - a.txt", Engine.GetAttSavingName(mapi, mail, "a.txt"));
        }

        [Fact]
        public void TakenNamesGetANumberInTheSameFolder()
        {
            string dir = Path.Combine(TestHome.NewHome(), "out");
            Directory.CreateDirectory(dir);
            string html = "";
            // FourFive sets html to a free .html path in dir for the given name.
            Engine.FourFive(dir, ref html, "box", "Msg");
            Assert.Equal(dir + "/Msg.html", html);
            // An earlier message's PDF of that name is taken too (its page is gone by then).
            File.WriteAllText(dir + "/Msg.pdf", "");
            Engine.FourFive(dir, ref html, "box", "Msg");
            // The counter starts at 0, giving Msg_0.html.
            Assert.Equal(dir + "/Msg_0.html", html);

            string pdf = "";
            // For page Msg.htm and name Msg, the call returns false and places the PDF in a Msg
            // subfolder as 0_Output.pdf.
            Assert.False(Engine.MakeUniquePdfName(ref pdf, dir + "/Msg.htm", dir, "Msg"));
            Assert.Equal(dir + "/Msg/0_Output.pdf", pdf);

            // Names past 259 characters are shortened in the same folder.
            string name = new string('m', 260);
            // With mmmmmm.html_Output.pdf already present, a 260-character page name yields
            // mmmmmm.html_0_Output.pdf: the name is cut to six characters and a counter is added.
            File.WriteAllText(dir + "/mmmmmm.html_Output.pdf", "");
            Assert.False(Engine.MakeUniquePdfName(ref pdf, dir + "/" + name + ".html", dir, "Msg"));
            Assert.Equal(dir + "/mmmmmm.html_0_Output.pdf", pdf);
            // twonine keeps the first 250 characters of the whole path without its extension, adds
            // .pdf and returns true.
            Assert.True(Engine.twonine(ref pdf, dir + "/" + name + ".html"));
            Assert.Equal((dir + "/" + name).Remove(250) + ".pdf", pdf);
        }

        [Fact]
        public void SnapshotFolderPathsKeepTheirSeparatorsAndEmojiBecomeImages()
        {
            // Trace: the leading slash is dropped and each "%e" or "&#%e" run comes back as a
            // folder separator, so the input gives Snapshots/xy/z.
            string folder = "/Snapshots%exy&#%ez";
            Engine.CheckEncodedFolder(ref folder);
            Assert.Equal("Snapshots/xy/z", folder);

            string twemoji = Path.Combine(TestHome.NewHome(), "twemoji");
            Directory.CreateDirectory(twemoji);
            // An empty file named after the emoji's code point in lowercase hex is enough here.
            // The emoji becomes an img tag whose src is that file's file: URI.
            File.WriteAllText(Path.Combine(twemoji, "1f600.png"), "");
            Assert.Equal("<p>Hi<img class=\"emoji\" src=\"" + new Uri(Path.Combine(twemoji, "1f600.png")).AbsoluteUri + "\" draggable=\"false\" /></p>",
                TwemojiHelper.ReplaceEmoji("<p>Hi\U0001F600</p>", twemoji));
        }
    }
}
