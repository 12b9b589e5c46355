/*
 * Acknowledge timeout error, using the AcknowledgeTimeout resource string as message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {
	public class AcknowledgeTimeoutException : DigiDeviceException {
		public AcknowledgeTimeoutException()
			: base(Resources.AcknowledgeTimeout) {
		}
	}

}
