/*
 * Supplies the name DataStorage.Load uses to build its plugin file pattern.
 */
namespace digiCentral
{
    internal class Service
    {
        internal string ServiceName => "digiCentral";
    }
}
