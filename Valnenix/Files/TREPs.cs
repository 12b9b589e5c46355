using System;
using System.Collections.Generic;
using Valnenix.System;

namespace Valnenix.Files
{
    /// <summary>
    /// One TREP of a vehicle-unit download: how many blocks of it the file holds and where the
    /// first one starts.
    /// </summary>
    public class TREP
    {
        internal TREP(byte trep, int offset)
        {
            Trep = trep;
            Offset = offset;
        }

        public byte Trep { get; private set; }
        /// <summary>
        /// The number of blocks of this TREP (one per day for the activities TREP).
        /// </summary>
        public ushort Occurrences { get; internal set; }
        /// <summary>
        /// The file offset of the first block (its 0x76 byte).
        /// </summary>
        public int Offset { get; private set; }
    }

    /// <summary>
    /// The TREPs a vehicle-unit download holds, in the order they first occur.
    /// </summary>
    public class TREPs
    {
        private readonly List<TREP> treps = new List<TREP>();

        internal TREPs(List<TREPBlock> blocks)
        {
            foreach (var block in blocks)
            {
                var trep = treps.Find(t => t.Trep == block.Trep);
                if (trep == null)
                {
                    trep = new TREP(block.Trep, block.Offset);
                    treps.Add(trep);
                }
                trep.Occurrences++;
            }
        }

        public int Count { get { return treps.Count; } }

        public bool Contains(int trep)
        {
            return treps.Exists(t => t.Trep == trep);
        }

        /// <summary>
        /// Gets the TREP of the given number; null when the file holds none.
        /// </summary>
        public TREP this[int trep]
        {
            get { return treps.Find(t => t.Trep == trep); }
        }

        /// <summary>
        /// The TREP numbers, one byte each, in file order.
        /// </summary>
        public byte[] GetTREPsIncluded()
        {
            return treps.ConvertAll(t => t.Trep).ToArray();
        }

        /// <summary>
        /// The file offset of each TREP's first block, four bytes big-endian each, in the order of
        /// GetTREPsIncluded; at most eight, the room the device file header has for them.
        /// </summary>
        public byte[] GetTREPSOffsets()
        {
            var offsets = new ByteArray(0);
            for (int i = 0; i < treps.Count && i < 8; i++)
                offsets.Append(ByteArray.FromUInt32((uint)treps[i].Offset));
            return offsets.ToBytes();
        }
    }

    /// <summary>
    /// One block of a vehicle-unit download as laid out in Annex 1B (generation 1) and Annex 1C
    /// (generation 2) Appendix 7: 0x76, the TREP, the data and the signature.
    /// </summary>
    internal class TREPBlock
    {
        /// <summary>
        /// The extended speed TREPs that DirectDownloader requests from Continental units. Their
        /// layout is the manufacturer's, so such a block runs to the next one or to the file end.
        /// </summary>
        private static readonly byte[] specialTreps = { 0x12, 0x19 };

        public byte Trep;
        /// <summary>Offset of the 0x76 byte.</summary>
        public int Offset;
        /// <summary>Offset of the data after 0x76 and the TREP.</summary>
        public int DataOffset;
        /// <summary>Length of the data, signature included.</summary>
        public int Length;
        /// <summary>Offset and length of the signature; 0 length for a special block.</summary>
        public int SignatureOffset;
        public int SignatureLength;
        /// <summary>Offset where the signed data starts (the Overview leaves out its certificates).</summary>
        public int SignedOffset;

        public bool IsGeneration2 { get { return Trep >= 0x21 && Trep <= 0x35; } }

        public static bool IsStandard(byte trep)
        {
            return (trep >= 0x01 && trep <= 0x05) || (trep >= 0x21 && trep <= 0x25) || (trep >= 0x31 && trep <= 0x35);
        }

