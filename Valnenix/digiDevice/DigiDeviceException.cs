/*
 * Base of the device errors; constructors pass message and inner exception straight to Exception.
 */
using System;

namespace Valnenix.digiDevice {
	
	public class DigiDeviceException : Exception {
		public DigiDeviceException() { }
		public DigiDeviceException(String message) : base(message) { }
		public DigiDeviceException(String message, Exception innerException) : base(message, innerException) { }
	}

}
