/*
 * Abstract base supplying plain auto-properties for ISMSMessage; it declares no abstract members
 * but still cannot be instantiated directly.
 */
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    public abstract class SMSMessageBase : ISMSMessage
    {
        public int ID { get; set; }
        public string SerialNumber { get; set; }
        public string MobileNumber { get; set; }
        public string Message { get; set; }
    }
}