        /// <summary>
        /// Splits a vehicle-unit download into its blocks; throws FormatException for an unknown
        /// TREP or a block that does not fit the file.
        /// </summary>
        public static List<TREPBlock> ReadAll(byte[] data)
        {
            var blocks = new List<TREPBlock>();
            int position = 0;
            while (position < data.Length)
            {
                if (data.Length - position < 2 || data[position] != 0x76)
                    throw new FormatException(string.Format("No TREP block at offset {0}.", position));
                var block = new TREPBlock { Trep = data[position + 1], Offset = position, DataOffset = position + 2 };
                int p = block.DataOffset;
                if (IsStandard(block.Trep))
                {
                    block.SignedOffset = p;
                    int length;
                    if (block.IsGeneration2)
                    {
                        length = ReadRecordArrays(data, p, block);
                    }
                    else
                    {
                        length = GetGeneration1Length(data, p, block.Trep);
                        // Generation 1 signatures are 128-byte RSA signatures; the Overview's
                        // covers the data after the two certificates.
                        block.SignatureOffset = p + length;
                        block.SignatureLength = 128;
                        if (block.Trep == 0x01)
                            block.SignedOffset = p + 388;
                        length += 128;
                    }
                    if (p + length > data.Length)
                        throw new FormatException(string.Format("TREP {0:X2} at offset {1} is truncated.", block.Trep, position));
                    block.Length = length;
                }
                else if (Array.IndexOf(specialTreps, block.Trep) >= 0)
                {
                    int end = p;
                    while (end < data.Length && !(data[end] == 0x76 && end + 1 < data.Length && Array.IndexOf(specialTreps, data[end + 1]) >= 0))
                        end++;
                    block.Length = end - p;
                }
                else
                {
                    throw new FormatException(string.Format("Unknown TREP {0:X2} at offset {1}.", block.Trep, position));
                }
                blocks.Add(block);
                position = block.DataOffset + block.Length;
            }
            if (blocks.Count == 0)
                throw new FormatException("The file holds no TREP block.");
            return blocks;
        }

        /// <summary>
        /// The length of a generation 1 TREP's data before its signature, from the record counts
        /// it carries (Annex 1B Appendix 7, 2.2.6).
        /// </summary>
        private static int GetGeneration1Length(byte[] data, int p, byte trep)
        {
            int n;
            switch (trep)
            {
                case 0x01:
                    // Certificates (2 x 194), VIN (17), VehicleRegistrationIdentification (15),
                    // CurrentDateTime (4), VuDownloadablePeriod (8), CardSlotsStatus (1),
                    // VuDownloadActivityData (58); then company locks (98 each) and controls (31 each).
                    n = 491;
                    n += 1 + data[p + n] * 98;
                    n += 1 + data[p + n] * 31;
                    return n;
                case 0x02:
                    // Date of day (4), OdometerValueMidnight (3), card insertions and withdrawals
                    // (129 each), activity changes (2 each), places (28 each), specific conditions
                    // (5 each).
                    n = 7;
                    n += 2 + ByteArray.ToUInt16(data, p + n) * 129;
                    n += 2 + ByteArray.ToUInt16(data, p + n) * 2;
                    n += 1 + data[p + n] * 28;
                    n += 2 + ByteArray.ToUInt16(data, p + n) * 5;
                    return n;
                case 0x03:
                    // Faults (82 each), events (83 each), overspeeding control data (9),
                    // overspeeding events (31 each), time adjustments (98 each).
                    n = 1 + data[p] * 82;
                    n += 1 + data[p + n] * 83;
                    n += 9;
                    n += 1 + data[p + n] * 31;
                    n += 1 + data[p + n] * 98;
                    return n;
                case 0x04:
                    // Speed blocks of one minute (64 each).
                    return 2 + ByteArray.ToUInt16(data, p) * 64;
                default:
                    // VuIdentification (116), SensorPaired (20), calibrations (167 each).
                    n = 136;
                    n += 1 + data[p + n] * 167;
                    return n;
            }
        }

        /// <summary>
        /// Reads generation 2 record arrays (recordType, recordSize, noOfRecords, records) up to and
        /// including the SignatureRecordArray; returns the length read.
        /// </summary>
        private static int ReadRecordArrays(byte[] data, int p, TREPBlock block)
        {
            int n = 0;
            for (;;)
            {
                byte recordType = data[p + n];
                int size = ByteArray.ToUInt16(data, p + n + 1) * ByteArray.ToUInt16(data, p + n + 3);
                if (recordType == 0x08)
                {
                    block.SignatureOffset = p + n + 5;
                    block.SignatureLength = size;
                    return n + 5 + size;
                }
                // The Overview's signature leaves out its certificate record arrays.
                if (recordType == 0x04 || recordType == 0x0F)
                    block.SignedOffset = p + n + 5 + size;
                n += 5 + size;
                if (p + n >= data.Length)
                    throw new FormatException(string.Format("TREP {0:X2} at offset {1} has no signature.", block.Trep, block.Offset));
            }
        }

        /// <summary>
        /// Returns the offset of the first record of a generation 2 record array; -1 when the block
        /// holds none.
        /// </summary>
        public int FindRecord(byte[] data, byte recordType)
        {
            int p = DataOffset;
            while (p < SignatureOffset)
            {
                int size = ByteArray.ToUInt16(data, p + 1) * ByteArray.ToUInt16(data, p + 3);
                if (data[p] == recordType && size > 0)
                    return p + 5;
                p += 5 + size;
            }
            return -1;
        }
    }
}
