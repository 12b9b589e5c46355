/*
 * Parses raw tachograph card file bodies into typed records. Certificate_G2 walks a BER-TLV
 * encoded certificate and keeps its raw bytes, while the structs read fixed offsets from an
 * application identification or identification body. The reader classes pass each of them the body
 * portion of a reply and use their counts to size later reads.
 */
namespace Valnenix.digiDevice
{
  using System;
  using Valnenix.System;

  #region Certificates

  /// <summary>
  /// Fields stay at their defaults when their tag is absent; an empty input gives a certificate
  /// with every field unset and a zero-length ToBytes.
  /// </summary>
  class Certificate_G2
  {
    byte[] data;
    public uint certificateProfileIdentifier;
    public byte[] certificateAuthorityReference;
    public byte[] certificateHolderAuthorisation;
    public string domainParameters;
    public byte[] publicPoint;
    public byte[] certificateHolderReference;
    public TimeReal certificateEffectiveDate;
    public TimeReal certificateExpirationDate;
    public byte[] certificateBody;
    public byte[] certificateSignature;

    internal Certificate_G2(byte[] data)
    {
      this.data = data;

      int index = 0;

      while (index < data.Length)
      {
        int tagStart = index;

        uint id = data[index];
        // A first tag byte with all five low bits set takes one more byte, so 7F 21 becomes
        // 0x7F21; only two-byte tags are handled this way.
        if ((id & 0x1F) == 0x1F)
        {
          index++;
          id = id * 256 + (uint)data[index];
        }
        index++;

        int length = -1;

        // Long-form length: the low 7 bits count the length bytes that follow, so 81 C8 means one
        // byte and a length of 200. Index skips those bytes here and the count byte just below. A
        // short-form length is the byte itself.
        if ((data[index] & 0x80) == 0x80)
        {
          length = (int)(data.ToUInt32(index + 1, data[index] & 0x7F));
          index += data[index] & 0x7F;
        }
        else length = data[index];
        index++;

        switch (id)
        {
          // For the enclosing constructed tags the length is zeroed, so the walk steps into their
          // contents instead of skipping over them.
          case 0x7F21:    // Public Key State
            length = 0;
            break;
          case 0x7F4E:    // Certificate State
            // The body spans from this tag's first byte through the end of its contents, header
            // included, before the length is zeroed to descend into it.
            certificateBody = data.Subbyte(tagStart, (index + length - tagStart));
            length = 0;
            break;
          case 0x5F29:    // Certificate Profile Identifier
            certificateProfileIdentifier = data.ToUInt32(index, length);
            break;
          case 0x42:
            certificateAuthorityReference = data.Subbyte(index, length);
            break;
          case 0x5F4C:
            certificateHolderAuthorisation = data.Subbyte(index, length);
            break;
          case 0x7F49:    // Public Key
            length = 0;
            break;
          case 0x06:    // Object Identifier
            domainParameters = data.ToObjectIdentifier(index, length);
            break;
          case 0x86:    // Public Point
            publicPoint = data.Subbyte(index, length);
            break;
          case 0x5F20:    // CHR
            certificateHolderReference = data.Subbyte(index, length);
            break;
          case 0x5F25:    // CED
            // Dates are read from the value start without using the length, which still advances
            // the index afterwards.
            certificateEffectiveDate = data.ToTimeReal(index);
            break;
          case 0x5F24:    // CXD
            certificateExpirationDate = data.ToTimeReal(index);
            break;
          case 0x5F37:    // Signature
            certificateSignature = data.Subbyte(index, length);
            break;
        }

        // Unknown tags fall through the switch and are skipped by their length.
        index += length;
      }
    }

    /// <summary>
    /// Returns the same array given to the constructor, not a copy; CardSize uses its length.
    /// </summary>
    public byte[] ToBytes()
    {
      return data;
    }
  }
  #endregion Certificates

  #region Driver Card EF's

  #region EF_ID

  /// <summary>
  /// Type at 0, two version bytes as a hex string at 1, then counts. The place count is one byte
  /// here but two bytes in the G2 layout.
  /// </summary>
  struct DriverCardApplicationIdentification_G1
  {
    public EquipmentType typeOfTachographCardID;
    public string cardStructureVersion;
    public int noOfEventsPerType;
    public int noOfFaultsPerType;
    public int activityStructureLength;
    public int noOfCardVehicleRecords;
    public int noOfCardPlaceRecords;

    internal DriverCardApplicationIdentification_G1(byte[] data)
    {
      typeOfTachographCardID = (EquipmentType)data.ToUInt8(0);
      cardStructureVersion = data.ToHexString(1, 2);
      noOfEventsPerType = data.ToUInt8(3);
      noOfFaultsPerType = data.ToUInt8(4);
      activityStructureLength = data.ToUInt16(5);
      noOfCardVehicleRecords = data.ToUInt16(7);
      noOfCardPlaceRecords = data.ToUInt8(9);
    }
  }

