/*
 * Exercises the XML plug-in's device records through ServiceDataStore. One test writes a device
 * file by hand, opens it and then a new serial, and saves both with the same registration and card
 * to show that the later save takes them off the earlier record. The other test reaches the
 * internal LicenceInfo type by reflection to check which serial prefixes are permitted and what a
 * set of serials costs. Each serial is passed to AdmitDevice before Open, because a serial that
 * has not been admitted is refused when there is no dongle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using digiCentral.DataStore;
using digiCentral.DataStore.XML;
using digiCentral.Tests.Shared;
using Xunit;
using Settings = digiCentral.DataStore.XML.Properties.ApplicationSettings;

namespace digiCentral.Tests.DataStoreXML
{
    /// <summary>
    /// DeviceXML: records opened or created in the unallocated group and saved, one device per
    /// registration and card; and the per-serial licence rules DeviceXML.Open applies.
    /// </summary>
    [Collection("Service")]
    public class DeviceTests
    {
        /// <summary>
        /// Reads a string by name from the plug-in's resource table, using the plug-in assembly so
        /// that its resources are found.
        /// </summary>
        static string Resource(string name) =>
            new System.Resources.ResourceManager("digiCentral.DataStore.XML.Properties.Resources", typeof(DeviceXML).Assembly).GetString(name);

        [Fact]
        public void DevicesAreOpenedOrCreatedAndKeepRegistrationsAndCardsUnique()
        {
            ServiceDataStore.EnsureLoaded();
            Directory.CreateDirectory(Settings.Default.DevicesFolder);
            // A hand-written record in the devices folder, placed in Fleet A, so Open has to read
            // it instead of creating a new one.
            File.WriteAllText(Path.Combine(Settings.Default.DevicesFolder, "18100001.xml"),
                "<Device><SerialNumber>18100001</SerialNumber><GroupName>Fleet A</GroupName><FirstUse>2025-01-02T03:04:05Z</FirstUse></Device>");
            ServiceDataStore.AdmitDevice("18100001");
            ServiceDataStore.AdmitDevice("18100002");

            var stored = ServiceDataStore.Get<DeviceBase>("Device");
            stored.Open("18100001");
            Assert.Equal("Fleet A", stored.GroupName);
            Assert.True(stored.Authorised);
            stored.Registration = "DEV 1";
            stored.Slot1CardNumber = "DEVCARD0000001";
            stored.Save();

            var created = ServiceDataStore.Get<DeviceBase>("Device");
            // No file exists for this serial, so Open creates a record in the Unallocated group
            // and writes it at once, as the File.Exists check shows.
            created.Open("18100002");
            Assert.Equal("Unallocated", created.GroupName);
            Assert.True(File.Exists(Path.Combine(Settings.Default.DevicesFolder, "18100002.xml")));
            // Same registration as the first device and the same card number, though in slot 2;
            // saving this record clears both values from 18100001.
            created.Registration = "DEV 1";
            created.Slot2CardNumber = "DEVCARD0000001";
            created.Save();

            var reread = ServiceDataStore.Get<DeviceBase>("Device");
            reread.Open("18100001");
            Assert.Null(reread.Registration);
            Assert.Null(reread.Slot1CardNumber);
            // The FirstUse value from the hand-written file survives the save that cleared the
            // registration and card.
            Assert.Equal(new DateTime(2025, 1, 2, 3, 4, 5, DateTimeKind.Utc), reread.FirstUse.ToUniversalTime());
            reread.Open("18100002");
            Assert.Equal("DEV 1", reread.Registration);
            Assert.Equal("DEVCARD0000001", reread.Slot2CardNumber);
        }

        [Fact]
        public void SerialPrefixAndTokensDecideWhichDevicesAreAdmitted()
        {
            ServiceDataStore.EnsureLoaded();
            var licenceInfo = typeof(DeviceXML).Assembly.GetType("digiCentral.DataStore.XML.LicenceInfo", true);

            // No dongle: a serial not yet admitted is refused before any per-serial rule.
            Assert.Throws<LicenceDongleMissingException>(() => ServiceDataStore.Get<DeviceBase>("Device").Open("18200001"));

            // The rules Open applies once the check has passed: which serial prefixes are
            // permitted, and what the admitted ones cost against the licence's tokens.
            Func<string, bool> permitted = serial => (bool)licenceInfo.GetMethod("IsDeviceTypePermitted").Invoke(null, new object[] { new DeviceXML { SerialNumber = serial } });
            Assert.False(permitted("99200001"));
            Assert.All(new[] { "19200001", "49200001", "26200001", "62000001", "80200001", "18200001", "40200001" }, serial => Assert.True(permitted(serial)));

            // The second element is the out parameter: Invoke writes the total cost back into
            // args[1], here 6 for these four serials.
            var args = new object[] { new List<string> { "26200001", "19200001", "49200001", "80200001" }, 0 };
            Assert.True((bool)licenceInfo.GetMethod("GetTotalDeviceCost").Invoke(null, args));
            Assert.Equal(6, args[1]);
            // A single serial with the 18 prefix costs one token.
            Assert.Equal(1, (int?)licenceInfo.GetMethod("GetDeviceCost").Invoke(null, new object[] { "18200002" }));
            args = new object[] { new List<string> { "99200001" }, 0 };
            // The total fails for a serial whose prefix is not permitted, matching the
            // IsDeviceTypePermitted refusal above.
            Assert.False((bool)licenceInfo.GetMethod("GetTotalDeviceCost").Invoke(null, args));
        }
    }
}
