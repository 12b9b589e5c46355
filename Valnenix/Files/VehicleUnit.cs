using System;
using System.Collections.Generic;
using Valnenix.System;

namespace Valnenix.Files
{
    /// <summary>
    /// A vehicle-unit download: the TREP blocks of the file (each block is 0x76, the TREP, its
    /// data and its signature), with the vehicle and time read from the Overview TREP.
    /// </summary>
    public class VehicleUnit
    {
        private readonly byte[] data;
        private readonly List<TREPBlock> blocks;

        internal VehicleUnit(byte[] data, List<TREPBlock> blocks)
        {
            this.data = data;
            this.blocks = blocks;
            TREPs = new TREPs(blocks);
            VehicleRegistrationNumber = string.Empty;
            foreach (var block in blocks)
            {
                if (!TREPBlock.IsStandard(block.Trep))
                    IsSpecial = true;
            }

            var overview = blocks.Find(b => b.Trep == 0x01 || b.Trep == 0x21 || b.Trep == 0x31);
            if (overview == null)
                return;
            if (overview.Trep == 0x01)
            {
                // VehicleRegistrationIdentification at 405: vehicleRegistrationNation (1) and
                // vehicleRegistrationNumber (code page and 13 characters); CurrentDateTime at 420.
                VehicleRegistrationNumber = ByteArray.ToString(data, overview.DataOffset + 406, 14);
                CurrentDateTime = ByteArray.ToTimeReal(data, overview.DataOffset + 420);
            }
            else
            {
                // Generation 2 holds the registration number alone (VehicleRegistrationNumber,
                // 0x0B) or, from version 2, with its nation (VehicleRegistrationIdentification, 0x24).
                int index;
                if ((index = overview.FindRecord(data, 0x0B)) >= 0)
                    VehicleRegistrationNumber = ByteArray.ToString(data, index, 14);
                else if ((index = overview.FindRecord(data, 0x24)) >= 0)
                    VehicleRegistrationNumber = ByteArray.ToString(data, index + 1, 14);
                if ((index = overview.FindRecord(data, 0x03)) >= 0)
                    CurrentDateTime = ByteArray.ToTimeReal(data, index);
            }
        }

        /// <summary>
        /// The registration number from the Overview TREP; empty when the file holds no Overview.
        /// </summary>
        public string VehicleRegistrationNumber { get; private set; }
        /// <summary>
        /// The unit's time at download from the Overview TREP; TimeReal.MinValue without one.
        /// </summary>
        public TimeReal CurrentDateTime { get; private set; }
        /// <summary>
        /// True when the file holds a manufacturer TREP outside the regulation's 1–5, 0x21–0x25
        /// and 0x31–0x35 (the extended speed TREPs).
        /// </summary>
        public bool IsSpecial { get; private set; }
        public TREPs TREPs { get; private set; }

        /// <summary>
        /// Returns a record of the first block of a TREP, given as the hex of its two leading
        /// bytes (e.g. "7601", "7621"); null when the file holds no such block or record.
        /// </summary>
        public object GetDataModel(string trep, RecordType type)
        {
            var block = FindBlock(trep);
            if (block == null)
                return null;
            int index;
            if (block.IsGeneration2)
                index = block.FindRecord(data, (byte)type);
            else if (block.Trep != 0x01)
                index = -1;
            else
                // VuDownloadablePeriod and VuDownloadActivityData of the generation 1 Overview.
                index = block.DataOffset + (type == RecordType.VUDownloadablePeriod ? 424 : 433);
            if (index < 0)
                return null;
            switch (type)
            {
                case RecordType.VUDownloadablePeriod:
                    return new VUDownloadablePeriod(data, index);
                case RecordType.VUDownloadActivityData:
                    if (block.IsGeneration2)
                        return new VUDownloadActivityData_G2(data, index);
                    return new VUDownloadActivityData_G1(data, index);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a record by its name in the regulation ("VuDownloadablePeriod",
        /// "VuDownloadActivityData"); null for any other name.
        /// </summary>
        public object GetDataModel(string trep, string recordName)
        {
            switch (recordName)
            {
                case "VuDownloadablePeriod":
                    return GetDataModel(trep, RecordType.VUDownloadablePeriod);
                case "VuDownloadActivityData":
                    return GetDataModel(trep, RecordType.VUDownloadActivityData);
                default:
                    return null;
            }
        }

        internal List<TREPBlock> Blocks { get { return blocks; } }

        private TREPBlock FindBlock(string trep)
        {
            var id = ByteArray.FromHexString(trep);
            if (id.Length != 2 || id[0] != 0x76)
                return null;
            return blocks.Find(b => b.Trep == id[1]);
        }
    }

    /// <summary>
    /// VuDownloadablePeriod: the oldest and newest times the unit holds data for.
    /// </summary>
    public class VUDownloadablePeriod
    {
        public TimeReal minDownloadableTime;
        public TimeReal maxDownloadableTime;

        internal VUDownloadablePeriod(byte[] data, int index)
        {
            minDownloadableTime = ByteArray.ToTimeReal(data, index);
            maxDownloadableTime = ByteArray.ToTimeReal(data, index + 4);
        }
    }

    /// <summary>
    /// Generation 1 VuDownloadActivityData: the time of the previous download, the card that made
    /// it (FullCardNumber: type, member state, card number) and the company or workshop name.
    /// </summary>
    public class VUDownloadActivityData_G1
    {
        public TimeReal downloadingTime;
        public byte cardType;
        public byte cardIssuingMemberState;
        public CardNumber cardNumber;
        public string companyOrWorkshopName;

        internal VUDownloadActivityData_G1(byte[] data, int index)
        {
            downloadingTime = ByteArray.ToTimeReal(data, index);
            cardType = data[index + 4];
            cardIssuingMemberState = data[index + 5];
            cardNumber = new CardNumber(data, index + 6);
            companyOrWorkshopName = ByteArray.ToString(data, index + 22, 36);
        }
    }

    /// <summary>
    /// Generation 2 VuDownloadActivityData: as generation 1, with the card's generation after its
    /// number (FullCardNumberAndGeneration).
    /// </summary>
    public class VUDownloadActivityData_G2
    {
        public TimeReal downloadingTime;
        public byte cardType;
        public byte cardIssuingMemberState;
        public CardNumber cardNumber;
        public byte generation;
        public string companyOrWorkshopName;

        internal VUDownloadActivityData_G2(byte[] data, int index)
        {
            downloadingTime = ByteArray.ToTimeReal(data, index);
            cardType = data[index + 4];
            cardIssuingMemberState = data[index + 5];
            cardNumber = new CardNumber(data, index + 6);
            generation = data[index + 22];
            companyOrWorkshopName = ByteArray.ToString(data, index + 23, 36);
        }
    }
}
