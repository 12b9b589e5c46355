using Valnenix.System;


namespace Valnenix.digiDevice
{
    /// <summary>
    /// Klasse zur Verwaltung der digitalen Logausgänge und der Signalstände der analogen Eingänge am digiControl.
    /// Immer wenn ein Pollingpaket zum digiControl gesendet wird, wird die Klasse mit den 
    /// Daten des digiControls aktualisiert. Über diese Klasse kann auf die Logausgangssignale 
    /// und die Eingangssignale zugegriffen werden, plus sind Ausgangssignalmethoden zum Schreiben vorhanden.
    /// </summary>
    public class AnalogueInputControlS
    {
        /// <summary>
        /// Shares the caller's raw array; only bit 0x4 of bytes 16 and 17 is handled here.
        /// </summary>
        private byte[] data;

        #region public Members

        /// <summary>
        /// Erstellt ein Objekt zur Verarbeitung der Signalstände der analogen Eingänge und der digitalen Logausgänge
        /// Die Klasse kann nur intern in digiDevice erstellt werden.
        /// </summary>
        /// <param name="data">Referenz auf die Rohdaten des digiControl</param>
        internal AnalogueInputControlS(ref byte[] data)
        {
            this.data = data;
        }
        #endregion



        public Bit SupplyVoltage
        {
            get
            {
                // Active low: bit 0x4 of byte 16 clear means Set.
                return (((this.data[16] & 0x4) != 0x4) ? Bit.Set : Bit.Reset);
            }
            set
            {
                // Inverse write that matches the getter, touching only bit 0x4.
                this.data[16] = (byte)((value) ? (this.data[16] & ~0x4) : (this.data[16] | 0x4));
            }
        }



        public Bit LogSupplyVoltage
        {
            get
            {
                // Active high, unlike SupplyVoltage: bit 0x4 of byte 17 set means Set.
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
            // Returns the shared array rather than a copy.
            return this.data;
        }
    }
}
