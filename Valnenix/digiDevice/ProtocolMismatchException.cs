/*
 * Protocol mismatch error, a SmartCardException using the ProtocolMismatch resource message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {
	public class ProtocolMismatchException : SmartCardException {
		public ProtocolMismatchException()
			: base(Resources.ProtocolMismatch) {
		}
	}
}
