using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Valnenix.digiDevice;
using Valnenix.System;
using Xunit;

namespace digiCentral.Tests.Device
{
    public class ConfigurationTests
    {
        private static T FromXml<T>(string hex)
        {
            var xml = string.Format("<{0}>{1}</{0}>", typeof(T).Name, hex);
            using (var reader = XmlReader.Create(new StringReader(xml)))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        private static string ToXmlHex<T>(T configuration)
        {
            var text = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(text, configuration);
            var document = new XmlDocument();
            document.LoadXml(text.ToString());
            return document.DocumentElement.InnerText;
        }

        /// <summary>
        /// The models without an XML form have only the internal constructor the device reading
        /// uses; the test calls it with a block as a device would send it.
        /// </summary>
        private static T FromBytes<T>(byte[] data)
        {
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { data }, null);
        }

        [Fact]
        public void NetworkModelsReadDefaultsAndWriteSettingsThroughTheirHexXml()
        {
            // An unset digidleex block (all 0xFF) reads as the documented defaults.
            var eex = FromXml<digiDLeexConfiguration>(new string('F', 208));
            Assert.Equal(ClockSource.Default, eex.ClockSource);
            Assert.Equal(6, eex.TaskPollInterval);
            Assert.Equal(250000u, eex.FMSBaudRate);
            Assert.Equal(1.5m, eex.HeavyBrakingThreshold);
            Assert.Equal(0, eex.Analogue0ThresholdLow);

            eex.ClockSource = ClockSource.GPS;
            eex.TachographModeSource = TachographSource.Kline;
            eex.FMSBaudRate = 500000;
            eex.HeavyBrakingThreshold = 2.25m;
            eex.Analogue0ThresholdLow = 500;
            var bytes = ByteArray.FromHexString(ToXmlHex(eex));
            Assert.Equal(104, bytes.Length);
            Assert.Equal(0x01, bytes[8]);
            Assert.Equal(0xEF, bytes[24]);
            Assert.Equal(new byte[] { 0xF4, 0x01 }, bytes.Skip(48).Take(2));
            Assert.Equal(0x03, bytes[66]);
            Assert.Equal(new byte[] { 0xCF, 0x00 }, bytes.Skip(74).Take(2));
            Assert.Equal(bytes, eex.ToBytes());

            var again = FromXml<digiDLeexConfiguration>(ByteArray.ToHexString(bytes));
            Assert.Equal(ClockSource.GPS, again.ClockSource);
            Assert.Equal(TachographSource.Kline, again.TachographModeSource);
            Assert.Equal(TachographSource.CANC, again.DriverDecisionSupportSource);
            Assert.Equal(500000u, again.FMSBaudRate);
            Assert.Equal(2.25m, again.HeavyBrakingThreshold);

            // digidlb: flag bits and a little-endian baud rate.
            var dlb = FromXml<digidlbConfiguration>("10000000F4018017");
            Assert.True(dlb.UseCANTachographSource);
            Assert.Equal(500, dlb.BaudRate);
            Assert.True(dlb.WrappedCommand);
            Assert.Equal(0x17, dlb.CANAddress);
            dlb.WrappedCommand = Bit.Zero;
            dlb.BaudRate = 250;
            Assert.Equal("10000000FA000017", ToXmlHex(dlb));

            // digidl: each logging flag keeps its neighbours.
            var dl = FromXml<digidlConfiguration>("1A" + new string('0', 30));
            Assert.True(dl.TachographModeLogging);
            Assert.False(dl.DriverDecisionLogging);
            Assert.True(dl.OdometerLogging);
            Assert.True(dl.ReducedTachographMode);
            dl.OdometerLogging = Bit.Zero;
            dl.DriverDecisionLogging = Bit.One;
            Assert.Equal("16", ToXmlHex(dl).Substring(0, 2));

            // digidlh: 0xFF bytes read as defaults, the CAN terminator is bit 7 of byte 9.
            var dlh = FromXml<digidlhConfiguration>(new string('F', 48));
            Assert.Equal(1, dlh.AccessPointChannel);
            Assert.Equal(250, dlh.CANAddress);
            dlh.CANTerminator = Bit.Zero;
            dlh.CANAddress = 0x20;
            var dlhBytes = ByteArray.FromHexString(ToXmlHex(dlh));
            Assert.Equal(0x20, dlhBytes[8]);
            Assert.Equal(0x7F, dlhBytes[9]);
        }

        [Fact]
        public void HandheldModelsReadAndWriteTheirBlocks()
        {
            // digifobpro2: sub-blocks share the model's array; the naming convention falls back
            // to convention 0 for an unknown index; daylight saving is an inverted bit.
            var block = new byte[75];
            block[21] = 7;
            ByteArray.FromTimeReal(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc)).CopyTo(block, 64);
            var fob = FromBytes<digifobpro2Configuration>(block);
            Assert.Equal(0, fob.NamingConvention.Index);
            Assert.Equal(new DateTime(2024, 1, 1), (DateTime)fob.DateRange.Start);
            Assert.True(fob.DaylightSaving);
            fob.NamingConvention = new NamingConventions()[2];
            fob.DateRange.End = new DateTime(2024, 2, 1, 0, 0, 0, DateTimeKind.Utc);
            fob.DaylightSaving = Bit.Zero;
            fob.SpecialDownloadProfile1.ManufacturerCode = ManufacturerCode.StoneridgeElectronics;
            var written = fob.ToBytes();
            Assert.Equal(2, written[21]);
            Assert.Equal(ByteArray.FromTimeReal(new DateTime(2024, 2, 1, 0, 0, 0, DateTimeKind.Utc)), written.Skip(68).Take(4));
            Assert.Equal(0x10, written[72]);
            Assert.Equal(0xA2, written[48]);

