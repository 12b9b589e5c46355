/*
 * Reads a driver card's elementary files through a TachographCard and keeps the parsed application
 * identifications, identification and G2 certificates as properties. Each getter returns the raw
 * buffer built by TachographCard: a 5-byte header (2-byte file id, tag, 16-bit length), then the
 * data. For signed reads, a second block with the signature follows. The parsing getters take the
 * data out with Subbyte(buffer, 5, length read at offset 3). Call order matters: every G2 signed
 * read sizes its signature from CardSignCertificate_G2, and every record-based read sizes itself
 * from the matching application identification, so those getters must run first. CardSize adds up
 * an expected total from the same loaded values.
 */
using Valnenix.System;

namespace Valnenix.digiDevice
{
    internal class DriverCard
    {
        public DriverCard(TachographCard tachoCard)
        {
            TachographCard = tachoCard;
        }

        #region Properties

        public TachographCard TachographCard { get; private set; }

        /// <summary>
        /// Set by GetEFApplicationIdentification_G1; its record counts size the G1 events, faults,
        /// activity, vehicles and places reads and the G1 part of CardSize.
        /// </summary>
        public DriverCardApplicationIdentification_G1 ApplicationIdentification_G1 { get; private set; }

        /// <summary>
        /// Set by GetEFApplicationIdentification_G2; its counts size the G2 record reads, and in
        /// CardSize its card type decides whether the G2 section is counted.
        /// </summary>
        public DriverCardApplicationIdentification_G2 ApplicationIdentification_G2 { get; private set; }

        /// <summary>
        /// Set by GetEFApplicationIdentification_G2v2; sizes the border crossing, load/unload and
        /// load type reads.
        /// </summary>
        public DriverCardApplicationIdentification_G2v2 ApplicationIdentification_G2v2 { get; private set; }

        public DriverCardIdentification Identification { get; private set; }

        /// <summary>
        /// Set by GetEFCardSignCertificate_G2; its domainParameters give the signature length of
        /// every G2 signed read, so such a read before this is loaded dereferences a null property.
        /// </summary>
        public Certificate_G2 CardSignCertificate_G2 { get; private set; }

        public Certificate_G2 CACertificate_G2 { get; private set; }

        /// <summary>
        /// Can wrap an empty buffer when the card's file holds no certificate; see
        /// GetEFLinkCertificate_G2.
        /// </summary>
        public Certificate_G2 LinkCertificate_G2 { get; private set; }

        #endregion

