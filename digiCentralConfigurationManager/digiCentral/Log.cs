using System;

namespace digiCentral
{
    /// <summary>
    /// Every method accepts its arguments and discards them.
    /// </summary>
    internal sealed class Log
    {
        public static void WriteLine(string text, bool copyToEventLog)
        {
            // Empty by design
        }

        public static void WriteException(Exception ex)
        {
            // Empty by design
        }
    }
}
