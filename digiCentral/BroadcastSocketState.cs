using System.Net.Sockets;
using System.Threading;

namespace digiCentral
{
    /// <summary>
    /// State of one pending broadcast receive: the UDP socket, the event set when the datagram is
    /// handled and the buffer it is read into.
    /// </summary>
    internal class BroadcastSocketState
    {
        public BroadcastSocketState(Socket socket, ManualResetEvent signaller)
        {
            Socket = socket;
            Signaller = signaller;
            Buffer = new byte[1024];
        }

        public Socket Socket { get; private set; }

        public ManualResetEvent Signaller { get; private set; }

        public byte[] Buffer { get; private set; }
    }
}
