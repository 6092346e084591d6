// Stand-in for Aspose.Email's MBOX readers and writer, splitting mboxrd files and handing each message to MimeKit.
using System;
using System.IO;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxLoadOptions
    {
    }

    public class MboxStorageReader : IDisposable
    {
        private readonly Stream stream;
        private readonly byte[] buffer = new byte[65536];
        private int start;
        private int end;
        private byte[] pending;

        protected MboxStorageReader(Stream stream)
        {
            this.stream = stream;
        }

        // The next message, or null at the end of the mailbox. The "From " line that opens a
        // message is left out and one '>' is taken off every ">From " line (mboxrd quoting).
        public MailMessage ReadNextMessage()
        {
            byte[] line;
            while ((line = NextLine()) != null && !StartsWithFrom(line, 0))
            {
            }
            if (line == null)
            {
                return null;
            }
            MemoryStream message = new MemoryStream();
            byte[] last = null;
            while ((line = NextLine()) != null)
            {
                if (StartsWithFrom(line, 0))
                {
                    pending = line;
                    break;
                }
                if (last != null)
                {
                    message.Write(last, 0, last.Length);
                }
                int quotes = 0;
                while (quotes < line.Length && line[quotes] == (byte)'>')
                {
                    quotes++;
                }
                last = quotes > 0 && StartsWithFrom(line, quotes) ? line[1..] : line;
            }
            // The blank line that ends each message belongs to the mailbox, not the message.
            if (last != null && !(last.Length == 1 && last[0] == '\n' || last.Length == 2 && last[0] == '\r' && last[1] == '\n'))
            {
                message.Write(last, 0, last.Length);
            }
            message.Position = 0;
            return new MailMessage(MimeMessage.Load(message));
        }

        // Counts the messages from the start of the stream, leaving the reading place as it was.
        public int GetTotalItemsCount()
        {
            long position = stream.Position;
            byte[] saved = buffer[start..end];
            byte[] savedPending = pending;
            stream.Position = 0;
            start = end = 0;
            pending = null;
            int count = 0;
            byte[] line;
            while ((line = NextLine()) != null)
            {
                if (StartsWithFrom(line, 0))
                {
                    count++;
                }
            }
            stream.Position = position;
            saved.CopyTo(buffer, 0);
            start = 0;
            end = saved.Length;
            pending = savedPending;
            return count;
        }

        public void Dispose()
        {
        }

        private static bool StartsWithFrom(byte[] line, int at)
        {
            return line.Length >= at + 5 && line[at] == 'F' && line[at + 1] == 'r' && line[at + 2] == 'o'
                && line[at + 3] == 'm' && line[at + 4] == ' ';
        }

        private byte[] NextLine()
        {
            byte[] line = pending ?? ReadLine();
            pending = null;
            return line;
        }

        // One line with its line ending, or null at the end.
        private byte[] ReadLine()
        {
            while (true)
            {
                int newline = Array.IndexOf(buffer, (byte)'\n', start, end - start);
                if (newline >= 0 || (end - start > 0 && !Fill()))
                {
                    int stop = newline >= 0 ? newline + 1 : end;
                    byte[] line = buffer[start..stop];
                    start = stop;
                    return line;
                }
                if (end == start && !Fill())
                {
                    return null;
                }
            }
        }

        // Moves what is left to the front and reads more; false when nothing more could be read.
        private bool Fill()
        {
            Array.Copy(buffer, start, buffer, 0, end - start);
            end -= start;
            start = 0;
            if (end == buffer.Length)
            {
                return false;
            }
            int read = stream.Read(buffer, end, buffer.Length - end);
            end += read;
            return read > 0;
        }
    }

    public class MboxrdStorageReader : MboxStorageReader
    {
        public MboxrdStorageReader(Stream stream, MboxLoadOptions options) : base(stream)
        {
        }
    }

    public class MboxrdStorageWriter
    {
    }
}
