/*
 * Defines the byte-level vocabulary of a packet protocol: the header byte, field offsets, checksum
 * helpers, instruction codes grouped by subsystem, configuration section identifiers and memory
 * geometry. A packet holds Header at offset 0, the instruction at 1, a two-byte length at 2 and
 * data from 4. CheckChecksum treats the last byte as a checksum over everything before it, and
 * GetChecksum computes that sum. Instruction codes repeat across groups and in a few cases within
 * one, so a received byte can only be matched to a name once the expected group is known.
 */
using System;

namespace Valnenix.digiDevice
{
    internal partial class Protocol
    {
        internal static class Packet
        {
            /// <summary>
            /// Start-of-packet value, found at PacketBytePosition.Header; it is included in the
            /// checksum like any other byte.
            /// </summary>
            public const byte Header = 0x55;

            /// <summary>
            /// The checksum is the byte sum modulo 256. For example, 0x55 + 0xA0 gives 0xF5, the
            /// checksum of an Acknowledge.OK packet with no data.
            /// </summary>
            public static byte GetChecksum(byte[] buffer)
            {
                // The running sum is reduced at each step, so it stays below 256 and the int
                // cannot overflow on long buffers. For example, a running sum of 0xF0 plus a byte
                // of 0x20 gives 0x110, which becomes 0x10.
                int sum = 0;
                foreach (byte value in buffer)
                    sum = (sum + value) % 256;

                // The cast loses nothing because sum is already in 0–255; an empty buffer yields
                // 0.
                return (byte)sum;
            }

            /// <summary>
            /// The packet must hold at least one byte. The last byte is compared against the sum of
            /// all the bytes before it.
            /// </summary>
            public static bool CheckChecksum(byte[] packet)
            {
                // The copy leaves out only the trailing checksum byte, so header, instruction,
                // length and data are all summed. A one-byte packet gives an empty buffer and
                // passes only if that byte is 0.
                byte[] buffer = new byte[packet.Length - 1];
                Array.Copy(packet, buffer, packet.Length - 1);

                // Worked case: the packet 55 A0 F5 sums its first two bytes to 0xF5, which matches
                // the last byte, so the result is true.
                return packet[packet.Length - 1] == Protocol.Packet.GetChecksum(buffer);
            }
        }

        /// <summary>
        /// The checksum has no fixed offset here; CheckChecksum locates it as the last byte, after
        /// however much data the packet holds.
        /// </summary>
        internal static class PacketBytePosition
        {
            public const int Header = 0;
            public const int Instruction = 1;
            /// <summary>
            /// The length is two bytes at offsets 2 and 3, and data starts at offset 4.
            /// </summary>
            public const int Length = 2;
            /// <summary>
            /// This value is 4 because the length field takes offsets 2 and 3.
            /// </summary>
            public const int Data = 4;
        }

        /// <summary>
        /// The identifiers are not declared in numeric order (ProxyServer 0x4F and
        /// MobileNetworkInfo 0x70 sit out of sequence), so code that needs them sorted must sort
        /// them itself.
        /// </summary>
        internal static class ConfigSections
        {
            public const byte DeviceIdentity = 0x01;
            public const byte DeviceConfiguration = 0x02;
            public const byte DeviceStatus = 0x03;
            public const byte DeviceLanguages = 0x05;
            public const byte LanguagesVersion = 0x06;
            public const byte VULatest = 0x10;
            public const byte VUAll = 0x11;
            public const byte VUCustom = 0x12;
            public const byte VUSpecial = 0x13;
            public const byte VUDownloadDateRange = 0x14;
            public const byte FileForwarding = 0x20;
            public const byte FileForwardingParamValues = 0x21;
            public const byte ServerConfiguration = 0x40;
            public const byte LANConnection = 0x41;
            public const byte Modem = 0x42;
            public const byte MobileNetworks = 0x43;
            public const byte MobileNetworkInfo = 0x70;
            public const byte ProxyServer = 0x4F;
            public const byte Wifi = 0x50;
            public const byte WiFiAccessPoint = 0x51;
            public const byte SIMNumber = 0x76;
            public const byte IMEINumber = 0x77;
            public const byte CompanyCardIdentification = 0x7C;
            public const byte FactoryReset = 0xFF;
        }

        /// <summary>
        /// None of these four values (0x71 to 0x74) equals any ConfigSections value, although they
        /// fall in the same 0x7x range as SIMNumber and IMEINumber.
        /// </summary>
        internal static class IndexedSections
        {
            public const byte WiFi = 0x74;
            public const byte LAN = 0x72;
            public const byte Server = 0x71;
            public const byte Proxy = 0x73;
        }

