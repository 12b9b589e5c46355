using System;
using Valnenix.System;
using Valnenix.digiDevice.Files;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// One file of a device's file store. The status byte holds the file type in its low nibble
    /// and the status flags in its high nibble.
    /// </summary>
    public class DirectoryListItem
    {
        private byte status;

        /// <summary>
        /// An SD file store entry: 16-bit file ID and the file-system source bit.
        /// </summary>
        internal DirectoryListItem(ushort fileID, Bit source, byte status, uint length, TimeReal date, byte[] name)
        {
            FileID = fileID;
            Source = source;
            this.status = status;
            Length = (int)length;
            Date = date;
            Name = name;
        }

        /// <summary>
        /// An Original file store entry: one-byte file ID.
        /// </summary>
        internal DirectoryListItem(byte fileID, byte status, uint length, TimeReal date, byte[] name)
            : this((ushort)fileID, Bit.Zero, status, length, date, name)
        {
        }

        public ushort FileID { get; private set; }
        public Bit Source { get; private set; }
        public int Length { get; private set; }
        public TimeReal Date { get; private set; }
        /// <summary>
        /// The file's header bytes after its date, as the device stores them (see
        /// DeviceFile.GetDeviceFileHeader).
        /// </summary>
        public byte[] Name { get; private set; }

        public Status Status
        {
            get { return (Status)(this.status & 0xF0); }
        }

        public Types Type
        {
            get { return (Types)(this.status & 0x0F); }
        }
    }
}
