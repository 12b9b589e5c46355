/*
 * Declares the enumerations the device code uses for options, capabilities, device and card kinds,
 * and, in a nested namespace, file status and type codes. A member without an explicit value takes
 * the previous value plus one, so inserting a member among those shifts every one after it.
 */
using System;

namespace Valnenix.digiDevice
{
	public enum AutoDeleteMode : byte
	{
		Oldest = 0,
		Archived,
		Off
	}

	public enum AuxiliaryButtonFunction
	{
		/// <summary>
		/// Default sits at -1, below None, so None through SlowSensor take 0 to 4.
		/// </summary>
		Default = -1,
		None = 0,
		Download = 1,
		GPSSuppress,
		FastSensor,
		SlowSensor
	}

	public enum CardPresent
	{
		Unknown = -1,
		CardNotPresent,
		DriverCard,
		WorkshopCard,
		ControlCard,
		CompanyCard
	}

	public enum CardReaderType
	{
		digicard,
		PCSC
	}

	public enum ClockSource
	{
		Default = -1,
		TachographUnit,
		GPS,
		Server
	}

	public enum ConnectionType
	{
		USBSerialPort = 0,
		USBHid = 1
	}

	public enum ConnectivityTypes
	{
		Unsupported = 0,
		Modem = 2,
		Network = 3,
		WiFi = 6,
		Serial = 16
	}

	/// <summary>
	/// Only the listed codes have names. default(DeviceTypes) is Unsupported, and any other number
	/// casts to an unnamed value.
	/// </summary>
	public enum DeviceTypes
	{
		Unsupported = 0,
		digifobpro = 4,
		digivu = 5,
		digipostpro = 6,
		digidl = 8,
		digicard = 11,
		digiblu = 12,
		iTrack = 13,
		digifob = 15,
		digidleex = 18,
		digivu2 = 19,
		digifobpro2 = 20,
		digicard2 = 23,
		digiTRK = 25,
		digipostpro2 = 26,
		digiDongle = 30,
		digidlb = 31,
		digidlh = 40,
		FMSGPSMod = 41,
		digidls = 44
	}

	public enum DownloadSpeed : byte
	{
		Standard = 0x01,
		Optimised
	}

	public enum DownloadLogStatus : byte
	{
		Unknown = 0,
		Success = 0x10,
		Fail = 0x20
	}

	public enum EquipmentType
	{
		Unknown = -1,
		Reserved = 0,
		DriverCard,
		WorkshopCard,
		ControlCard,
		CompanyCard,
		ManufacturingCard,
		VehicleUnit,
		MotionSensor
	}
	public enum Encryption : byte
	{
		Open = 0,
		WEP_64bit = 1,
		WEP_128bit = 2,
		WPA_TKIP = 3,
		WPA_AES = 4,
		WPA2_TKIP = 5,
		WPA2_AES = 6
	}

	public enum Feature
	{
		/// <summary>
		/// Numbered 0 to 24 in declaration order, so inserting or reordering members changes their
		/// values.
		/// </summary>
		AutoArchive,
		AutoDeleteMode,
		CurrentStatus,
		DeviceStatus,
		DownloadSpeed,
		FirmwareUpgradeable,
		HasFileSystem,
		LanguageUpgradeable,
		IsBatteryPowered,
		IsMultilingual,
		Modem,
		PowerSave,
		Printer,
		SpecialDownloadIncludeActivity,
		VUDownloadLog,
		VUDownloadDateRange,
		VUDownloadSinceLast,
		VUDownloadVULast,
		UsesTimeZone,
		UsesLocalTimeOffset,
		IsMassStorageDevice,
		UsesClockChip,
		UsesWiFiAdaptor,
		UsesWiFiScan,
		ChooseServerType
	}

	public enum FileSystem
	{
		Unknown = 0,
		Original,
		SD
	}

	[Flags()]
	public enum LEDColor
	{
		/// <summary>
		/// Both equals Green | Red, while Auto is a separate bit.
		/// </summary>
		Off = 0,
		Green = 1,
		Red = 2,
		Both = 3,
		Auto = 4
	}

	public enum ManufacturerCode
	{
		Unknown = 0,
		Intellic = 0x53,
		ContinentalAutomotive = 0xA1,
		/// <summary>
		/// Takes 0xA2 because it follows the member set to 0xA1.
		/// </summary>
		StoneridgeElectronics,
		All = 0xFF
	}

	public enum PassphraseFormat : byte
	{
		ASCII = 0,
		HexString = 1
	}

	public enum ProxyOptions : byte
	{
		None = 0x00,
		SOCKS4 = 0x41,
		SOCKS5 = 0x50
	}

	public enum RegistrationSource
	{
		Default = -1,
		Manual = 0,
		TachographUnit
	}

	[Flags()]
	public enum ExtendedOptions : byte
	{
		DownloadTREP06 = 0x01,
		DownloadVDOAdditional = 0x02,
		DownloadStandard = 0x04,
		InstantUpload = 0x10,
		SuppressAnalysis = 0x20,
		RequireConnection = 0x40,
		DisableCompanyCard = 0x80
	}

	[Flags()]
	public enum AnalysisIncludes : byte
	{
		Infringements = 0x01,
		Summaries = 0x02,
		Information = 0x04,
		Latest = 0x08
	}

	[Flags()]
	public enum ShowOptions : byte
	{
		ShowTREP06 = 0x01,
		ShowVDOAdditional = 0x02
	}

	public enum SelfTest
	{
		WiFiConnection = 0x01,
		ServerConfiguration = 0x02,
		CompanyCardIdentification = 0x03,
		RunAsAuthentication = 0x04
	}

	public enum SelfTestResult
	{
		NotSupported = 0x00,
		Failed = 0x01,
		Success = 0x02
	}

	public enum ServerTypes
	{
		digiCentral = 0x00,
		digiFFS,
		digiConnect
	}

	public enum SinceLastDefaults : byte
	{
		All = 0x00,
		LastNinetyDays = 0xFF
	}

	public enum SinceLastDefault : byte
	{
		/// <summary>
		/// Same names as SinceLastDefaults with the byte values swapped, so converting between the
		/// two must go by name rather than by cast.
		/// </summary>
		All = 0xFF,
		LastNinetyDays = 0x00
	}

	public enum TachographSource
	{
		Off = 0,
		D8 = 1,
		Kline = 2,
		CANC = 3
	}
}

namespace Valnenix.digiDevice.Files
{
	/// <summary>
	/// Flag bits can combine, for example Archived | Analysed is 0x90.
	/// </summary>
	[Flags()]
	public enum Status
	{
		Archived = 0x10,
		RemoteArchived = 0x20,
		Analysed = 0x80
	}

	public enum Types
	{
		/// <summary>
		/// DriverCard through WorkshopCard take 1 to 3, following Temp.
		/// </summary>
		DriverCardAnalysis = -1,
		Temp = 0,
		DriverCard,
		VehicleUnit,
		WorkshopCard,
		// Protocol.OriginalFileCreate creates these with the 0x10 block flag; their codes are the
		// free values after WorkshopCard.
		DownloadInterrupt = 0x04,
		Event = 0x05,
		Fault = 0x06,
		/// <summary>
		/// Source order is not value order: Custom is 0x0C and the next member is 0x0B. Every value
		/// here is explicit, so reordering does not change them.
		/// </summary>
		Custom = 0x0C,
		PortableFirmware = 0x0B,
		UpgradeFirmware = 0x0E,
		LastKnownGoodFirmware = 0x0F
	}
}
