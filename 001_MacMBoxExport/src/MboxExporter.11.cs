/*
 * Builds PDF output and pulls inline images out of raw email bytes. MergePdf appends one PDF file
 * into the shared ConstantsDll.pdfDocument and keeps its open stream in ConstantsDll.mergeStreams.
 * ExtractMimeCidParts reads the message as Latin-1 text and uses every angle-bracketed token as a
 * candidate Content-Id. For each candidate it cuts out the matching MIME part and unfolds its
 * headers with MimeUnfoldHeaders, then reads them with MimeHeaderValue. It decodes the body as
 * base64, quoted-printable (MimeDecodeQuotedPrintable) or raw bytes and maps the id to a content
 * type and the bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Syncfusion.Pdf;

namespace MacMBoxExport
{
    public partial class MboxExporter
    {

        public void MergePdf(string pdfFile)
        {
            // FileShare.ReadWrite lets the file be opened even while another handle holds it for
            // writing.
            var pdfStream = new FileStream(
                pdfFile, 

                            FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            // The stream is added to the shared list rather than disposed here, so it stays open
            // after this method returns.
            ConstantsDll.mergeStreams.Add(pdfStream);

            // Appends the pages of this PDF to the shared target document, so calls add pages in
            // the order they are made.
            PdfDocumentBase.Merge(ConstantsDll.pdfDocument, pdfStream);
        }
        /// <summary>Unfolds RFC5322 §2.2.3: CRLF followed by space/tab continues the prior field.</summary>
        public List<string> MimeUnfoldHeaders(string headerBlock)
        {
            var contentLines = new List<string>();
            foreach (var part in headerBlock.Split('\n'))
            {
                // TrimEnd removes the CR left by splitting CRLF text on LF, so both line-ending
                // styles give the same lines.
                var line = part.TrimEnd('\r');
                // A continuation line is joined with its leading whitespace kept, e.g. "Subject:
                // a" then " b" gives "Subject: a b". A whitespace-led first line has nothing to
                // join and stays on its own.
                if ((line.StartsWith(" ") ||
                     line.StartsWith("\t")) &&
                    contentLines.Count > 0)
                {
                    contentLines[contentLines.Count - 1] = contentLines[contentLines.Count - 1] + line;
                }
                else
                {
                    contentLines.Add(line);
                }
            }
            return contentLines;
        }

        /// <summary>Extracts the value of the named MIME header, or null.</summary>
        public  string MimeHeaderValue(List<string> headers, string name)
        {
            var prefix = name + ":";
            foreach (var h in headers)
            {
                // Skips lines too short to hold the prefix, which would make Substring throw.
                if (h.Length < prefix.Length) continue;
                // The first header whose name matches case-insensitively wins, e.g. "content-id:
                // <x@y>" gives "<x@y>" for the name "Content-Id".
                if (h.Substring(0, prefix.Length).Equals(prefix, StringComparison.OrdinalIgnoreCase))
                    return h.Substring(prefix.Length).Trim();
            }
            return null;
        }
        /// <summary>
        /// Only correct for hex digits, which the caller checks first: '7' gives 7, and 'a' or 'A'
        /// gives 10.
        /// </summary>
        public  int MimeHexVal(char c) =>
           c <= '9' ? c - '0' : char.ToUpperInvariant(c) - 'A' + 10;

        public  byte[] MimeDecodeQuotedPrintable(string s)
        {
            var output = new List<byte>(s.Length);
            var i = 0;
            while (i < s.Length)
            {
                var ch = s[i];
                // "=3D" becomes the single byte 0x3D and the index skips all three characters.
                if (ch == '=' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    output.Add((byte)((MimeHexVal(s[i + 1]) << 4) | MimeHexVal(s[i + 2])));
                    i += 3;
                    continue;
                }
                // A soft line break ("=" then CRLF or LF) joins two encoded lines and adds no
                // bytes.
                if (ch == '=' && i + 1 < s.Length && (s[i + 1] == '\r' || s[i + 1] == '\n'))
                {
                    if (s[i + 1] == '\r' && i + 2 < s.Length && s[i + 2] == '\n') i += 3;
                    else i += 2;
                    continue;
                }
                // Every other character is cast straight to a byte, which matches the Latin-1 text
                // the caller passes in.
                output.Add((byte)ch);
                i++;
            }
            return output.ToArray();
        }
        /// <summary>Maps Content-Id values to decoded bytes and Content-Type for each MIME part that carries one.</summary>
        public  Dictionary<string, (string ContentType, byte[] Bytes)> ExtractMimeCidParts(byte[] eml)
        {
            // Latin-1 maps each byte to one char, keeping the text byte-faithful.
            var result = new Dictionary<string, (string, byte[])>(StringComparer.OrdinalIgnoreCase);
            if (eml == null || eml.Length == 0) return result;
            try
            {
                var latin1 = Encoding.GetEncoding("ISO-8859-1");
                var raw = latin1.GetString(eml);
                var cidIds = new List<string>();
                // Every <...> in the message is collected, not just Content-Id values, so address
                // and message-id tokens become candidates too. Those with no matching Content-Id
                // marker give no sections to read.
                foreach (System.Text.RegularExpressions.Match cm in
                    System.Text.RegularExpressions.Regex.Matches(raw, @"<([^>]+)>", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    var v = cm.Groups[1].Value.Trim();
                    // Contains is case-sensitive, so ids that differ only in case are tried
                    // separately. The result dictionary still keeps only one of them.
                    if (v.Length > 0 && !cidIds.Contains(v)) cidIds.Add(v);
                }
                if (cidIds.Count == 0) return result;
                foreach (var cid in cidIds)
                {
                    var sections = System.Text.RegularExpressions.Regex.Split(raw, System.Text.RegularExpressions.Regex.Escape("Content-Id: <" + cid), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    for (var i = 1; i < sections.Length; i += 2)
                    {
                        // The part starts at the boundary line before the marker, so its header
                        // lines on both sides of the marker are read, the marker put back.
                        var partStart = sections[i - 1].LastIndexOf("\n--", StringComparison.Ordinal);
                        var chunk = (sections[i - 1].Substring(partStart + 1) + "Content-Id: <" + cid + sections[i]).TrimStart('\r', '\n');
                        // Skips the case where nothing but line breaks came before the marker, so
                        // the chunk has no boundary line or earlier headers.
                        if (chunk.Length == 0 || chunk.StartsWith("Content-Id: <")) continue;
                        var headerEnd = chunk.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                        var lfHeaderEnd = chunk.IndexOf("\n\n", StringComparison.Ordinal);
                        int headerLen, bodyStart;
                        // Uses whichever blank line comes first. With CRLF headers ending at 40
                        // and no LF-LF pair, headerLen is 40 and bodyStart is 44.
                        if (headerEnd >= 0 && (lfHeaderEnd < 0 || headerEnd <= lfHeaderEnd))
                        {
                            headerLen = headerEnd;
                            bodyStart = headerEnd + 4;
                        }
                        else if (lfHeaderEnd >= 0)
                        {
                            headerLen = lfHeaderEnd;
                            bodyStart = lfHeaderEnd + 2;
                        }
                        else continue;
                        // The headers read here are the part's own, its Content-Id among them.
                        var headers = MimeUnfoldHeaders(
                            chunk.Substring(0, headerLen));
                        // The boundary line at the start of the chunk lacks the header prefix, so
                        // the lookup passes over it.
                        var normalizedCid = MimeHeaderValue(headers, "Content-Id");
                        if (string.IsNullOrEmpty(normalizedCid)) continue;
                        normalizedCid = normalizedCid.Trim().Trim('<', '>');
                        if (normalizedCid.Length == 0 || result.ContainsKey(normalizedCid)) continue;
                        // A missing encoding header becomes "", which falls through to the raw
                        // Latin-1 bytes below.
                        var cte = (MimeHeaderValue(headers, "Content-Transfer-Encoding") ?? "")
                            .ToLowerInvariant();
                        var body = chunk.Substring(bodyStart);
                        // The body is cut at the first line that starts with "--", taken as the next
                        // MIME boundary. Any "----" also contains "--", so the second search finds
                        // nothing the first missed.
                        var boundary = body.IndexOf("\n--",
                            StringComparison.Ordinal);
                        if (boundary < 0) boundary = body.IndexOf("----",
                            StringComparison.Ordinal);
                        if (boundary >= 0) body = body.Substring(0, boundary);

                        byte[] decoded;
                        try
                        {
                            // Whitespace and line breaks are removed before base64 decoding. A
                            // decode that throws skips only this part.
                            if (cte.Contains("base64"))
                                decoded = Convert.FromBase64String(
                                    System.Text.RegularExpressions.Regex.Replace(body, @"\s+", ""));
                            else if (cte.Contains("quoted-printable"))
                                decoded = MimeDecodeQuotedPrintable(body);
                            else decoded = latin1.GetBytes(body);
                        }
                        catch { continue; }
                        if (decoded == null || decoded.Length == 0) continue;
                        var headerCt = MimeSniffImageContentType(decoded);
                        if (headerCt == null)
                        {
                            // An image type named anywhere in any header line is matched, checked
                            // in the order listed, so an earlier entry wins over a later one.
                            var allNorm = string.Join(" ", headers).ToLowerInvariant();
                            if (allNorm.Contains("image/gif")) headerCt = "image/gif";
                            else if (allNorm.Contains("image/jpeg") || allNorm.Contains("image/jpg")) headerCt = "image/jpeg";
                            else if (allNorm.Contains("image/png")) headerCt = "image/png";
                            else if (allNorm.Contains("image/bmp")) headerCt = "image/bmp";
                            else if (allNorm.Contains("image/tiff")) headerCt = "image/tiff";
                            else if (allNorm.Contains("image/svg")) headerCt = "image/svg+xml";
                            else if (allNorm.Contains("image/x-icon")) headerCt = "image/x-icon";
                            else if (allNorm.Contains("image/webp")) headerCt = "image/webp";
                        }
                        if (headerCt == null)
                        {
                            // The fallback is the declared Content-Type without parameters, e.g.
                            // "text/plain; charset=x" gives "text/plain". Without that header it
                            // is application/octet-stream.
                            headerCt = MimeHeaderValue(headers, "Content-Type") ?? "application/octet-stream";
                            var semi = headerCt.IndexOf(';');
                            if (semi >= 0) headerCt = headerCt.Substring(0, semi);
                            headerCt = headerCt.Trim();
                            if (headerCt.Length == 0) headerCt = "application/octet-stream";
                        }
                        result[normalizedCid] = (headerCt, decoded);
                    }
                }
            }
            catch { }
            // A failure in the outer try still returns whatever parts were collected before it.
            return result;
        }
    }
}
