using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice {

	/// <summary>
	/// Raised when the file system is not known.
	/// </summary>
	public class FileSystemUnknownException : DigiDeviceException {
		public FileSystemUnknownException() 
			: base(Resources.FileSystemUnknown) {
		}
	}

}
