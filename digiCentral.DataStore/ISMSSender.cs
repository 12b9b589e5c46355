/*
 * Contract pairing a device serial number with an authorisation flag.
 */
namespace digiCentral.DataStore
{
    public interface ISMSSender
    {
        string SerialNumber { get; set; }
        bool Authorised { get; set; }
    }
}
