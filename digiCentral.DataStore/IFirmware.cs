/*
 * Exposes only the name of the firmware file to send to a device.
 */
namespace digiCentral.DataStore
{
    public interface IFirmware
    {
        string Filename { get; set; }
    }
}
