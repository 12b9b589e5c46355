/*
 * Builds the byte frames sent to the device, one static method per command. Each method picks a
 * command code from Instructions and packs its arguments into a payload: single bytes directly,
 * and wider numbers through ByteArray helpers such as FromUInt16 and FromUInt24. The private
 * Instruction class then adds the header, command, 16-bit length and checksum. Every builder
 * returns a new frame and keeps no state, so calls need no order. The original file system uses
 * one-byte file IDs and blocks, while the SD file system uses two-byte ones under parallel
 * commands.
 */
using System;
using System.Text;

using ObveRix.Utilities;
using Valnenix.System;
using Valnenix.digiDevice.Files;

namespace Valnenix.digiDevice
{
    internal partial class Protocol
    {
        /// <summary>
        /// Holds one frame: header byte, command byte, two length bytes, payload, then one checksum
        /// byte. The frame is always five bytes longer than its payload.
        /// </summary>
        private sealed class Instruction
        {
            /// <summary>
            /// Filled once in a constructor; ToBytes hands out this same array.
            /// </summary>
            private byte[] instruction;

            public Instruction(byte command)
            {
                // With no payload, the two length bytes stay zero and the frame is exactly five
                // bytes long.
                this.instruction = new byte[] { Protocol.Packet.Header, command, 0, 0, 0 };
                // The checksum is computed only after every other byte is in place, while its own
                // slot still holds zero, so it covers the finished header, command and length.
                this.instruction[this.instruction.Length - 1] = Protocol.Packet.GetChecksum(this.instruction);
            }

            public Instruction(byte command, byte[] data)
            {
                // The payload length is cast to 16 bits before encoding, so the length field
                // describes the payload only when it holds at most 65535 bytes.
                byte[] bytes = ByteArray.FromUInt16((UInt16)data.Length);
                // The frame size is the payload plus four bytes for header, command and length,
                // plus one for the checksum; a 3-byte payload gives an 8-byte frame.
                this.instruction = new byte[data.Length + 4 + 1];

                this.instruction[0] = Protocol.Packet.Header;
                this.instruction[1] = command;
                // The length and payload go to the offsets named by PacketBytePosition, leaving
                // the last byte zero until the checksum step.
                bytes.CopyTo(this.instruction, Protocol.PacketBytePosition.Length);
                data.CopyTo(this.instruction, Protocol.PacketBytePosition.Data);
                this.instruction[this.instruction.Length - 1] = Protocol.Packet.GetChecksum(this.instruction);
            }

            public byte[] ToBytes()
            {
                return this.instruction;
            }
        }

        #region Acknowledge Instructions
        public static byte[] AskAcknowledge()
        {
            // Differs from the plain Acknowledge only in its command code; both are five-byte
            // frames with no payload.
            return new Instruction(Instructions.Acknowledge.Ask).ToBytes();
        }

        public static byte[] Acknowledge()
        {
            return new Instruction(Instructions.Acknowledge.OK).ToBytes();
        }

        public static byte[] Acknowledge(byte[] data)
        {
            return new Instruction(Instructions.Acknowledge.OK, data).ToBytes();
        }

        public static byte[] AcknowledgeChecksumFailure(byte checksum)
        {
            // The checksum being reported travels as a one-byte payload, giving a six-byte frame.
            return new Instruction(Instructions.Acknowledge.ChecksumFailure, new byte[] { checksum }).ToBytes();
        }

        public static byte[] AcknowledgeError(byte instruction, byte errorCode)
        {
            // Passes empty text, so the error payload holds only the instruction and error code
            // bytes.
            return AcknowledgeError(instruction, errorCode, "");
        }

        public static byte[] AcknowledgeError(byte instruction, string error)
        {
            // Uses the General error code when only text is given.
            return AcknowledgeError(instruction, AcknowledgeErrors.General, error);
        }

        public static byte[] AcknowledgeError(byte instruction, byte errorCode, string error)
        {

            // The payload starts with two fixed bytes: the instruction being answered, then the
            // error code.
            ByteArray error_data = new ByteArray(2);
            error_data[0] = instruction;
            error_data[1] = errorCode;
            // The text is limited to 250 characters by StringHelper.Left and encoded as IA5, which
            // keeps the payload bounded well inside the 16-bit length field.
            error_data.Append(ByteArray.FromIA5String(StringHelper.Left(error, 250)));

            return new Instruction(Instructions.Acknowledge.Error, error_data.ToBytes()).ToBytes();

        }
        public static byte[] AcknowledgeFailure()
        {
            return new Instruction(Instructions.Acknowledge.Failure).ToBytes();
        }
        #endregion Acknowledge Instructions

