/*
 * Holds a firmware version of major, minor, release letter and build, built either from numbers or
 * from a device reply. Versions are ordered field by field, so they can be compared with >= and
 * <=.
 */
using System;

namespace Valnenix.System
{
    /// <summary>
    /// Firmware version as a device reports it: major, minor, release letter and build.
    /// </summary>
    public class FirmwareVersion : IComparable<FirmwareVersion>
    {
        /// <summary>
        /// From a device reply: major, minor and release letter, then an optional big-endian build.
        /// </summary>
        public FirmwareVersion(byte[] data)
            : this(data.Length > 0 ? data[0] : (byte)0,
                   data.Length > 1 ? data[1] : (byte)0,
                   data.Length > 2 ? (char)data[2] : '\0',
                   data.Length > 4 ? ByteArray.ToUInt16(data, 3) : (ushort)0)
        {
        }

        public FirmwareVersion(byte major, byte minor)
            : this(major, minor, '\0', 0)
        {
        }

        public FirmwareVersion(byte major, byte minor, char release)
            : this(major, minor, release, 0)
        {
        }

        public FirmwareVersion(byte major, byte minor, char release, ushort build)
        {
            Major = major;
            Minor = minor;
            Release = release;
            Build = build;
        }

        public byte Major { get; }
        public byte Minor { get; }
        public char Release { get; }
        /// <summary>
        /// Zero when built from a reply of fewer than five bytes, because the build is bytes 3 and
        /// 4 read together.
        /// </summary>
        public ushort Build { get; }

        public int CompareTo(FirmwareVersion other)
        {
            // Compares Major, then Minor, then Release by character code, then Build. A missing
            // release letter is '\0', so 1.02 sorts before 1.02a.
            int result = Major.CompareTo(other.Major);
            if (result == 0) result = Minor.CompareTo(other.Minor);
            if (result == 0) result = Release.CompareTo(other.Release);
            if (result == 0) result = Build.CompareTo(other.Build);
            return result;
        }

        /// <summary>
        /// Only &gt;= and &lt;= are defined, and both go through CompareTo.
        /// </summary>
        public static bool operator >=(FirmwareVersion a, FirmwareVersion b) => a.CompareTo(b) >= 0;

        public static bool operator <=(FirmwareVersion a, FirmwareVersion b) => a.CompareTo(b) <= 0;

        public override string ToString()
        {
            string text = string.Format("{0}.{1:00}", Major, Minor);
            // '\0' and space are omitted. Major 3, minor 5, release 'b' and build 12 give
            // "3.05b.12"; with no letter and no build the result is just "3.05".
            if (Release > ' ')
                text += Release;
            if (Build != 0)
                text += "." + Build;
            return text;
        }
    }
}
