using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// FMS Control of DIGIDLH
    /// </summary>
    public class FMSControl
    {
        byte[] data;

        /// <summary>
        /// Shares the caller's array. Both flags are in byte 64, so the array must be at least 65
        /// bytes.
        /// </summary>
        internal FMSControl(ref byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit InJourney
        {
            get
            {
                // InJourney is bit 0x80 and OnChange is bit 0x40 of byte 64. Each setter keeps the
                // other bits.
                return (((data[64] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[64] = ((bool)value) ? (byte)(data[64] | 0x80) : (byte)(data[64] & ~0x80);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit OnChange
        {
            get
            {
                return (((data[64] & 0x40) == 0x40) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[64] = ((bool)value) ? (byte)(data[64] | 0x40) : (byte)(data[64] & ~0x40);
            }
        }

        public byte[] ToBytes()
        {
            // Returns the whole shared array.
            return data;
        }
    }
}
