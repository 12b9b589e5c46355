/*
 * Four licence exceptions, each giving LicenceInfoException a fixed resource message, so callers
 * can tell licence failures apart by type.
 */
using digiCentral.DataStore.XML.Properties;

namespace digiCentral.DataStore.XML
{
    public class LicenceDongleMissingException : LicenceInfoException
    {
        /// <summary>
        /// Takes no arguments, so the message for each type is always the same resource text.
        /// </summary>
        public LicenceDongleMissingException() : base(Resources.LicenceDongleLicenceMissing)
        {

        }
    }

    public class LicenceDongleSerialNumberMismatchException : LicenceInfoException
    {
        public LicenceDongleSerialNumberMismatchException() : base(Resources.LicenceDongleSerialNumberMismatch)
        {

        }
    }

    public class LicenceDongleSerialNumberInvalidException : LicenceInfoException
    {
        public LicenceDongleSerialNumberInvalidException() : base(Resources.LicenceDongleSerialNumberInvalid)
        {

        }
    }

    public class LicenceSignatureInvalidException : LicenceInfoException
    {
        public LicenceSignatureInvalidException() : base(Resources.LicenceSignatureInvalid)
        {
            
        }
    }
}
