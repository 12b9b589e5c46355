/*
 * Holds a private byte buffer and offers static helpers that turn numbers, text, hex and dates
 * into byte arrays and back; the instance readers just call the static ones on the buffer. Every
 * multi-byte value puts the most significant byte first, except in the two LittleEndian helpers.
 * The readers do no bounds checks of their own, so an index or length past the end surfaces as the
 * runtime's index or argument exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Valnenix.System
{
    /// <summary>
    /// Growable byte buffer with big-endian readers and writers for the digiPlatform protocol and
    /// tachograph data.
    /// </summary>
    public class ByteArray
    {
        /// <summary>
        /// The array constructor and ToBytes both copy, so callers never share this array. The
        /// indexer and SetRange still write into it directly.
        /// </summary>
        private byte[] data;

        public ByteArray(int length)
        {
            data = new byte[length];
        }

        public ByteArray(byte value, int length)
        {
            data = new byte[length];
            for (int i = 0; i < length; i++)
                data[i] = value;
        }

        public ByteArray(byte[] data)
        {
            this.data = (byte[])data.Clone();
        }

        public byte this[int index]
        {
            get { return data[index]; }
            set { data[index] = value; }
        }

        public int Length => data.Length;

        public void Append(byte[] value)
        {
            Append(value, value.Length);
        }

        /// <summary>
        /// Appends the first length bytes of value.
        /// </summary>
        public void Append(byte[] value, int length)
        {
            // Each append reallocates the buffer to its exact new size, so many small appends each
            // copy the whole buffer.
            int start = data.Length;
            Array.Resize(ref data, start + length);
            Array.Copy(value, 0, data, start, length);
        }

        public void SetRange(int index, byte[] value)
        {
            // Overwrites in place and never grows the buffer, so value must fit between index and
            // the end.
            Array.Copy(value, 0, data, index, value.Length);
        }

        /// <summary>
        /// Writes at most length bytes of value from index.
        /// </summary>
        public void SetRange(int index, int length, byte[] value)
        {
            // Bytes beyond a shorter value are left as they were. With length 8 and a 5-byte
            // value, 5 bytes are written and the other 3 are kept.
            Array.Copy(value, 0, data, index, Math.Min(length, value.Length));
        }

        public byte[] Subbyte(int index, int length) => Subbyte(data, index, length);

        public byte[] ToBytes() => (byte[])data.Clone();

        public string ToIA5String(int index, int length) => ToIA5String(data, index, length);

        public string ToString(int index, int length) => ToString(data, index, length);

        public uint ToUInt32(int index, int length) => ToUInt32(data, index, length);

        #region static writers

        public static byte[] Concat(params byte[][] arrays)
        {
            var result = new List<byte>();
            // Null arrays are skipped, so Concat(a, null, b) gives a followed by b, and no input
            // gives an empty array.
            foreach (var array in arrays)
                if (array != null)
                    result.AddRange(array);
            return result.ToArray();
        }

        public static byte[] Subbyte(byte[] data, int index, int length)
        {
            var result = new byte[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        public static byte[] FromHexString(string hex)
        {
            // Spaces and dashes are removed first, so "0A-1B 2C" and "0A1B2C" both give three
            // bytes. With an odd number of digits, halving the length drops the last digit.
            hex = hex.Replace(" ", "").Replace("-", "");
            var result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return result;
        }

        public static byte[] FromIA5String(string text)
        {
            var result = new byte[text.Length];
            // A character up to 0xFF keeps its code as the byte; anything above becomes '?'.
            for (int i = 0; i < text.Length; i++)
                result[i] = text[i] < 0x100 ? (byte)text[i] : (byte)'?';
            return result;
        }

        public static byte[] FromTimeReal(TimeReal value) => FromUInt32(value.Seconds);

        public static byte[] FromUInt16(ushort value) => new byte[] { (byte)(value >> 8), (byte)value };

        /// <summary>
        /// Only the low three bytes are written, so 0x01020304 gives 02 03 04.
        /// </summary>
        public static byte[] FromUInt24(uint value) => new byte[] { (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        public static byte[] FromUInt32(uint value) => new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        public static byte[] FromLittleEndianUInt16(ushort value) => new byte[] { (byte)value, (byte)(value >> 8) };

        #endregion

        #region static readers

        public static string ToHexString(byte[] data) => ToHexString(data, 0, data.Length, "");

        public static string ToHexString(byte[] data, string separator) => ToHexString(data, 0, data.Length, separator);

        public static string ToHexString(byte[] data, int index, int length) => ToHexString(data, index, length, "");

        public static string ToHexString(byte[] data, int index, int length, string separator)
        {
            var text = new StringBuilder();
            for (int i = index; i < index + length; i++)
            {
                // The separator goes only between bytes: {0x0A, 0xFF} with "-" gives "0A-FF".
                if (i > index)
                    text.Append(separator);
                text.Append(data[i].ToString("X2"));
            }
            return text.ToString();
        }

        public static string ToIA5String(byte[] data) => ToIA5String(data, 0, data.Length);

        /// <summary>
        /// Reads IA5 (ASCII) text, stopping at the first NUL.
        /// </summary>
        public static string ToIA5String(byte[] data, int index, int length)
        {
            var text = new StringBuilder(length);
            // Stops at the first zero byte or after length bytes, whichever comes first. Each byte
            // becomes the char with the same code.
            for (int i = index; i < index + length && data[i] != 0; i++)
                text.Append((char)data[i]);
            return text.ToString();
        }

        /// <summary>
        /// Reads a tachograph string: the first byte is the code page (ISO/IEC 8859 part number),
        /// the rest is the text, read up to the first NUL.
        /// </summary>
        public static string ToString(byte[] data, int index, int length)
        {
            if (length <= 0)
                return string.Empty;
            // The text starts one byte after the code page byte. With index 0, length 5 and bytes
            // 01 41 42 00 43, end stops at 3 and two bytes are decoded. A length of 1 gives an
            // empty string.
            int end = index + 1;
            while (end < index + length && data[end] != 0)
                end++;
            return GetCodePageEncoding(data[index]).GetString(data, index + 1, end - index - 1);
        }

        public static short ToInt16(byte[] data, int index) => (short)ToUInt16(data, index);

        public static byte ToUInt8(byte[] data, int index) => data[index];

        public static ushort ToUInt16(byte[] data, int index) => (ushort)(data[index] << 8 | data[index + 1]);

        public static uint ToUInt24(byte[] data, int index) => ToUInt32(data, index, 3);

        public static uint ToUInt32(byte[] data, int index) => ToUInt32(data, index, 4);

        /// <summary>
        /// Reads length bytes (1 to 4) as one big-endian number.
        /// </summary>
        public static uint ToUInt32(byte[] data, int index, int length)
        {
            uint value = 0;
            // Each byte shifts the total left by 8, so 01 02 03 gives 0x010203. A length of 0
            // gives 0, and beyond 4 the leading bytes are shifted out.
            for (int i = index; i < index + length; i++)
                value = value << 8 | data[i];
            return value;
        }

        public static ushort ToLittleEndianUInt16(byte[] data, int index) => (ushort)(data[index + 1] << 8 | data[index]);

        public static TimeReal ToTimeReal(byte[] data, int index) => new TimeReal(ToUInt32(data, index));

        /// <summary>
        /// FMS date of three bytes: month, day in quarters, years since 1985; MinValue when not set.
        /// </summary>
        public static DateTime ToFMSDate(byte[] data, int index)
        {
            // The day byte counts quarter days and the integer division drops the remainder, so 61
            // gives day 15. A zero month or day yields MinValue.
            return MakeDate(1985 + data[index + 2], data[index], data[index + 1] / 4, 0, 0, 0);
        }

        /// <summary>
        /// FMS date and time of six bytes: seconds in quarters, minutes, hours, month, day in
        /// quarters, years since 1985; MinValue when not set.
        /// </summary>
        public static DateTime ToFMSDateTime(byte[] data, int index)
        {
            // Seconds also come in quarters. Hour and minute are taken as they are, and MakeDate
            // rejects values over 23 and 59.
            return MakeDate(1985 + data[index + 5], data[index + 3], data[index + 4] / 4, data[index + 2], data[index + 1], data[index] / 4);
        }

        #endregion

        internal static Encoding GetCodePageEncoding(byte codePage)
        {
            try
            {
                // Part n maps to code page 28590 + n, so part 2 gives 28592. Part 12 and values
                // outside 1 to 16 fall through to the default.
                if (codePage >= 1 && codePage <= 16 && codePage != 12)
                    return Encoding.GetEncoding(28590 + codePage);
            }
            catch (NotSupportedException) { }
            catch (ArgumentException) { }
            // Also returned when the platform cannot supply the wanted encoding, because both
            // exceptions are swallowed above.
            return Encoding.GetEncoding(28591);
        }

        private static DateTime MakeDate(int year, int month, int day, int hour, int minute, int second)
        {
            // Month is checked before DaysInMonth, which throws for a month outside 1 to 12. Both
            // callers pass a year from 1985 to 2240, a range DaysInMonth accepts.
            if (month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month) || hour > 23 || minute > 59 || second > 59)
                return DateTime.MinValue;
            return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
        }
    }
}
