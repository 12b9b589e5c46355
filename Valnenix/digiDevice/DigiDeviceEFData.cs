/*
 * Reads the elementary files of workshop, company and control tachograph cards through a shared
 * TachographCard, and estimates the total byte size of a card's data from what was read. Each
 * reader class keeps the card it was built with. While reading, it parses a few files (application
 * identification, identification, certificates) into properties that later reads depend on. Record
 * counts from the application identification size the variable-length files. In the workshop
 * reader, the card sign certificate's domain parameters give the signature length for every
 * generation-2 read. So those files must be read before the files sized from them, and CardSize
 * needs them to have been read too.
 */
namespace Valnenix.digiDevice
{
  using Valnenix.System;

  #region WorkshopCard

  /// <summary>
  /// Reads a workshop card. G1 reads pass a fixed 128 and a last argument of 0. G2 reads take the
  /// signature length from CardSignCertificate_G2 and pass 2. The parsed files are cached in
  /// properties, and every G2 read dereferences CardSignCertificate_G2.domainParameters, so
  /// GetEFCardSignCertificate_G2 has to run before them.
  /// </summary>
  class WorkshopCard
  {
    public WorkshopCard(TachographCard tachoCard)
    {
      TachographCard = tachoCard;
    }

    public TachographCard TachographCard { get; private set; }

    #region Data Members
    public WorkshopCardApplicationIdentification_G1 ApplicationIdentification_G1 { get; private set; }
    public WorkshopCardApplicationIdentification_G2 ApplicationIdentification_G2 { get; private set; }
    public WorkshopCardApplicationIdentification_G2v2 ApplicationIdentification_G2v2 { get; private set; }
    public WorkshopCardIdentification Identification { get; private set; }

    public Certificate_G2 CardSignCertificate_G2 { get; private set; }
    public Certificate_G2 CACertificate_G2 { get; private set; }
    public Certificate_G2 LinkCertificate_G2 { get; private set; }
    #endregion Data Members

