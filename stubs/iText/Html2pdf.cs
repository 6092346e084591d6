// Stand-in for iText pdfHTML (HtmlConverter), handing on to Debian's wkhtmltopdf.
using System;
using System.IO;

namespace iText.Html2pdf
{
    public class ConverterProperties
    {
    }

    public static class HtmlConverter
    {
        // Writes the HTML to a temp file, runs wkhtmltopdf on it and copies the PDF into the output stream.
        public static void ConvertToPdf(Stream htmlStream, Stream pdfStream, ConverterProperties converterProperties)
        {
            string dir = Path.Combine(Path.GetTempPath(), "html2pdf_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string html = Path.Combine(dir, "in.html");
                string pdf = Path.Combine(dir, "out.pdf");
                using (FileStream f = File.Create(html))
                {
                    htmlStream.CopyTo(f);
                }
                Stubs.Wkhtmltopdf.Convert(html, pdf);
                using (FileStream f = File.OpenRead(pdf))
                {
                    f.CopyTo(pdfStream);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
