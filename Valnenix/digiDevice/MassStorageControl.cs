using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Control of the mass storage device support for the VU upload
    /// </summary>
    public class MassStorageControl
    {
        byte[] data;
        int index;

        /// <summary>
        /// Keeps a reference to the caller's array. index selects the byte that holds both flags.
        /// </summary>
        internal MassStorageControl(ref byte[] data, int index)
        {
            this.data = data;
            this.index = index;
        }


        /// <summary>
        /// 1 = supported
        /// </summary>
        /// <value>
        ///   <c>true</c> if supported; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Enabled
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
        /// 1 = only new files are uploaded
        /// </summary>
        /// <value>
        ///   <c>true</c> if [new files only]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit NewFilesOnly
        {
            get
            {

                // Bit 0x40 of the same byte. Each setter keeps the other bits.
                return (((data[index] & 0x40) == 0x40) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[index] = ((bool)value) ? (byte)(data[index] | 0x40) : (byte)(data[index] & ~0x40);
            }
        }

        public byte[] ToBytes()
        {

            // Returns the whole shared array, not just the indexed byte.
            return data;
        }
    }
}
