/*
 * Checks how DownloadLogItem turns a download-log record (a code byte, a size, a date and a
 * 24-byte name block) into a type, status, identification, days of activity and TREP list. It also
 * checks how LastDownloadItems keeps one entry per registration while passing every add and clear
 * on to two callbacks, which are bound to a local Store that records the calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Valnenix.digiDevice;
using Valnenix.System;
using Xunit;

namespace digiCentral.Tests.Device
{
    public class ListsTests
    {
        /// <summary>
        /// NamingConventions only serves to reach the library assembly, where the delegate types
        /// are fetched by name.
        /// </summary>
        private static readonly Assembly library = typeof(NamingConventions).Assembly;

        private static object New(Type type, params object[] arguments)
        {
            // NonPublic in the flags lets a constructor of any accessibility be found; the
            // arguments must fit one of the constructors, or CreateInstance throws.
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, arguments, null);
        }

        [Fact]
        public void DownloadLogRecordsAreDecoded()
        {
            var date = new TimeReal(1600000000);

            // A vehicle unit download with the activity flag: TREP 1, TREP 2 for the days of
            // activity, then the other TREPs listed.
            var name = new byte[24];
            Encoding.ASCII.GetBytes("AB12 CDE").CopyTo(name, 0);
            name[14] = 0x80;
            name[15] = 3;
            name[17] = 5;
            name[20] = 28;
            var vu = new DownloadLogItem(0x12, 0x01022C, date, name);
            Assert.Equal(Valnenix.digiDevice.Files.Types.VehicleUnit, vu.Type);
            Assert.Equal(DownloadLogStatus.Success, vu.Status);
            Assert.Equal(0x01022C, vu.Size);
            // Error shows the size as one hex pair per byte: 0x01022C gives "01 02 2C".
            Assert.Equal("01 02 2C", vu.Error);
            Assert.Equal(date, vu.LogDate);
            Assert.StartsWith("AB12 CDE", vu.Identification);
            // With the 0x80 flag at byte 14, byte 20 gives the days (28), and the TREPs come out
            // as 1 and 2 followed by bytes 15 and 17 (3 and 5).
            Assert.Equal(28, vu.DaysOfActivity);
            Assert.Equal(new byte[] { 1, 2, 3, 5 }, vu.TREPs);

            // Without the flag each non-zero flag byte names its TREP.
            name = new byte[24];
            name[14] = 1;
            name[17] = 7;
            name[18] = 1;
            name[20] = 1;
            var plain = new DownloadLogItem(0x22, 100, date, name);
            // Code 0x22 instead of 0x12 turns the status to Fail.
            Assert.Equal(DownloadLogStatus.Fail, plain.Status);
            Assert.Equal(7, plain.DaysOfActivity);
            Assert.Equal(new byte[] { 1, 3, 5 }, plain.TREPs);

            // A driver card download is named by its card number.
            name = new byte[24];
            Encoding.ASCII.GetBytes("DB12345678901234").CopyTo(name, 0);
            var card = new DownloadLogItem(0x11, 100, date, name);
            Assert.Equal(Valnenix.digiDevice.Files.Types.DriverCard, card.Type);
            Assert.Equal("DB12345678901234", card.Identification);
            // A driver card download carries no TREPs.
            Assert.Empty(card.TREPs);
        }

        private class Store
        {
            public List<string> Added = new List<string>();
            public int Cleared;
            public void Add(string registration, TimeReal lastDownload) { Added.Add(registration); }
            public void Clear() { Cleared++; }
        }

        [Fact]
        public void LastDownloadsKeepOneEntryPerRegistrationAndPassChangesOn()
        {
            var store = new Store();
            var add = Delegate.CreateDelegate(library.GetType("Valnenix.digiDevice.LastDownloadItemsAdd"), store, "Add");
            var clear = Delegate.CreateDelegate(library.GetType("Valnenix.digiDevice.LastDownloadItemsClear"), store, "Clear");
            var items = (LastDownloadItems)New(typeof(LastDownloadItems), add, clear);

            items.Add("AB12 CDE", new TimeReal(1000));
            items.Add("XY34 ZZZ", new TimeReal(2000));
            items.Add("AB12 CDE", new TimeReal(3000));
            Assert.Equal(new[] { "AB12 CDE", "XY34 ZZZ", "AB12 CDE" }, store.Added);
            // All three adds reach the store, but the list holds AB12 CDE once: it ends behind
            // XY34 ZZZ with ID 0 and takes the newer time 3000.
            Assert.Equal(new[] { "XY34 ZZZ", "AB12 CDE" }, items.Select(i => i.Registration));
            Assert.Equal(new[] { 1, 0 }, items.Select(i => i.ID));
            Assert.Equal(new TimeReal(3000), items[1].LastDownload);

            items.Clear();
            // Clear reaches the store exactly once and also empties the list.
            Assert.Equal(1, store.Cleared);
            Assert.Empty(items);
        }
    }
}
