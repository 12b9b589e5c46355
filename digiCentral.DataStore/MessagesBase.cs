/*
 * A list of messages with an abstract Open that takes a group and a card number.
 */
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    public abstract class MessagesBase : System.Collections.Generic.List<MessageBase>
    {
        public abstract void Open( string groupName, string cardNumber );
    }
}
