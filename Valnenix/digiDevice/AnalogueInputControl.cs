using Valnenix.System;


namespace Valnenix.digiDevice
{
    /// <summary>
    /// Klasse zur Verwaltung der digitalen Logausgänge und der Signalstände der analogen Eingänge am digiControl.
    /// Immer wenn ein Pollingpaket zum digiControl gesendet wird, wird die Klasse mit den 
    /// Daten des digiControls aktualisiert. Über diese Klasse kann auf die Logausgangssignale 
    /// und die Eingangssignale zugegriffen werden, plus sind Ausgangssignalmethoden zum Schreiben vorhanden.
    /// </summary>
    public class AnalogueInputControl
    {
        /// <summary>
        /// Refers to the caller's raw data; byte 16 holds the active-low input bits and byte 17 the
        /// active-high log bits.
        /// </summary>
        private byte[] data;

        #region public Members

        /// <summary>
        /// Erstellt ein Objekt zur Verarbeitung der Signalstände der analogen Eingänge und der digitalen Logausgänge
        /// Die Klasse kann nur intern in digiDevice erstellt werden.
        /// </summary>
        /// <param name="data">Referenz auf die Rohdaten des digiControl</param>
        internal AnalogueInputControl(ref byte[] data)
        {
            this.data = data;
        }
        #endregion


        public Bit Input0
        {
            get
            {
                // Active low: bit 0x1 of byte 16 clear reads as Set.
                return (((this.data[16] & 0x1) != 0x1) ? Bit.Set : Bit.Reset);
            }
            set
            {
                // Clears the bit for true and sets it for false, keeping the active-low sense; the
                // other bits of byte 16 stay as they are.
                this.data[16] = (byte)((value) ? (this.data[16] & ~0x1) : (this.data[16] | 0x1));
            }
        }



        public Bit Input1
        {
            get
            {
                // Same rule as Input0 for bit 0x2 of byte 16.
                return (((this.data[16] & 0x2) != 0x2) ? Bit.Set : Bit.Reset);
            }
            set
            {
                this.data[16] = (byte)((value) ? (this.data[16] & ~0x2) : (this.data[16] | 0x2));
            }
        }



        public Bit SupplyVoltage
        {
            get
            {
                // Bit 0x4 of byte 16, active low like the inputs. A byte 16 value of 0xFB reads as
                // Set here while Input0 and Input1 read Reset.
                return (((this.data[16] & 0x4) != 0x4) ? Bit.Set : Bit.Reset);
            }
            set
            {
                this.data[16] = (byte)((value) ? (this.data[16] & ~0x4) : (this.data[16] | 0x4));
            }
        }



        public Bit LogInput0
        {
            get
            {
                // Log bits in byte 17 are active high, the opposite sense of byte 16.
                return (((this.data[17] & 0x1) == 0x1) ? Bit.Set : Bit.Reset);
            }
            set
            {
                // True sets bit 0x1 and false clears it; the other bits of byte 17 stay unchanged.
                this.data[17] = (byte)((value) ? (this.data[17] | 0x1) : this.data[17] & ~0x1);
            }
        }



        public Bit LogInput1
        {
            get
            {
                return (((this.data[17] & 0x2) == 0x2) ? Bit.Set : Bit.Reset);
            }
            set
            {
                this.data[17] = (byte)((value) ? (this.data[17] | 0x2) : this.data[17] & ~0x2);
            }
        }



        public Bit LogSupplyVoltage
        {
            get
            {
                // Bit 0x4 of byte 17, active high.
                return (((this.data[17] & 0x4) == 0x4) ? Bit.Set : Bit.Reset);
            }
            set
            {
                this.data[17] = (byte)((value) ? (this.data[17] | 0x4) : this.data[17] & ~0x4);
            }
        }


        /// <summary>
        /// Konvertiert das Objekt in einen Rohdatenarray.
        /// </summary>
        /// <returns>Rohdatenarray</returns>
        public byte[] ToBytes()
        {
            return this.data;
        }
    }
}
