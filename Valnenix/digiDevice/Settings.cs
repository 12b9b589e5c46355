using System;
using System.Threading;
using System.Globalization;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents the settings of the library
    /// </summary>
    public class Settings
    {
        /// <earlyVersion>
        /// <para>Version 1.5.0 and before</para>
        /// <see cref="Valnenix.digiDevice.digiDevice.Language"/>
        /// </earlyVersion>
        /// <summary>
        /// Gets or sets the language to be used for communicating with the devices
        /// </summary>
        public CultureInfo Language { get; set; }

        /// <summary>
        /// Gets or sets the maximum time, in seconds, to wait for an request to respond in a HID device
        /// </summary>
        public int HIDDefaultRequestTimeout { get; set; }

        /// <summary>
        /// Gets or sets the maximum time, in seconds, to wait for an request to respond in a serial port device
        /// </summary>
        public int SerialPortDefaultRequestTimeout { get; set; }

        /// <summary>
        /// Gets or sets the maximum time, in seconds, to wait for an request to respond in a HID/serial port device over a smart card
        /// </summary>
        public int SmartCardRequestTimeout { get; set; }

        /// <summary>
        /// Gets or sets the maximum time, in seconds, to wait before considering the Digital device inactive in a network
        /// </summary>
        public int NetworkedDeviceInactivityTimeout { get; set; }

        /// <summary>
        /// Finds the specified serial port, separated by double comma.
        /// </summary>
        /// <value>The use serial port.</value>
        public string UseSerialPort { get; set; }

        internal Settings()
        {
            // The default language follows the UI culture of the thread that builds the settings
            // object.
            this.Language = Thread.CurrentThread.CurrentUICulture;
            this.HIDDefaultRequestTimeout = 2;
            this.SerialPortDefaultRequestTimeout = 2;
            // Smart card requests get 80 seconds, against 2 for plain HID or serial requests,
            // because a card command waits on the card as well.
            this.SmartCardRequestTimeout = 80;
            // The inactivity timeout defaults to 600 seconds, which is ten minutes.
            this.NetworkedDeviceInactivityTimeout = 600;
            // Null means no particular serial port has been chosen.
            this.UseSerialPort = null;
        }
    }
}
