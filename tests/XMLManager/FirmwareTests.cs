/*
 * Checks that the manager queues firmware upgrade files per device and refuses files that do not
 * fit. FirmwareFile writes a made-up upgrade image with a checksum; the test queues it through the
 * Viewer's New and Bulk upgrade dialogs, reads the queue back from Firmware.xml with Queued, and
 * finally calls Add on the manager's FirmwareUpgrades class through reflection to check the
 * refusals.
 */
extern alias XMLManager;

using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using static digiCentral.Tests.XMLManager.XMLManagerStore;

namespace digiCentral.Tests.XMLManager
{
    [Collection("Service")]
    public class FirmwareTests
    {
        /// <summary>
        /// An upgrade file for the devices whose serial number matches the mask, with a correct
        /// checksum (encoded as the firmware tools encode it).
        /// </summary>
        static string FirmwareFile(string folder, string mask)
        {
            // A 2048-byte image: fixed bytes at offsets 0 and 8, version text at 9, language text
            // at 17, the serial mask at 56, a filler body from 64 to the end, and the checksum key
            // written at 47 last.
            var file = new byte[2048];
            file[0] = 0x0D;
            file[8] = 0xAA;
            Encoding.ASCII.GetBytes("V2.05b").CopyTo(file, 9);
            Encoding.ASCII.GetBytes("English").CopyTo(file, 17);
            Encoding.ASCII.GetBytes(mask).CopyTo(file, 56);
            // Byte i of the body is the low byte of i * 7; index 64 gives 448, stored as 192.
            for (var i = 64; i < file.Length; i++)
                file[i] = (byte)(i * 7);

            // Sums the eight mask bytes, each XORed with 0x55 plus its position, then every body
            // byte, kept to 16 bits; for mask 19______ the first term is 0x31 XOR 0x55 = 0x64.
            var checksum = 0;
            for (var i = 0; i < 8; i++)
                checksum = (checksum + ((i + 0x55) ^ file[i + 56])) & 0xFFFF;
            for (var i = 64; i < file.Length; i++)
                checksum = (checksum + file[i]) & 0xFFFF;
            // Offset 47 is outside the summed ranges, so writing the key there after the sum does
            // not change it.
            Encoding.ASCII.GetBytes(Key(checksum)).CopyTo(file, 47);

            // The file is named from the mask without its underscore padding: 19______ becomes
            // 19.bin.
            var path = Path.Combine(folder, mask.Trim('_') + ".bin");
            File.WriteAllBytes(path, file);
            return path;
        }

        /// <summary>
        /// Lists the queue as serial=file-name pairs in the order of Firmware.xml's Device
        /// elements, so the asserts check both content and order.
        /// </summary>
        static string[] Queued() => XDocument.Load(Path.Combine(Folder("FirmwareFolder"), "Firmware.xml")).Root.Elements("Device").Select(d => (string)d.Attribute("serialnumber") + "=" + Path.GetFileName((string)d.Attribute("path"))).ToArray();

        /// <summary>
        /// New queues a file for one device; Bulk upgrade queues it for each chosen device whose
        /// type it fits and names the ones it does not fit; a file that is not firmware is refused.
        /// </summary>
        [Fact]
        public void FirmwareIsQueuedForOneDeviceAndInBulk()
        {
            using (var store = new XMLManagerStore())
            {
                store.Sample();
                // Removing Firmware.xml starts from an empty queue, so the first assert sees only
                // the upgrade queued here.
                File.Delete(Path.Combine(Folder("FirmwareFolder"), "Firmware.xml"));
                var file = FirmwareFile(store.Root, "19______");
                var viewer = store.Viewer();
                var grid = Select(viewer, "nodeFirmware");

                using (new Dialogs(f =>
                {
                    // Only 19000002 is chosen, a serial the mask 19______ fits.
                    Find<ListBox>(f, "listBoxDevices").SelectedItem = "19000002";
                    Find<TextBox>(f, "textBoxFile").Text = file;
                    Click(f, "buttonOK");
                }))
                    Press(viewer, "toolStripButtonNew");
                Assert.Equal(new[] { "19000002=19.bin" }, Queued());
                Assert.Equal("2.05b English", Cells(grid, "Upgrade").Single());

                // Filled by the second handler, which reads the message box naming the devices the
                // file does not fit and closes it.
                var refused = "";
                using (new Dialogs(f =>
                {
                    var devices = Find<ListBox>(f, "listBoxDevices");
                    // Every listed device is selected, including 60000001, which the mask does not
                    // fit.
                    for (var i = 0; i < devices.Items.Count; i++)
                        devices.SetSelected(i, true);
                    Find<TextBox>(f, "textBoxFile").Text = file;
                    Click(f, "buttonOK");
                },
                f => { refused = Get<string>(f, "msgbox_text"); f.Close(); }))
                    Press(viewer, "toolStripButtonBulkUpgrade");
                Assert.Equal("60000001: The firmware file is not for this device.", refused);
                // 19000001 follows the earlier entry, and 19000002 is not queued a second time.
                Assert.Equal(new[] { "19000002=19.bin", "19000001=19.bin" }, Queued());
                Assert.Equal(2, grid.Rows.Count);

                // A file for other devices, and one that is no firmware, are refused and queue nothing.
                var firmwareUpgrades = typeof(XMLManager::digiCentralXMLManager.Viewer).Assembly.GetType("digiCentralXMLManager.FirmwareUpgrades", true);
                // Passing true lets CreateInstance use a non-public parameterless constructor as
                // well, so Add can be called without any dialog.
                var upgrades = System.Activator.CreateInstance(firmwareUpgrades, true);
                // Add refuses a device the mask does not fit by throwing; ThrowsAny accepts any
                // exception type, and the message is compared exactly.
                Assert.Equal("The firmware file is not for this device.", Assert.ThrowsAny<System.Exception>(() => Call(upgrades, "Add", "60000001", file)).Message);
                // A plain text file gives the second refusal, for content that is not firmware at
                // all.
                File.WriteAllText(Path.Combine(store.Root, "notes.txt"), "not firmware");
                Assert.Equal("The file is not a recognised firmware file.", Assert.ThrowsAny<System.Exception>(() => Call(upgrades, "Add", "19000001", Path.Combine(store.Root, "notes.txt"))).Message);
                // Neither refusal changed Firmware.xml: the two bulk entries are all it holds.
                Assert.Equal(2, Queued().Length);
            }
        }
    }
}
