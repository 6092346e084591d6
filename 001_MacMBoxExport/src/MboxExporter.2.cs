/*
 * Builds a file name for one exported message from its sender, subject and delivery date and time,
 * choosing one of sixteen layouts by an integer code. Subject and sender are each cleaned in their
 * own try block, so a failure in one leaves the other usable. Date parts come from the MAPI
 * message's delivery time with padding, and fall back to the mail message's Date if that read
 * throws. Each failure is logged through LogDll, and the method still returns a string.
 */
using System;
using Aspose.Email;
using Aspose.Email.Mapi;

namespace MacMBoxExport
{
    public partial class MboxExporter
    {
        #region Declarations

        /// <summary>
        /// Returns an empty string when SelectedNamingCon is outside 0 to 15; iFileNo is read only
        /// by code 15.
        /// </summary>
        public string GetSavingName(MapiMessage mapiMessage, MailMessage mailMessages, int iFileNo, int SelectedNamingCon)
        {
            // Every part starts empty, so a field that fails to read becomes an empty segment in
            // the name rather than a null.
            string savename = string.Empty;
            string Subject = string.Empty;
            string From = string.Empty, strDay = string.Empty, strMonth = string.Empty, strYear = string.Empty, strHour = string.Empty, strMinute = string.Empty, strSecond = string.Empty;
            try
            {
                // A null Subject throws on ToString, and the catch below logs it; Subject then
                // stays empty. An empty subject also skips the cleaning.
                if (mailMessages.Subject.ToString().Length > 0)
                {
                    Subject = mailMessages.Subject.ToString();

                    // The removed characters are backslash, slash, colon, asterisk, question mark,
                    // angle brackets, pipe and several quote marks. For example, 'Re: Q1/Q2?'
                    // becomes 'Re Q1Q2'.
                    Subject = Subject.Trim();
                    Subject = Subject.Replace("\\", "");
                    Subject = Subject.Replace("/", "");
                    Subject = Subject.Replace(":", "");
                    Subject = Subject.Replace("*", "");
                    Subject = Subject.Replace("?", "");
                    Subject = Subject.Replace("“", "");
                    Subject = Subject.Replace("<", "");
                    Subject = Subject.Replace(">", "");
                    Subject = Subject.Replace("|", "");
                    Subject = Subject.Replace("\"", "");
                    Subject = Subject.Replace("‘", "");
                    Subject = Subject.Replace("'", "");
                }
            }
            catch (Exception ex)
            {
                // The formatted exception is only added to the log line. Err_09, Err_10 and Err_11
                // tag the subject, sender and date steps.
                string fn_rslt = string.Format(ConstantsDll.One, ex);
                LogDll.WriteErrorLog(ConstantsDll.addlog + fn_rslt + ConstantsDll.Err_09);
            }
            try
            {
                // The sender string is cleaned of the same characters as the subject, so quotes
                // and angle brackets around a display name are dropped, while characters such as
                // the at sign and dots remain.
                if (mailMessages.From.ToString().Length > 0)
                {
                    From = mailMessages.From.ToString();
                    From = From.Trim();
                    From = From.Replace("\"", "");
                    From = From.Replace("'", "");
                    From = From.Replace(":", "");
                    From = From.Replace("*", "");
                    From = From.Replace("?", "");
                    From = From.Replace("“", "");
                    From = From.Replace("<", "");
                    From = From.Replace(">", "");
                    From = From.Replace("|", "");
                    From = From.Replace("/", "");
                    From = From.Replace("\\", "");
                }
            }
            catch (Exception ex)
            {
                string fn_rslt = string.Format(ConstantsDll.One, ex);
                LogDll.WriteErrorLog(ConstantsDll.addlog + fn_rslt + ConstantsDll.Err_10);
            }
            try
            {
                // Day, month, hour, minute and second are padded by prefixing ConstantsDll.Zero
                // when they have one digit. For 9 March, the strings '9' and '3' each get that
                // prefix, so the segments keep a fixed width.
                strDay = mapiMessage.DeliveryTime.Day.ToString();
                if (strDay.Length == 1)
                    strDay = strDay.Insert(0, ConstantsDll.Zero);
                strMonth = mapiMessage.DeliveryTime.Month.ToString();
                if (strMonth.Length == 1)
                    strMonth = strMonth.Insert(0, ConstantsDll.Zero);
                // Year gets a different prefix for each length from one to three characters; a
                // four-digit year such as 2021 passes through unchanged.
                strYear = mapiMessage.DeliveryTime.Year.ToString();
                if (strYear.Length == 1)
                    strYear = strYear.Insert(0, ConstantsDll.Space);
                else if (strYear.Length == 2)
                    strYear = strYear.Insert(0, ConstantsDll.DblSpace);
                else if (strYear.Length == 3)
                    strYear = strYear.Insert(0, ConstantsDll.Zero);
                strHour = mapiMessage.DeliveryTime.Hour.ToString();
                if (strHour.Length == 1)
                    strHour = strHour.Insert(0, ConstantsDll.Zero);
                strMinute = mapiMessage.DeliveryTime.Minute.ToString();
                if (strMinute.Length == 1)
                    strMinute = strMinute.Insert(0, ConstantsDll.Zero);
                strSecond = mapiMessage.DeliveryTime.Second.ToString();
                if (strSecond.Length == 1)
                    strSecond = strSecond.Insert(0, ConstantsDll.Zero);
            }
            catch (Exception ex)
            {
                string fn_rslt = string.Format(ConstantsDll.One, ex);

                // If any delivery-time read throws, all six parts are taken again from
                // mailMessages.Date, overwriting any already set. These values get no padding, so
                // 9 March yields '9' and '3'.
                strDay = mailMessages.Date.Day.ToString();
                strMonth = mailMessages.Date.Month.ToString();
                strYear = mailMessages.Date.Year.ToString();
                strHour = mailMessages.Date.Hour.ToString();
                strMinute = mailMessages.Date.Minute.ToString();
                strSecond = mailMessages.Date.Second.ToString();

                LogDll.WriteErrorLog(ConstantsDll.addlog + fn_rslt + ConstantsDll.Err_11);
            }
            // Between name parts, segments are joined with ConstantsDll.Hypen, and between date
            // parts with ConstantsDll.underscore. Time parts are added with a literal underscore
            // and dots.
            if (SelectedNamingCon == 0)
            {
                savename = Subject + ConstantsDll.Hypen + strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear;
            }
            else if (SelectedNamingCon == 1)
            {
                savename = From + ConstantsDll.Hypen + Subject + ConstantsDll.Hypen + strYear;
            }
            else if (SelectedNamingCon == 2)
            {
                savename = From + ConstantsDll.Hypen + Subject + ConstantsDll.Hypen + strDay;
            }
            else if (SelectedNamingCon == 3)
            {
                savename = From + ConstantsDll.Hypen + Subject + ConstantsDll.Hypen + strMonth;
            }
            else if (SelectedNamingCon == 4)
            {
                savename = strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear;
            }

            else if (SelectedNamingCon == 5)
            {
                savename = From + ConstantsDll.Hypen + Subject + ConstantsDll.Hypen + strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear;
            }
            else if (SelectedNamingCon == 6)
            {
                // With sender 'Ann', subject 'Hi' and a padded time of 05/03/2021 14:07:09, code 6
                // joins Ann, Hypen, Hi, Hypen, then 05, 03 and 2021 with underscores, and ends
                // with '_14.07.09'.
                savename = From + ConstantsDll.Hypen + Subject + ConstantsDll.Hypen + strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear + "_" + strHour + "." + strMinute + "." + strSecond;
            }
            else if (SelectedNamingCon == 7)
            {
                savename = From + ConstantsDll.Hypen + Subject + ConstantsDll.Hypen + strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear + "_" + strHour + "." + strMinute;
            }
            else if (SelectedNamingCon == 8)
            {
                savename = From + ConstantsDll.Hypen + Subject + ConstantsDll.Hypen + strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear + "_" + strHour;
            }
            else if (SelectedNamingCon == 9)
            {
                // Code 9 is the only layout that both puts the date first and includes the sender.
                savename = strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear + ConstantsDll.Hypen + From;
            }
            else if (SelectedNamingCon == 10)
            {
                savename = strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear + "_" + strHour + "." + strMinute + "." + strSecond;
            }
            else if (SelectedNamingCon == 11)
            {
                savename = strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear + "_" + strHour + "." + strMinute;
            }
            else if (SelectedNamingCon == 12)
            {
                savename = strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear + "_" + strHour;
            }
            else if (SelectedNamingCon == 13)
            {
                savename = Subject + ConstantsDll.Hypen + From + ConstantsDll.Hypen + strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear;
            }
            else if (SelectedNamingCon == 14)
            {
                savename = Subject + ConstantsDll.Hypen + From + ConstantsDll.Hypen + strDay + ConstantsDll.underscore + strMonth + ConstantsDll.underscore + strYear + "_" + strHour + "." + strMinute + "." + strSecond;
            }
            else if (SelectedNamingCon == 15)
            {
                // Code 15 ignores every message field and uses only the caller's iFileNo.
                savename = iFileNo.ToString();
            }

            // No extension is added here. An empty subject or sender leaves two Hypen separators
            // next to each other with nothing between them.
            return savename;
        }

        #endregion
    }
}
