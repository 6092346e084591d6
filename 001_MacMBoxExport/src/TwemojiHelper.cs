/*
 * Replaces emoji in an HTML string with img tags that point at PNG files in a local folder. One
 * large pattern matches each run of consecutive emoji characters. Each run is turned into code
 * points and kept only if it contains a pictographic code, a zero-width joiner or FE0F. It is then
 * mapped to a file name of lowercase hex codes joined by hyphens. Runs whose file does not exist
 * are returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MacMBoxExport
{
    public static class TwemojiHelper
    {
        public static string ReplaceEmoji(string html, string twemojiFolder)
        {
            if (string.IsNullOrEmpty(html)) return html;

            // The trailing + joins adjacent emoji into one match, so two emoji side by side form a
            // single combined file name.
            string pattern = @"([\uD800-\uDBFF][\uDC00-\uDFFF]|([\u0023\u002A\u0030-\u0039]\uFE0F?\u20E3)|(\uD83C[\uDCCF\uDD70-\uDD9A\uDDE6-\uDDFF\uDE00-\uDEFF\uDF00-\uDFFF]|\uD83D[\uDC00-\uDE4F\uDE80-\uDEFF]|\uD83E[\uDD00-\uDDFF\uDE70-\uDEFF])|(\u00A9|\u00AE|[\u203C\u2049\u2122\u2139\u2194-\u2199\u21A9-\u21AA\u231A\u231B\u2328\u23CF\u23E9-\u23EF\u23F1\u23F2\u23F8-\u23FA\u24C2\u25AA\u25AB\u25B6\u25C0\u25FB\u25FC\u25FD\u2600-\u2604\u260E\u2611\u2614\u2615\u2618\u2620\u2622\u2623\u2626\u262A\u262E\u262F\u2638-\u263A\u2648-\u2653\u265F\u2660\u2663\u2665\u2666\u2668\u267B\u267E\u267F\u2692\u2694-\u2697\u2699\u269B\u269C\u26A0\u26A7\u26AA\u26B0\u26B1\u26BD\u26BE\u26C4\u26C8\u26CF\u26D1\u26E9\u26F0-\u26F5\u26F8-\u26FA\u2702\u2708\u2709\u270F\u2712\u2714\u2716\u271D\u2721\u2733\u2734\u2744\u2747\u2757\u2763\u2764\u27A1\u2934\u2935\u2B05-\u2B07\u2B1B\u2B1C\u2B50\u2B55\u3030\u303D\u3297\u3299\uFE0F]))+";

            return Regex.Replace(html, pattern, match =>
            {
                var codePoints = new List<int>();

                // The run's own characters give the code points, a surrogate pair one; escape text
                // such as \u2764 or &#128512; gives its number.
                foreach (Match m in Regex.Matches(match.Value, @"\\[uU]([0-9A-Fa-f]{4,6})|&#(x?[0-9A-Fa-f]+);|[\uD800-\uDBFF][\uDC00-\uDFFF]|."))
                {
                    int code;
                    if (m.Groups[1].Success)
                    {
                        code = int.Parse(m.Groups[1].Value, System.Globalization.NumberStyles.HexNumber);
                    }
                    else if (m.Groups[2].Success)
                    {
                        code = int.Parse(m.Groups[2].Value);
                    }
                    else
                    {
                        // For a surrogate pair, ConvertToUtf32 returns one code above 0xFFFF, e.g.
                        // U+1F600 rather than two halves.
                        code = char.ConvertToUtf32(m.Value, 0);
                    }
                    codePoints.Add(code);
                }

                // Symbols the pattern matches outside these blocks pass only when paired with
                // FE0F: "❤️" (2764 FE0F) passes, but a bare 2764 is returned as text.
                if (!codePoints.Any(c =>
                     (c >= 0x1F300 && c <= 0x1F5FF) ||
                     (c >= 0x1F600 && c <= 0x1F64F) ||
                     (c >= 0x1F680 && c <= 0x1F6FF) ||
                     (c >= 0x1F900 && c <= 0x1F9FF) ||
                     c == 0x200D || c == 0xFE0F
                    ))
                    return match.Value;

                var codeList = new List<string>();
                foreach (var code in codePoints)
                {
                    // FE0F is left out of the name, so "❤️" maps to "2764.png" and U+1F600 to
                    // "1f600.png".
                    if (code != 0xFE0F)
                        codeList.Add(code.ToString("x"));
                }
                var twemojiFile = string.Join("-", codeList) + ".png";

                var twemojiPath = Path.Combine(twemojiFolder, twemojiFile);
                if (File.Exists(twemojiPath))
                {
                    // Converts the local path to a file URI string for the src attribute.
                    var uri = new Uri(twemojiPath).AbsoluteUri;
                    return $@"<img class=""emoji"" src=""{uri}"" draggable=""false"" />";
                }
                return match.Value;
            });
        }
    }
}
