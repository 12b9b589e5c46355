/*
 * Base class for a device connection. Subclasses implement Connect and ExecuteCommand, collect a
 * reply into the shared received buffer, and then call ProcessReceived. ProcessReceived reports
 * the reply, checks it and cuts it down to its payload. A bad checksum, or a group other than
 * Acknowledge, ends in an exception, so after a normal return received holds only the payload.
 */
using System;
using ObveRix.Cryptography;
using static Valnenix.digiDevice.Protocol;
using Valnenix.System;
using Valnenix.Files;

namespace Valnenix.digiDevice
{
    internal abstract class ConnectionBase
    {
        public ConnectionBase(string connectionPath)
        {
            ConnectionPath = connectionPath;
            // DefaultRequestTimeout is abstract, so the derived override runs here, before the
            // derived constructor body. The override must not rely on fields that body sets.
            RequestTimeout = DefaultRequestTimeout;
        }

        public int RequestTimeout { get; set; }
        public string ConnectionPath { get; private set; }
        public DateTime LastCommandTime { get; protected set; }

        ~ConnectionBase()
        {
            // Disconnect also runs from the finalizer, so an override can be called a second time
            // and on the finalizer thread.
            Disconnect();
        }

        public abstract int DefaultRequestTimeout { get; }
        public abstract bool Connect();
        public virtual void Disconnect()
        {
            LastCommandTime = DateTime.MinValue;
        }
        public abstract byte[] ExecuteCommand(byte[] data);

        public event EventHandler BatteryLow;
        public event DataEventHandler DataReceived;
        public event DataEventHandler DataSent;

        protected void OnBatteryLow(EventArgs e)
        {
            if (BatteryLow != null)
                BatteryLow(this, e);
        }
        protected void OnDataReceived(DataEventArgs e)
        {
            if (DataReceived != null)
                DataReceived(this, e);
        }
        protected void OnDataSent(DataEventArgs e)
        {
            if (DataSent != null)
                DataSent(this, e);
        }

        /// <summary>
        /// This class never uses the lock, the insert position or the timeout; they are for
        /// subclasses. It only reads and rewrites received.
        /// </summary>
        protected object commandLock = new object();
        protected int insertPos;
        protected byte[] received;
        protected DateTime timeout;

        protected void ProcessReceived()
        {
            // Listeners get a copy taken before the checksum test, so they see every reply, valid
            // or not, and cannot change the buffer being parsed.
            DataEventArgs e = new DataEventArgs((byte[])received.Clone());
            OnDataReceived(e);

            if (!Packet.CheckChecksum(received))
                throw new ChecksumFailureException();

            // The group is the high nibble of the instruction byte at index 1.
            if ((received[1] >> 4) == Instructions.Groups.Acknowledge)
                ReceiveAcknowledge();
            else
                throw new CommandReplyNotRecognisedException();
        }

        protected void ReceiveAcknowledge()
        {
            switch (received[1])
            {
                case Instructions.Acknowledge.BatteryLow: OnBatteryLow(EventArgs.Empty);
                    goto case Instructions.Acknowledge.OK;
                // ReceiveError throws on every path, so an Error reply never reaches the payload
                // step.
                case Instructions.Acknowledge.Error: ReceiveError();
                    goto case Instructions.Acknowledge.OK;
                case Instructions.Acknowledge.Failure: throw new CommandNotRecognisedException();
                case Instructions.Acknowledge.OK:
                    // Bytes 2 and 3 hold a big-endian length. The payload, which starts at byte 4,
                    // is moved to the front and the array is cut to that length, so a length of 3
                    // leaves just those three bytes. A length with the top bit set reads as
                    // negative and gives an empty array.
                    int len = ByteArray.ToInt16(received, 2);
                    if (len > 0)
                    {
                        Array.Copy(received, 4, received, 0, len);
                        Array.Resize(ref received, len);
                    }
                    else
                    {
                        received = new byte[0];
                    }
                    break;
                default: throw new CommandReplyNotRecognisedException();
            }
        }

        protected void ReceiveError()
        {
            // The error code is the two bytes at index 4 and 5; the busy check further down looks
            // only at byte 5.
            if (received[4] == 0xFC && received[5] == 0x10)       // Memory manager being saturated
                throw new MemoryFullException();

            if (received[4] == 0x9C && received[5] == 0x10)       // Memory manager being saturated
                throw new MemoryFullException();

            if (received[4] == 0x52 && received[5] == 0xF0)        // Wifi scan timeout
                throw new WifiScanTimeoutException();
            
            if (received[5] == 0xB5)                              // Compression busy
                throw new DeviceBusyException();

            throw new DigiDeviceException(string.Format(Properties.Resources.GeneralError, ByteArray.ToHexString(received, 4, 2)));
        }
    }
}
