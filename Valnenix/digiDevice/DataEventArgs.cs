using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Carries the bytes of one packet sent to or received from a device. Data is the array
    /// given, not a copy.
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        public DataEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
