/*
 * Missing reader error, a SmartCardException with the ReaderNotFound resource message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {
	
	public class ReaderNotFoundException : SmartCardException {
		public ReaderNotFoundException()
			: base(Resources.ReaderNotFound) {
		}
	}

}
