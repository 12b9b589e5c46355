/*
 * Checks that the XML data store's archive files a tachograph download under the archive folder
 * and a group subfolder, named and placed according to three settings that each case sets. The
 * test builds a card or vehicle-unit file in a temporary path, hands it to SaveTachographFile,
 * then formats the expected path with the same download date. It also checks that the temporary
 * file is gone and that the log line names the saved path.
 */
using System;
using System.IO;
using digiCentral.DataStore;
using digiCentral.Tests.Shared;
using Xunit;
using static digiCentral.Tests.Files.TachographFileBuilder;
using Settings = digiCentral.DataStore.XML.Properties.ApplicationSettings;

namespace digiCentral.Tests.DataStoreXML
{
    /// <summary>
    /// ArchiveXML.SaveTachographFile files a download under the archive folder and the group, in
    /// driver or vehicle folders when the hierarchy is on, named by the chosen convention in UTC
    /// or local time.
    /// </summary>
    [Collection("Service")]
    public class ArchiveTests
    {
        /// <summary>
        /// Fixed UTC time, so expected names do not depend on the clock; with convention 0 in UTC,
        /// {0:yyyyMMdd_HHmm} gives 20260302_1405.
        /// </summary>
        static readonly DateTime DownloadDate = new DateTime(2026, 3, 2, 14, 5, 9, DateTimeKind.Utc);

        static byte[] DriverCard() =>
            Card(1, Bytes(CardIdentification("D123456789012301"), Name("Examplesson"), Name("Testa Maria"), Bytes(0x19, 0x80, 0x01, 0x01), Ia5("en", 2)), "LIC-0001-TEST");

        /// <summary>
        /// The expected workshop folder uses this card number without its last two characters.
        /// </summary>
        static byte[] WorkshopCard() =>
            Card(2, Bytes(CardIdentification("W123456789012345"), Name("Test Garage"), Name("1 Test Road"), Name("Fixwell"), Name("Otto"), Ia5("en", 2)));

        static byte[] VehicleUnit() => OverviewG1("TEST 123", Day);

        /// <summary>
        /// Each row gives the holder kind, naming convention, local time, hierarchy and a path
        /// under the group folder, with {0} as the download date.
        /// </summary>
        [Theory]
        [InlineData("driver", 0, false, true, "Drivers/Examplesson Testa Maria LIC-0001-TEST/C_{0:yyyyMMdd_HHmm}_T_Examplesson_D123456789012301.DDD")]
        [InlineData("driver", 1, true, false, "Examplesson Testa Maria {0:yyyy-MM-dd HH-mm}.DDD")]
        [InlineData("workshop", 2, false, true, "Drivers/Fixwell Otto W1234567890123/W123456789012345_{0:yyyyMMddHHmmss}.DDD")]
        [InlineData("vehicle", 0, true, true, "Vehicles/TEST 123/M_{0:yyyyMMdd_HHmm}_TEST 123.DDD")]
        [InlineData("vehicle", 2, false, false, "TEST 123_{0:yyyyMMddHHmmss}.DDD")]
        public void DownloadIsFiledUnderGroupAndHolder(string kind, int namingConvention, bool useLocalTimezone, bool hierarchy, string expected)
        {
            ServiceDataStore.EnsureLoaded();
            var settings = Settings.Default;
            // Settings.Default is shared across the collection, so the old values are put back in
            // finally even when an assertion fails.
            var saved = new object[] { settings.NamingConvention, settings.UseLocalTimezone, settings.ArchiveFolderHierarchy };
            try
            {
                settings.NamingConvention = namingConvention;
                settings.UseLocalTimezone = useLocalTimezone;
                settings.ArchiveFolderHierarchy = hierarchy;
                // A fresh group per case keeps files from other cases or earlier runs from
                // satisfying File.Exists.
                var group = "Archive " + Guid.NewGuid().ToString("N");
                var temp = Path.Combine(ServiceDataStore.Root, group + ".tmp");
                File.WriteAllBytes(temp, kind == "driver" ? DriverCard() : kind == "workshop" ? WorkshopCard() : VehicleUnit());

                ServiceDataStore.Get<ArchiveBase>("Archive").SaveTachographFile("18000001", group, DownloadDate, temp, out string logLine);

                // Mirrors the archive's choice of time zone, so local-time rows pass on any host
                // zone.
                var date = useLocalTimezone ? DownloadDate.ToLocalTime() : DownloadDate;
                var path = Path.Combine(settings.ArchiveFolder, group, string.Format(expected, date));
                Assert.True(File.Exists(path), path);
                Assert.False(File.Exists(temp));
                Assert.Contains(path, logLine);
            }
            finally
            {
                settings.NamingConvention = (int)saved[0];
                settings.UseLocalTimezone = (bool)saved[1];
                settings.ArchiveFolderHierarchy = (bool)saved[2];
            }
        }
    }
}
