// Stand-in for NReco.PdfGenerator's HtmlToPdfConverter, handing on to the wkhtmltopdf tool it names.
using System;
using System.Diagnostics;
using System.IO;

namespace NReco.PdfGenerator
{
    /// <summary>
    /// License keys are ignored here, whereas NReco would apply them.
    /// </summary>
    public class LicenseInfo
    {
        public void SetLicenseKey(string owner, string key)
        {
        }
    }

    public class HtmlToPdfConverter
    {
        public LicenseInfo License { get; } = new LicenseInfo();
        public string PdfToolPath { get; set; } = AppContext.BaseDirectory;
        public string WkHtmlToPdfExeName { get; set; } = "wkhtmltopdf";
        public string CustomWkHtmlPageArgs { get; set; }

        // Runs PdfToolPath/WkHtmlToPdfExeName on the HTML file; a missing tool throws as Process.Start does.
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            // coverHtml is ignored here, whereas NReco adds it as a cover page.
            var psi = new ProcessStartInfo(Path.Combine(PdfToolPath ?? "", WkHtmlToPdfExeName))
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            };
            psi.ArgumentList.Add("--quiet");
            foreach (string arg in (CustomWkHtmlPageArgs ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                psi.ArgumentList.Add(arg);
            }
            psi.ArgumentList.Add(htmlFilePath);
            psi.ArgumentList.Add(outputPdfFilePath);
            using (Process p = Process.Start(psi))
            {
                p.StandardOutput.ReadToEndAsync();
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0 || !File.Exists(outputPdfFilePath))
                {
                    throw new Exception("Process exited abnormally, ExitCode=" + p.ExitCode + ": " + err);
                }
            }
        }
    }
}
