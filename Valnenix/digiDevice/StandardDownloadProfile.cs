using System;
using Valnenix.Files;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The profile to control the DIGIDE8-EX standard upload
    /// </summary>
    public class StandardDownloadProfile
    {
        byte[] data;
        int index;

        /// <summary>
        /// Shares the caller's array. The profile uses bytes index+1 to index+5. The byte at index
        /// is not touched here.
        /// </summary>
        internal StandardDownloadProfile(ref byte[] data, int index)
        {
            this.data = data;
            this.index = index;
        }

        /// <summary>
        /// Gets or sets the TREP for the TREP 02
        /// </summary>
        /// <value>
        /// The trep02.
        /// </value>
        public VUDownloadOptions.TREP02 Trep02
        {
            get
            {
                // The raw byte is cast to the enum. A value with no named member is still
                // returned.
                return (VUDownloadOptions.TREP02)data[index+1];
            }
            set
            {
                data[index+1] = (byte)value;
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
                // The four bytes index+2 to index+5 are returned as a separate array.
                return ByteArray.Subbyte(this.data, index+2, 4);
            }
            set
            {
                // Exactly four bytes are taken. A shorter value array throws.
                Array.Copy(value, 0, this.data, index+2,  4);
            }
        }
    
        public byte[] ToBytes()
        {
            return data;
        }
    }
}
