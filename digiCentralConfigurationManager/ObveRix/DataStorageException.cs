/*
 * Two errors raised while loading a data store; their messages come from resource text, and the
 * missing-class one inserts the class name.
 */
using digiCentral.Properties;

namespace ObveRix
{
    internal class DataStorageException : ApplicationException
    {
        public DataStorageException() : base(Resources.DataStorageException) { }
    }

    internal class DataStorageClassMissingException : ApplicationException
    {
        public DataStorageClassMissingException(string missingClassName) : base(string.Format(Resources.DataStorageClassMissingException, missingClassName))
        {
        }
    }
}
