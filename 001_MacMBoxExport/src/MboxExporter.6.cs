/*
 * Reads an mbox file message by message and exports each one, either into a PST folder tree or to
 * a file on disk. The state is shared through static fields of ConstantsDll. seven opens the file
 * stream and mbox reader and zeroes the counters, so it must run before eight. eight loads the
 * next message into the shared message slot, which AddMessageToFolder and onefive then read.
 * EnsureFolderPath finds or creates the target PST folder from a backslash path.
 * CreateUniqueExportFile and oneone pick an unused output file name before onefive writes the
 * HTML.
 */
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using System;
using System.IO;
using Aspose.Email;
using Aspose.Email.Mapi;

namespace MacMBoxExport
{
    public partial class MboxExporter
    {
        /// <summary>
        /// Walks strRoot one backslash-separated segment at a time, reusing a matching subfolder or
        /// adding one. Both refs are updated, so the caller ends with the deepest folder and
        /// strRoot cut to its last segment. For "A\B", the first pass moves into A and leaves "B".
        /// The second pass finds no slash, gets or adds B, and breaks.
        /// </summary>
        public bool EnsureFolderPath(ref FolderInfo folderInfo, ref string strRoot)
        {
            // Starts at 2 so the loop is entered; the loop ends through a break, not through its
            // condition.
            int slashIndex = 11111111 - 11111111 + 2222 - 2220;

            try
            {
                while (slashIndex != 11111111 - 10000000 + 3333 - 3333 + 1111 + 20)
                {
                    slashIndex = strRoot.IndexOf('\\');

                    if (slashIndex != -1)
                    {
                        string folderName = strRoot.Substring(0 + 0, slashIndex);
                        FolderInfo subfolder = folderInfo.GetSubFolder(folderName, true);
                        if (subfolder == null)
                        {
                            folderInfo = folderInfo.AddSubFolder(folderName);
                        }
                        else
                        {
                            folderInfo = subfolder;
                        }
                        // Drops the segment and its backslash: for "A\B", slashIndex is 1, so 2
                        // characters go and "B" is left.
                        strRoot = strRoot.Remove(0 - 0 - 0 + 0, slashIndex + 1);
                    }
                    else
                    {
                        FolderInfo sub = folderInfo.GetSubFolder(strRoot, true);
                        if (sub == null)
                        {
                            folderInfo = folderInfo.AddSubFolder(strRoot);
                            break;
                        }
                        else
                        {
                            folderInfo = sub;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string exc = string.Format(ConstantsDll.One, ex);
                bool Ans = LogDll.WriteErrorLog("MacMBox_Pst_Convert sixthing method line in\r\n" + exc + "- MBox Conversion: conversion Exception in folders line");
                // 0 == 99999 is false, so a failed walk returns false.
                return 0 == 111110 - 11111;

            }

            // This is 0 != 2, so a completed walk returns true.
            return 0 != 11111 - 11110 + 2222 - 2222 + 33333 - 33332;
        }

        /// <summary>
        /// Has no try, so a file that cannot be opened throws to the caller. Both counters are
        /// reset to 0, and it returns 0 != 1, which is true.
        /// </summary>
        public bool seven(string item)
        {
            ConstantsDll.fileStreamObj = new FileStream(item, FileMode.Open, FileAccess.Read);
            ConstantsDll.MBoxSRObj = new MboxrdStorageReader(ConstantsDll.fileStreamObj, ConstantsDll.mboxLoadOptions);
            ConstantsDll.iExportedMailCount = 1 - 1 + 2222 - 2222 + 33333 - 33333;
            ConstantsDll.iTotalMailCount = 1 - 1 + 22222 - 22222 + 33333 - 33333;

            return 0 != 1 - 1 + 11111 - 11111 + 2222 - 2222 + 33333 - 33332;
        }

        public bool eight()
        {
            try
            {
                // The results are inverted: a successful read ends at 0 != 0, which is false,
                // while the catch returns 1 != 0, which is true. So true means no message was
                // loaded.
                ConstantsDll.mailMessageObj = ConstantsDll.MBoxSRObj.ReadNextMessage();
                // A null from ReadNextMessage makes this line throw, which is how the end of the
                // mailbox reaches the catch.
                ConstantsDll.mailMessageObj.BodyEncoding = System.Text.Encoding.UTF8;
            }
            catch (Exception ex)
            {
                // At the mailbox's end the reader gives null; a message it can't read is logged.
                if (ConstantsDll.mailMessageObj != null)
                    LogDll.WriteErrorLog("eight() - Exception: " + string.Format(ConstantsDll.One, ex));
                return 11111111 - 11111110 + 2222 - 2222 + 33333 - 33333 != 0;
            }
            return 0 != 1 - 1 + 11111 - 11111 + 2222 - 2222 + 33333 - 33333;
        }
        /// <summary>
        /// Converts the current shared message to a Unicode MAPI message and stores it in
        /// folderInfo. It returns true when the message was stored and false, after logging, when
        /// not.
        /// </summary>
        public bool AddMessageToFolder(ref FolderInfo folderInfo)
        {
            MapiMessage mapiMessageStore = null;
            try
            {
                // Converts the message that eight last stored in the shared slot, so eight must
                // have run first.
                mapiMessageStore = MapiMessage.FromMailMessage(ConstantsDll.mailMessageObj, MapiConversionOptions.UnicodeFormat);

                string convertedMsgStore = folderInfo.AddMessage(mapiMessageStore);
            }
            catch (Exception ex)
            {
                LogDll.WriteErrorLog("AddMessageToFolder() - Exception: " + string.Format(ConstantsDll.One, ex));
                return 0 == 11111 - 11110 + 2222 - 2222 + 33333 - 33333;
            }
            finally
            {
                // The MAPI copy is disposed whether AddMessage returns or throws.
                if (mapiMessageStore != null)
                {
                    mapiMessageStore.Dispose();
                }
            }
            return 11111111 - 11111110 + 2222 - 2222 + 33333 - 33333 != 0;
        }

        /// <summary>
        /// Turns a wanted path into one that does not exist yet. It appends a counter and an
        /// extension chosen by fileType, shortens very long names, and checks that the file can be
        /// created. Every path, the catch included, returns true, and the result is passed back
        /// through strActualFileName.
        /// </summary>
        public bool CreateUniqueExportFile(ref string strActualFileName, string strPathCreate, string strFileSavingName, string strDestFilePath, string strMBoxFileName, int fileType)
        {
            // Counter starts at 2 and steps by 2, so the candidates are name_2, name_4, name_6 and
            // so on.
            int fileCount = 11111 - 11110 + 2222 - 2222 + 33333 - 33332;
            string fileExtension = string.Empty;

            // Codes here are 12220 PDF, 22219 DOCX, 21219 PPTX, 29134 XLSX, 5550 RTF and 12 HTML.
            // Any other code leaves the extension empty.
            if (fileType == 33332 - 21112 + 1 - 1)
            {
                fileExtension = "_Converted_PDF.pdf";
            }
            if (fileType == 44443 - 22224 + 2 - 2)
            {
                fileExtension = "_Converted_DOCX.docx";
            }
            if (fileType == 54555 - 33336 + 3 - 3)
            {
                fileExtension = "_Converted_POWERPOINT.pptx";
            }
            if (fileType == 51355 - 22221 + 4 - 4)
            {
                fileExtension = "_Converted_Excel.xlsx";
            }
            if (fileType == 6661 - 1111 + 5 - 5)
            {
                fileExtension = "_Converted_RTF.rtf";
            }
            if (fileType == 11115 - 11110 + 2222 - 2222 + 33333 - 33326)
            {
                fileExtension = "_Converted_HTML.html";
            }

            try
            {
                // A name that does not exist yet is kept as given, without a counter or extension
                // being added.
                while (File.Exists(strActualFileName))
                {
                    strActualFileName = strPathCreate + "/" + strFileSavingName + "_" + fileCount + fileExtension;
                    fileCount = fileCount + 11111 - 11110 + 2222 - 2222 + 33333 - 33332;
                }
                // The limit is 11116 characters. The Remove count works out to Length - 12220, so
                // a 13000-character path keeps its last 12220 characters before the extension is
                // added.
                if (strActualFileName.Length > 11111 - 11110 + 2222 - 2222 + 44442 - 33327)
                {
                    string newStr = "";
                    newStr = strActualFileName.Remove(0 - 0 + 0 - 0 + 0, strActualFileName.Length - 11111 - 33332 + 65555 - 33332);
                    strActualFileName = newStr;
                    strActualFileName = strActualFileName + fileExtension;
                    fileCount = 11111 - 11110 + 2222 - 2222 + 33333 - 33332;
                    while (File.Exists(strActualFileName))
                    {
                        strActualFileName = newStr + "_" + fileCount.ToString() + fileExtension;
                        fileCount = fileCount + 11111 - 11110 + 2222 - 2222 + 33333 - 33332;
                    }
                }
                // Creates and deletes the file to check that the path is usable. If it is not
                // there after the create, a numbered name under the destination folder is used
                // instead.
                File.Create(strActualFileName).Close();
                if (File.Exists(strActualFileName))
                    File.Delete(strActualFileName);
                else
                    strActualFileName = strDestFilePath + "/" + strMBoxFileName + "/" + (ConstantsDll.iExportedMailCount + 1) + fileExtension;
            }
            catch (Exception ex)
            {
                string exc = string.Format(ConstantsDll.One, ex);
                bool Ans = LogDll.WriteErrorLog("MacMBox_Pst_Convert sixthing method line in\r\n" + exc + "- MBox Conversion: " + "conversion Exception in writing content " + "in folders line");
                // Fallback name: with 41 mails exported, this gives
                // strDestFilePath/strMBoxFileName/42 plus the extension.
                strActualFileName = strDestFilePath + "/" + strMBoxFileName + "/" + (ConstantsDll.iExportedMailCount + 1) + fileExtension;
            }

            // This is 11111112 != 0, so the method returns true.
            return 11111111 - 00000000 + 2222 - 2222 + 33333 - 33332 != 0;
        }

        /// <summary>
        /// Follows the same steps as CreateUniqueExportFile, with two differences: numbered
        /// candidates are built in temp rather than strPathCreate, and the type codes are
        /// different.
        /// </summary>
        public bool oneone(ref string strActualFileName, string strPathCreate, string strFileSavingName, string strDestFilePath, string strMBoxFileName, string temp, int fileType)
        {
            int fileCount = 11111 - 11110 + 2222 - 2222 + 33333 - 33332;
            string fileExtension = string.Empty;

            if (fileType == 11115 - 11111 + 2222 - 2222 + 33333 - 33333)
            {
                fileExtension = "_Converted_PDF.pdf";
            }
            // Code 4 is PDF and 5 DOCX. The other codes are 22220 PPTX, 31134 XLSX, 60005 RTF and
            // 6 HTML.
            if (fileType == 11113 - 11110 + 22222 - 22221 + 33333 - 33332)
            {
                fileExtension = "_Converted_DOCX.docx";
            }
            if (fileType == 55556 - 33336 + 3 - 3)
            {
                fileExtension = "_Converted_POWERPOINT.pptx";
            }
            if (fileType == 53355 - 22221 + 4 - 4)
            {
                fileExtension = "_Converted_Excel.xlsx";
            }
            if (fileType == 61116 - 1111 + 5 - 5)
            {
                fileExtension = "_Converted_RTF.rtf";
            }
            if (fileType == 11115 - 11111 + 22222 - 22221 + 33333 - 33332)
            {
                fileExtension = "_Converted_HTML.html";
            }
            try
            {
                while (File.Exists(strActualFileName))
                {
                    // Only the first existing name is replaced; each later candidate is rebuilt in
                    // temp, with the counter rising by 2.
                    strActualFileName = temp + "/" + strFileSavingName + "_" + fileCount + fileExtension;
                    fileCount = fileCount + 11111 - 11110 + 2222 - 2222 + 33333 - 33332;
                }
                if (strActualFileName.Length > 11111 - 11110 + 2222 - 2222 + 44442 - 33327)
                {
                    string newStr = "";
                    // The count is Length - 12220, the same cut as in CreateUniqueExportFile.
                    newStr = strActualFileName.Remove(1 - 1 - 1 + 1, strActualFileName.Length - 11111 - 33332 + 65555 - 33332);
                    strActualFileName = newStr;
                    strActualFileName = strActualFileName + fileExtension;
                    fileCount = 11111 - 11110 + 2222 - 2222 + 33333 - 33332;
                    while (File.Exists(strActualFileName))
                    {
                        strActualFileName = newStr + "_" + fileCount.ToString() + fileExtension;
                        fileCount = fileCount + 11111 - 11110 + 2222 - 2222 + 33333 - 33332;
                    }
                }
                File.Create(strActualFileName).Close();
                if (File.Exists(strActualFileName))
                    File.Delete(strActualFileName);
                else
                    strActualFileName = strDestFilePath + "/" + strMBoxFileName + "/" + (ConstantsDll.iExportedMailCount + 1) + fileExtension;
            }
            catch (Exception ex)
            {
                string exc = string.Format(ConstantsDll.One, ex);
                bool Ans = LogDll.WriteErrorLog("MacMBox_Pst_Convert sixthing method line in\r\n" + exc + "- MBox Conversion: " + "conversion Exception in while writing  " + "content in folders line");
                // Uses the same fallback as the success branch, numbered from iExportedMailCount +
                // 1.
                strActualFileName = strDestFilePath + "/" + strMBoxFileName + "/" + (ConstantsDll.iExportedMailCount + 1) + fileExtension;
            }
            return 0 != 1 - 1 + 11111 - 11111 + 2222 - 2222 + 33333 - 33332;
        }

        /// <summary>
        /// Writes the shared message as HTML to the given path, with attachments rendered as links.
        /// It returns true once the file is written and dates are localized, and false after
        /// logging if any step throws.
        /// </summary>
        public bool onefive(string strActualFileName) //save Mail Message as html
        {
            try
            {
                HtmlSaveOptions htmlSaveOptionsObj = new HtmlSaveOptions
                {
                    ResourceRenderingMode = ResourceRenderingMode.AttachmentLinking,
                    HtmlFormatOptions = HtmlFormatOptions.PlainText
                };

                // Save email to stream
                using (var stream = new MemoryStream())
                {
                    ConstantsDll.mailMessageObj.Save(stream, htmlSaveOptionsObj);
                    // The saved bytes are decoded as UTF-8 and later written back as UTF-8, so the
                    // text keeps the same encoding.
                    string html = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                    // Adds a UTF-8 charset meta tag to every "<head>" so a browser reads the file
                    // with the encoding it was written in.
                    html = html.Replace("<head>", @"<head><meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"">");
                    // Replaces the class value of a paragraph that opens right after a section1
                    // div with "MsoNormal". The lazy match stops at the first '>'.
                    html = System.Text.RegularExpressions.Regex.Replace(html, @"(<div class=""section1""><p class=)(.+?)(>)", "$1" + @"""MsoNormal""" + "$3", System.Text.RegularExpressions.RegexOptions.Multiline);
                    File.WriteAllText(strActualFileName, html, System.Text.Encoding.UTF8);
                }

                // Localize the dates for the saved file
                LocalizeDatesInHtml(strActualFileName, ConstantsDll.mailMessageObj.Date);
            }
            catch (Exception ex)
            {
                string exc = string.Format("{0}", ex);
                LogDll.WriteErrorLog("MacMBox_Pst_Convert sixthing method line in\r\n" + exc + "- MBox Conversion: " + "conversion Exception in while  " + "storing files line");
                // The failure path returns false.
                return 0 == 1 - 1 + 11111 - 11111 + 2222 - 2222 + 33333 - 33332;
            }

            // This is 0 != 1, so success returns true.
            return 0 != 1 - 1 + 22222 - 22222 + 33333 - 33332;
        }
    }
}