        #region Config Instructions
        public static byte[] ConfigRead(byte section)
        {
            // The one-byte and two-byte payloads separate a section-only read from a
            // section-and-index read under the same command code.
            return new Instruction(Instructions.Config.Read, new byte[] { section }).ToBytes();
        }

        public static byte[] ConfigRead(byte section, byte index)
        {
            return new Instruction(Instructions.Config.Read, new byte[] { section, index }).ToBytes();
        }

        public static byte[] ConfigWrite(byte section, byte[] data)
        {
            // The payload is the section byte followed by the data, one byte longer than the data;
            // empty data gives a one-byte payload.
            byte[] bytes = new byte[data.Length + 1];
            bytes[0] = section;
            Array.Copy(data, 0, bytes, 1, data.Length);

            return new Protocol.Instruction(Protocol.Instructions.Config.Write, bytes).ToBytes();
        }

        public static byte[] ConfigWrite(byte section, byte index, byte[] data)
        {
            // Same layout with an index byte after the section, so the data starts at offset 2.
            byte[] bytes = new byte[data.Length + 2];
            bytes[0] = section;
            bytes[1] = index;
            Array.Copy(data, 0, bytes, 2, data.Length);

            return new Protocol.Instruction(Protocol.Instructions.Config.Write, bytes).ToBytes();
        }

        public static byte[] WriteFirmware(byte[] data)
        {
            return new Instruction(Instructions.Config.WriteFirmware, data).ToBytes();
        }

        public static byte[] Message(byte x1, byte y1, byte x2, byte y2, string text)
        {
            byte[] data = new byte[] { x1, y1, x2, y2, 0 }; // '0x00' - Ending byte

            // The payload is the four coordinate bytes and zero from the array above, then the IA5
            // text, then one more zero; text "Hi" gives 5 + 2 + 1 = 8 payload bytes.
            return new Instruction(Instructions.Device.Message, ByteArray.Concat(data, ByteArray.FromIA5String(text), new byte[] { 0 })).ToBytes();
        }

        public static byte[] ShowPopup(int codepage, string text)
        {
            // The code page chooses the text encoding and is also sent as the first payload byte.
            // Only its low 8 bits survive the cast, so the device receives the same page the text
            // was encoded with only for pages up to 255.
            Encoding encoding = TachographEncoding.GetEncoding(codepage);
            return new Instruction(Instructions.Device.Popup, ByteArray.Concat(new byte[] { (byte)codepage }, encoding.GetBytes(text))).ToBytes();
        }

        public static byte[] UTCDate()
        {
            return new Instruction(Instructions.Device.UTCDate).ToBytes();
        }

        public static byte[] UTCDate(TimeReal date)
        {
            // This overload adds the date as a FromTimeReal payload; the one above sends the same
            // command with no payload.
            return new Instruction(Instructions.Device.UTCDate, ByteArray.FromTimeReal(date)).ToBytes();
        }

        public static byte[] BatteryLevel()
        {
            return new Instruction(Instructions.Device.BatteryLevel).ToBytes();
        }

        public static byte[] Backup()
        {
            return new Instruction(Instructions.Config.BackupFirmware).ToBytes();
        }

        public static byte[] Restore()
        {
            return new Instruction(Instructions.Config.RestoreFirmware).ToBytes();
        }

        public static byte[] Restore(byte fileID)
        {
            // Shares the RestoreFirmware code with the overload above; only the file ID byte in
            // the payload differs.
            return new Instruction(Instructions.Config.RestoreFirmware, new byte[] { fileID }).ToBytes();
        }
        #endregion Config Instructions

        #region Original File System Instructions
        public static byte[] OriginalDeleteAllFiles()
        {
            // The three ASCII bytes of "YES" form the whole payload of the DeleteAll command.
            byte[] confirmationCode = new byte[] { (byte)'Y', (byte)'E', (byte)'S' };

            return new Instruction(Instructions.OriginalFileSystem.DeleteAll, confirmationCode).ToBytes();
        }

