using System.Threading;
using Valnenix.digiDevice;
using Xunit;

namespace digiCentral.Tests.DeviceAccess
{
    /// <summary>
    /// Device access is a host here: under Mono on Linux hid.dll, setupapi.dll and winscard.dll are
    /// absent, so the library's scans find nothing. The collections scan one second after they are
    /// made.
    /// </summary>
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

        /// <summary>
        /// Card readers come from PC/SC (winscard.dll) as well as from HID.
        /// </summary>
        [Fact]
        public void CardReadersFindNoReader()
        {
            CardReaders cardReaders = DeviceManager.CardReaders;
            bool connected = false;
            cardReaders.CardReaderConnected += (sender, e) => connected = true;
            Thread.Sleep(1500);

            Assert.False(connected);
            Assert.Equal(0, cardReaders.Count);
        }
    }
}
