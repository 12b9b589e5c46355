/*
 * Carries a packet's bytes to DataSent and DataReceived handlers by reference, uncopied.
 */
using System;

namespace digiCentral
{
    public class DataEventArgs : EventArgs
    {
        public byte[] Data { get; private set; }

        public DataEventArgs(byte[] data)
        {
            Data = data;
        }
    }
}
