using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace digiCentral.Tests.Files
{
    /// <summary>
    /// Builds small tachograph download files in the layouts of Annex 1B/1C (invented holders).
    /// </summary>
    internal static class TachographFileBuilder
    {
        public static readonly DateTime Day = new DateTime(2026, 3, 2, 0, 0, 0, DateTimeKind.Utc);

        public static byte[] Bytes(params object[] parts)
        {
            var bytes = new List<byte>();
            foreach (var part in parts)
            {
                if (part is byte[] array) bytes.AddRange(array);
                else if (part is DateTime time) bytes.AddRange(UInt((uint)(time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds, 4));
                else bytes.Add(Convert.ToByte(part));
            }
            return bytes.ToArray();
        }

        public static byte[] UInt(uint value, int length)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(value >> (8 * (length - 1 - i)))).ToArray();
        }

        public static byte[] Zeros(int length) => new byte[length];

        /// <summary>IA5 text padded with spaces.</summary>
        public static byte[] Ia5(string text, int length) => Encoding.ASCII.GetBytes(text.PadRight(length));

        /// <summary>A Name: code page 1 (Latin-1) and 35 characters.</summary>
        public static byte[] Name(string text) => Bytes((byte)1, Encoding.GetEncoding("iso-8859-1").GetBytes(text.PadRight(35)));

        /// <summary>A card EF: FID, type (0 data, 1 signature), length, data.</summary>
        public static byte[] Ef(ushort fid, byte type, byte[] data) => Bytes(UInt(fid, 2), type, UInt((uint)data.Length, 2), data);

        /// <summary>A signed generation 1 EF: the data tag and a 128-byte signature tag.</summary>
        public static byte[] SignedEf(ushort fid, byte[] data) => Bytes(Ef(fid, 0, data), Ef(fid, 1, Zeros(128)));

        /// <summary>CardIdentification (65): member state, card number, authority, issue, validity, expiry.</summary>
        public static byte[] CardIdentification(string cardNumber) =>
            Bytes((byte)0x0F, Ia5(cardNumber, 16), Name("Test Authority"), Day.AddYears(-1), Day.AddYears(-1), Day.AddYears(4));

        /// <summary>
        /// A generation 1 card download: Application_Identification, Identification and, for a
        /// driver card, Driving_Licence_Info, then Driver_Activity_Data with one day.
        /// </summary>
        public static byte[] Card(byte cardType, byte[] identification, string licenceNumber = null)
        {
            var file = Bytes(SignedEf(0x0501, Bytes(cardType, Zeros(9))), SignedEf(0x0520, identification));
            if (licenceNumber != null)
                file = Bytes(file, SignedEf(0x0521, Bytes(Name("Licence Office"), (byte)0x0F, Ia5(licenceNumber, 16))));
            // Oldest and newest pointers at 0, one record: previous and own length, date, counter.
            var activity = Bytes(UInt(0, 2), UInt(0, 2), UInt(0, 2), UInt(14, 2), Day, UInt(1, 2), UInt(0, 2), Zeros(20));
            return Bytes(file, SignedEf(0x0504, activity));
        }

        /// <summary>A generation 1 Overview TREP with no company lock and no control.</summary>
        public static byte[] OverviewG1(string registration, DateTime now) =>
            Bytes(0x76, 0x01, Zeros(388), Ia5("VINTEST0000000001", 17), (byte)0x0F, Bytes((byte)1, Ia5(registration, 13)), now,
                Day.AddDays(-30), now, (byte)0, now.AddDays(-7), Zeros(54), (byte)0, (byte)0, Zeros(128));

        /// <summary>A generation 1 Activities TREP of one day with no record.</summary>
        public static byte[] ActivitiesG1(DateTime day) =>
            Bytes(0x76, 0x02, day, Zeros(3), UInt(0, 2), UInt(0, 2), (byte)0, UInt(0, 2), Zeros(128));

        /// <summary>A generation 2 record array: recordType, recordSize, noOfRecords, records.</summary>
        public static byte[] RecordArray(byte recordType, int size, params byte[][] records) =>
            Bytes(recordType, UInt((uint)size, 2), UInt((uint)records.Length, 2), Bytes(records));

        /// <summary>
        /// A generation 2 Overview TREP; the signature covers the record arrays after the
        /// certificates (64 zero bytes without a signer).
        /// </summary>
        public static byte[] OverviewG2(string registration, DateTime now, DateTime lastDownload,
            byte[] memberStateCertificate = null, byte[] vuCertificate = null, Func<byte[], byte[]> sign = null)
        {
            var certificates = Bytes(Certificates(0x04, memberStateCertificate), Certificates(0x0F, vuCertificate));
            var signed = Bytes(RecordArray(0x0A, 17, Ia5("VINTEST0000000002", 17)),
                RecordArray(0x0B, 14, Bytes((byte)1, Ia5(registration, 13))), RecordArray(0x03, 4, Bytes(now)),
                RecordArray(0x13, 8, Bytes(Day.AddDays(-30), now)), RecordArray(0x02, 1, new byte[1]),
                RecordArray(0x14, 59, Bytes(lastDownload, Zeros(55))), RecordArray(0x10, 0), RecordArray(0x11, 0));
            var signature = sign == null ? Zeros(64) : sign(signed);
            return Bytes(0x76, 0x21, certificates, signed, RecordArray(0x08, signature.Length, signature));
        }

        private static byte[] Certificates(byte recordType, byte[] certificate) =>
            certificate == null ? RecordArray(recordType, 0) : RecordArray(recordType, certificate.Length, certificate);

        /// <summary>A BER-TLV element with a one- or two-byte tag.</summary>
        public static byte[] Tlv(int tag, params byte[][] value)
        {
            var content = Bytes(value);
            var length = content.Length < 0x80 ? Bytes((byte)content.Length) : content.Length < 0x100 ? Bytes(0x81, (byte)content.Length) : Bytes(0x82, UInt((uint)content.Length, 2));
            return Bytes(tag > 0xFF ? UInt((uint)tag, 2) : Bytes((byte)tag), length, content);
        }

        /// <summary>
        /// A brainpoolP256r1 ECC certificate of Annex 1C Appendix 11 for a public point, signed by
        /// the issuer's signer function.
        /// </summary>
        public static byte[] EccCertificate(byte[] authorityReference, byte[] holderReference, byte[] publicPoint, Func<byte[], byte[]> issuerSign)
        {
            var body = Tlv(0x7F4E, Tlv(0x5F29, Bytes(0)), Tlv(0x42, authorityReference), Tlv(0x5F4C, Zeros(7)),
                Tlv(0x7F49, Tlv(0x06, Bytes(0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x07)), Tlv(0x86, publicPoint)),
                Tlv(0x5F20, holderReference), Tlv(0x5F25, Bytes(Day.AddYears(-1))), Tlv(0x5F24, Bytes(Day.AddYears(4))));
            return Tlv(0x7F21, body, Tlv(0x5F37, issuerSign(body)));
        }
    }
}
