/*
 * Checksum failure error, a DigiDeviceException using the ChecksumFailure resource message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {

	public class ChecksumFailureException : DigiDeviceException {
		public ChecksumFailureException() 
			: base(Resources.ChecksumFailure) {
		}
	}

}
