/*
 * Wraps a caller-supplied message in the project-local ApplicationException base.
 */
namespace ObveRix
{
    internal class FirmwareFileException : ApplicationException
    {
        public FirmwareFileException(string message) : base(message)
        {
        }
    }
}
