/*
 * Decodes fixed-layout binary records read from tachograph cards into plain structs, and holds the
 * results of a Wi-Fi scan. Each card struct's constructor takes a byte array that starts at the
 * record's first byte and reads every field at a fixed offset through ByteArray. The array must
 * therefore reach the end of the last field. The three identification structs share the same first
 * 65 bytes and differ only in the name and address fields that follow. WiFiScanInfoCollection
 * gathers WiFiScanInfo values in the order they are added, for enumeration and indexed reading.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Valnenix.System;
using Valnenix.Files;

namespace Valnenix.digiDevice
{
	#region Workshop Cards

	/// <summary>
	/// Reads at least 19 bytes: a type byte, a two-byte version, single-byte values at offsets 3
	/// and 4, then seven two-byte values at offsets 5, 7, 9, 11, 13, 15 and 17.
	/// </summary>
	internal struct WorkshopCardApplicationIdentification_G2
	{

		public EquipmentType typeOfTachographCardID;
		public string cardStructureVersion;
		public int noOfEventsPerType;
		public int noOfFaultsPerType;
		public int activityStructureLength;
		public int noOfCardVehicleRecords;
		public int noOfCardPlaceRecords;
		public int noOfCalibrationRecords;
		public int noOfGNSSADRecords;
		public int noOfSpecificConditionRecords;
		public int noOfCardVehicleUnitRecords;


		internal WorkshopCardApplicationIdentification_G2(byte[] data)
		{
			typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
			// The two bytes at offsets 1–2 are kept as a hex string rather than as a number.
			cardStructureVersion = ByteArray.ToHexString(data, 1, 2);
			noOfEventsPerType = ByteArray.ToUInt8(data, 3);
			noOfFaultsPerType = ByteArray.ToUInt8(data, 4);
			activityStructureLength = ByteArray.ToUInt16(data, 5);
			noOfCardVehicleRecords = ByteArray.ToUInt16(data, 7);
			noOfCardPlaceRecords = ByteArray.ToUInt16(data, 9);
			noOfCalibrationRecords = ByteArray.ToUInt16(data, 11);
			noOfGNSSADRecords = ByteArray.ToUInt16(data, 13);
			noOfSpecificConditionRecords = ByteArray.ToUInt16(data, 15);
			noOfCardVehicleUnitRecords = ByteArray.ToUInt16(data, 17);
		}
	}

	/// <summary>
	/// Reads five consecutive two-byte values at offsets 0 to 8, so the array needs 10 bytes.
	/// </summary>
	internal struct WorkshopCardApplicationIdentification_G2v2
	{
		public int lengthOfFollowingData;
		public int noOfBorderCrossingRecords;
		public int noOfLoadUnloadRecords;
		public int noOfLoadTypeEntryRecords;
		public int vuConfigurationLengthRange;

		internal WorkshopCardApplicationIdentification_G2v2(byte[] data)
		{
			lengthOfFollowingData = ByteArray.ToUInt16(data, 0);
			noOfBorderCrossingRecords = ByteArray.ToUInt16(data, 2);
			noOfLoadUnloadRecords = ByteArray.ToUInt16(data, 4);
			noOfLoadTypeEntryRecords = ByteArray.ToUInt16(data, 6);
			vuConfigurationLengthRange = ByteArray.ToUInt16(data, 8);
		}
	}

	/// <summary>
	/// Reads 211 bytes. After the shared 65-byte block, four 36-byte text fields start at 65, 101,
	/// 137 and 173, and a two-byte language code at 209 ends at 211.
	/// </summary>
	internal struct WorkshopCardIdentification
	{
		public byte cardIssuingMemberState;
		public string ownerIdentification;
		public string cardConsecutiveIndex;
		public string cardReplacementIndex;
		public string cardRenewalIndex;
		public string cardIssuingAuthorityName;
		public TimeReal cardIssueDate;
		public TimeReal cardValidityBegin;
		public TimeReal cardExpiryDate;
		public string workshopName;
		public string workshopAddress;
		public string cardHolderSurname;
		public string cardHolderFirstNames;
		public string cardHolderPreferredLanguage;

		internal WorkshopCardIdentification(byte[] data)
		{
			cardIssuingMemberState = data[0];
			// The 13-character owner identification fills offsets 1–13. The three single-character
			// indices follow at 14, 15 and 16.
			ownerIdentification = ByteArray.ToIA5String(data, 1, 13);
			cardConsecutiveIndex = ByteArray.ToIA5String(data, 14, 1);
			cardReplacementIndex = ByteArray.ToIA5String(data, 15, 1);
			cardRenewalIndex = ByteArray.ToIA5String(data, 16, 1);
			cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
			// Three four-byte times sit back to back: 17 + 36 = 53, then 57 and 61, ending at 65.
			cardIssueDate = ByteArray.ToTimeReal(data, 53);
			cardValidityBegin = ByteArray.ToTimeReal(data, 57);
			cardExpiryDate = ByteArray.ToTimeReal(data, 61);
			workshopName = ByteArray.ToString(data, 65, 36);
			workshopAddress = ByteArray.ToString(data, 101, 36);
			cardHolderSurname = ByteArray.ToString(data, 137, 36);
			cardHolderFirstNames = ByteArray.ToString(data, 173, 36);
			cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 209, 2);
		}

	}

	#endregion

	#region Company Cards

	/// <summary>
	/// Five bytes in all: the type byte, a two-byte version, and a two-byte count at offset 3.
	/// </summary>
	internal struct CompanyCardApplicationIdentification
	{

		public EquipmentType typeOfTachographCardID;
		public string cardStructureVersion;
		public int noOfCompanyActivityRecords;

		internal CompanyCardApplicationIdentification(byte[] data)
		{
			typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
			cardStructureVersion = ByteArray.ToHexString(data, 1, 2);
			noOfCompanyActivityRecords = ByteArray.ToUInt16(data, 3);
		}

	}

	/// <summary>
	/// Matches the workshop layout up to offset 137 but has no cardholder names, so the language
	/// code sits at 137 and 139 bytes are read.
	/// </summary>
	internal struct CompanyCardIdentification
	{

		public byte cardIssuingMemberState;
		public string ownerIdentification;
		public string cardConsecutiveIndex;
		public string cardReplacementIndex;
		public string cardRenewalIndex;
		public string cardIssuingAuthorityName;
		public TimeReal cardIssueDate;
		public TimeReal cardValidityBegin;
		public TimeReal cardExpiryDate;
		public string companyName;
		public string companyAddress;
		public string cardHolderPreferredLanguage;

		internal CompanyCardIdentification(byte[] data)
		{
			cardIssuingMemberState = data[0];
			ownerIdentification = ByteArray.ToIA5String(data, 1, 13);
			cardConsecutiveIndex = ByteArray.ToIA5String(data, 14, 1);
			cardReplacementIndex = ByteArray.ToIA5String(data, 15, 1);
			cardRenewalIndex = ByteArray.ToIA5String(data, 16, 1);
			cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
			cardIssueDate = ByteArray.ToTimeReal(data, 53);
			cardValidityBegin = ByteArray.ToTimeReal(data, 57);
			cardExpiryDate = ByteArray.ToTimeReal(data, 61);
			companyName = ByteArray.ToString(data, 65, 36);
			companyAddress = ByteArray.ToString(data, 101, 36);
			cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 137, 2);
		}

	}

	#endregion

	#region Control Cards

	/// <summary>
	/// Uses the same five-byte layout as the company record, with the count stored as control
	/// activity records.
	/// </summary>
	internal struct ControlCardApplicationIdentification
	{

		public EquipmentType typeOfTachographCardID;
		public string cardStructureVersion;
		public int noOfControlActivityRecords;

		internal ControlCardApplicationIdentification(byte[] data)
		{
			typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
			cardStructureVersion = ByteArray.ToHexString(data, 1, 2);
			noOfControlActivityRecords = ByteArray.ToUInt16(data, 3);
		}

	}

	/// <summary>
	/// Byte for byte the workshop layout, with the control body name and address at 65 and 101. It
	/// also reads 211 bytes.
	/// </summary>
	internal struct ControlCardIdentification
	{
		public byte cardIssuingMemberState;
		public string ownerIdentification;
		public string cardConsecutiveIndex;
		public string cardReplacementIndex;
		public string cardRenewalIndex;
		public string cardIssuingAuthorityName;
		public TimeReal cardIssueDate;
		public TimeReal cardValidityBegin;
		public TimeReal cardExpiryDate;
		public string controlBodyName;
		public string controlBodyAddress;
		public string cardHolderSurname;
		public string cardHolderFirstNames;
		public string cardHolderPreferredLanguage;

		internal ControlCardIdentification(byte[] data)
		{
			cardIssuingMemberState = data[0];
			ownerIdentification = ByteArray.ToIA5String(data, 1, 13);
			cardConsecutiveIndex = ByteArray.ToIA5String(data, 14, 1);
			cardReplacementIndex = ByteArray.ToIA5String(data, 15, 1);
			cardRenewalIndex = ByteArray.ToIA5String(data, 16, 1);
			cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
			cardIssueDate = ByteArray.ToTimeReal(data, 53);
			cardValidityBegin = ByteArray.ToTimeReal(data, 57);
			cardExpiryDate = ByteArray.ToTimeReal(data, 61);
			controlBodyName = ByteArray.ToString(data, 65, 36);
			controlBodyAddress = ByteArray.ToString(data, 101, 36);
			cardHolderSurname = ByteArray.ToString(data, 137, 36);
			cardHolderFirstNames = ByteArray.ToString(data, 173, 36);
			cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 209, 2);
		}

	}
	#endregion

	#region WiFi
	public struct WiFiScanInfo
	{
		public bool IsAdhoc;
		public bool IsEncrypted;
		public string SSID;

		/// <summary>
		/// Any non-zero adhoc byte sets IsAdhoc, but IsEncrypted needs exactly 1; an encrypted byte
		/// of 2 gives false.
		/// </summary>
		internal WiFiScanInfo(byte adhoc, byte encrypted, string ssid)
		{
			this.IsAdhoc = adhoc != 0;
			this.IsEncrypted = encrypted == 1;
			this.SSID = ssid;
		}
	}

	/// <summary>
	/// Wraps a private list: items can be added and read, but not removed or replaced.
	/// </summary>
	public class WiFiScanInfoCollection : IEnumerable<WiFiScanInfo>
	{
		private List<WiFiScanInfo> list;

		public WiFiScanInfoCollection()
		{
			this.list = new List<WiFiScanInfo>();
		}

		public void Add(WiFiScanInfo item)
		{
			this.list.Add(item);
		}

		/// <summary>
		/// Both enumerators are explicit interface implementations that return the list's
		/// enumerator. A foreach therefore goes through the interface and yields items in Add
		/// order.
		/// </summary>
		IEnumerator<WiFiScanInfo> IEnumerable<WiFiScanInfo>.GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		/// <summary>
		/// Read-only indexer; an index outside the list makes List throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public WiFiScanInfo this[int index]
		{
			get { return list[index]; }
		}


	}

	#endregion
}
