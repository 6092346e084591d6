// Stand-in for iText pdfHTML (HtmlConverter), handing on to Debian's wkhtmltopdf.
using System;
using System.Diagnostics;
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
                var psi = new ProcessStartInfo("wkhtmltopdf")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                };
                foreach (string arg in new[] { "--quiet", "--encoding", "utf-8", "--enable-local-file-access", html, pdf })
                {
                    psi.ArgumentList.Add(arg);
                }
                string err;
                using (Process p = Process.Start(psi))
                {
                    p.StandardOutput.ReadToEndAsync();
                    err = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                }
                if (!File.Exists(pdf) || new FileInfo(pdf).Length == 0)
                {
                    throw new IOException("wkhtmltopdf failed: " + err);
                }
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