  struct DriverCardApplicationIdentification_G2
  {
    public EquipmentType typeOfTachographCardID;
    public string cardStructureVersion;
    public int noOfEventsPerType;
    public int noOfFaultsPerType;
    public int activityStructureLength;
    public int noOfCardVehicleRecords;
    public int noOfCardPlaceRecords;
    public int noOfGNSSADRecords;
    public int noOfSpecificConditionRecords;
    public int noOfCardVehicleUnitRecords;

    internal DriverCardApplicationIdentification_G2(byte[] data)
    {
      typeOfTachographCardID = (EquipmentType)data.ToUInt8(0);
      // The two bytes 01 01 give "0101", the value CardSize compares to enable its G2v2 block.
      cardStructureVersion = data.ToHexString(1, 2);
      noOfEventsPerType = data.ToUInt8(3);
      noOfFaultsPerType = data.ToUInt8(4);
      activityStructureLength = data.ToUInt16(5);
      noOfCardVehicleRecords = data.ToUInt16(7);
      noOfCardPlaceRecords = data.ToUInt16(9);
      noOfGNSSADRecords = data.ToUInt16(11);
      noOfSpecificConditionRecords = data.ToUInt16(13);
      noOfCardVehicleUnitRecords = data.ToUInt16(15);
    }
  }

  /// <summary>
  /// Begins with its own length field, then four 16-bit values at offsets 2 to 8, ten bytes in all,
  /// matching the 10 requested by the workshop G2v2 read.
  /// </summary>
  struct DriverCardApplicationIdentification_G2v2
  {
    public int lengthOfFollowingData;
    public int noOfBorderCrossingRecords;
    public int noOfLoadUnloadRecords;
    public int noOfLoadTypeEntryRecords;
    public int vuConfigurationLengthRange;

    internal DriverCardApplicationIdentification_G2v2(byte[] data)
    {
      lengthOfFollowingData = data.ToUInt16(0);
      noOfBorderCrossingRecords = data.ToUInt16(2);
      noOfLoadUnloadRecords = data.ToUInt16(4);
      noOfLoadTypeEntryRecords = data.ToUInt16(6);
      vuConfigurationLengthRange = data.ToUInt16(8);
    }
  }
  #endregion EF_ID

  #region EF_Identification
  struct DriverCardIdentification
  {
    public byte cardIssuingMemberState;
    public string driverIdentification;
    public string cardReplacementIndex;
    public string cardRenewalIndex;
    public string cardIssuingAuthorityName;
    public TimeReal cardIssueDate;
    public TimeReal cardValidityBegin;
    public TimeReal cardExpiryDate;
    public string cardHolderSurname;
    public string cardHolderFirstNames;
    public DateF cardHolderBirthDate;
    public string cardHolderPreferredLanguage;

    /// <summary>
    /// Dates take 4 bytes each at 53, 57 and 61, and names take 36 bytes. The birth date at 137 is
    /// followed by the language at 141, so 143 bytes are read.
    /// </summary>
    internal DriverCardIdentification(byte[] data)
    {
      cardIssuingMemberState = data[0];
      driverIdentification = data.ToIA5String(1, 14);
      cardReplacementIndex = data.ToIA5String(15, 1);
      cardRenewalIndex = data.ToIA5String(16, 1);
      cardIssuingAuthorityName = data.ToString(17, 36);
      cardIssueDate = data.ToTimeReal(53);
      cardValidityBegin = data.ToTimeReal(57);
      cardExpiryDate = data.ToTimeReal(61);
      cardHolderSurname = data.ToString(65, 36);
      cardHolderFirstNames = data.ToString(101, 36);
      cardHolderBirthDate = data.ToDateF(137);
      cardHolderPreferredLanguage = data.ToIA5String(141, 2);
    }
  }
  #endregion EF_Identification

  #endregion Driver Card EF's

  #region WorkshopCard
  struct WorkshopCardApplicationIdentification_G1
  {
    public EquipmentType typeOfTachographCardID;
    public string cardStructureVersion;
    public int noOfEventsPerType;
    public int noOfFaultsPerType;
    public int activityStructureLength;
    public int noOfCardVehicleRecords;
    public int noOfCardPlaceRecords;
    public int noOfCalibrationRecords;

    /// <summary>
    /// Driver G1 layout plus a one-byte calibration count at offset 10, 11 bytes in all, the same
    /// 11 CardSize adds for this file.
    /// </summary>
    internal WorkshopCardApplicationIdentification_G1(byte[] data)
    {
      typeOfTachographCardID = (EquipmentType)data.ToUInt8(0);
      cardStructureVersion = data.ToHexString(1, 2);
      noOfEventsPerType = data.ToUInt8(3);
      noOfFaultsPerType = data.ToUInt8(4);
      activityStructureLength = data.ToUInt16(5);
      noOfCardVehicleRecords = data.ToUInt16(7);
      noOfCardPlaceRecords = data.ToUInt8(9);
      noOfCalibrationRecords = data.ToUInt8(10);
    }
  }
  #endregion WorkshopCard
}
