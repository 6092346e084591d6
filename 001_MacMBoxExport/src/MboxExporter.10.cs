/*
 * Turns one exported message into a single PDF and can fold its attachments into it. FourEight
 * saves each attachment of the shared ConstantsDll.mailMessageObj to a folder and converts the
 * message's HTML file to PDF, trying up to three converters in turn. Depending on its flags, it
 * then embeds the saved files, appends them as converted pages through the shared
 * ConstantsDll.pdfDocument, stamps every page, or rebuilds the PDF from rendered page images.
 * Attached messages go through FourEightByMsg, which adds their pages to the same shared document
 * and saves their own attachments into the _empty subfolder. Most steps write to a scratch name
 * and then replace strPDFFileName, so each step works on the previous step's result and the order
 * matters. The method returns 500 when no converter produced the PDF, 102 when page images can't
 * be rendered or merged, and 200 otherwise, even when later steps only logged an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using Aspose.Email;
using Syncfusion.XlsIORenderer;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.PresentationRenderer;
using Syncfusion.Drawing;
using Syncfusion.Presentation;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using NReco.PdfGenerator;

using iText.Kernel.Pdf.Filespec;
using iText.Html2pdf;


namespace MacMBoxExport
{
    public partial class MboxExporter
    {

        /// <summary>
        /// strActualFileName is the HTML source and strPDFFileName the PDF that every step rewrites
        /// in place. strAttPathCreate is the folder the attachments are saved into.
        /// bSelectedChcekBox4Val turns on embedding, bSelectedChcekBox1Val turns on merging,
        /// bSelectedChcekBox3Val keeps the saved attachments and bSelectedChcekBox2Val turns on the
        /// page-image rebuild. strProductType turns on stamping, and strTmpFolder is read when
        /// files are embedded again after the rebuild.
        /// </summary>
        public int FourEight(string strActualFileName, Aspose.Email.Mapi.MapiMessage mapiMessageObj, string strTmpFolder, bool bSelectedChcekBox1Val, String[] strListExt, bool bSelectedChcekBox3Val, string strAttPathCreate, string strPDFFileName, bool bSelectedChcekBox4Val, string strProductType, bool bSelectedChcekBox2Val)
        {
            #region "Attachment Loop"

            #region "Iterator"

            // Attachments are read from the shared ConstantsDll.mailMessageObj, not from a
            // parameter, so it must already hold the current message when this runs. Each
            // attachment sits in its own try, so one failure is logged below and the loop goes on
            // with the next.
            foreach (Aspose.Email.Attachment atch in ConstantsDll.mailMessageObj.Attachments)
            {
                try
                {
                    // The name of the attachment is the starting point for the saved file name;
                    // nothing else about the attachment is used for naming.
                    string atchFile_Name = atch.Name;
                    // An attachment with a null or empty name gets a GUID, so every saved file has
                    // some name.
                    if (string.IsNullOrEmpty(atchFile_Name))
                        atchFile_Name = Guid.NewGuid().ToString();

                    // Each character that is not allowed in a file name becomes an underscore, one
                    // replace per character. For example, a/b:c?.txt is saved as a_b_c_.txt.
                    atchFile_Name = atchFile_Name.Replace(@"\", @"_");
                    atchFile_Name = atchFile_Name.Replace(@"*", @"_");
                    atchFile_Name = atchFile_Name.Replace(@"?", @"_");
                    atchFile_Name = atchFile_Name.Replace(@":", @"_");
                    atchFile_Name = atchFile_Name.Replace("<", @"_");
                    atchFile_Name = atchFile_Name.Replace(">", @"_");
                    atchFile_Name = atchFile_Name.Replace("'", @"_");
                    atchFile_Name = atchFile_Name.Replace(@"""", "_");
                    atchFile_Name = atchFile_Name.Replace(@"/", "_");
                    atchFile_Name = atchFile_Name.Replace(">", @"_");
                    atchFile_Name = atchFile_Name.Replace(@"|", @"_");

                    // An attachment whose media type matches ConstantsDll.message_rfc_822,
                    // ignoring case, is treated as an attached message. It is parsed with
                    // Aspose.Email and written back out as an .eml file, which the merge loop
                    // later passes to FourEightByMsg.
                    if (atch.ContentType.MediaType.Equals(ConstantsDll.message_rfc_822, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The message is loaded straight from the attachment's content stream, so
                        // nothing is written to disk until the free name is known.
                        MailMessage tmpeml = Aspose.Email.MailMessage.Load(atch.ContentStream);
                        string strEmlName = atchFile_Name;
                        atchFile_Name += ".eml";
                        int i = 1;
                        // Until a free name is found, a counter goes before .eml. If note.eml
                        // exists the message is saved as note_1.eml, then note_2.eml, and so on.
                        while (File.Exists(strAttPathCreate + @"/" + atchFile_Name))
                        {
                            // The retry name is built from the cleaned name.
                            atchFile_Name = strEmlName + @"_" + i.ToString() + ".eml";
                            i = i + 1;
                        }
                        // The attached message is saved in the default EML format under the free
                        // name found above.
                        tmpeml.Save(System.IO.Path.Combine(strAttPathCreate, atchFile_Name), Aspose.Email.SaveOptions.DefaultEml);
                    }
                    else
                    {
                        // FileInfo is used only to split the name; the file does not have to
                        // exist. ext keeps its leading dot, such as .docx.
                        FileInfo fi = new FileInfo(atchFile_Name);
                        string ext = fi.Extension;

                        int i = 1;
                        // On Windows a forward slash also works as a separator, so this existence
                        // test and the Path.Combine save below point at the same file.
                        while (File.Exists(strAttPathCreate + @"/" + atchFile_Name))
                        {
                            atchFile_Name = fi.Name + @"_" + i.ToString() + ext;
                            i = i + 1;
                        }
                        // All other attachments are written out with their content unchanged.
                        atch.Save(System.IO.Path.Combine(strAttPathCreate, atchFile_Name));
                    }

                }
                catch (Exception ex)
                {
                    // The exception text goes through the format ConstantsDll.One before it is
                    // logged. The logger's return value is not used here or anywhere else in the
                    // method.
                    string err = string.Format(ConstantsDll.One, ex);
                    bool rtt = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Loop Exception in Attachments ---" + Environment.NewLine);
                }
            }

            #endregion

            try
            {
                // This is the first of up to three converters for the message HTML. NReco's
                // HtmlToPdfConverter runs the wkhtmltopdf program found in the set folder.
                var d2 = new HtmlToPdfConverter();
                d2.License.SetLicenseKey("<license-owner>", "<license-key>");
                d2.WkHtmlToPdfExeName = @"wkhtmltopdf.exe";
                d2.PdfToolPath = @"C:\wkhtmltopdf\bin";
                // All four page margins are set to zero and smart shrinking is turned off, so the
                // page keeps the HTML's own layout and size.
                d2.CustomWkHtmlPageArgs = "--margin-bottom 0mm --margin-top 0mm --margin-left 0mm --margin-right 0mm --disable-smart-shrinking";

                // generate pdf from HTML file

                d2.GeneratePdfFromFile(strActualFileName, null, strPDFFileName);
            }
            catch (Exception ex)
            {
                // When the first converter throws, the error is logged and the iText converter is
                // tried next.
                string err = string.Format("{0}", ex);
                bool mm = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - File Generate Exception. Trying the next converter ---" + Environment.NewLine);

                #region "Attempt Catch1"

                try
                {
                    // Any partial output left by the failed converter is removed first. A failure
                    // to remove it is ignored, because the next converter creates the file again.
                    if (File.Exists(strPDFFileName))
                    {
                        File.Delete(strPDFFileName);
                    }
                }
                catch
                {

                }

                try
                {
                    // This is the second converter. iText's html2pdf reads the HTML file as a
                    // stream and writes the PDF using default properties.
                    ConverterProperties converterProperties = new ConverterProperties();

                    using (var file = new FileStream(strPDFFileName, FileMode.Create, FileAccess.Write))
                    {
                        using (var stream = File.OpenRead(strActualFileName))
                        {
                            // Both streams are in using blocks, so the output file is closed even
                            // when the conversion throws. That lets the next fallback delete it.
                            HtmlConverter.ConvertToPdf(stream, file, converterProperties);
                        }
                    }
                }
                catch (Exception ext1)
                {
                    string errExt1 = string.Format("{0}", ext1);
                    bool exterr1 = LogDll.WriteErrorLog("FourEight() - Exception: " + errExt1 + " - File Generate Exception ---" + Environment.NewLine);

                    #region "Attempt Catch2"

                    try
                    {
                        // The partial output from iText is removed before the last converter runs,
                        // for the same reason as above.
                        if (File.Exists(strPDFFileName))
                        {
                            File.Delete(strPDFFileName);
                        }
                    }
                    catch
                    {

                    }

                    try
                    {
                        // This is the third and last converter. Aspose.Words loads the HTML with
                        // UTF-8 as its encoding and saves it as PDF.
                        Aspose.Words.Loading.LoadOptions options = new Aspose.Words.Loading.LoadOptions { Encoding = Encoding.UTF8 };

                        using (var stream2 = File.OpenRead(strActualFileName))
                        {
                            // Aspose.Words works out the format from the content of the stream.
                            // The Encoding option only sets how the text is read.
                            Aspose.Words.Document doc = new Aspose.Words.Document(stream2, options);

                            doc.Save(strPDFFileName, Aspose.Words.SaveFormat.Pdf);
                        }
                    }
                    catch (Exception ext2)
                    {
                        string errExt2 = string.Format("{0}", ext2);
                        bool exterr2 = LogDll.WriteErrorLog("FourEight() - Exception: " + errExt2 + " - File Generate Exception ---" + Environment.NewLine);
                        // Only when all three converters have failed does the method stop,
                        // returning 500 before any attachment work. The HTML source file is left
                        // in place in that case, because its delete comes later in the method.
                        return 500;
                    }

                    #endregion
                }
                #endregion
            }

            #region "Attachment Merge"

            string tmpFile = string.Empty;
            // tmpFile is the output name with its last four characters, normally .pdf, replaced by
            // 4dl1.pdf. For example, C:\out\mail.pdf becomes C:\out\mail4dl1.pdf. The name must be
            // at least four characters long, and this line is outside any try, so a shorter name
            // throws out of the method. The embedding step, the merge step and the re-embedding
            // after the rebuild all reuse this same scratch name.
            tmpFile = strPDFFileName.Remove(strPDFFileName.Length - 4);

            tmpFile += @"4dl1.pdf";

            try
            {
                // With bSelectedChcekBox4Val set and at least one attachment on the message, every
                // file saved under strAttPathCreate, subfolders included, is embedded into the PDF
                // as a file attachment.
                if (bSelectedChcekBox4Val)
                {
                    if (ConstantsDll.mailMessageObj.Attachments.Count > 0)
                    {
                        // iText opens the current PDF for reading and writes the changed copy to
                        // tmpFile as PDF 2.0, because the same file cannot be read and rewritten
                        // in place.
                        var reader = new iText.Kernel.Pdf.PdfReader(strPDFFileName);
                        iText.Kernel.Pdf.PdfWriter writer = new iText.Kernel.Pdf.PdfWriter(tmpFile, new iText.Kernel.Pdf.WriterProperties().SetPdfVersion(iText.Kernel.Pdf.PdfVersion.PDF_2_0));
                        iText.Kernel.Pdf.PdfDocument pdf = new iText.Kernel.Pdf.PdfDocument(reader, writer);

                        // Add the saved attachments as embedded files
                        iText.Layout.Document doc = new iText.Layout.Document(pdf);
                        foreach (var v in Directory.EnumerateFiles(strAttPathCreate, "*.*", SearchOption.AllDirectories))
                        {
                            FileInfo fi1 = new FileInfo(v);
                            byte[] file = System.IO.File.ReadAllBytes(v);
                            // Each file is read whole into memory. Its file name serves both as
                            // the embedded file's name and as the key passed to AddFileAttachment.
                            PdfFileSpec fs = PdfFileSpec.CreateEmbeddedFileSpec(pdf, file, null, fi1.Name, null, null, null);

                            pdf.AddFileAttachment(fi1.Name, fs);
                        }

                        // Closing the document writes tmpFile and releases the reader. This has to
                        // happen before the original can be deleted and replaced.
                        pdf.Close();

                        if (File.Exists(strPDFFileName))
                            File.Delete(strPDFFileName);

                        // The embedded copy replaces the original. An exception thrown before the
                        // delete leaves strPDFFileName as it was, without embedded files, and is
                        // only logged below.
                        File.Move(tmpFile, strPDFFileName);

                        File.Delete(tmpFile);

                    }
                }
            }
            catch (Exception ex)
            {
                string err = string.Format("{0}", ex);
                bool mm = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Embedding attachments ---" + Environment.NewLine);
            }

            #endregion

            // With bSelectedChcekBox1Val set, the message PDF and its attachments are combined
            // into one document through the shared ConstantsDll.pdfDocument.
            if (bSelectedChcekBox1Val)
            {
                try
                {
                    // _empty is a subfolder of the attachment folder. FourEightByMsg saves the
                    // attachments of attached messages there.
                    string newFilePath = strAttPathCreate + @"/_empty";

                    if (!Directory.Exists(newFilePath))
                    {
                        DirectoryInfo di1 = Directory.CreateDirectory(newFilePath);
                    }

                    // A fresh shared document is created for this message. The message's own PDF
                    // goes to MergePdf before any attachment, so it comes first in the merge
                    // order.
                    ConstantsDll.pdfDocument = new Syncfusion.Pdf.PdfDocument();
                    MergePdf(strPDFFileName);
                    // Each saved file, subfolders included, is checked against the branches below
                    // in order, by extension and ignoring case. The first match decides how the
                    // file becomes pages, and a file that matches none is skipped.
                    foreach (var v in Directory.EnumerateFiles(strAttPathCreate, "*.*", SearchOption.AllDirectories))
                    {
                        if (v.EndsWith(ConstantsDll.word_ext, StringComparison.CurrentCultureIgnoreCase) || v.EndsWith(ConstantsDll.word_ext2, StringComparison.CurrentCultureIgnoreCase))
                        {
                            try
                            {
                                // Word files are rendered to PDF by Syncfusion DocIO and saved
                                // next to the source as name.ext.pdf. That file is passed to
                                // MergePdf and then deleted. A failure is logged and the file is
                                // skipped.
                                DocIORenderer rn1 = new DocIORenderer();
                                //Load a Word document.
                                var fs = new FileStream(v, FileMode.Open, FileAccess.Read);
                                // FormatType.Auto lets DocIO detect the document format from the
                                // file content instead of the extension.
                                WordDocument wd = new WordDocument(fs, Syncfusion.DocIO.FormatType.Auto);
                                //Convert the Word document to PDF document.
                                PdfDocument pd1 = rn1.ConvertToPDF(wd);
                                FileStream ostreamnew = new FileStream(v + @".pdf", FileMode.Create);
                                pd1.Save(ostreamnew);
                                // The PDF, renderer, Word document and both streams are released
                                // before MergePdf is called, so the new PDF file is fully written
                                // and closed when it is read.
                                pd1.Close();
                                rn1.Dispose();
                                wd.Dispose();
                                fs.Close();
                                ostreamnew.Close();
                                MergePdf(v + @".pdf");
                                try
                                {
                                    // A failure to delete the scratch PDF is only logged; the loop
                                    // still moves on to the next file.
                                    File.Delete(v + @".pdf");
                                }
                                catch (Exception e)
                                {
                                    string err = string.Format("{0}", e);
                                    bool kk = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Deleting converted Word file ---" + Environment.NewLine);
                                }
                                continue;
                            }
                            catch (Exception ex)
                            {
                                string err = string.Format("{0}", ex);
                                bool kw = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Converting Word file ---" + Environment.NewLine);
                                continue;
                            }
                        }
                        else if (v.EndsWith(ConstantsDll.excel_ext, StringComparison.CurrentCultureIgnoreCase) || v.EndsWith(ConstantsDll.excel_ext2, StringComparison.CurrentCultureIgnoreCase))
                        {
                            try
                            {
                                // Spreadsheets follow the same steps through Syncfusion XlsIO.
                                // Here a conversion failure is skipped without a log entry.
                                XlsIORenderer rn1 = new XlsIORenderer();
                                FileStream fs = new FileStream(v, FileMode.Open, FileAccess.Read);
                                PdfDocument pd1 = rn1.ConvertToPDF(fs);
                                FileStream ostreamnew = new FileStream(v + @".pdf", FileMode.Create);
                                pd1.Save(ostreamnew);
                                pd1.Close();
                                fs.Close();
                                ostreamnew.Close();
                                MergePdf(v + @".pdf");
                                try
                                {
                                    File.Delete(v + @".pdf");
                                }
                                catch (Exception e)
                                {
                                    string err = string.Format("{0}", e);
                                    bool kk = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Deleting converted Excel file ---" + Environment.NewLine);
                                }
                                continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        else if (v.EndsWith(ConstantsDll.ppt_ext, StringComparison.CurrentCultureIgnoreCase) || v.EndsWith(ConstantsDll.ppt_ext2, StringComparison.CurrentCultureIgnoreCase))
                        {
                            try
                            {
                                // Presentations are opened and converted by Syncfusion's
                                // presentation renderer, then merged and deleted like the files
                                // above. Failures are skipped silently.
                                PdfDocument pdfDoc = PresentationToPdfConverter.Convert(Presentation.Open(v));
                                FileStream ostreamnew = new FileStream(v + @".pdf", FileMode.Create);
                                pdfDoc.Save(ostreamnew);
                                pdfDoc.Close();
                                ostreamnew.Close();
                                MergePdf(v + @".pdf");
                                try
                                {
                                    File.Delete(v + @".pdf");
                                }
                                catch (Exception e)
                                {
                                    string err = string.Format("{0}", e);
                                    bool kk = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Deleting converted presentation file ---" + Environment.NewLine);
                                }
                                continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        else if (v.EndsWith(ConstantsDll.txt_ext, StringComparison.CurrentCultureIgnoreCase))
                        {
                            try
                            {
                                // Text files are read as UTF-8 and laid out in 10-point Helvetica,
                                // starting 50 points down the first page. Paginate with FitPage
                                // lets long text run onto as many new pages as it needs.
                                using (PdfDocument document = new PdfDocument())
                                {
                                    PdfPage page = document.Pages.Add();

                                    PdfTextElement element = new PdfTextElement(File.ReadAllText(v, Encoding.UTF8), new PdfStandardFont(PdfFontFamily.Helvetica, 10));

                                    PdfLayoutFormat layoutFormat = new PdfLayoutFormat();

                                    layoutFormat.Layout = PdfLayoutType.Paginate;

                                    layoutFormat.Break = PdfLayoutBreakType.FitPage;

                                    element.Draw(page, new RectangleF(0, 50, page.GetClientSize().Width, page.GetClientSize().Height), layoutFormat);

                                    // This branch keeps its PDF in memory and merges it directly
                                    // into ConstantsDll.pdfDocument instead of going through
                                    // MergePdf.
                                    MemoryStream fleStreamDOCtoPDF = new MemoryStream();

                                    document.Save(fleStreamDOCtoPDF);
                                    // The stream is rewound so the merge reads the saved PDF from
                                    // its start.
                                    fleStreamDOCtoPDF.Position = 0;
                                    // The stream is kept in ConstantsDll.mergeStreams and not
                                    // disposed here, because the merged document reads from it
                                    // until it is saved. The list is disposed and emptied only
                                    // after that save.
                                    ConstantsDll.mergeStreams.Add(fleStreamDOCtoPDF);

                                    // Merging with the old PDF 
                                    Syncfusion.Pdf.PdfDocumentBase.Merge(ConstantsDll.pdfDocument, fleStreamDOCtoPDF);

                                }

                                try
                                {
                                    File.Delete(v + @".pdf");
                                }
                                catch (Exception e)
                                {
                                    string err = string.Format("{0}", e);
                                    bool kk = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Deleting converted text file ---" + Environment.NewLine);
                                }
                                continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        else if (v.EndsWith(ConstantsDll.html_ext, StringComparison.CurrentCultureIgnoreCase) || v.EndsWith(ConstantsDll.html_ext2, StringComparison.CurrentCultureIgnoreCase))
                        {
                            try
                            {
                                try
                                {
                                    // HTML attachments use the same converter and settings as the
                                    // message body and write name.html.pdf next to the source.
                                    var d3 = new HtmlToPdfConverter();
                                    d3.License.SetLicenseKey("<license-owner>", "<license-key>");
                                    d3.WkHtmlToPdfExeName = @"wkhtmltopdf.exe";
                                    d3.PdfToolPath = @"C:\wkhtmltopdf\bin";
                                    d3.CustomWkHtmlPageArgs = "--margin-bottom 0mm --margin-top 0mm --margin-left 0mm --margin-right 0mm --disable-smart-shrinking";

                                    // generate pdf from HTML file

                                    d3.GeneratePdfFromFile(v, null, v + @".pdf");


                                }
                                catch (Exception e)
                                {
                                    string err = string.Format("{0}", e);
                                    bool kk = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - HTML attachment conversion ---" + Environment.NewLine);

                                    // If that conversion fails, the partial output is removed and
                                    // Aspose.Words is tried instead. If Aspose.Words also fails,
                                    // only a log entry is written.
                                    if (File.Exists(v + @".pdf"))
                                    {
                                        File.Delete(v + @".pdf");
                                    }

                                    try
                                    {
                                        Aspose.Words.Loading.LoadOptions options = new Aspose.Words.Loading.LoadOptions { Encoding = Encoding.UTF8 };

                                        using (var stream = File.OpenRead(v))
                                        {
                                            Aspose.Words.Document doc = new Aspose.Words.Document(stream, options);

                                            doc.Save(v + @".pdf", Aspose.Words.SaveFormat.Pdf);
                                        }
                                    }
                                    catch (Exception ext2)
                                    {
                                        string errExt2 = string.Format("{0}", ext2);
                                        bool exterr2 = LogDll.WriteErrorLog("FourEight() - Exception: " + errExt2 + " - File Generate Exception ---" + Environment.NewLine);
                                    }
                                }

                                // MergePdf is reached whether or not either converter succeeded.
                                // If it throws on a missing file, the outer catch skips this
                                // attachment.
                                MergePdf(v + @".pdf");
                                try
                                {
                                    File.Delete(v + @".pdf");
                                }
                                catch (Exception e)
                                {
                                    string err = string.Format("{0}", e);
                                    bool kk = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Deleting converted HTML file ---" + Environment.NewLine);
                                }
                                continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        else if (v.EndsWith(ConstantsDll.word_ext3, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // This extension also goes through DocIO, with the same steps as the
                            // first Word branch.
                            try
                            {
                                DocIORenderer rn1 = new DocIORenderer();
                                var fs = new FileStream(v, FileMode.Open, FileAccess.Read);
                                WordDocument wd = new WordDocument(fs, Syncfusion.DocIO.FormatType.Auto);
                                PdfDocument pd1 = rn1.ConvertToPDF(wd);
                                FileStream ostreamnew = new FileStream(v + @".pdf", FileMode.Create);
                                pd1.Save(ostreamnew);
                                pd1.Close();
                                rn1.Dispose();
                                wd.Dispose();
                                fs.Close();
                                ostreamnew.Close();
                                MergePdf(v + @".pdf");
                                try
                                {
                                    File.Delete(v + @".pdf");
                                }
                                catch (Exception e)
                                {
                                    string err = string.Format("{0}", e);
                                    bool kk = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Deleting converted document file ---" + Environment.NewLine);
                                }
                                continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        else if (v.EndsWith(ConstantsDll.image_ext, StringComparison.CurrentCultureIgnoreCase) || v.EndsWith(ConstantsDll.image_ext2, StringComparison.CurrentCultureIgnoreCase) || v.EndsWith(ConstantsDll.image_ext3, StringComparison.CurrentCultureIgnoreCase) || v.EndsWith(ConstantsDll.image_ext4, StringComparison.CurrentCultureIgnoreCase) || v.EndsWith(ConstantsDll.image_ext5, StringComparison.CurrentCultureIgnoreCase) || v.EndsWith(ConstantsDll.image_ext6, StringComparison.CurrentCultureIgnoreCase))
                        {
                            try
                            {
                                // Images become a one-image PDF through iText layout on the
                                // layout's default page size, written as PDF 2.0 to name.ext.pdf.
                                iText.Layout.Document imgDoc = new iText.Layout.Document(new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfWriter(v + @".pdf", new iText.Kernel.Pdf.WriterProperties().SetPdfVersion(iText.Kernel.Pdf.PdfVersion.PDF_2_0))));
                                iText.Layout.Element.Image img = new iText.Layout.Element.Image(iText.IO.Image.ImageDataFactory.Create(File.ReadAllBytes(v)));
                                imgDoc.Add(img);
                                // Closing the layout document also closes the writer, so the file
                                // is complete before MergePdf reads it.
                                imgDoc.Close();
                                MergePdf(v + @".pdf");
                                try
                                {
                                    File.Delete(v + @".pdf");
                                }
                                catch (Exception e)
                                {
                                    string err = string.Format("{0}", e);
                                    bool kk = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Deleting converted image file ---" + Environment.NewLine);
                                }
                                continue;
                            }
                            catch (Exception ex)
                            {
                                string err = string.Format("{0}", ex);
                                bool kf = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Merging attachment ---" + Environment.NewLine);

                                continue;
                            }
                        }
                        else if (v.EndsWith(@".pdf", StringComparison.CurrentCultureIgnoreCase))
                        {
                            try
                            {
                                // PDF attachments are passed to MergePdf as they are, without a
                                // converted copy.
                                MergePdf(v);
                                continue;
                            }
                            catch (Exception ex)
                            {
                                string err = string.Format("{0}", ex);
                                bool kg = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Merging attachment ---" + Environment.NewLine);

                                continue;
                            }
                        }
                        else if (v.EndsWith(".eml", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Saved messages are loaded and passed to FourEightByMsg together with
                            // the _empty folder. This branch has no try of its own, so a message
                            // that fails to load ends the loop in the outer catch, and the
                            // combined document is then not saved.
                            MailMessage msmMsg = MailMessage.Load(v);

                            FourEightByMsg(v, msmMsg, strAttPathCreate, newFilePath);
                        }
                    }
                    // Any file left at the scratch name from an earlier step is removed before the
                    // combined document is written there.
                    if (File.Exists(tmpFile))
                    {
                        File.Delete(tmpFile);
                    }

                    using (FileStream fileStreamWr = new FileStream(tmpFile, FileMode.Create))
                    {

                        ConstantsDll.pdfDocument.Save(fileStreamWr);
                    }
                    // After saving, the shared document is closed, disposed and set to null, so no
                    // later call reuses this message's pages. The merge streams are disposed only
                    // after the save.
                    ConstantsDll.pdfDocument.Close();
                    ConstantsDll.pdfDocument.Dispose();
                    ConstantsDll.pdfDocument = null;
                    // Dispose the created PDF streams.
                    foreach (var stream in ConstantsDll.mergeStreams)
                        stream.Dispose();
                    // To clear the list.
                    ConstantsDll.mergeStreams.Clear();

                    // The combined file replaces the message PDF, using the same delete-then-move
                    // steps as the embedding step.
                    if (File.Exists(strPDFFileName))
                        File.Delete(strPDFFileName);

                    File.Move(tmpFile, strPDFFileName);

                    File.Delete(tmpFile);

                    // When bSelectedChcekBox3Val is off, the saved attachments are not kept. Files
                    // in the attachment folder are deleted one by one, then the files in _empty,
                    // then both folders, and each step ignores its own failure.
                    if (!bSelectedChcekBox3Val)
                    {
                        foreach (var v in Directory.EnumerateFiles(strAttPathCreate, "*.*", SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                if (File.Exists(v))
                                    File.Delete(v);
                            }
                            catch
                            {
                            }
                        }
                        try
                        {
                            // Directory.Delete without the recursive flag removes only an empty
                            // folder. This first attempt fails while _empty still exists, and the
                            // attempt is repeated once _empty has been removed.
                            if (Directory.Exists(strAttPathCreate))
                                Directory.Delete(strAttPathCreate);
                        }
                        catch
                        {
                        }
                        foreach (var v in Directory.EnumerateFiles(strAttPathCreate + @"/_empty", "*.*", SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                if (File.Exists(v))
                                    File.Delete(v);
                            }
                            catch
                            {
                            }
                        }
                        try
                        {
                            if (Directory.Exists(strAttPathCreate + @"/_empty"))
                                Directory.Delete(strAttPathCreate + @"/_empty");
                        }
                        catch
                        {
                        }
                        try
                        {
                            if (Directory.Exists(strAttPathCreate))
                                Directory.Delete(strAttPathCreate);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // When attachments are kept, files from _empty move up into the attachment
                        // folder, each under a free name. If a.pdf is already there, the moved
                        // file becomes a_1.pdf, then a_2.pdf, and so on.
                        foreach (var v in Directory.EnumerateFiles(strAttPathCreate + @"/_empty", "*.*", SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                if (File.Exists(v))
                                {
                                    string filename = System.IO.Path.GetFileNameWithoutExtension(v);
                                    string ext = System.IO.Path.GetExtension(v);

                                    string NewFileName = strAttPathCreate + @"/" + filename + ext;
                                    int i = 1;
                                    while (File.Exists(NewFileName))
                                    {
                                        NewFileName = strAttPathCreate + @"/" + filename + @"_" + i.ToString() + ext;
                                        i = i + 1;
                                    }

                                    try
                                    {
                                        // A file that can't be moved stays in _empty and is
                                        // deleted in the cleanup below.
                                        File.Move(v, NewFileName);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        try
                        {
                            // Whatever could not be moved is deleted, and then _empty itself is
                            // removed.
                            foreach (var v in Directory.EnumerateFiles(strAttPathCreate + @"/_empty", "*.*", SearchOption.TopDirectoryOnly))
                            {
                                try
                                {
                                    if (File.Exists(v))
                                        File.Delete(v);
                                }
                                catch
                                {
                                }
                            }
                            if (Directory.Exists(strAttPathCreate + @"/_empty"))
                                Directory.Delete(strAttPathCreate + @"/_empty");
                        }
                        catch
                        {
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any failure not handled inside a branch ends up here. The rest of this
                    // block, such as saving the combined document and tidying the folders, is then
                    // skipped.
                    string err = string.Format("{0}", ex);
                    bool qq = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Merging attachments ---" + Environment.NewLine);
                }
            }
            #endregion

            #region "Delete Actual File"

            try
            {
                // The HTML source is deleted once a PDF exists, whether or not the merge
                // succeeded. A failed delete is ignored.
                File.Delete(strActualFileName);
            }
            catch
            {

            }
            #endregion

            #region "Protect File"

            string outFileName = "";
            try
            {
                // Only when strProductType equals ConstantsDll.myFileProtect is every page stamped
                // with ConstantsDll.DOCUMENTPROTECTED followed by ConstantsDll.PRODUCTNAME.
                if (strProductType == ConstantsDll.myFileProtect)
                {
                    // The PDF is loaded from a byte copy, so the file on disk is not held open and
                    // can be replaced afterwards.
                    Syncfusion.Pdf.Parsing.PdfLoadedDocument loadedDocument = new Syncfusion.Pdf.Parsing.PdfLoadedDocument(File.ReadAllBytes(strPDFFileName));

                    foreach (PdfPageBase loadedPage in loadedDocument.Pages)
                    {
                        PdfGraphics graphics = loadedPage.Graphics;

                        PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);

                        PdfGraphicsState state = graphics.Save();

                        // On each page the text is drawn in red at half opacity, in 8-point
                        // Helvetica, at point (500, 50) of a coordinate system rotated by -45
                        // degrees.
                        graphics.SetTransparency(0.50f);

                        graphics.RotateTransform(-45);

                        string strWatermark = ConstantsDll.DOCUMENTPROTECTED;
                        strWatermark += ConstantsDll.PRODUCTNAME;

                        graphics.DrawString(strWatermark, font, PdfPens.Red, PdfBrushes.Red, new PointF(500, 50));
                    }

                    outFileName = strPDFFileName;

                    // The stamped copy is saved under the output name with 1d1m.pdf appended, for
                    // example mail.pdf1d1m.pdf. It then replaces the original.
                    outFileName += @"1d1m.pdf";

                    using (FileStream outputFileStream = new FileStream(@outFileName, FileMode.Create, FileAccess.Write))
                    {
                        loadedDocument.Save(outputFileStream);
                        // Close(!false) is Close(true), which closes the loaded document fully
                        // once it has been saved.
                        loadedDocument.Close(!false);
                    }

                    File.Delete(strPDFFileName);

                    File.Move(@outFileName, strPDFFileName);

                }
            }
            catch (Exception ex)
            {
                string err = string.Format("{0}", ex);
                bool hh = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Protecting file ---" + Environment.NewLine);

                // If the stamped copy was already written when something failed, it is still moved
                // into place, so a finished copy is not left behind under the scratch name.
                if (File.Exists(outFileName))
                {
                    if (File.Exists(strPDFFileName))
                    {
                        File.Delete(strPDFFileName);
                    }
                    File.Move(outFileName, strPDFFileName);
                }
            }

            #endregion

            #region "Rebuild From Page Images"
            try
            {
                // With bSelectedChcekBox2Val set, every page is rendered to an image by the
                // external program in ConstantsDll.pdfToImageTool, and the PDF is rebuilt from
                // those images.
                if (bSelectedChcekBox2Val)
                {
                    // Render the pages to images with the external tool
                    using (Process process1 = new Process())
                    {
                        string strImagePrefix = @"";

                        try
                        {
                            process1.StartInfo.UseShellExecute = true;

                            string strExePath = @"";
                            strExePath = ConstantsDll.pdfToImageTool;

                            process1.StartInfo.FileName = strExePath;

                            // The program's command line is built in this order:
                            // ConstantsDll.pdfToImageArgs, the PDF path,
                            // ConstantsDll.pdfToImageArgsSeparator, the image prefix and
                            // ConstantsDll.pdfToImageArgsEnd. No quoting is added around the
                            // paths.
                            string strArgs = ConstantsDll.pdfToImageArgs;
                            strArgs += strPDFFileName;
                            strArgs += ConstantsDll.pdfToImageArgsSeparator;
                            strImagePrefix = @"";
                            // The image prefix is the PDF path without its last four characters,
                            // so C:\out\mail.pdf gives C:\out\mail.
                            strImagePrefix = strPDFFileName.Remove(strPDFFileName.Length - 4, 4);
                            strArgs += strImagePrefix;
                            strArgs += ConstantsDll.pdfToImageArgsEnd;

                            process1.StartInfo.Arguments = strArgs;
                            process1.StartInfo.CreateNoWindow = true;

                            bool startResult = process1.Start();

                            // The method blocks until the program exits. Its exit code is not
                            // checked, so missing images only show up in the page loop below.
                            process1.WaitForExit();
                        }
                        catch (Exception ex)
                        {
                            // If the program can't be started, any page images matching
                            // ConstantsDll.pageImagePattern in the PDF's folder are deleted and
                            // the method returns 102.
                            FileInfo fi2 = new FileInfo(strPDFFileName);
                            foreach (var v in Directory.EnumerateFiles(fi2.DirectoryName, ConstantsDll.pageImagePattern, SearchOption.TopDirectoryOnly))
                            {
                                File.Delete(v);
                            }

                            string err = string.Format("{0}", ex);
                            bool bb = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Rendering page images ---" + Environment.NewLine);

                            return 102;
                        }

                        // Rebuild the PDF from the page images
                        PdfDocument imagePdf = new PdfDocument();
                        FileInfo fi3 = new FileInfo(strPDFFileName);
                        string strPdfDir = fi3.DirectoryName;
                        IEnumerable<string> pageImages = Directory.EnumerateFiles(strPdfDir, ConstantsDll.pageImagePattern, SearchOption.TopDirectoryOnly);
                        // Images that match the pattern are only counted. The count sets how many
                        // page numbers are tried, starting at 1, so three images mean pages 1, 2
                        // and 3 are looked for.
                        int iImageCount = 0;
                        foreach (var v in pageImages)
                        {
                            iImageCount += 1;
                        }

                        string strPageBase = strPDFFileName.Remove(strPDFFileName.Length - 4);
                        for (int iPage = 0; iPage < iImageCount; iPage += 1)
                        {
                            try
                            {
                                // Each page's image is looked for under two name forms, first with
                                // ConstantsDll.pageNumberSeparator and then with
                                // ConstantsDll.pageNumberPaddedSeparator. Both forms end in
                                // ConstantsDll.image_ext4, and a page found under neither is
                                // skipped.
                                string strPageImage = strPageBase + ConstantsDll.pageNumberSeparator + (iPage + 1).ToString() + ConstantsDll.image_ext4;
                                if (!File.Exists(strPageImage))
                                {
                                    strPageImage = strPageBase + ConstantsDll.pageNumberPaddedSeparator + (iPage + 1).ToString() + ConstantsDll.image_ext4;
                                    if (!File.Exists(strPageImage))
                                    {
                                        continue;
                                    }
                                }

                                try
                                {
                                    // Aspose.Words puts the image into a blank document and saves
                                    // it as a PDF next to the image. A failure here is only
                                    // logged.
                                    Aspose.Words.Document imageDoc = new Aspose.Words.Document();
                                    new Aspose.Words.DocumentBuilder(imageDoc).InsertImage(strPageImage);
                                    imageDoc.Save(strPageImage + @".pdf", Aspose.Words.SaveFormat.Pdf);
                                }
                                catch (Exception ex)
                                {
                                    string err = string.Format("{0}", ex);
                                    bool pe = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Converting page image ---" + Environment.NewLine);
                                }

                                // If the conversion above failed, reading this file throws, and
                                // the catch deletes every page image and returns 102. The page is
                                // read into memory, so no file stays open and both deletes work.
                                MemoryStream pageStream = new MemoryStream(File.ReadAllBytes(strPageImage + @".pdf"));
                                // Each page PDF is merged into imagePdf in page order. The image
                                // and its PDF are then deleted, which works because the page was
                                // read into memory.
                                PdfDocumentBase.Merge(imagePdf, pageStream);
                                File.Delete(strPageImage);
                                File.Delete(strPageImage + @".pdf");
                            }
                            catch (Exception ex)
                            {
                                // A failure on any page removes every page image and its .pdf,
                                // logs the error and returns 102. strPDFFileName has not been
                                // changed at this point.
                                FileInfo fi4 = new FileInfo(strPDFFileName);
                                foreach (var v in Directory.EnumerateFiles(fi4.DirectoryName, ConstantsDll.pageImagePattern, SearchOption.TopDirectoryOnly))
                                {
                                    File.Delete(v);
                                    if (File.Exists(v + @".pdf"))
                                    {
                                        File.Delete(v + @".pdf");
                                    }
                                }

                                string err = string.Format("{0}", ex);
                                bool pm = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Merging page images ---" + Environment.NewLine);

                                return 102;
                            }
                        }

                        try
                        {
                            // The rebuilt document is saved as strImagePrefix plus
                            // ConstantsDll.imagePdfSuffix, and then replaces the original PDF.
                            FileStream imagePdfStream = new FileStream(strImagePrefix + ConstantsDll.imagePdfSuffix, FileMode.Create, FileAccess.Write);
                            imagePdf.Save(imagePdfStream);
                            imagePdf.Close();
                            imagePdfStream.Close();
                            File.Delete(strPDFFileName);
                            File.Move(strImagePrefix + ConstantsDll.imagePdfSuffix, strPDFFileName);

                            try
                            {
                                // The rebuilt PDF holds only page images and none of the files
                                // embedded earlier. So with bSelectedChcekBox4Val set, files are
                                // embedded again, this time from strTmpFolder, with tmpFile as the
                                // scratch copy.
                                if (bSelectedChcekBox4Val)
                                {
                                    if (ConstantsDll.mailMessageObj.Attachments.Count > 0)
                                    {
                                        var reader = new iText.Kernel.Pdf.PdfReader(strPDFFileName);
                                        iText.Kernel.Pdf.PdfWriter writer = new iText.Kernel.Pdf.PdfWriter(tmpFile, new iText.Kernel.Pdf.WriterProperties().SetPdfVersion(iText.Kernel.Pdf.PdfVersion.PDF_2_0));
                                        iText.Kernel.Pdf.PdfDocument pdf = new iText.Kernel.Pdf.PdfDocument(reader, writer);

                                        // Add the saved attachments as embedded files again
                                        iText.Layout.Document doc = new iText.Layout.Document(pdf);
                                        foreach (var v in Directory.EnumerateFiles(strTmpFolder, "*.*", SearchOption.AllDirectories))
                                        {
                                            FileInfo fi1 = new FileInfo(v);
                                            byte[] file = System.IO.File.ReadAllBytes(v);
                                            PdfFileSpec fs = PdfFileSpec.CreateEmbeddedFileSpec(pdf, file, null, fi1.Name, null, null, null);

                                            pdf.AddFileAttachment(fi1.Name, fs);
                                        }

                                        // Closing writes tmpFile and releases the reader on
                                        // strPDFFileName, so that file can then be replaced.
                                        pdf.Close();

                                        File.Delete(strPDFFileName);

                                        File.Move(tmpFile, strPDFFileName);

                                        File.Delete(tmpFile);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                string err = string.Format("{0}", ex);
                                bool ea = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Embedding attachments ---" + Environment.NewLine);
                            }
                        }
                        catch (Exception ex)
                        {
                            // If saving fails, the page images and their PDFs are removed and the
                            // error is logged, but the method still returns 200.
                            FileInfo fi5 = new FileInfo(strPDFFileName);
                            foreach (var v in Directory.EnumerateFiles(fi5.DirectoryName, ConstantsDll.pageImagePattern, SearchOption.TopDirectoryOnly))
                            {
                                File.Delete(v);
                                if (File.Exists(v + @".pdf"))
                                {
                                    File.Delete(v + @".pdf");
                                }
                            }

                            string err = string.Format("{0}", ex);
                            bool ps = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Saving image PDF ---" + Environment.NewLine);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch handles anything else in the rebuild, such as a failure while
                // listing images. It only logs, and the method still returns 200.
                string err = string.Format("{0}", ex);
                bool xx = LogDll.WriteErrorLog("FourEight() - Exception: " + err + " - Rebuilding from page images ---" + Environment.NewLine);
            }

            #endregion

            // Reaching this point means the message PDF was produced. Failures in embedding,
            // merging, stamping or re-embedding were only logged.
            return 200;
        }

        /// <summary>
        /// Adds an attached message to the merged document: its page, made from BuildEmlHtml,
        /// is merged after what came before, and its own attachments are saved into newFilePath
        /// (the _empty folder), where FourEight's attachment loop then finds them.
        /// </summary>
        public void FourEightByMsg(string strEmlFile, MailMessage msg, string strAttPathCreate, string newFilePath)
        {
            // The page is built in a GUID-named HTML file in the temp folder, and its PDF sits
            // beside it as name.html.pdf. Both files are removed in the finally block.
            string strHtmlFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".html");
            string strPdfFile = strHtmlFile + ".pdf";
            try
            {
                // The HTML comes from BuildEmlHtml, given the parsed message and the raw bytes of
                // its .eml file. It is written as UTF-8 for iText to convert.
                File.WriteAllText(strHtmlFile, BuildEmlHtml(msg, File.ReadAllBytes(strEmlFile), false), Encoding.UTF8);
                using (var file = new FileStream(strPdfFile, FileMode.Create, FileAccess.Write))
                {
                    using (var stream = File.OpenRead(strHtmlFile))
                    {
                        // iText converts with default properties, the same as the second converter
                        // in FourEight. There is no fallback to another converter here.
                        HtmlConverter.ConvertToPdf(stream, file, new ConverterProperties());
                    }
                }
                // The page goes to MergePdf before any of this message's attachments are written
                // out.
                MergePdf(strPdfFile);

                foreach (var att in CollectEmlAttachments(msg))
                {
                    // In each attachment's name, backslashes become underscores, and
                    // Path.GetFileName then drops any folder part still marked by a forward slash,
                    // so docs/a.txt is saved as a.txt. An empty result gets a GUID.
                    string strName = Path.GetFileName(att.Item1.Replace(@"\", "_"));
                    if (string.IsNullOrEmpty(strName))
                        strName = Guid.NewGuid().ToString();
                    string strFile = Path.Combine(newFilePath, strName);
                    // A name that is already taken gets a counter before its extension: a.txt,
                    // then a_1.txt, then a_2.txt.
                    for (int i = 1; File.Exists(strFile); i++)
                        strFile = Path.Combine(newFilePath, Path.GetFileNameWithoutExtension(strName) + "_" + i.ToString() + Path.GetExtension(strName));
                    // Item3 of each tuple holds the attachment bytes, which are written unchanged.
                    File.WriteAllBytes(strFile, att.Item3);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with the .eml path. A page already merged and any
                // attachments already written stay as they are.
                string err = string.Format("{0}", ex);
                LogDll.WriteErrorLog("FourEightByMsg() - Exception: " + err + " - Attached message " + strEmlFile + Environment.NewLine);
            }
            finally
            {
                // The merged document keeps its own open stream of the page's PDF.
                foreach (string strTemp in new[] { strHtmlFile, strPdfFile })
                {
                    // Each temp file is deleted only if it exists, since an early failure may
                    // leave either one unwritten.
                    if (File.Exists(strTemp))
                        File.Delete(strTemp);
                }
            }
        }
    }
}
