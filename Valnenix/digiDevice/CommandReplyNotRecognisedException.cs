/*
 * Unrecognised command reply error, a DigiDeviceException with the CommandReplyNotRecognised
 * resource message.
 */
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {
	public class CommandReplyNotRecognisedException : DigiDeviceException {
		public CommandReplyNotRecognisedException()
			: base(Resources.CommandReplyNotRecognised) {
		}
	}

}
