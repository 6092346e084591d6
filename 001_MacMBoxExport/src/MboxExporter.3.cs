/*
 * Converts mbox files to PST with Aspose.Email and covers the supporting steps. It turns start and
 * end date titles into a date range, counts the messages in the current input mbox and advances
 * shared progress counters, and creates a uniquely named Unicode PST. It also builds nested PST
 * folders from slash-separated paths and tests whether a message date falls inside the range.
 * State is shared through static members of ConstantsDll, such as the current file index, input
 * paths, count list, progress values and the range dates nsDate1 and nsDate2. Errors are written
 * through LogDll and surface as false, a zero count or fallback ref values instead of exceptions.
 */
namespace MacMBoxExport

{

    using System;

    using System.IO;

    using System.Collections.Generic;

    using Aspose.Email.Storage.Pst;

    using Aspose.Email.Storage.Mbox;

    using Aspose.Email;

    public partial class MboxExporter

    {
        /// <summary>
        /// Builds the start and end dates from separate year, month-title and day strings and hands
        /// them back through ref. Years and days go through Int32.Parse, and months go through an
        /// exact, case-sensitive title match. For example, "2021", "March", "5" gives 5 March 2021.
        /// </summary>
        public void GetTab3Date(ref DateTime SD, ref DateTime ED, string SYearTitle, string SMonthTitle, string SDateTitle, string EYearTitle, string EMonthTitle, string EDateTitle)
        {
            // SD and ED are given fixed fallback values first, so if any parse below throws, the
            // caller receives those values rather than its own.
            try
            {
                //Source Date ..............
                SD = DateTime.FromBinary(0xDA03);

                //Destination Date........
                ED = DateTime.FromBinary(unchecked((long)0xC826D6e150577000));

                #region Start Date
                int SStartYear = Int32.Parse(SYearTitle);
                int SStartMonth = 0;
                // Only the exact titles listed here match. Any other text leaves the month at 0,
                // which the DateTime constructor rejects, sending control to the catch block.
                switch (SMonthTitle)
                {
                    case "Januar":
                        SStartMonth = 1;
                        break;

                    case "Feb":
                        SStartMonth = 2;
                        break;

                    case "March":
                        SStartMonth = 3;
                        break;

                    case "Apri":
                        SStartMonth = 4;
                        break;

                    case "May":
                        SStartMonth = 5;
                        break;

                    case "June":
                        SStartMonth = 6;
                        break;

                    case "July":
                        SStartMonth = 7;
                        break;

                    case "August":
                        SStartMonth = 8;
                        break;

                    case "September":
                        SStartMonth = 9;
                        break;

                    case "October":
                        SStartMonth = 10;
                        break;

                    case "November":
                        SStartMonth = 11;
                        break;

                    case "December":
                        SStartMonth = 12;
                        break;
                }
                int SStartDate = Int32.Parse(SDateTitle);
                // The DateTime constructor also throws when the day does not exist in that month,
                // such as "Feb" with day 30. In that case ED has not been touched yet and keeps
                // its fallback.
                SD = new DateTime(SStartYear, SStartMonth, SStartDate);
                #endregion

                #region End Date
                // The end date is parsed only after the start date succeeded. A failure here
                // leaves SD holding the parsed start and ED holding the fallback.
                int SEndYear = Int32.Parse(EYearTitle);
                int SEndMonth = 0;
                switch (EMonthTitle)
                {
                    case "Januar":
                        SEndMonth = 1;
                        break;

                    case "Feb":
                        SEndMonth = 2;
                        break;

                    case "March":
                        SEndMonth = 3;
                        break;

                    case "Apri":
                        SEndMonth = 4;
                        break;

                    case "May":
                        SEndMonth = 5;
                        break;

                    case "June":
                        SEndMonth = 6;
                        break;

                    case "July":
                        SEndMonth = 7;
                        break;

                    case "August":
                        SEndMonth = 8;
                        break;

                    case "September":
                        SEndMonth = 9;
                        break;

                    case "October":
                        SEndMonth = 10;
                        break;

                    case "November":
                        SEndMonth = 11;
                        break;

                    case "December":
                        SEndMonth = 12;
                        break;
                }
                int SEndDate = Int32.Parse(EDateTitle);
                ED = new DateTime(SEndYear, SEndMonth, SEndDate);
                #endregion
            }
            catch (Exception ex)
            {
                string strErrorLog = string.Format(ConstantsDll.One, ex);
                // The exception is formatted through the ConstantsDll.One format string and
                // logged, and the method returns normally.
                bool status = LogDll.WriteErrorLog("In GetTab3Date() " + strErrorLog + " Error while Getting Start Date and End Date");
            }
        }

