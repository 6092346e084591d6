/*
 * Calls the export engine's members directly, outside the window, and checks the files they write
 * with command-line PDF tools started through Run. Each test builds its own input: Eml and Mbox
 * give plain messages and an mbox file, Related gives an HTML message with a Content-ID image and
 * an attachment, and NewDir gives a fresh temporary folder. Much of the engine's input and output
 * passes through static fields on ConstantsDll, such as the current message, the date bounds and
 * the open mbox stream. A test therefore sets those fields before a call and reads them
 * afterwards. The converter tests first call ShippedTools, which places wkhtmltopdf and a
 * watermark font where the engine looks, relative to the working folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using MacMBoxExport;
using Xunit;

namespace MacMBoxExport.Tests
{
    /// <summary>
    /// The engine's calls that the window doesn't reach: PST, EML save, body conversions, the
    /// single converters and the HTML preview, each called as its code is written.
    /// </summary>
    [Collection("Engine")]
    public class EngineTests
    {
        // A 1x1 PNG.
        internal const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        /// <summary>
        /// The runtime calls a static constructor before the type is first used, so TestHome.Use
        /// runs once before any test here reaches the engine.
        /// </summary>
        static EngineTests()
        {
            TestHome.Use();
        }

        internal static string NewDir()
        {
            // A GUID in "N" format (32 hex digits, no hyphens) makes each folder unique, so one
            // test never sees another's files.
            string dir = Path.Combine(Path.GetTempPath(), "mbxeng-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static string Eml(string subject, string date)
        {
            // Lines end in LF only, and subject and date are pasted in as they are, so neither may
            // hold a line break.
            return "From: Ann <ann@example.com>\nTo: bob@example.com\nSubject: " + subject + "\nDate: " + date
                + "\nMIME-Version: 1.0\nContent-Type: text/plain; charset=utf-8\n\nHello body\n";
        }

        // An MBOX file holding the messages.
        internal static string Mbox(string dir, params string[] emls)
        {
            // The file is always named in.mbox, so a second call in the same folder overwrites the
            // first.
            string file = Path.Combine(dir, "in.mbox");
            // Each message gets an mbox "From " separator line in front and a blank line after it,
            // which lets a reader split the file back into messages; with no messages the file is
            // empty.
            File.WriteAllText(file, string.Concat(emls.Select(eml => "From ann@example.com Mon Jan  1 00:00:00 2024\n" + eml + "\n")));
            return file;
        }

        // An HTML message with an inline image (its Content-ID after its other headers) and an attachment.
        static string Related()
        {
            // Layout: a multipart/mixed part holding first a multipart/related part (the HTML
            // body, whose img points at cid:img1@x, and the base64 PNG carrying that Content-ID),
            // then a plain-text part marked as the attachment note.txt.
            return "From: Ann <ann@example.com>\nTo: bob@example.com\nSubject: Report\nDate: Fri, 5 Jan 2024 10:00:00 +0000\n"
                + "MIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"m\"\n\n"
                + "--m\nContent-Type: multipart/related; boundary=\"r\"\n\n"
                + "--r\nContent-Type: text/html; charset=utf-8\n\n<p>Hello body</p><img src=\"cid:img1@x\">\n"
                + "--r\nContent-Type: image/png\nContent-Transfer-Encoding: base64\nContent-ID: <img1@x>\n\n" + Png + "\n--r--\n"
                + "--m\nContent-Type: text/plain; name=\"note.txt\"\nContent-Disposition: attachment; filename=\"note.txt\"\n\nattached text\n--m--\n";
        }

        static MailMessage Load(string eml)
        {
            // Parses from UTF-8 bytes in memory, so no file is written.
            return MailMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(eml)));
        }

        internal static string Run(string tool, params string[] args)
        {
            // Redirection needs UseShellExecute false; with it off, the bare tool name is looked
            // up on PATH.
            var psi = new ProcessStartInfo(tool) { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (string arg in args)
            {
                // ArgumentList passes each string as exactly one argument, so paths with spaces
                // need no quoting.
                psi.ArgumentList.Add(arg);
            }
            using (Process p = Process.Start(psi))
            {
                // Stdout is read to the end before WaitForExit, so a tool with large output can't
                // block on a full pipe. Stderr isn't captured and the exit code isn't checked; a
                // failing tool just yields whatever it printed to stdout.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        static string PdfText(string pdf)
        {
            // The "-" output name makes pdftotext print the text instead of writing a .txt file.
            return Run("pdftotext", pdf, "-");
        }

        // What the product ships where the engine looks for it, relative to the working folder:
        // wkhtmltopdf under resources/WkHtmlToPdf and the watermark font Arial.ttf (here Debian's
        // wkhtmltopdf and DejaVu Sans).
        static void ShippedTools()
        {
            // This path resolves against the working folder. The engine looks for the .exe name,
            // so a symbolic link with that name points at the installed tool.
            string tool = Path.Combine("resources", "WkHtmlToPdf", "wkhtmltopdf.exe");
            // The link is made only when it is absent, so later tests reuse the one made by the
            // first test.
            if (!File.Exists(tool))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(tool));
                // which prints the path followed by a newline, hence Trim.
                File.CreateSymbolicLink(tool, Run("which", "wkhtmltopdf").Trim());
            }
            if (!File.Exists("Arial.ttf"))
            {
                // The font is copied under the file name the engine opens.
                File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", "Arial.ttf");
            }
        }

        [Fact]
        public void PstFoldersGetTheMessagesOfAnMboxInTheDateRange()
        {
            var exporter = new MboxExporter();
            string dir = NewDir();
            FolderInfo folder = null;
            PersonalStorage pst = null;
            string file = null;

            // With the first argument false, the call creates Outlook1.pst in dir with the
            // backslash path Top\Inbox under its root, returns false and leaves folder on Inbox.
            Assert.False(exporter.CreatePstAndFolder(false, ref folder, ref file, dir, ref pst, "2024", @"Top\Inbox", "", "", "", ""));
            Assert.True(File.Exists(Path.Combine(dir, "Outlook1.pst")));
            Assert.Same(folder, pst.RootFolder.GetSubFolder("Top", true).GetSubFolder("Inbox", false));
            // With the first argument true, the name Part and folder dir set file to Part.pst
            // there; this call also returns false.
            Assert.False(exporter.CreatePstAndFolder(true, ref folder, ref file, dir, ref pst, "2024", "", "", "Part", dir, ""));
            Assert.Equal(Path.Combine(dir, "Part.pst"), file);
            // Both calls with base name "2024" return true and leave file as 20241.pst, a number
            // appended to the base name.
            Assert.True(exporter.CreateDestinationFile(dir, ref file, ref pst, "2024"));
            Assert.True(exporter.CreateDestinationFile(dir, ref file, ref pst, "2024"));
            Assert.Equal(Path.Combine(dir, "20241.pst"), file);

            // Opens storage on file and sets folder to a root-level folder named Mail.
            Assert.True(exporter.CreatePersonalStorage(ref pst, file, "2024", ref folder, "Mail"));
            // A forward slash in the name makes nested folders A then B, leaving folder on B.
            Assert.True(exporter.CreateSubFolder(ref folder, "A/B"));
            string rest = @"C\D";
            // EnsureFolderPath continues from the current folder with a backslash path, so the
            // chain below must reach D under Mail, A, B and C.
            exporter.EnsureFolderPath(ref folder, ref rest);
            Assert.Same(folder, pst.RootFolder.GetSubFolder("Mail", true).GetSubFolder("A", true).GetSubFolder("B", true)
                .GetSubFolder("C", true).GetSubFolder("D", true));

            // These date bounds are static fields shared by the engine. That is why this class
            // sits in the Engine collection: xUnit runs the tests of one collection one at a time.
            ConstantsDll.nsDate1 = new DateTime(2024, 1, 1);
            ConstantsDll.nsDate2 = new DateTime(2024, 2, 1);
            // seven opens the mbox, and after each call to eight the loop reads the message from
            // ConstantsDll.mailMessageObj until eight returns true. The second message is dated
            // ten hours past nsDate2, so only the first is added.
            exporter.seven(Mbox(dir, Eml("In range", "Fri, 5 Jan 2024 10:00:00 +0000"), Eml("Too late", "Thu, 1 Feb 2024 10:00:00 +0000")));
            while (!exporter.eight())
            {
                if (exporter.CheckMessageSave(ConstantsDll.mailMessageObj.Date))
                {
                    exporter.AddMessageToFolder(ref folder);
                }
            }
            // The mbox stream is kept in ConstantsDll.fileStreamObj; the test closes it after the
            // loop.
            ConstantsDll.fileStreamObj.Close();
            Assert.Equal(new[] { "In range" }, folder.Messages.Select(m => m.Subject));
        }

        [Fact]
        public void EmlSaveWritesNumberedFilesIntoTheDestinationFolder()
        {
            var exporter = new MboxExporter();
            // The current message lives in ConstantsDll.mailMessageObj, so it is set before both
            // calls; twoseven also gets it as an argument.
            ConstantsDll.mailMessageObj = Load(Eml("Note", "Fri, 5 Jan 2024 10:00:00 +0000"));
            string path = null;

            // twosix fills path with Desktop/PRODUCTROOTDIR/PRODUCTNAMEDIR plus the folder name
            // with its slash turned into an underscore: Inbox/Sent becomes Inbox_Sent.
            Assert.True(exporter.twosix("Inbox/Sent", ref path));
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), ConstantsDll.PRODUCTROOTDIR, ConstantsDll.PRODUCTNAMEDIR, "Inbox_Sent"), path);
            // After these calls, both Note.eml and Note_1.eml must be in path and load back with
            // the subject Note; the taken name gets a _1 suffix.
            Assert.True(exporter.twoseven("Inbox/Sent", ConstantsDll.mailMessageObj, ref path));
            Assert.Equal("Note", MailMessage.Load(Path.Combine(path, "Note.eml")).Subject);
            Assert.Equal("Note", MailMessage.Load(Path.Combine(path, "Note_1.eml")).Subject);
        }

        [Fact]
        public void MessageBodyBecomesRtfPdfAndText()
        {
            ShippedTools();
            var exporter = new MboxExporter();
            string dir = NewDir();
            string attachments = Directory.CreateDirectory(Path.Combine(dir, "att")).FullName;
            // An attachment whose name is too long to save comes first; the next one is still saved.
            string longName = new string('n', 300);
            // The long-named part goes into the outer multipart ahead of note.txt, so the failing
            // save comes first.
            ConstantsDll.mailMessageObj = Load(Related().Replace("--m\nContent-Type: text/plain; name=\"note.txt\"",
                "--m\nContent-Disposition: attachment; filename=\"" + longName + "\"\n\nlong\n--m\nContent-Type: text/plain; name=\"note.txt\""));
            // onesix works on the MAPI form of the same message, converted with Unicode options.
            MapiMessage mapi = MapiMessage.FromMailMessage(ConstantsDll.mailMessageObj, MapiConversionOptions.UnicodeFormat);
            string file = Path.Combine(dir, "mail.html");
            File.WriteAllText(file, "Hello body");
            string bdy = null, names = null;

            // onesix saves attachments into the attachments folder and lists every name, each
            // followed by <br>, in names. It builds bdy with the subject after
            // ConstantsDll.strSubject and writes bdy over file.
            exporter.onesix(mapi, file, attachments, ref bdy, ref names);
            Assert.Equal(longName + "<br>note.txt<br>", names);
            Assert.Contains("attached text", File.ReadAllText(Path.Combine(attachments, "note.txt")));
            Assert.Contains(ConstantsDll.strSubject + "Report" + ConstantsDll.strMsgPrint, bdy);
            Assert.Equal(bdy, File.ReadAllText(file));

            // threefour picks its output by type: 1 gives page.pdf from the HTML file, 2 an RTF, 3
            // a PDF and 4 plain text. outputs[type - 1] lines each name up with its type.
            string[] outputs = { "page.pdf", "body.rtf", "body.pdf", "body.txt" };
            for (int type = 1; type <= 4; type++)
            {
                Assert.True(exporter.threefour(bdy, Path.Combine(dir, outputs[type - 1]), type, file));
            }
            Assert.Contains("Hello body", PdfText(Path.Combine(dir, "page.pdf")));
            Assert.StartsWith(@"{\rtf", File.ReadAllText(Path.Combine(dir, "body.rtf")));
            Assert.Contains("Hello body", PdfText(Path.Combine(dir, "body.pdf")));
            Assert.Contains("Hello body", File.ReadAllText(Path.Combine(dir, "body.txt")));

            // wkhtmltopdf exits abnormally on a missing page; the last fallback makes the PDF from bdy.
            string fallback = Path.Combine(dir, "fallback.pdf");
            Assert.True(exporter.threefour(bdy, fallback, 1, Path.Combine(dir, "missing.html")));
            Assert.Contains("Hello body", PdfText(fallback));
        }

        [Fact]
        public void SingleConvertersEmbedAndWatermarkMakePdfs()
        {
            ShippedTools();
            var exporter = new MboxExporter();
            string dir = NewDir();
            string html = Path.Combine(dir, "page.html");
            File.WriteAllText(html, "<html><body><p>Converted page</p></body></html>");
            string a = Path.Combine(dir, "a.pdf"), b = Path.Combine(dir, "b.pdf"), c = Path.Combine(dir, "c.pdf");

            // Three converters turn the same page into a PDF; threeone takes the output path
            // first, the other two take it second.
            Assert.True(exporter.threezero(html, a));
            Assert.True(exporter.threeone(b, html));
            Assert.True(exporter.threeEight(html, c));
            Assert.All(new[] { a, b, c }, pdf => Assert.Contains("Converted page", PdfText(pdf)));

            string files = Path.Combine(dir, "files");
            Directory.CreateDirectory(Path.Combine(files, "sub"));
            File.WriteAllText(Path.Combine(files, "one.txt"), "1");
            File.WriteAllText(Path.Combine(files, "sub", "two.txt"), "2");
            // threetwo must embed every file under files, the subfolder included, into a; its
            // second argument is temp.pdf. pdfdetach -list prints the embedded names.
            Assert.True(exporter.threetwo(a, Path.Combine(dir, "temp.pdf"), files));
            string list = Run("pdfdetach", "-list", a);
            Assert.Contains("one.txt", list);
            Assert.Contains("two.txt", list);

            // The watermark is turned by 10 radians: pdftotext gives its letters one a line.
            exporter.WaterMarkPdf(b);
            // Whitespace is stripped so the one-letter lines join back into the URL.
            Assert.Contains(ConstantsDll.WEBSITEURL, string.Concat(Run("pdftotext", "-raw", b, "-").Where(ch => !char.IsWhiteSpace(ch))));
        }

        // With embedAttachments the attachment cards need FormatByteSize, whose unit table is
        // hidden (0 units), so only the list in the details card is built here.
        [Fact]
        public void HtmlPreviewInlinesCidImagesAndListsAttachments()
        {
            var exporter = new MboxExporter();
            byte[] raw = Encoding.UTF8.GetBytes(Related());
            // Decoding and re-encoding gives the Base64 form Convert produces, which is the form
            // both asserts below compare against.
            string png = Convert.ToBase64String(Convert.FromBase64String(Png));

            // The cid: reference must come back as a data: URI carrying the PNG inline, and
            // note.txt must appear in the Attachments row.
            string html = exporter.BuildEmlHtml(MailMessage.Load(new MemoryStream(raw)), raw, false);
            Assert.Contains("<p>Hello body</p><img src=\"data:image/png;base64," + png + "\">", html);
            Assert.Contains("<div class=\"k\">Attachments</div><div class=\"v\">note.txt</div>", html);

            // ExtractMimeCidParts reads the raw bytes itself and keys each part by its Content-ID
            // with the angle brackets removed.
            var parts = exporter.ExtractMimeCidParts(raw);
            Assert.Equal("image/png", parts["img1@x"].ContentType);
            Assert.Equal(png, Convert.ToBase64String(parts["img1@x"].Bytes));
        }
    }
}