        /// <summary>
        /// Error codes sent in an Acknowledge.Error reply, after the failing instruction byte.
        /// </summary>
        internal static class AcknowledgeErrors
        {
            /// <summary>
            /// The zero code is the only one defined here. The split-file UID error code is
            /// declared directly on Protocol as InvalidUidField, not in this class.
            /// </summary>
            public const byte General = 0x00;
        }

        /// <summary>
        /// Error code for a split-file request whose UID names no open transfer.
        /// </summary>
        public const byte InvalidUidField = 0x05;

        /// <summary>
        /// The decimal comments repeat the hex values. Shared codes include 0xFA for both
        /// OriginalFileSystem.Read and Licence.Read, and 0x52 and 0xDA within Device.
        /// </summary>
        internal static class Instructions
        {
            public static class Task
            {
                public const byte Check = 0x1C; // 28
            }

            #region Acknowledge Instructions
            public static class Acknowledge
            {
                public const byte OK = 0xA0; // 160
                public const byte Ask = 0xAA; // 170;
                public const byte BatteryLow = 0xAB; // 171;
                public const byte ChecksumFailure = 0xAC; // 172;
                public const byte Error = 0xAE; // 174;
                public const byte Failure = 0xAF; // 175;
            }
            #endregion Acknowledge Instructions

            #region Config Instructions
            /// <summary>
            /// Many Read codes end in hex A within their area (0xCA, 0xEA, 0x9A, 0x8A, 0xFA, 0x7A),
            /// but the pattern breaks elsewhere: LastDownloads.Read is 0x72, and Write is 0xCC here
            /// but 0xFD in OriginalFileSystem. Look codes up rather than derive them.
            /// </summary>
            public static class Config
            {
                public const byte ConfigurePort = 0xC9; // 201;
                public const byte Read = 0xCA; // 202;
                public const byte Write = 0xCC; // 204;
                public const byte BackupFirmware = 0xCB; // 203;
                public const byte WriteFirmware = 0xCD; // 205;
                public const byte RestoreFirmware = 0xCF; // 207;
                public const byte Languages = 0xC1; // 193;
            }
            #endregion Config Instructions

            #region Device Instructions
            /// <summary>
            /// Device codes span three ranges, 0x5x, 0xBx and 0xDx, unlike the single-nibble ranges
            /// of most other classes.
            /// </summary>
            public static class Device
            {
                public const byte BeginConfiguration = 0x50; // 80;
                public const byte EndConfiguration = 0x51; // 81;
                /// <summary>
                /// WiFiScan and SelfTest share the code 0x52. The device tells them apart only
                /// because SelfTest carries a one-byte payload.
                /// </summary>
                public const byte WiFiScan = 0x52; // 82;
                public const byte SelfTest = 0x52; // 82;
                public const byte CurrentStatus = 0x5C; // 92;
                public const byte FirmwareVersion = 0xD0; // 208;
                public const byte Hi = 0xD1; // 209;
                public const byte Hello = 0xD3; // 211;
                public const byte Authenticate = 0xD4; // 212;
                public const byte Reboot = 0xD5; // 213;
                /// <summary>
                /// Date and UTCDate share 0xDA.
                /// </summary>
                public const byte Date = 0xDA; // 218;
                public const byte Message = 0xDC; // 220;
                public const byte ExitCommandMode = 0xDE; // 222;
                public const byte BaudChange = 0xBC; // 188
                public const byte BatteryLevel = 0xBA; // 186;
                public const byte UTCDate = 0xDA; // 218;
                public const byte Popup = 0xDF; // 223
            }
            #endregion Device Instructions

            #region Download Log Instructions
            public static class DownloadLog
            {
                public const byte Read = 0x7A; // 122
                public const byte Clear = 0x7C; // 124
            }
            #endregion Download Log Instructions

            #region EEPROM Instructions
            public static class EEPROM
            {
                public const byte Read = 0xEA; // 234;
                public const byte Write = 0xEC; // 236;
            }
            #endregion EEPROM Instructions

            #region Groups
            /// <summary>
            /// Each value equals the high nibble of the codes in the matching Instructions class;
            /// for example 0xA0 &gt;&gt; 4 is 0x0A for Acknowledge.OK, and 0x1C &gt;&gt; 4 is 0x01
            /// for Task.Check. Device fits this only in part, because its 0x5x and 0xBx codes do
            /// not have high nibble 0x0D.
            /// </summary>
            public static class Groups
            {
                public const byte Task = 0x01;
                public const byte SplitFile = 0x08;
                public const byte Acknowledge = 0x0A;
                public const byte Device = 0x0D;
            }
            #endregion Groups

            #region I2C Instructions
            public static class I2C
            {
                public const byte Command = 0xE2; // 226;
            }
            #endregion I2C Instructions

