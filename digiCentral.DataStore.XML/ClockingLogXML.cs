/*
 * Accepts clocking log entries and discards them, since Append has an empty body.
 */
using System;
namespace digiCentral.DataStore.XML
{
    class ClockingLogXML : ClockingLogBase
    {
        public override void Append(string serialNumber, string cardNumber, string licenceNumber, ClockStates state, DateTime logDate, Durations durations)
        {
        }
    }

}
