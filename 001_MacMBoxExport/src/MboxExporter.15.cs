/*
 * Writes a plain-text export report and supplies helpers for paths, HTML text, mail addresses,
 * byte sizes, dates and machine details. Save reads the run's settings and per-input counts from
 * the shared static fields of ConstantsDll, asks the macOS helpers for the processor kind and
 * machine details, and lays out labelled sections through WriteItem, WriteLine and WriteSection.
 * Nearly all labels, separator characters, counters and start values come from the GetString,
 * GetInt and GetDouble lookups, so the report's wording lives in those tables. The date helpers
 * work as a chain: LocalizeDatesInHtml finds zoned dates in a saved page, and each match is passed
 * through ConvertMatchToLocal to TryConvertToLocal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Email;
using static Lookups.IntLiterals;
using static Lookups.StringTable;

namespace MacMBoxExport
{
    public partial class MboxExporter 
    {
        /// <summary>
        /// Pads the label on the right to 20 characters so the colons line up, so "Mails" is
        /// followed by 15 spaces and then ": value". A label longer than 20 characters is not cut
        /// and pushes its colon further right.
        /// </summary>
        static void WriteItem(StreamWriter sw, string name, object value)
        {
            sw.WriteLine(string.Format("{0,-20}: {1}", name, value));
        }

        /// <summary>
        /// Prints the given character 70 times as a full-width rule.
        /// </summary>
        static void WriteLine(StreamWriter sw, char ch)
        {
            sw.WriteLine(new string(ch, 70));
        }

        /// <summary>
        /// Underlines the title with as many dashes as it has characters, so a 7-character title
        /// gets "-------".
        /// </summary>
        private static void WriteSection(StreamWriter sw, string title)
        {
            sw.WriteLine(title);
            sw.WriteLine(new string('-', title.Length));
        }

        /// <summary>
        /// Builds the whole report in one pass, in a fixed order of sections: header, product,
        /// machine, options, filters, field settings, one block per input, totals, times and final
        /// status.
        /// </summary>
        public void Save(string reportFile)
        {
            int iResult;
            string Mfg = string.Empty, Model = string.Empty, Serial = string.Empty, AssetTag = string.Empty;

            // The starting values come from the lookup table. The try block below replaces them,
            // and if it throws they stay as they are.
            bool bIsAppleSilicon = GetInt(5484) != 0;
            int totMailCount = GetInt(5488), totExportedCount = GetInt(5492), totDupCount = GetInt(5496);
            try
            {
                bIsAppleSilicon = IsAppleSiliconHardware();
                // When system_profiler cannot run, GetMcInfoSw returns -1 without touching the
                // strings, so the maker and the other fields stay empty.
                iResult = GetMcInfoSw(ref Mfg, ref Model, ref Serial, ref AssetTag);
            }
            catch {}

            // The append flag from the lookup decides whether this run's report is added after
            // earlier text in the same file or replaces it. The two blank lines that follow keep
            // appended runs apart.
            using (var writer = new StreamWriter(reportFile, append: GetInt(5500) != 0))
            {
                writer.WriteLine();
                writer.WriteLine();
                WriteLine(writer, (char)GetInt(5504));
                writer.WriteLine(GetString(19785) + ConstantsDll.startTime);
                WriteLine(writer, (char)GetInt(5508));
                writer.WriteLine();

                // At most one product line is written. If strProdTypeG matches none of the four
                // values, this line is left out.
                if (ConstantsDll.strProdTypeG == ConstantsDll.Three)
                {
                    writer.WriteLine(GetString(19820) + ConstantsDll.PRODUCTNAMEDEMO);
                }
                else if (ConstantsDll.strProdTypeG == ConstantsDll.Four)
                {
                    writer.WriteLine(GetString(19820) + ConstantsDll.STANDARD_PRODUCTNAME);
                }
                else if (ConstantsDll.strProdTypeG == ConstantsDll.Five)
                {
                    writer.WriteLine(GetString(19820) + ConstantsDll.PRO_PRODUCTNAME);
                }
                else if (ConstantsDll.strProdTypeG == ConstantsDll.OptionSix)
                {
                    writer.WriteLine(GetString(19820) + ConstantsDll.MGR_PRODUCTNAME);
                }
                
                writer.WriteLine();
                WriteSection(writer, GetString(19839));
                WriteItem(writer, GetString(19876), Mfg);

                if (bIsAppleSilicon)
                {
                    WriteItem(writer, GetString(19909), GetString(19926));
                }
                else
                {
                    WriteItem(writer, GetString(19909), GetString(19953));
                }

                WriteItem(writer, GetString(19964), GetString(19987));
                WriteItem(writer, GetString(19994), ConstantsDll.strDestFilePath);
                writer.WriteLine();

                WriteSection(writer, GetString(20017));
                writer.WriteLine();
                writer.WriteLine(GetString(20056));
                writer.WriteLine(new string((char)GetInt(5512), GetInt(5516)));
                // Each check-box flag prints one of two lookup strings, depending on whether it is
                // set.
                WriteItem(writer, GetString(20085), ConstantsDll.bSelectedChcekBox4Val ? GetString(20125) : GetString(20120));
                WriteItem(writer, GetString(20132), ConstantsDll.bSelectedChcekBox1Val ? GetString(20125) : GetString(20120));
                WriteItem(writer, GetString(20163), ConstantsDll.bSelectedChcekBox2Val ? GetString(20125) : GetString(20120));
                WriteItem(writer, GetString(20200), ConstantsDll.bSelectedChcekBox3Val ? GetString(20125) : GetString(20120));

                string DateformatString = GetString(20233);
                // Only the date type that matches the looked-up value switches the label. Every
                // other type keeps the default string.
                if (ConstantsDll.iDateType == GetInt(5520))
                    DateformatString = GetString(20260);
                WriteItem(writer, GetString(20279), DateformatString);

                WriteItem(writer, GetString(20310), ConstantsDll.fileNameCon);

                writer.WriteLine();
                writer.WriteLine(GetString(20333));
                writer.WriteLine(new string((char)GetInt(5524), GetInt(5528)));
                // Each filter prints whether it is on. Its value line, such as the from, to or
                // subject text, follows only when that filter is enabled.
                WriteItem(writer, GetString(20362), ConstantsDll.Tab3Column12 ? GetString(20402) : GetString(20385));
                if (ConstantsDll.Tab3Column12)
                {
                    WriteItem(writer, GetString(20417), ConstantsDll.strFromCtrl);
                }

                WriteItem(writer, GetString(20454), ConstantsDll.Tab3Column13 ? GetString(20402) : GetString(20385));
                if (ConstantsDll.Tab3Column13)
                {
                    WriteItem(writer, GetString(20473), ConstantsDll.strToCtrl);
                }

                WriteItem(writer, GetString(20506), ConstantsDll.Tab3Column14 ? GetString(20402) : GetString(20385));
                if (ConstantsDll.Tab3Column14)
                {
                    WriteItem(writer, GetString(20535), ConstantsDll.strSubCtrl);
                }

                WriteItem(writer, GetString(20578), ConstantsDll.Tab3Column11 ? GetString(20402) : GetString(20385));
                if (ConstantsDll.Tab3Column11)
                {
                    // Both ends of the date range use the same lookup format string.
                    WriteItem(writer, GetString(20601), ConstantsDll.nsDate1.ToString(GetString(20622)));
                    WriteItem(writer, GetString(20645), ConstantsDll.nsDate2.ToString(GetString(20622)));
                }

                writer.WriteLine();
                writer.WriteLine(GetString(20662));
                writer.WriteLine(new string((char)GetInt(5532), GetInt(5536)));
                WriteItem(writer, GetString(20402), ConstantsDll.Tab31Flag ? GetString(20125) : GetString(20120));
                
                if (ConstantsDll.Tab31Flag)
                {
                    // Collects the names of the enabled fields. If the count does not exceed the
                    // looked-up threshold, the fallback text is printed instead of the joined
                    // list.
                    List<string> settings = new List<string>();

                    if (ConstantsDll.Tab31FromFlag) settings.Add(GetString(20691));
                    if (ConstantsDll.Tab31ToFlag) settings.Add(GetString(20700));
                    if (ConstantsDll.Tab31CcFlag) settings.Add(GetString(20705));
                    if (ConstantsDll.Tab31SubFlag) settings.Add(GetString(20710));
                    if (ConstantsDll.Tab31BodyFlag) settings.Add(GetString(20725));
                    if (ConstantsDll.Tab31AttFlag) settings.Add(GetString(20734));
                    if (ConstantsDll.Tab31TimeFlag) settings.Add(GetString(20755));

                    WriteItem(writer, GetString(20764), settings.Count > GetInt(5540) ? string.Join(GetString(18225), settings) : GetString(20781));
                }

                writer.WriteLine();
                int idL = GetInt(5544);
                // Writes one block per entry in inputListFin. The start index and the step both
                // come from the lookup, and the displayed number is idL plus another looked-up
                // offset.
                while(idL < ConstantsDll.inputListFin.Count)
                {
                    WriteLine(writer, (char)GetInt(5548));
                    writer.WriteLine(string.Format(GetString(20790), idL + GetInt(5552)));
                    WriteLine(writer, (char)GetInt(5556));
                    WriteItem(writer, GetString(20821), ConstantsDll.inputListFin[idL]);
                    // The count lists can be shorter than inputListFin. Each count is printed and
                    // added to the totals only when idL is inside that list, so a missing count is
                    // skipped instead of throwing.
                    if (idL < ConstantsDll.TotMailCountList.Count)
                    {
                        WriteItem(writer, GetString(20842), ConstantsDll.TotMailCountList[idL]);
                    }
                    if(idL < ConstantsDll.TotExportedCountList.Count)
                    {
                        WriteItem(writer, GetString(20871), ConstantsDll.TotExportedCountList[idL]);  
                    }
                    if(idL < ConstantsDll.TotDupCountList.Count)
                    {
                        WriteItem(writer, GetString(20890), ConstantsDll.TotDupCountList[idL]);
                    }
                    writer.WriteLine();

                    // These totals add to the looked-up start values from the top of Save, not to
                    // zero.
                    if (idL < ConstantsDll.TotMailCountList.Count)
                        totMailCount += ConstantsDll.TotMailCountList[idL];
                    if (idL < ConstantsDll.TotExportedCountList.Count)
                        totExportedCount += ConstantsDll.TotExportedCountList[idL];
                    if (idL < ConstantsDll.TotDupCountList.Count)
                        totDupCount += ConstantsDll.TotDupCountList[idL];
                    
                    idL += GetInt(5560);
                }

                WriteSection(writer, GetString(20911));
                WriteItem(writer, GetString(20942), ConstantsDll.inputListFin.Count);
                WriteItem(writer, GetString(20842), totMailCount);
                WriteItem(writer, GetString(20871), totExportedCount);
                // The not-exported count is derived as total minus exported, so 120 mails with 115
                // exported gives 5.
                WriteItem(writer, GetString(20967), totMailCount - totExportedCount);
                WriteItem(writer, GetString(20890), totDupCount);
                writer.WriteLine();

                WriteSection(writer, GetString(20982));
                WriteItem(writer, GetString(20995), ConstantsDll.startTime);
                WriteItem(writer, GetString(21016), ConstantsDll.endTime);

                // The elapsed seconds become a TimeSpan before formatting, so 3725 seconds becomes
                // 1 hour, 2 minutes and 5 seconds.
                TimeSpan ts = TimeSpan.FromSeconds(ConstantsDll._elapsedSeconds);
                string s = ts.ToString(GetString(21033));
                WriteItem(writer, GetString(21062), s);
                writer.WriteLine();

                WriteSection(writer, GetString(21077));

                // StopFlag picks which of the two closing messages is written.
                if (ConstantsDll.StopFlag)
                {
                    writer.WriteLine(GetString(21090));
                }
                else
                {
                    writer.WriteLine(GetString(21129));
                }
            }
        }

        // Returns the folders of the file's path relative to the root folder.
        public string[] getSubDirInfo(string root, string file)
        {
            try
            {
                // Removes the root's length plus a looked-up extra count of characters from the
                // looked-up start index. A file path shorter than that makes Remove throw, which
                // ends in the catch and a null result.
                int l_ = root.Length;
                string subDirInfo = file.Remove(GetInt(5564), l_ + GetInt(5568));

                // The separator array holds one looked-up character. Adjacent separators in the
                // path give empty entries in the result.
                char[] separator = new char[GetInt(5572)];
                separator[GetInt(5576)] = (char)GetInt(5580);

                return subDirInfo.Split(separator);
            }
            catch (Exception e)
            {
                // Callers get null rather than an exception here, so they must check for null
                // before using the result.
                string msg = string.Format(ConstantsDll.One, e);
                LogDll.WriteErrorLog(GetString(5843) +
                   msg + GetString(21198));
                return null;
            }
        }

        // Splits a directory path into its folder names.
        public string[] getSubDirInfo(string dir)
        {
            try
            {
                string subDirInfo = dir;
                char[] separator = new char[GetInt(5584)];
                separator[GetInt(5588)] = (char)GetInt(5592);

                // return the split for each folder name
                return subDirInfo.Split(separator);
            }
            catch (Exception e)
            {
                string msg = string.Format(ConstantsDll.One, e);
                bool result = LogDll.WriteErrorLog(GetString(5843) +
                   msg + GetString(21229));
                return null;
            }
        }

        /// <summary>
        /// A null input is turned into an empty string first, so the result is never null. The
        /// encoder escapes characters such as &lt; &gt; &amp; and quotes for HTML.
        /// </summary>
        internal static string HtmlEncodeOrEmpty(string s)
        {
            if (s == null) s = "";
            return System.Net.WebUtility.HtmlEncode(s);
        }

        // Joins the addresses, each with its display name when one is set.
        internal static string JoinMailAddresses(IEnumerable<MailAddress> addresses)
        {
            // A whitespace-only display name counts as absent, and the bare address is used. An
            // empty sequence joins to an empty string.
            return string.Join(GetString(18225), addresses.Select(address =>
                !string.IsNullOrWhiteSpace(address.DisplayName)
                    ? address.DisplayName + GetString(17272) + address.Address + GetString(11964)
                    : address.Address));
        }

        /// <summary>
        /// Behaves the same as HtmlEncodeOrEmpty.
        /// </summary>
        internal static string HtmlEncodeText(string s)
        {
            if (s == null) s = "";
            return System.Net.WebUtility.HtmlEncode(s);
        }

        internal static string FormatByteSize(long byteCount)
        {
            // Fills the unit names from the lookups, from the smallest unit to the largest.
            string[] units = new string[GetInt(5596)];
            units[GetInt(5600)] = GetString(21256);
            units[GetInt(5604)] = GetString(21259);
            units[GetInt(5608)] = GetString(21264);
            units[GetInt(5612)] = GetString(21269);

            double size = byteCount;
            int unitIndex = GetInt(5616);
            // Divides by the looked-up factor and moves to the next unit while the size is still
            // at or above the threshold. The loop stops at the last unit, so very large counts
            // stay in the largest unit.
            while (size >= GetDouble(5632) && unitIndex < units.Length - GetInt(5640))
            {
                size /= GetDouble(5620);
                unitIndex += GetInt(5628);
            }

            return string.Format(GetString(21274), size, units[unitIndex]);
        }

        private string ConvertMatchToLocal(Match match)
        {
            // A match that cannot be parsed is put back as it was, so the page keeps its original
            // text.
            return TryConvertToLocal(match.Value) ?? match.Value;
        }

        /// <summary>
        /// Rewrites the dates in a saved page that carry a zone offset (the RFC 822 form of the
        /// header block, such as "Mon, 01 Jan 2024 10:00:00 +0000") in the local time zone.
        /// </summary>
        private void LocalizeDatesInHtml(string strHtmlFile, DateTime date)
        {
            // The date argument plays no part in the rewrite. Every matching date in the page is
            // converted.
            string html = File.ReadAllText(strHtmlFile);
            // In the pattern, the day name and the seconds are optional and the offset must be
            // four digits. This matches the four formats that TryConvertToLocal accepts.
            string localized = Regex.Replace(html, @"(?:(?:Mon|Tue|Wed|Thu|Fri|Sat|Sun),\s+)?\d{1,2}\s+(?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)\s+\d{4}\s+\d{1,2}:\d{2}(?::\d{2})?\s+[+-]\d{4}", ConvertMatchToLocal);
            // Writes the file back only when at least one date changed, so a page with no zoned
            // dates is not rewritten.
            if (localized != html)
                File.WriteAllText(strHtmlFile, localized, System.Text.Encoding.UTF8);
        }

        private string TryConvertToLocal(string text)
        {
            DateTimeOffset value;
            string[] formats = { "ddd, d MMM yyyy H:mm:ss zzz", "ddd, d MMM yyyy H:mm zzz", "d MMM yyyy H:mm:ss zzz", "d MMM yyyy H:mm zzz" };
            // Collapses runs of whitespace, such as line breaks inside a header, to single spaces
            // so the exact formats can match.
            string normalized = Regex.Replace(text.Trim(), @"\s+", " ");
            // Adds a colon to the trailing offset, so "+0530" becomes "+05:30", the form that zzz
            // expects.
            normalized = Regex.Replace(normalized, @"([+-]\d{2})(\d{2})$", "$1:$2");
            // Returns null when none of the four invariant-culture formats fits the text.
            if (!DateTimeOffset.TryParseExact(normalized, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out value))
                return null;
            // Drops the offset and prints the local time with a two-digit day and a 24-hour clock.
            // "Mon, 01 Jan 2024 10:00:00 +0000" in a UTC+2 zone gives "Mon, 01 Jan 2024 12:00:00".
            return value.ToLocalTime().ToString("ddd, dd MMM yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True on a Mac with an Apple (arm64) processor.
        /// </summary>
        public bool IsAppleSiliconHardware()
        {
            // This is false on any platform other than macOS, whatever the processor.
            return System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX)
                && System.Runtime.InteropServices.RuntimeInformation.OSArchitecture == System.Runtime.InteropServices.Architecture.Arm64;
        }

        /// <summary>
        /// Reads the machine's maker, model, serial number and hardware id from macOS's
        /// system_profiler. Returns 0 when it ran, -1 when it could not (the values stay as they
        /// were).
        /// </summary>
        public int GetMcInfoSw(ref string Mfg, ref string Model, ref string Serial, ref string AssetTag)
        {
            string output;
            try
            {
                var info = new System.Diagnostics.ProcessStartInfo("system_profiler", "SPHardwareDataType") { UseShellExecute = false, RedirectStandardOutput = true };
                using (var process = System.Diagnostics.Process.Start(info))
                {
                    // Reads all output before waiting. Waiting first could stall if the child
                    // filled the output pipe and blocked.
                    output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
            }
            catch
            {
                return -1;
            }
            // The maker is set only after the tool has run. On failure the early return leaves it
            // unchanged.
            Mfg = "Apple";
            foreach (string line in output.Split('\n'))
            {
                // Lines without a colon are skipped. The split is made at the first colon, so a
                // value that contains colons is kept whole, and the trimming also removes any
                // trailing carriage return.
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string name = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
                // Uses StartsWith for the serial so labels with a suffix after "Serial Number"
                // still match. Fields that never appear leave their ref values unchanged.
                if (name == "Model Name") Model = value;
                else if (name.StartsWith("Serial Number")) Serial = value;
                else if (name == "Hardware UUID") AssetTag = value;
            }
            return 0;
        }
    }
}
