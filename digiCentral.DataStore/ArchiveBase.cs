/*
 * Abstract archive for downloaded files, each identified by device serial number, group and
 * download date, with optional configuration through a control.
 */
using System;
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    public abstract class ArchiveBase
    {
        public abstract bool Configurable { get; }
        public abstract ConfigureControlBase ConfigureControl { get; }
        public abstract void SaveConfiguration();

        /// <summary>
        /// Implementations must assign logLine on every return path, as C# requires for out
        /// parameters.
        /// </summary>
        public abstract void SaveTachographFile( string serialNumber, string groupName, DateTime downloadDate, string tempFilename, out string logLine );
        public abstract void SaveOtherFile( string serialNumber, string groupName, DateTime downloadDate, string type, string name, string tempFilename, out string logLine );
    }
}
