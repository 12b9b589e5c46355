using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// What a direct downloader polls from the vehicle unit's two card slots.
    /// </summary>
    public class PollKLineInfo
    {
        public PollKLineInfo()
        {
            Slot1 = new PollKLineSlotInfo();
            Slot2 = new PollKLineSlotInfo();
        }

        public PollKLineSlotInfo Slot1 { get; private set; }
        public PollKLineSlotInfo Slot2 { get; private set; }
    }

    /// <summary>
    /// The card in one slot of the vehicle unit and its driver.
    /// </summary>
    public class PollKLineSlotInfo
    {
        public CardPresent CardPresent { get; set; }
        public string CardNumber { get; set; }
        public string DriverSurname { get; set; }
        public string DriverFirstNames { get; set; }
        public DateTime DriverCardExpiryDate { get; set; }
        public DateTime DriverNextDownloadDue { get; set; }
    }
}
