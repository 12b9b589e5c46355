/*
 * SMS message list opened per device serial number, with Sent taking a message ID and an error.
 */
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    public abstract class SMSMessagesBase : System.Collections.Generic.List<SMSMessageBase>
    {
        public abstract void Open( string serialNumber );

        public abstract void Sent( string serialNumber, int id, string error );
    }
}
