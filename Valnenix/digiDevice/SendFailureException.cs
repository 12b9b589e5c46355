/*
 * Send failure error that keeps the cause as InnerException, with the SendFailure resource
 * message.
 */
using Valnenix.digiDevice.Properties;
using System;

namespace Valnenix.digiDevice {
	public class SendFailureException : DigiDeviceException {
		public SendFailureException(Exception innerException)
			: base(Resources.SendFailure, innerException) {
		}
	}

}
