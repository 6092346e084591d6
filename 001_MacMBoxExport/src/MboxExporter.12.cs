/*
 * Renders a parsed mail message as one self-contained HTML page with a details card, the body, and
 * an optional attachments card holding base64 download links. BuildEmlHtml drives the flow. It
 * strips scripts from the HTML body and passes the body to InlineEmlCidImages, which rewrites cid:
 * image sources as data URIs. It then collects the attachments once and reuses them for the
 * details row and for BuildEmlAttachmentsSection. The cid lookup is case-insensitive and keeps the
 * first entry for each key. Parts from the raw MIME are added before the message's linked
 * resources and attachments, so they take precedence. MimeSniffImageContentType supplies a media
 * type when a resource's header gives none.
 */
using Aspose.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MacMBoxExport
{
    public partial class MboxExporter
    {

        /// <summary>
        /// Tests signatures in a fixed order and returns the first match, or null. Order matters:
        /// the BMP test needs only two bytes, so any input beginning 0x42 0x4D is reported as BMP
        /// before the later tests run. The input must not be null, because b.Length is read first.
        /// </summary>
        public string MimeSniffImageContentType(byte[] b)
        {
            // The PNG test needs at least 8 bytes but compares only the first four.
            if (b.Length >= 8)
            {
                // PNG: 89 50 4E 47 0D 0A 1A 0A
                if (b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47)
                    return "image/png";
            }

            // JPEG: FF D8 FF
            if (b.Length >= 3 && b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF)
                return "image/jpeg";

            // GIF: 47 49 46
            if (b.Length >= 3 && b[0] == 0x47 && b[1] == 0x49 && b[2] == 0x46)
                return "image/gif";

            // BMP: 42 4D ".."
            if (b.Length >= 2 && b[0] == 0x42 && b[1] == 0x4D)
                return "image/bmp";

            // WebP: RIFF....WEBP
            if (b.Length >= 12 &&
                b[0] == 0x52 && b[1] == 0x49 && b[2] == 0x46 && b[3] == 0x46 &&
                b[8] == 0x57 && b[9] == 0x45 && b[10] == 0x42 && b[11] == 0x50)
                return "image/webp";

            // ICO: 00 00 01 00 (rough)
            if (b.Length >= 4 && b[0] == 0x00 && b[1] == 0x00 && b[2] == 0x01 && b[3] == 0x00)
                return "image/x-icon";

            // TIFF: 49 49 2A 00 (little-endian) or 4D 4D 00 2A (big-endian)
            if (b.Length >= 4)
            {
                if ((b[0] == 0x49 && b[1] == 0x49 && b[2] == 0x2A && b[3] == 0x00) ||
                    (b[0] == 0x4D && b[1] == 0x4D && b[2] == 0x00 && b[3] == 0x2A))
                    return "image/tiff";
            }

            // SVG (heuristic on ASCII)
            if (b.Length >= 4)
            {
                // Reads at most the first 1024 bytes as ASCII, where any byte above 0x7F becomes
                // '?'.
                int len = Math.Min(b.Length, 1024);
                string text = System.Text.Encoding.ASCII.GetString(b, 0, len).TrimStart();
                // The case-insensitive IndexOf already covers the StartsWith test, so "<svg" in
                // any case anywhere in the window matches. For example, an XML prolog followed by
                // <SVG ...> within 1024 bytes is reported as SVG.
                if (text.StartsWith("<svg") || text.IndexOf("<svg", StringComparison.OrdinalIgnoreCase) >= 0)
                    return "image/svg+xml";
            }

            // No known signature was found; callers then carry a null media type.
            return null;
        }
        /// <summary>
        /// Returns the HTML unchanged when it is empty or when no inline resource with bytes can be
        /// found.
        /// </summary>
        public string InlineEmlCidImages(string html, Aspose.Email.MailMessage mail, byte[] rawEml = null)
        {
            if (string.IsNullOrEmpty(html)) return html;

            // Keys are content ids or names compared without case. Each value pairs a media type
            // with the part's bytes.
            var map = new Dictionary<string, (string ct, byte[] bytes)>(StringComparer.OrdinalIgnoreCase);

            // 1) Parse raw EML MIME (authoritative for CID parts)
            if (rawEml != null)
            {
                // Each raw MIME part is keyed under its full id and under the part before '@'. For
                // example, "img1@host" is stored as "img1@host" and as "img1". The at > 0 test
                // skips ids that begin with '@'.
                foreach (var kv in ExtractMimeCidParts(rawEml))
                {
                    AddAliases(map, kv.Key, kv.Value.Item1, kv.Value.Item2);
                    var at = kv.Key.IndexOf('@');
                    if (at > 0) AddAliases(map, kv.Key.Substring(0, at), kv.Value.Item1, kv.Value.Item2);
                }
            }

            // 2) Supplement with Aspose resources
            foreach (LinkedResource lr in mail.LinkedResources) AddResourceToMap(map, lr);
            // Because the first entry for a key wins, these entries fill only keys that the raw
            // MIME did not already supply.
            foreach (Attachment att in mail.Attachments) AddResourceToMap(map, att);

            // With an empty map no reference can resolve, so the regex passes are skipped.
            if (map.Count == 0) return html;

            // Linked cid: images are wrapped while their references still read cid:.
            html = System.Text.RegularExpressions.Regex.Replace(html,
               @"(?is)<a\b[^>]*>(?:(?!</a>).)*(?:<img\b[^>]*?src\s*=\s*""cid:[^""]+""[^>]*?>)(?:(?!</a>).)*</a>",
               m => "<div class=\"cid-img-anchor\" style=\"display:block; width:100%; margin:12px 0;\">" +
                    m.Value +
                    "</div>",
               System.Text.RegularExpressions.RegexOptions.Singleline);

            // 3) Resolve cid: references
            html = System.Text.RegularExpressions.Regex.Replace(html, @"(?i)src\s*=\s*""cid:([^""]+)""",
                m => {
                    // cid: URLs are URL-unescaped before lookup, matching the unescaped aliases
                    // stored in the map. For example, "img%201@x" is looked up as "img 1@x".
                    var key = Unescape(m.Groups[1].Value);
                    if (!map.TryGetValue(key, out var hit))
                    {
                        // Falls back to the local part before '@', which AddAliases and
                        // AddResourceToMap also register.
                        var at = key.IndexOf('@');
                        if (at > 0) map.TryGetValue(key.Substring(0, at), out hit);
                    }
                    // When nothing is found, hit is the default tuple with null bytes, so the
                    // original src attribute is kept. The media type is HTML-encoded because it
                    // lands inside a quoted attribute.
                    return hit.bytes != null && hit.bytes.Length > 0
                        ? $"src=\"data:{System.Net.WebUtility.HtmlEncode(hit.ct)};base64,{System.Convert.ToBase64String(hit.bytes)}\""
                        : m.Value;
                });

            return html;
        }

        public string BuildEmlHtml(Aspose.Email.MailMessage mail, byte[] rawEml = null, bool embedAttachments = true)
        {

            // A default DateTime is treated as having no date and shows as empty. Otherwise the
            // date is converted to local time in a fixed pattern.
            var sentLocal = mail.Date != default(DateTime)
   ? mail.Date.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture)
   : "";
            string sent = sentLocal;

            // Produces "Name <address>", or the bare address when the display name is blank, or
            // empty when there is no sender.
            string from = mail.From == null
                            ? ""
                            : string.IsNullOrWhiteSpace(mail.From.DisplayName)
                              ? mail.From.Address
                              : mail.From.DisplayName + " <" + mail.From.Address + ">";

            // Body: prefer HTML; fallback to <pre>Body</pre>
            string bodyHtml = !string.IsNullOrEmpty(mail.HtmlBody)
                ? InlineEmlCidImages(RemoveScripts(mail.HtmlBody), mail, rawEml)
                : "<div class=\"body\"><pre style=\"font-family:inherit;white-space:pre-wrap;margin:0\">" + HtmlEncodeOrEmpty(mail.Body) + "</pre></div>";

            // Collected once, so the attachment names in the details row and the embedded
            // attachments section come from the same list.
            var atts = CollectEmlAttachments(mail);

            var sb = new StringBuilder();
            sb.Append("<!doctype html>");
            sb.Append("<html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">");
            sb.Append("<title>").Append(HtmlEncodeOrEmpty(mail.Subject)).Append("</title>");
            sb.Append("<style>"
                + "html,body{background:#f5f7fa;margin:0;padding:0;}"
                + "body{font-family:-apple-system,BlinkMacSystemFont,'Helvetica Neue',Arial,'Noto Sans','Apple Color Emoji','Segoe UI Emoji';"
                + "color:#333;line-height:22px}"
                + ".wrap{max-width:820px;margin:24px auto;padding:0 16px}"
                + "header{display:flex;align-items:baseline;justify-content:space-between;padding:16px 20px;"
                + "background:#fff;border:1px solid #e5e9f0;border-radius:14px;box-shadow:0 1px 2px rgba(15,23,42,.04)}"
                + "header h1{margin:0;font-size:22px}"
                + ".meta{color:#667085;font-size:13px}"
                + "main{margin-top:16px}"
                + ".card{background:#fff;border:1px solid #e5e9f0;border-radius:14px;padding:16px 20px;"
                + "box-shadow:0 1px 2px rgba(15,23,42,.04)}"
                + ".row{display:flex;gap:8px;flex-wrap:wrap;margin:4px 0}"
                + ".k{color:#98a2b3;min-width:84px}"
                + ".v{color:#344054;word-break:break-word}"
                + ".box{margin-top:12px;padding:12px 14px;border:1px solid #eef2f7;border-radius:10px;background:#fcfdff}"
                + ".chips{display:flex;flex-wrap:wrap;gap:8px;margin-top:8px}"
                + ".chip{display:inline-flex;align-items:center;gap:8px;padding:6px 10px;border:1px solid #e5e9f0;border-radius:999px;background:#fff;font-size:12px}"
                + ".dot{width:8px;height:8px;border-radius:999px;background:#2e90fa;display:inline-block}"
                + "footer{margin:18px 0 32px;color:#98a2b3;font-size:12px;text-align:center}"
                + "pre{white-space:pre-wrap}"
                + "</style></head><body><div class=\"wrap\">");

            // Card: message details
            sb.Append("<div class=\"card\">").Append("<div class=\"meta\" style=\"margin-bottom:10px;\">Details</div><div class=\"box\">");
            // Every header value is HTML-encoded before it is appended. The From, Sent and Subject
            // rows always appear, even when empty.
            sb.Append("<div class=\"row\"><div class=\"k\">From</div><div class=\"v\">").Append(HtmlEncodeOrEmpty(from)).Append("</div></div>");
            // The To and Cc rows are left out when they have no addresses.
            if (mail.To.Count > 0)
                sb.Append("<div class=\"row\"><div class=\"k\">To</div><div class=\"v\">").Append(HtmlEncodeOrEmpty(JoinMailAddresses(mail.To))).Append("</div></div>");
            if (mail.CC.Count > 0)
                sb.Append("<div class=\"row\"><div class=\"k\">Cc</div><div class=\"v\">").Append(HtmlEncodeOrEmpty(JoinMailAddresses(mail.CC))).Append("</div></div>");
            sb.Append("<div class=\"row\"><div class=\"k\">Sent</div><div class=\"v\">").Append(HtmlEncodeOrEmpty(sent)).Append("</div></div>");
            sb.Append("<div class=\"row\"><div class=\"k\">Subject</div><div class=\"v\">").Append(HtmlEncodeOrEmpty(mail.Subject)).Append("</div></div>");
            // Lists only the file names. Unnamed attachments contribute an empty entry between the
            // commas.
            if (atts.Count > 0)
                sb.Append("<div class=\"row\"><div class=\"k\">Attachments</div><div class=\"v\">").Append(HtmlEncodeOrEmpty(string.Join(", ", atts.Select(a => a.Item1)))).Append("</div></div>");
            sb.Append("</div></div>"); // /box, /card

            // Message body
            sb.Append(bodyHtml);

            // When this is false, the attachments appear only by name in the details row and
            // cannot be downloaded from the page.
            if (embedAttachments)
                sb.Append(BuildEmlAttachmentsSection(atts));

            // Also closes the wrap div that was opened at the end of the style string.
            sb.Append("</div></body></html>"); // /wrap, /body, /html
            return sb.ToString();
        }



        /// <summary>
        /// Build HTML for Attachments section with embedded base64 data for preview mode.
        /// </summary>
        public string BuildEmlAttachmentsSection(List<(string fileName, string contentType, byte[] bytes)> atts)
        {
            // An empty string lets the caller append the result unconditionally.
            if (atts == null || atts.Count == 0) return "";

            var sb = new StringBuilder();
            sb.Append("<div class=\"card\">");
            sb.Append("<div class=\"meta\" style=\"margin-bottom:10px;\">Attachments</div>");
            sb.Append("<div class=\"box\" style=\"margin-top:8px; margin-bottom:12px;\">Attachments: ")
              .Append(atts.Count).Append(" (embedded and available offline)</div>");

            sb.Append("<div class=\"chips\">");
            // Each attachment's full bytes are embedded, so the page grows by about four thirds of
            // every attachment. For example, a 3,000-byte file adds 4,000 base64 characters.
            foreach (var a in atts)
            {
                // embed base64 so it works offline, even in preview mode
                string b64 = Convert.ToBase64String(a.bytes);

                // The download attribute gives the saved file its name, and the link text shows
                // the same encoded name.
                sb.Append("<span class=\"chip\">")
                  .Append("<a class=\"att-link\" ")
                  .Append("href=\"data:").Append(System.Net.WebUtility.HtmlEncode(a.contentType)).Append(";base64,").Append(b64).Append("\" ")
                  .Append("download=\"").Append(HtmlEncodeText(a.fileName)).Append("\" ")
                  .Append("rel=\"noopener\">")
                  .Append(HtmlEncodeText(a.fileName))
                  .Append("</a>")
                  .Append("<span class=\"badge\">")
                  .Append(FormatByteSize(a.bytes.Length))
                  .Append("</span>")
                  .Append("</span>");
            }
            sb.Append("</div>"); // /chips
            sb.Append("</div>"); // /card
            return sb.ToString();
        }


        /// <summary>
        /// The message's attachments with their names, media types and bytes.
        /// </summary>
        public List<(string fileName, string contentType, byte[] bytes)> CollectEmlAttachments(Aspose.Email.MailMessage mail)
        {
            var list = new List<(string fileName, string contentType, byte[] bytes)>();
            foreach (Attachment att in mail.Attachments)
            {
                // Saving into a memory stream is how the attachment's bytes are obtained.
                using (var ms = new System.IO.MemoryStream())
                {
                    att.Save(ms);
                    // A missing name becomes empty and a missing media type becomes
                    // application/octet-stream.
                    list.Add((att.Name ?? "", att.ContentType?.MediaType ?? "application/octet-stream", ms.ToArray()));
                }
            }
            return list;
        }

        /// <summary>
        /// Keys one inline resource under its content id, as given and URL-unescaped; the first
        /// entry for a key wins.
        /// </summary>
        private void AddAliases(Dictionary<string, (string ct, byte[] bytes)> map, string key, string ct, byte[] bytes)
        {
            // Blank keys and resources with no bytes are never stored, so every map entry has
            // content.
            if (string.IsNullOrWhiteSpace(key) || bytes == null || bytes.Length == 0) return;
            // Angle brackets around a content id are removed. For example, "<a@b>" becomes "a@b".
            key = key.Trim().Trim('<', '>');
            // Stores both the raw and the unescaped form. When they are equal, the second is
            // skipped by the ContainsKey test.
            foreach (var alias in new[] { key, Unescape(key) })
            {
                if (alias.Length > 0 && !map.ContainsKey(alias)) map[alias] = (ct, bytes);
            }
        }

        /// <summary>
        /// Adds a linked resource or attachment under its content id, the id's part before '@',
        /// and its content-type name.
        /// </summary>
        private void AddResourceToMap(Dictionary<string, (string ct, byte[] bytes)> map, AttachmentBase resource)
        {
            byte[] bytes;
            using (var ms = new System.IO.MemoryStream())
            {
                resource.Save(ms);
                bytes = ms.ToArray();
            }
            // The header's media type is preferred, and the leading bytes are sniffed only when it
            // is missing.
            string ct = resource.ContentType?.MediaType ?? MimeSniffImageContentType(bytes);
            string cid = resource.ContentId;
            AddAliases(map, cid, ct, bytes);
            // The id is trimmed the same way as in AddAliases, so the '@' index refers to the
            // string that is then cut.
            var at = cid == null ? -1 : cid.Trim().Trim('<', '>').IndexOf('@');
            if (at > 0) AddAliases(map, cid.Trim().Trim('<', '>').Substring(0, at), ct, bytes);
            // Also keys the resource by its content-type name, so references that use that name
            // resolve. A null name is ignored by AddAliases.
            AddAliases(map, resource.ContentType?.Name, ct, bytes);
        }

        /// <summary>
        /// The HTML without its script elements and on... event-handler attributes, so nothing a
        /// message carries runs when its page is converted or opened.
        /// </summary>
        public static string RemoveScripts(string html)
        {
            // Removes each script element with its content. An unclosed script tag is removed
            // through to the end of the input.
            html = System.Text.RegularExpressions.Regex.Replace(html, @"(?is)<script\b.*?(</script\s*>|$)", "");
            // The lookbehind limits matches to the inside of an open tag. Double-quoted,
            // single-quoted and unquoted values are all removed. For example, <img src="a"
            // onerror="x()"> becomes <img src="a">.
            return System.Text.RegularExpressions.Regex.Replace(html, @"(?i)(?<=<[a-z][^>]*)\s+on[a-z]+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", "");
        }

        /// <summary>
        /// cid: URLs are URL-encoded (RFC 2392); this gives the content id back.
        /// </summary>
        private static string Unescape(string value)
        {
            // A null value is treated as empty, so callers always get a string.
            return Uri.UnescapeDataString(value ?? "");
        }
    }

}
