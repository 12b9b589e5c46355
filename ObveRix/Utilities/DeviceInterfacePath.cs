namespace ObveRix.Utilities
{
    /// <summary>
    /// Provides a device interface path.
    /// </summary>
    internal sealed class DeviceInterfacePath
    {
        /// <summary>
        /// Initializes a new instance of the DeviceInterfacePath class by using the specified path.
        /// </summary>
        public DeviceInterfacePath(string path)
        {
            // Only DevicePath is set here; DeviceDescription and PortName stay null for paths
            // built this way.
            DevicePath = path;
        }

        /// <summary>
        /// Initializes a new instance of the DeviceInterfacePath class by using the specified description and name.
        /// </summary>
        public DeviceInterfacePath(string deviceDescription, string portName)
        {
            // Only the description and port name are set here, so DevicePath stays null for
            // instances built this way.
            DeviceDescription = deviceDescription;
            PortName = portName;
        }

        /// <summary>
        /// Gets the device interface path.
        /// </summary>
        public string DevicePath { get; private set; }

        /// <summary>
        /// Gets the device description.
        /// </summary>
        public string DeviceDescription { get; private set; }

        /// <summary>
        /// Gets the port name.
        /// </summary>
        public string PortName { get; private set; }
    }
}
