using Valnenix.System;
using ObveRix.Utilities;

namespace digiCentral
{
    /// <summary>
    /// Contains the instruction codes of the device protocol and builds the reply packets sent to devices.
    /// </summary>
    internal class Protocol
    {
        #region Replies
        public static byte[] Acknowledge()
        {
            return Acknowledge(new byte[]{});
        }

        public static byte[] Acknowledge(byte[] data)
        {
            return new Instruction(digiCentral.Protocol.Instructions.Acknowledge.OK, data).ToBytes();
        }

        public static byte[] AcknowledgeChecksumFailure(byte checksum)
        {
            return new Instruction(digiCentral.Protocol.Instructions.Acknowledge.ChecksumFailure, new byte[]{checksum}).ToBytes();
        }

        public static byte[] AcknowledgeError(byte instruction, byte errorCode)
        {
            return AcknowledgeError(instruction, errorCode, "");
        }

        public static byte[] AcknowledgeError(byte instruction, string error)
        {
            return AcknowledgeError(instruction, 0, error);
        }

        /// <summary>
        /// Error payload layout: the failing instruction byte, then the error code, then at most
        /// 250 IA5 characters of text.
        /// </summary>
        public static byte[] AcknowledgeError(byte instruction, byte errorCode, string error)
        {
            ByteArray data = new ByteArray(2);
            data[0] = instruction;
            data[1] = errorCode;
            // The text is capped at 250 characters so the error reply stays small, well under the
            // 65535-byte length limit.
            data.Append(ByteArray.FromIA5String(MyExtensions.Left(error, 250)));
            return new Instruction(digiCentral.Protocol.Instructions.Acknowledge.Error, data.ToBytes()).ToBytes();
        }

        public static byte[] AcknowledgeFailure()
        {
            return new Instruction(digiCentral.Protocol.Instructions.Acknowledge.Failure).ToBytes();
        }

        public static byte[] Ask()
        {
            return new Instruction(digiCentral.Protocol.Instructions.Acknowledge.Ask).ToBytes();
        }

        public static byte[] CardOpen()
        {
            return new Instruction(digiCentral.Protocol.Instructions.Card.Open).ToBytes();
        }

        public static byte[] CardCommand(byte[] data)
        {
            return new Instruction(digiCentral.Protocol.Instructions.Card.Command, data).ToBytes();
        }

        public static byte[] CardClose()
        {
            return new Instruction(digiCentral.Protocol.Instructions.Card.Close).ToBytes();
        }

        /// <summary>
        /// The key is sent as IA5 (ASCII) bytes. This method and CardShare differ only in the
        /// instruction code.
        /// </summary>
        public static byte[] CardBroadcast(string key)
        {
            return new Instruction(digiCentral.Protocol.Instructions.Card.Broadcast, ByteArray.FromIA5String(key)).ToBytes();
        }

        public static byte[] CardShare(string key)
        {
            return new Instruction(digiCentral.Protocol.Instructions.Card.Share, ByteArray.FromIA5String(key)).ToBytes();
        }
        #endregion

        #region Protocol definitions

        // Description of a protocol message
        //
        // Header
        //    Each instruction must start with the header byte. This indentifies
        //    the message as being a valid protocol message.
        //    Value: 0x55
        //    Size:  1 byte
        //
        // Instruction
        //    Each instruction contains an instruction code that uniquely identifies
        //    the instruction.
        //    Size:  1 byte
        //
        // Payload length
        //    Optional payload length that identifies the number of bytes to follow the
        //    payload length bytes.
        //    Size:  2 bytes
        //
        // Payload
        //    If the payload is required, the length field should be used to identify
        //    the amount of data in the payload.
        //    Size:  up to 65535 bytes
        //
        // Checksum
        //    The checksum of the instruction.
        //    Size:  1 byte

        /// <summary>
        /// Identifies the positions for the different parts of a protocol packet.
        /// </summary>
        public static class PacketBytePosition
        {
            /// <summary>
            /// Identifies the position of the header in a protocol packet.
            /// </summary>
            public const int Header = 0;

            /// <summary>
            /// Identifies the position of the instruction in a protocol packet.
            /// </summary>
            public const int Instruction = 1;   // 1 byte

            /// <summary>
            /// Identifies the position of the length in a protocol packet.
            /// </summary>
            public const int Length = 2;    // 2 bytes

