using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// What a direct downloader fetches from a vehicle unit.
    /// </summary>
    public class DownloadOptions
    {
        public bool Overview { get; set; }
        public bool EventsFaults { get; set; }
        public bool DetailedSpeed { get; set; }
        public bool TechnicalData { get; set; }
        /// <summary>
        /// Extended speed data; Continental units only.
        /// </summary>
        public bool ExtendedSpeed { get; set; }
        /// <summary>
        /// Activity days: 0 none, 1 to 251 that many days back from the last downloadable day,
        /// 252 from StartDate to EndDate, 253 since the last download, 255 all.
        /// </summary>
        public int Activities { get; set; }
        public TimeReal StartDate { get; set; }
        public TimeReal EndDate { get; set; }
    }
}
