using System.Collections.Generic;

namespace ObveRix.Utilities
{
    /// <summary>
    /// Provides a generic type-safe collection of device interface paths.
    /// </summary>
    internal sealed class DeviceInterfaceCollection : List<DeviceInterfacePath> { }
}