            // digivu2 has the same layout up to byte 71; its block is read the same way.
            var vu2 = FromBytes<digivu2Configuration>(written);
            Assert.Equal(2, vu2.NamingConvention.Index);
            Assert.Equal(ManufacturerCode.StoneridgeElectronics, vu2.SpecialDownloadProfile1.ManufacturerCode);

            // digipostpro2 keeps daylight saving in bit 6 of byte 8, inverted, beside other bits.
            var post = FromBytes<digipostpro2Configuration>(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0x41, 3, 2 });
            Assert.False(post.DaylightSaving);
            Assert.Equal(2, post.TimeZone);
            post.DaylightSaving = Bit.One;
            Assert.Equal(0x01, post.ToBytes()[8]);
        }

        // The first handhelds keep a setting a byte: where byte i holds i, a setting reads as its
        // offset, and one written lands in the block sent back.
        [Theory]
        [InlineData(typeof(digifobConfiguration), "AnalysisIncludes", 10)]
        [InlineData(typeof(digifobproConfiguration), "SinceLastDefault", 14)]
        [InlineData(typeof(digivuConfiguration), "ExtendedOptions", 11)]
        [InlineData(typeof(digipostproConfiguration), "AutoDeleteMode", 9)]
        public void ByteModelsReadAndWriteASettingAtItsOffset(Type model, string setting, int offset)
        {
            var block = Enumerable.Range(0, 16).Select(i => (byte)i).ToArray();
            var configuration = (DeviceConfiguration)Activator.CreateInstance(model, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { block }, null);
            var property = model.GetProperty(setting);
            Assert.Equal(offset, Convert.ToInt32(property.GetValue(configuration)));
            property.SetValue(configuration, Enum.ToObject(property.PropertyType, 0xA5));
            Assert.Equal(0xA5, configuration.ToBytes()[offset]);
        }

        [Fact]
        public void ModuleModelsReadAndWriteTheirBlocksAndHexXml()
        {
            // digidls: an unset (0xFF) block reads as defaults; its inputs and outputs are active
            // low, its baud rate and supply interval little-endian words.
            var dls = FromXml<digidlsConfiguration>(new string('F', 48));
            Assert.Equal(250, dls.CANAddress);
            Assert.Equal(60, dls.SupplyVoltageInterval);
            Assert.False(dls.DigitalInputControl.Input5);
            dls.BaudRate = 1000;
            dls.UseCANTachographSource = Bit.Zero;
            dls.DigitalInputControl.Input5 = Bit.Set;
            dls.DigitalOutputControl.Output1 = Bit.Set;
            dls.SupplyVoltageInterval = 300;
            var bytes = ByteArray.FromHexString(ToXmlHex(dls));
            Assert.Equal(new byte[] { 0xE8, 0x03 }, bytes.Skip(2).Take(2));
            Assert.Equal(0xDF, bytes[9]);
            Assert.Equal(0xDF, bytes[12]);
            Assert.Equal(0xFD, bytes[15]);
            Assert.Equal(new byte[] { 0x2C, 0x01 }, bytes.Skip(22).Take(2));
            Assert.Equal(bytes, dls.ToBytes());
            Assert.Equal(300, FromBytes<digidlsConfiguration>(bytes).SupplyVoltageInterval);

            // FMSGPSMod: the baud rate is kept in 250 kBit/s steps in byte 10, the FMS and GPS
            // switches in bits 7 and 6 of byte 0 (features) and byte 4 (data bundle), the GPS
            // interval in the last byte, where 0 reads as 255 s.
            var mod = FromBytes<FMSGPSModConfiguration>(ByteArray.FromHexString("C0000000C000060000800400"));
            Assert.Equal(1000u, mod.BaudRate);
            Assert.True(mod.FeatureControl.GPS);
            Assert.Equal(255, mod.GPSInterval);
            mod.BaudRate = 500;
            mod.FeatureControl.GPS = Bit.Zero;
            mod.DataBundleControl.FMS = Bit.Zero;
            mod.GPSInterval = 30;
            Assert.Equal("80000000400006000080021E", ToXmlHex(mod));
            Assert.Equal(500u, FromXml<FMSGPSModConfiguration>(ToXmlHex(mod)).BaudRate);

            // digiTRK has no typed settings: its block passes through XML unchanged.
            var trk = FromXml<digiTRKConfiguration>(ByteArray.ToHexString(bytes));
            Assert.Equal(bytes, trk.ToBytes());
            Assert.Equal(ByteArray.ToHexString(bytes), ToXmlHex(FromBytes<digiTRKConfiguration>(bytes)));
        }
    }
}