        public static byte[] OriginalDeleteFile(byte fileID)
        {
            // The original file system names files with a single byte, so at most 256 IDs can be
            // addressed, unlike the two-byte SD IDs below.
            return new Instruction(Instructions.OriginalFileSystem.Delete, new byte[] { fileID }).ToBytes();
        }

        public static byte[] OriginalFileDirectory()
        {
            return new Instruction(Instructions.OriginalFileSystem.Directory).ToBytes();
        }

        public static byte[] OriginalFileInfo(byte fileID)
        {
            return new Instruction(Instructions.OriginalFileSystem.Info, new byte[] { fileID }).ToBytes();
        }

        public static byte[] OriginalFileStatus(byte fileID, Files.Status status)
        {
            // The status enum is sent as its byte value after the file ID.
            return new Instruction(Instructions.OriginalFileSystem.Status, new byte[] { fileID, (byte)status }).ToBytes();
        }

        public static byte[] OriginalFileBlocks(byte fileID)
        {
            return new Instruction(Instructions.OriginalFileSystem.BlocksUsed, new byte[] { fileID }).ToBytes();
        }

        public static byte[] OriginalFileCreate(Types type, int length, byte[] name)
        {
            byte block = (type == Types.DownloadInterrupt || type == Types.Event || type == Types.Fault) ? (byte)0x10 : (byte)0x30; // ':0' for must exist. ':1' for can use an overwritten block
            // The payload is the block byte, the length as three bytes, then the name bytes. For
            // example, an Event file of 1000 bytes starts with 0x10, while a type outside those
            // three starts with 0x30.
            return new Instruction(Instructions.OriginalFileSystem.Create, ByteArray.Concat(new byte[] { block }, ByteArray.FromUInt24((UInt32)length), name)).ToBytes();
        }

        public static byte[] OriginalFileRead(byte block, byte page)
        {
            // Reads and writes address storage by block and page, not by file ID.
            return new Instruction(Instructions.OriginalFileSystem.Read, new byte[] { block, page }).ToBytes();
        }

        public static byte[] OriginalFileWrite(byte block, byte page, byte[] data)
        {
            // The write payload is block, page, then the data.
            return new Instruction(Instructions.OriginalFileSystem.Write, ByteArray.Concat(new byte[] { block, page }, data)).ToBytes();
        }

        public static byte[] OriginalFileType(byte fileID, Files.Types type)
        {
            return new Instruction(Instructions.OriginalFileSystem.Type, new byte[] { fileID, (byte)type }).ToBytes();
        }

        public static byte[] OriginalFreeBlocks()
        {
            return new Instruction(Instructions.OriginalFileSystem.FreeBlocks).ToBytes();
        }
        #endregion Original File System Instructions

        #region SD File System Instructions
        public static byte[] SDDeleteAllFiles()
        {
            byte[] confirmationCode = new byte[] { (byte)'Y', (byte)'E', (byte)'S' };

            return new Instruction(Instructions.SDFileSystem.DeleteAll, confirmationCode).ToBytes();
        }

        public static byte[] SDDeleteFile(UInt16 fileID)
        {
            // SD file IDs are encoded as two bytes.
            return new Instruction(Instructions.SDFileSystem.Delete, ByteArray.FromUInt16(fileID)).ToBytes();
        }

        public static byte[] SDFileArchived(UInt16 fileID, Bit archived)
        {
            // The archived flag goes as one byte after the two-byte ID, under the Status command.
            return new Instruction(Instructions.SDFileSystem.Status, ByteArray.Concat(ByteArray.FromUInt16(fileID), new byte[] { (byte)archived })).ToBytes();
        }

        public static byte[] SDFreeBlocks()
        {
            return new Instruction(Instructions.SDFileSystem.FreeBlocks).ToBytes();
        }

        public static byte[] SDFileDirectory(UInt16 index)
        {
            return new Instruction(Instructions.SDFileSystem.Directory, ByteArray.FromUInt16(index)).ToBytes();
        }

        public static byte[] SDUnarchivedFiles(UInt16 index)
        {
            // Uses the same Directory command as SDFileDirectory; the extra 0x01 byte after the
            // index is the only difference in the frame.
            return new Instruction(Instructions.SDFileSystem.Directory, ByteArray.Concat(ByteArray.FromUInt16(index), new byte[] { 0x01 })).ToBytes();
        }

