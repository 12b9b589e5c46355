/*
 * Tests file transfer between a device and the running service. It covers split uploads of
 * tachograph files, a whole-file upload that arrives corrupt, and a firmware image read back in
 * whole and split forms. Uploaded files are looked for in the XML plug-in's archive and store, and
 * failures in the service log. Firmware builds an upgrade image whose checksum is encoded through
 * the service's own Numeric type, and OfferFirmware registers it for one serial. Once the device
 * completes the split read, that serial is gone from the firmware list.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using digiCentral.Tests.Shared;
using Xunit;
using static digiCentral.Tests.Files.TachographFileBuilder;
using Settings = digiCentral.DataStore.XML.Properties.ApplicationSettings;

namespace digiCentral.Tests.Service
{
    /// <summary>
    /// Files a device uploads (FC/FD, split 8C/8D/83) and firmware it reads (FE/FA, split
    /// 8E/8A/80/8B), through the running service and the XML plug-in.
    /// </summary>
    [Collection("Service")]
    public class FileTests
    {
        private static byte[] Create(byte type, int size)
        {
            // type, size (3 bytes), download date (TimeReal)
            return Bytes(type, UInt((uint)size, 3), Day.AddHours(14));
        }

        private static void SplitUpload(DeviceLink device, uint uid, byte type, byte[] file)
        {
            // 0x8C opens transfer uid for a file of the given type and size, and the service must
            // answer 00 00 00.
            var created = device.Exchange(0x8C, Bytes(UInt(uid, 4), Create(type, file.Length)));
            Assert.Equal(new byte[] { 0, 0, 0 }, created.Payload);
            int half = file.Length / 2;
            // The file goes in two 0x83 writes, each naming the transfer and its start offset: 0,
            // then half. With an odd length, the second part is one byte longer.
            Assert.Equal(0xA0, device.Exchange(0x83, Bytes(UInt(uid, 4), UInt(0, 3), file.Take(half).ToArray())).Instruction);
            Assert.Equal(0xA0, device.Exchange(0x83, Bytes(UInt(uid, 4), UInt((uint)half, 3), file.Skip(half).ToArray())).Instruction);
        }

        [Fact]
        public void TachographFilesUploadedInSplitPartsAreArchived()
        {
            using (var device = new DeviceLink(ServiceHost.Port))
            {
                DeviceSessionTests.Authenticate(device, "FL000001");
                var driverCard = Card(1, Bytes(CardIdentification("D555556789012301"), Name("Uploadson"), Name("Ann"), Bytes(0x19, 0x80, 0x01, 0x01), Ia5("en", 2)), "LIC-UPLOAD-1");
                SplitUpload(device, 1, 1, driverCard);
                // A second transfer id keeps the overview upload apart from the card upload.
                SplitUpload(device, 2, 2, OverviewG1("UPL 001", Day));
                // A write to a transfer that was never created is refused.
                var refused = device.Exchange(0x8D, Bytes(UInt(9, 4), UInt(0, 3), Zeros(256)));
                Assert.Equal(0xAE, refused.Instruction);
            }
            // The archived file names must carry the driver's surname and the vehicle
            // registration.
            string[] archived = Directory.GetFiles(Path.Combine(Settings.Default.ArchiveFolder, "Unallocated"), "*.DDD", SearchOption.AllDirectories);
            Assert.Contains(archived, name => name.Contains("Uploadson"));
            Assert.Contains(archived, name => name.Contains("UPL 001"));
            var employee = ServiceDataStore.Get<digiCentral.DataStore.EmployeeBase>("Employee");
            // The card number used for lookup is the first 14 characters of the 16-character card
            // identification.
            employee.Open("Unallocated", "D5555567890123", "LIC-UPLOAD-1");
            Assert.Equal("Uploadson", employee.Surname);
        }

        [Fact]
        public void CorruptUploadIsReported()
        {
            using (var device = new DeviceLink(ServiceHost.Port))
            {
                DeviceSessionTests.Authenticate(device, "FL000002");
                Assert.Equal(0xA0, device.Exchange(0xFC, Create(1, 300)).Instruction);
                // two 256-byte blocks under the device's data cipher; the last one completes the file
                Assert.Equal(0xA0, device.Exchange(0xFD, Bytes(UInt(0, 3), Zeros(256))).Instruction);
                Assert.Equal(0xA0, device.Exchange(0xFD, Bytes(UInt(256, 3), Zeros(256))).Instruction);
            }
            // The corrupt upload is logged under the name New File.bin. Every log file is read so
            // the line is found whichever file holds it.
            string log = string.Concat(Directory.GetFiles(digiCentral.Properties.ApplicationSettings.Default.LogFolder, "*.log").Select(File.ReadAllText));
            Assert.Contains("Corrupt file 'New File.bin' received from device FL000002.", log);
        }

        /// <summary>
        /// An upgrade file for devices 44______, with its checksum written as the maker's tools
        /// write it (the service's own Numeric cipher).
        /// </summary>
        private static byte[] Firmware()
        {
            var file = new byte[1024];
            // The header fields sit at fixed offsets: a type byte at 0, four bytes at 4, a marker
            // at 8, the version at 9, the language at 17 and the device pattern at 56.
            file[0] = 0x0D;
            new byte[] { 0x5F, 0x5E, 0x10, 0x00 }.CopyTo(file, 4);
            file[8] = 0xAA;
            Encoding.ASCII.GetBytes("V3.07c").CopyTo(file, 9);
            Encoding.ASCII.GetBytes("English").CopyTo(file, 17);
            Encoding.ASCII.GetBytes("44______").CopyTo(file, 56);
            int checksum = 0;
            // The checksum adds each pattern byte XORed with its position plus 0x55, then every
            // body byte from 64 on, kept to 16 bits. For example, the first pattern byte '4'
            // (0x34) adds 0x55 ^ 0x34 = 0x61.
            for (int i = 0; i < 8; i++)
                checksum = (checksum + ((i + 0x55) ^ file[56 + i])) & 0xFFFF;
            for (int i = 64; i < file.Length; i++)
            {
                // Body bytes count up and wrap at 256, so each block read can be compared byte for
                // byte with the image.
                file[i] = (byte)i;
                checksum = (checksum + file[i]) & 0xFFFF;
            }
            var numeric = typeof(digiCentral.Service).Assembly.GetType("ObveRix.Cryptography.Numeric");
            // The encoded checksum is written as ASCII at offset 47, inside the 64-byte header
            // that the blocks do not return.
            Encoding.ASCII.GetBytes((string)numeric.GetMethod("Encrypt", new[] { typeof(int) }).Invoke(null, new object[] { checksum })).CopyTo(file, 47);
            return file;
        }

        private static void OfferFirmware(string serialNumber, byte[] file)
        {
            // The image is written under the store root, and Firmware.xml lists its path for this
            // serial only.
            string path = Path.Combine(ServiceDataStore.Root, serialNumber + ".bin");
            File.WriteAllBytes(path, file);
            Directory.CreateDirectory(Settings.Default.FirmwareFolder);
            File.WriteAllText(Path.Combine(Settings.Default.FirmwareFolder, "Firmware.xml"),
                string.Format("<Firmware><Device serialnumber=\"{0}\" path=\"{1}\"/></Firmware>", serialNumber, path));
        }

        [Fact]
        public void FirmwareIsReadByTheDeviceAndMarkedDelivered()
        {
            var firmware = Firmware();
            OfferFirmware("44000123", firmware);
            using (var device = new DeviceLink(ServiceHost.Port))
            {
                DeviceSessionTests.Authenticate(device, "44000123");
                // With firmware waiting and nothing else pending, 0x1C must give 0 1 0.
                Assert.Equal(new byte[] { 0, 1, 0 }, device.Exchange(0x1C, new byte[0]).Payload);

                // Whole file: info, then blocks after the 64-byte signed header.
                var info = device.Exchange(0xFE, new byte[0]).Payload;
                Assert.Equal(0x3E, info[0]);
                // The reported size excludes the 64-byte header: 1024 - 64 = 960.
                Assert.Equal(UInt(1024 - 64, 3), info.Skip(1).Take(3).ToArray());
                var block = device.Exchange(0xFA, UInt(512, 2)).Payload;
                // A 512-byte request returns offset 0 as three bytes, followed by the first 512
                // bytes after the header.
                Assert.Equal(Bytes(UInt(0, 3), firmware.Skip(64).Take(512).ToArray()), block);

                // Split file: info, a ciphered block, a plain block, complete.
                info = device.Exchange(0x8E, UInt(7, 4)).Payload;
                Assert.Equal(UInt(1024 - 64, 3), info.Skip(1).Take(3).ToArray());
                // 0x8A returns a ciphered block, so only its length of 256 is checked.
                Assert.Equal(256, device.Exchange(0x8A, Bytes(UInt(7, 4), UInt(0, 3), UInt(256, 2))).Payload.Length);
                // 0x80 returns plain bytes: 300 bytes from offset 256 past the header, which is
                // image offset 320.
                Assert.Equal(firmware.Skip(64 + 256).Take(300).ToArray(), device.Exchange(0x80, Bytes(UInt(7, 4), UInt(256, 3), UInt(300, 2))).Payload);
                Assert.Equal(0xA0, device.Exchange(0x8B, UInt(7, 4)).Instruction);
            }
            // Completing the split read with 0x8B must remove the serial from Firmware.xml.
            Assert.DoesNotContain("44000123", File.ReadAllText(Path.Combine(Settings.Default.FirmwareFolder, "Firmware.xml")));
        }
    }
}
