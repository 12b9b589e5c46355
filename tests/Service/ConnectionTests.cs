/*
 * Checks that the service closes connections that stay silent, and that stopping a service
 * instance releases its TCP listener, broadcast socket and broadcast thread. The timeout test
 * lowers the shared settings and restores them in finally, since every test in the Service
 * collection reads them. The stop test starts a separate instance so the shared host keeps
 * running, and it restores the port settings afterwards.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace digiCentral.Tests.Service
{
    /// <summary>
    /// The connection reaper's timeouts, and stopping the service.
    /// </summary>
    [Collection("Service")]
    public class ConnectionTests
    {
        [Fact]
        public void IdleConnectionsCloseAfterTheFirstCommandAndInactivityTimeouts()
        {
            var settings = digiCentral.Properties.ApplicationSettings.Default;
            int firstCommandTimeout = settings.FirstCommandTimeout;
            int inactivityTimeout = settings.InactivityTimeout;
            int port = ServiceHost.Port;
            try
            {
                // With a first-command timeout of one second, a connection that sends nothing must
                // be closed within eight seconds.
                settings.FirstCommandTimeout = 1;
                using (var silent = new DeviceLink(port))
                    Assert.True(silent.IsClosedByService(8000));

                // The first-command timeout is raised so it cannot fire. That leaves the
                // two-second inactivity timeout to close the connection after its one exchange.
                settings.FirstCommandTimeout = 600;
                settings.InactivityTimeout = 2;
                using (var idle = new DeviceLink(port))
                {
                    Assert.Equal(0xA0, idle.Exchange(0xDA, new byte[0]).Instruction);
                    Assert.True(idle.IsClosedByService(10000));
                }
            }
            finally
            {
                settings.FirstCommandTimeout = firstCommandTimeout;
                settings.InactivityTimeout = inactivityTimeout;
            }
        }

        [Fact]
        public void StopClosesTheListeners()
        {
            int sharedPort = ServiceHost.Port;
            int sharedBroadcastPort = ServiceHost.BroadcastPort;
            var service = ServiceHost.StartInstance();
            try
            {
                // The instance listens on its own port, read back from the instance object.
                int port = ServiceHost.PortOf(service);
                using (var device = new DeviceLink(port))
                    Assert.Equal(0xA0, device.Exchange(0xDA, new byte[0]).Instruction);

                ServiceHost.Stop(service);

                // After Stop, a connect to the old port must be refused.
                Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));
                // Reading Available on the broadcast socket must throw ObjectDisposedException,
                // which shows the socket was closed. The private fields are read by name through
                // ServiceHost.Get.
                Assert.Throws<System.ObjectDisposedException>(() => ((Socket)ServiceHost.Get(service, "broadcast")).Available);
                Assert.False(((System.Threading.Thread)ServiceHost.Get(service, "threadBroadcast")).IsAlive);
                // Every log file is concatenated so the message is found whichever file it went
                // to.
                string log = string.Concat(Directory.GetFiles(digiCentral.Properties.ApplicationSettings.Default.LogFolder, "*.log").Select(File.ReadAllText));
                Assert.Contains("Stop requested.", log);
            }
            finally
            {
                digiCentral.Properties.ApplicationSettings.Default.PortNumber = sharedPort;
                digiCentral.Properties.ApplicationSettings.Default.BroadcastPortNumber = sharedBroadcastPort;
            }
        }
    }
}