        public static byte[] SDFileCreate(Int32 length, byte[] name)
        {
            // Unlike OriginalFileCreate, the block byte here is 0x10 for every file, because this
            // method takes no file type.
            return new Instruction(Instructions.SDFileSystem.Create, ByteArray.Concat(new byte[] { 0x10 }, ByteArray.FromUInt24((UInt32)length), name)).ToBytes();
        }

        public static byte[] SDFileRead(UInt16 fileID, UInt16 page)
        {
            // The payload is a two-byte file ID and a two-byte page, four bytes in all.
            return new Instruction(Instructions.SDFileSystem.Read, ByteArray.Concat(ByteArray.FromUInt16(fileID), ByteArray.FromUInt16(page))).ToBytes();
        }

        public static byte[] SDFileWrite(UInt16 fileID, UInt16 page, byte[] data)
        {
            // The data follows the four-byte file ID and page prefix.
            return new Instruction(Instructions.SDFileSystem.Write, ByteArray.Concat(ByteArray.FromUInt16(fileID), ByteArray.FromUInt16(page), data)).ToBytes();
        }

        public static byte[] SDFileType(UInt16 fileID, Files.Types type)
        {
            return new Instruction(Instructions.SDFileSystem.Type, ByteArray.Concat(ByteArray.FromUInt16(fileID), new byte[] { (byte)type })).ToBytes();
        }
        #endregion SD File System Instructions

        #region EEPROM Instructions
        public static byte[] EEPROMRead(UInt32 address, UInt16 length)
        {
            // The address is encoded in three bytes and the length in two, a five-byte payload.
            return new Instruction(Instructions.EEPROM.Read, ByteArray.Concat(ByteArray.FromUInt24(address), ByteArray.FromUInt16(length))).ToBytes();
        }

        public static byte[] EEPROMWrite(UInt32 address, byte[] data)
        {
            return new Instruction(Instructions.EEPROM.Write, ByteArray.Concat(ByteArray.FromUInt24(address), data)).ToBytes();
        }

        public static byte[] EEPROMWrite(byte[] data)
        {
            // This overload sends the data as given, so any address has to be inside it already.
            return new Instruction(Instructions.EEPROM.Write, data).ToBytes();
        }
        #endregion EEPROM Instructions

        #region I2C Instructions
        public static byte[] I2CCommand(byte address, byte readLength, byte[] payload)
        {
            // The payload starts with the device address, the payload length as one byte, and the
            // number of bytes to read, then the payload. The length byte matches the payload only
            // up to 255 bytes.
            return new Instruction(Instructions.I2C.Command, ByteArray.Concat(new byte[] { address, (byte)payload.Length, readLength }, payload)).ToBytes();
        }
        #endregion I2C Instructions

        #region Other measure instructions
        public static byte[] ConfigurePort(byte[] data)
        {
            return new Instruction(Instructions.Config.ConfigurePort, data).ToBytes();
        }

        public static byte[] ExitCommandMode()
        {
            return new Instruction(Instructions.Device.ExitCommandMode).ToBytes();
        }

        public static byte[] ChangeBaudRate(UInt16 baudRate)
        {
            // The baud rate is sent as a two-byte value, so the parameter type caps it at 65535.
            return new Instruction(Instructions.Device.BaudChange, ByteArray.FromUInt16(baudRate)).ToBytes();
        }

        public static byte[] CurrentStatus(byte index)
        {
            return new Instruction(Instructions.Device.CurrentStatus, new byte[] { index }).ToBytes();
        }

        public static byte[] BeginConfiguration()
        {
            return new Instruction(Instructions.Device.BeginConfiguration).ToBytes();
        }

        public static byte[] EndConfiguration()
        {
            return new Instruction(Instructions.Device.EndConfiguration).ToBytes();
        }

        public static byte[] Reboot()
        {
            return new Instruction(Instructions.Device.Reboot).ToBytes();
        }

        public static byte[] FirmwareVersion()
        {
            return new Instruction(Instructions.Device.FirmwareVersion).ToBytes();
        }

        public static byte[] Languages(byte index)
        {
            return new Instruction(Instructions.Config.Languages, new byte[] { index }).ToBytes();
        }

