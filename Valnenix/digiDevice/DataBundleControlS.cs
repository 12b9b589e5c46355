using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Data Bundle Control of DIGIDLS
    /// </summary>
    public class DataBundleControlS
    {

        byte[] data;

        /// <summary>
        /// Shares the configuration array. All flags are in byte 4.
        /// </summary>
        internal DataBundleControlS(ref byte[] data)
        {
            this.data = data;

        }


        /// <summary>
        /// 1 = enabled (default = 1)
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit TachographMode
        {
            get
            {
                // Bit 0x80 of byte 4. A set bit means enabled.
                return (((data[4] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[4] = ((bool)value) ? (byte)(data[4] | 0x80) : (byte)(data[4] & ~0x80);
            }
        }

        /// <summary>
        /// 1 = enabled (default = 1)
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit DriverDecisionData
        {
            get
            {

                // Bit 0x40 of byte 4.
                return (((data[4] & 0x40) == 0x40) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[4] = ((bool)value) ? (byte)(data[4] | 0x40) : (byte)(data[4] & ~0x40);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit ReducedTachographMode
        {
            get
            {

                // Inverted: true when bit 0x20 is clear, so the 255 fill reads false.
                return (((data[4] & 0x20) == 0x20) ? (Bit)false : (Bit)true);
            }
            set
            {
                // True clears the bit, and false sets it.
                data[4] = ((bool)value) ? (byte)(data[4] & ~0x20) : (byte)(data[4] | 0x20);
            }
        }


        public byte[] ToBytes()
        {

            // Returns the whole shared array.
            return data;
        }
    }
}
