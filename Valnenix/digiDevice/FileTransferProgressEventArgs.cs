using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Progress of a named file a networked device is sending, in bytes.
    /// </summary>
    public class FileTransferProgressEventArgs : EventArgs
    {
        public FileTransferProgressEventArgs(string filename, int minimum, int maximum, int value)
        {
            Filename = filename;
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
        }

        public string Filename { get; private set; }
        public int Minimum { get; private set; }
        public int Maximum { get; private set; }
        public int Value { get; private set; }
    }
}
