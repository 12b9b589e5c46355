using Valnenix.System;


namespace Valnenix.digiDevice
{
    /// <summary>
    /// Data Bundle Control of DIGIDLH
    /// </summary>
    public class DataBundleControlEX
    {

        byte[] data;

        /// <summary>
        /// Shares the caller's array. All flags are in byte 16.
        /// </summary>
        internal DataBundleControlEX(ref byte[] data)
        {
            this.data = data;

        }


        /// <summary>
        /// 1 = enabled (default = 1)
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit GPS
        {
            get
            {
                // Byte 16 holds GPS 0x80, TachographMode 0x40, DriverDecisionData 0x20, FMS 0x10
                // and Sensor 0x08. Each setter keeps the other bits.
                return (((data[16] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[16] = ((bool)value) ? (byte)(data[16] | 0x80) : (byte)(data[16] & ~0x80);
            }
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
                return (((data[16] & 0x40) == 0x40) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[16] = ((bool)value) ? (byte)(data[16] | 0x40) : (byte)(data[16] & ~0x40);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit DriverDecisionData
        {
            get
            {

                return (((data[16] & 0x20) == 0x20) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[16] = ((bool)value) ? (byte)(data[16] | 0x20) : (byte)(data[16] & ~0x20);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit FMS
        {
            get
            {

                return (((data[16] & 0x10) == 0x10) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[16] = ((bool)value) ? (byte)(data[16] | 0x10) : (byte)(data[16] & ~0x10);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Sensor
        {
            get
            {
                return (((data[16] & 0x08) == 0x08) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[16] = ((bool)value) ? (byte)(data[16] | 0x08) : (byte)(data[16] & ~0x08);
            }
        }


        public byte[] ToBytes()
        {

            // Returns the whole shared array.
            return data;
        }
    }


    /// <summary>
    /// Data Bundle Control of DIGIPW253-H
    /// </summary>
    public class DataBundleControlH
    {

        byte[] data;

        /// <summary>
        /// Shares the configuration array. All flags are in byte 4.
        /// </summary>
        internal DataBundleControlH(ref byte[] data)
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

                // Bit 0x80 of byte 4. A set bit means enabled, so the 255 fill reads as enabled.
                return (((data[4] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[4] = ((bool)value) ? (byte)(data[4] | 0x80) : (byte)(data[4] & ~0x80);
            }
        }

        /// <summary>
        /// 1 = enabled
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
                // Inverted: the flag reads true when bit 0x20 is clear. The 255 fill therefore
                // reads as false.
                return (((data[4] & 0x20) == 0x20) ? (Bit)false : (Bit)true);
            }
            set
            {
                // Writing true clears the bit, and writing false sets it.
                data[4] = ((bool)value) ? (byte)(data[4] & ~0x20) : (byte)(data[4] | 0x20);
            }
        }


        public byte[] ToBytes()
        {

            // Returns the whole shared array. The configuration copies bytes 4 and 5 from it.
            return data;
        }
    }

    /// <summary>
    /// Data Bundle Control of DIGITP FMS/GPS modules
    /// </summary>
    public class DataBundleControlFMSGPSMod
    {
        byte[] data;

        /// <summary>
        /// Shares the configuration array. Uses bits 0x80 and 0x40 of byte 4.
        /// </summary>
        internal DataBundleControlFMSGPSMod(ref byte[] data)
        {
            this.data = data;

        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit FMS
        {
            get
            {
                return (((data[4] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[4] = ((bool)value) ? (byte)(data[4] | 0x80) : (byte)(data[4] & ~0x80);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit GPS
        {
            get
            {
                return (((data[4] & 0x40) == 0x40) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[4] = ((bool)value) ? (byte)(data[4] | 0x40) : (byte)(data[4] & ~0x40);
            }
        }

        public byte[] ToBytes()
        {

            // Returns the whole shared array.
            return data;
        }
    }
}
