/*
 * Tachograph error with an optional error code, null from the message-only constructor;
 * TimeoutErrorCode is the byte 0xf0.
 */
namespace Valnenix.digiDevice {

	public class TachographException : DigiDeviceException {

		public static readonly byte[] TimeoutErrorCode = { 0xf0 };

		public readonly byte[] ErrorCode;

		public TachographException(string message)
			: base(message) { }

		public TachographException(string message, byte[] errorCode)
			: base(message) {
			ErrorCode = errorCode;
		}

	}
}
