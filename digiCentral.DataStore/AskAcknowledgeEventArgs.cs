/*
 * Carries a message to acknowledge and a writable Cancel flag.
 */
using System;

namespace digiCentral.DataStore
{
    public class AskAcknowledgeEventArgs : EventArgs
    {
        public bool Cancel;
        public string Message;
    }
}
