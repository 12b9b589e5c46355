using System;
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    /// <summary>
    /// Stored record for one device; the constructor fills in the defaults used when a device is
    /// first seen.
    /// </summary>
    public abstract class DeviceBase : IDevice
    {
        public DeviceBase()
        {
            // Zero card upload interval and clocking off until set otherwise in the store.
            CardUploadInterval = 0;
            ClockingEnabled = false;
            ClockingAdjust = ClockAdjust.None;
            Authorised = false;
            // New devices default to a secure connection and to not being authorised.
            UseSecureConnection = true;
        }

        /// <summary>
        /// Implemented by derived class to update the specified device row if it exists otherwise insert a new row.
        /// </summary>
        /// <param name="serialNumber">device serial number</param>
        public abstract void Open( string serialNumber );

        /// <summary>
        /// Implemented by derived class to save specified device record.
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// Implemented by derived class to log packet information
        /// </summary>
        /// <param name="serialNumber">device serial number</param>
        /// <param name="packetsIn">packets received</param>
        /// <param name="bytesIn">bytes received</param>
        /// <param name="packetsOut">packets sent</param>
        /// <param name="bytesOut">bytes sent</param>
        public abstract void PacketInfo( string serialNumber, int packetsIn, int bytesIn, int packetsOut, int bytesOut );

        /// <summary>
        /// The key used by Open to find or insert the device row.
        /// </summary>
        public string SerialNumber { get; set; }
        public string IPAddress { get; set; }
        public string FirmwareVersion { get; set; }
        public string FirmwareLanguage { get; set; }
        public string GroupName { get; set; }
        public int CardUploadInterval { get; set; }
        public bool ClockingEnabled { get; set; }
        /// <summary>
        /// Flags choosing which activity durations are adjusted for clocking; None leaves all as
        /// recorded.
        /// </summary>
        public ClockAdjust ClockingAdjust { get; set; }
        public DateTime FirstUse { get; set; }
        public DateTime ConnectedAt { get; set; }
        public DateTime LastAccessed { get; set; }
        public string NetworkInfo { get; set; }
        public string SIMNumber { get; set; }
        public string IMEINumber { get; set; }
        public bool Authorised { get; set; }
        public bool UseSecureConnection { get; set; }
        public string Slot1CardNumber { get; set; }
        public string Slot2CardNumber { get; set; }
        public string Registration { get; set; }
    }
}
