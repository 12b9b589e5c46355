using System;
using Valnenix.System;

namespace Valnenix.Files
{
    /// <summary>
    /// The CardIdentification part of a card's EF Identification (0520), 65 bytes: issuing member
    /// state, card number, issuing authority name, issue date, validity begin and expiry date.
    /// </summary>
    public class CardIdentification
    {
        public const int Size = 65;

        public byte cardIssuingMemberState;
        public CardNumber cardNumber;
        public string cardIssuingAuthorityName;
        public TimeReal cardIssueDate;
        public TimeReal cardValidityBegin;
        public TimeReal cardExpiryDate;

        public CardIdentification(byte[] data)
        {
            cardIssuingMemberState = data[0];
            cardNumber = new CardNumber(data, 1);
            cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
            cardIssueDate = ByteArray.ToTimeReal(data, 53);
            cardValidityBegin = ByteArray.ToTimeReal(data, 57);
            cardExpiryDate = ByteArray.ToTimeReal(data, 61);
        }
    }

    /// <summary>
    /// The CompanyCardHolderIdentification part of a company card's EF Identification (0520), 74
    /// bytes: company name, company address and the holder's preferred language.
    /// </summary>
    public class CompanyCardHolderIdentification
    {
        public string companyName;
        public string companyAddress;
        public string cardHolderPreferredLanguage;

        public CompanyCardHolderIdentification(byte[] data)
        {
            companyName = ByteArray.ToString(data, 0, 36);
            companyAddress = ByteArray.ToString(data, 36, 36);
            cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 72, 2);
        }
    }
}