        public static byte[] OriginalDownloadLogDirectory(byte block)
        {
            // Shares DownloadLog.Read with SDDownloadLogDirectory; the one-byte block here versus
            // two bytes there matches the two file systems' widths.
            return new Instruction(Instructions.DownloadLog.Read, new byte[] { block }).ToBytes();
        }

        public static byte[] SDDownloadLogDirectory(UInt16 block)
        {
            return new Instruction(Instructions.DownloadLog.Read, ByteArray.FromUInt16(block)).ToBytes();
        }

        public static byte[] DownloadLogClear()
        {
            return new Instruction(Instructions.DownloadLog.Clear).ToBytes();
        }
        #endregion Other measure instructions

        #region Last Downloads
        public static byte[] LastDownloadsCount()
        {
            return new Instruction(Instructions.LastDownloads.Count).ToBytes();
        }
        public static byte[] LastDownloadsRead(ushort index)
        {
            return new Instruction(Instructions.LastDownloads.Read, ByteArray.FromUInt16(index)).ToBytes();
        }
        public static byte[] LastDownloadsAdd(string registration, TimeReal downloadDate)
        {
            // Fixed 18-byte record: a 14-byte registration slot followed by a 4-byte date.
            var item = new ByteArray(14 + 4);
            // ISO-8859-1 uses one byte per character, so a registration of up to 14 characters
            // fits the slot at offset 0.
            var encoding = Encoding.GetEncoding("iso-8859-1");
            item.SetRange(0, encoding.GetBytes(registration));
            // The date goes at offset 14, right after the registration slot, whatever length the
            // registration has.
            item.SetRange(14, ByteArray.FromTimeReal(downloadDate));

            return new Instruction(Instructions.LastDownloads.Add, item.ToBytes()).ToBytes();
        }
        public static byte[] LastDownloadsClear()
        {
            return new Instruction(Instructions.LastDownloads.Clear).ToBytes();
        }
        #endregion Last Downloads

        #region Wi-Fi
        public static byte[] WiFiScan()
        {
            return new Instruction(Instructions.Device.WiFiScan).ToBytes();
        }
        #endregion Wi-Fi

        #region Card Instructions
        public static byte[] CardRequestTimeout(UInt16 timeout)
        {
            return new Instruction(Instructions.Card.RequestTimeout, ByteArray.FromUInt16(timeout)).ToBytes();
        }

        public static byte[] CardReset()
        {
            return new Instruction(Instructions.Card.Reset).ToBytes();
        }

        public static byte[] CardCommand(byte[] data)
        {
            return new Instruction(Instructions.Card.Command, data).ToBytes();
        }

        public static byte[] IsCardInserted()
        {
            return new Instruction(Instructions.Card.IsCardInserted).ToBytes();
        }

        public static byte[] LEDColor(LEDColor color)
        {
            // The LED colour enum is sent as its single byte value.
            return new Instruction(Instructions.Card.LEDColor, new byte[] { (byte)color }).ToBytes();
        }
        #endregion Card Instructions

        #region Device Instructions
        public static byte[] SelfTest(SelfTest test)
        {
            // The self-test enum is sent as its single byte value.
            return new Instruction(Instructions.Device.SelfTest, new byte[] { (byte)test }).ToBytes();
        }
        #endregion Device Instructions

        #region Key Block Instructions
        public static byte[] LicenceReadPage(byte block, byte page)
        {
            return new Instruction(Instructions.Licence.Read, new byte[] { block, page }).ToBytes();
        }

        public static byte[] LicenceWritePage(byte block, byte page, byte[] data)
        {
            // Licence pages use the same block, page, then data layout as original file writes.
            return new Instruction(Instructions.Licence.Write, ByteArray.Concat(new byte[] { block, page }, data)).ToBytes();
        }
        #endregion Key Block Instructions

        #region Signed Key Block Instructions
        public static byte[] GetSignedSerialNumber(byte[] data)
        {
            // The data is passed through unchanged as the payload, so the caller builds its whole
            // content.
            return new Instruction(Instructions.Licence.GetSignedSerialNumber, data).ToBytes();
        }

        public static byte[] SetSignedSerialNumber(byte[] data)
        {
            return new Instruction(Instructions.Licence.SetSignedSerialNumber, data).ToBytes();
        }

        public static byte[] UploadPrivateKey(byte[] data)
        {
            return new Instruction(Instructions.Licence.UploadKey, data).ToBytes();
        }
        #endregion Signed Key Block Instructions
    }
}
