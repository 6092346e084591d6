/*
 * Starts a private dovecot IMAP server for one test, drives the exporter's IMAP calls against it
 * and then reads the stored maildir files on disk. The nested Dovecot class writes a passwd file
 * and a config into a new temp directory, starts the server and polls its port until a connection
 * succeeds; disposing it kills the server. The mbox sits in the static ConstantsDll.inputListFin
 * only while threefive runs, and finally removes it even when an assertion fails. Messages then
 * pass one at a time through ConstantsDll.mailMessageObj into the folder CreateIMAPFolder made.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Aspose.Email.Clients.Imap;
using MacMBoxExport;
using Xunit;

namespace MacMBoxExport.Tests
{
    /// <summary>
    /// IMAP upload into Debian's dovecot, started by the test on 127.0.0.1 with its own settings.
    /// </summary>
    [Collection("Engine")]
    public class ImapTests
    {
        const string Host = "127.0.0.1";
        const string User = "ann@test";
        const string Password = "secret";

        static ImapTests()
        {
            // Runs once before the first test here; TestHome.Use sets HOME only on its first call,
            // so every test in the process shares that home.
            TestHome.Use();
        }

        // dovecot in the foreground on a free port: plaintext login without SSL, a passwd-file
        // user, maildir mail under a temp folder.
        sealed class Dovecot : IDisposable
        {
            /// <summary>
            /// Kept as text because the config and the exporter calls take it that way; only the
            /// readiness probe parses it.
            /// </summary>
            public readonly string Port;
            public readonly string Mail;
            private readonly Process process;

            public Dovecot()
            {
                string dir = EngineTests.NewDir();
                File.SetUnixFileMode(dir, (UnixFileMode)0x1FF);
                Mail = Path.Combine(dir, "mail");
                // Port 0 makes the OS choose a free port; the listener is stopped at once so
                // dovecot can bind that number itself.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
                listener.Stop();
                // A passwd-file line with the {PLAIN} scheme, so the stored password is compared
                // exactly as written.
                File.WriteAllText(Path.Combine(dir, "passwd"), User + ":{PLAIN}" + Password + "\n");
                string conf = Path.Combine(dir, "dovecot.conf");
                File.WriteAllText(conf, string.Join("\n",
                    "base_dir = " + dir + "/run", "state_dir = " + dir + "/state", "log_path = " + dir + "/log",
                    "protocols = imap", "listen = " + Host, "ssl = no", "disable_plaintext_auth = no", "first_valid_uid = 1",
                    "passdb {", "driver = passwd-file", "args = " + dir + "/passwd", "}",
                    "userdb {", "driver = static", "args = uid=dovecot gid=dovecot home=" + dir, "}",
                    "mail_location = maildir:" + Mail,
                    "service imap-login {", "inet_listener imap {", "port = " + Port, "}", "}", ""));
                try
                {
                    // -F keeps dovecot in the foreground, so this Process is the server itself and
                    // Dispose can stop it; stderr is redirected for the failure message below.
                    process = Process.Start(new ProcessStartInfo("dovecot", "-F -c " + conf) { UseShellExecute = false, RedirectStandardError = true });
                }
                catch (Win32Exception ex)
                {
                    // Process.Start throws Win32Exception when the executable cannot be started,
                    // for example when it is not on PATH.
                    throw new InvalidOperationException("The IMAP test needs dovecot (apt-get install dovecot-imapd).", ex);
                }
                // Up to 100 tries 100 ms apart, about ten seconds; the first accepted connection
                // returns from the constructor.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        new TcpClient(Host, int.Parse(Port)).Dispose();
                        return;
                    }
                    catch (SocketException)
                    {
                        // A server that has already exited will never listen, so its stderr is
                        // reported at once instead of waiting out the loop.
                        if (process.HasExited)
                        {
                            throw new InvalidOperationException("dovecot stopped: " + process.StandardError.ReadToEnd());
                        }
                        Thread.Sleep(100);
                    }
                }
                throw new TimeoutException("dovecot did not listen on " + Host + ":" + Port);
            }

            public void Dispose()
            {
                // Passing true also ends child processes; WaitForExit holds the test until the
                // server is gone.
                process.Kill(true);
                process.WaitForExit();
            }
        }

        [Fact]
        public void MboxMessagesLandInANewImapFolder()
        {
            var exporter = new MboxExporter();
            string mbox = EngineTests.Mbox(EngineTests.NewDir(), EngineTests.Eml("First", "Fri, 5 Jan 2024 10:00:00 +0000"),
                EngineTests.Eml("Second", "Sat, 6 Jan 2024 10:00:00 +0000"));
            using (var server = new Dovecot())
            {
                // threefive fills this in through ref, and the later calls reuse the same client.
                ImapClient client = null;
                ConstantsDll.inputListFin.Add(mbox);
                try
                {
                    Assert.Equal(0, exporter.threefive(User, Password, Host, server.Port, ref client));
                    // The client it built is logged in to this dovecot, which names maildir folders with '.'.
                    Assert.Equal(".", client.Delimiter);
                }
                finally
                {
                    ConstantsDll.inputListFin.Remove(mbox);
                }
                Assert.Equal(ConstantsDll.sixfivethreesix, exporter.ReLoginImap("ann", Password, Host, server.Port, "@test", ref client));

                string path = null;
                Assert.True(exporter.onenine(false, "inbox", ".mbox", ref path, "Root", "2024", client.Delimiter));
                Assert.Equal(ConstantsDll.iminussix, exporter.CreateIMAPFolder(ref path, client));
                exporter.seven(mbox);
                // twofive fills the static ConstantsDll.mailMessageObj; the loop ends when it
                // returns false or leaves the field null.
                while (exporter.twofive(ref ConstantsDll.mailMessageObj) && ConstantsDll.mailMessageObj != null)
                {
                    // Both messages are under 4000 bytes as EML.
                    Assert.False(exporter.twozero());
                    Assert.False(exporter.twofour(ConstantsDll.mailMessageObj));
                    Assert.True(exporter.twoone(ref client, path));
                }
                ConstantsDll.fileStreamObj.Close();

                // dovecot keeps a maildir folder "A.B" as ".A.B".
                string[] stored = Directory.GetFiles(Path.Combine(server.Mail, "." + path), "*", SearchOption.AllDirectories)
                    .Where(f => f.Contains("/cur/") || f.Contains("/new/")).Select(File.ReadAllText).ToArray();
                Assert.Equal(2, stored.Length);
                Assert.Contains(stored, m => m.Contains("Subject: First"));
                Assert.Contains(stored, m => m.Contains("Subject: Second"));
            }
        }
    }
}
