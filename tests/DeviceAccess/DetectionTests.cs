using System.Threading;
using Valnenix.digiDevice;
using Xunit;

namespace digiCentral.Tests.DeviceAccess
{
    /// <summary>
    /// Device access is a host here: under Mono on Linux hid.dll, setupapi.dll and winscard.dll are
    /// absent, so the library's scans find nothing. The collection scans one second after they are
    /// made.
    /// </summary>
    [Collection("Service")]
    public class DetectionTests
    {
        [Fact]
        public void LicenceDonglesFindNoDongle()
        {
            LicenceDongles dongles = DeviceManager.LicenceDongles;
            bool connected = false;
            dongles.LicenceDongleConnected += (sender, e) => connected = true;
            Thread.Sleep(1500);

            Assert.False(connected);
            Assert.Equal(0, dongles.Count);
            Assert.Empty(dongles);
        }

    }
}
