// Stand-in for Aspose.Words (Document, DocumentBuilder, License, SaveFormat), saving PDF through Debian's wkhtmltopdf and PdfSharpCore.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using PdfSharpCore.Drawing;

namespace Aspose.Words
{
    /// <summary>
    /// Documents are read as HTML, RTF or plain text, not as Word files, and keep only their text
    /// plus any HTML. A save writes that text, or renders the HTML or text through wkhtmltopdf,
    /// rather than Aspose's laid-out pages.
    /// </summary>
    public enum SaveFormat
    {
        Pdf,
        Rtf,
        Text,
    }

    public class License
    {
        /// <summary>
        /// The stream is never read and any license is accepted, whereas Aspose reads it and throws
        /// on an invalid one.
        /// </summary>
        public void SetLicense(Stream stream)
        {
        }
    }

    // Holds the loaded content as HTML or as plain text, plus images inserted by a DocumentBuilder.
    public class Document
    {
        private string html;
        private string text = "";
        internal readonly List<string> Images = new List<string>();

        public Document()
        {
        }

        public Document(string fileName) : this(File.OpenRead(fileName), new Loading.LoadOptions(), true)
        {
        }

        public Document(Stream stream, Loading.LoadOptions loadOptions) : this(stream, loadOptions, false)
        {
        }

        private Document(Stream stream, Loading.LoadOptions loadOptions, bool close)
        {
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
            string content = new StreamReader(stream, loadOptions.Encoding ?? Encoding.UTF8).ReadToEnd();
            if (close)
            {
                stream.Dispose();
            }
            if (Regex.IsMatch(content, @"<\s*(!doctype|html|body|p|div|br|table)\b", RegexOptions.IgnoreCase))
            {
                html = content;
                content = Regex.Replace(content, @"<(script|style|head)\b.*?</\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                content = Regex.Replace(content, @"<(br|/p|/div|/tr|/h\d|/li)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
                content = WebUtility.HtmlDecode(Regex.Replace(content, "<[^>]*>", ""));
            }
            else if (content.StartsWith(@"{\rtf"))
            {
                content = Regex.Replace(content.Replace("\r", "").Replace("\n", ""), @"\\par(?![a-z]) ?", "\n");
                content = Regex.Replace(content, @"\\u(-?\d+) ?\??", m => ((char)(short)int.Parse(m.Groups[1].Value)).ToString());
                content = Regex.Replace(content, @"\{\\(\*|fonttbl|colortbl|stylesheet|info)([^{}]|\{[^{}]*\})*\}|\\'[0-9a-f]{2}|\\[a-z]+-?\d* ?|[{}]", "");
            }
            text = Regex.Replace(content, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", "").Trim();
        }

        public Saving.SaveOutputParameters Save(string fileName, SaveFormat saveFormat)
        {
            if (saveFormat == SaveFormat.Text)
            {
                File.WriteAllText(fileName, text, new UTF8Encoding(false));
            }
            else if (saveFormat == SaveFormat.Rtf)
            {
                File.WriteAllText(fileName, ToRtf(text), Encoding.ASCII);
            }
            else if (Images.Count > 0)
            {
                SaveImages(fileName);
            }
            else
            {
                HtmlToPdf(html ?? "<html><head><meta charset=\"utf-8\"></head><body><pre style=\"white-space:pre-wrap\">" + WebUtility.HtmlEncode(text) + "</pre></body></html>", fileName);
            }
            return new Saving.SaveOutputParameters();
        }

        private static string ToRtf(string s)
        {
            var sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs22 ");
            foreach (char c in s.Replace("\r\n", "\n"))
            {
                if (c == '\n')
                {
                    sb.Append("\\par\n");
                }
                else if (c == '\\' || c == '{' || c == '}')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c > 127)
                {
                    sb.Append("\\u").Append((int)(short)c).Append('?');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.Append('}').ToString();
        }

        // One A4 page per image, the image shrunk to fit within 1-inch margins.
        private void SaveImages(string fileName)
        {
            using (var pdf = new PdfSharpCore.Pdf.PdfDocument())
            {
                foreach (string image in Images)
                {
                    using (XImage x = XImage.FromFile(image))
                    {
                        PdfSharpCore.Pdf.PdfPage page = pdf.AddPage();
                        double scale = Math.Min(1, Math.Min((page.Width - 144) / x.PointWidth, (page.Height - 144) / x.PointHeight));
                        using (XGraphics g = XGraphics.FromPdfPage(page))
                        {
                            g.DrawImage(x, 72, 72, x.PointWidth * scale, x.PointHeight * scale);
                        }
                    }
                }
                pdf.Save(fileName);
            }
        }

        private static void HtmlToPdf(string htmlText, string pdfFile)
        {
            string htmlFile = Path.Combine(Path.GetTempPath(), "words_" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(htmlFile, htmlText, Encoding.UTF8);
            try
            {
                Stubs.Wkhtmltopdf.Convert(htmlFile, pdfFile);
            }
            finally
            {
                File.Delete(htmlFile);
            }
        }
    }

    public class DocumentBuilder
    {
        private readonly Document document;

        public DocumentBuilder(Document doc)
        {
            document = doc;
        }

        public void InsertImage(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Image file not found.", fileName);
            }
            document.Images.Add(fileName);
        }
    }
}

namespace Aspose.Words.Loading
{
    public class LoadOptions
    {
        public Encoding Encoding { get; set; }
    }
}

namespace Aspose.Words.Saving
{
    public class SaveOutputParameters
    {
    }
}
