/*
 * Abstract sink that appends one clocking record per call, with its recorded and adjusted
 * durations.
 */
using System;

namespace digiCentral.DataStore
{
    public abstract class ClockingLogBase
    {
        public abstract void Append( string serialNumber, string cardNumber, string licenceNumber, ClockStates state, DateTime logDate, Durations durations );
    }
}
