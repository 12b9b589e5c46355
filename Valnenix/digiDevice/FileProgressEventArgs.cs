using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Progress of a file transfer with a device, as a value between a minimum and a maximum.
    /// </summary>
    public class FileProgressEventArgs : EventArgs
    {
        public FileProgressEventArgs(int minimum, int maximum, int value)
        {
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
        }

        public int Minimum { get; private set; }
        public int Maximum { get; private set; }
        public int Value { get; private set; }
    }
}
