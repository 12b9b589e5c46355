/*
 * Exposes the readers as extension methods on byte[]. Each one forwards unchanged to the static
 * method in ByteArray. It also adds DateF and object identifier reading.
 */
namespace Valnenix.System
{
    /// <summary>
    /// The ByteArray readers as extension methods of byte[].
    /// </summary>
    public static class ByteArrayExtensions
    {
        public static byte ToUInt8(this byte[] data, int index) => ByteArray.ToUInt8(data, index);

        public static ushort ToUInt16(this byte[] data, int index) => ByteArray.ToUInt16(data, index);

        public static uint ToUInt32(this byte[] data, int index, int length) => ByteArray.ToUInt32(data, index, length);

        public static string ToHexString(this byte[] data, int index, int length) => ByteArray.ToHexString(data, index, length);

        public static string ToIA5String(this byte[] data, int index, int length) => ByteArray.ToIA5String(data, index, length);

        /// <summary>
        /// object.ToString takes no arguments, so a call such as data.ToString(0, 5) binds to this
        /// extension.
        /// </summary>
        public static string ToString(this byte[] data, int index, int length) => ByteArray.ToString(data, index, length);

        public static byte[] Subbyte(this byte[] data, int index, int length) => ByteArray.Subbyte(data, index, length);

        public static TimeReal ToTimeReal(this byte[] data, int index) => ByteArray.ToTimeReal(data, index);

        public static DateF ToDateF(this byte[] data, int index) => new DateF(ByteArray.Subbyte(data, index, 4));

        /// <summary>
        /// Reads a DER encoded object identifier (the content octets) as dotted text.
        /// </summary>
        public static string ToObjectIdentifier(this byte[] data, int index, int length)
        {
            if (length <= 0)
                return string.Empty;
            var text = new global::System.Text.StringBuilder();
            // The first byte holds the first two arcs as 40 times the first plus the second, so
            // 0x2B gives 1.3.
            text.Append(data[index] / 40).Append('.').Append(data[index] % 40);
            ulong value = 0;
            for (int i = index + 1; i < index + length; i++)
            {
                value = value << 7 | (uint)(data[i] & 0x7F);
                if ((data[i] & 0x80) == 0)
                {
                    text.Append('.').Append(value);
                    value = 0;
                }
            }
            return text.ToString();
        }
    }
}
