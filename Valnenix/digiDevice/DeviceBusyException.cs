/*
 * Busy device error, a DigiDeviceException carrying the DeviceBusy resource message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {
	public class DeviceBusyException : DigiDeviceException {
		public DeviceBusyException() 
			: base(Resources.DeviceBusy) {
		}
	}

}
