/*
 * Exposes selected string resources of the configuration manager under the digiCentral.Properties
 * namespace, so code there can read them as Resources members.
 */
namespace digiCentral.Properties
{
    /// <summary>
    /// Each property reads the underlying resource again on every access and keeps no copy.
    /// </summary>
    class Resources
    {
        // Resources::Global (Properties)

        internal static string AuthenticateFailed { get { return digiCentralConfigurationManager.Properties.Resources.AuthenticateFailed; } }
        internal static string UnauthorisedDeviceMessage { get { return digiCentralConfigurationManager.Properties.Resources.UnauthorisedDeviceMessage; } }
        internal static string DataStoreLoaded { get { return digiCentralConfigurationManager.Properties.Resources.DataStoreLoaded; } }
        internal static string DataStorageException { get { return digiCentralConfigurationManager.Properties.Resources.DataStorageException; } }
        internal static string DataStorageClassMissingException { get { return digiCentralConfigurationManager.Properties.Resources.DataStorageClassMissingException; } }
    }
}
