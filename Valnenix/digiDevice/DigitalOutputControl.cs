using Valnenix.System;


namespace Valnenix.digiDevice
{
    /// <summary>
    /// Klasse zur Verwaltung des aktuellen Signalstand der digitalen Ausgänge am digiControl.
    /// Immer wenn ein Pollingpaket zum digiControl gesendet wird, wird die Klasse mit den aktuellen 
    /// Daten des digiControls aktualisiert. Über diese Klasse kann auf die Ausgangssignale 
    /// zugegriffen werden und Ausgangssignale werden vorbereitet.
    /// </summary>
    public class DigitalOutputControl
    {
        /// <summary>
        /// Holds the caller's array, not a copy; writes here change the raw data that is passed on.
        /// </summary>
        private byte[] data;

        /// <summary>
        /// Erstellt ein Objekt zur Verarbeitung der Signalstände der digitalen Ausgänge.
        /// Die Klasse kann nur intern in digiDevice erstellt werden.
        /// </summary>
        /// <param name="data">Referenz auf die Rohdaten des digiControl</param>
        internal DigitalOutputControl(ref byte[] data)
        {
            this.data = data;
        }


        public Bit Output0
        {
            get
            {
                // Output bits in byte 15 are active low: bit 0x1 clear means Set.
                return (((this.data[15] & 0x1) != 0x1) ? Bit.Set : Bit.Reset);
            }
            set
            {
                // Inverse write that matches the getter; bits other than 0x1 in byte 15 stay
                // unchanged.
                this.data[15] = (byte)((value) ? (this.data[15] & ~0x1) : (this.data[15] | 0x1));
            }
        }



        public Bit Output1
        {
            get
            {
                // Same byte as Output0 but bit 0x2, so both outputs share byte 15 and each setter
                // changes only its own bit.
                return (((this.data[15] & 0x2) != 0x2) ? Bit.Set : Bit.Reset);
            }
            set
            {
                this.data[15] = (byte)((value) ? (this.data[15] & ~0x2) : (this.data[15] | 0x2));
            }
        }


        /// <summary>
        /// Konvertiert das Objekt in einen Rohdatenarray.
        /// </summary>
        /// <returns>Rohdatenarray</returns>
        public byte[] ToBytes()
        {
            // Returns the live array and not a snapshot.
            return this.data;
        }
    }
}
