using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Feature Control of DIGIDE8-EX
    /// </summary>
    public class FeatureControlEX
    {
        byte[] data;

        /// <summary>
        /// Shares the caller's array. Flags live in bytes 0 and 1, and each setter changes one bit
        /// only.
        /// </summary>
        internal FeatureControlEX(ref byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit CANC
        {
            get
            {
                // Byte 0 holds eight flags from 0x80 (CANC) down to 0x01 (Button).
                return (((data[0] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x80) : (byte)(data[0] & ~0x80);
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
                return (((data[0] & 0x40) == 0x40) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x40) : (byte)(data[0] & ~0x40);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Kline
        {
            get
            {
                return (((data[0] & 0x20) == 0x20) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x20) : (byte)(data[0] & ~0x20);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit D8
        {
            get
            {
                return (((data[0] & 0x10) == 0x10) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x10) : (byte)(data[0] & ~0x10);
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
                return (((data[0] & 0x08) == 0x08) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x08) : (byte)(data[0] & ~0x08);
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
                return (((data[0] & 0x04) == 0x04) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x04) : (byte)(data[0] & ~0x04);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Bluetooth
        {
            get
            {
                return (((data[0] & 0x02) == 0x02) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x02) : (byte)(data[0] & ~0x02);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Button
        {
            get
            {

                return (((data[0] & 0x01) == 0x01) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x01) : (byte)(data[0] & ~0x01);
            }
        }


        /*byte2*/

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Tachograph
        {
            get
            {

                // Byte 1 uses only the high four bits, 0x80 to 0x10.
                return (((data[1] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[1] = ((bool)value) ? (byte)(data[1] | 0x80) : (byte)(data[1] & ~0x80);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Authentication
        {
            get
            {

                return (((data[1] & 0x40) == 0x40) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[1] = ((bool)value) ? (byte)(data[1] | 0x40) : (byte)(data[1] & ~0x40);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Download
        {
            get
            {

                return (((data[1] & 0x20) == 0x20) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[1] = ((bool)value) ? (byte)(data[1] | 0x20) : (byte)(data[1] & ~0x20);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Upload
        {
            get
            {

                return (((data[1] & 0x10) == 0x10) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[1] = ((bool)value) ? (byte)(data[1] | 0x10) : (byte)(data[1] & ~0x10);
            }
        }


        public byte[] ToBytes()
        {

            // Returns the whole shared array.
            return data;
        }
    }

    /// <summary>
    /// Feature Control of DIGIPW253-H
    /// </summary>
    public class FeatureControlH
    {
        readonly byte[] data;

        /// <summary>
        /// Shares the configuration array. Only byte 0 is used.
        /// </summary>
        internal FeatureControlH(ref byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit AccessPoint
        {
            get
            {
                // Bit 0x80. Bit 0x40 is not used by this class.
                return (((data[0] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x80) : (byte)(data[0] & ~0x80);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Tachograph
        {
            get
            {
                // Bit 0x20.
                return (((data[0] & 0x20) == 0x20) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x20) : (byte)(data[0] & ~0x20);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Bluetooth
        {
            get
            {
                // Bit 0x10.
                return (((data[0] & 0x10) == 0x10) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x10) : (byte)(data[0] & ~0x10);
            }
        }


        public byte[] ToBytes()
        {
            // Returns the whole shared array. The configuration setter copies only byte 0 from it.
            return data;
        }
    }


    /// <summary>
    /// Feature Control of DIGITP FMS/GPS module
    /// </summary>
    public class FeatureControlFMSGPSMod
    {
        readonly byte[] data;

        /// <summary>
        /// Shares the configuration array. Only bits 0x80 and 0x40 of byte 0 are used.
        /// </summary>
        internal FeatureControlFMSGPSMod(ref byte[] data)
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
                return (((data[0] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x80) : (byte)(data[0] & ~0x80);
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
                return (((data[0] & 0x40) == 0x40) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x40) : (byte)(data[0] & ~0x40);
            }
        }
        
        public byte[] ToBytes()
        {
            // Returns the whole shared array.
            return data;
        }
    }
}
