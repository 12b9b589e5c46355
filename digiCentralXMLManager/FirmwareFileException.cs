/*
 * Application exception with a plain message, raised when a firmware file is rejected.
 */
using ObveRix.Utilities;
using System;

namespace digiCentralXMLManager
{
    class FirmwareFileException : ApplicationException
    {
        public FirmwareFileException(string message) : base(message)
        {
        }

    }
}
