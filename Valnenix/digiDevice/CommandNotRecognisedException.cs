/*
 * Unrecognised command error, a DigiDeviceException whose message comes from the
 * CommandNotRecognised resource.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {
	public class CommandNotRecognisedException : DigiDeviceException {
		public CommandNotRecognisedException() 
			: base(Resources.CommandNotRecognised) {
		}
	}

}
