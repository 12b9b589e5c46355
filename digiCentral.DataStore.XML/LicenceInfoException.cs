using System;

namespace digiCentral.DataStore.XML
{
    /// <summary>
    /// Marked serializable for the runtime formatters; it adds no members beyond the three standard
    /// Exception constructors, so message and inner exception are the only state it carries.
    /// </summary>
    [Serializable]
    public class LicenceInfoException : Exception
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceInfoException"/> class.
        /// </summary>
        public LicenceInfoException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceInfoException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">string value containing error message</param>
        public LicenceInfoException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenceInfoException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause for this exception to be raised.
        /// </summary>
        /// <param name="message">string value containing error message</param>
        /// <param name="innerException"><see cref="Exception"/> instance that is the cause of this exception to be raised</param>
        public LicenceInfoException(string message, Exception innerException) : base(message, innerException) { }
        #endregion
    }
}
