using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Valnenix.System;

namespace Valnenix.Files
{
    /// <summary>
    /// A tachograph download file (.DDD): a driver or workshop card download, or a vehicle-unit
    /// download, laid out as EU Regulation 3821/85 Annex 1B (generation 1) and 2016/799 Annex 1C
    /// (generation 2) define. A file that cannot be read is reported through
    /// IsFileParseSuccessful and FileParseException; the constructors throw nothing.
    /// </summary>
    public class TachographFile
    {
        #region Members

        private readonly byte[] data = new byte[0];
        private readonly List<ElementaryFile> elementaryFiles = new List<ElementaryFile>();
        private VerifyResult verifyResult;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Reads the file at path.
        /// </summary>
        public TachographFile(string path)
        {
            try
            {
                this.data = File.ReadAllBytes(path);
            }
            catch (Exception ex)
            {
                this.FileParseException = ex;
                this.VehicleUnit = new VehicleUnit(this.data, new List<TREPBlock>());
                return;
            }
            this.Parse();
        }

        /// <summary>
        /// Reads the file's bytes.
        /// </summary>
        public TachographFile(byte[] data)
        {
            this.data = data ?? new byte[0];
            this.Parse();
        }

        #endregion Constructors

        #region Public properties

        public Types Type { get; private set; }
        public bool IsFileParseSuccessful { get { return this.FileParseException == null; } }
        /// <summary>
        /// Why the file could not be read; null when it was.
        /// </summary>
        public Exception FileParseException { get; private set; }
        /// <summary>
        /// The driver card; null unless Type is DriverCard.
        /// </summary>
        public DriverCard DriverCard { get; private set; }
        /// <summary>
        /// The workshop card; null unless Type is WorkshopCard.
        /// </summary>
        public WorkshopCard WorkshopCard { get; private set; }
        /// <summary>
        /// The vehicle unit. A file that is not a vehicle-unit download gives a unit with no TREP,
        /// so a lookup in it finds nothing.
        /// </summary>
        public VehicleUnit VehicleUnit { get; private set; }
        /// <summary>
        /// True when every signature of the file verifies up to a European root key.
        /// </summary>
        public bool IsVerifySignaturesSuccessful { get { return this.VerifySignatures().IsSuccessful; } }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Verifies the file's signatures with the certificates it carries. The result is kept, so
        /// the check runs once.
        /// </summary>
        public VerifyResult VerifySignatures()
        {
            if (this.verifyResult == null)
            {
                if (!this.IsFileParseSuccessful)
                    this.verifyResult = new VerifyResult(this.FileParseException);
                else
                    this.verifyResult = SignatureVerifier.Verify(this);
            }
            return this.verifyResult;
        }

