using System;
using Valnenix.Files;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Special download control profile for DIGIDE8-EX
    /// </summary>
    public class SpecialDownloadProfile
    {
        byte[] data;
        int index;

        /// <summary>
        /// Shares the caller's array. The code code uses bytes index and index+2 to index+5. Byte
        /// index+1 is not touched.
        /// </summary>
        internal SpecialDownloadProfile(ref byte[] data, int index)
        {
            this.data = data;
            this.index = index;
        }

        /// <summary>
        /// Gets or sets the manufacturer code.
        /// </summary>
        /// <value>
        /// The manufacturer code.
        /// </value>
        public ManufacturerCode ManufacturerCode
        {
            get
            {
                // The raw byte is cast to the enum, so unnamed values pass through.
                return (ManufacturerCode)data[index];
            }
            set
            {
                data[index] = (byte)value;
            }
        }
        
        /// <summary>
        /// Gets or sets the TREPs to config.
        /// </summary>
        /// <value>
        /// The TREPs, byte array, one byte for each TREP.
        /// </value>
        public byte[] TREPs
        {
            get
            {
                // The four bytes index+2 to index+5.
                return Valnenix.System.ByteArray.Subbyte(this.data, index+2, 4);
            }
            set
            {
                // Exactly four bytes are copied. A shorter value array throws.
                Array.Copy(value, 0, this.data, index+2, 4);
            }
        }
    
        public byte[] ToBytes()
        {
            return data;
        }
    }
}
