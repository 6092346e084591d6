/*
 * Builds a case-insensitive map from the keys an HTML body may use to reference an inline
 * attachment to that attachment's bytes and media type, then rewrites image sources into base64
 * data URIs. CacheAttachment fills the map and has to run for the attachments before the two
 * Replace methods are used. Those are Regex.Replace callbacks that call ResolveDataUri and leave
 * the matched text as it was when no key fits. All methods share AttachmentCache, which is written
 * only through AddEntry.
 */
using Aspose.Email;
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;


namespace MacMBoxExport
{
    public partial class MboxExporter
    {
        private sealed partial class CidContext
        {
            internal void CacheAttachment(AttachmentBase attachment)
            {
                byte[] array;
                try
                {
                    MemoryStream memoryStream = new MemoryStream();
                    try
                    {
                        // Serialises the attachment's content into memory so the same byte array
                        // can be stored under several keys.
                        attachment.Save(memoryStream);
                        array = memoryStream.ToArray();
                    }
                    finally
                    {
                        if (memoryStream != null)
                        {
                            memoryStream.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed save is logged and the attachment is left out of the map, so
                    // references to it stay unresolved.
                    LogDll.WriteErrorLog("Error extracting attachment for inline-image map: " + ex?.ToString());
                    return;
                }
                if (array == null || array.Length == 0)
                {
                    return;
                }
                string c = attachment.ContentType?.MediaType ?? "";
                // Spaces are trimmed before the angle brackets, e.g. " <image001.png@01D2> "
                // becomes "image001.png@01D2"; a null ContentId yields a null key, which AddEntry
                // ignores.
                string cid = (attachment.ContentId == null) ? null : attachment.ContentId.Trim().Trim('<', '>');
                AddEntry(cid, c, array);
                if (!string.IsNullOrEmpty(cid))
                {
                    int num = cid.IndexOf('@');
                    // Requiring num > 0 skips an id that starts with '@'; for "image001.png@01D2"
                    // the extra key is "image001.png".
                    if (num > 0)
                    {
                        AddEntry(cid.Substring(0, num), c, array);
                    }
                }
                // The content-type name is a third key; when it equals an earlier key, AddEntry
                // keeps the first entry.
                AddEntry(attachment.ContentType?.Name, c, array);
            }

            internal string ResolveDataUri(string srcValue)
            {
                // Decodes entities such as &quot; before stripping quotes and spaces, so the
                // lookups see the bare value.
                srcValue = (WebUtility.HtmlDecode(srcValue ?? "").Trim()).Trim('"', '\'', ' ');
                if (srcValue.Length == 0)
                {
                    return null;
                }
                (string contentType, byte[] data) value;
                if (AttachmentCache.TryGetValue(srcValue, out value))
                {
                    // An empty stored media type still yields "data:;base64,...".
                    return "data:" + value.contentType + ";base64," + Convert.ToBase64String(value.data);
                }
                int num = srcValue.IndexOf(':');
                // Tries the text after the first colon, so "cid:image001.png@01D2" looks up
                // "image001.png@01D2".
                if (num > 0 && AttachmentCache.TryGetValue(srcValue.Substring(num + 1), out value))
                {
                    return "data:" + value.contentType + ";base64," + Convert.ToBase64String(value.data);
                }
                string value2 = srcValue;
                char[] anyOf = new char[2] { '/', '\\' };
                int num2 = value2.LastIndexOfAny(anyOf);
                // Last fallback is the text after the final slash or backslash, e.g.
                // "C:\tmp\image001.png" gives "image001.png"; a trailing separator skips this
                // step.
                if (num2 >= 0 && num2 < srcValue.Length - 1 && AttachmentCache.TryGetValue(srcValue.Substring(num2 + 1), out value))
                {
                    return "data:" + value.contentType + ";base64," + Convert.ToBase64String(value.data);
                }
                return null;
            }

            /// <summary>
            /// The whole match, not only group 1, is replaced by the data URI.
            /// </summary>
            internal string ReplaceBareSource(Match match)
            {
                string resolved = ResolveDataUri(match.Groups[1].Value);
                if (resolved == null)
                {
                    resolved = match.Value;
                }
                return resolved;
            }

            internal string ReplaceQuotedSource(Match match)
            {
                string resolved = ResolveDataUri(match.Groups[2].Value);
                if (resolved == null)
                {
                    return match.Value;
                }
                // Groups 1 and 3 are kept around the new URI, so surrounding text such as an
                // attribute name and quotes is preserved.
                return match.Groups[1].Value + resolved + match.Groups[3].Value;
            }
        }

        private sealed partial class CidContext
        {
            /// <summary>
            /// OrdinalIgnoreCase lets "Image001.PNG" in the HTML find a key stored as
            /// "image001.png".
            /// </summary>
            internal readonly System.Collections.Generic.Dictionary<string, (string contentType, byte[] data)> AttachmentCache =
                new System.Collections.Generic.Dictionary<string, (string contentType, byte[] data)>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// Adds the bytes under a non-empty key; the first entry for a key wins.
            /// </summary>
            internal void AddEntry(string key, string contentType, byte[] data)
            {
                // Lookup and storage both use the trimmed key, so " a " and "a" count as the same
                // key.
                if (!string.IsNullOrWhiteSpace(key) && !AttachmentCache.ContainsKey(key.Trim()))
                {
                    AttachmentCache[key.Trim()] = (contentType, data);
                }
            }
        }
    }
}
