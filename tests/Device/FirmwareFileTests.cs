using System;
using System.Linq;
using System.Text;
using Valnenix.digiDevice.Files;
using Xunit;

namespace digiCentral.Tests.Device
{
    public class FirmwareFileTests
    {
        private static void Put(byte[] file, int index, string text)
        {
            Encoding.ASCII.GetBytes(text).CopyTo(file, index);
        }

        /// <summary>
        /// The checksum a firmware file carries is encoded with ObveRix.Cryptography.Numeric,
        /// which the library keeps internal; the test cannot build a valid one, so it checks that a
        /// file with a made-up checksum is refused.
        /// </summary>
        [Fact]
        public void UpgradeFileIsClassifiedReadAndCheckedAgainstSerialNumbers()
        {
            var file = new byte[2048];
            file[0] = 0x0D;
            new byte[] { 0x5F, 0x5E, 0x10, 0x00 }.CopyTo(file, 4);
            file[8] = 0xAA;
            Put(file, 9, "V3.07c");
            Put(file, 17, "English");
            Put(file, 33, "test build");
            Put(file, 47, "QU3PWOEIR");
            Put(file, 56, "44______");
            for (int i = 64; i < file.Length; i++)
                file[i] = (byte)i;

            var deviceFile = new DeviceFile(file);
            Assert.Equal(Types.UpgradeFirmware, deviceFile.Type);
            var firmware = deviceFile.Firmware;
            Assert.Equal("3.07c", firmware.FirmwareVersion.ToString());
            Assert.Equal("English", firmware.Language);
            Assert.Equal("test build", firmware.Comments);
            Assert.False(firmware.IsChecksumCorrect());

            Assert.True(firmware.IsUpgradeAllowed("44000123"));
            Assert.False(firmware.IsPortableAllowed("44000123"));
            Assert.False(firmware.IsUpgradeAllowed("45000123"));
            Assert.False(firmware.IsUpgradeAllowed("440001234"));
            Assert.True(firmware.IsPortableAllowed("45000123"));

            // The device header is the file's date followed by its header from byte 8.
            var header = deviceFile.GetDeviceFileHeader();
            Assert.Equal(60, header.Length);
            Assert.Equal(file.Skip(4).Take(4), header.Take(4));
            Assert.Equal(file.Skip(8).Take(56), header.Skip(4));

            // Anything not recognised is sent as a custom file.
            Assert.Equal(Types.Custom, new DeviceFile(Encoding.ASCII.GetBytes("plain text, not firmware")).Type);
        }
    }
}
