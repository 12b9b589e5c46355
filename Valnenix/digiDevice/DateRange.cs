/*
 * Reads and writes a Start and an End TimeReal as two consecutive 4-byte fields at a given offset
 * inside a byte array shared with its owner.
 */
using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Date Range
    /// </summary>
    public class DateRange
    {
        /// <summary>
        /// Only the array reference is stored, so every setter writes straight into the caller's
        /// buffer.
        /// </summary>
        byte[] data;
        int index;

        internal DateRange(ref byte[] data, int index)
        {
            this.data = data;
            this.index = index;
        }
        
        /// <summary>
        /// Start
        /// </summary>
        /// <value>
        /// The start.
        /// </value>
        public Valnenix.System.TimeReal Start
        {
            get
            {
                return ByteArray.ToTimeReal(data, index);
            }
            set
            {
                Array.Copy(ByteArray.FromTimeReal(value), 0, data, index, 4);
            }
        }
        
        /// <summary>
        /// End
        /// </summary>
        /// <value>
        /// The end.
        /// </value>
        public Valnenix.System.TimeReal End
        {
            get
            {
                // End follows Start by 4 bytes: with index 10, Start uses bytes 10–13 and End uses
                // 14–17.
                return ByteArray.ToTimeReal(data, index + 4);
            }
            set
            {
                Array.Copy(ByteArray.FromTimeReal(value), 0, data, index + 4, 4);
            }
        }

        /// <summary>
        /// Returns the whole shared buffer, not just this range's 8 bytes.
        /// </summary>
        public byte[] ToBytes()
        {
            return data;
        }
    }
}
