#if SERVICE
using digiCentral.Properties;
#else
using digiCentralConfigurationManager.Properties;
#endif

namespace digiCentral
{
    /// <summary>
    /// Base for the protocol errors Client raises, so callers can catch them together.
    /// </summary>
    public class DigiCentralException : System.ApplicationException
    {
        public DigiCentralException() : base() { }
        public DigiCentralException(string message) : base(message) { }
        public DigiCentralException(string message, System.Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Raised when no complete reply arrives before the request deadline.
    /// </summary>
    public class AcknowledgeTimeoutException : DigiCentralException
    {
        public AcknowledgeTimeoutException() : base(Resources.AcknowledgeTimeout) { }
    }

    /// <summary>
    /// Raised for a bad reply checksum and for a declared length that cannot fit the buffer.
    /// </summary>
    public class ChecksumFailureException : DigiCentralException
    {
        public ChecksumFailureException() : base(Resources.ChecksumFailure) { }
    }

    public class ConnectionFailureException : DigiCentralException
    {
        public ConnectionFailureException(System.Exception innerException) : base(Resources.digiCentralConnectionFailed, innerException) { }
    }

    public class ProxyConnectionFailureException : DigiCentralException
    {
        public ProxyConnectionFailureException(string message) : base(message) { }
    }

    public class SendFailureException : DigiCentralException
    {
        public SendFailureException(System.Exception innerException) : base(Resources.digiCentralSendFailure, innerException) { }
    }

    /// <summary>
    /// The message is the text the device platform sent back.
    /// </summary>
    public class UnauthorisedDeviceException : DigiCentralException
    {
        public UnauthorisedDeviceException(string message) : base(message) { }
    }
}
