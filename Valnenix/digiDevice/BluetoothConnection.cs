using System;
using System.Linq;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// A connection to a direct downloader on a Bluetooth serial port. In command mode it carries
    /// the device packets of a serial connection; once the downloader is switched to the K-line it
    /// carries KWP2000 frames to and from the vehicle unit (ExecuteVUCommand).
    /// </summary>
    internal class BluetoothConnection : SerialConnection
    {
        public BluetoothConnection(string path)
            : base(path)
        {
        }

        /// <summary>
        /// Sends a request frame to the vehicle unit and returns the message of its positive reply
        /// (service id and data, without format, addresses, length and checksum).
        /// </summary>
        public byte[] ExecuteVUCommand(byte[] data)
        {
            return ExecuteVUCommand(data, false);
        }

        /// <summary>
        /// As ExecuteVUCommand(data); with allowEmpty, a negative reply gives an empty array instead
        /// of a TachographException with the code {0x7F, service id, reason}. No reply in time throws
        /// a TachographException with the code {0xF0}.
        /// </summary>
        public byte[] ExecuteVUCommand(byte[] data, bool allowEmpty)
        {
            lock (commandLock)
            {
                Write(data);
                timeout = DateTime.Now.AddSeconds(RequestTimeout);
                try
                {
                    for (; ; )
                    {
                        int messageIndex;
                        byte[] frame = ReadFrame(out messageIndex);
                        // The K-line echoes the request before the reply.
                        if (frame.SequenceEqual(data))
                            continue;
                        OnDataReceived(new DataEventArgs(frame));
                        if (!Protocol.Packet.CheckChecksum(frame))
                            throw new ChecksumFailureException();

                        byte[] message = ByteArray.Subbyte(frame, messageIndex, frame.Length - messageIndex - 1);
                        if (message.Length >= 3 && message[0] == 0x7F)
                        {
                            // Reason 0x78: the reply is pending and comes within a new timeout.
                            if (message[2] == 0x78)
                            {
                                timeout = DateTime.Now.AddSeconds(RequestTimeout);
                                continue;
                            }
                            if (allowEmpty)
                                return new byte[0];
                            byte[] errorCode = ByteArray.Subbyte(message, 0, 3);
                            throw new TachographException(string.Format(Properties.Resources.GeneralError, ByteArray.ToHexString(errorCode)), errorCode);
                        }
                        return message;
                    }
                }
                catch (TimeoutException)
                {
                    throw new TachographException(Properties.Resources.AcknowledgeTimeout, TachographException.TimeoutErrorCode);
                }
            }
        }

        /// <summary>
        /// Reads one frame: the format byte (addressing mode in bits 7-6, length in bits 5-0), the
        /// target and source when addressed, a length byte when the format holds none, the message
        /// and the checksum.
        /// </summary>
        private byte[] ReadFrame(out int messageIndex)
        {
            byte[] format = new byte[1];
            Read(format, 0, 1);
            int length = format[0] & 0x3F;
            byte[] header = new byte[((format[0] & 0xC0) == 0 ? 0 : 2) + (length == 0 ? 1 : 0)];
            Read(header, 0, header.Length);
            if (length == 0)
                length = header[header.Length - 1];
            byte[] body = new byte[length + 1];
            Read(body, 0, body.Length);
            messageIndex = 1 + header.Length;
            return ByteArray.Concat(format, header, body);
        }
    }
}
