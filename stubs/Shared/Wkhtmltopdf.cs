// Part of the stand-ins: one run of Debian's wkhtmltopdf, linked into the Aspose.Words and iText
// stand-ins, which both hand HTML pages on to it.
using System.Diagnostics;
using System.IO;

namespace Stubs
{
    internal static class Wkhtmltopdf
    {
        // Writes pdfFile from htmlFile; no PDF, or an empty one, throws with the tool's error output.
        internal static void Convert(string htmlFile, string pdfFile)
        {
            var psi = new ProcessStartInfo("wkhtmltopdf")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            };
            foreach (string arg in new[] { "--quiet", "--encoding", "utf-8", "--enable-local-file-access", htmlFile, pdfFile })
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
            if (!File.Exists(pdfFile) || new FileInfo(pdfFile).Length == 0)
            {
                throw new IOException("wkhtmltopdf failed: " + err);
            }
        }
    }
}
