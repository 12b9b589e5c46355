namespace digiCentral
{
    /// <summary>
    /// Raised when a company card host answers a command with an error; the message is the text
    /// the host sent back.
    /// </summary>
    internal class ReceiveErrorException : DigiCentralException
    {
        public ReceiveErrorException(string message) : base(message) { }
    }
}
