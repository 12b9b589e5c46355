namespace Valnenix.Files
{
    /// <summary>
    /// The kind of tachograph download a file holds.
    /// </summary>
    public enum Types
    {
        /// <summary>
        /// Not a tachograph download, or a file that could not be read.
        /// </summary>
        Unknown = 0,
        DriverCard = 1,
        WorkshopCard = 2,
        VehicleUnit = 3,
        /// <summary>
        /// The same value as DriverCard, under the name the data-store plug-ins use.
        /// </summary>
        DownloadableDriverData = DriverCard,
        /// <summary>
        /// The same value as WorkshopCard, under the name the data-store plug-ins use.
        /// </summary>
        DownloadableWorkshopData = WorkshopCard,
        /// <summary>
        /// The same value as VehicleUnit, under the name the data-store plug-ins use.
        /// </summary>
        DownloadableVuData = VehicleUnit
    }

    /// <summary>
    /// The records of a vehicle unit's Overview TREP that GetDataModel returns. The values are the
    /// generation 2 RecordType codes of the record arrays.
    /// </summary>
    public enum RecordType : byte
    {
        VUDownloadablePeriod = 0x13,
        VUDownloadActivityData = 0x14
    }
}
