using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Standard download control for DIGIDE8-EX
    /// </summary>
    public class DownloadControl
    {
        byte[] data;
        int index;

        /// <summary>
        /// Shares the caller's array. All three flags live in the byte at index.
        /// </summary>
        internal DownloadControl(ref byte[] data, int index)
        {
            this.data = data;
            this.index = index;
        }
        
        /// <summary>
        /// 1 = standard download
        /// </summary>
        /// <value>
        ///   <c>true</c> if [standard]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Standard
        {
            get
            {

                // Bit 0x80 of the indexed byte.
                return (((data[index] & 0x80) == 0x80) ? (Bit)true : (Bit)false);

            }
            set
            {
                data[index] = ((bool)value) ? (byte)(data[index] | 0x80) : (byte)(data[index] & ~0x80);
            }
        }

        /// <summary>
        /// 1 = special download
        /// </summary>
        /// <value>
        ///   <c>true</c> if special; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Special
        {
            get
            {

                // Bit 0x40 of the indexed byte.
                return (((data[index] & 0x40) == 0x40) ? (Bit)true : (Bit)false);

            }
            set
            {
                data[index] = ((bool)value) ? (byte)(data[index] | 0x40) : (byte)(data[index] & ~0x40);
            }
        }

        /// <summary>
        /// 1 = download to driver cards
        /// </summary>
        /// <value>
        ///   <c>true</c> if [driver card]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit DriverCard
        {
            get
            {
                // Bit 0x20 of the indexed byte. Each setter keeps the other bits.
                return (((data[index] & 0x20) == 0x20) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[index] = ((bool)value) ? (byte)(data[index] | 0x20) : (byte)(data[index] & ~0x20);
            }
        }

        public byte[] ToBytes()
        {

            // Returns the whole shared array.
            return data;
        }
    }
}
