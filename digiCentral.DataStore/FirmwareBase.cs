using Valnenix.System;

namespace digiCentral.DataStore
{
    /// <summary>
    /// Decides if a device gets a firmware upgrade and cleans up once it has been delivered.
    /// </summary>
    public abstract class FirmwareBase : IFirmware
    {
        /// <summary>
        /// Path of the firmware file to send; null when no upgrade is due.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Implemented by derived class to determine if firmware upgrade should be sent to the specified device
        /// </summary>
        /// <param name="serialNumber">device serial number</param>
        /// <param name="deviceVersion">firmware version</param>
        /// <returns>true if firmware upgrade is to be sent, false otherwise</returns>
        /// <remarks>If not upgrade is to be sent Filename will be null. If false is returned the command
        /// will not be sent and not deleted from the datastore.</remarks>
        public abstract bool Open( string serialNumber, FirmwareVersion deviceVersion );
        /// <summary>
        /// Implemented by derived class perform operations after firmware has been delivered.
        /// </summary>
        /// <param name="serialNumber">device serial number</param>
        /// <remarks>Typically must delete the firmware file here!</remarks>
        public abstract void Delivered( string serialNumber );
    }
}
