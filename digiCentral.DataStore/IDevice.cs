/*
 * Contract for a stored device record holding network, firmware, SIM and IMEI identity, card slot
 * numbers, registration and clocking settings. DeviceBase implements it and defaults to a zero
 * card upload interval, clocking disabled with no adjustment, unauthorised, and a secure
 * connection.
 */
using System;

namespace digiCentral.DataStore
{
    public interface IDevice
    {
        string SerialNumber { get; set; }
        string IPAddress { get; set; }
        string FirmwareVersion { get; set; }
        string FirmwareLanguage { get; set; }
        string GroupName { get; set; }
        int CardUploadInterval { get; set; }
        bool ClockingEnabled { get; set; }
        /// <summary>
        /// Holds a bitwise combination of ClockAdjust flags, for example Drive | Work.
        /// </summary>
        ClockAdjust ClockingAdjust { get; set; }
        DateTime FirstUse { get; set; }
        DateTime ConnectedAt { get; set; }
        DateTime LastAccessed { get; set; }
        string NetworkInfo { get; set; }
        string SIMNumber { get; set; }
        string IMEINumber { get; set; }
        bool Authorised { get; set; }
        bool UseSecureConnection { get; set; }
        string Slot1CardNumber { get; set; }
        string Slot2CardNumber { get; set; }
        /// <summary>
        /// Vehicle registration number ( from company card inserted when opening digiClient I/F or a digiLogger synchronisation )
        /// </summary>
        string Registration { get; set; }
    }
}
