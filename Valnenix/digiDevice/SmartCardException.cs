/*
 * Base for card errors. It derives from Exception directly, so catching DigiDeviceException misses
 * it.
 */
using System;

namespace Valnenix.digiDevice {
	public class SmartCardException : Exception {
		public SmartCardException() { }
		public SmartCardException(string message) : base(message) { }
		public SmartCardException(string message, Exception innerException) : base(message, innerException) { }
	}
}
