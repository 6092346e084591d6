// Stand-in for Aspose.Email's attachments, inline resources, addresses and headers, handing on to MimeKit.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using MimeKit;

namespace Aspose.Email
{
    public abstract class AttachmentBase
    {
        private byte[] content;

        internal AttachmentBase(MimeEntity entity)
        {
            Entity = entity;
        }

        internal MimeEntity Entity { get; }

        public Mime.ContentType ContentType => new Mime.ContentType(Entity.ContentType.MimeType, Entity.ContentType.Name);

        public string ContentId => Entity.ContentId;

        // A fresh stream over the decoded content (the whole message for an attached message).
        public Stream ContentStream => new MemoryStream(Content, false);

        // The file name from Content-Disposition or Content-Type; for an attached message
        // without one, its subject.
        internal string FileName
        {
            get
            {
                string name = Entity.ContentDisposition?.FileName ?? Entity.ContentType.Name;
                if (name == null && Entity is MessagePart part)
                {
                    name = part.Message?.Subject;
                }
                return name;
            }
        }

        internal byte[] Content
        {
            get
            {
                if (content == null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        if (Entity is MessagePart part)
                        {
                            part.Message?.WriteTo(stream);
                        }
                        else
                        {
                            ((MimePart)Entity).Content?.DecodeTo(stream);
                        }
                        content = stream.ToArray();
                    }
                }
                return content;
            }
        }

        public void Save(Stream stream)
        {
            stream.Write(Content, 0, Content.Length);
        }

        public void Save(string path)
        {
            File.WriteAllBytes(path, Content);
        }
    }

    public class Attachment : AttachmentBase
    {
        internal Attachment(MimeEntity entity) : base(entity)
        {
        }

        public string Name => FileName ?? "";
    }

    public class LinkedResource : AttachmentBase
    {
        internal LinkedResource(MimeEntity entity) : base(entity)
        {
        }
    }

    public class MailAddress
    {
        internal MailAddress(MailboxAddress box)
        {
            Address = box.Address;
            DisplayName = box.Name ?? "";
        }

        internal MailAddress(string address, string displayName)
        {
            Address = address;
            DisplayName = displayName ?? "";
        }

        public string Address { get; }

        public string DisplayName { get; }

        public override string ToString()
        {
            return DisplayName.Length == 0 ? Address : new MailboxAddress(DisplayName, Address).ToString();
        }
    }

    public class MailAddressCollection : List<MailAddress>
    {
        internal MailAddressCollection(InternetAddressList list)
        {
            AddRange(list.Mailboxes.Select(box => new MailAddress(box)));
        }

        // Reads an address list; a part that is no address (a MAPI display name) is kept as
        // its text, each part separated by ';' or ','.
        private MailAddressCollection(string text)
        {
            if (InternetAddressList.TryParse(text ?? "", out InternetAddressList list) && list.Mailboxes.All(box => box.Address.Contains('@')))
            {
                AddRange(list.Mailboxes.Select(box => new MailAddress(box)));
                return;
            }
            foreach (string part in (text ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                Add(MailboxAddress.TryParse(part, out MailboxAddress box) && box.Address.Contains('@') ? new MailAddress(box) : new MailAddress(part, part));
            }
        }

        public static implicit operator MailAddressCollection(string text)
        {
            return new MailAddressCollection(text);
        }

        public override string ToString()
        {
            return string.Join(", ", this);
        }
    }
}

namespace Aspose.Email.Mime
{
    public class ContentType
    {
        internal ContentType(string mediaType, string name)
        {
            MediaType = mediaType;
            Name = name;
        }

        public string MediaType { get; }

        public string Name { get; }
    }

    // The message's top-level header fields by name, values decoded, in the order they come.
    public class HeaderCollection : NameValueCollection
    {
        internal HeaderCollection(HeaderList headers)
        {
            foreach (Header header in headers)
            {
                Add(header.Field, header.Value);
            }
        }
    }
}
