using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Builds the KWP2000 (ISO 14230) request frames a direct downloader sends to a vehicle unit
    /// over the K-line, as the tachograph data downloading protocol defines them: format byte,
    /// target 0xEE (the unit), source 0xF0 (the download equipment), length, service id, data and
    /// a checksum that is the byte sum of all the bytes before it, modulo 256.
    /// </summary>
    internal static class VehicleUnitProtocol
    {
        private const byte Target = 0xEE;
        private const byte Source = 0xF0;

        /// <summary>
        /// 81 EE F0 81 E0: the one frame whose length (1) is carried in the format byte.
        /// </summary>
        public static byte[] StartCommunications()
        {
            return AddChecksum(new byte[] { 0x81, Target, Source, 0x81 });
        }

        /// <summary>
        /// Start diagnostic session 0x10 with the download session 0x81.
        /// </summary>
        public static byte[] StartDiagnostic()
        {
            return Frame(0x10, new byte[] { 0x81 });
        }

        public static byte[] StopCommunications()
        {
            return Frame(0x82, new byte[0]);
        }

        public static byte[] RequestTransferExit()
        {
            return Frame(0x37, new byte[0]);
        }

        /// <summary>
        /// Request upload 0x35: memory address 0, data format 0 and the unspecified size FF FF FF FF.
        /// </summary>
        public static byte[] RequestUpload()
        {
            return Frame(0x35, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0xFF, 0xFF });
        }

        /// <summary>
        /// Link control 0x87, verify baud rate: rate 1 is 9600, 2 is 19200, 3 is 38400, 4 is 57600
        /// and 5 is 115200 baud.
        /// </summary>
        public static byte[] VerifyBaudRate(byte rate)
        {
            return Frame(0x87, new byte[] { 0x01, 0x01, rate });
        }

        /// <summary>
        /// Link control 0x87, transition to the verified baud rate.
        /// </summary>
        public static byte[] TransitionBaudRate()
        {
            return Frame(0x87, new byte[] { 0x02 });
        }

        public static byte[] ReadDataByIdentifier(ReadDataIdentifier id)
        {
            return Frame(0x22, ByteArray.FromUInt16((ushort)id));
        }

        /// <summary>
        /// Transfer data 0x36 for one TREP, with the TREP's request data (a date, a slot or none).
        /// </summary>
        public static byte[] TransferDataRequest(byte trep, byte[] data)
        {
            return Frame(0x36, ByteArray.Concat(new byte[] { trep }, data));
        }

        /// <summary>
        /// Acknowledge sub message 0x83: the service id of the segmented reply and the sequence
        /// number of the segment received.
        /// </summary>
        public static byte[] AcknowledgeSubMessage(byte sid, ushort sequence)
        {
            return Frame(0x83, ByteArray.Concat(new byte[] { sid }, ByteArray.FromUInt16(sequence)));
        }

        private static byte[] Frame(byte sid, byte[] data)
        {
            return AddChecksum(ByteArray.Concat(new byte[] { 0x80, Target, Source, (byte)(data.Length + 1), sid }, data));
        }

        private static byte[] AddChecksum(byte[] frame)
        {
            return ByteArray.Concat(frame, new byte[] { Protocol.Packet.GetChecksum(frame) });
        }
    }
}