        /// <summary>
        /// The file name of the download under a naming convention (see NamingConventions):
        /// 0: C_yyyyMMdd_HHmm_Initial_Surname_CardNumber.DDD, M_yyyyMMdd_HHmm_Registration.DDD;
        /// 1: Surname FirstNames yyyy-MM-dd HH-mm.DDD, Registration yyyy-MM-dd HH-mm.DDD;
        /// 2: CardNumber_yyyyMMddHHmmss.DDD, Registration_yyyyMMddHHmmss.DDD.
        /// Any other index is taken as 0. Empty for a file that is no tachograph download.
        /// </summary>
        public string GetFileName(DateTime downloadDate, int namingConvention)
        {
            string surname, firstNames, cardNumber;
            switch (this.Type)
            {
                case Types.DriverCard:
                    surname = this.DriverCard.CardHolderSurname.Trim();
                    firstNames = this.DriverCard.CardHolderFirstNames.Trim();
                    cardNumber = this.DriverCard.CardNumber.ToString().Trim();
                    break;
                case Types.WorkshopCard:
                    surname = this.WorkshopCard.CardHolderSurname.Trim();
                    firstNames = this.WorkshopCard.CardHolderFirstNames.Trim();
                    cardNumber = this.WorkshopCard.CardNumber.ToString().Trim();
                    break;
                case Types.VehicleUnit:
                    var registration = this.VehicleUnit.VehicleRegistrationNumber.Trim();
                    switch (namingConvention)
                    {
                        case 1:
                            return string.Format(CultureInfo.InvariantCulture, "{0} {1:yyyy-MM-dd HH-mm}.DDD", registration, downloadDate);
                        case 2:
                            return string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMddHHmmss}.DDD", registration, downloadDate);
                        default:
                            return string.Format(CultureInfo.InvariantCulture, "M_{0:yyyyMMdd_HHmm}_{1}.DDD", downloadDate, registration);
                    }
                default:
                    return string.Empty;
            }
            switch (namingConvention)
            {
                case 1:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:yyyy-MM-dd HH-mm}.DDD", surname, firstNames, downloadDate);
                case 2:
                    return string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMddHHmmss}.DDD", cardNumber, downloadDate);
                default:
                    var initial = firstNames.Length == 0 ? string.Empty : firstNames.Substring(0, 1);
                    return string.Format(CultureInfo.InvariantCulture, "C_{0:yyyyMMdd_HHmm}_{1}_{2}_{3}.DDD", downloadDate, initial, surname, cardNumber);
            }
        }

        #endregion Public methods

        #region Internal members

        internal byte[] Data { get { return this.data; } }

        internal List<ElementaryFile> ElementaryFiles { get { return this.elementaryFiles; } }

        /// <summary>
        /// Returns the data of a card EF, the generation 1 copy (tag type 0) before the
        /// generation 2 one (tag type 2); null when the file holds neither.
        /// </summary>
        internal byte[] GetElementaryFile(ushort fid)
        {
            var ef = this.elementaryFiles.Find(e => e.Fid == fid && e.Type == 0)
                ?? this.elementaryFiles.Find(e => e.Fid == fid && e.Type == 2);
            return ef == null ? null : ByteArray.Subbyte(this.data, ef.Offset, ef.Length);
        }

        /// <summary>
        /// The date of the newest record of EF Driver_Activity_Data: activityPointerOldestDayRecord
        /// (2), activityPointerNewestRecord (2), then the cyclic daily records, each starting with
        /// the previous and its own length (2 + 2) and activityRecordDate (4).
        /// </summary>
        internal static TimeReal GetNewestActivityDate(byte[] ef)
        {
            if (ef == null || ef.Length < 12)
                return TimeReal.MinValue;
            int cyclicLength = ef.Length - 4;
            int newest = ByteArray.ToUInt16(ef, 2);
            if (newest >= cyclicLength)
                return TimeReal.MinValue;
            var date = new byte[4];
            for (int i = 0; i < 4; i++)
                date[i] = ef[4 + (newest + 4 + i) % cyclicLength];
            return ByteArray.ToTimeReal(date, 0);
        }

        #endregion Internal members

        #region Parsing

        private void Parse()
        {
            try
            {
                if (this.data.Length >= 2 && this.data[0] == 0x76)
                {
                    this.VehicleUnit = new VehicleUnit(this.data, TREPBlock.ReadAll(this.data));
                    this.Type = Types.VehicleUnit;
                }
                else
                {
                    this.ParseCard();
                }
            }
            catch (Exception ex)
            {
                this.FileParseException = ex;
                this.Type = Types.Unknown;
                this.DriverCard = null;
                this.WorkshopCard = null;
                this.VehicleUnit = null;
            }
            if (this.VehicleUnit == null)
                this.VehicleUnit = new VehicleUnit(this.data, new List<TREPBlock>());
        }

        /// <summary>
        /// Reads a card download: each EF as its FID (2), a type (1: 0 data, 1 signature; 2 and 3
        /// the same for generation 2) and a length (2), then its data.
        /// </summary>
        private void ParseCard()
        {
            int position = 0;
            while (position < this.data.Length)
            {
                if (this.data.Length - position < 5)
                    throw new FormatException(string.Format("The card file is truncated at offset {0}.", position));
                var ef = new ElementaryFile
                {
                    Fid = ByteArray.ToUInt16(this.data, position),
                    Type = this.data[position + 2],
                    Length = ByteArray.ToUInt16(this.data, position + 3),
                    Offset = position + 5
                };
                if (ef.Type > 3)
                    throw new FormatException(string.Format("EF {0:X4} at offset {1} has an unknown type {2}.", ef.Fid, position, ef.Type));
                if (ef.Offset + ef.Length > this.data.Length)
                    throw new FormatException(string.Format("EF {0:X4} at offset {1} is truncated.", ef.Fid, position));
                this.elementaryFiles.Add(ef);
                position = ef.Offset + ef.Length;
            }

            // EF Application_Identification starts with typeOfTachographCardId: 1 driver card,
            // 2 workshop card.
            var applicationIdentification = this.GetElementaryFile(0x0501);
            var identification = this.GetElementaryFile(0x0520);
            if (applicationIdentification == null || applicationIdentification.Length == 0 || identification == null)
                throw new FormatException("The file holds no card application identification or identification.");
            switch (applicationIdentification[0])
            {
                case 1:
                    if (identification.Length < 143)
                        throw new FormatException("The driver card identification is too short.");
                    this.DriverCard = new DriverCard(this);
                    this.Type = Types.DriverCard;
                    break;
                case 2:
                    if (identification.Length < 211)
                        throw new FormatException("The workshop card identification is too short.");
                    this.WorkshopCard = new WorkshopCard(this);
                    this.Type = Types.WorkshopCard;
                    break;
                default:
                    throw new FormatException(string.Format("Card type {0} is not a driver or workshop card.", applicationIdentification[0]));
            }
        }

        #endregion Parsing
    }

    /// <summary>
    /// One EF of a card download.
    /// </summary>
    internal class ElementaryFile
    {
        public ushort Fid;
        public byte Type;
        public int Offset;
        public int Length;
    }

    /// <summary>
    /// The outcome of TachographFile.VerifySignatures: Exception says why the signatures could
    /// not be verified and is null when they were.
    /// </summary>
    public class VerifyResult
    {
        internal VerifyResult(Exception exception)
        {
            Exception = exception;
        }

        public bool IsSuccessful { get { return Exception == null; } }
        public Exception Exception { get; private set; }
    }
}
