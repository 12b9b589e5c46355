/*
 * Closed connection error, a DigiDeviceException with the ConnectionClosed resource message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {

	public class ConnectionClosedException : DigiDeviceException {
		public ConnectionClosedException() 
			: base(Resources.ConnectionClosed) {
		}
	}

}
