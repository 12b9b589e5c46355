using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The vehicle unit download settings of a device, as the raw blocks of configuration sections
    /// 16 (latest), 17 (all), 18 (custom), 19 (special) and 20 (date range).
    /// </summary>
    public class VUDownloadOptions
    {
        /// <summary>
        /// The TREP 02 (activities) byte of a download profile, with the same codes as
        /// DownloadOptions.Activities; any other value is a number of days.
        /// </summary>
        public enum TREP02 : byte
        {
            None = 0,
            DateRange = 252,
            SinceLastDownload = 253,
            All = 255
        }

        public byte[] LatestBytes { get; set; }
        public byte[] AllBytes { get; set; }
        public byte[] CustomBytes { get; set; }
        public byte[] Special { get; set; }
        public byte[] DownloadDateRangeBytes { get; set; }
    }
}