            #region Card Instructions
            /// <summary>
            /// The Card codes fall in 0x40–0x4C. They reuse numeric values found in ConfigSections,
            /// such as 0x40, so the same byte can appear in both tables.
            /// </summary>
            public static class Card
            {
                public const byte Reset = 0x40; // 64;
                public const byte RequestTimeout = 0x4A; // 74;
                public const byte Command = 0x4C; // 76;
                public const byte IsCardInserted = 0x47; // 71;
                public const byte LEDColor = 0x49; // 73;
            }
            #endregion Card Instructions

            #region Last Downloads Instructions
            /// <summary>
            /// These four codes are consecutive, 0x70 to 0x73, unlike most other groups.
            /// </summary>
            public static class LastDownloads
            {
                public const byte Clear = 0x70;
                public const byte Count = 0x71;
                public const byte Read = 0x72;
                public const byte Add = 0x73;
            }
            #endregion Last Downloads Instructions

            #region Licence Instructions
            public static class Licence
            {
                public const byte SetSignedSerialNumber = 0xE5; // 229;
                public const byte GetSignedSerialNumber = 0xE6; // 230
                public const byte UploadKey = 0xE7; // 231;

                /// <summary>
                /// Licence Read and Write use the same codes as OriginalFileSystem Read and Write,
                /// with a block and page prefix.
                /// </summary>
                public const byte Read = 0xFA; // 250;
                public const byte Write = 0xFD; // 253;
            }
            #endregion Licence

            #region SD File System Instructions
            /// <summary>
            /// Each code has the same low nibble as its OriginalFileSystem counterpart, with 0x9 in
            /// place of 0xF (0x9C/0xFC, 0x9A/0xFA, 0x90/0xF0 and so on). There are no equivalents
            /// of BlocksUsed (0xFB) or Info (0xFE).
            /// </summary>
            public static class SDFileSystem
            {
                public const byte Create = 0x9C; // 156;
                public const byte Read = 0x9A; // 154;
                public const byte Write = 0x9D; // 157;
                public const byte DeleteAll = 0x90; // 144;
                public const byte Delete = 0x91; // 145;
                public const byte FreeBlocks = 0x92; // 146
                public const byte Status = 0x95; // 149
                public const byte Type = 0x97; // 151
                public const byte Directory = 0x9F; // 159
            }
            #endregion SD File System Instructions

            #region Split File
            /// <summary>
            /// Create, Read, Write and Info share their low nibbles (C, A, D, E) with
            /// OriginalFileSystem. Complete ends in B, which is the nibble of
            /// OriginalFileSystem.BlocksUsed, so the nibble alone does not give the meaning.
            /// </summary>
            public static class SplitFile
            {
                public const byte Create = 0x8C;    // 140
                public const byte Read = 0x8A;      // 138
                public const byte Write = 0x8D;     // 141
                public const byte Info = 0x8E;      // 142
                public const byte Complete = 0x8B;  // 139
            }
            #endregion Split File

            #region Original File System Instructions
            public static class OriginalFileSystem
            {
                public const byte Create = 0xFC; // 252;
                public const byte Read = 0xFA; // 250;
                public const byte Write = 0xFD; // 253;
                public const byte DeleteAll = 0xF0; // 240
                public const byte Delete = 0xF1; // 241
                public const byte FreeBlocks = 0xF2; // 242
                public const byte BlocksUsed = 0xFB; // 251
                public const byte Info = 0xFE; // 254
                public const byte Status = 0xF5; // 245
                public const byte Type = 0xF7; // 247
                public const byte Directory = 0xFF; // 255
            }
            #endregion Original File System Instructions
        }

        internal static class Memory
        {
            /// <summary>
            /// SD pages are twice the size of original pages; BlockSize is built from
            /// OriginalPageSize only, so an SD-based block size would need SDPageSize instead.
            /// </summary>
            public const int OriginalPageSize = 0x100; // 256;
            public const int SDPageSize = 0x200; // 512;
            /// <summary>
            /// This is the page count per block, and page indices within a block therefore run from
            /// 0 to 255.
            /// </summary>
            public const int BlockPageCount = 0x100; // 256;
            /// <summary>
            /// A block is 256 pages of 256 bytes each, which is 65536 bytes.
            /// </summary>
            public const int BlockSize = OriginalPageSize * BlockPageCount; // 65536;
            /// <summary>
            /// A file can take at most 127 blocks, which is 127 × 65536 = 8,323,072 bytes. This
            /// fits in the 24-bit create length.
            /// </summary>
            public const int MaxBlocksPerFile = 127;
            /// <summary>
            /// 0x80 is half of BlockPageCount. Used as a page index within a block, it selects page
            /// 128, which starts at byte 128 × 256 = 32768.
            /// </summary>
            public const byte AnalysisFilePageOffset = 0x80; // 128
        }
    }
}
