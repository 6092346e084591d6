// Stand-in for Aspose.Email's HTML save of a MailMessage (HtmlSaveOptions), built from the MimeKit message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Aspose.Email
{
    internal static class HtmlWriter
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        // One UTF-8 page: the optional header block, then the body (the HTML body, or the plain
        // text one when PlainText is asked for or there is no HTML). cid: images become data:
        // URIs (EmbedIntoHtml) or links to the resource's file name (AttachmentLinking), which
        // also lists the attachments as links below the body.
        internal static string Write(MailMessage message, HtmlSaveOptions options)
        {
            bool embed = options.ResourceRenderingMode == ResourceRenderingMode.EmbedIntoHtml;
            StringBuilder page = new StringBuilder("<html><head>");
            page.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            page.Append("<title>").Append(Encode(message.Subject)).Append("</title>");
            string body;
            if ((options.HtmlFormatOptions & HtmlFormatOptions.PlainText) != 0 || message.HtmlBody.Length == 0)
            {
                body = "<div class=\"section1\"><p class=\"PlainText\">" + Encode(message.Body).Replace("\r\n", "\n").Replace("\n", "<br>\n") + "</p></div>";
            }
            else
            {
                string source = message.HtmlBody;
                foreach (Match style in Regex.Matches(source, @"<style\b.*?</style>", Options))
                {
                    page.Append(style.Value);
                }
                Match inner = Regex.Match(source, @"<body\b[^>]*>(.*?)(</body>|$)", Options);
                body = inner.Success
                    ? inner.Groups[1].Value
                    : Regex.Replace(source, @"<!DOCTYPE[^>]*>|<head\b.*?</head>|</?html\b[^>]*>", "", Options);
                List<AttachmentBase> resources = message.LinkedResources.Cast<AttachmentBase>().Concat(message.Attachments).ToList();
                body = Regex.Replace(body, @"(src\s*=\s*[""']?)cid:([^""'\s>]+)", match =>
                {
                    string id = Uri.UnescapeDataString(match.Groups[2].Value);
                    AttachmentBase resource = resources.Find(r => string.Equals(r.ContentId, id, StringComparison.OrdinalIgnoreCase));
                    if (resource == null)
                    {
                        return match.Value;
                    }
                    string target = embed
                        ? "data:" + resource.ContentType.MediaType + ";base64," + Convert.ToBase64String(resource.Content)
                        : Encode(resource.FileName ?? id);
                    return match.Groups[1].Value + target;
                }, Options);
            }
            page.Append("</head><body>");
            if ((options.HtmlFormatOptions & HtmlFormatOptions.WriteHeader) != 0)
            {
                AppendHeader(page, message);
            }
            page.Append(body);
            if (!embed && message.Attachments.Count > 0)
            {
                page.Append("<div class=\"attachments\"><hr>");
                foreach (Attachment attachment in message.Attachments)
                {
                    page.Append("<a href=\"").Append(Encode(attachment.Name)).Append("\">").Append(Encode(attachment.Name)).Append("</a><br>");
                }
                page.Append("</div>");
            }
            return page.Append("</body></html>").ToString();
        }

        // From, Sent (RFC 822 form with the sender's zone), To, Cc, Subject and the attachment names.
        private static void AppendHeader(StringBuilder page, MailMessage message)
        {
            string sent = message.Date == DateTime.MinValue ? "" : MimeKit.Utils.DateUtils.FormatDate(message.Mime.Date);
            page.Append("<div class=\"header\" style=\"font-family:Arial,sans-serif;font-size:10pt;border-bottom:1px solid #999;margin-bottom:12px\"><table>");
            AppendRow(page, "From", message.From?.ToString());
            AppendRow(page, "Sent", sent);
            AppendRow(page, "To", message.To.ToString());
            if (message.CC.Count > 0)
            {
                AppendRow(page, "Cc", message.CC.ToString());
            }
            AppendRow(page, "Subject", message.Subject);
            if (message.Attachments.Count > 0)
            {
                AppendRow(page, "Attachments", string.Join("; ", message.Attachments.Select(a => a.Name)));
            }
            page.Append("</table></div>");
        }

        private static void AppendRow(StringBuilder page, string name, string value)
        {
            page.Append("<tr><td style=\"vertical-align:top\"><b>").Append(name).Append(":</b></td><td>").Append(Encode(value)).Append("</td></tr>");
        }

        // The text of an HTML body: no scripts or styles, a line break after each block.
        internal static string ToText(string html)
        {
            string text = Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>", "", Options);
            text = Regex.Replace(text, @"<br\b[^>]*>|</(p|div|tr|li|h[1-6]|table)\s*>", "\n", Options);
            text = Regex.Replace(text, @"<[^>]*>", "", Options);
            return WebUtility.HtmlDecode(text).Trim();
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? "");
        }
    }
}
