/*
 * Wraps an unsigned count of seconds since the Unix epoch and converts implicitly to and from
 * DateTime, so callers can mix the two types. Comparison, equality and hashing use the seconds
 * alone, and default(TimeReal) equals MinValue.
 */
using System;

namespace Valnenix.System
{
    /// <summary>
    /// Tachograph TimeReal: seconds since 1970-01-01 00:00 UTC in four bytes.
    /// </summary>
    public struct TimeReal : IComparable<TimeReal>
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static readonly TimeReal MinValue = new TimeReal(0);

        public TimeReal(uint seconds)
        {
            Seconds = seconds;
        }

        public uint Seconds { get; }

        /// <summary>
        /// Drops the time of day in UTC, so 90061 seconds gives 86400.
        /// </summary>
        public TimeReal Date => new TimeReal(Seconds - Seconds % 86400);

        /// <summary>
        /// Goes through DateTime and back, so the result is clamped the same way as any conversion
        /// from DateTime.
        /// </summary>
        public TimeReal AddDays(double days) => (DateTime)this + TimeSpan.FromDays(days);

        public static TimeReal First(TimeReal a, TimeReal b) => a <= b ? a : b;

        public static TimeReal Last(TimeReal a, TimeReal b) => a >= b ? a : b;

        public static implicit operator TimeReal(DateTime value)
        {
            // Only Local is converted; an Unspecified value is treated as already being UTC.
            if (value.Kind == DateTimeKind.Local)
                value = value.ToUniversalTime();
            double seconds = (value - epoch).TotalSeconds;
            // Fractions are truncated. Anything before the epoch becomes 0, and anything past the
            // four-byte range becomes uint.MaxValue.
            return new TimeReal(seconds <= 0 ? 0 : seconds >= uint.MaxValue ? uint.MaxValue : (uint)seconds);
        }

        public static implicit operator DateTime(TimeReal value) => epoch.AddSeconds(value.Seconds);

        public static bool operator ==(TimeReal a, TimeReal b) => a.Seconds == b.Seconds;
        public static bool operator !=(TimeReal a, TimeReal b) => a.Seconds != b.Seconds;
        public static bool operator <(TimeReal a, TimeReal b) => a.Seconds < b.Seconds;
        public static bool operator >(TimeReal a, TimeReal b) => a.Seconds > b.Seconds;
        public static bool operator <=(TimeReal a, TimeReal b) => a.Seconds <= b.Seconds;
        public static bool operator >=(TimeReal a, TimeReal b) => a.Seconds >= b.Seconds;

        public int CompareTo(TimeReal other) => Seconds.CompareTo(other.Seconds);

        public override bool Equals(object o) => o is TimeReal t && t.Seconds == Seconds;

        public override int GetHashCode() => Seconds.GetHashCode();

        /// <summary>
        /// Prints the UTC time with no zone marker.
        /// </summary>
        public override string ToString() => ((DateTime)this).ToString("yyyy-MM-dd HH:mm:ss");
    }
}
