/*
 * Abstract sink that appends raw device data and reports whether multi-packet logs are supported.
 */
namespace digiCentral.DataStore
{
    public abstract class DataLogBase
    {
        public abstract void Append( string serialNumber, string registration, byte[] data );

        public abstract bool IsMultiPacketLogsSupported();
    }
}
