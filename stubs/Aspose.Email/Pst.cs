// Stand-in for Aspose.Email's PST store: no served package writes PST, so this plain stand-in creates the
// store file and keeps its folders and the messages added to them.
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public class PersonalStorage : IDisposable
    {
        private PersonalStorage(string path)
        {
            File.Create(path).Dispose();
        }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            return new PersonalStorage(path);
        }

        public MessageStore Store { get; } = new MessageStore();

        public FolderInfo RootFolder { get; } = new FolderInfo("");

        public void Dispose()
        {
        }
    }

    public class MessageStore
    {
        internal string DisplayName { get; private set; } = "";

        public void ChangeDisplayName(string name)
        {
            DisplayName = name;
        }
    }

    public class FolderInfo
    {
        private readonly List<FolderInfo> subFolders = new List<FolderInfo>();

        internal FolderInfo(string name)
        {
            DisplayName = name;
        }

        internal string DisplayName { get; }

        internal List<MapiMessage> Messages { get; } = new List<MapiMessage>();

        // The direct subfolder with that name, or null.
        public FolderInfo GetSubFolder(string name, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return subFolders.Find(folder => string.Equals(folder.DisplayName, name, comparison));
        }

        public FolderInfo AddSubFolder(string name)
        {
            FolderInfo folder = new FolderInfo(name);
            subFolders.Add(folder);
            return folder;
        }

        // Keeps the message and returns its entry id.
        public string AddMessage(MapiMessage message)
        {
            Messages.Add(message);
            return DisplayName + "/" + Messages.Count;
        }
    }
}
