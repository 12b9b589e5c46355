using System;

namespace Valnenix.digiDevice {

	/// <summary>
	/// Carries a message supplied by the caller about a firmware file.
	/// </summary>
	public class FirmwareFileException : DigiDeviceException {
		public FirmwareFileException(String message)
			: base(message) {
		}
	}

}
