/*
 * Wraps an exception and an optional device serial number; Message starts as the exception's text
 * but stays writable.
 */
using System;

namespace digiCentral.DataStore
{
    public class ExceptionEventArgs : EventArgs
    {
        public readonly Exception Exception;
        public readonly string SerialNumber;
        public string Message;

        public ExceptionEventArgs( Exception ex )
            : this( ex, null )
        {
        }

        public ExceptionEventArgs( Exception ex, string serialNumber )
        {
            Exception = ex;
            // A null ex throws NullReferenceException here.
            Message = ex.Message;
            SerialNumber = serialNumber;
        }
    }
}
