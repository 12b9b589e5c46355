using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// A file received in full from a networked device. The temporary file is deleted as soon as
    /// the event returns, so a handler must copy or read it before then.
    /// </summary>
    public class FileTransferCompleteEventArgs : EventArgs
    {
        public FileTransferCompleteEventArgs(TimeReal downloadDate, string filename, string tempFile, Files.Types type)
        {
            DownloadDate = downloadDate;
            Filename = filename;
            TempFile = tempFile;
            Type = type;
        }

        public TimeReal DownloadDate { get; private set; }
        public string Filename { get; private set; }
        public string TempFile { get; private set; }
        public Files.Types Type { get; private set; }
    }
}
