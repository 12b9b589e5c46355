using System;
using Valnenix.System;

namespace Valnenix.Files
{
    /// <summary>
    /// A tachograph CardNumber of 16 IA5 characters. A driver card reads it as driverIdentification
    /// (14), cardReplacementIndex and cardRenewalIndex; other cards as ownerIdentification (13),
    /// cardConsecutiveIndex, cardReplacementIndex and cardRenewalIndex. Both readings are filled.
    /// </summary>
    public class CardNumber
    {
        public string driverIdentification;
        public string ownerIdentification;
        public string cardConsecutiveIndex;
        public string cardReplacementIndex;
        public string cardRenewalIndex;

        /// <summary>
        /// Reads the 16 bytes from index.
        /// </summary>
        internal CardNumber(byte[] data, int index)
        {
            driverIdentification = ByteArray.ToIA5String(data, index, 14);
            ownerIdentification = ByteArray.ToIA5String(data, index, 13);
            cardConsecutiveIndex = ByteArray.ToIA5String(data, index + 13, 1);
            cardReplacementIndex = ByteArray.ToIA5String(data, index + 14, 1);
            cardRenewalIndex = ByteArray.ToIA5String(data, index + 15, 1);
        }

        /// <summary>
        /// The full 16-character card number.
        /// </summary>
        public override string ToString()
        {
            return driverIdentification + cardReplacementIndex + cardRenewalIndex;
        }
    }
}
