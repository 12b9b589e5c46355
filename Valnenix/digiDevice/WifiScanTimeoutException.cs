/*
 * WiFi scan timeout error, a DigiDeviceException using the WiFiScanTimeout resource message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {

	public class WifiScanTimeoutException : DigiDeviceException {
		public WifiScanTimeoutException() 
			: base(Resources.WiFiScanTimeout) {
		}
	}

}
