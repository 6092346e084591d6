// Stand-in for Aspose.Email's IMAP client, handing on to MailKit's ImapClient.
using System;
using System.Collections.Generic;
using MailKit;
using MailKit.Security;

namespace Aspose.Email.Clients
{
    /// <summary>
    /// Only Auto is defined in this stub, while Aspose.Email's SecurityOptions also has values for
    /// no security and for explicit and implicit SSL.
    /// </summary>
    public enum SecurityOptions
    {
        Auto
    }

    public interface IConnection
    {
    }
}

namespace Aspose.Email.Clients.Imap
{
    public class ImapClient
    {
        private readonly MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();
        private readonly string host;
        private readonly int port;
        private readonly string user;
        private readonly string password;
        private IMailFolder selected;

        public ImapClient(string host, int port, string user, string password)
        {
            this.host = host;
            this.port = port;
            this.user = user;
            this.password = password;
        }

        // In milliseconds.
        public int Timeout
        {
            get { return client.Timeout; }
            set { client.Timeout = value; }
        }

        /// <summary>
        /// The value is stored here but never read: Connected always connects with MailKit's
        /// SecureSocketOptions.Auto. Aspose.Email's client instead picks its TLS mode from this
        /// setting.
        /// </summary>
        public SecurityOptions SecurityOptions { get; set; } = SecurityOptions.Auto;

        // Password login has no OAuth token; reading it connects and logs in first.
        public string AccessToken
        {
            get
            {
                Connected();
                return null;
            }
        }

        // Reading it connects and logs in, so connection and login errors show here.
        public IConnection CurrentConnection
        {
            get
            {
                Connected();
                return new Connection();
            }
        }

        public string Delimiter
        {
            get
            {
                MailKit.Net.Imap.ImapClient imap = Connected();
                return (imap.PersonalNamespaces.Count > 0 ? imap.PersonalNamespaces[0].DirectorySeparator : imap.Inbox.DirectorySeparator).ToString();
            }
        }

        // The full name of the selected folder, or "" when none is selected.
        public string CurrentFolder
        {
            get
            {
                Connected();
                return selected != null && selected.IsOpen ? selected.FullName : "";
            }
        }

        public bool ExistFolder(string name)
        {
            try
            {
                Connected().GetFolder(name);
                return true;
            }
            catch (FolderNotFoundException)
            {
                return false;
            }
        }

        public void CreateFolder(string name)
        {
            MailKit.Net.Imap.ImapClient imap = Connected();
            int cut = name.LastIndexOf(Delimiter, StringComparison.Ordinal);
            IMailFolder parent = cut < 0 ? imap.GetFolder(imap.PersonalNamespaces[0]) : imap.GetFolder(name.Substring(0, cut));
            parent.Create(cut < 0 ? name : name.Substring(cut + Delimiter.Length), true);
        }

        // Selects the folder, appends the messages and returns their new UIDs (empty where the
        // server does not tell).
        public List<string> AppendMessages(string folderName, IEnumerable<MailMessage> messages)
        {
            selected = Connected().GetFolder(folderName);
            selected.Open(FolderAccess.ReadWrite);
            List<string> uids = new List<string>();
            foreach (MailMessage message in messages)
            {
                UniqueId? uid = selected.Append(message.Mime);
                uids.Add(uid?.ToString() ?? "");
            }
            return uids;
        }

        private MailKit.Net.Imap.ImapClient Connected()
        {
            if (!client.IsConnected)
            {
                client.Connect(host, port, SecureSocketOptions.Auto);
            }
            if (!client.IsAuthenticated)
            {
                client.Authenticate(user, password);
            }
            return client;
        }

        private sealed class Connection : IConnection
        {
        }
    }
}