            /// <summary>
            /// Identifies the position of the data in a protocol packet.
            /// </summary>
            public const int Data = 4;
        }

        /// <summary>
        /// Contains an instruction packet that can be sent to a protocol enabled device.
        /// </summary>
        public sealed class Instruction
        {
        #region Private members

            private byte[] instruction;

        #endregion

        #region Constructors

            /// <summary>
            /// Initializes a new instance of the Instruction class containing the specified command.
            /// </summary>
            /// <param name="command">The command byte of the instruction.</param>
            public Instruction(byte command)
            {
                // The length bytes stay zero, which means an empty payload. The checksum is
                // computed while the last byte is still 0, so it equals the sum of the other
                // bytes.
                instruction = new byte[5];                  // header, command, empty length and checksum
                instruction[Protocol.PacketBytePosition.Header] = Protocol.Packet.Header;
                instruction[Protocol.PacketBytePosition.Instruction] = command;
                instruction[instruction.Length - 1] = Protocol.Packet.GetChecksum(instruction);
            }

            /// <summary>
            /// Initializes a new instance of the Instruction class containing the specified command and associated data.
            /// </summary>
            /// <param name="command">The command byte of the instruction.</param>
            /// <param name="data">The data associated with the instruction.</param>
            public Instruction(byte command, byte[] data)
            {
                // A payload over 65535 bytes would wrap when cast to ushort and break the length
                // field. The byte order of the length follows ByteArray.FromUInt16.
                byte[] length = ByteArray.FromUInt16((ushort)data.Length);
                // Total size is payload + 5. For example, a 3-byte payload gives an 8-byte packet:
                // header, command, 2 length bytes, 3 data bytes and the checksum.
                instruction = new byte[data.Length + 4 + 1];        // data + header, command, length and checksum
                instruction[Protocol.PacketBytePosition.Header] = Protocol.Packet.Header;
                instruction[Protocol.PacketBytePosition.Instruction] = command;
                length.CopyTo(instruction, Protocol.PacketBytePosition.Length);
                data.CopyTo(instruction, Protocol.PacketBytePosition.Data);
                // The checksum covers every byte, including the trailing slot that is still 0, so
                // it is effectively the sum of all preceding bytes.
                instruction[instruction.Length - 1] = Protocol.Packet.GetChecksum(instruction);
            }

        #endregion

        #region Public methods

            /// <summary>
            /// Returns the internal array itself, so changing the result changes this instruction.
            /// </summary>
            public byte[] ToBytes()
            {
                return instruction;
            }
        #endregion
        }

        /// <summary>
        /// Contains a collection of methods that are used to calculate the checksum of an instruction packet.
        /// </summary>
        public static class Packet
        {


        #region Methods

            /// <summary>
            /// Generates the checksum of an instruction.
            /// </summary>
            /// <param name="buffer">The data for the checksum calculation.</param>
            /// <returns>The checksum.</returns>
            public static byte GetChecksum(byte[] buffer)
            {
                // The checksum is the byte-wise sum modulo 256. For example, bytes 0x55, 0xa0,
                // 0x00, 0x00 sum to 0xf5.
                int result = 0;
                foreach (byte b in buffer)
                {
                    result = (result + b) % 256;
                }
                return (byte)result;
            }

            /// <summary>
            /// Determines whether the calculated checksum equals the specified checksum.
            /// </summary>
            /// <param name="packet">A packet one with a checksum as the last byte to validate against</param>
            /// <returns>True or false</returns>
            public static bool CheckChecksum(byte[] packet)
            {
                // Throws for an empty packet, because the length would be -1. A one-byte packet is
                // valid only if its single byte is 0.
                byte[] buffer = new byte[packet.Length - 1];
                System.Array.Copy(packet, buffer, packet.Length - 1);
                return (packet[packet.Length - 1] == GetChecksum(buffer));
            }

        #endregion

            #region Protocol constants

            /// <summary>
            /// Gets or sets the instruction packet header byte.
            /// </summary>
            public static byte Header = 0x55;

            /// <summary>
            /// Header variants for each PacketEncoding; only Header is used by Instruction.
            /// </summary>
            public static byte HeaderRaw8bit = 0x55;
            public static byte HeaderASCIIHex = 0x35;
            public static byte HeaderBase64 = 0x56;

