/*
 * Builds attachment save names, detects duplicate messages by hashing selected fields, filters
 * messages by date range and registers a Syncfusion license, all within the partial MboxExporter
 * class. FourFour and FourFourOne each rebuild the caller's MapiMessage from the shared
 * ConstantsDll.mailMessageObj before checking it, so the caller's reference is replaced on every
 * call. Duplicate detection runs getStringFromMessage, which gathers the fields chosen by the
 * ConstantsDll Tab31 flags and passes them to ComputeMd5Hex. The caller keeps the list of seen
 * hashes across calls. ConstantsDll.iDateType picks between delivery and submit time in the
 * naming, hashing and date-range steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Aspose.Email.Mapi;
using System.IO;
using Aspose.Email;
using System.Security.Cryptography;

namespace MacMBoxExport
{
    public partial class MboxExporter
    {

        #region "Function To Get Saving Name"

        /// <summary>
        /// Returns a name of the form sender - year-month-day - att, with att placed unchanged at
        /// the end. The sender step and the timestamp step each have their own catch, so a failure
        /// in one does not stop the other. Month and day come from int.ToString and carry no
        /// leading zero.
        /// </summary>
        public string GetAttSavingName(MapiMessage mapiMessage, MailMessage mailMessages, string att)
        {
            string SenderPart = string.Empty;

            string day = string.Empty;
            string month = string.Empty;
            string year = string.Empty;
            string hours = string.Empty;
            string minutes = string.Empty;
            string seconds = string.Empty;

            //Scrubbing From

            try
            {
                // SenderPart is filled whenever there is a From text; with none it stays empty and
                // the name begins with " - ".
                if (mailMessages.From.ToString().Length > 0)
                {
                    SenderPart = mailMessages.From.ToString();
                    string tempSrubbingFileName = SenderPart.Trim();

                    // Each listed character is removed, not replaced, so a sender text such as
                    // Smith, J (HR) becomes Smith J HR; spaces and all unlisted characters stay.
                    SenderPart = SenderPart.Replace("\\", "");
                    SenderPart = SenderPart.Replace("\"", "");
                    SenderPart = SenderPart.Replace("'", "");
                    SenderPart = SenderPart.Replace("#", "");
                    SenderPart = SenderPart.Replace("{", "");
                    SenderPart = SenderPart.Replace("}", "");
                    SenderPart = SenderPart.Replace("*", "");
                    SenderPart = SenderPart.Replace("£", "");
                    SenderPart = SenderPart.Replace("%", "");
                    SenderPart = SenderPart.Replace("^", "");
                    SenderPart = SenderPart.Replace("&", "");
                    SenderPart = SenderPart.Replace("(", "");
                    SenderPart = SenderPart.Replace(")", "");
                    SenderPart = SenderPart.Replace(",", "");
                }
            }
            catch (Exception Ex)
            {
                string exerrmsg = string.Format("Exception : {0}", Ex);

                // Logging and carrying on means a name is still built; if the From check itself
                // threw, for example on a null From, SenderPart is still empty.
                bool Write = LogDll.WriteErrorLog("Error in GetSavingName : " + exerrmsg + ". Continued with regular processing.");
            }
            //Scrubbing From

            //Time Stamp Algorithm
            try
            {
                // Value 0 takes DeliveryTime and any other value takes ClientSubmitTime, whereas
                // FourFourOne tests for the value 1 instead.
                if (ConstantsDll.iDateType == 0)
                {
                    day = mapiMessage.DeliveryTime.Day.ToString();
                    month = mapiMessage.DeliveryTime.Month.ToString();
                    year = mapiMessage.DeliveryTime.Year.ToString();
                    hours = mapiMessage.DeliveryTime.Hour.ToString();
                    minutes = mapiMessage.DeliveryTime.Minute.ToString();
                    seconds = mapiMessage.DeliveryTime.Second.ToString();
                }
                else
                {
                    day = mapiMessage.ClientSubmitTime.Day.ToString();
                    month = mapiMessage.ClientSubmitTime.Month.ToString();
                    year = mapiMessage.ClientSubmitTime.Year.ToString();
                    hours = mapiMessage.ClientSubmitTime.Hour.ToString();
                    minutes = mapiMessage.ClientSubmitTime.Minute.ToString();
                    seconds = mapiMessage.ClientSubmitTime.Second.ToString();
                }
            }
            catch (Exception Ex)
            {
                string exerrmsg = string.Format("Exception : {0}", Ex);

                // Reached when reading the MAPI time throws, for example when mapiMessage is null;
                // the MailMessage Date keeps a date in the name.
                day = mailMessages.Date.Day.ToString();
                month = mailMessages.Date.Month.ToString();
                year = mailMessages.Date.Year.ToString();
                hours = mailMessages.Date.Hour.ToString();
                minutes = mailMessages.Date.Minute.ToString();
                seconds = mailMessages.Date.Second.ToString();

                bool Write = LogDll.WriteErrorLog("Error in GetSavingName : " + exerrmsg + ". Used MailMessage Date instead for Saving purposes.");
            }

            // Example: SenderPart Ann, year 2020, month 7, day 4 and att report.pdf give "Ann -
            // 2020-7-4 - report.pdf".
            string tempMail = SenderPart + " - " + year + "-" + month + "-" + day + " - " + att;

            //Time Stamp Algorithm

            return tempMail;
        }

        #endregion
        #region "Register Syncfusion License"
        /// <summary>
        /// Registers the key with SyncfusionLicenseProvider; any exception is logged and swallowed,
        /// so the caller carries on without the registration.
        /// </summary>
        public void threenine()
        {

            try
            {
                Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            }
            catch (Exception Ex)
            {
                string exerrmsg = string.Format("Exception : {0}", Ex);
                var Write = LogDll.WriteErrorLog("Error in GetSavingName : " + exerrmsg + ".");
            }
        }

        #endregion
        #region "Code To Avoid Duplicates of EML"

        /// <summary>
        /// Returns 3 when the current message's hash is already in strMD5EMLS, and 4 otherwise,
        /// which includes every call made while Tab31Flag is off. mapiMessageObj is overwritten
        /// with a Unicode MAPI conversion of ConstantsDll.mailMessageObj on each call, whether or
        /// not checking is on. strMD5EMLS must persist across calls for any duplicate to be found.
        /// </summary>
        public int FourFour(ref MapiMessage mapiMessageObj, ref List<string> strMD5EMLS)
        {
            mapiMessageObj = MapiMessage.FromMailMessage(ConstantsDll.mailMessageObj, MapiConversionOptions.UnicodeFormat);

            if (ConstantsDll.Tab31Flag == true)
            {
                string strOfMess = getStringFromMessage(mapiMessageObj);

                // The first message with a given hash is kept and recorded, and later ones are
                // reported as duplicates. A message whose hashing throws gets "", which is never a
                // duplicate.
                if (strOfMess == "" || !strMD5EMLS.Contains(strOfMess))
                {
                    strMD5EMLS.Add(strOfMess);
                }
                else
                {
                    return 3;                   
                }
            }

            return 4;
        }
        #endregion
        #region "Apply Date Range Filter"

        /// <summary>
        /// Returns 3 when CheckMessageSave rejects the message and 5 otherwise; while Tab3Column1
        /// is off, every message gets 5. Like FourFour, it replaces the caller's mapiMessageObj
        /// with a fresh conversion of ConstantsDll.mailMessageObj.
        /// </summary>
        public int FourFourOne(ref MapiMessage mapiMessageObj, DateTime nsDate1, DateTime nsDate2)
        {
            mapiMessageObj = MapiMessage.FromMailMessage(ConstantsDll.mailMessageObj, MapiConversionOptions.UnicodeFormat);

            // For CheckMessageSave
            DateTime mapiMessageObj_DateParam = mapiMessageObj.DeliveryTime;
            // Only iDateType 1 selects ClientSubmitTime here; 0 and any other value keep
            // DeliveryTime.
            if (ConstantsDll.iDateType == 1)
            {
                mapiMessageObj_DateParam = mapiMessageObj.ClientSubmitTime;
            }

            if (ConstantsDll.Tab3Column1 == true)
            {
                // From, To and Subject are read from the MailMessage, while the date comes from
                // the MAPI conversion. This method has no catch, so an exception from these reads
                // reaches the caller.
                if (CheckMessageSave(ConstantsDll.mailMessageObj.From.ToString(), (ConstantsDll.mailMessageObj.To).ToString(), ConstantsDll.mailMessageObj.Subject.ToString(), mapiMessageObj_DateParam, nsDate1, nsDate2) == false)
                {
                    return 3;                    
                }
            }

            return 5;
        }
        #endregion
        #region "Getting String from MAPI Message"

        /// <summary>
        /// Builds a fingerprint string from the parts enabled by the Tab31 flags and returns its
        /// MD5 hex. The final order is body, subject, sender name and time, then the To and Cc
        /// addresses, then each attachment's file name followed by its Base64 content. Parts are
        /// joined with no separator. Each read sits in its own empty catch, so a field that throws
        /// is simply left out of the fingerprint.
        /// </summary>
        public string getStringFromMessage(MapiMessage mess)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                StringBuilder stringBuilder_ForAttachmentName = new StringBuilder();
                StringBuilder stringBuilder_ForRecepients;

                // Attachments

                if (ConstantsDll.Tab31AttFlag)
                {
                    // Attachment data goes into its own builder here and is appended only at the
                    // very end, after the recipients.
                    foreach (MapiAttachment att in mess.Attachments)
                    {
                        MapiAttachment curAtt = att;
                        try
                        {
                            string strAttachmentName = curAtt.FileName.ToString().Trim();

                            if (strAttachmentName != string.Empty)
                            {
                                stringBuilder_ForAttachmentName.Append(strAttachmentName.Trim());
                            }
                        }
                        catch
                        {

                        }
                        try
                        {
                            // Including the Base64 of the raw bytes makes two attachments with the
                            // same name but different content produce different hashes.
                            string strAttachmentContent = Convert.ToBase64String(curAtt.Content);

                            if (strAttachmentContent != string.Empty)
                            {
                                stringBuilder_ForAttachmentName.Append(strAttachmentContent.Trim());
                            }
                        }
                        catch
                        {

                        }
                    }
                }

                // Attachments

                stringBuilder_ForRecepients = new StringBuilder();

                //Using Aspose Email DisplayTo and CC

                if (ConstantsDll.Tab31ToFlag)
                {
                    try
                    {
                        MailAddressCollection objDispTo = mess.DisplayTo;

                        foreach (MailAddress mailAdd in objDispTo)
                        {
                            try
                            {
                                // Only the address part is taken, not any display name; To
                                // addresses are added before Cc addresses.
                                stringBuilder_ForRecepients.Append(mailAdd.Address.Trim());                               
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

                if (ConstantsDll.Tab31CcFlag)
                {
                    try
                    {
                        MailAddressCollection objDispCc = (MailAddressCollection)mess.DisplayCc;

                        foreach (MailAddress mailAdd in objDispCc)
                        {
                            try
                            {
                                stringBuilder_ForRecepients.Append(mailAdd.Address.Trim());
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

                //Using Aspose Email DisplayTo and CC

                if (ConstantsDll.Tab31BodyFlag)
                {
                    try
                    {
                        if (mess.Body.Trim() != string.Empty)
                        {
                            stringBuilder.Append(mess.Body.Trim());
                        }
                    }
                    catch
                    {

                    }
                }

                if (ConstantsDll.Tab31SubFlag)
                {
                    try
                    {
                        if (mess.Subject.Trim() != string.Empty)
                        {
                            stringBuilder.Append(mess.Subject.Trim());
                        }
                    }
                    catch
                    {

                    }
                }

                if (ConstantsDll.Tab31FromFlag)
                {
                    try
                    {
                        if (mess.SenderName.Trim() != string.Empty)
                        {
                            stringBuilder.Append(mess.SenderName.Trim());
                        }
                    }
                    catch
                    {

                    }
                }

                if (ConstantsDll.Tab31TimeFlag)
                {
                    try
                    {
                        if (ConstantsDll.iDateType == 0)
                        {
                            DateTime date = mess.DeliveryTime;
                            // DateTime.ToString uses the current culture, so hashes that include
                            // time can be compared only when they were produced under the same
                            // culture settings.
                            stringBuilder.Append(date.ToString().Trim());
                        }
                        else
                        {
                            DateTime date = mess.ClientSubmitTime;
                            stringBuilder.Append(date.ToString().Trim());
                        }
                    }
                    catch
                    {

                    }
                }

                try
                {
                    // Recipients are appended only if body, subject, sender or time produced text.
                    // A message whose only enabled parts are recipients therefore contributes no
                    // recipient text to the hash.
                    if (stringBuilder.ToString().Trim() != string.Empty)
                    {
                        stringBuilder.Append(stringBuilder_ForRecepients.ToString().Trim());
                    }
                }
                catch
                {

                }

                try
                {
                    // Attachment text is appended whether or not the other parts produced
                    // anything.
                    if (stringBuilder_ForAttachmentName.ToString().Trim() != string.Empty)
                    {
                        stringBuilder.Append(stringBuilder_ForAttachmentName.ToString().Trim());
                    }
                }
                catch
                {

                }
                // An empty builder still hashes, to the MD5 of the empty string, so it is distinct
                // from the "" failure value below.
                return ComputeMd5Hex(stringBuilder.ToString());
            }
            catch
            {
                // Any unexpected failure yields "" instead of a hash, which the caller never takes
                // for a duplicate.
                return "";
            }
        }

        /// <summary>
        /// Encodes the input as UTF-8, hashes it with MD5 and turns the 16 bytes into 32 lowercase
        /// hex digits. BitConverter yields dash-separated uppercase pairs such as "0A-FF", and the
        /// dashes are then removed and the letters lowered.
        /// </summary>
        private static string ComputeMd5Hex(string input)
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(inputBytes)).Replace("-", "").ToLowerInvariant();
            }
        }
        #endregion
    }
}
