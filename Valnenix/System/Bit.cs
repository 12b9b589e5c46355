namespace Valnenix.System
{
    /// <summary>
    /// A single bit, read from a byte or a flag and used as either.
    /// </summary>
    public struct Bit
    {
        private readonly bool value;

        private Bit(bool value)
        {
            this.value = value;
        }

        public static readonly Bit One = new Bit(true);
        public static readonly Bit Zero = new Bit(false);
        public static readonly Bit Set = One;
        public static readonly Bit Reset = Zero;
        public static readonly Bit High = One;
        public static readonly Bit Low = Zero;

        /// <summary>
        /// Any non-zero byte is a set bit.
        /// </summary>
        public static explicit operator Bit(byte value) => new Bit(value != 0);

        public static explicit operator Bit(bool value) => new Bit(value);

        public static implicit operator byte(Bit value) => value.value ? (byte)1 : (byte)0;

        public static implicit operator bool(Bit value) => value.value;

        public static bool operator ==(Bit a, Bit b) => a.value == b.value;

        public static bool operator !=(Bit a, Bit b) => a.value != b.value;

        public override bool Equals(object o) => o is Bit b && b.value == value;

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value ? "1" : "0";
    }
}
