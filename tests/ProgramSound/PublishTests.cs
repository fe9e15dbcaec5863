using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Evdador.Network;
using Xunit;

namespace Podium.Tests.ProgramSound
{
    /// <summary>
    /// The FTP client under the publisher, when the server named in the settings is not there.
    /// </summary>
    public class PublishTests
    {
        [Fact]
        public void AFailedConnectionClosesWithoutAnError()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            FtpClient client = new FtpClient();
            ManualResetEventSlim failed = new ManualResetEventSlim();
            Exception fault = null;
            // The client closes its sockets right after it reports the failure, on the same thread.
            client.ControlConnectFailure += (s, e) =>
            {
                try
                {
                    client.DisconnectControl(false, "Connection attempt failed");
                }
                catch (Exception ex)
                {
                    fault = ex;
                }
                failed.Set();
            };

            client.Connect(IPAddress.Loopback, closedPort);

            Assert.True(failed.Wait(TimeSpan.FromSeconds(30)), "no connect failure");
            Assert.Null(fault);
        }
    }
}