        #endregion
        }

        /// <summary>
        /// These numeric values may be compared with or stored as protocol bytes, so existing
        /// values should not be renumbered.
        /// </summary>
        public enum PacketEncoding
        {
            Raw8bit = 0,
            ASCIIHex = 1,
            Base64 = 2
        
        }

        public enum PacketEncryption
        {
            None = 0,
            StreamCipher = 1,
            AES_256_CTR = 2
        }

        /// <summary>
        /// Protocol Instructions
        /// </summary>
        public static class Instructions
        {
            

            /// <summary>
            /// Instruction Groups
            /// </summary>
            public static class Groups
            {
                /// <summary>
                /// Each group value matches the high nibble of its instruction codes. For example,
                /// Card is 0x04 and its codes are 0x4_. FILE codes use 0xf_.
                /// </summary>
                public const byte Clock = 0x00;
                public const byte Task = 0x01;
                public const byte Message = 0x03;
                public const byte Card = 0x04;
                public const byte Tachograph = 0x07;
                public const byte SplitFile = 0x08;
                public const byte Acknowledge = 0x0a;
                public const byte Device = 0x0d;
                public const byte File = 0x0f;
            }
            /// <summary>
            /// Instruction CLOCK:x:
            /// </summary>
            public static class Clock {
                public const byte Set = 0x05;
            }

            /// <summary>
            /// Instruction TASK:x:
            /// </summary>
            public static class Task
            {
                public const byte Read = 0x10;
                public const byte Delivered = 0x1a;
                public const byte Response = 0x15;
                public const byte Check = 0x1c;
                public const byte UpgradeDelivered = 0x1f;
                public const byte GetCommand = 0x16;
                public const byte CommandResponse = 0x12;
            }

            /// <summary>
            /// Instruction MESSAGE:x:
            /// </summary>
            public static class Message
            {
                public const byte Hello = 0x33;
                public const byte GetMessage = 0x36;
                public const byte SentMessage = 0x35;
                public const byte Read = 0x3a;
                public const byte Delete = 0x3d;
            }

            /// <summary>
            /// Instruction CARD_x
            /// </summary>
            public static class Card
            {
                public const byte Open = 0x40;
                public const byte Available = 0x44;
                public const byte Share = 0x45;
                public const byte Broadcast = 0x4b;
                public const byte Command = 0x4c;
                public const byte Close = 0x4f;
                public const byte Error = 0x4e;
            }

            /// <summary>
            /// Instruction TACHO:x
            /// </summary>
            public static class Tachograph {
                public const byte CAN = 0x71;
                public const byte Registration = 0x75;
                public const byte Driver = 0x7d;
                public const byte Network = 0x7e;
            }

            /// <summary>
            /// Instruction SPLIT:x
            /// </summary>
            public static class SplitFile
            {
                public const byte Create = 0x8c;
                public const byte Read = 0x8a;
                public const byte Write = 0x8d;
                public const byte Info = 0x8e;
                public const byte Complete = 0x8b;
                public const byte SecureRead = 0x80;
                public const byte SecureWrite = 0x83;
            }

            /// <summary>
            /// Instruction FILE:x
            /// </summary>
            public static class File
            {
                public const byte Create = 0xfc;
                public const byte Read = 0xfa;
                public const byte Write = 0xfd;
                public const byte Info = 0xfe;
            }

            /// <summary>
            /// Instruction ACK_x
            /// </summary>
            public static class Acknowledge
            {
                public const byte OK = 0xa0;
                public const byte Ask = 0xaa;
                public const byte BatteryLow = 0xab;
                public const byte ChecksumFailure = 0xac;
                public const byte Error = 0xae;
                public const byte Failure = 0xaf;
            }

            /// <summary>
            /// Instruction DEVICE:x;
            /// </summary>
            public static class Device
            {
                public const byte AssemblyVersions = 0xd0;
                public const byte Hi = 0xd1;
                public const byte Hello = 0xd3;
                public const byte Authenticate = 0xd4;
                public const byte DataLog = 0xd7;
                public const byte Upgrade = 0xd9;
                public const byte Date = 0xda;
                public const byte Blacklist = 0xdb;
                public const byte Connections = 0xdc;
                public const byte Encryption = 0xde;
                public const byte LogFilter = 0xdf;
            }
        }
        #endregion
    }
}
