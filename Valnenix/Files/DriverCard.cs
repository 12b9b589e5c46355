using System;
using Valnenix.System;

namespace Valnenix.Files
{
    /// <summary>
    /// The holder, card number and last activity of a driver card download.
    /// </summary>
    public class DriverCard
    {
        /// <summary>
        /// Reads EF Identification (0520), EF Driving_Licence_Info (0521) and EF
        /// Driver_Activity_Data (0504) of the card file.
        /// </summary>
        internal DriverCard(TachographFile file)
        {
            var identification = file.GetElementaryFile(0x0520);
            var cardIdentification = new CardIdentification(identification);
            CardNumber = cardIdentification.cardNumber;
            CardValidityBegin = cardIdentification.cardValidityBegin;
            CardExpiryDate = cardIdentification.cardExpiryDate;
            // DriverCardHolderIdentification follows: holderSurname, holderFirstNames (Name, 36
            // bytes each), cardHolderBirthDate and cardHolderPreferredLanguage.
            CardHolderSurname = ByteArray.ToString(identification, 65, 36);
            CardHolderFirstNames = ByteArray.ToString(identification, 101, 36);

            // drivingLicenceIssuingAuthority (36), drivingLicenceIssuingNation (1) and
            // drivingLicenceNumber (16 IA5); a card without the EF leaves the number empty.
            var licence = file.GetElementaryFile(0x0521);
            DrivingLicenceNumber = licence == null ? string.Empty : ByteArray.ToIA5String(licence, 37, 16).Trim();

            LastActivity = TachographFile.GetNewestActivityDate(file.GetElementaryFile(0x0504));
        }

        public CardNumber CardNumber { get; private set; }
        public string CardHolderSurname { get; private set; }
        public string CardHolderFirstNames { get; private set; }
        public string DrivingLicenceNumber { get; private set; }
        public TimeReal CardValidityBegin { get; private set; }
        public TimeReal CardExpiryDate { get; private set; }
        /// <summary>
        /// The date of the newest daily activity record; TimeReal.MinValue when the card holds none.
        /// </summary>
        public TimeReal LastActivity { get; private set; }
    }

    /// <summary>
    /// The holder, card number and last activity of a workshop card download.
    /// </summary>
    public class WorkshopCard
    {
        /// <summary>
        /// Reads EF Identification (0520) and EF Driver_Activity_Data (0504) of the card file.
        /// </summary>
        internal WorkshopCard(TachographFile file)
        {
            var identification = file.GetElementaryFile(0x0520);
            var cardIdentification = new CardIdentification(identification);
            CardNumber = cardIdentification.cardNumber;
            CardValidityBegin = cardIdentification.cardValidityBegin;
            CardExpiryDate = cardIdentification.cardExpiryDate;
            // WorkshopCardHolderIdentification follows: workshopName (36), workshopAddress (36),
            // cardHolderName (surname 36, first names 36) and cardHolderPreferredLanguage.
            CardHolderSurname = ByteArray.ToString(identification, 137, 36);
            CardHolderFirstNames = ByteArray.ToString(identification, 173, 36);

            LastActivity = TachographFile.GetNewestActivityDate(file.GetElementaryFile(0x0504));
        }

        public CardNumber CardNumber { get; private set; }
        public string CardHolderSurname { get; private set; }
        public string CardHolderFirstNames { get; private set; }
        public TimeReal CardValidityBegin { get; private set; }
        public TimeReal CardExpiryDate { get; private set; }
        /// <summary>
        /// The date of the newest daily activity record; TimeReal.MinValue when the card holds none.
        /// </summary>
        public TimeReal LastActivity { get; private set; }
    }
}
