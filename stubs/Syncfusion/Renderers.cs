// Stand-in for Syncfusion's Word, Excel and PowerPoint renderers: a PDF whose pages hold the file's text runs.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion
{
    /// <summary>
    /// Each renderer below draws only the file's text runs, in part order, in 10-point type over as
    /// many pages as needed. Layout, formatting and images are not shown.
    /// </summary>
    internal static class OfficeText
    {
        // The text of the zip parts whose names match partPattern (in number order), one line per
        // paragraph or shared string; null when the file is not an OOXML zip.
        internal static string Read(Stream stream, string partPattern)
        {
            try
            {
                using var zip = new ZipArchive(stream, ZipArchiveMode.Read, true);
                var text = new StringBuilder();
                var parts = zip.Entries.Where(e => Regex.IsMatch(e.FullName, "^" + partPattern + "$"))
                    .OrderBy(e => e.FullName.Length).ThenBy(e => e.FullName, StringComparer.Ordinal);
                foreach (var part in parts)
                {
                    using var xml = XmlReader.Create(part.Open());
                    while (xml.Read())
                    {
                        if (xml.NodeType == XmlNodeType.Element && xml.LocalName == "t")
                        {
                            text.Append(xml.ReadElementContentAsString());
                        }
                        if (xml.NodeType == XmlNodeType.EndElement && (xml.LocalName == "p" || xml.LocalName == "si"))
                        {
                            text.Append('\n');
                        }
                    }
                }
                return text.ToString();
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        internal static string Read(string path, string partPattern)
        {
            using var stream = File.OpenRead(path);
            return Read(stream, partPattern);
        }

        internal static PdfDocument ToPdf(string text)
        {
            var document = new PdfDocument();
            var page = document.Pages.Add();
            if (!string.IsNullOrEmpty(text))
            {
                var size = page.GetClientSize();
                var element = new PdfTextElement(text, new PdfStandardFont(PdfFontFamily.Helvetica, 10));
                element.Draw(page, new RectangleF(0, 0, size.Width, size.Height), new PdfLayoutFormat());
            }
            return document;
        }
    }
}

namespace Syncfusion.DocIO
{
    public enum FormatType
    {
        Auto
    }
}

namespace Syncfusion.DocIO.DLS
{
    public class WordDocument : IDisposable
    {
        internal string Text;

        /// <summary>
        /// type is ignored and only DOCX zips give text; any other file yields one blank page,
        /// where DocIO would detect the format.
        /// </summary>
        public WordDocument(Stream stream, FormatType type)
        {
            Text = OfficeText.Read(stream, "word/document.xml");
        }

        public void Dispose()
        {
        }
    }
}

namespace Syncfusion.DocIORenderer
{
    public class DocIORenderer : IDisposable
    {
        public PdfDocument ConvertToPDF(DocIO.DLS.WordDocument document)
        {
            return OfficeText.ToPdf(document.Text);
        }

        public void Dispose()
        {
        }
    }
}

namespace Syncfusion.XlsIORenderer
{
    public class XlsIORenderer
    {
        public PdfDocument ConvertToPDF(Stream stream)
        {
            // Only the shared strings are drawn, so numbers, formulas and which cells hold the
            // text are lost.
            return OfficeText.ToPdf(OfficeText.Read(stream, "xl/sharedStrings.xml"));
        }
    }
}

namespace Syncfusion.Presentation
{
    public class Presentation
    {
        internal string Text;

        public static Presentation Open(string path)
        {
            return new Presentation { Text = OfficeText.Read(path, @"ppt/slides/slide\d+\.xml") };
        }
    }
}

namespace Syncfusion.PresentationRenderer
{
    public static class PresentationToPdfConverter
    {
        public static PdfDocument Convert(Syncfusion.Presentation.Presentation presentation)
        {
            return OfficeText.ToPdf(presentation.Text);
        }
    }
}

// The program imports these namespaces but uses none of their types.
namespace Syncfusion.XlsIO
{
    internal static class Unused
    {
    }
}

namespace Syncfusion.XlsIO.Implementation
{
    internal static class Unused
    {
    }
}
