/*
 * Sends framed request packets to a device over TCP and blocks until the framed reply has been
 * read, checked and, for acknowledgements, cut down to its payload. Connect must run before Send,
 * which writes straight to the socket's stream. WaitForResponse, LocateHeader, LocateLength and
 * ReadResponse fill the shared received buffer under one shared deadline, then ProcessReceived
 * validates the result. Errors surface as DigiCentralException subclasses, and DataSent and
 * DataReceived expose the raw bytes in each direction.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using digiCentralConfigurationManager.Properties;
using Valnenix.System;

namespace digiCentral
{
    internal class Client : IDisposable
    {
        TcpClient client;
        int defaultRequestTimeout;
        /// <summary>
        /// Reply buffer shared by the read steps. It holds 4096 bytes while reading, is then
        /// trimmed to the packet, and then to the acknowledgement payload.
        /// </summary>
        byte[] received;
        /// <summary>
        /// Count of reply bytes stored so far; the next read writes from this index.
        /// </summary>
        int insertPos;
        /// <summary>
        /// One deadline for the whole reply, checked by every read loop, so a slow trickle of bytes
        /// still times out.
        /// </summary>
        DateTime timeout;

        /// <summary>
        /// Seconds to wait for a reply. Connect resets it to 2, so any other value must be set
        /// after connecting.
        /// </summary>
        public int RequestTimeout { get; set; }
        public byte[] Received { get { return received; } }

        public void Connect(IPAddress ipAddress, int portNumber)
        {
            defaultRequestTimeout = 2;
            RequestTimeout = defaultRequestTimeout;

            // Any exception while creating or connecting the socket is rethrown as
            // ConnectionFailureException, with the original as its inner exception.
            try
            {
                client = new TcpClient(ipAddress.AddressFamily);
                client.Connect(ipAddress, portNumber);
            }
            catch (Exception ex)
            {
                throw new ConnectionFailureException(ex);
            }
        }
        
        public void Disconnect()
        {
            if (client != null)
            {
                if(client.Connected)
                {
                    client.GetStream().Close();
                }
                client.Close();
            }
        }

        public void Dispose()
        {
            Disconnect();
        }

        #region digiPlatform Packet

        public static class Packet
        {
            public const byte Header = 0x55;

            public static byte GetChecksum(byte[] buffer)
            {
                int total = 0;
                foreach (var b in buffer)
                {
                    total = (total + b) % 0x100;
                }

                return (byte)total;
            }

            /// <summary>
            /// Compares the last byte with the modulo-256 sum of every byte before it; the packet
            /// must hold at least one byte.
            /// </summary>
            public static bool CheckChecksum(byte[] packet)
            {
                var buffer = new byte[packet.Length - 1];
                Array.Copy(packet, buffer, packet.Length - 1);
                return (packet[packet.Length - 1] == GetChecksum(buffer));
            }
        }

        #endregion

        #region PacketBytePosition

        /// <summary>
        /// Packet layout: header byte, instruction byte, two length bytes, then the data, followed
        /// by one checksum byte.
        /// </summary>
        static class PacketBytePosition
        {
            public const int Header = 0;
            public const int Instruction = 1;
            public const int Length = 2;
            public const int Data = 4;
        }

        #endregion

        #region Instructions

        static class Instructions
        {
            public static class Groups
            {
                /// <summary>
                /// High nibble of an acknowledgement instruction, so codes 0xA0 to 0xAF all count
                /// as acknowledgements.
                /// </summary>
                public const byte Acknowledge = 0x0A;
            }

            public static class Acknowledge
            {
                public const byte OK = 0xA0;
                public const byte Ask = 0xAA;
                public const byte ChecksumFailure = 0xAC;
                public const byte Error = 0xAE;
                public const byte Failure = 0xAF;
            }
        }

        #endregion

        public event DataEventHandler DataSent;

        protected virtual void OnDataSent(DataEventArgs e)
        {
            // Copying the delegate first avoids a null call if the last handler is removed between
            // the check and the call.
            DataEventHandler handler = DataSent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event DataEventHandler DataReceived;

        protected virtual void OnDataReceived(DataEventArgs e)
        {
            DataEventHandler handler = DataReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Returns only after a full reply has been read and checked, leaving any acknowledgement
        /// payload in Received. Timeouts and device errors are thrown from here.
        /// </summary>
        public void Send(byte instruction, byte[] data)
        {
            // The length field counts only the data bytes. Data must be at most 65535 bytes for
            // the ushort cast to keep its length.
            var length = ByteArray.FromUInt16((ushort)data.Length);
            // Four framing bytes before the data plus one checksum byte, so 3 data bytes give an
            // 8-byte packet.
            var packet = new byte[data.Length + 4 + 1];
            packet[PacketBytePosition.Header] = Packet.Header;
            packet[PacketBytePosition.Instruction] = instruction;
            length.CopyTo(packet, PacketBytePosition.Length);           
            data.CopyTo(packet, PacketBytePosition.Data);
            // The checksum slot is still 0 here, so summing the whole packet equals summing the
            // bytes before it. Header 0x55 and instruction 0x10 with no data give 0x65.
            packet[packet.Length - 1] = Packet.GetChecksum(packet);
            client.GetStream().Write(packet, 0, packet.Length);
            // Listeners receive the full framed packet, checksum included.
            OnDataSent(new DataEventArgs(packet));
            Thread.Sleep(1); // Improves red light reliability connecting to older models of card writer
            WaitForResponse();
        }

        /// <summary>
        /// Polls every millisecond until the first reply byte is available, then hands over to
        /// ReadResponse.
        /// </summary>
        void WaitForResponse()
        {
            // Each reply starts at index 0 of a fresh 4096-byte buffer, with a deadline
            // RequestTimeout seconds from now.
            insertPos = 0;
            received = new byte[4096];
            timeout = DateTime.Now.AddSeconds(RequestTimeout);
            while (true)
            {
                bool dataAvail;
                try
                {
                    dataAvail = client.GetStream().DataAvailable;
                }
                catch (Exception ex)
                {
                    // Any error reaching the stream is reported as a send failure rather than a
                    // timeout.
                    throw new SendFailureException(ex);
                }
                if (dataAvail)
                {
                    break;
                }
                if (DateTime.Now > timeout)
                {
                    throw new AcknowledgeTimeoutException();
                }
                Thread.Sleep(1);
            }
            ReadResponse();
        }

        /// <summary>
        /// Reads and discards single bytes until a 0x55 header arrives, which is stored as the
        /// first byte. It either returns true or throws on timeout.
        /// </summary>
        bool LocateHeader()
        {
            while (true)
            {
                if (client.GetStream().DataAvailable)
                {
                    var newValue = (byte)client.GetStream().ReadByte();
                    if (newValue == Packet.Header)
                    {
                        received[insertPos] = Packet.Header;
                        insertPos++;
                        return true;
                    }
                }
                if (DateTime.Now > timeout)
                {
                    throw new AcknowledgeTimeoutException();
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Reads until at least the header, instruction and two length bytes are stored. A single
        /// read may also pull in data bytes beyond them.
        /// </summary>
        bool LocateLength()
        {
            while (true)
            {
                if (client.GetStream().DataAvailable)
                {
                    int bytesRead = client.GetStream().Read(received, insertPos, received.Length - insertPos);
                    insertPos += bytesRead;
                }
                if (insertPos >= 4)
                {
                    return true;
                }
                if (DateTime.Now > timeout)
                {
                    throw new AcknowledgeTimeoutException();
                }
                Thread.Sleep(1);
            }
        }

        void ProcessReceived()
        {
            // DataReceived fires before the checksum test, so listeners also see replies that then
            // fail it.
            OnDataReceived(new DataEventArgs(received));
            if (!Packet.CheckChecksum(received))
            {
                throw new ChecksumFailureException();
            }
            // Dividing by 0x10 keeps the high nibble, so 0xA0 / 0x10 = 0x0A matches and 0x51 /
            // 0x10 = 0x05 does not. A reply that is not an acknowledgement stays in Received as
            // the whole packet.
            if (((int)received[PacketBytePosition.Instruction]) / 0x10 == Instructions.Groups.Acknowledge)
            {
                ReceiveAcknowledge();
            }
        }

        void ReadResponse()
        {
            if (!LocateHeader()) return;
            if (!LocateLength()) return;

            // The length is read as a signed 16-bit value, so the negative test rejects lengths
            // that do not fit. A packet larger than the 4096-byte buffer is also reported as a
            // checksum failure.
            var dataLength = ByteArray.ToInt16(received, PacketBytePosition.Length);
            // For 3 data bytes the full packet is 4 + 3 + 1 = 8 bytes.
            var packetLength = 4 + dataLength + 1;
            if (dataLength < 0 || packetLength > received.Length)
            {
                throw new ChecksumFailureException();
            }
            while (true)
            {
                if (client.GetStream().DataAvailable)
                {
                    int bytesRead = client.GetStream().Read(received, insertPos, received.Length - insertPos);
                    insertPos += bytesRead;
                }
                if (insertPos >= packetLength)
                {
                    // Trimming to the packet length drops any bytes read past the checksum, so the
                    // checksum test sees exactly one packet.
                    Array.Resize(ref received, packetLength);
                    break;
                }
                if (DateTime.Now > timeout)
                {
                    throw new AcknowledgeTimeoutException();
                }
                Thread.Sleep(1);
            }
            ProcessReceived();
        }

        void ReceiveAcknowledge()
        {
            // Error and Failure end in an exception. OK, Ask, ChecksumFailure and any other
            // acknowledgement code keep only the data bytes.
            switch (received[PacketBytePosition.Instruction])
            {
                case Instructions.Acknowledge.Error:
                    ReceiveError();
                    goto default;

                case Instructions.Acknowledge.Failure:
                    throw new DigiCentralException(Resources.CommandNotRecognised);

                case Instructions.Acknowledge.OK:
                default:
                    // With length 3, bytes 4 to 6 move to 0 to 2 and the buffer shrinks to 3
                    // bytes; a length of zero or less leaves an empty array.
                    var length = ByteArray.ToInt16(received, PacketBytePosition.Length);
                    // Move ack data to index 0
                    if (length > 0)
                    {
                        Array.Copy(received, PacketBytePosition.Data, received, 0, length);
                        Array.Resize(ref received, length);
                    }
                    else
                    {
                        received = new byte[0];
                    }
                    break;
            }
        }

        void ReceiveError()
        {
            // Every path throws. Two data bytes become a hex code in the general error, longer
            // data carries device text after two leading bytes, and shorter data gives the general
            // error with 0.
            var length = ByteArray.ToInt16(received, PacketBytePosition.Length);
            if (length == 2)
            {
                throw new DigiCentralException(string.Format(Resources.GeneralError, ByteArray.ToHexString(received, PacketBytePosition.Data, 2)));

            }
            if (length > 2)
            {
                // The first data byte is compared with two values built from the server command
                // number. The unauthorised-device exception is raised only when one of them
                // matches and the next byte is the unauthorised-device completion code.
                if ((received[PacketBytePosition.Data] == (0xD0 | ((int)(Command.CommandNumber.digiCentralServer) << 2|0x01))) ||
                    (received[PacketBytePosition.Data] == (0xD0 | ((int)(Command.CommandNumber.digiCentralServer) << 2|0x03))))
                {
                    if (received[PacketBytePosition.Data + 1] == (int)Command.Completion.UnauthorisedDevice)
                    {
                        // The text starts after the two code bytes, so its length is the data
                        // length minus 2.
                        throw new UnauthorisedDeviceException(ByteArray.ToIA5String(received, PacketBytePosition.Data + 2, length - 2));
                    }
                }
                throw new DigiCentralException(ByteArray.ToIA5String(received, PacketBytePosition.Data + 2, length - 2));
            }
            throw new DigiCentralException(string.Format(Resources.GeneralError, 0));
        }
    }
}
