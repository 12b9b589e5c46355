using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Digital Input Control of DIGIDLH
    /// </summary>
    public class DigitalInputControl
    {
        byte[] data;

        /// <summary>
        /// Shares the configuration array. Uses bytes 12 to 14.
        /// </summary>
        internal DigitalInputControl(ref byte[] data)
        {
            this.data = data;
        }


        /// <summary>
        /// 1 = enabled, 0 = disabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Input0
        {
            get
            {
                // Inverted: the input reads enabled when its bit in byte 12 is clear. The 255 fill
                // therefore reads all inputs as disabled.
                return (((data[12] & 0x01) == 0x01) ? (Bit)false : (Bit)true);
            }
            set
            {
                // Enabling clears the bit, and disabling sets it. Input0 to Input5 use bits 0x01
                // to 0x20.
                data[12] = ((bool)value) ? (byte)(data[12] & ~0x01) : (byte)(data[12] | 0x01);
            }
        }

        /// <summary>
        /// 1 = enabled, 0 = disabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Input1
        {
            get
            {
                return (((data[12] & 0x02) == 0x02) ? (Bit)false : (Bit)true);
            }
            set
            {
                data[12] = ((bool)value) ? (byte)(data[12] & ~0x02) : (byte)(data[12] | 0x02);
            }
        }

        /// <summary>
        /// 1 = enabled, 0 = disabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Input2
        {
            get
            {
                return (((data[12] & 0x04) == 0x04) ? (Bit)false : (Bit)true);
            }
            set
            {
                data[12] = ((bool)value) ? (byte)(data[12] & ~0x04) : (byte)(data[12] | 0x04);
            }
        }

        /// <summary>
        /// 1 = enabled, 0 = disabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Input3
        {
            get
            {
                return (((data[12] & 0x08) == 0x08) ? (Bit)false : (Bit)true);
            }
            set
            {
                data[12] = ((bool)value) ? (byte)(data[12] & ~0x08) : (byte)(data[12] | 0x08);
            }
        }

        /// <summary>
        /// 1 = enabled, 0 = disabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Input4
        {
            get
            {
                return (((data[12] & 0x10) == 0x10) ? (Bit)false : (Bit)true);
            }
            set
            {
                data[12] = ((bool)value) ? (byte)(data[12] & ~0x10) : (byte)(data[12] | 0x10);
            }
        }

        /// <summary>
        /// 1 = enabled, 0 = disabled
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enabled]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit Input5
        {
            get
            {

                return (((data[12] & 0x20) == 0x20) ? (Bit)false : (Bit)true);
            }
            set
            {
                data[12] = ((bool)value) ? (byte)(data[12] & ~0x20) : (byte)(data[12] | 0x20);
            }
        }



        /// <summary>
        /// 1 = logging, 0 = filter logging
        /// </summary>
        /// <value>
        ///   <c>true</c> if [inp0 log]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit LogInput0
        {
            get
            {
                // Not inverted: a set bit in byte 13 means logging. Bits 0x01 to 0x20 map to
                // inputs 0 to 5.
                return (((data[13] & 0x01) == 0x01) ? (Bit)true : (Bit)false);
            }
            set
            {
                // Each setter changes its own bit and keeps the rest of byte 13.
                data[13] = ((bool)value) ? (byte)(data[13] | 0x01) : (byte)(data[13] & ~0x01);
            }
        }

        /// <summary>
        /// 1 = logging, 0 = filter logging
        /// </summary>
        /// <value>
        ///   <c>true</c> if [inp1 log]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit LogInput1
        {
            get
            {
                return (((data[13] & 0x02) == 0x02) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[13] = ((bool)value) ? (byte)(data[13] | 0x02) : (byte)(data[13] & ~0x02);
            }
        }

        /// <summary>
        /// 1 = logging, 0 = filter logging
        /// </summary>
        /// <value>
        ///   <c>true</c> if [inp2 log]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit LogInput2
        {
            get
            {
                return (((data[13] & 0x04) == 0x04) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[13] = ((bool)value) ? (byte)(data[13] | 0x04) : (byte)(data[13] & ~0x04);
            }
        }

        /// <summary>
        /// 1 = logging, 0 = filter logging
        /// </summary>
        /// <value>
        ///   <c>true</c> if [inp3 log]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit LogInput3
        {
            get
            {
                return (((data[13] & 0x08) == 0x08) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[13] = ((bool)value) ? (byte)(data[13] | 0x08) : (byte)(data[13] & ~0x08);
            }
        }

        /// <summary>
        /// 1 = logging, 0 = filter logging
        /// </summary>
        /// <value>
        ///   <c>true</c> if [inp4 log]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit LogInput4
        {
            get
            {
                return (((data[13] & 0x10) == 0x10) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[13] = ((bool)value) ? (byte)(data[13] | 0x10) : (byte)(data[13] & ~0x10);
            }
        }

        /// <summary>
        /// 1 = logging, 0 = filter logging
        /// </summary>
        /// <value>
        ///   <c>true</c> if [inp5 log]; otherwise, <c>false</c>.
        /// </value>
        public Valnenix.System.Bit LogInput5
        {
            get
            {
                return (((data[13] & 0x20) == 0x20) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[13] = ((bool)value) ? (byte)(data[13] | 0x20) : (byte)(data[13] & ~0x20);
            }
        }

        public Valnenix.System.Bit IgnitionInput
        {
            get
            {
                // Inverted like the inputs: bit 0x20 of byte 14 clear means true. The 255 fill
                // reads false.
                return (((data[14] & 0x20) == 0x20) ? (Bit)false : (Bit)true);
            }
            set
            {
                // True clears the bit, and false sets it. The other bits of byte 14 are kept.
                data[14] = ((bool)value) ? (byte)(data[14] & ~0x20) : (byte)(data[14] | 0x20);
            }
        }

        public byte[] ToBytes()
        {
            // Returns the whole shared array. The configuration copies bytes 12 to 14 from it.
            return data;
        }
    }
}
