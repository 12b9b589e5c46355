using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The identity a device reports in configuration section 1: the serial number as eight IA5
    /// characters (as in the Hi packet of a networked device), followed on devices with a network
    /// adaptor by one connectivity byte. The device type is the leading class number of the serial
    /// number, the same rule as NetworkedDevice.DeviceType.
    /// </summary>
    public class DeviceIdentity
    {
        private DeviceIdentityRefresh refresh;
        private byte[] data;

        /// <summary>
        /// The section is read through the delegate on first use.
        /// </summary>
        internal DeviceIdentity(DeviceIdentityRefresh refresh)
        {
            this.refresh = refresh;
        }

        internal DeviceIdentity(byte[] data)
        {
            this.data = data;
        }

        private byte[] Data
        {
            get
            {
                if (this.data == null)
                    this.data = this.refresh();
                return this.data;
            }
        }

        public string SerialNumber
        {
            get { return ByteArray.ToIA5String(this.Data, 0, Math.Min(8, this.Data.Length)).Trim(); }
        }

        public DeviceTypes DeviceType
        {
            get { return DeviceIdentity.GetDeviceType(this.SerialNumber); }
        }

        internal static DeviceTypes GetDeviceType(string serialNumber)
        {
            int deviceClass = 0;

            if (!String.IsNullOrEmpty(serialNumber))
            {
                switch (serialNumber.Length)
                {
                    case 7:
                        int.TryParse(serialNumber.Substring(0, 1), out deviceClass);
                        break;
                    case 8:
                        int.TryParse(serialNumber.Substring(0, 2), out deviceClass);
                        break;
                }
                if (Enum.IsDefined(typeof(DeviceTypes), deviceClass))
                    return (DeviceTypes)deviceClass;
            }
            return DeviceTypes.Unsupported;
        }

        /// <summary>
        /// The connectivity byte after the serial number, or Unsupported when the device sends none.
        /// </summary>
        internal static ConnectivityTypes GetConnectivity(byte[] data)
        {
            if (data.Length > 8 && Enum.IsDefined(typeof(ConnectivityTypes), (int)data[8]))
                return (ConnectivityTypes)data[8];
            return ConnectivityTypes.Unsupported;
        }
    }
}
