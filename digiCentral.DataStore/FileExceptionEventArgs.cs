/*
 * Read-only pairing of an exception with a device serial number and a file name, all set once in
 * the constructor.
 */
using System;

namespace digiCentral.DataStore
{
    public class FileExceptionEventArgs : EventArgs
    {
        public readonly Exception Exception;
        public readonly string SerialNumber;
        public readonly string Name;

        public FileExceptionEventArgs( Exception ex, string serialNumber, string name )
        {
            Exception = ex;
            SerialNumber = serialNumber;
            Name = name;
        }
    }
}
