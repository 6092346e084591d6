/*
 * Turns an exported message file into an HTML page with a header table, and prepares folder paths
 * on an IMAP server for an export. onesix saves a MAPI message's attachments to disk and writes
 * the header rows: the date comes from the MAPI message or the shared ConstantsDll.mailMessageObj,
 * and sender, recipients and subject come from ConstantsDll.mailMessageObj. It then wraps the
 * file's existing contents with that header and writes the result back over the same file. onenine
 * works out the folder path for a set of messages, CreateIMAPFolder creates that path on the
 * server one level at a time, and ReLoginImap builds a new ImapClient. Most failures are logged
 * through LogDll and then skipped, and callers get a status code or boolean rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Aspose.Email.Clients.Imap;
using System.IO;
using System.Net;
using Aspose.Email.Clients;

namespace MacMBoxExport
{
    public partial class MboxExporter
    {
        /// <summary>
        /// Returns ConstantsDll.boolTrue whenever it gets past the first read, even if steps fail
        /// and are logged. bdy and strAttachement are overwritten: strAttachement comes back as the
        /// HTML-encoded attachment names, and bdy as the whole page. Every header row except the
        /// date is read from ConstantsDll.mailMessageObj, so that shared object must describe the
        /// same message as mapiMessageObj before this call.
        /// </summary>
        public bool onesix(Aspose.Email.Mapi.MapiMessage mapiMessageObj, string strActualFileName, string strPathAttachement, ref string bdy, ref string strAttachement)
        {
            #region save message when to or from blank

            // The file is read before anything is written, so its old contents can be placed after
            // the header. This read is outside any try, so a missing or locked file throws out of
            // the method.
            byte[] newFS = File.ReadAllBytes(strActualFileName);

            #region try catch DeliveryTime

            // DeliveryTime is read on its own here. If it throws, the error is logged with the
            // catch3 marker and the date of ConstantsDll.mailMessageObj is read instead.
            try
            {
                string dlvrTime = mapiMessageObj.DeliveryTime.ToString();
            }
            catch (Exception exx)
            {
                string strerr = string.Format(ConstantsDll.One, exx);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch3);

                string dlvrTime1 = ConstantsDll.mailMessageObj.Date.ToString();
            }

            #endregion

            #region try catch cc for more than one

            // If reading the CC collection throws, the error is logged with the catch2 marker and
            // processing goes on.
            try
            {
                if (ConstantsDll.mailMessageObj.CC.Count > 1)
                {
                    string strCC = ConstantsDll.mailMessageObj.CC.ToString();
                }
            }
            catch (Exception excc)
            {
                string strerr = string.Format(ConstantsDll.One, excc);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch2);
            }

            #endregion

            // The list is cleared first so that a value the caller passed in through the ref
            // parameter is not carried into this message's attachment list.
            strAttachement = string.Empty;

            #region save attachments

            try
            {
                // An attachment that fails to save is logged, and the loop goes on with the next
                // one.
                foreach (Aspose.Email.Mapi.MapiAttachment attachment1 in mapiMessageObj.Attachments)
                {
                    #region Filename

                    // The name is taken from LongFileName, then DisplayName, then FileName. If all
                    // three are null, the name stays empty, and the attachment is neither listed
                    // nor saved.
                    string fileName = string.Empty;

                    if (attachment1.LongFileName != null)
                    {
                        fileName = attachment1.LongFileName;
                    }
                    else if (attachment1.DisplayName != null)
                    {
                        fileName = attachment1.DisplayName;
                    }
                    else if (attachment1.FileName != null)
                    {
                        fileName = attachment1.FileName;
                    }

                    #endregion

                    #region add attachment and save it

                    if (fileName.Length > 0)
                    {
                        // The list shows the name before it is cleaned, HTML-encoded and followed
                        // by a <br>. For example, "a<b>.txt" is listed as "a&lt;b&gt;.txt" but
                        // saved as "a_b_.txt".
                        strAttachement = strAttachement + WebUtility.HtmlEncode(fileName);
                        strAttachement = strAttachement + "<br>";

                        // Carriage returns, tabs and newlines are removed, and path separators and
                        // other characters not allowed in Windows file names become underscores.
                        // This keeps the name a single file inside strPathAttachement: "Q1/Q2:
                        // plan?.doc" becomes "Q1_Q2_ plan_.doc".
                        fileName = fileName.Replace("\r", "");
                        fileName = fileName.Replace("\t", "");
                        fileName = fileName.Replace("\n", "");
                        fileName = fileName.Replace("\\", "_");
                        fileName = fileName.Replace("/", "_");
                        fileName = fileName.Replace("*", "_");
                        fileName = fileName.Replace("?", "_");
                        fileName = fileName.Replace("\"", "_");
                        fileName = fileName.Replace("<", "_");
                        fileName = fileName.Replace(">", "_");
                        fileName = fileName.Replace("|", "_");
                        fileName = fileName.Replace(":", "_");

                        // Two attachments whose cleaned names match get the same target path.
                        string strPathAttachement1 = strPathAttachement + "/" + fileName;
                        try
                        {
                            attachment1.Save(strPathAttachement1);
                        }
                        catch (Exception exs)
                        {
                            string strerr = string.Format(ConstantsDll.One, exs);
                            bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch4);
                        }
                    }

                    #endregion
                }
            }
            catch (Exception exg)
            {
                // This catch only runs when the Attachments collection itself fails. That stops
                // the loop, but names already added to strAttachement stay in the list.
                string strerr = string.Format(ConstantsDll.One, exg);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch4);
            }

            #endregion

            //retrieve the body

            #region create body

            bdy = string.Empty;

            // The page starts with strBdy, strbr and strTABLE. Each field below adds a row made of
            // a label, the HTML-encoded value and strMsgPrint.
            string strCC11 = string.Empty;

            strCC11 = ConstantsDll.strbr;
            bdy = ConstantsDll.strBdy + strCC11 + ConstantsDll.strTABLE;

            try
            {
                // The MAPI delivery time is used first, and the shared message's Date is used only
                // when the delivery time text is empty. If DeliveryTime throws, control goes to
                // the catch before the fallback is checked, so no date row is written.
                if (mapiMessageObj.DeliveryTime.ToString().Length > 0)
                {
                    bdy = bdy + ConstantsDll.strMsgDate + WebUtility.HtmlEncode(mapiMessageObj.DeliveryTime.ToString()) + ConstantsDll.strMsgPrint;
                }
                else if (ConstantsDll.mailMessageObj.Date.ToString().Length > 0)
                {
                    bdy = bdy + ConstantsDll.strMsgDate + WebUtility.HtmlEncode(ConstantsDll.mailMessageObj.Date.ToString()) + ConstantsDll.strMsgPrint;
                }
            }
            catch (Exception exe)
            {
                string strerr = string.Format(ConstantsDll.One, exe);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch5);
            }
            try
            {
                // Each field has its own try, so a null or failing field only drops its own row
                // and logs its own catch marker. The fields after it are still added.
                if (ConstantsDll.mailMessageObj.From.ToString().Length > 0)
                {
                    bdy = bdy + ConstantsDll.strFrom + WebUtility.HtmlEncode(ConstantsDll.mailMessageObj.From.ToString()) + ConstantsDll.strMsgPrint;
                }
            }
            catch (Exception ex)
            {
                string strerr = string.Format(ConstantsDll.One, ex);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch6);
            }
            try
            {
                if (ConstantsDll.mailMessageObj.To.ToString().Length > 0)
                {
                    bdy = bdy + ConstantsDll.strTo + WebUtility.HtmlEncode(ConstantsDll.mailMessageObj.To.ToString()) + ConstantsDll.strMsgPrint;
                }
            }
            catch (Exception ere)
            {
                string strerr = string.Format(ConstantsDll.One, ere);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch7);
            }
            try
            {
                // CC and Bcc check Count instead of text length, so an empty collection adds no
                // row.
                if (ConstantsDll.mailMessageObj.CC.Count > 0)
                {
                    bdy = bdy + ConstantsDll.strCC + WebUtility.HtmlEncode(ConstantsDll.mailMessageObj.CC.ToString()) + ConstantsDll.strMsgPrint;
                }
            }
            catch (Exception exm)
            {
                string strerr = string.Format(ConstantsDll.One, exm);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch8);
            }
            try
            {
                if (ConstantsDll.mailMessageObj.Bcc.Count > 0)
                {
                    bdy = bdy + ConstantsDll.strBCC + WebUtility.HtmlEncode(ConstantsDll.mailMessageObj.Bcc.ToString()) + ConstantsDll.strMsgPrint;
                }
            }
            catch (Exception err)
            {
                string strerr = string.Format(ConstantsDll.One, err);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch9);
            }
            try
            {
                if (ConstantsDll.mailMessageObj.Subject.ToString().Length > 0)
                {
                    bdy = bdy + ConstantsDll.strSubject + WebUtility.HtmlEncode(ConstantsDll.mailMessageObj.Subject.ToString()) + ConstantsDll.strMsgPrint;
                }
            }
            catch (Exception ez)
            {
                string strerr = string.Format(ConstantsDll.One, ez);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch1);
            }
            // The attachment row is added only when at least one attachment had a name.
            if (strAttachement.Length > 0)
            {
                bdy = bdy + ConstantsDll.strAttachements + strAttachement.ToString() + ConstantsDll.strMsgPrint;
            }

            // strEndPRE closes the header. The file's old bytes are then decoded as UTF-8 and
            // follow it; bytes that are not valid UTF-8 become replacement characters.
            bdy = bdy + ConstantsDll.strEndPRE;

            bdy = bdy + System.Text.Encoding.UTF8.GetString(newFS);

            bdy = bdy + ConstantsDll.strENDHTML;

            #endregion

            string newBdy = bdy;
            try
            {
                // The source file is overwritten with the finished page. If the write fails, it is
                // logged with catch10 and the method still returns true.
                File.WriteAllBytes(strActualFileName, System.Text.Encoding.UTF8.GetBytes(newBdy));
            }
            catch (Exception exf)
            {
                string strerr = string.Format(ConstantsDll.One, exf);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch10);
            }

            return ConstantsDll.boolTrue;

            #endregion
        }

        /// <summary>
        /// Sets strPathCreate and returns ConstantsDll.boolTrue, or ConstantsDll.boolFalse when the
        /// outer catch runs. With bDefaultFolder set, the path is fName with ext removed. Otherwise
        /// strDateTime, strRootFolder and fName are joined with imapDelimeter: "stamp", "Root",
        /// "Inbox" with "/" give "stamp/Root/Inbox".
        /// </summary>
        public bool onenine(bool bDefaultFolder, string fName, string ext, ref string strPathCreate, string strRootFolder, string strDateTime, string imapDelimeter)
        {
            try
            {
                if (bDefaultFolder == true)
                {
                    string strfolderName = fName;
                    try
                    {
                        // Replace removes every occurrence of ext, not just a trailing one:
                        // "Inbox.mbox" with ".mbox" gives "Inbox". It throws when ext is null or
                        // empty.
                        strfolderName = fName.Replace(ext, "");
                    }
                    catch (Exception err)
                    {
                        string strerr = string.Format(ConstantsDll.One, err);
                        bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch11);

                        try
                        {
                            // In that case the text "mbox" and "pst" is removed instead, so
                            // "Inbox.mbox" becomes "Inbox." with the dot kept. If this also
                            // throws, strfolderName keeps the value of fName.
                            strfolderName = fName.Replace("mbox", "");
                            strfolderName = strfolderName.Replace("pst", "");
                        }
                        catch
                        {
                        }
                    }

                    strPathCreate = strfolderName;
                }
                else
                {
                    // A null strRootFolder throws here. The outer catch then returns
                    // ConstantsDll.boolFalse without setting strPathCreate.
                    if (strRootFolder.Length > 0)
                    {
                        strPathCreate = strDateTime + imapDelimeter + strRootFolder + imapDelimeter + fName;
                    }
                    else
                    {
                        // With no root folder, only the date-time part is used and fName is not
                        // part of the path.
                        strPathCreate = strDateTime;
                    }
                }
            }
            catch
            {
                return ConstantsDll.boolFalse;
            }

            return ConstantsDll.boolTrue;
        }

        /// <summary>
        /// Splits dir on imapClient.Delimiter and builds the path one level at a time, checking
        /// each prefix and creating it if it is missing. For "A/B/C" with "/", it handles "A", then
        /// "A/B", then "A/B/C". On success, dir gets the path as created and ConstantsDll.iminussix
        /// is returned. The codes iminustwo and iminusthree mean an inner level failed, iminusfour
        /// and iminusfive mean the last level failed, and iminusseven means an unexpected
        /// exception. On any failure dir is left as it was.
        /// </summary>
        public int CreateIMAPFolder(ref string dir, ImapClient imapClient)
        {
            int i = ConstantsDll.iminusone;
            string s = dir;
            string d = "";
            try
            {
                while (i != ConstantsDll.iminussix)
                {
                    // Looks for the next delimiter in the part of the path not yet handled.
                    i = s.IndexOf(imapClient.Delimiter);
                    if (i != ConstantsDll.iminusone)
                    {
                        // This is the next level name. It is added to d with the delimiter, so d
                        // always holds the full path from the root.
                        string rd = s.Substring(ConstantsDll.onezero, i);

                        if (d.Length <= ConstantsDll.onezero)
                        {
                            d = rd;
                        }
                        else
                        {
                            d = d + imapClient.Delimiter + rd;
                        }

                        string src = "";
                        src = imapClient.CurrentFolder;
                        // Levels that already exist are left alone; only missing ones are created.
                        if (!imapClient.ExistFolder(d))
                        {
                            try
                            {
                                imapClient.CreateFolder(d);
                            }
                            catch (Exception excf)
                            {
                                string strerr = string.Format(ConstantsDll.One, excf);
                                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch20);

                                // If the error text contains "SYNCHRONIZING FAILED" (matched in
                                // any case), creation is tried once more with ConstantsDll.Three
                                // appended. The suffix stays in d, so deeper levels are created
                                // under the renamed folder, and dir gets the renamed path. Any
                                // other error returns at once.
                                if (strerr.ToUpper().Contains("SYNCHRONIZING FAILED"))
                                {
                                    try
                                    {
                                        d += ConstantsDll.Three;
                                        imapClient.CreateFolder(d);
                                    }
                                    catch (Exception exc)
                                    {
                                        string strerr12 = string.Format(ConstantsDll.One, exc);
                                        bool bTest12 = LogDll.WriteErrorLog(ConstantsDll.strError + strerr12 + ConstantsDll.catch21);
                                        return ConstantsDll.iminustwo;
                                    }
                                }
                                else
                                {
                                    return ConstantsDll.iminusthree;
                                }
                            }
                        }

                        // Removes the level just handled and its delimiter, so "A/B/C" becomes
                        // "B/C".
                        s = s.Remove(ConstantsDll.onezero, i + ConstantsDll.one);
                    }
                    else
                    {
                        // No delimiter is left, so s is the last level.
                        if (d.Length <= ConstantsDll.onezero)
                        {
                            d = s;
                        }
                        else
                        {
                            d = d + imapClient.Delimiter + s;
                        }

                        // The loop ends once the last level exists or has been created. A
                        // successful retry with the suffix also ends it.
                        if (imapClient.ExistFolder(d))
                        {
                            break;
                        }
                        {
                            try
                            {
                                imapClient.CreateFolder(d);
                                break;
                            }
                            catch (Exception excf)
                            {
                                string strerr = string.Format(ConstantsDll.One, excf);
                                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch20);

                                if (strerr.ToUpper().Contains("SYNCHRONIZING FAILED"))
                                {
                                    try
                                    {
                                        d += ConstantsDll.Three;
                                        imapClient.CreateFolder(d);
                                    }
                                    catch (Exception exc)
                                    {
                                        string strerr12 = string.Format(ConstantsDll.One, exc);
                                        bool bTest12 = LogDll.WriteErrorLog(ConstantsDll.strError + strerr12 + ConstantsDll.catch21);
                                        return ConstantsDll.iminusfour;
                                    }
                                }
                                else
                                {
                                    return ConstantsDll.iminusfive;
                                }
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception exf)
            {
                string strerr = string.Format(ConstantsDll.One, exf);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch23);
                return ConstantsDll.iminusseven;
            }

            // dir is only updated on this success path.
            dir = d;

            return ConstantsDll.iminussix;
        }

        /// <summary>
        /// Replaces imapClient with a new client. Returns ConstantsDll.sixfivethreesix when a
        /// client is in place, sixfiveninefour when building it throws, and sixfivethreetwo when
        /// the client is null.
        /// </summary>
        public int ReLoginImap(string IMAPEmail, string IMAPPass, string IMAPHost, string IMAPPort, string domain, ref ImapClient imapClient)
        {
            int iPort = ConstantsDll.sixsixnineone;

            // This parse is outside any try, so a port that is not a number throws out of the
            // method.
            iPort = Int32.Parse(IMAPPort);

            try
            {
                // When the login name has no "@" and domain is not empty, domain is appended
                // exactly as given, with no separator added.
                if (domain.Length > ConstantsDll.onezero)
                {
                    if (IMAPEmail.LastIndexOf("@") == -1)
                    {
                        IMAPEmail += domain;
                    }
                }

                imapClient = new ImapClient(IMAPHost, iPort, IMAPEmail, IMAPPass);
                // The timeout and security options are set on the new client before it is
                // returned.
                imapClient.Timeout = ConstantsDll.oneonethreezerozero;
                imapClient.SecurityOptions = SecurityOptions.Auto;

            }
            catch (Exception ex)
            {
                string strerr = string.Format(ConstantsDll.One, ex);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch14);
                return ConstantsDll.sixfiveninefour;
            }

            try
            {
                // Failures reading AccessToken and CurrentConnection are logged with catch15 and
                // catch22. They do not change the return code.
                string aToken = imapClient.AccessToken;
            }
            catch (Exception err)
            {
                string strerr = string.Format(ConstantsDll.One, err);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch15);
            }

            try
            {
                IConnection iCon = imapClient.CurrentConnection;

            }
            catch (Exception ere)
            {
                string strerr = string.Format(ConstantsDll.One, ere);
                bool bTest = LogDll.WriteErrorLog(ConstantsDll.strError + strerr + ConstantsDll.catch22);
            }

            if (imapClient == null)
            {
                LogDll.WriteErrorLog(ConstantsDll.strLoginFail);
                return ConstantsDll.sixfivethreetwo;
            }
            else { return ConstantsDll.sixfivethreesix; }
        }
    }
}