        /// <summary>
        /// Reads the message count of the mbox at index ConstantsDll.iFileCount, records it, and
        /// derives the per-message progress step from it.
        /// </summary>
        public void GetTotalMailsCount()
        {
            int intIndex = ConstantsDll.iFileCount;
            MboxrdStorageReader MBoxReader = null;
            FileStream Fs = null;

            MboxLoadOptions loadOption = new MboxLoadOptions();

            try
            {
                // Opens the file read-only. If opening or building the reader fails, the count is
                // set to 0 and the method returns before any progress fields change.
                Fs = new FileStream(ConstantsDll.inputListFin[intIndex], FileMode.Open, FileAccess.Read);
                MBoxReader = new MboxrdStorageReader(Fs, loadOption);
            }
            catch (Exception ex)
            {
                string strErrorLog = string.Format(ConstantsDll.One, ex);
                bool status1 = LogDll.WriteErrorLog("In GetTotalMailsCount() " + strErrorLog + " in GetMailMessage() :in MboxtoPSTAspose.cs ");

                if (Fs != null)
                {
                    Fs.Close();
                }
                ConstantsDll.iTotalMailCount = 0;
                return;
            }
            //Get Total Count of Mails from MBox File
            int iTotItemsCount = 0;
            try
            {
                // A successful count is stored both in the per-file list at the current index and
                // in the running total used below.
                iTotItemsCount = MBoxReader.GetTotalItemsCount();
                ConstantsDll.TotMailCountList[intIndex] = iTotItemsCount;
                ConstantsDll.iTotalMailCount = iTotItemsCount;
            }
            catch (Exception ex)
            {
                string strErrorLog = string.Format(ConstantsDll.One, ex);
                bool status2 = LogDll.WriteErrorLog("In GetTotalMailsCount() " + strErrorLog + " in GetMailMessage() :in MboxtoPSTAspose.cs ");

                // When counting fails, iTotItemsCount is still 0, so the total becomes 0 and the
                // progress step below becomes 0.
                ConstantsDll.iTotalMailCount = iTotItemsCount;
            }

            MBoxReader.Dispose();
            Fs.Close();
            // A zero count is checked first so the step is never computed by dividing by zero.
            if (ConstantsDll.iTotalMailCount <= 0)
            {
                ConstantsDll.IntermediateProgressValue = 0;
            }
            else
            {
                // The step is the share of ProgressValue for one message. For example,
                // ProgressValue 100 with 50 messages gives a step of 2.
                ConstantsDll.IntermediateProgressValue = ConstantsDll.ProgressValue / ConstantsDll.iTotalMailCount;
            }
            // Advances the progress by the step times the messages already exported. With a step
            // of 2 and 10 exported, it adds 20.
            ConstantsDll.IntermediateProgress = ConstantsDll.IntermediateProgress + ConstantsDll.IntermediateProgressValue * ConstantsDll.iExportedMailCount;
        }

