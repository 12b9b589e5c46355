/*
 * Defines the exceptions for licence problems. LicenceInfoException is the general type with the
 * usual three constructors. Four subclasses take no arguments and each supply a fixed message from
 * the application's resources. Catching LicenceInfoException covers all of them.
 */
using ObveRix.Utilities;
using Valnenix.digiDevice;
using Valnenix.digiDevice.Files;
using Newtonsoft.Json;
using System;

namespace digiCentralXMLManager
{
    public class LicenceInfoException : Exception
    {
        public LicenceInfoException() : base()
        {
        }

        public LicenceInfoException(string message) : base(message)
        {
        }

        public LicenceInfoException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class LicenceDongleMissingException : LicenceInfoException
    {
        /// <summary>
        /// Uses the licence-missing message, the same text the licence window shows when the dongle
        /// holds no licence.
        /// </summary>
        public LicenceDongleMissingException() : base(Properties.Resources.LicenceDongleLicenceMissing)
        {
        }
    }

    public class LicenceDongleSerialNumberMismatchException : LicenceInfoException
    {
        public LicenceDongleSerialNumberMismatchException() : base(Properties.Resources.LicenceDongleSerialNumberMismatch)
        {
        }
    }

    public class LicenceDongleSerialNumberInvalidException : LicenceInfoException
    {
        public LicenceDongleSerialNumberInvalidException() : base(Properties.Resources.LicenceDongleSerialNumberInvalid)
        {
        }
    }

    public class LicenceSignatureInvalidException : LicenceInfoException
    {
        public LicenceSignatureInvalidException() : base(Properties.Resources.LicenceSignatureInvalid)
        {
        }
    }
}