    #region get Data Members
    /// <summary>
    /// The reply carries a header before the record. The 16-bit value at offset 3 is the body
    /// length and the body starts at offset 5, so a length of 11 yields bytes 5 to 15. The parsed
    /// counts feed the G1 calibration, events, faults, activity, vehicles and places reads and
    /// CardSize.
    /// </summary>
    public byte[] GetEFApplicationIdentification_G1()
    {
      byte[] data = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x01 }, 11, 128, 0);
      ApplicationIdentification_G1 = new WorkshopCardApplicationIdentification_G1(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }
    /// <summary>
    /// Same header layout as the G1 read. The parsed counts size every G2 variable-length read, and
    /// its type and structure version decide which blocks CardSize adds. Needs
    /// CardSignCertificate_G2 already loaded.
    /// </summary>
    public byte[] GetEFApplicationIdentification_G2()
    {
      byte[] data = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x01 }, 19,
  (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
      ApplicationIdentification_G2 = new WorkshopCardApplicationIdentification_G2(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }
    /// <summary>
    /// A separate file from the G2 application identification; its counts size the border-crossing,
    /// load/unload and load-type reads, so it must be read before them.
    /// </summary>
    public byte[] GetEFApplicationIdentification_G2v2()
    {
      byte[] data = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x25 }, 10,
  (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
      ApplicationIdentification_G2v2 = new WorkshopCardApplicationIdentification_G2v2(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    /// <summary>
    /// Returned raw and not parsed, read without a signature; the 194 matches what CardSize adds
    /// for this file.
    /// </summary>
    public byte[] GetEFCardCertificate_G1()
    {
      return TachographCard.TransmitWithResults(new byte[] { 0xC1, 0x00 }, 194, 0);
    }

    /// <summary>
    /// Must run before any other G2 read on this card, since they all take the signature length
    /// from the domainParameters parsed here and dereference this property.
    /// </summary>
    public byte[] GetEFCardSignCertificate_G2()
    {
      byte[] data = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x01 });
      CardSignCertificate_G2 = new Certificate_G2(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    public byte[] GetEFCACertificate_G1()
    {
      return TachographCard.TransmitWithResults(new byte[] { 0xC1, 0x08 }, 194, 0);
    }
    public byte[] GetEFCACertificate_G2()
    {
      byte[] data = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x08 });
      CACertificate_G2 = new Certificate_G2(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    public byte[] GetEFLinkCertificate_G2()
    {
      byte[] data = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x09 });
      // An empty reply is stored as a certificate built from the empty array. That certificate
      // parses nothing and its ToBytes length is zero, so CardSize adds nothing for it instead of
      // reading a header that isn't there.
      if (data.Length == 0) LinkCertificate_G2 = new Certificate_G2(data);
      else
        LinkCertificate_G2 = new Certificate_G2(
          data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    public byte[] GetEFIdentification_G1()
    {
      byte[] data = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x20 }, 211, 128, 0);
      Identification = new WorkshopCardIdentification(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }
    /// <summary>
    /// Returns the raw reply only; Identification is set solely by the G1 read.
    /// </summary>
    public byte[] GetEFIdentification_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x20 }, 211,
  (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    public byte[] GetEFCardDownload_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x09 }, 2, 128, 0);
    }
    public byte[] GetEFCardDownload_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x09 }, 2,
  (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }
    /// <summary>
    /// Selects the card-download file before writing, then passes the same file id to
    /// TransmitWrite.
    /// </summary>
    public void WriteEFCardDownload(byte[] data)
    {
      TachographCard.SelectEF(new byte[] { 0x05, 0x09 });
      TachographCard.TransmitWrite(new byte[] { 0x05, 0x09 }, 0,
        data);
    }

    /// <summary>
    /// Length is 105 bytes per calibration record plus 3; with 88 records, 105 * 88 + 3 = 9243. The
    /// count comes from ApplicationIdentification_G1, a struct whose counts are zero until that
    /// file is read, which would give a length of just 3.
    /// </summary>
    public byte[] GetEFCalibration_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x0A },
        105 * ApplicationIdentification_G1.noOfCalibrationRecords + 3,
        128, 0);
    }
    /// <summary>
    /// G2 calibration records take 178 bytes each plus 4; for example, 10 records give 1784.
    /// </summary>
    public byte[] GetEFCalibration_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x0A },
        178 * ApplicationIdentification_G2.noOfCalibrationRecords + 4,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    /// <summary>
    /// 144 bytes per event slot with no fixed overhead; 6 events per type give 864. The G2 read
    /// below uses 264 per slot instead.
    /// </summary>
    public byte[] GetEFEventsData_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x02 },
        144 * ApplicationIdentification_G1.noOfEventsPerType,
        128, 0);
    }
    public byte[] GetEFEventsData_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x02 },
        264 * ApplicationIdentification_G2.noOfEventsPerType,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    /// <summary>
    /// Both generations use 48 bytes per fault slot; only the count's source and the signature
    /// arguments differ.
    /// </summary>
    public byte[] GetEFFaultsData_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x03 },
        48 * ApplicationIdentification_G1.noOfFaultsPerType,
        128, 0);
    }
    public byte[] GetEFFaultsData_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x03 },
        48 * ApplicationIdentification_G2.noOfFaultsPerType,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    /// <summary>
    /// Length is the activity structure length declared by the card itself plus 4, so it varies per
    /// card rather than per record.
    /// </summary>
    public byte[] GetEFDriverActivityData_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x04 },
        ApplicationIdentification_G1.activityStructureLength + 4,
        128, 0);
    }
    public byte[] GetEFDriverActivityData_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x04 },
        ApplicationIdentification_G2.activityStructureLength + 4,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    /// <summary>
    /// 31 bytes per vehicle record plus 2 in G1, against 48 plus 2 in the G2 read below; 84 records
    /// give 2606 here.
    /// </summary>
    public byte[] GetEFVehiclesUsed_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x05 },
        31 * ApplicationIdentification_G1.noOfCardVehicleRecords + 2, 128, 0);
    }
    public byte[] GetEFVehiclesUsed_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x05 },
        48 * ApplicationIdentification_G2.noOfCardVehicleRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    /// <summary>
    /// G1 place records are 10 bytes plus 1, while the G2 read uses 21 bytes plus 2.
    /// </summary>
    public byte[] GetEFPlaces_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x06 },
        10 * ApplicationIdentification_G1.noOfCardPlaceRecords + 1, 128, 0);
    }
    public byte[] GetEFPlaces_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x06 },
        21 * ApplicationIdentification_G2.noOfCardPlaceRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    public byte[] GetEFCurrentUsage_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x07 }, 19, 128, 0);
    }
    public byte[] GetEFCurrentUsage_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x07 }, 19,
  (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    public byte[] GetEFControlActivityData_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x08 }, 46, 128, 0);
    }
    public byte[] GetEFControlActivityData_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x08 }, 46,
  (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    /// <summary>
    /// The G1 read asks for a fixed 10 bytes, while the G2 read is sized from
    /// noOfSpecificConditionRecords at 5 bytes each plus 2.
    /// </summary>
    public byte[] GetEFSpecificConditions_G1()
    {
      return TachographCard.TransmitWithSignature(new byte[] {0x05, 0x22}, 10, 128, 0);
    }
    public byte[] GetEFSpecificConditions_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] {0x05, 0x22},
        5 * ApplicationIdentification_G2.noOfSpecificConditionRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    public byte[] GetEFVehicleUnitsUsed_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] {0x05, 0x23},
        10 * ApplicationIdentification_G2.noOfCardVehicleUnitRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    public byte[] GetEFGNSSPlaces_G2()
    {
      return TachographCard.TransmitWithSignature(new byte[] {0x05, 0x24},
        18 * ApplicationIdentification_G2.noOfGNSSADRecords +  2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }
    
    /// <summary>
    /// Sized from the same place count as GetEFPlaces_G2, at 5 bytes per record plus 2; the GNSS
    /// authentication read below follows the same pattern with the GNSS count.
    /// </summary>
    public byte[] GetEFPlacesAuthentication()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x26 },
        5 * ApplicationIdentification_G2.noOfCardPlaceRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    public byte[] GetEFGNSSPlacesAuthentication()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x27 },
        5 * ApplicationIdentification_G2.noOfGNSSADRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    /// <summary>
    /// This and the next two reads take their counts from ApplicationIdentification_G2v2, so
    /// GetEFApplicationIdentification_G2v2 must have run first.
    /// </summary>
    public byte[] GetEFBorderCrossing()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x28 },
        17 * ApplicationIdentification_G2v2.noOfBorderCrossingRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    public byte[] GetEFLoadUnloadOperations()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x29 },
        20 * ApplicationIdentification_G2v2.noOfLoadUnloadRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    public byte[] GetEFLoadTypeEntries()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x30 },
        5 * ApplicationIdentification_G2v2.noOfLoadTypeEntryRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }

    /// <summary>
    /// Uses the G2 calibration count at 27 bytes per record plus 2, in step with
    /// GetEFCalibration_G2.
    /// </summary>
    public byte[] GetEFCalibrationAdditionalData()
    {
      return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x31 },
        27 * ApplicationIdentification_G2.noOfCalibrationRecords + 2,
        (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 2);
    }
    #endregion get Data Members

    #region Card Size
    /// <summary>
    /// Adds up the lengths requested by the read methods, plus fixed overheads, in three blocks.
    /// The G1 block is always added. The G2 block is added only when the G2 identification reports
    /// a workshop card. The G2v2 block is added only when its structure version is "0101".
    /// ApplicationIdentification_G2 is dereferenced unconditionally, and the G2 blocks also need
    /// the certificates and G2v2 identification.
    /// </summary>
    public int CardSize
    {
      get
      {
        int size = 0;

        // GetEFApplicationIdentification_G1
        size += 11;

        // GetEFCardCertificate_G1
        size += 194;

        // GetEFCACertificate_G1
        size += 194;

        // GetEFIdentification_G1
        size += 211;

        // GetEFCardDownload_G1 
        size += 2;

        // GetEFCalibration_G1 
        size += 105 * ApplicationIdentification_G1.noOfCalibrationRecords + 3;

        // GetEFEventsData_G1 
        size += 144 * ApplicationIdentification_G1.noOfEventsPerType;

        // GetEFFaultsData_G1 
        size += 48 * ApplicationIdentification_G1.noOfFaultsPerType;

        // GetEFDriverActivityData_G1 
        size += ApplicationIdentification_G1.activityStructureLength + 4;

        // GetEFVehiclesUsed_G1 
        size += 31 * ApplicationIdentification_G1.noOfCardVehicleRecords + 2;

        // GetEFPlaces_G1 
        size += 10 * ApplicationIdentification_G1.noOfCardPlaceRecords + 1;

        // GetEFCurrentUsage_G1
        size += 19;

        // GetEFControlActivityData_G1
        size += 46;

        // GetEFSpecificConditions_G1
        size += 10;

        // file headers and signatures
        size += 12 * (128 + 10) + 2 * 5;

        size += 43;


        // The certificate term in this block is 150 plus 14 signature lengths plus the three
        // certificates' raw lengths. With a signature length of 64 and certificates of 200, 200
        // and 0 bytes, it adds 150 + 896 + 400 = 1446.
        if (ApplicationIdentification_G2.typeOfTachographCardID ==
          EquipmentType.WorkshopCard)
        {
          // GetEFApplicationIdentification_G2
          size += 19;

          // GetEFCardSignCertificate_G2
          size += 150 + 14 * ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters) +
            CardSignCertificate_G2.ToBytes().Length + CACertificate_G2.ToBytes().Length +
            LinkCertificate_G2.ToBytes().Length;

          // GetEFIdentification_G2
          size += 211;

          // GetEFCardDownload_G2 
          size += 2;

          // GetEFCalibration_G2 
          size += 178 * ApplicationIdentification_G2.noOfCalibrationRecords + 4;

          // GetEFEventsData_G2 
          size += 264 * ApplicationIdentification_G2.noOfEventsPerType;

          // GetEFFaultsData_G2 
          size += 48 * ApplicationIdentification_G2.noOfFaultsPerType;

          // GetEFDriverActivityData_G2 
          size += ApplicationIdentification_G2.activityStructureLength + 4;

          // GetEFVehiclesUsed_G2 
          size += 48 * ApplicationIdentification_G2.noOfCardVehicleRecords + 2;

          // GetEFPlaces_G2 
          size += 21 * ApplicationIdentification_G2.noOfCardPlaceRecords + 2;

          // GetEFCurrentUsage_G2
          size += 19;

          // GetEFControlActivityData_G2
          size += 46;

          // GetEFSpecificConditions_G2
          size += 5 * ApplicationIdentification_G2.noOfSpecificConditionRecords + 2;
          
          // GetEFVehicleUnitsUsed_G2
          size += 10 * ApplicationIdentification_G2.noOfCardVehicleUnitRecords + 2;

          // GetEFGNSSPlaces_G2
          size += 18 * ApplicationIdentification_G2.noOfGNSSADRecords + 2;
        }

        // Not nested in the workshop check, so it runs whenever the version matches and then needs
        // CardSignCertificate_G2 and ApplicationIdentification_G2v2. Its header term is 70 plus 7
        // signatures, for example 70 + 7 * 64 = 518.
        if (ApplicationIdentification_G2.cardStructureVersion == "0101")
        {
          // file headers and signatures
          size += 70 + 7 * ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters);

          // GetEFApplicationIdentification_G2v2
          size += 10;

          // GetEFPlacesAuthentication
          size += 5 * ApplicationIdentification_G2.noOfCardPlaceRecords + 2;

          // GetEFGNSSPlacesAuthentication
          size += 5 * ApplicationIdentification_G2.noOfGNSSADRecords + 2;

          // GetEFBorderCrossing
          size += 17 * ApplicationIdentification_G2v2.noOfBorderCrossingRecords + 2;

          // GetEFLoadUnloadOperations
          size += 20 * ApplicationIdentification_G2v2.noOfLoadUnloadRecords + 2;

          // GetEFLoadTypeEntries
          size += 5 * ApplicationIdentification_G2v2.noOfLoadTypeEntryRecords + 2;

          // GetEFCalibrationAdditionalData
          size += 27 * ApplicationIdentification_G2.noOfCalibrationRecords + 2;
        }
        return size;
      }
    }
    #endregion Card Size
  }
  #endregion WorkshopCard

  #region CompanyCard

  /// <summary>
  /// Reads a company card through TransmitWithResults with no signature arguments; the last
  /// argument is 0 for G1 reads and 2 for G2 reads. Only the CA and link certificates are cached.
  /// </summary>
  class CompanyCard
  {
    public CompanyCard(TachographCard tachoCard)
    {
      TachographCard = tachoCard;
    }

    public TachographCard TachographCard { get; private set; }

    #region Data Members
    public CompanyCardApplicationIdentification ApplicationIdentification_G1 { get; private set; }
    public CompanyCardApplicationIdentification ApplicationIdentification_G2 { get; private set; }
    public CompanyCardIdentification Identification { get; private set; }
    public Certificate_G2 CACertificate_G2 { get; private set; }
    public Certificate_G2 LinkCertificate_G2 { get; private set; }
    #endregion Data Members

    #region get Data Members
    /// <summary>
    /// Both generations read the same file id with a 5-byte length and parse into the same type;
    /// only the last argument differs.
    /// </summary>
    public byte[] GetEFApplicationIdentification_G1()
    {
      byte[] data = TachographCard.TransmitWithResults(new byte[] { 0x05, 0x01 }, 5, 0);
      ApplicationIdentification_G1 = new CompanyCardApplicationIdentification(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }
    public byte[] GetEFApplicationIdentification_G2()
    {
      byte[] data = TachographCard.TransmitWithResults(new byte[] { 0x05, 0x01 }, 5, 2);
      ApplicationIdentification_G2 = new CompanyCardApplicationIdentification(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    public byte[] GetEFCardCertificate_G1()
    {
      return TachographCard.TransmitWithResults(new byte[] { 0xC1, 0x00 }, 194, 0);
    }

    public byte[] GetEFCACertificate_G1()
    {
      return TachographCard.TransmitWithResults(new byte[] { 0xC1, 0x08 }, 194, 0);
    }
    public byte[] GetEFCACertificate_G2()
    {
      byte[] data = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x08 });
      CACertificate_G2 = new Certificate_G2(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    /// <summary>
    /// An empty reply becomes an empty certificate with a zero-length ToBytes, which CardSize then
    /// adds as zero.
    /// </summary>
    public byte[] GetEFLinkCertificate_G2()
    {
      byte[] data = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x09 });
      if (data.Length == 0) LinkCertificate_G2 = new Certificate_G2(data);
      else
        LinkCertificate_G2 = new Certificate_G2(
          data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    /// <summary>
    /// Only a G2 identification read exists for this card; it parses the body at offset 5 into
    /// Identification.
    /// </summary>
    public byte[] GetEFIdentification_G2()
    {
      byte[] data = TachographCard.TransmitWithResults(new byte[] { 0x05, 0x20 }, 139, 2);
      Identification = new CompanyCardIdentification(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    /// <summary>
    /// 46 bytes per company activity record plus 2; with 200 records, 46 * 200 + 2 = 9202. The
    /// count comes from the matching application identification, which must be read first.
    /// </summary>
    public byte[] GetEFCompanyActivityData_G1()
    {
      return TachographCard.TransmitWithResults(new byte[] {0x05, 0x0D},
        46 * ApplicationIdentification_G1.noOfCompanyActivityRecords + 2, 0);
    }

    public byte[] GetEFCompanyActivityData_G2()
    {
      return TachographCard.TransmitWithResults(new byte[] {0x05, 0x0D},
        46 * ApplicationIdentification_G2.noOfCompanyActivityRecords + 2, 2);
    }


    #endregion get Data Members

    #region Card Size
    /// <summary>
    /// The G1 part is always 5 + 194 + 194 + 20 + 43 = 456 bytes plus the activity data. The G2
    /// part is added only when the G2 identification reports a company card. It then uses the CA
    /// and link certificates' raw lengths, so those must be loaded.
    /// </summary>
    public int CardSize
    {
      get
      {
        int size = 0;

        // GetEFApplicationIdentification_G1
        size += 5;

        // GetEFCardCertificate_G1
        size += 194;

        // GetEFCACertificate_G1
        size += 194;

        // file headers
        size += 4 * 5;

        size += 43;

        // GetEFCompanyActivityData_G1
        size += 46 * ApplicationIdentification_G1.noOfCompanyActivityRecords + 2;


        if (ApplicationIdentification_G2.typeOfTachographCardID ==
          EquipmentType.CompanyCard)
        {
          // GetEFApplicationIdentification_G2
          size += 5;

          // GetEFCACertificate_G2
          size += 20 + CACertificate_G2.ToBytes().Length + LinkCertificate_G2.ToBytes().Length;

          // GetEFIdentification_G2
          size += 139;

          // GetEFCompanyActivityData_G2
          size += 46 * ApplicationIdentification_G2.noOfCompanyActivityRecords + 2;

        }
        return size;
      }
    }
    #endregion Card Size
  }
  #endregion CompanyCard

  #region ControlCard

  /// <summary>
  /// Same shape as CompanyCard for control cards, with a 211-byte identification and controller
  /// activity data in place of company activity.
  /// </summary>
  class ControlCard
  {
    public ControlCard(TachographCard tachoCard)
    {
      TachographCard = tachoCard;
    }

    public TachographCard TachographCard { get; private set; }

    #region Data Members
    public ControlCardApplicationIdentification ApplicationIdentification_G1 { get; private set; }
    public ControlCardApplicationIdentification ApplicationIdentification_G2 { get; private set; }
    public ControlCardIdentification Identification { get; private set; }
    public Certificate_G2 CACertificate_G2 { get; private set; }
    public Certificate_G2 LinkCertificate_G2 { get; private set; }
    #endregion Data Members

    #region get Data Members
    public byte[] GetEFApplicationIdentification_G1()
    {
      byte[] data = TachographCard.TransmitWithResults(new byte[] { 0x05, 0x01 }, 5, 0);
      ApplicationIdentification_G1 = new ControlCardApplicationIdentification(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }
    public byte[] GetEFApplicationIdentification_G2()
    {
      byte[] data = TachographCard.TransmitWithResults(new byte[] { 0x05, 0x01 }, 5, 2);
      ApplicationIdentification_G2 = new ControlCardApplicationIdentification(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    public byte[] GetEFCardCertificate_G1()
    {
      return TachographCard.TransmitWithResults(new byte[] { 0xC1, 0x00 }, 194, 0);
    }

    public byte[] GetEFCACertificate_G1()
    {
      return TachographCard.TransmitWithResults(new byte[] { 0xC1, 0x08 }, 194, 0);
    }
    public byte[] GetEFCACertificate_G2()
    {
      byte[] data = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x08 });
      CACertificate_G2 = new Certificate_G2(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }

    public byte[] GetEFLinkCertificate_G2()
    {
      byte[] data = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x09 });
      if (data.Length == 0) LinkCertificate_G2 = new Certificate_G2(data);
      else
        LinkCertificate_G2 = new Certificate_G2(
          data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }


    public byte[] GetEFIdentification_G2()
    {
      byte[] data = TachographCard.TransmitWithResults(new byte[] { 0x05, 0x20 }, 211, 2);
      Identification = new ControlCardIdentification(
        data.Subbyte(5, (int)data.ToUInt16(3)));
      return data;
    }


    /// <summary>
    /// 46 bytes per control activity record plus 2, counted from the matching application
    /// identification.
    /// </summary>
    public byte[] GetEFControllerActivityData_G1()
    {
      return TachographCard.TransmitWithResults(new byte[] { 0x05, 0x0C },
        46 * ApplicationIdentification_G1.noOfControlActivityRecords + 2, 0);
    }

    public byte[] GetEFControllerActivityData_G2()
    {
      return TachographCard.TransmitWithResults(new byte[] { 0x05, 0x0C },
        46 * ApplicationIdentification_G2.noOfControlActivityRecords + 2, 2);
    }

    #endregion get Data Members

    #region Card Size
    /// <summary>
    /// Same layout as the company card total: a fixed 456 G1 bytes plus activity, then, only for a
    /// control card, 5 + 20 + both certificate lengths + 211 + activity.
    /// </summary>
    public int CardSize
    {
      get
      {
        int size = 0;

        // GetEFApplicationIdentification_G1
        size += 5;

        // GetEFCardCertificate_G1
        size += 194;

        // GetEFCACertificate_G1
        size += 194;

        // file headers
        size += 4 * 5;

        size += 43;

        // GetEFControllerActivityData_G1
        size += 46 * ApplicationIdentification_G1.noOfControlActivityRecords + 2;

        if (ApplicationIdentification_G2.typeOfTachographCardID ==
          EquipmentType.ControlCard)
        {
          // GetEFApplicationIdentification_G2
          size += 5;

          // GetEFCACertificate_G2
          size += 20 + CACertificate_G2.ToBytes().Length + LinkCertificate_G2.ToBytes().Length;

          // GetEFIdentification_G2
          size += 211;

          // GetEFControllerActivityData_G2

          size += 46 * ApplicationIdentification_G2.noOfControlActivityRecords + 2;
        }
        return size;
      }
    }
    #endregion Card Size
  }
  #endregion ControlCard
}
