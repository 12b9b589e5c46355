using Valnenix.System;


namespace Valnenix.digiDevice
{
    /// <summary>
    /// Klasse zur Verwaltung der aktuellen Signalstände der digitalen Eingänge S am digiControl S
    /// Immer wenn ein Pollingpaket zum digiControl S gesendet wird, wird die Klasse mit den aktuellen 
    /// Daten des digiControls aktualisiert. Über diese Klasse kann auf die Eingangssignale 
    /// zugegriffen werden und Ausgangssignale werden vorbereitet.
    /// </summary>
    public class DigitalInputControlS
    {
        /// <summary>
        /// Shares the caller's raw status array rather than copying it, so every getter reads and
        /// every setter writes that array in place.
        /// </summary>
        private byte[] data;



        #region public Members

        /// <summary>
        /// Erstellt ein Objekt zur Verarbeitung der Signalstände der digitalen Eingänge
        /// Die Klasse kann nur intern in digiDevice erstellt werden.
        /// </summary>
        /// <param name="data">Referenz auf die Rohdaten des digiControl</param>
        internal DigitalInputControlS(ref byte[] data)
        {
            this.data = data;
        }
        #endregion

        public Bit Input5
        {
            get
            {
                // Input bits are active low: a cleared 0x20 in byte 12 reads as Set. With byte 12
                // = 0xDF the input is Set, with 0xFF it is Reset.
                return (((this.data[12] & 0x20) != 0x20) ? Bit.Set : Bit.Reset);
            }
            set
            {
                // Setting true clears the bit and setting false sets it, which keeps the
                // active-low sense of the getter.
                this.data[12] = (byte)((value) ? (this.data[12] & ~0x20) : (this.data[12] | 0x20));
            }
        }



        public Bit LogInput5
        {
            get
            {
                // Log bits are active high, unlike the input in byte 12: 0x20 set in byte 13 reads
                // as Set.
                return (((this.data[13] & 0x20) == 0x20) ? Bit.Set : Bit.Reset);
            }
            set
            {
                this.data[13] = (byte)((value) ? (this.data[13] | 0x20) : this.data[13] & ~0x20);
            }
        }



        public Bit IgnitionInput
        {
            get
            {
                // Same active-low rule as Input5, applied to bit 0x20 of byte 14.
                return (((this.data[14] & 0x20) != 0x20) ? Bit.Set : Bit.Reset);
            }
            set
            {
                this.data[14] = (byte)((value) ? (this.data[14] & ~0x20) : (this.data[14] | 0x20));
            }
        }


        /// <summary>
        /// Konvertiert das Objekt in einen Rohdatenarray.
        /// </summary>
        /// <returns>Rohdatenarray</returns>
        public byte[] ToBytes()
        {
            // Returns the shared array itself, so later changes made through this object or
            // elsewhere show in the result.
            return this.data;
        }
    }
}
