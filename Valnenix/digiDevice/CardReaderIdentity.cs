using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Identity of a card reader. A digicard gives its serial number as its HID serial-number
    /// string and its connectivity in configuration section 1 (see DeviceIdentity); a PC/SC reader
    /// has no identity, so every member is empty or Unsupported.
    /// </summary>
    public class CardReaderIdentity
    {
        private CardReaderIdentityRefresh refresh;
        private string serialNumber;
        private byte[] data;

        public CardReaderIdentity()
        {
            this.serialNumber = string.Empty;
            this.data = new byte[0];
        }

        internal CardReaderIdentity(string serialNumber, CardReaderIdentityRefresh refresh)
        {
            this.serialNumber = serialNumber;
            this.refresh = refresh;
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

        /// <summary>
        /// The HID serial-number string; when the reader gives none, the serial number of section 1.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                if (String.IsNullOrEmpty(this.serialNumber) && this.refresh != null)
                    this.serialNumber = new DeviceIdentity(this.Data).SerialNumber;
                return this.serialNumber;
            }
        }

        public DeviceTypes DeviceType
        {
            get { return DeviceIdentity.GetDeviceType(this.SerialNumber); }
        }

        public ConnectivityTypes Connectivity
        {
            get { return DeviceIdentity.GetConnectivity(this.Data); }
        }
    }
}
