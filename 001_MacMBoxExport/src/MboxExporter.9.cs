/*
 * Builds output file names for converted files and converts content into PDF, RTF, DOCX-style or
 * text files. It also opens an IMAP client and prepares a temporary working folder. The name
 * builders return a path through a ref parameter. They swap the last four characters of the source
 * name for a new extension and, for long or taken names, fall back to numbered "_Output" names.
 * The converters write to a given output path with NReco's wkhtmltopdf wrapper, iText or
 * Aspose.Words, picking the tool by a numeric type. Shared state lives in static ConstantsDll
 * fields: the input list, the image switch and the temporary folder paths. Most failures are
 * logged through LogDll.WriteErrorLog and come back as a bool or int status instead of an
 * exception.
 */
namespace MacMBoxExport
{
    using System;
    using System.IO;
    using System.Text;

    public partial class MboxExporter
    {
        public bool MakeUniquePdfName(ref string strPDFFileName, string strActualFileName, string temp, string strFileSavingName)
        {
            try
            {
                int nameLength = strActualFileName.Length;
                // Dropping the last four characters assumes a three-letter extension, so
                // "/out/mail.htm" becomes "/out/mail.pdf". A name shorter than four characters
                // makes Substring throw, and the catch below handles it.
                strPDFFileName = strActualFileName.Substring(0, nameLength - 4);
                strPDFFileName = strPDFFileName + ".pdf";
                int counter = 0;
                // While the derived name exists, numbered names are tried under
                // temp/strFileSavingName, for example "0_Output.pdf", then "1_Output.pdf", until
                // one is free.
                while (File.Exists(strPDFFileName))
                {
                    strPDFFileName = temp + @"/" + strFileSavingName + @"/" + counter.ToString() + @"_Output.pdf";
                    counter += 1;
                }
                // 259 characters is the classic Windows path limit. A longer name is rebuilt in the
                // source's folder from only the last 11 characters of the source name.
                if (strPDFFileName.Length > 259)
                {
                    string shortPath = "";
                    // Example: for "/out/message_0001.html", Remove keeps the last 11 characters,
                    // "e_0001.html", so the first candidate is "/out/e_0001.html_Output.pdf".
                    shortPath = Path.GetDirectoryName(strActualFileName) + @"/" + strActualFileName.Remove(0, strActualFileName.Length - 11);
                    strPDFFileName = shortPath;
                    strPDFFileName = strPDFFileName + @"_Output.pdf";
                    counter = 0;
                    // The retries add "_0_Output.pdf", "_1_Output.pdf", ... after the short path,
                    // in the same folder.
                    while (File.Exists(strPDFFileName))
                    {
                        strPDFFileName = shortPath + @"_" + counter.ToString() + @"_Output.pdf";
                        counter += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is formatted with the shared ConstantsDll.One pattern and logged
                // before the method returns.
                string message = string.Format(ConstantsDll.One, ex);
                bool logged = LogDll.WriteErrorLog("" + message + @"[replacePDFpath()]PDFconvert_fileSize
" );
                return true;
            }
            return false;
        }
        /// <summary>
        /// The type picks the output. With 1, the HTML file at strActualFileName is converted to
        /// PDF. With 2, 3 and 4, the bdy string is saved through Aspose.Words as RTF, PDF or plain
        /// text. It returns true once a save step finishes and false after a logged failure.
        /// </summary>
        public bool threefour(string bdy, string strPDFFileName, int type, string strActualFileName)
        {
            try
            {
                // Every path inside this branch returns, so the shared Aspose code after it runs
                // only for type values other than 1.
                if (type == 1)
                {
                    try
                    {
                        try
                        {
                            // The first attempt renders the HTML file with wkhtmltopdf from
                            // resources/WkHtmlToPdf, using A4 width and a 2000mm page height.
                            NReco.PdfGenerator.HtmlToPdfConverter converter = new NReco.PdfGenerator.HtmlToPdfConverter();
                            converter.License.SetLicenseKey("BelvaVel", "YOUR_NRECO_LICENSE_KEY");
                            converter.WkHtmlToPdfExeName = "wkhtmltopdf.exe";
                            converter.CustomWkHtmlPageArgs = "--disable-smart-shrinking --page-size A4 --page-height 2000mm";
                            converter.PdfToolPath = "resources/WkHtmlToPdf";
                            converter.GeneratePdfFromFile(strActualFileName, null, strPDFFileName);
                            return true;
                        }
                        catch (Exception convertEx)
                        {
                            // Only an abnormal exit of the tool, told at the start of the
                            // exception's own message, goes on to the fallbacks below.
                            string convertMessage = string.Format("" + @"[threefour]genExportpdf_method-3 
{0}
", convertEx);
                            bool convertLogged = LogDll.WriteErrorLog("" + convertMessage + @"[hierPDFPath()]PDFconvert_fileSize
" );
                            if (convertEx.Message.IndexOf("Process exited abnormally, ExitCode=") != 0)
                            {
                                return false;
                            }
                            try
                            {
                                // A partial PDF left by the failed wkhtmltopdf run is removed
                                // first. The OpenOrCreate below then starts from an empty file and
                                // not from old bytes.
                                if (File.Exists(strPDFFileName))
                                {
                                    File.Delete(strPDFFileName);
                                }
                                using (FileStream htmlStream = File.Open(strActualFileName, FileMode.Open))
                                {
                                    using (FileStream pdfStream = File.Open(strPDFFileName, FileMode.OpenOrCreate))
                                    {
                                        // The second attempt is iText's HTML converter, reading
                                        // the same source file as a stream.
                                        iText.Html2pdf.ConverterProperties properties = new iText.Html2pdf.ConverterProperties();
                                        iText.Html2pdf.HtmlConverter.ConvertToPdf(htmlStream, pdfStream, properties);
                                    }
                                }
                                return true;
                            }
                            catch (Exception itextEx)
                            {
                                string itextMessage = string.Format("" + @"[threefour]genExportpdf_method-3 
{0}
", itextEx);
                                bool itextLogged = LogDll.WriteErrorLog("" + itextMessage + @"[hierPDFPath()]PDFconvert_fileSize
" );
                                // Output left by the failed iText attempt is removed before the
                                // last attempt rebuilds the PDF from the bdy string.
                                if (File.Exists(strPDFFileName))
                                {
                                    File.Delete(strPDFFileName);
                                }
                                try
                                {
                                    // The third attempt loads the body string as UTF-8 into
                                    // Aspose.Words and saves it as PDF.
                                    byte[] fallbackBytes = Encoding.UTF8.GetBytes(bdy);
                                    MemoryStream fallbackStream = new MemoryStream(fallbackBytes);
                                    StreamWriter fallbackWriter = new StreamWriter(fallbackStream);
                                    fallbackWriter.Write(bdy);
                                    fallbackWriter.Flush();
                                    Aspose.Words.Loading.LoadOptions fallbackOptions = new Aspose.Words.Loading.LoadOptions();
                                    fallbackOptions.Encoding = Encoding.UTF8;
                                    Aspose.Words.Document fallbackDocument = new Aspose.Words.Document(fallbackStream, fallbackOptions);
                                    if (type == 1)
                                    {
                                        Aspose.Words.Saving.SaveOutputParameters fallbackResult = fallbackDocument.Save(strPDFFileName, Aspose.Words.SaveFormat.Pdf);
                                    }
                                    return true;
                                }
                                catch (Exception wordsEx)
                                {
                                    string wordsMessage = string.Format("" + @"[threefour]genExportpdf_method-3 
{0}
", wordsEx);
                                    bool wordsLogged = LogDll.WriteErrorLog("" + wordsMessage + @"[hierPDFPath()]PDFconvert_fileSize
" );
                                    return false;
                                }
                            }
                        }
                    }
                    catch (Exception outerEx)
                    {
                        string outerMessage = string.Format("" + @"[threefour]genExportpdf_method-3 
{0}
", outerEx);
                        bool outerLogged = LogDll.WriteErrorLog("" + outerMessage + @"[hierPDFPath()]PDFconvert_fileSize
" );
                        return false;
                    }
                }
                // This part is reached only for type values other than 1. The body text is loaded
                // as a UTF-8 Aspose.Words document.
                byte[] bodyBytes = Encoding.UTF8.GetBytes(bdy);
                MemoryStream bodyStream = new MemoryStream(bodyBytes);
                StreamWriter bodyWriter = new StreamWriter(bodyStream);
                bodyWriter.Write(bdy);
                bodyWriter.Flush();
                Aspose.Words.Loading.LoadOptions loadOptions = new Aspose.Words.Loading.LoadOptions();
                loadOptions.Encoding = Encoding.UTF8;
                Aspose.Words.Document document = new Aspose.Words.Document(bodyStream, loadOptions);
                // Any type outside 2, 3 and 4 saves nothing here, and the method still returns
                // true.
                if (type == 2)
                {
                    Aspose.Words.Saving.SaveOutputParameters rtfResult = document.Save(strPDFFileName, Aspose.Words.SaveFormat.Rtf);
                }
                if (type == 3)
                {
                    Aspose.Words.Saving.SaveOutputParameters pdfResult = document.Save(strPDFFileName, Aspose.Words.SaveFormat.Pdf);
                }
                if (type == 4)
                {
                    Aspose.Words.Saving.SaveOutputParameters textResult = document.Save(strPDFFileName, Aspose.Words.SaveFormat.Text);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure in the Aspose load or save is logged, and the method falls through to
                // return false.
                string message = string.Format(ConstantsDll.One, ex);
                bool logged = LogDll.WriteErrorLog("" + message + @"[hierPDFPath()]PDFconvert_fileSize
" );
            }
            return false;
        }
        /// <summary>
        /// The int status means the following: 0 when the input list is empty or the client was
        /// built; 2 for a "No service matching" error or any failure outside the inner try; 3 for a
        /// server-response parse error; 4 for other client construction failures.
        /// </summary>
        public int threefive(string IMAPEmail, string IMAPPass, string IMAPHost, string IMAPPort, ref Aspose.Email.Clients.Imap.ImapClient imapClient)
        {
            try
            {
                // The IMAP client is created only when ConstantsDll.inputListFin holds at least
                // one entry. Otherwise imapClient is left unchanged and 0 is returned.
                if (ConstantsDll.inputListFin.Count > 0)
                {
                    int port = 0;
                    // A port that isn't a valid integer makes int.Parse throw. The outer catch
                    // turns that into status 2.
                    port = int.Parse(IMAPPort);
                    try
                    {
                        // The client is returned through the ref parameter, so the caller receives
                        // the configured instance.
                        imapClient = new Aspose.Email.Clients.Imap.ImapClient(IMAPHost, port, IMAPEmail, IMAPPass);
                        imapClient.Timeout = 100000;
                        imapClient.SecurityOptions = Aspose.Email.Clients.SecurityOptions.Auto;
                    }
                    catch (Exception ex)
                    {
                        string message = string.Format(ConstantsDll.One, ex);
                        bool logged = LogDll.WriteErrorLog("" + message + @"[runIMAP()]import_fileSize
" );
                        // Both checks search the formatted log message, ignoring case. The first
                        // match decides the status.
                        if (message.IndexOf("No service matching your request is available.\r\n", StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            return 2;
                        }
                        if (message.IndexOf("Error while parsing server response (A00000002).", StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            return 3;
                        }
                        return 4;
                    }
                    string accessToken = imapClient.AccessToken;
                    Aspose.Email.Clients.IConnection connection = imapClient.CurrentConnection;
                    if (imapClient == null)
                    {
                        bool failureLogged = LogDll.WriteErrorLog(@"[runIMAP()]import_fileSize.IMAP connect failed
" );
                        return 4;
                    }
                }
            }
            catch
            {
                return 2;
            }
            return 0;
        }
        /// <summary>
        /// This builds a ".docx" path from the source name. Unlike the PDF builder, it looks for a
        /// free name only when the derived path is over 259 characters. A shorter derived name is
        /// returned even if that file exists. It returns true on success.
        /// </summary>
        public bool threesix(ref string strPDFFileName, string strActualFileName)
        {
            try
            {
                int nameLength = strActualFileName.Length;
                strPDFFileName = strActualFileName.Substring(0, nameLength - 4);
                strPDFFileName = strPDFFileName + ".docx";
                if (strPDFFileName.Length > 259)
                {
                    string shortPath = "";
                    // Example: "/out/message_0001.html" gives the short path "/out/e_0001.html",
                    // then "/out/e_0001.html_Output.docx", then "..._0_Output.docx" and so on
                    // while taken.
                    shortPath = Path.GetDirectoryName(strActualFileName) + @"/" + strActualFileName.Remove(0, strActualFileName.Length - 11);
                    strPDFFileName = shortPath;
                    strPDFFileName = strPDFFileName + @"_Output.docx";
                    int counter = 0;
                    while (File.Exists(strPDFFileName))
                    {
                        strPDFFileName = shortPath + @"_" + counter.ToString() + @"_Output.docx";
                        counter += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                string message = string.Format(ConstantsDll.One, ex);
                bool logged = LogDll.WriteErrorLog("" + message + @"[replacePDFpath()]PDFconvert_fileSize
" );
                // On failure the source file itself is deleted before false is returned.
                if (File.Exists(strActualFileName))
                {
                    File.Delete(strActualFileName);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// This is the same scheme as threesix with ".pptx" names. On failure it deletes the source
        /// file and returns false.
        /// </summary>
        public bool threeseven(ref string strPDFFileName, string strActualFileName)
        {
            try
            {
                int nameLength = strActualFileName.Length;
                strPDFFileName = strActualFileName.Substring(0, nameLength - 4);
                strPDFFileName = strPDFFileName + ".pptx";
                if (strPDFFileName.Length > 259)
                {
                    string shortPath = "";
                    // The source keeps only its last 11 characters, in its own folder, and
                    // "_Output.pptx" or "_N_Output.pptx" is added.
                    shortPath = Path.GetDirectoryName(strActualFileName) + @"/" + strActualFileName.Remove(0, strActualFileName.Length - 11);
                    strPDFFileName = shortPath;
                    strPDFFileName = strPDFFileName + @"_Output.pptx";
                    int counter = 0;
                    while (File.Exists(strPDFFileName))
                    {
                        strPDFFileName = shortPath + @"_" + counter.ToString() + @"_Output.pptx";
                        counter += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                string message = string.Format(ConstantsDll.One, ex);
                LogDll.WriteErrorLog("" + message + @"[replacePDFpath()]PDFconvert_fileSize
" );
                if (File.Exists(strActualFileName))
                {
                    File.Delete(strActualFileName);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// This converts the HTML file at strActualFileName to a PDF at strPDFFileName with
        /// wkhtmltopdf, after removing any file already at the output path. It returns true when
        /// the conversion finishes.
        /// </summary>
        public bool threeEight(string strActualFileName, string strPDFFileName)
        {
            try
            {
                if (File.Exists(strPDFFileName))
                {
                    File.Delete(strPDFFileName);
                }
                NReco.PdfGenerator.HtmlToPdfConverter converter = new NReco.PdfGenerator.HtmlToPdfConverter();
                converter.License.SetLicenseKey("BelvaVel", "YOUR_NRECO_LICENSE_KEY");
                converter.WkHtmlToPdfExeName = "wkhtmltopdf.exe";
                // "--images" is passed when ConstantsDll.bExImage is false, "--no-images" when true.
                if (!ConstantsDll.bExImage)
                {
                    converter.CustomWkHtmlPageArgs = "--disable-smart-shrinking --page-size A4 --page-height 2000mm --images";
                }
                else
                {
                    converter.CustomWkHtmlPageArgs = "--disable-smart-shrinking --page-size A4 --page-height 2000mm --no-images";
                }
                converter.PdfToolPath = "resources/WkHtmlToPdf";
                converter.GeneratePdfFromFile(strActualFileName, null, strPDFFileName);
                return true;
            }
            catch (Exception ex)
            {
                string message = string.Format("" + @"[threefour]genExportpdf_method-3 
{0}
", ex);
                bool logged = LogDll.WriteErrorLog("" + message + @"[convert2pdf()]PDFconvert_fileSize
" );
                // An abnormal wkhtmltopdf exit still counts as success only when the formatted
                // exception text also contains the quoted File.Open call. Every other failure
                // returns false.
                if (ex.Message.IndexOf("Process exited abnormally, ExitCode=") == 0)
                {
                    if (message.IndexOf("File.Open(string pdfFilePath, FileMode.Create, FileAccess.Write, FileShare.None);") >= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Turns strTmpFolder, passed by ref, into &lt;folder&gt;/Input_zero/ with a trailing
        /// separator. It makes sure the ConvertedInputs and SeparatedInputs subfolders exist and
        /// records them in ConstantsDll. It returns 4 on success and 3 on any IO failure, which it
        /// logs.
        /// </summary>
        public int FourZero(ref string strTmpFolder)
        {
            // The trailing separator check avoids a doubled "/": "/tmp" and "/tmp/" both become
            // "/tmp/Input_zero/". An empty string makes Substring throw, and that happens outside
            // the try, so the exception reaches the caller.
            if (strTmpFolder.Substring(strTmpFolder.Length - 1, 1) != @"/")
            {
                strTmpFolder = strTmpFolder + @"/Input_zero/";
            }
            else
            {
                strTmpFolder = strTmpFolder + @"Input_zero/";
            }
            // This is cleared before any directory work, so after a failed creation of the top
            // folder the SeparatedInputs path stays empty.
            ConstantsDll.strTmpFolderAddAttachments = "";
            try
            {
                if (!Directory.Exists(strTmpFolder))
                {
                    Directory.CreateDirectory(strTmpFolder);
                    ConstantsDll.strTmpFolderEmbedAttachments = strTmpFolder + @"ConvertedInputs/";
                    ConstantsDll.strTmpFolderAddAttachments = strTmpFolder + @"SeparatedInputs/";
                }
                // Both subfolder paths are assigned and created even when Input_zero already
                // existed, so the ConstantsDll paths always point under the current folder after
                // success.
                ConstantsDll.strTmpFolderEmbedAttachments = strTmpFolder + @"ConvertedInputs/";
                if (!Directory.Exists(ConstantsDll.strTmpFolderEmbedAttachments))
                {
                    Directory.CreateDirectory(ConstantsDll.strTmpFolderEmbedAttachments);
                }
                ConstantsDll.strTmpFolderAddAttachments = strTmpFolder + @"SeparatedInputs/";
                if (!Directory.Exists(ConstantsDll.strTmpFolderAddAttachments))
                {
                    Directory.CreateDirectory(ConstantsDll.strTmpFolderAddAttachments);
                }
                return 4;
            }
            catch (Exception ex)
            {
                // Any exception from directory creation, such as a missing permission or an
                // invalid path, is logged and reported as status 3.
                string message = string.Format("" + @"[threefour]genExportpdf_method-3 
{0}
", ex);
                bool logged = LogDll.WriteErrorLog("" + message + @"[GetTmpFolderName()]TmpFolder_fileSize
" );
                return 3;
            }
        }
    }
}
