using System;
using System.IO.Ports;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// A connection to a device on a serial port (ConnectionType.USBSerialPort, the ports named in
    /// Settings.UseSerialPort). Packets are written as they are; bytes before the header of the
    /// reply are skipped, and the reply ends with the length in its header.
    /// </summary>
    internal class SerialConnection : ConnectionBase
    {
        protected SerialPort port;

        public SerialConnection(string path)
            : base(path)
        {
        }

        /// <summary>
        /// Gets the request timeout, in seconds, of the library settings for serial port devices.
        /// </summary>
        public override int DefaultRequestTimeout
        {
            get { return DeviceManager.Settings.SerialPortDefaultRequestTimeout; }
        }

        /// <summary>
        /// Opens the port at 115200 baud, 8 data bits, no parity and one stop bit. Connecting an
        /// open connection does nothing.
        /// </summary>
        public override bool Connect()
        {
            lock (commandLock)
            {
                if (port != null)
                    return true;
                try
                {
                    port = new SerialPort(ConnectionPath, 115200, Parity.None, 8, StopBits.One);
                    port.Open();
                }
                catch (Exception ex)
                {
                    port = null;
                    throw new ConnectFailureException(ex);
                }
                return true;
            }
        }

        public override void Disconnect()
        {
            lock (commandLock)
            {
                if (port != null)
                {
                    port.Close();
                    port = null;
                }
                base.Disconnect();
            }
        }

        /// <summary>
        /// Sends a packet and returns the data of its reply, after ProcessReceived has checked it.
        /// </summary>
        public override byte[] ExecuteCommand(byte[] data)
        {
            lock (commandLock)
            {
                Write(data);
                timeout = DateTime.Now.AddSeconds(RequestTimeout);
                try
                {
                    received = new byte[4];
                    insertPos = 0;
                    while (insertPos == 0)
                    {
                        Read(received, 0, 1);
                        if (received[0] == Protocol.Packet.Header)
                            insertPos = 1;
                    }
                    Read(received, 1, 3);
                    Array.Resize(ref received, ByteArray.ToUInt16(received, 2) + 5);
                    Read(received, 4, received.Length - 4);
                }
                catch (TimeoutException)
                {
                    throw new AcknowledgeTimeoutException();
                }
                ProcessReceived();
                return received;
            }
        }

        /// <summary>
        /// Sends bytes with no reply awaited (for example "+++", which puts a module in command mode).
        /// </summary>
        public void Send(byte[] data)
        {
            lock (commandLock)
            {
                Write(data);
            }
        }

        /// <summary>
        /// Drops whatever is still unread, then writes the bytes.
        /// </summary>
        protected void Write(byte[] data)
        {
            if (port == null)
                throw new ConnectionClosedException();
            LastCommandTime = DateTime.Now;
            try
            {
                port.DiscardInBuffer();
                port.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                throw new SendFailureException(ex);
            }
            OnDataSent(new DataEventArgs(data));
        }

        /// <summary>
        /// Reads exactly count bytes before the time in timeout, else throws TimeoutException.
        /// </summary>
        protected void Read(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int remaining = (int)(timeout - DateTime.Now).TotalMilliseconds;
                if (remaining <= 0)
                    throw new TimeoutException();
                port.ReadTimeout = remaining;
                int read;
                try
                {
                    read = port.Read(buffer, offset, count);
                }
                catch (Exception ex) when (!(ex is TimeoutException))
                {
                    throw new ConnectionClosedException();
                }
                offset += read;
                count -= read;
            }
        }
    }
}
