namespace Valnenix.digiDevice
{
    /// <summary>
    /// Record data identifiers a direct downloader reads from a vehicle unit with
    /// ReadDataByIdentifier (service 0x22).
    /// </summary>
    /// <remarks>
    /// VehicleIdentificationNumber (F190), CurrentDateTime (F90B), NextCalibrationDate (F922) and
    /// VehicleRegistration (F97E) are the identifiers of the tachograph calibration protocol; the
    /// manufacturer, part number and software number are the ISO 14229 identification identifiers
    /// systemSupplierIdentifier (F18A), vehicleManufacturerSparePartNumber (F187) and
    /// systemSupplierECUSoftwareNumber (F194). The card slot, driver and DDS identifiers are not
    /// given by those documents; they are numbered here in the system-supplier range from FD00 and
    /// must be set to the unit's values where they differ.
    /// </remarks>
    internal enum ReadDataIdentifier : ushort
    {
        TachographPartNumber = 0xF187,
        TachographManufacturer = 0xF18A,
        TachographSoftwareNumber = 0xF194,
        VehicleIdentificationNumber = 0xF190,
        CurrentDateTime = 0xF90B,
        NextCalibrationDate = 0xF922,
        VehicleRegistration = 0xF97E,
        TachographCardSlot1 = 0xFD00,
        TachographCardSlot2 = 0xFD01,
        DriverIdentificationSlot1 = 0xFD02,
        DriverIdentificationSlot2 = 0xFD03,
        DriverNameSlot1 = 0xFD04,
        DriverNameSlot2 = 0xFD05,
        StoneridgeDDSFormat = 0xFD06,
        TimeLeftToExpiredCard = 0xFD07,
        TimeLeftToDownloadCard = 0xFD08,
        Driver1CardExpiryDate = 0xFD09,
        Driver1CardNextMandatoryDownloadDate = 0xFD0A,
        Driver2CardExpiryDate = 0xFD0B,
        Driver2CardNextMandatoryDownloadDate = 0xFD0C
    }
}
