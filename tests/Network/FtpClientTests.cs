/*
 * Runs FtpClient against the shared local FTP server. One test logs in, creates a folder, uploads
 * a file into it and lists it, then checks the bytes and the listing on disk; the other sends a
 * wrong password and checks the failed login. Each client event sets a ManualResetEventSlim that
 * the test thread waits on with Timeout, and the event arguments captured by the handlers are read
 * only after that wait. Every test disconnects in finally, so a failing assert leaves no open
 * connection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Evdador.Network;
using Xunit;

namespace Podium.Tests.Network
{
    [Collection("FTP server")]
    public class FtpClientTests
    {
        /// <summary>
        /// Shared by the other server tests as the limit for any single wait on the network.
        /// </summary>
        internal static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private readonly FtpServerFixture m_server;

        public FtpClientTests(FtpServerFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void ConnectsLogsInMakesAFolderUploadsAndLists()
        {
            // A new GUID in the name keeps repeated runs from reusing a file, here or on the
            // server.
            string localFile = Path.Combine(Path.GetTempPath(), "podium-upload-" + Guid.NewGuid().ToString("N") + ".bin");
            byte[] content = new byte[70000];
            // A fixed seed gives the same content on every run.
            new Random(7).NextBytes(content);
            File.WriteAllBytes(localFile, content);

            FtpClient client = new FtpClient();
            client.Username = FtpServerFixture.User;
            client.Password = FtpServerFixture.Password;
            client.AutoLogin = true;
            MemoryStream log = new MemoryStream();
            // The client's log goes to memory and is printed in the upload failure message.
            client.Log = new StreamWriter(log);

            ManualResetEventSlim loggedIn = new ManualResetEventSlim();
            ManualResetEventSlim created = new ManualResetEventSlim();
            ManualResetEventSlim uploaded = new ManualResetEventSlim();
            ManualResetEventSlim listed = new ManualResetEventSlim();
            FtpClientDirectoryEventArgs createdArgs = null;
            FtpClientListReceivedEventArgs listArgs = null;
            client.LoginStatus += (s, e) => { if (e.LoginSuccess) loggedIn.Set(); };
            client.DirectoryStatus += (s, e) =>
            {
                if (e.Status == FtpClientDirectoryEventArgs.DirectoryStatus.Created) { createdArgs = e; created.Set(); }
            };
            // Only the completion that reports no uploads pending counts as done.
            client.UploadComplete += (s, e) => { if (!e.UploadsPending) uploaded.Set(); };
            client.ListReceived += (s, e) => { listArgs = e; listed.Set(); };
            try
            {
                client.Connect(IPAddress.Loopback, m_server.Port);
                Assert.True(loggedIn.Wait(Timeout), "no login");
                Assert.True(client.LoggedIn);

                client.MakeDirectory("/incoming");
                Assert.True(created.Wait(Timeout), "no MKD reply");
                Assert.True(createdArgs.Succeeded);
                Assert.Equal("/incoming", createdArgs.DirectoryName);
                // The folder is checked on the server's disk through the fixture, not only through
                // the reply.
                Assert.True(Directory.Exists(m_server.Local("incoming")));

                client.ChangeWorkingDirectory("/incoming");
                client.Upload(localFile);
                Assert.True(uploaded.Wait(Timeout), "no upload: " + System.Text.Encoding.ASCII.GetString(log.ToArray()));
                // The uploaded file keeps its local name and must match byte for byte.
                Assert.Equal(content, File.ReadAllBytes(m_server.Local("incoming/" + Path.GetFileName(localFile))));

                client.List();
                Assert.True(listed.Wait(Timeout), "no listing");
                // The listing is of the working directory set by ChangeWorkingDirectory, so it
                // holds just the one uploaded file.
                Assert.Equal("/incoming", listArgs.Directory);
                FtpListParser.FtpFileInfo entry = listArgs.FileList.Single();
                Assert.Equal(Path.GetFileName(localFile), entry.Name);
                Assert.Equal(content.Length, entry.Size);
                Assert.False(entry.IsDirectory);
            }
            finally
            {
                client.DisconnectAll(true, null, null);
                File.Delete(localFile);
            }
        }

        [Fact]
        public void WrongPasswordEndsInLoginFailed()
        {
            FtpClient client = new FtpClient();
            client.Username = FtpServerFixture.User;
            client.Password = "wrong";
            client.AutoLogin = true;

            ManualResetEventSlim answered = new ManualResetEventSlim();
            FtpClientLoginEventArgs final = null;
            client.LoginStatus += (s, e) =>
            {
                // The reply asking for the password after USER is skipped, so the first other
                // reply is taken as the login's outcome.
                if (e.OpCode != (int)FtpServerResponses.PasswordNeeded) { final = e; answered.Set(); }
            };
            try
            {
                client.Connect(IPAddress.Loopback, m_server.Port);
                Assert.True(answered.Wait(Timeout), "no login reply");
                Assert.Equal(FtpServerResponses.LoginFailed, (FtpServerResponses)final.OpCode);
                Assert.False(final.LoginSuccess);
                Assert.False(client.LoggedIn);
                // A refused login leaves the client Idle and not logged in.
                Assert.Equal(FtpClient.ClientState.Idle, client.State);
            }
            finally
            {
                client.DisconnectAll(true, null, null);
            }
        }
    }
}
