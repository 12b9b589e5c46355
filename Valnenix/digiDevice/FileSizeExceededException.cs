using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {

	/// <summary>
	/// Raised when a file is larger than allowed.
	/// </summary>
	public class FileSizeExceededException : DigiDeviceException {
		public FileSizeExceededException() 
			: base(Resources.FileSizeExceeded) {
		}
	}

}
