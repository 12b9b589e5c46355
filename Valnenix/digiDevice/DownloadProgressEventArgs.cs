using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Number of bytes downloaded so far by a direct downloader.
    /// </summary>
    public class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }
}
