using System.Net.Sockets;
using System.Threading;

namespace digiCentral
{
    /// <summary>
    /// State of one pending accept: the listener and the event set when the accept completes.
    /// </summary>
    internal class AcceptSocketState
    {
        public AcceptSocketState(TcpListener listener, ManualResetEvent signaller)
        {
            Listener = listener;
            Signaller = signaller;
        }

        public TcpListener Listener { get; private set; }

        public ManualResetEvent Signaller { get; private set; }
    }
}
