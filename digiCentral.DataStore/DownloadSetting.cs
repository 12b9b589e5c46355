using System;

namespace digiCentral.DataStore
{
    /// <summary>
    /// Contains digiCentral download setting
    /// </summary>
    public class DownloadSetting
    {
        /// <summary>
        /// Length of the TREP array, so it covers every card slot index.
        /// </summary>
        public const int MaxTREP = 4;

        public DownloadSetting()
        {
            // Always allocated here so TREP is never null on a new setting; every entry starts at
            // zero.
            TREP = new byte[MaxTREP];
        }

        public DownloadType DownloadType { get; set; }
        public DateTime DownloadStartDate { get; set; }
        public DateTime DownloadEndDate { get; set; }
        /// <summary>
        /// TREP02 if tachograph card download is requested ( 02=download from master card 0A=download from slave card ) otherwise 00
        /// </summary>
        public byte TREP02 { get; set; }
        /// <summary>
        /// TREP index for tachograph card downloads ( indexed by CardSlot ) otherwise 00. 
        /// </summary>
        public byte[] TREP { get; set; }
    }
}
