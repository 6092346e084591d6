/*
 * Decides whether one message passes the user's export filters, picks a free HTML file name for
 * it, and writes it out as HTML. All three methods read shared static state from ConstantsDll: the
 * filter switches and filter texts, the count of exported messages, and the current message
 * object. FourFive returns its result only through its ref parameter. FourSix takes a path and
 * writes the message held in ConstantsDll.mailMessageObj to it. Errors are either swallowed or
 * logged through LogDll; none are thrown to the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email;

namespace MacMBoxExport
{
    public partial class MboxExporter
    {
        /// <summary>
        /// Applies up to four filters: subject, sender, recipient and date range. Each is switched
        /// on by its own ConstantsDll flag. A message passes only if every enabled filter matches,
        /// or if no filter is enabled at all. Text filters are case-insensitive substring tests.
        /// The date filter is an inclusive range of whole days.
        /// </summary>
        public bool CheckMessageSave(string strFromMailMessage, string strToMailMessage, string strSubMailMessage,
           DateTime dtTimeMailMessage, DateTime nsDate1, DateTime nsDate2)
        {
            try
            {
                // iValidDate counts the enabled filters. iMatchDate counts the enabled filters
                // that matched.
                int iValidDate = 0;
                int iMatchDate = 0;

                string strSubMsg = strSubMailMessage;

                string strFromMsg = string.Empty;
                try
                {
                    strFromMsg = strFromMailMessage;
                }
                catch
                {
                }
                string strToMsg = string.Empty;
                try
                {
                    strToMsg = strToMailMessage;
                }
                catch
                {
                }

                try
                {
                    // Each filter has its own try. If anything throws after iValidDate has been
                    // raised, that filter stays unmatched and the message is rejected. For
                    // example, a null subject makes .Length throw.
                    if (ConstantsDll.Tab3Column14 == true)
                    {
                        iValidDate++;
                        // Punctuation is turned into spaces before the case-insensitive substring
                        // test, so "Re: (Draft)" is searched as "Re:  Draft ". The filter text
                        // gets the same replacements, so it may hold these characters too.
                        if (strSubMsg.Length > 0)
                        {
                            strSubMsg = strSubMsg.Replace("!", " ");
                            strSubMsg = strSubMsg.Replace("@", " ");
                            strSubMsg = strSubMsg.Replace("#", " ");
                            strSubMsg = strSubMsg.Replace("$", " ");
                            strSubMsg = strSubMsg.Replace("%", " ");
                            strSubMsg = strSubMsg.Replace("?", " ");
                            strSubMsg = strSubMsg.Replace("&", " ");
                            strSubMsg = strSubMsg.Replace("(", " ");
                            strSubMsg = strSubMsg.Replace(")", " ");
                            strSubMsg = strSubMsg.Replace("-", " ");
                            strSubMsg = strSubMsg.Replace("_", " ");

                        }
                        string strSubCtrl = ConstantsDll.strSubCtrl;
                        foreach (char c in "!@#$%?&()-_") strSubCtrl = strSubCtrl.Replace(c, ' ');
                        // An empty subject never matches. Empty filter text never matches either,
                        // so an enabled subject filter whose text is empty (or becomes empty after
                        // the replacements) rejects every message.
                        if (strSubMsg.Length > 0)
                        {
                            if (strSubCtrl.Length > 0)
                            {
                                if (strSubMsg.ToLower().IndexOf(strSubCtrl.ToLower(), 0) != -1)
                                {
                                    iMatchDate++;
                                }
                            }
                        }
                    }


                }
                catch
                {
                }

                try
                {
                    if (ConstantsDll.Tab3Column12 == true)
                    {
                        iValidDate++;
                        if (strFromMsg.Length > 0)
                        {
                            strFromMsg = strFromMsg.Replace("!", " ");
                            strFromMsg = strFromMsg.Replace("@", " ");
                            strFromMsg = strFromMsg.Replace("#", " ");
                            strFromMsg = strFromMsg.Replace("$", " ");
                            strFromMsg = strFromMsg.Replace("%", " ");
                            strFromMsg = strFromMsg.Replace("?", " ");
                            strFromMsg = strFromMsg.Replace("&", " ");
                            strFromMsg = strFromMsg.Replace("(", " ");
                            strFromMsg = strFromMsg.Replace(")", " ");
                            strFromMsg = strFromMsg.Replace("-", " ");
                            strFromMsg = strFromMsg.Replace("_", " ");
                        }

                        string strFromCtrl = ConstantsDll.strFromCtrl;
                        foreach (char c in "!@#$%?&()-_") strFromCtrl = strFromCtrl.Replace(c, ' ');
                        if (strFromMsg.Length > 0 && strFromCtrl.Length > 0)
                        {
                            if (strFromMsg.ToLower().IndexOf(strFromCtrl.ToLower(), 0) != -1)
                            {
                                iMatchDate++;
                            }
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    // The recipient filter repeats the same replacement and substring test on the
                    // To text and its own filter text.
                    if (ConstantsDll.Tab3Column13 == true)
                    {
                        iValidDate++;
                        if (strToMsg.Length > 0)
                        {
                            strToMsg = strToMsg.Replace("!", " ");
                            strToMsg = strToMsg.Replace("@", " ");
                            strToMsg = strToMsg.Replace("#", " ");
                            strToMsg = strToMsg.Replace("$", " ");
                            strToMsg = strToMsg.Replace("%", " ");
                            strToMsg = strToMsg.Replace("?", " ");
                            strToMsg = strToMsg.Replace("&", " ");
                            strToMsg = strToMsg.Replace("(", " ");
                            strToMsg = strToMsg.Replace(")", " ");
                            strToMsg = strToMsg.Replace("-", " ");
                            strToMsg = strToMsg.Replace("_", " ");
                        }

                        string strToCtrl = ConstantsDll.strToCtrl;
                        foreach (char c in "!@#$%?&()-_") strToCtrl = strToCtrl.Replace(c, ' ');
                        if (strToMsg.Length > 0)
                        {
                            if (strToCtrl.Length > 0)
                            {
                                if (strToMsg.ToLower().IndexOf(strToCtrl.ToLower(), 0) != -1)
                                {
                                    iMatchDate++;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    // The date filter compares the message time against whole days. Only the
                    // calendar dates of nsDate1 and nsDate2 are used, and their times of day are
                    // ignored.
                    if (ConstantsDll.Tab3Column11 == true)
                    {
                        iValidDate++;
                        //datetime picker conditioning

                        DateTime Date1 = new DateTime(nsDate1.Year, nsDate1.Month, nsDate1.Day, 0, 0, 0);
                        // The start bound is midnight of the first day, and the end bound is
                        // 23:59:59 of the last day. Both bounds are inclusive. A message stamped
                        // at 23:59:59.5 on the last day falls outside, because Compare uses full
                        // ticks. If the first day is later than the last day, no message can
                        // match.
                        if (DateTime.Compare(dtTimeMailMessage, Date1) >= 0)
                        {
                            DateTime Date2 = new DateTime(nsDate2.Year, nsDate2.Month, nsDate2.Day, 23, 59, 59);
                            if (DateTime.Compare(dtTimeMailMessage, Date2) <= 0)
                            {
                                iMatchDate++;
                            }
                        }
                    }
                }
                catch
                {
                }

                // Traced: with the subject and date filters enabled and only the subject matching,
                // iValidDate is 2 and iMatchDate is 1, so the result is false.
                if (iValidDate == 0)
                { return true; }
                else
                {
                    if (iMatchDate > 0 && iValidDate == iMatchDate)
                    { return true; }
                    else
                        return false;
                }
            }
            catch
            {
                // Any exception outside the per-filter blocks rejects the message.
                return false;
            }
        }

        /// <summary>
        /// Finds an unused file name under strPathCreate and stores it in strActualFileName.
        /// Existing files are never overwritten. The return value is 0 on every path, including the
        /// error path.
        /// </summary>
        public int FourFive(
     string strPathCreate,
     ref string strActualFileName,
     string strMBoxFileName,
     string strFileSavingName)
        {
            int iMatchCount = 0;

            try
            {
                strActualFileName =
                    strPathCreate + @"/" + strFileSavingName + ".html";

                // The page is removed once its PDF (the same name with ".pdf") is made, so the
                // PDF of an earlier message with the same name counts as a clash too.
                while (File.Exists(strActualFileName) || File.Exists(Path.ChangeExtension(strActualFileName, ".pdf")))
                {
                    // The numbered suffix starts at 0. If "name.html" is taken, the loop tries
                    // "name_0.html", then "name_1.html", and so on, until neither that name nor
                    // its ".pdf" twin exists.
                    strActualFileName =
                        strPathCreate + @"/" + strFileSavingName + "_" + iMatchCount + ".html";
                    iMatchCount++;
                }

                // The 200-character limit counts the whole path, including the folder and the
                // extension. A 230-character path keeps its first 200 characters and gains
                // ".html", giving 205 characters. The counter restarts at 0, and this loop checks
                // only for the ".html" file.
                if (strActualFileName.Length > 200)
                {
                    string strShortName = strActualFileName.Remove(200, strActualFileName.Length - 200);
                    strActualFileName = strShortName + ".html";
                    iMatchCount = 0;
                    while (File.Exists(strActualFileName))
                    {
                        strActualFileName = strShortName + "_" + iMatchCount + ".html";
                        iMatchCount++;
                    }
                }

                // Creating and deleting an empty file checks that the name can actually be
                // written. If that fails, the message is instead named after the export count, as
                // in "<path>/<mbox name>/12.html" for the twelfth message, which the later save
                // relies on.
                File.Create(strActualFileName).Close();
                if (File.Exists(strActualFileName))
                {
                    File.Delete(strActualFileName);
                }
                else
                {
                    strActualFileName =
                        strPathCreate + @"/" + strMBoxFileName + @"/" +
                        (ConstantsDll.iExportedMailCount + 1) + ".html";
                }
            }
            catch (Exception ex)
            {
                // If creating the test file fails, for example because the name cannot be written,
                // the exception is logged. The count-based name is then used without checking
                // whether it already exists.
                string strExc = string.Format("{0}", ex);
                bool bResult = LogDll.WriteErrorLog("Error: " + strExc + "!");
                strActualFileName =
                    strPathCreate + @"/" + strMBoxFileName + @"/" +
                    (ConstantsDll.iExportedMailCount + 1) + ".html";
            }

            return 0;
        }

        /// <summary>
        /// Writes ConstantsDll.mailMessageObj as an HTML file at strActualFileName, so that object
        /// must already hold the message to export. Returns 0 on success. Returns -1 after logging
        /// any exception.
        /// </summary>
        public int FourSix(string strActualFileName)
        {
            try
            {
                // EmbedIntoHtml places the message's resources inside the HTML itself rather than
                // in separate files. WriteHeader adds the message header block to the output.
                var saveOptions = new HtmlSaveOptions
                {
                    ResourceRenderingMode = ResourceRenderingMode.EmbedIntoHtml,
                    HtmlFormatOptions = HtmlFormatOptions.WriteHeader
                };

                using (MemoryStream ms = new MemoryStream())
                {
                    
                    // The message is saved to memory first so its markup can be changed before
                    // anything reaches disk. The bytes are decoded as UTF-8 and passed through
                    // RemoveScripts.
                    ConstantsDll.mailMessageObj.Save(ms, saveOptions);
                    string htmlContent = RemoveScripts(Encoding.UTF8.GetString(ms.ToArray()));
                    // Fix iframe issues
                    htmlContent = htmlContent.Replace("</iframe>", "</iframe><br>");
                    // Self-closing iframe tags become paired ones. For example, `<iframe src="a"
                    // />` becomes `<iframe src="a"></iframe>`. This runs after the "<br>"
                    // insertion, so the tags rewritten here get no "<br>" after them.
                    htmlContent = Regex.Replace(htmlContent, @"(<iframe[^>]*?)\s*\/>", "$1></iframe>", RegexOptions.IgnoreCase);

                    // Emoji replacement
                    htmlContent = TwemojiHelper.ReplaceEmoji(htmlContent, ConstantsDll.twemojiFolder);

                    // The file is written as UTF-8 only after the iframe and emoji edits are done.
                    File.WriteAllText(strActualFileName, htmlContent, Encoding.UTF8);
                }
                // LocalizeDatesInHtml works on the file already written, so it has to run after
                // the write. If it throws, the method returns -1 even though the HTML file is
                // already on disk.
                LocalizeDatesInHtml(strActualFileName, ConstantsDll.mailMessageObj.Date);
                return 0;
            }
            catch (Exception ex)
            {
                string strExc = string.Format("{0}", ex);
                bool bResult = LogDll.WriteErrorLog("Error: " + strExc + "!");
                return -1;
            }



        }



    }
}
