/*
 * Unresponsive card error, a SmartCardException with the UnresponsiveCard resource message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {
	
	public class UnresponsiveCardException : SmartCardException {
		public UnresponsiveCardException()
			: base(Resources.UnresponsiveCard) {
		}
	}
}
