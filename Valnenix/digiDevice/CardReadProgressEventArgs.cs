using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Progress of a tachograph card read. The reader keeps one instance per read and updates it,
    /// so the members can be set.
    /// </summary>
    public class CardReadProgressEventArgs : EventArgs
    {
        public CardReadProgressEventArgs(string status, int minimum, int maximum, int value)
        {
            Status = status;
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
        }

        public string Status { get; set; }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Value { get; set; }
    }
}
