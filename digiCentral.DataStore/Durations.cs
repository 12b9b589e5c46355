/*
 * Shared types: recorded and adjusted durations for four activities, clock states, combinable
 * clock adjustment flags and download types.
 */
using System;

namespace digiCentral.DataStore
{
    public struct ActivityDurations
    {
        public int Rest;
        public int Available;
        public int Work;
        public int Drive;
    }

    public struct Durations
    {
        public ActivityDurations Recorded;
        public ActivityDurations Adjusted;
    }

    public enum ClockStates
    {
        Off,
        Out,
        In,
        /// <summary>
        /// The aliases share values, so Undefined equals Off and Work equals In.
        /// </summary>
        Undefined = Off,
        ClockedOff = Off,
        ClockedOn = In,
        Work = In,
        Break = Out
    }

    [Flags]
    public enum ClockAdjust
    {
        None = 0,
        Disabled = None,
        /// <summary>
        /// The bits combine, so Drive | Rest is 144; None and Disabled are both zero.
        /// </summary>
        Drive = 128,
        Work = 64,
        Available = 32,
        Rest = 16
    }

    /// <summary>
    /// Download types
    /// </summary>
    public enum DownloadType
    {
        VU,
        Technical,
        Slot1,
        Slot2,
        Activity,
        OverviewDownload
    }
}
