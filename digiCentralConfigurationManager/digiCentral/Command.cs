namespace digiCentral
{
    /// <summary>
    /// Command numbers and completion codes of the error replies (0xAE) that Client reads. The
    /// service's Hi (0xD1) and Hello (0xD3) are 0xD0 | digiCentralServer &lt;&lt; 2 | 1 and | 3; it
    /// refuses an unauthorised device with completion code 0.
    /// </summary>
    internal static class Command
    {
        public enum CommandNumber
        {
            digiCentralServer = 0x00
        }

        public enum Completion
        {
            UnauthorisedDevice = 0x00
        }
    }
}
