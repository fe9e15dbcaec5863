/*
 * Runs a pyftpdlib server as a child process for the tests' lifetime. The constructor waits until
 * the chosen port accepts TCP connections before any test runs. Local maps server paths onto the
 * home folder so tests can place and check files directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Podium.Tests.Network
{
    /// <summary>
    /// The FTP server the client talks to: Debian's pyftpdlib, started on 127.0.0.1 with a free port,
    /// one user with write access and a temporary home folder, and stopped when the tests end.
    /// </summary>
    public sealed class FtpServerFixture : IDisposable
    {
        public const string User = "podium";
        public const string Password = "s3cret";

        private readonly Process m_server;

        public int Port { get; }
        public string Home { get; }

        public FtpServerFixture()
        {
            Home = Path.Combine(Path.GetTempPath(), "podium-ftp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Port = FreePort();

            // Debian installs pyftpdlib for its own interpreter; another python3 may come first on PATH.
            string python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            // The options set the listening address, port, write permission, home directory, user
            // and password.
            ProcessStartInfo start = new ProcessStartInfo(python,
                string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"{1}\" -u {2} -P {3}", Port, Home, User, Password));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            m_server = Process.Start(start);
            // Both streams are redirected and read with empty handlers, so the server's output is
            // drained rather than left in the pipes.
            m_server.OutputDataReceived += delegate { };
            m_server.ErrorDataReceived += delegate { };
            m_server.BeginOutputReadLine();
            m_server.BeginErrorReadLine();

            // Startup is polled: each failed connect waits 100 ms, and the loop gives up after 20
            // seconds, or at once if the process has exited.
            DateTime giveUp = DateTime.Now.AddSeconds(20);
            while (true)
            {
                try
                {
                    using (TcpClient probe = new TcpClient())
                    {
                        probe.Connect(IPAddress.Loopback, Port);
                        break;
                    }
                }
                catch (SocketException)
                {
                    if (m_server.HasExited || DateTime.Now > giveUp)
                        throw new InvalidOperationException("The FTP server (python3-pyftpdlib) did not start.");
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// A path under the server's home folder, e.g. "pods/ep1/show.mp3".
        /// </summary>
        public string Local(string remotePath)
        {
            // The leading slash is dropped so Path.Combine keeps Home, and slashes become the
            // local separator, so "/incoming" maps to Home/incoming.
            return Path.Combine(Home, remotePath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public void Dispose()
        {
            try
            {
                if (!m_server.HasExited)
                {
                    m_server.Kill();
                    // Waits up to 5 seconds for the killed process before its folder is removed.
                    m_server.WaitForExit(5000);
                }
            }
            finally
            {
                m_server.Dispose();
                // Runs even if killing fails, removing the home and everything uploaded into it.
                Directory.Delete(Home, true);
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose an unused port; the listener is stopped so the server
            // can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// xUnit creates one fixture for every class marked with this collection and runs those classes
    /// one at a time.
    /// </summary>
    [CollectionDefinition("FTP server")]
    public class FtpServerCollection : ICollectionFixture<FtpServerFixture>
    {
    }
}