        /// <summary>
        /// Picks a PST path that does not exist yet, then creates a Unicode PST there named after
        /// strDateTime. If "X.pst" and "X1.pst" both exist, the loop settles on "X2.pst". Returns
        /// false after logging if either step fails, and strDestFile may already hold the chosen
        /// path.
        /// </summary>
        public bool CreateDestinationFile(string strDestFilePath, ref string strDestFile, ref PersonalStorage PSObj, string strDateTime)
        {
            int iCount = 1;
            try
            {
                strDestFile = strDestFilePath + "/" + strDateTime + ".pst";
                while (System.IO.File.Exists(strDestFile) == true)
                {
                    strDestFile = strDestFilePath + "/" + strDateTime + iCount + ".pst";
                    iCount = iCount + 1;
                }
            }
            catch (Exception ex)
            {
                string strErrorLog = string.Format(ConstantsDll.One, ex);
                bool status1 = LogDll.WriteErrorLog("In MakePst() " + strErrorLog + " in GetMailMessage():in MboxtoPSTAspose.cs ");

                return false;
            }

            try
            {
                PSObj = PersonalStorage.Create(strDestFile, FileFormatVersion.Unicode);
                // The store's display name is set to strDateTime, the same text used for the file
                // name.
                PSObj.Store.ChangeDisplayName(strDateTime);
            }
            catch (Exception ex)
            {
                string strErrorLog = string.Format(ConstantsDll.One, ex);
                bool status2 = LogDll.WriteErrorLog("In MakePst() " + strErrorLog + " in GetMailMessage(): in MboxtoPSTAspose.cs while creating .pst file");

                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces PSObj with a new Unicode PST at strDestFile and adds a top-level folder named
        /// tmp, returned through folderInfo. The previous storage is disposed first so it releases
        /// its resources before the reference is overwritten.
        /// </summary>
        public bool CreatePersonalStorage(ref PersonalStorage PSObj, string strDestFile, string strDateTime, ref FolderInfo folderInfo, string tmp)
        {
            try
            {
                if (PSObj != null)
                {
                    PSObj.Dispose();
                }

                PSObj = PersonalStorage.Create(strDestFile, FileFormatVersion.Unicode);
                PSObj.Store.ChangeDisplayName(strDateTime);

                folderInfo = PSObj.RootFolder.AddSubFolder(tmp);
            }
            catch (Exception ex)
            {
                string strErrorLog = string.Format(ConstantsDll.One, ex);
                bool status = LogDll.WriteErrorLog("In CreateFolder() " + strErrorLog + " Error while Folder Creation");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks a slash-separated path below folderInfo, reusing an existing subfolder for each
        /// segment or adding it when missing. It leaves folderInfo on the last one. For
        /// "Inbox/Work/2020" it descends Inbox, then Work, then 2020.
        /// </summary>
        public bool CreateSubFolder(ref FolderInfo folderInfo, string strRoot)
        {
            int intFirstSlash = 0;
            try
            {
                while (intFirstSlash != -1)
                {
                    // Each pass takes the text before the first slash as the next segment. The
                    // text without a slash is the final segment, handled in the else branch, which
                    // ends the loop.
                    intFirstSlash = strRoot.IndexOf('/');
                    if (intFirstSlash != -1)
                    {
                        string strTmpFolder = strRoot.Substring(0, intFirstSlash);
                        FolderInfo folderInfo2 = folderInfo.GetSubFolder(strTmpFolder, true);
                        if (folderInfo2 == null)
                        {
                            folderInfo = folderInfo.AddSubFolder(strTmpFolder);
                        }
                        else
                        {
                            folderInfo = folderInfo2;
                        }
                        // The segment and its slash are removed, so the next pass starts at the
                        // following segment.
                        strRoot = strRoot.Remove(0, intFirstSlash + 1);
                    }
                    else
                    {
                        FolderInfo folderInfo2 = folderInfo.GetSubFolder(strRoot, true);
                        if (folderInfo2 == null)
                        {
                            folderInfo = folderInfo.AddSubFolder(strRoot);
                            break;
                        }
                        else
                        {
                            folderInfo = folderInfo2;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Because folderInfo is ref and is moved as the walk goes, after an exception it
                // points at the deepest folder reached before the failure.
                string strErrorLog = string.Format(ConstantsDll.One, ex);
                bool status = LogDll.WriteErrorLog("In CreateSubFolder() " + strErrorLog + " Error while Sub Folder Creation");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the message date lies in the range from nsDate1 inclusive to nsDate2
        /// exclusive, comparing calendar days only. With the range 1 March to 31 March, a message
        /// at 1 March 00:05 passes, and one at 31 March 10:00 does not.
        /// </summary>
        public bool CheckMessageSave(DateTime dtTimeMailMessage)
        {
            DateTime dtTime = dtTimeMailMessage;
            try
            {
                // Building each value from year, month and day drops the time of day, so only
                // whole days are compared.
                DateTime dtTimeSource = new DateTime(ConstantsDll.nsDate1.Year, ConstantsDll.nsDate1.Month, ConstantsDll.nsDate1.Day);
                DateTime dtTimeDest = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day);

                //'********************************messages between the dates selected********************************//

                if (DateTime.Compare(dtTimeDest, dtTimeSource) >= 0)
                {
                    DateTime dtTimeBetween = new DateTime(ConstantsDll.nsDate2.Year, ConstantsDll.nsDate2.Month, ConstantsDll.nsDate2.Day);

                    if (DateTime.Compare(dtTimeDest, dtTimeBetween) < 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                string strErrorLog = string.Format(ConstantsDll.One, ex);
                bool status = LogDll.WriteErrorLog("In CheckMessageSave " + strErrorLog + " Error while checking time condition");
            }
            // Messages outside the range, and any case where the comparison throws, end here as
            // not saved.
            return false;
        }
    }
}
