/*
 * Prepares Aspose PST output for an mbox export and works out which folders a parsed message
 * belongs to. CreatePstAndFolder picks an unused .pst file name and creates a Unicode PST whose
 * display name is the given date-time text. It hands back, through ref parameters, the file path,
 * the storage object and the folder that messages should go into. It returns true when a step
 * failed and was logged, and false on success. ParseMailFolderPaths reads one header from a
 * message and appends folder names, each prefixed with the mbox item, to a list the caller owns,
 * or a single fallback entry when the header is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Email.Storage.Pst;


namespace MacMBoxExport
{
    public partial class MboxExporter
    {
        /// <summary>
        /// The flag chooses the layout: false names the file OutlookN.pst under strDestFilePath and
        /// rebuilds strRootFolder as nested folders, while true names it after tmp under
        /// strPathCreate and adds one tmp folder under the root. Every failure is logged and
        /// returns true at once, so the ref outputs may be only partly set and the caller must
        /// treat true as an error.
        /// </summary>
        public bool CreatePstAndFolder(bool bSelectedChcekBox1Val, ref Aspose.Email.Storage.Pst.FolderInfo folderInfo, ref string strDestFile, string strDestFilePath, ref Aspose.Email.Storage.Pst.PersonalStorage PSObj, string strDateTime, string strRootFolder, string DirectoryName, string tmp, string strPathCreate, string strFileNameWithoutExt)
        {
            //////// No Dividing by GB ////////////////
            if (bSelectedChcekBox1Val == false)
            {
                #region
                try
                {
                    int count1 = 1;

                    strDestFile = strDestFilePath + @"/Outlook" + count1 + ".pst";

                    // Probes for a free name. The first pass rebuilds Outlook1 before
                    // incrementing, so Outlook1 is tested twice: if only Outlook1 exists, the loop
                    // checks Outlook1, Outlook1 again, then Outlook2, and settles on Outlook2.
                    while (File.Exists(strDestFile))
                    {
                        strDestFile = strDestFilePath + @"/Outlook" + count1 + ".pst";
                        count1 += 1;
                    }
                }
                catch (Exception exx)
                {
                    string strExponent = string.Format(ConstantsDll.One, exx);
                    LogDll.WriteErrorLog(Constants.Truncated + strExponent + Constants.M00064);
                    return true;
                }

                try
                {

                    // New files are always Unicode format, and the store's display name, not the
                    // file name, carries strDateTime.
                    PSObj = Aspose.Email.Storage.Pst.PersonalStorage.Create(strDestFile, FileFormatVersion.Unicode);
                    PSObj.Store.ChangeDisplayName(strDateTime);
                }
                catch (Exception exx)
                {
                    string strExponent = string.Format(ConstantsDll.One, exx);

                    bool bErrLog01 = LogDll.WriteErrorLog(Constants.Truncated + strExponent + Constants.M00065);
                    return true;
                }

                try
                {
                    int nIndex = 0;
                    folderInfo = PSObj.RootFolder;
                    string strRootFolerName = strRootFolder;
                    // Walks strRootFolder one backslash-separated segment at a time, reusing an
                    // existing subfolder or adding it, so folderInfo ends on the deepest folder.
                    // For Inbox\Work\Mail it steps into Inbox, then Work, then finds or adds Mail
                    // and breaks.
                    while (nIndex != -1)
                    {
                        nIndex = strRootFolerName.IndexOf('\\');
                        if (nIndex != -1)
                        {
                            string strCurrentFolder = strRootFolerName.Substring(0, nIndex);
                            // Intermediate segments are looked up with true and the final one with
                            // false; a null result means the segment does not exist yet and must
                            // be added.
                            FolderInfo objSubFolder = folderInfo.GetSubFolder(strCurrentFolder, true);
                            if (objSubFolder == null)
                            {
                                folderInfo = folderInfo.AddSubFolder(strCurrentFolder);
                            }
                            else
                            {
                                folderInfo = objSubFolder;
                            }
                            // Drops the segment and its separator so the next IndexOf sees only
                            // the remainder.
                            strRootFolerName = strRootFolerName.Remove(0, nIndex + 1);
                        }
                        else
                        {
                            FolderInfo objSubFolder = folderInfo.GetSubFolder(strRootFolerName, false);
                            if (objSubFolder == null)
                            {
                                folderInfo = folderInfo.AddSubFolder(strRootFolerName);
                            }
                            else
                            {
                                folderInfo = objSubFolder;
                            }
                            break;
                        }
                    }
                }
                catch (Exception exx)
                {
                    string strExponent = string.Format(ConstantsDll.One, exx);

                    bool bErrLog01 = LogDll.WriteErrorLog(Constants.Truncated + strExponent + Constants.M00068);
                    return true;
                }
                #endregion
            }

            //////// Dividing by GB ////////////////
            if (bSelectedChcekBox1Val == true)
            {
                #region
                try
                {
                    try
                    {
                        strDestFile = strPathCreate + @"/" + tmp + ".pst";
                    }
                    catch (Exception exx)
                    {

                        string strExponent = string.Format(ConstantsDll.One, exx);
                        bool bErrLog01 = LogDll.WriteErrorLog(Constants.Truncated + strExponent + Constants.M00069);
                        return true;
                    }
                    int count1 = 1;
                    // Only when strPathCreate/tmp.pst is taken does naming switch to a different
                    // directory and base name,
                    // strDestFilePath/strRootFolder/strFileNameWithoutExt-N.pst, counting N from 1
                    // until a free name is found.
                    while (File.Exists(strDestFile))
                    {
                        strDestFile = strDestFilePath + @"/" + strRootFolder + @"/" + strFileNameWithoutExt + "-" + count1 + ".pst";
                        count1 += 1;
                    }
                }
                catch (Exception exx)
                {
                    string strExponent = string.Format(ConstantsDll.One, exx);
                    bool bErrLog02 = LogDll.WriteErrorLog(Constants.Truncated + strExponent + " while numbering the PST file.");
                    return true;
                }
                try
                {
                    PSObj = Aspose.Email.Storage.Pst.PersonalStorage.Create(strDestFile, FileFormatVersion.Unicode);
                    PSObj.Store.ChangeDisplayName(strDateTime);
                    // tmp becomes a single top-level folder, added directly without first looking
                    // for an existing one as the other branch does.
                    folderInfo = PSObj.RootFolder.AddSubFolder(tmp);
                }
                catch (Exception exx)
                {
                    string strExponent = string.Format(ConstantsDll.One, exx);

                    LogDll.WriteErrorLog(Constants.Truncated + strExponent + Constants.M00070);
                    return true;
                }
                #endregion
            }
            // Reached only when the selected branch completed, so false signals success.
            return false;
        }


        /// <summary>
        /// Appends to ParsedPathFolderNames rather than replacing it, except in the outer catch,
        /// which clears earlier entries before adding the fallback. Whenever the end is reached the
        /// result is true, so the list is the only real outcome.
        /// </summary>
        public bool ParseMailFolderPaths(Aspose.Email.MailMessage mailMessageObj, string item, ref System.Collections.Generic.List<string> ParsedPathFolderNames)
        {
            bool isMBoxGeneratedFile = false;
            Aspose.Email.Mime.HeaderCollection headerCol = mailMessageObj.Headers;

            #region
            // Detects whether the header keyed by Constants.Seven is present; a key that throws
            // while being read is skipped and the scan continues.
            for (int iIndx = 0; iIndx < headerCol.Count; iIndx += 1)
            {
                try
                {
                    if (headerCol.GetKey(iIndx) == Constants.Seven)
                    {
                        isMBoxGeneratedFile = true;
                        break;
                    }
                }
                catch
                {
                    // do nothing
                }
            }
            #endregion
            try
            {
                if (isMBoxGeneratedFile == true)
                {
                    #region
                    // Every value of that header is processed, so a message carrying it more than
                    // once contributes folders from each.
                    string[] arrayOfPaths = headerCol.GetValues(Constants.Seven);
                    for (int iIndx = 0; iIndx < arrayOfPaths.Length; iIndx += 1)
                    {
                        // A failure here abandons only the rest of this value; entries already
                        // added stay and later values are still processed.
                        try
                        {
                            string strFolder = arrayOfPaths[iIndx];
                            // Strips several fixed tokens and surrounding whitespace before
                            // CheckEncodedFolder may rewrite the text in place.
                            strFolder = strFolder.Replace(Constants.Road, "");
                            strFolder = strFolder.Replace(Constants.Car, "");
                            strFolder = strFolder.Replace(Constants.ColonTag, "");
                            strFolder = strFolder.Replace(Constants.ColonPathTag, "");
                            strFolder = strFolder.Replace(Constants.Animals, "");
                        
                            strFolder = strFolder.Trim();
                            CheckEncodedFolder(ref strFolder);
                            // Splits on Constants.Deblantemosee, removing one character past each
                            // match, so the separator is treated as one character wide. Each piece
                            // is added on its own with the item prefix: a value with two
                            // separators yields item/first, item/second and item/third, in that
                            // order.
                            while (true)
                            {
                                int nPosition = strFolder.IndexOf(Constants.Deblantemosee, 0);
                                if (nPosition == -1)
                                {
                                    break;
                                }
                                string strSingleFolder = strFolder.Substring(0, nPosition);
                                strFolder = strFolder.Remove(0, nPosition + 1);
                                ParsedPathFolderNames.Add(item + @"/" + strSingleFolder);
                            }
                            // The text after the last separator, or the whole value if there was
                            // none, is always added, even when it is empty.
                            ParsedPathFolderNames.Add(item + @"/" + strFolder);
                        }
                        catch
                        {
                            // do nothing
                        }
                    }
                    #endregion
                }
                else
                {
                    #region
                    isMBoxGeneratedFile = false;
                    // Without the header the list gets only the Constants.Four entry.
                    ParsedPathFolderNames.Add(Constants.Four);
                    #endregion
                }
            }
            catch
            {
                #region
                if (ParsedPathFolderNames != null)
                {
                    ParsedPathFolderNames.Clear();
                }
                isMBoxGeneratedFile = false;
                ParsedPathFolderNames.Add(Constants.Four);
                #endregion
            }
            return true;
        }


    }
}
