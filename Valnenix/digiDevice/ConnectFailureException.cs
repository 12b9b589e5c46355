/*
 * Connection failure error that keeps the underlying exception as InnerException beside the
 * ConnectFailure resource message.
 */
using Valnenix.digiDevice.Properties;
using System;

namespace Valnenix.digiDevice {
	public class ConnectFailureException : DigiDeviceException {
		public ConnectFailureException(Exception innerException)
			: base(Resources.ConnectFailure, innerException) {
		}
	}
}
