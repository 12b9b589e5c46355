using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Sensor control of DIGIDLH
    /// </summary>
    public class SensorControl
    {
        byte[] data;

        /// <summary>
        /// Shares the caller's array. All flags are in byte 32, so the array must be at least 33
        /// bytes.
        /// </summary>
        internal SensorControl(ref byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Switch0
        {
            get
            {
                // Byte 32 holds Switch0 to Switch3 at 0x80 to 0x10, Analogue0 at 0x08, Analogue1
                // at 0x04 and Accelerometer at 0x02. Bit 0x01 is not used.
                return (((data[32] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                // Each setter changes its own bit and keeps the rest of byte 32.
                data[32] = ((bool)value) ? (byte)(data[32] | 0x80) : (byte)(data[32] & ~0x80);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Switch1
        {
            get
            {

                return (((data[32] & 0x40) == 0x40) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[32] = ((bool)value) ? (byte)(data[32] | 0x40) : (byte)(data[32] & ~0x40);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Switch2
        {
            get
            {

                return (((data[32] & 0x20) == 0x20) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[32] = ((bool)value) ? (byte)(data[32] | 0x20) : (byte)(data[32] & ~0x20);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Switch3
        {
            get
            {
                return (((data[32] & 0x10) == 0x10) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[32] = ((bool)value) ? (byte)(data[32] | 0x10) : (byte)(data[32] & ~0x10);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Analogue0
        {
            get
            {
                // Analogue0 is bit 0x08.
                return (((data[32] & 0x08) == 0x08) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[32] = ((bool)value) ? (byte)(data[32] | 0x08) : (byte)(data[32] & ~0x08);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Analogue1
        {
            get
            {
                // Analogue1 is bit 0x04.
                return (((data[32] & 0x04) == 0x04) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[32] = ((bool)value) ? (byte)(data[32] | 0x04) : (byte)(data[32] & ~0x04);
            }
        }

        /// <summary>
        /// 1 = enabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Accelerometer
        {
            get
            {
                // Accelerometer is bit 0x02.
                return (((data[32] & 0x02) == 0x02) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[32] = ((bool)value) ? (byte)(data[32] | 0x02) : (byte)(data[32] & ~0x02);
            }
        }

        public byte[] ToBytes()
        {

            // Returns the whole shared array.
            return data;
        }
    }
}
