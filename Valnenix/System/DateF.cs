/*
 * Decodes four BCD bytes into year, month and day numbers and formats them as yyyy-MM-dd. Nothing
 * checks that the result is a real date.
 */
using System;

namespace Valnenix.System
{
    /// <summary>
    /// Tachograph Datef: a date of four BCD bytes, yyyymmdd.
    /// </summary>
    public class DateF
    {
        public DateF(byte[] data)
        {
            Year = Bcd(data[0]) * 100 + Bcd(data[1]);
            Month = Bcd(data[2]);
            Day = Bcd(data[3]);
        }

        public int Year { get; }
        public int Month { get; }
        public int Day { get; }

        /// <summary>
        /// The high nibble is tens and the low nibble units, so 0x59 gives 59.
        /// </summary>
        private static int Bcd(byte value) => (value >> 4) * 10 + (value & 0x0F);

        public override string ToString() => string.Format("{0:0000}-{1:00}-{2:00}", Year, Month, Day);
    }
}
