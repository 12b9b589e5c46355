/*
 * Abstract ISMSSender with plain properties and an Open that takes a device serial number.
 */
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    public abstract class SMSSenderBase : ISMSSender
    {
        public string SerialNumber { get; set; }
        public bool Authorised { get; set; }

        public abstract void Open( string serialNumber );
    }
}
