using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace MacMBoxExport
{
    /// <summary>
    /// Licence details held for display, plus a masking helper for the licence key.
    /// Kept free of any UI types.
    /// </summary>
    public sealed class LicenseDetails
    {
        public string Email = string.Empty;
        public string LicenseKey = string.Empty;
        public string ActivationDate = string.Empty;
        public string ExpiryDate = string.Empty;
        public string DaysLeft = string.Empty;
        public string Status = string.Empty;
        public string TotalSeats = string.Empty;
        public string AvailableSeats = string.Empty;
        public string RawOutput = string.Empty;

        /// <summary>
        /// True when any displayed field has text. RawOutput is left out, so unparsed helper output
        /// alone does not count as returned details.
        /// </summary>
        public bool HasAnyValue
        {
            get
            {
                return !string.IsNullOrEmpty(Email) ||
                       !string.IsNullOrEmpty(LicenseKey) ||
                       !string.IsNullOrEmpty(ActivationDate) ||
                       !string.IsNullOrEmpty(ExpiryDate) ||
                       !string.IsNullOrEmpty(DaysLeft) ||
                       !string.IsNullOrEmpty(Status) ||
                       !string.IsNullOrEmpty(TotalSeats) ||
                       !string.IsNullOrEmpty(AvailableSeats);
            }
        }

        /// <summary>
        /// The licence key with most of it hidden. At most five characters at each end are
        /// shown; the middle is replaced by asterisks, capped at twelve. Short keys are
        /// hidden entirely.
        /// </summary>
        public string MaskedLicenseKey()
        {
            string key = (LicenseKey ?? string.Empty).Trim();
            if (key.Length == 0)
            {
                return string.Empty;
            }

            // Longer keys reveal more: 16 or more characters show five at each end, 10 to 15 show
            // three, shorter keys show one.
            int reveal = key.Length >= 16 ? 5 : (key.Length >= 10 ? 3 : 1);
            // A key only a couple of characters longer than both reveals together is hidden
            // completely, so at least three characters stay masked. A 12-character key reveals 3+3
            // and gets 6 asterisks; an 8-character key becomes 8 asterisks.
            if (key.Length <= reveal * 2 + 2)
            {
                return new string('*', key.Length);
            }

            // The asterisk run is capped at twelve, so the masked form does not give away the true
            // length of long keys. A 30-character key becomes 5 characters, 12 asterisks, then 5
            // characters.
            return key.Substring(0, reveal) +
                   new string('*', Math.Min(12, key.Length - reveal * 2)) +
                   key.Substring(key.Length - reveal);
        }

        /// <summary>
        /// The server normally reports DaysLeft itself, but when the figure is absent it is
        /// worked out locally from the expiry date. The count is rounded up, and a licence
        /// with no days remaining is shown as "0 (expired)".
        /// </summary>
        public string ResolvedDaysLeft()
        {
            // A figure reported by the server is returned as given, even when it does not look
            // numeric.
            string reported = (DaysLeft ?? string.Empty).Trim();
            if (reported.Length > 0)
            {
                return reported;
            }

            DateTime expiry;
            if (!TryParseDate(ExpiryDate, out expiry))
            {
                // An expiry date that cannot be parsed yields an empty string, which the dialog
                // shows as "-".
                return string.Empty;
            }

            // Both sides are truncated to midnight in local time, so the difference is a whole
            // number of days. A licence expiring tomorrow gives 1, and one expiring today gives 0,
            // which counts as expired.
            int days = (int)Math.Ceiling((expiry.Date - DateTime.Now.Date).TotalDays);
            return days > 0 ? days.ToString() : "0 (expired)";
        }

        /// <summary>
        /// Parses the known date formats first, then falls back to a general invariant parse.
        /// </summary>
        public static bool TryParseDate(string value, out DateTime parsed)
        {
            parsed = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            string trimmed = value.Trim();
            // Day-first patterns come before "MM/dd/yyyy", so an ambiguous date such as 03/04/2025
            // is read as 3 April.
            string[] formats = { "yyyy-MM-dd", "yyyy/MM/dd", "dd-MM-yyyy", "dd/MM/yyyy",
                                 "MM/dd/yyyy", "dd MMM yyyy", "yyyy-MM-dd HH:mm:ss",
                                 "yyyy-MM-ddTHH:mm:ss", "dd-MMM-yyyy" };
            if (DateTime.TryParseExact(trimmed, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
            {
                return true;
            }

            // The general parse is a last resort for shapes the fixed list does not cover, still
            // using the invariant culture so results do not depend on the Mac's locale.
            return DateTime.TryParse(trimmed, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed);
        }
    }

    /// <summary>
    /// Asks the licence helper (msapp) for the details of whatever licence this
    /// computer is already activated against, then parses the answer.
    ///
    /// The output format is not fixed: some paths print a delimited line, others print labelled
    /// fields. Parse() copes with both, and keeps the raw text as well.
    /// </summary>
    public static class LicenseDetailsService
    {
        public sealed class Result
        {
            public LicenseDetails Details;
            /// <summary>
            /// Starts at -1 so a result returned before the helper runs reports the same code as a
            /// missing helper.
            /// </summary>
            public int ExitCode = -1;
            public string ErrorMessage = string.Empty;
        }

        public static Result Fetch()
        {
            Result result = new Result();

            try
            {
                string licName = string.Empty;
                string licId = string.Empty;
                string licKey = string.Empty;
                // Only the stored id and key are needed here. The stored name is read but not
                // used.
                Constants.class1Obj.ReadLicFromConfigFile(ref licName, ref licId, ref licKey);

                licId = (licId ?? string.Empty).Trim();
                licKey = (licKey ?? string.Empty).Trim();
                // The helper needs both values, so without either one it is not launched.
                if (licId.Length == 0 || licKey.Length == 0)
                {
                    result.ErrorMessage = "No activated licence was found on this computer. " +
                                          "Activate the product first, then try again.";
                    return result;
                }

                // Every argument is quoted so values containing spaces still reach the helper as
                // single arguments.
                string arguments = ConstantsDll.MSAPPLICDETAILSFUNC + " " + Quote(licId) +
                                   " " + Quote(licKey) + " " + Quote(ConstantsDll.PRODUCTNAMELIC);

                string output;
                result.ExitCode = RunMsapp(arguments, out output);
                // Parse runs even when the exit code is non-zero, so a partial reply can still
                // fill the dialog.
                result.Details = Parse(output);

                // Fall back to values already on disk when the server's reply omits them, so the
                // licence owner's own details always show.
                bool serverReturnedData = result.Details != null && result.Details.HasAnyValue;
                if (result.Details != null)
                {
                    if (string.IsNullOrEmpty(result.Details.Email))
                    {
                        // The stored licence id takes the Email slot when the server omits it, so
                        // the id is assumed to be the owner's email.
                        result.Details.Email = licId;
                    }

                    if (string.IsNullOrEmpty(result.Details.LicenseKey))
                    {
                        result.Details.LicenseKey = licKey;
                    }
                }

                // Written even on failure so a broken fetch still leaves something to inspect.
                LogDll.WriteErrorLog(" LicenseDetails: msapp exit=" + result.ExitCode +
                                " output length=" + (output ?? string.Empty).Trim().Length);

                // A non-zero exit code always wins over the empty-data check, so the user sees the
                // more specific reason.
                if (result.ExitCode != 0)
                {
                    result.ErrorMessage = DescribeExitCode(result.ExitCode);
                }
                else if (result.Details == null || !result.Details.HasAnyValue)
                {
                    result.ErrorMessage = "The licence server did not return any details.";
                }
                else if (!serverReturnedData)
                {
                    // Reached when the only values present are the email and key copied in from
                    // disk.
                    result.ErrorMessage = "The licence server did not return any details.";
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = "Could not fetch the licence details.";
                LogDll.WriteErrorLog(string.Format("{0} exception caught in LicenseDetailsService.Fetch", ex));
            }

            return result;
        }

        /// <summary>
        /// Maps the helper's exit codes to messages. Messages are kept non-technical.
        /// </summary>
        private static string DescribeExitCode(int code)
        {
            switch (code)
            {
                // -1 is what RunMsapp returns when the helper cannot be started or throws, so it
                // is shown as a missing component.
                case -1:
                    return Constants.MSAPP_MISSING_MSG;
                case 99:
                    return "The licence server could not be reached. Check the internet " +
                           "connection and try again.";
                case 46:
                    return "The licence server refused the request. If this continues, please contact support.";
                case 47:
                    return "The licence server returned no details for this licence. Please contact support.";
                case 48:
                    return "Could not read the licence details. Please contact support.";
                default:
                    return "Could not fetch the licence details (code " + code + "). Please try again.";
            }
        }

        private static int RunMsapp(string arguments, out string output)
        {
            output = string.Empty;

            try
            {
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = ConstantsDll.efl,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                using (Process process = Process.Start(psi))
                {
                    if (process == null)
                    {
                        LogDll.WriteErrorLog(" LicenseDetails: msapp did not start");
                        return -1;
                    }

                    // Reads stdout to the end before waiting. Waiting first could deadlock once
                    // the helper fills the pipe buffer.
                    output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                LogDll.WriteErrorLog(string.Format("{0} exception caught in LicenseDetailsService.RunMsapp", ex));
                return -1;
            }
        }

        private static string Quote(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "\"\"";
            }

            // Embedded double quotes are removed rather than escaped, so a value can never end its
            // quoted argument early.
            return "\"" + value.Replace("\"", string.Empty) + "\"";
        }

        /// <summary>
        /// Accepts both "Label: value" / "Label=value" lines and a single delimited row.
        /// Unrecognised labels are ignored rather than guessed at, so an unfamiliar field can
        /// only ever be missing from the dialog, never shown against the wrong label.
        /// </summary>
        public static LicenseDetails Parse(string output)
        {
            LicenseDetails details = new LicenseDetails { RawOutput = output ?? string.Empty };

            if (string.IsNullOrWhiteSpace(output))
            {
                return details;
            }

            bool labelledFieldSeen = false;
            // Blank lines are dropped by the split. Each remaining line is read as a possible
            // label and value pair.
            string[] lines = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string lineRaw in lines)
            {
                string line = lineRaw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                // The first ':' or '=' splits the line, so a value that itself holds colons, such
                // as a time, stays whole. A separator at index 0 means no label, and the line is
                // skipped.
                int separatorIndex = line.IndexOfAny(new[] { ':', '=' });
                if (separatorIndex <= 0)
                {
                    continue;
                }

                string key = NormalizeKey(line.Substring(0, separatorIndex));
                string value = line.Substring(separatorIndex + 1).Trim();
                if (key.Length == 0)
                {
                    continue;
                }

                if (Assign(details, key, value))
                {
                    labelledFieldSeen = true;
                }
            }

            // The delimited form is tried only when no line carried a recognised label. This keeps
            // the two formats from overwriting each other.
            if (!labelledFieldSeen)
            {
                ParseDelimited(output, details);
            }

            return details;
        }

        /// <summary>
        /// Handles responses shaped as one row of columns. No label names are sent with them, so
        /// the column order is the only contract: activation date, expiry date, days left,
        /// status, total seats, available seats.
        /// </summary>
        private static void ParseDelimited(string output, LicenseDetails details)
        {
            string[] fields = (output ?? string.Empty).Split(new[] { '|', '\t', ';' }, StringSplitOptions.None);
            // Comma is tried only when none of '|', tab or ';' split the text. A single column
            // counts as no data.
            if (fields.Length < 2)
            {
                fields = (output ?? string.Empty).Split(',');
            }

            if (fields.Length < 2)
            {
                return;
            }

            for (int i = 0; i < fields.Length; i++)
            {
                fields[i] = fields[i].Trim();
            }

            details.ActivationDate = Field(fields, 0);
            details.ExpiryDate = Field(fields, 1);
            details.DaysLeft = Field(fields, 2);
            details.Status = Field(fields, 3);
            details.TotalSeats = Field(fields, 4);
            details.AvailableSeats = Field(fields, 5);
        }

        private static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : string.Empty;
        }

        /// <summary>
        /// Keys are normalised (lower-cased, everything but letters and digits removed) so that
        /// "Expiry Date", "ExpiryDate" and "expiry_date" all land on the same field.
        /// Returns true only if the key was recognised.
        /// </summary>
        private static bool Assign(LicenseDetails details, string key, string value)
        {
            switch (key)
            {
                case "email":
                case "emailid":
                case "emailaddress":
                case "registeredemail":
                    details.Email = value;
                    return true;

                case "lickey":
                case "key":
                case "licensekey":
                case "licencekey":
                case "licensecode":
                    details.LicenseKey = value;
                    return true;

                case "activationdate":
                case "activateddate":
                case "activatedon":
                case "activated":
                case "purchasedate":
                    details.ActivationDate = value;
                    return true;

                case "expirydate":
                case "expirationdate":
                case "expireson":
                case "expiry":
                case "validtill":
                case "validupto":
                    details.ExpiryDate = value;
                    return true;

                case "daysleft":
                case "daysremaining":
                case "remainingdays":
                    details.DaysLeft = value;
                    return true;

                case "status":
                case "licensestatus":
                case "licencestatus":
                case "seatstatus":
                    details.Status = value;
                    return true;

                case "totalseats":
                case "totalseat":
                case "totallicense":
                case "totallicence":
                case "totallicenses":
                case "seats":
                case "licenseseats":
                    details.TotalSeats = value;
                    return true;

                case "availableseats":
                case "availableseat":
                case "freeseats":
                case "remainingseats":
                case "seatsavailable":
                case "unusedseats":
                    details.AvailableSeats = value;
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Turns "Expiry Date" and "expiry_date" into "expirydate". A label made only of
        /// punctuation becomes empty and is skipped.
        /// </summary>
        private static string NormalizeKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder(key.Length);
            foreach (char c in key)
            {
                if (char.IsLetterOrDigit(c))
                {
                    builder.Append(char.ToLowerInvariant(c));
                }
            }

            return builder.ToString();
        }
    }
}
