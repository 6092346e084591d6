/*
 * Reads messages from an Aspose.Email mbox reader and exports them, either by appending to an IMAP
 * folder or by saving .eml files under a folder on the user's desktop. It also derives PDF file
 * names, converts HTML or other documents to PDF with iText or Aspose.Words, embeds extra files as
 * PDF attachments and stamps a text watermark on every page. Several methods work on shared static
 * state in ConstantsDll, chiefly the current message in mailMessageObj and the mbox reader in
 * MBoxSRObj. Each method catches exceptions from its own work, and what it returns on failure
 * differs from method to method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Words;

namespace MacMBoxExport
{
    public partial class MboxExporter
    { 
        /// <summary>
        /// Saves the shared ConstantsDll.mailMessageObj as EML into memory and returns false only
        /// when that comes to fewer than 4000 bytes. A 3999-byte message gives false and a
        /// 4000-byte one gives true. If saving throws, the error is logged and true is returned, so
        /// a failure counts as large enough.
        /// </summary>
        public bool twozero()
        {
            try
            {
                using (MemoryStream messageStream = new MemoryStream())
                {
                    ConstantsDll.mailMessageObj.Save(messageStream, SaveOptions.DefaultEml);
                    if (messageStream.Length < 4000)
                    {
                        return false;
                    }
                }
            }
            
            catch (Exception ex)
            {
                string One = string.Format(ConstantsDll.One, ex);
                LogDll.WriteErrorLog(@"From Class1File" + One + @"twozero");
            }        
            return true;
        }
        /// <summary>
        /// Appends the shared ConstantsDll.mailMessageObj to the IMAP folder named by strPathCreate
        /// on the given client. Any exception from the append is logged and turns into false.
        /// </summary>
        public bool twoone(ref Aspose.Email.Clients.Imap.ImapClient imapClient,string strPathCreate)
        {
            try
            {
                var result = imapClient.AppendMessages(strPathCreate, new[] { ConstantsDll.mailMessageObj });
            }
         
            catch (Exception ex)
            {
                string One = string.Format(ConstantsDll.One, ex);
                LogDll.WriteErrorLog(@"From Class1File" + One + @"twoone");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Applies the same 4000-byte EML size test as twozero to the message passed in rather than
        /// the shared one. A save failure is logged and also yields true.
        /// </summary>
        public bool twofour(Aspose.Email.MailMessage objMMessages)
        {
            
            try
            {
                using (MemoryStream messageStream = new MemoryStream())
                {
                    objMMessages.Save(messageStream, SaveOptions.DefaultEml);
                    if (messageStream.Length < 4000)
                    {
                        return false;
                    }
                }
            }
       
            catch (Exception ex)
            {
                string One = string.Format(ConstantsDll.One, ex);
                bool blnSuccessError = LogDll.WriteErrorLog(@"From Class1File" + One + @"twofour");
            }
            return true;
           
        }
        /// <summary>
        /// Pulls the next message from ConstantsDll.MBoxSRObj, which must hold a MboxStorageReader
        /// or the cast throws, and forces UTF-8 as its body encoding. True comes back on every
        /// path. If the read throws, objMMessages keeps its previous value; if the read returns
        /// null, the encoding assignment throws and the caller receives null. Callers therefore
        /// have to test the message itself, not the result.
        /// </summary>
        public bool twofive(ref Aspose.Email.MailMessage objMMessages)
        {
            try
            {
                objMMessages = ((MboxStorageReader)ConstantsDll.MBoxSRObj).ReadNextMessage();
                objMMessages.BodyEncoding = Encoding.UTF8;
                return true;
            }
          
            catch (Exception ex)
            {
                string One = string.Format(ConstantsDll.One, ex);
                bool blnSuccessError = LogDll.WriteErrorLog(@"From Class1File" + One + @"twofive");
            }
            return true;
        }
        public bool twosix(string IMAPDestPath, ref string MessPath)
        {
  
            try
            {

                // The current user's desktop is the root of every export path built here.
                string PATHS = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string MailBackUpPath;
                // Each of the three checks below assigns a value equal to PRODUCTROOTDIR, so
                // MailBackUpPath ends up as PRODUCTROOTDIR whichever branch matches.
                MailBackUpPath = ConstantsDll.PRODUCTROOTDIR;
                if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.Nine)
                {
                    MailBackUpPath = ConstantsDll.Nine;
                }
                if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.OptionTen)
                {
                    MailBackUpPath = ConstantsDll.OptionTen;
                }
                if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.TenOne)
                {
                    MailBackUpPath = ConstantsDll.PRODUCTROOTDIR;
                }
                // Forward slashes in the destination become underscores, so a destination of
                // "Inbox/Sent" gives a single folder "Inbox_Sent".
                MessPath = PATHS + @"/" + MailBackUpPath + @"/" + ConstantsDll.PRODUCTNAMEDIR + @"/" + IMAPDestPath.Replace(@"/", @"_");
                // MessPath is set for the caller before the folder is created, so it is passed
                // back even when a later step fails.
                if (!Directory.Exists(MessPath))
                    Directory.CreateDirectory(MessPath);

                // Set File And File Path  

                string strFileName = ConstantsDll.mailMessageObj.Subject;
                // A subject such as "Re: a/b" becomes "Re: a_b". A null Subject makes this call
                // throw, which is logged and returns false.
                strFileName = strFileName.Replace(@"\", @"_");
                strFileName = strFileName.Replace(@"/", @"_");

                string strFile = MessPath + @"/" + strFileName + ".eml";
                // With "Invoice.eml" already taken, the loop tries "Invoice_1.eml", then
                // "Invoice_2.eml", and so on, keeping the first free name.
                Int64 intCount = 1;

                // Check File Exists or Not
                // if File Exists then Increment 1 and Pasting 
                while (System.IO.File.Exists(strFile))
                {
                    strFile = MessPath + @"/" + strFileName + "_" + intCount.ToString() + ".eml";
                    intCount = intCount + 1;
                }
        
                // This saves the shared message, so it must be the same message whose subject
                // named the file.
                ConstantsDll.mailMessageObj.Save(strFile, SaveOptions.DefaultEml);
                
                return true;
            }
           
            catch (Exception ex)
            {
                string One = string.Format(ConstantsDll.One, ex);
                bool blnSuccessError = LogDll.WriteErrorLog(@"From Class1File" + One + @"twosix");
                return false;
            }
        }
        /// <summary>
        /// Mirrors twosix for a message passed in instead of the shared one, with the same folder
        /// derivation, subject-based name and numbered clash handling. Any failure is logged and
        /// returns false.
        /// </summary>
        public bool twoseven(string IMAPDestPath, Aspose.Email.MailMessage objMMessages, ref string MessPath)
        {
            try
            {
                               
                string PATHS = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string MailBackUpPath;
                MailBackUpPath = ConstantsDll.PRODUCTROOTDIR;
                if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.Nine)
                {
                    MailBackUpPath = ConstantsDll.Nine;
                }
                if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.OptionTen)
                {
                    MailBackUpPath = ConstantsDll.OptionTen;
                }
                if (ConstantsDll.PRODUCTROOTDIR == ConstantsDll.TenOne)
                {
                    MailBackUpPath = ConstantsDll.PRODUCTROOTDIR;
                }         
                MessPath = PATHS + @"/" + MailBackUpPath + @"/" + ConstantsDll.PRODUCTNAMEDIR + @"/" + IMAPDestPath.Replace(@"/", @"_");               
                if (!Directory.Exists(MessPath))
                { DirectoryInfo objDirInfo = Directory.CreateDirectory(MessPath); }
  
                // Set File And File Path
                string strFileName = objMMessages.Subject;
               
                strFileName = strFileName.Replace(@"\", @"_");
                strFileName = strFileName.Replace(@"/", @"_");

                string strFile = MessPath + @"/" + strFileName + ".eml";
                Int64 intCount = 1;
                
                // Check File Exists or Not
                // if File Exists then Increment 1 and Pasting 
                while (System.IO.File.Exists(strFile))
                {
                    strFile = MessPath + @"/" + strFileName + "_" + intCount.ToString() + ".eml";
                    intCount = intCount + 1;
                }
               objMMessages.Save(strFile, SaveOptions.DefaultEml);                
                return true;
            }
       
            catch (Exception ex)
            {
                string One = string.Format(ConstantsDll.One, ex);
                bool blnSuccessError = LogDll.WriteErrorLog(@"From Class1File" + One + @"twoseven");
                return false;
            }
        }
        /// <summary>
        /// Derives the PDF name by dropping the last five characters of the source name and adding
        /// ".pdf", so "C:/out/mail.html" becomes "C:/out/mail.pdf".
        /// </summary>
        public bool twonine(ref string strPDFFileName, string strActualFileName)
        {
            try
            {
                int length = strActualFileName.Length;
                // A source name shorter than five characters makes Substring throw, which sends
                // control to the catch below.
                strPDFFileName = strActualFileName.Substring(0, length - 5);
                
                strPDFFileName = strPDFFileName + ".pdf";
                // Only names longer than 260 characters, counted with ".pdf", are trimmed and
                // checked for clashes. Shorter names are returned without looking at the disk.
                if (strPDFFileName.Length > 260)
                {
                    string strTrimmedName = "";
                    // Keeps the first 250 characters of the PDF name, its folders included, so
                    // ".pdf" and a clash number still fit in 260.
                    strTrimmedName = strPDFFileName.Remove(250);
                    strPDFFileName = strTrimmedName;
                    
                    strPDFFileName = strPDFFileName + ".pdf";
                    int intCount = 1;

                    // Check File Exists or Not
                    // if File Exists then Increment 1 and Pasting 
                    while (System.IO.File.Exists(strPDFFileName))
                    {
                        strPDFFileName = strTrimmedName + "_" + intCount.ToString() + ".pdf";
                        // The counter steps by 5, so clashes try "_1.pdf", "_6.pdf" and "_11.pdf"
                        // in turn.
                        intCount = intCount + 5;
                    }
                }
                return true;
            }
           
            catch (Exception ex)
            {
                string One = string.Format(ConstantsDll.One, ex);
                bool blnSuccessError = LogDll.WriteErrorLog(@"From Class1File" + One + @"twonine");
                // On any failure the source file is deleted, and the method reports false.
                if (File.Exists(strActualFileName))
                { File.Delete(strActualFileName); }
                return false;
            }
        }
        /// <summary>
        /// Renders the HTML file strActualFileName to strPDFFileName with iText's HTML converter
        /// and default converter properties. An existing PDF is deleted first, and any exception
        /// returns false without logging.
        /// </summary>
        public bool threezero(string strActualFileName, string strPDFFileName)
        {
           
            try
            {
               

                if (System.IO.File.Exists(strPDFFileName))
                {
                    System.IO.File.Delete(strPDFFileName);
                }
 
                iText.Html2pdf.ConverterProperties objConProperty = new iText.Html2pdf.ConverterProperties();
                // The output stream is opened with FileMode.Create, so the PDF file exists from
                // this point even if the conversion below throws.
                using (FileStream fs = new FileStream(strActualFileName, FileMode.Open, FileAccess.Read))
                using (FileStream pdf = new FileStream(strPDFFileName, FileMode.Create, FileAccess.Write))
                {
           
                    iText.Html2pdf.HtmlConverter.ConvertToPdf(fs, pdf, objConProperty);
                }
            }
      
            catch
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// Converts through Aspose.Words: the source file is loaded as a Words Document, with its
        /// format detected by the library, and saved as PDF. The PDF name comes first here, unlike
        /// in threezero. Failures return false without logging.
        /// </summary>
        public bool threeone(string strPDFFileName, string strActualFileName)
        {
            #region HTMLToPDF
            try
            {
                if (System.IO.File.Exists(strPDFFileName))
                {
                    System.IO.File.Delete(strPDFFileName);
                }
                var renderResult = new Document(strActualFileName).Save(strPDFFileName, Aspose.Words.SaveFormat.Pdf);
            }
            

            catch
            {
                return false;
            }
            return true;
            #endregion
        }        
        /// <summary>
        /// Embeds every file under strTmpFolder, subfolders included, into the PDF as file
        /// attachments keyed by bare file name. The result is written to strTempFile as PDF 2.0 and
        /// then swapped in under the original name. A name of five characters or fewer skips all
        /// work and still returns true.
        /// </summary>
        public bool threetwo(string strPDFFileName, string strTempFile, string strTmpFolder)
        {
            try
            {
                if (strPDFFileName.Length > 5)
                {
                    iText.Kernel.Pdf.PdfReader pdfReader = new iText.Kernel.Pdf.PdfReader(strPDFFileName);
                    iText.Kernel.Pdf.PdfWriter pdfWriter = new iText.Kernel.Pdf.PdfWriter(strTempFile, new iText.Kernel.Pdf.WriterProperties().SetPdfVersion(iText.Kernel.Pdf.PdfVersion.PDF_2_0));
                    iText.Kernel.Pdf.PdfDocument doc = new iText.Kernel.Pdf.PdfDocument(pdfReader, pdfWriter);
                    var documentlayout = new iText.Layout.Document(doc);

                    // If strTmpFolder does not exist, EnumerateFiles throws and the method returns
                    // false with the original PDF still in place.
                    foreach (string objFiles in System.IO.Directory.EnumerateFiles(strTmpFolder, "*.*", SearchOption.AllDirectories))
                    {

                        System.IO.FileInfo fileInf = new System.IO.FileInfo(objFiles);
                        byte[] bFile = System.IO.File.ReadAllBytes(objFiles);

                        var pdfSpec = iText.Kernel.Pdf.Filespec.PdfFileSpec.CreateEmbeddedFileSpec(doc, bFile, null, fileInf.Name, null, null, null);
                        doc.AddFileAttachment(fileInf.Name, pdfSpec);
                    }
                    // Closing the document writes the temp file. The original is only deleted
                    // after this, since the reader reads from it until the document is closed.
                    doc.Close();
                    //Delete the Source File

                    System.IO.File.Delete(strPDFFileName);
                    System.IO.File.Move(strTempFile, strPDFFileName);
                    // After the move the temp path no longer exists, and File.Delete on a missing
                    // file does not throw, so this line has no effect when the steps above
                    // succeed.
                    System.IO.File.Delete(strTempFile);
                }
            }
           
            catch {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Stamps ConstantsDll.WEBSITEURL on every page of the PDF in strFile and replaces the file
        /// with the stamped copy. Failures are logged and the method returns normally, so the
        /// caller cannot tell whether the watermark was applied.
        /// </summary>
        public void WaterMarkPdf(string strFile)
        {
            try
            {
                //Removed The .pdf Extension To Start Strating File

                string strNewPDfFile = strFile.Remove(strFile.Length - 4);
                // For "report.pdf" the working copy is "report_Temp.pdf" in the same folder.
                strNewPDfFile = strNewPDfFile + @"_Temp.pdf";

                //Opening The Pdf
                var input = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfReader(strFile), new iText.Kernel.Pdf.PdfWriter(strNewPDfFile));
                new iText.Kernel.Pdf.Canvas.PdfCanvas(input.GetFirstPage().NewContentStreamBefore(), new iText.Kernel.Pdf.PdfResources(), input);
                //Font For Adding In The Watermarks
                iText.Kernel.Font.PdfFont cambria;
                // Arial.ttf is given as a relative file path, so it has to be found from the
                // process's working directory; otherwise the exception ends the method through the
                // catch.
                cambria = iText.Kernel.Font.PdfFontFactory.CreateFont(iText.IO.Font.FontProgramFactory.CreateFont("Arial.ttf"));

                int i, n = input.GetNumberOfPages();


                // iText page numbers start at 1, so the loop covers pages 1 through n inclusive.
                for (i = 1; i <= n; i++)
                {


                    iText.Kernel.Pdf.Canvas.PdfCanvas canvas = new iText.Kernel.Pdf.Canvas.PdfCanvas(input.GetPage(i));

                    canvas.SetFillColor(iText.Kernel.Colors.ColorConstants.RED);
                    iText.Layout.Element.Paragraph p = new iText.Layout.Element.Paragraph(ConstantsDll.WEBSITEURL)
                      .SetFont(cambria)
                      .SetFontSize(30);
                    // The 0.7 fill opacity is set between SaveState and RestoreState, so it is
                    // dropped again after the text. The red fill colour set above lies outside
                    // that pair.
                    iText.Kernel.Pdf.Canvas.PdfCanvas state = canvas.SaveState();
                    iText.Kernel.Pdf.Extgstate.PdfExtGState gs1 = new iText.Kernel.Pdf.Extgstate.PdfExtGState().SetFillOpacity((float)0.7);
                    iText.Kernel.Pdf.Canvas.PdfCanvas gs2 = canvas.SetExtGState(gs1);


                    // The text is centred on the point (300, 400), in PDF points from the
                    // lower-left corner. The last argument is the rotation in radians: 10 rad is
                    // about 573 degrees, the same as about 213.
                    iText.Layout.Canvas cNew = new iText.Layout.Canvas(canvas, input.GetDefaultPageSize()).ShowTextAligned(p,
                       300, 400, 1,
                        iText.Layout.Properties.TextAlignment.CENTER, iText.Layout.Properties.VerticalAlignment.MIDDLE, 10);
                    iText.Kernel.Pdf.Canvas.PdfCanvas state1 = canvas.RestoreState();



                }
                input.Close();
                // The original must be removed first because File.Move fails if the target exists.
                // The temp copy then takes the original name.
                if (File.Exists(strFile))
                {
                    File.Delete(strFile);
                }
                File.Move(strNewPDfFile, strFile);
                if (File.Exists(strNewPDfFile))
                {
                    File.Delete(strNewPDfFile);
                }

            }
       
            catch (Exception ex)
            {
                string One = string.Format(ConstantsDll.One, ex);
                bool blnSuccessError = LogDll.WriteErrorLog(@"From Class1File" + One + @"WaterMarkPdf");

            }
        }

        
    }
}
