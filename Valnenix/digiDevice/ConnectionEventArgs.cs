using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Carries a device arrival or removal notice passed on by DeviceManager.DeviceChange.
    /// </summary>
    public class DeviceChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Names the device that was connected or disconnected.
    /// </summary>
    public class DeviceConnectionEventArgs : EventArgs
    {
        public DeviceConnectionEventArgs(Device device)
        {
            Device = device;
        }

        public Device Device { get; private set; }
    }

    /// <summary>
    /// Names the card reader that was connected or disconnected.
    /// </summary>
    public class CardReaderConnectionEventArgs : EventArgs
    {
        public CardReaderConnectionEventArgs(CardReader cardReader)
        {
            CardReader = cardReader;
        }

        public CardReader CardReader { get; private set; }
    }

    /// <summary>
    /// Names the device that reported a low battery.
    /// </summary>
    public class BatteryLowEventArgs : EventArgs
    {
        public BatteryLowEventArgs(Device device)
        {
            Device = device;
        }

        public Device Device { get; private set; }
    }

    /// <summary>
    /// Names the licence dongle that was connected or disconnected.
    /// </summary>
    public class LicenceDongleConnectionEventArgs : EventArgs
    {
        public LicenceDongleConnectionEventArgs(LicenceDongle licenceDongle)
        {
            LicenceDongle = licenceDongle;
        }

        public LicenceDongle LicenceDongle { get; private set; }
    }

    /// <summary>
    /// Names the direct downloader that was connected or disconnected.
    /// </summary>
    public class DirectDownloaderConnectionEventArgs : EventArgs
    {
        public DirectDownloaderConnectionEventArgs(DirectDownloader directDownloader)
        {
            DirectDownloader = directDownloader;
        }

        public DirectDownloader DirectDownloader { get; private set; }
    }

    /// <summary>
    /// Names the networked device that was connected or disconnected.
    /// </summary>
    public class NetworkedDeviceConnectionEventArgs : EventArgs
    {
        public NetworkedDeviceConnectionEventArgs(NetworkedDevice networkedDevice)
        {
            NetworkedDevice = networkedDevice;
        }

        public NetworkedDevice NetworkedDevice { get; private set; }
    }
}