        public byte[] GetEFApplicationIdentification_G1()
        {
            // G1 reads use a fixed 128-byte signature and tag 0x00, so the returned buffer holds
            // the 10 data bytes tagged 0x00 followed by the signature block tagged 0x01.
            byte[] buffer = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x01 }, 0x000A, 128, 0x00);
            // Bytes 3-4 hold the data length written by TransmitWithResults; slicing from offset 5
            // for that many bytes keeps only the data and leaves out the trailing signature block.
            ApplicationIdentification_G1 = new DriverCardApplicationIdentification_G1(ByteArray.Subbyte(buffer, 5, (int)ByteArray.ToUInt16(buffer, 3)));
            return buffer;
        }

        public byte[] GetEFApplicationIdentification_G2()
        {
            // Reads 0x0011 (17) bytes with tag 0x02, so the signature block is tagged 0x03;
            // CardSignCertificate_G2 must already be loaded.
            byte[] buffer = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x01 }, 0x0011, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
            ApplicationIdentification_G2 = new DriverCardApplicationIdentification_G2(ByteArray.Subbyte(buffer, 5, (int)ByteArray.ToUInt16(buffer, 3)));
            return buffer;
        }

        public byte[] GetEFApplicationIdentification_G2v2()
        {
            // Reads a different file from the G2 identification, 10 bytes long, signed with the G2
            // signature length.
            byte[] buffer = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x25 }, 0x000A, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
            ApplicationIdentification_G2v2 = new DriverCardApplicationIdentification_G2v2(ByteArray.Subbyte(buffer, 5, (int)ByteArray.ToUInt16(buffer, 3)));
            return buffer;
        }

        public byte[] GetEFCardCertificate_G1()
        {
            // Plain certificate read without signature: 0x00C2 (194) bytes under tag 0x00.
            return TachographCard.TransmitWithResults(new byte[] { 0xC1, 0x00 }, 0x00C2, 0x00);
        }

        public byte[] GetEFCardSignCertificate_G2()
        {
            // GetCertificate_G2 sizes the read from the certificate's own length field and returns
            // the same 5-byte header layout with tag 0x02, so the same slice applies.
            byte[] buffer = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x01 });
            CardSignCertificate_G2 = new Certificate_G2(ByteArray.Subbyte(buffer, 5, (int)ByteArray.ToUInt16(buffer, 3)));
            return buffer;
        }

        public byte[] GetEFCACertificate_G1()
        {
            return TachographCard.TransmitWithResults(new byte[] { 0xC1, 0x08 }, 0x00C2, 0x00);
        }

        public byte[] GetEFCACertificate_G2()
        {
            byte[] buffer = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x08 });
            CACertificate_G2 = new Certificate_G2(ByteArray.Subbyte(buffer, 5, (int)ByteArray.ToUInt16(buffer, 3)));
            return buffer;
        }

        public byte[] GetEFLinkCertificate_G2()
        {
            byte[] buffer = TachographCard.GetCertificate_G2(new byte[] { 0xC1, 0x09 });
            // GetCertificate_G2 returns an empty array when the file does not start with the 0x7F
            // 0x21 tag; there is then no header to slice, so the certificate is built from the
            // empty buffer and CardSize still serialises it.
            if (buffer.Length == 0) LinkCertificate_G2 = new Certificate_G2(buffer);
            else LinkCertificate_G2 = new Certificate_G2(ByteArray.Subbyte(buffer, 5, (int)ByteArray.ToUInt16(buffer, 3)));
            return buffer;
        }

        public byte[] GetEFIdentification_G1()
        {
            // Reads 0x008F (143) bytes and parses only the data part into Identification.
            byte[] buffer = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x20 }, 0x008F, 128, 0x00);
            Identification = new DriverCardIdentification(ByteArray.Subbyte(buffer, 5, (int)ByteArray.ToUInt16(buffer, 3)));
            return buffer;
        }

        public byte[] GetEFIdentification_G2()
        {
            // Unlike the G1 read, the G2 identification is returned raw and Identification is left
            // unchanged.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x20 }, 0x008F, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFCardDownload_G1()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x0E }, 0x0004, 128, 0x00);
        }

        public byte[] GetEFCardDownload_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x0E }, 0x0004, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        /// <summary>
        /// Writes data at offset 0 of the card download file with one UPDATE BINARY; TransmitWrite
        /// selects the file itself before writing.
        /// </summary>
        public void WriteEFCardDownload(byte[] data)
        {
            TachographCard.SelectEF(new byte[] { 0x05, 0x0E });
            TachographCard.TransmitWrite(new byte[] { 0x05, 0x0E }, 0x0000, data);
        }

        public byte[] GetEFDrivingLicenceInfo_G1()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x21 }, 0x0035, 128, 0x00);
        }

        public byte[] GetEFDrivingLicenceInfo_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x21 }, 0x0035, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFEventsData_G1()
        {
            // 144 bytes per event times noOfEventsPerType; for example 12 per type gives 1728
            // bytes, which TransmitWithResults reads in seven chunks of up to 255 bytes.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x02 }, 144 * ApplicationIdentification_G1.noOfEventsPerType, 128, 0x00);
        }

        public byte[] GetEFEventsData_G2()
        {
            // G2 event records are 264 bytes each; needs both ApplicationIdentification_G2 and
            // CardSignCertificate_G2.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x02 }, 264 * ApplicationIdentification_G2.noOfEventsPerType, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFFaultsData_G1()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x03 }, 48 * ApplicationIdentification_G1.noOfFaultsPerType, 128, 0x00);
        }

        public byte[] GetEFFaultsData_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x03 }, 48 * ApplicationIdentification_G2.noOfFaultsPerType, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFDriverActivityData_G1()
        {
            // activityStructureLength plus 4 bytes; for example 13776 gives 13780, still below
            // 0x8000, so plain READ BINARY is used.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x04 }, ApplicationIdentification_G1.activityStructureLength + 4, 128, 0x00);
        }

        public byte[] GetEFDriverActivityData_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x04 }, ApplicationIdentification_G2.activityStructureLength + 4, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFVehiclesUsed_G1()
        {
            // 31 bytes per vehicle record plus 2; 84 records give 2606 bytes.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x05 }, 31 * ApplicationIdentification_G1.noOfCardVehicleRecords + 2, 128, 0x00);
        }

        public byte[] GetEFVehiclesUsed_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x05 }, 48 * ApplicationIdentification_G2.noOfCardVehicleRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFPlaces_G1()
        {
            // G1 places add 1 byte to the records where G2 adds 2; 112 records give 10 * 112 + 1 =
            // 1121 bytes here.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x06 }, 10 * ApplicationIdentification_G1.noOfCardPlaceRecords + 1, 128, 0x00);
        }

        public byte[] GetEFPlaces_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x06 }, 21 * ApplicationIdentification_G2.noOfCardPlaceRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFCurrentUsage_G1()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x07 }, 19, 128, 0x00);
        }

        public byte[] GetEFCurrentUsage_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x07 }, 19, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFControlActivityData_G1()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x08 }, 46, 128, 0x00);
        }

        public byte[] GetEFControlActivityData_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x08 }, 46, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFSpecificConditions_G1()
        {
            // G1 specific conditions use a fixed 5 * 56 = 280 bytes rather than a count from the
            // application identification.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x22 }, 5 * 56, 128, 0x00);
        }

        public byte[] GetEFSpecificConditions_G2()
        {
            // The G2 size comes from noOfSpecificConditionRecords at 5 bytes each, plus 2.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x22 }, 5 * ApplicationIdentification_G2.noOfSpecificConditionRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFVehicleUnitsUsed_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x23 }, 10 * ApplicationIdentification_G2.noOfCardVehicleUnitRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFGNSSPlaces_G2()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x24 }, 18 * ApplicationIdentification_G2.noOfGNSSADRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        /// <summary>
        /// The authentication files reuse the place and GNSS record counts at 5 bytes per record
        /// plus 2.
        /// </summary>
        public byte[] GetEFPlacesAuthentication()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x26 }, 5 * ApplicationIdentification_G2.noOfCardPlaceRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFGNSSPlacesAuthentication()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x27 }, 5 * ApplicationIdentification_G2.noOfGNSSADRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFBorderCrossing()
        {
            // These reads need ApplicationIdentification_G2v2 loaded as well as the G2 sign
            // certificate.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x28 }, 17 * ApplicationIdentification_G2v2.noOfBorderCrossingRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFLoadUnloadOperations()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x29 }, 20 * ApplicationIdentification_G2v2.noOfLoadUnloadRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public byte[] GetEFLoadTypeEntries()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x30 }, 5 * ApplicationIdentification_G2v2.noOfLoadTypeEntryRecords + 2, (byte)ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters), 0x02);
        }

        public int CardSize
        {
            get
            {
                // Reads ApplicationIdentification_G1 and ApplicationIdentification_G2 without a
                // check, so both must be loaded. Starts from a fixed base, then adds record size
                // times count plus header bytes for each section, with the same formulas as the
                // getters.
                int size = 2652;
                // Events Data
                size += (144 * ApplicationIdentification_G1.noOfEventsPerType);
                // Faults Data
                size += (48 * ApplicationIdentification_G1.noOfFaultsPerType);
                // Activity data, sized as in GetEFDriverActivityData_G1.
                size += ApplicationIdentification_G1.activityStructureLength + 4;
                // Vehicles Used
                size += (31 * ApplicationIdentification_G1.noOfCardVehicleRecords + 2);
                // Places
                size += (10 * ApplicationIdentification_G1.noOfCardPlaceRecords + 1);

                // The G2 section counts only when the G2 identification reports a driver card; it
                // then needs all three G2 certificates, including a possibly empty link
                // certificate.
                if (ApplicationIdentification_G2.typeOfTachographCardID == EquipmentType.DriverCard)
                {
                    // The 14 signature lengths match the 14 signed G2 getters of this class. 143,
                    // 17, 53, 19, 46 and 4 equal the fixed data lengths of the G2 identification,
                    // application identification, driving licence, current usage, control activity
                    // and card download reads.
                    size += 150 + 14 * ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters)
                            + CardSignCertificate_G2.ToBytes().Length
                            + CACertificate_G2.ToBytes().Length
                            + LinkCertificate_G2.ToBytes().Length
                            + 143 + 17 + 53 + 19 + 46 + 4;
                    // Events Data
                    size += (264 * ApplicationIdentification_G2.noOfEventsPerType);
                    // Faults Data
                    size += (48 * ApplicationIdentification_G2.noOfFaultsPerType);
                    // Activity Data 
                    size += ApplicationIdentification_G2.activityStructureLength + 4;
                    // Vehicles Used
                    size += (48 * ApplicationIdentification_G2.noOfCardVehicleRecords + 2);
                    // Places
                    size += (21 * ApplicationIdentification_G2.noOfCardPlaceRecords + 2);
                    // GNSS Places
                    size += (18 * ApplicationIdentification_G2.noOfGNSSADRecords + 2);
                    // Specific conditions, as in GetEFSpecificConditions_G2.
                    size += (5 * ApplicationIdentification_G2.noOfSpecificConditionRecords + 2);
                    // Vehicle Units Used
                    size += (10 * ApplicationIdentification_G2.noOfCardVehicleUnitRecords + 2);
                }

                // Exact string comparison; when it matches, ApplicationIdentification_G2v2 must
                // also be loaded.
                if (ApplicationIdentification_G2.cardStructureVersion == "0101")
                {
                    // The 6 signature lengths match the six signed getters that rely on G2v2 data,
                    // and 10 equals the G2v2 application identification read length.
                    size += (60 + 6 * ECDSAHelper.GetSignatureLength(CardSignCertificate_G2.domainParameters) + 10);

                    // Places and GNSS authentication, then border crossings, load/unload
                    // operations and load types, each record count times its size plus 2.
                    size += (5 * ApplicationIdentification_G2.noOfCardPlaceRecords + 2);
                    size += (5 * ApplicationIdentification_G2.noOfGNSSADRecords + 2);
                    size += (17 * ApplicationIdentification_G2v2.noOfBorderCrossingRecords + 2);
                    size += (20 * ApplicationIdentification_G2v2.noOfLoadUnloadRecords + 2);
                    size += (5 * ApplicationIdentification_G2v2.noOfLoadTypeEntryRecords + 2);
                }

                return size;
            }
        }
    }
}
