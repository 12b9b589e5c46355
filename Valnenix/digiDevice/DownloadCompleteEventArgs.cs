using System;
using System.Collections.ObjectModel;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// End of a direct download: either the downloaded file parts or the error that stopped it.
    /// </summary>
    public class DownloadCompleteEventArgs : EventArgs
    {
        public DownloadCompleteEventArgs(Exception error)
        {
            Error = error;
            FileParts = new ReadOnlyCollection<byte[]>(new byte[0][]);
        }

        public DownloadCompleteEventArgs(ReadOnlyCollection<byte[]> fileParts)
        {
            FileParts = fileParts;
        }

        /// <summary>
        /// The error, or null when the download succeeded.
        /// </summary>
        public Exception Error { get; private set; }
        public ReadOnlyCollection<byte[]> FileParts { get; private set; }
    }
}
