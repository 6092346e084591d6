// Stand-in for Aspose.Email's MailMessage, handing on to MimeKit's MimeMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email.Mime;
using MimeKit;

namespace Aspose.Email
{
    public class MailMessage
    {
        private TextPart textPart;
        private TextPart htmlPart;
        private List<Attachment> attachments;
        private List<LinkedResource> linkedResources;

        internal MailMessage(MimeMessage message)
        {
            Mime = message;
        }

        internal MimeMessage Mime { get; }

        public static MailMessage Load(Stream stream)
        {
            return new MailMessage(MimeMessage.Load(stream));
        }

        public static MailMessage Load(string path)
        {
            return new MailMessage(MimeMessage.Load(path));
        }

        public string Subject => Mime.Subject ?? "";

        public MailAddress From
        {
            get
            {
                MailboxAddress box = Mime.From.Mailboxes.FirstOrDefault();
                return box == null ? null : new MailAddress(box);
            }
        }

        public MailAddressCollection To => new MailAddressCollection(Mime.To);

        public MailAddressCollection CC => new MailAddressCollection(Mime.Cc);

        public MailAddressCollection Bcc => new MailAddressCollection(Mime.Bcc);

        // The sending time in UTC; DateTime.MinValue when the message has no Date header.
        public DateTime Date
        {
            get
            {
                return Mime.Headers.Contains(HeaderId.Date)
                    ? DateTime.SpecifyKind(Mime.Date.UtcDateTime, DateTimeKind.Utc)
                    : DateTime.MinValue;
            }
        }

        // The plain text body; for an HTML-only message, the text of its HTML.
        public string Body
        {
            get
            {
                Sort();
                if (textPart != null)
                {
                    return textPart.Text;
                }
                return htmlPart == null ? "" : HtmlWriter.ToText(htmlPart.Text);
            }
        }

        public string HtmlBody
        {
            get
            {
                Sort();
                return htmlPart == null ? "" : htmlPart.Text;
            }
        }

        // Held only: the HTML save always writes UTF-8 and the EML save keeps the parts' own charsets.
        public Encoding BodyEncoding { get; set; } = Encoding.UTF8;

        public HeaderCollection Headers => new HeaderCollection(Mime.Headers);

        public List<Attachment> Attachments
        {
            get
            {
                Sort();
                return attachments;
            }
        }

        public List<LinkedResource> LinkedResources
        {
            get
            {
                Sort();
                return linkedResources;
            }
        }

        public void Save(Stream stream, SaveOptions options)
        {
            if (options is HtmlSaveOptions html)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(HtmlWriter.Write(this, html));
                stream.Write(bytes, 0, bytes.Length);
            }
            else
            {
                Mime.WriteTo(stream);
            }
        }

        public void Save(string path, SaveOptions options)
        {
            using (FileStream file = File.Create(path))
            {
                Save(file, options);
            }
        }

        // Sorts the leaf parts once into the text body, the HTML body, the inline resources
        // (parts with a Content-Id that are not marked as attachments) and the attachments.
        private void Sort()
        {
            if (attachments != null)
            {
                return;
            }
            attachments = new List<Attachment>();
            linkedResources = new List<LinkedResource>();
            foreach (MimeEntity entity in Mime.BodyParts)
            {
                if (entity is TextPart text && !text.IsAttachment && text.FileName == null)
                {
                    if (text.IsHtml && htmlPart == null)
                    {
                        htmlPart = text;
                        continue;
                    }
                    if (text.IsPlain && textPart == null)
                    {
                        textPart = text;
                        continue;
                    }
                }
                if (entity is MimePart && !entity.IsAttachment && entity.ContentId != null)
                {
                    linkedResources.Add(new LinkedResource(entity));
                }
                else
                {
                    attachments.Add(new Attachment(entity));
                }
            }
        }
    }

    // The base options save as EML.
    public class SaveOptions
    {
        public static SaveOptions DefaultEml { get; } = new SaveOptions();
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public ResourceRenderingMode ResourceRenderingMode { get; set; }

        public HtmlFormatOptions HtmlFormatOptions { get; set; }
    }

    public enum ResourceRenderingMode
    {
        EmbedIntoHtml,
        AttachmentLinking
    }

    [Flags]
    public enum HtmlFormatOptions
    {
        WriteHeader = 1,
        PlainText = 2
    }

    // The library's own licence: nothing to check.
    public class License
    {
        /// <summary>
        /// The body is empty in this stub, so the stream is never read and no licence is applied.
        /// Aspose.Email's SetLicense loads the licence from the stream and leaves evaluation mode.
        /// </summary>
        public void SetLicense(Stream stream)
        {
        }
    }
}
