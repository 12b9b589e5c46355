using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// What a direct downloader reads once from the vehicle unit over the K-line.
    /// </summary>
    public class StaticKLineInfo
    {
        public string vuManufacturerName { get; set; }
        public string vuPartNumber { get; set; }
        public string vuSoftwareNumber { get; set; }
        public string VIN { get; set; }
        public string VRN { get; set; }
        public ManufacturerCode ManufacturerCode { get; set; }
        public decimal TachographVersion { get; set; }
        public bool TachographGen2 { get; set; }
        public DateTime NextCalibrationDate { get; set; }
    }
}
