using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The last download time a device holds for one vehicle registration.
    /// </summary>
    public class LastDownloadItem
    {
        internal LastDownloadItem(int id, string registration, TimeReal lastDownload)
        {
            ID = id;
            Registration = registration;
            LastDownload = lastDownload;
        }

        public int ID { get; private set; }
        public string Registration { get; private set; }
        public TimeReal LastDownload { get; private set; }
    }
}
