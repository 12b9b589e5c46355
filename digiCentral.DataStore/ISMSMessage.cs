/*
 * SMS contract: numeric ID, device serial number, mobile number and text.
 */
namespace digiCentral.DataStore
{
    public interface ISMSMessage
    {
        int ID { get; set; }
        string SerialNumber { get; set; }
        string MobileNumber { get; set; }
        string Message { get; set; }
    }
}
