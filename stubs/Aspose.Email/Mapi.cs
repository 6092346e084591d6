// Stand-in for Aspose.Email's MapiMessage: the MimeKit message seen the MAPI way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace Aspose.Email.Mapi
{
    public class MapiConversionOptions
    {
        public static MapiConversionOptions UnicodeFormat { get; } = new MapiConversionOptions();
    }

    public class MapiMessage : IDisposable
    {
        /// <summary>
        /// The options argument is ignored in this stub. Aspose.Email's conversion takes the output
        /// format, such as Unicode, from these options.
        /// </summary>
        public static MapiMessage FromMailMessage(MailMessage message, MapiConversionOptions options)
        {
            MimeMessage mime = message.Mime;
            MapiMessage mapi = new MapiMessage
            {
                Subject = message.Subject,
                Body = message.Body,
                ClientSubmitTime = message.Date,
                DeliveryTime = ReceivedTime(mime) ?? message.Date,
                SenderName = message.From == null ? "" : message.From.DisplayName.Length > 0 ? message.From.DisplayName : message.From.Address,
                DisplayTo = DisplayNames(message.To),
                DisplayCc = DisplayNames(message.CC)
            };
            // Inline resources become attachments too, as in a MAPI message.
            foreach (AttachmentBase part in message.Attachments.Cast<AttachmentBase>().Concat(message.LinkedResources))
            {
                mapi.Attachments.Add(new MapiAttachment(part.FileName, part.Content));
            }
            return mapi;
        }

        public string Subject { get; private set; }

        public string Body { get; private set; }

        // UTC, as MAPI keeps it; DateTime.MinValue when the message has no such date.
        public DateTime DeliveryTime { get; private set; }

        public DateTime ClientSubmitTime { get; private set; }

        public string SenderName { get; private set; }

        // Display names (or addresses where there is none), separated by "; ".
        public string DisplayTo { get; private set; }

        public string DisplayCc { get; private set; }

        public List<MapiAttachment> Attachments { get; } = new List<MapiAttachment>();

        public void Dispose()
        {
        }

        private static string DisplayNames(MailAddressCollection addresses)
        {
            return string.Join("; ", addresses.Select(a => a.DisplayName.Length > 0 ? a.DisplayName : a.Address));
        }

        // The time the receiving server stamped on the newest Received header, if any.
        private static DateTime? ReceivedTime(MimeMessage mime)
        {
            string received = mime.Headers[HeaderId.Received];
            int semicolon = received == null ? -1 : received.LastIndexOf(';');
            if (semicolon >= 0 && MimeKit.Utils.DateUtils.TryParse(received.Substring(semicolon + 1), out DateTimeOffset date))
            {
                return DateTime.SpecifyKind(date.UtcDateTime, DateTimeKind.Utc);
            }
            return null;
        }
    }

    public class MapiAttachment
    {
        internal MapiAttachment(string name, byte[] content)
        {
            LongFileName = name;
            DisplayName = name;
            FileName = name;
            Content = content;
        }

        public string LongFileName { get; }

        public string DisplayName { get; }

        public string FileName { get; }

        public byte[] Content { get; }

        public void Save(string path)
        {
            File.WriteAllBytes(path, Content);
        }
    }
}
