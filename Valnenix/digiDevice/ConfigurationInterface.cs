/*
 * Wraps raw device configuration byte arrays in typed objects, one class per device family, whose
 * properties read and write fixed offsets of a single shared array. The base class keeps the array
 * and returns it from ToBytes; each subclass reads single bytes as enums or numbers, single bits
 * as flags, and byte pairs as little-endian 16-bit values. Composite settings are built lazily
 * over the same array, passed by ref, and cached; their setters copy the matching bytes in from
 * another object's array and drop the cache. Some classes implement IXmlSerializable and store the
 * whole array as one hex string, and their private parameterless constructors fill a fixed-size
 * array with one fill byte.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    public class DeviceConfiguration
    {
        /// <summary>
        /// Shared storage for every property of the subclasses; the constructor keeps the caller's
        /// array itself rather than a copy, so property writes change that array.
        /// </summary>
        internal byte[] data;
        internal DeviceConfiguration(byte[] data)
            : base()
        {
            this.data = data;
        }

        /// <summary>
        /// Returns the live array, not a copy, so later changes through the properties show up in
        /// any array already handed out.
        /// </summary>
        public byte[] ToBytes()
        {
            return data;
        }
    }

    /// <summary>
    /// Maps one setting per byte at offsets 0 to 14; offset 8 is not mapped by this class.
    /// </summary>
    public class digifobproConfiguration : DeviceConfiguration
    {
        internal digifobproConfiguration(byte[] data) : base(data) { }

        public Bit EnablePrinter
        {
            get { return (Bit)data[0]; }
            set { data[0] = (byte)value; }
        }

        public Bit EnableSpecial
        {
            get { return (Bit)data[1]; }
            set { data[1] = (byte)value; }
        }

        public byte LCDContrast
        {
            get { return data[2]; }
            set { data[2] = value; }
        }

        public byte PowerSave
        {
            get { return data[3]; }
            set { data[3] = value; }
        }

        public byte ConnectModeTimeout
        {
            get { return data[4]; }
            set { data[4] = value; }
        }

        public Bit EnableFirmwareUpgrade
        {
            get { return (Bit)data[5]; }
            set { data[5] = (byte)value; }
        }

        public byte TimeZone
        {
            get { return data[6]; }
            set { data[6] = value; }
        }

        public Bit POAIsBreak
        {
            get { return (Bit)data[7]; }
            set { data[7] = (byte)value; }
        }

        public AutoDeleteMode AutoDeleteMode
        {
            get { return (AutoDeleteMode)data[9]; }
            set { data[9] = (byte)value; }
        }

        public ShowOptions ShowOptions
        {
            get { return (ShowOptions)data[10]; }
            set { data[10] = (byte)value; }
        }

        public ExtendedOptions ExtendedOptions
        {
            get { return (ExtendedOptions)data[11]; }
            set { data[11] = (byte)value; }
        }

        public Bit EnableTelematics
        {
            get { return (Bit)data[12]; }
            set { data[12] = (byte)value; }
        }

        public Bit EnableModem
        {
            get { return (Bit)data[13]; }
            set { data[13] = (byte)value; }
        }

        public SinceLastDefault SinceLastDefault
        {
            get { return (SinceLastDefault)data[14]; }
            set { data[14] = (byte)value; }
        }
    }

    public class digifobpro2Configuration : DeviceConfiguration
    {
        internal digifobpro2Configuration(byte[] data) : base(data) { }

        /// <summary>
        /// Cached views over data, created on the first get and reset to null by the matching
        /// setter so the next get builds a new one.
        /// </summary>
        MassStorageControl massStorageControl;
        DownloadControl downloadControl;
        StandardDownloadProfile standardDownloadProfile;
        SpecialDownloadProfile specialDownloadProfile0, specialDownloadProfile1, specialDownloadProfile2;
        DateRange dateRange;

        public MassStorageControl MassStorageControl
        {
            // The view gets the data field by ref along with offset 16, the start of its block in
            // the array.
            get { if (massStorageControl == null) { massStorageControl = new MassStorageControl(ref data, 16); } return massStorageControl; }
            // Copies one byte from offset 16 of value's array to the same offset here, so
            // value.ToBytes() must return an array using this same full layout, at least 17 bytes
            // long.
            set { massStorageControl = null; Array.Copy(value.ToBytes(), 16, data, 16, 1); }
        }

        public AutoDeleteMode AutoDeleteMode
        {
            get { return (AutoDeleteMode)data[17]; }
            set { data[17] = (byte)value; }
        }

        public NamingConvention NamingConvention
        {
            // Any exception from the lookup, for example an index past the end of the collection,
            // falls back to entry 0; the setter stores the entry's Index cast to a byte.
            get { try { return new NamingConventions()[data[21]]; } catch { return new NamingConventions()[0]; } }
            set { data[21] = (byte)value.Index; }
        }

        public DownloadControl DownloadControl
        {
            get { if (downloadControl == null) { downloadControl = new DownloadControl(ref data, 24); } return downloadControl; }
            set { downloadControl = null; Array.Copy(value.ToBytes(), 24, data, 24, 1); }
        }

        public SinceLastDefaults SinceLastDefault
        {
            get { return (SinceLastDefaults)data[25]; }
            set { data[25] = (byte)value; }
        }

        public DownloadSpeed DownloadSpeed
        {
            get { return (DownloadSpeed)data[27]; }
            set { data[27] = (byte)value; }
        }

        public StandardDownloadProfile StandardDownloadProfile
        {
            get { if (standardDownloadProfile == null) { standardDownloadProfile = new StandardDownloadProfile(ref data, 32); } return standardDownloadProfile; }
            // The profile blocks start 8 bytes apart (32, 40, 48, 56), but each setter copies only
            // 6 bytes, so bytes 38–39, 46–47 and so on are left as they are.
            set { standardDownloadProfile = null; Array.Copy(value.ToBytes(), 32, data, 32, 6); }
        }

        public SpecialDownloadProfile SpecialDownloadProfile0
        {
            get { if (specialDownloadProfile0 == null) { specialDownloadProfile0 = new SpecialDownloadProfile(ref data, 40); } return specialDownloadProfile0; }
            set { specialDownloadProfile0 = null; Array.Copy(value.ToBytes(), 40, data, 40, 6); }
        }

        public SpecialDownloadProfile SpecialDownloadProfile1
        {
            get { if (specialDownloadProfile1 == null) { specialDownloadProfile1 = new SpecialDownloadProfile(ref data, 48); } return specialDownloadProfile1; }
            set { specialDownloadProfile1 = null; Array.Copy(value.ToBytes(), 48, data, 48, 6); }
        }

        public SpecialDownloadProfile SpecialDownloadProfile2
        {
            get { if (specialDownloadProfile2 == null) { specialDownloadProfile2 = new SpecialDownloadProfile(ref data, 56); } return specialDownloadProfile2; }
            set { specialDownloadProfile2 = null; Array.Copy(value.ToBytes(), 56, data, 56, 6); }
        }

        public DateRange DateRange
        {
            get { if (dateRange == null) { dateRange = new DateRange(ref data, 64); } return dateRange; }
            // DateRange covers bytes 64 to 71, ending just before the flag byte at 72.
            set { dateRange = null; Array.Copy(value.ToBytes(), 64, data, 64, 8); }
        }

        public Bit ShowFirstRun
        {
            // The flag is inverted: a set 0x80 bit reads as Bit.Zero. In the setter, subtraction
            // binds tighter than &, so the mask is 0x7F; setting One on 0x90 gives 0x10, and
            // setting Zero on 0x10 gives 0x90.
            get { return (data[72] & 0x80) == 0x80 ? Bit.Zero : Bit.One; }
            set { data[72] = value != Bit.Zero ? (byte)(data[72] & 0xFF - 0x80) : (byte)(data[72] | 0x80); }
        }

        public Bit DaylightSaving
        {
            // Shares byte 72 with ShowFirstRun but touches only bit 0x10, with the same inverted
            // sense, so the two flags can be set in any order.
            get { return (data[72] & 0x10) == 0x10 ? Bit.Zero : Bit.One; }
            set { data[72] = value != Bit.Zero ? (byte)(data[72] & 0xFF - 0x10) : (byte)(data[72] | 0x10); }
        }

        public byte CurrentLanguage
        {
            get { return data[73]; }
            set { data[73] = value; }
        }

        public byte TimeZone
        {
            get { return data[74]; }
            set { data[74] = value; }
        }
    }

    /// <summary>
    /// Uses the same offsets 9, 10, 11 and 14 as the matching digifobpro properties.
    /// </summary>
    public class digivuConfiguration : DeviceConfiguration
    {
        internal digivuConfiguration(byte[] data) : base(data) { }

        public AutoDeleteMode AutoDeleteMode
        {
            get { return (AutoDeleteMode)data[9]; }
            set { data[9] = (byte)value; }
        }

        public ShowOptions ShowOptions
        {
            get { return (ShowOptions)data[10]; }
            set { data[10] = (byte)value; }
        }

        public ExtendedOptions ExtendedOptions
        {
            get { return (ExtendedOptions)data[11]; }
            set { data[11] = (byte)value; }
        }

        public SinceLastDefault SinceLastDefault
        {
            get { return (SinceLastDefault)data[14]; }
            set { data[14] = (byte)value; }
        }
    }

    /// <summary>
    /// Uses the digifobpro2 layout for offsets 16 to 71 but exposes nothing from byte 72 on.
    /// </summary>
    public class digivu2Configuration : DeviceConfiguration
    {
        /// <summary>
        /// Cached views, rebuilt on the first get after any setter clears them.
        /// </summary>
        MassStorageControl massStorageControl;
        DownloadControl downloadControl;
        StandardDownloadProfile standardDownloadProfile;
        SpecialDownloadProfile specialDownloadProfile0, specialDownloadProfile1, specialDownloadProfile2;
        DateRange dateRange;

        internal digivu2Configuration(byte[] data) : base(data) { }

        public MassStorageControl MassStorageControl
        {
            get { if (massStorageControl == null) { massStorageControl = new MassStorageControl(ref data, 16); } return massStorageControl; }
            // Copies one byte at offset 16 from value's full-layout array and drops the cached
            // view.
            set { massStorageControl = null; Array.Copy(value.ToBytes(), 16, data, 16, 1); }
        }

        public AutoDeleteMode AutoDeleteMode
        {
            get { return (AutoDeleteMode)data[17]; }
            set { data[17] = (byte)value; }
        }

        public NamingConvention NamingConvention
        {
            // Falls back to entry 0 if the lookup by data[21] throws.
            get { try { return new NamingConventions()[data[21]]; } catch { return new NamingConventions()[0]; } }
            set { data[21] = (byte)value.Index; }
        }

        public DownloadControl DownloadControl
        {
            get { if (downloadControl == null) { downloadControl = new DownloadControl(ref data, 24); } return downloadControl; }
            set { downloadControl = null; Array.Copy(value.ToBytes(), 24, data, 24, 1); }
        }

        public SinceLastDefaults SinceLastDefault
        {
            get { return (SinceLastDefaults)data[25]; }
            set { data[25] = (byte)value; }
        }

        public DownloadSpeed DownloadSpeed
        {
            get { return (DownloadSpeed)data[27]; }
            set { data[27] = (byte)value; }
        }

        public StandardDownloadProfile StandardDownloadProfile
        {
            get { if (standardDownloadProfile == null) { standardDownloadProfile = new StandardDownloadProfile(ref data, 32); } return standardDownloadProfile; }
            // Copies bytes 32 to 37 from value's array; bytes 38 and 39 are not touched.
            set { standardDownloadProfile = null; Array.Copy(value.ToBytes(), 32, data, 32, 6); }
        }

        public SpecialDownloadProfile SpecialDownloadProfile0
        {
            get { if (specialDownloadProfile0 == null) { specialDownloadProfile0 = new SpecialDownloadProfile(ref data, 40); } return specialDownloadProfile0; }
            set { specialDownloadProfile0 = null; Array.Copy(value.ToBytes(), 40, data, 40, 6); }
        }

        public SpecialDownloadProfile SpecialDownloadProfile1
        {
            get { if (specialDownloadProfile1 == null) { specialDownloadProfile1 = new SpecialDownloadProfile(ref data, 48); } return specialDownloadProfile1; }
            set { specialDownloadProfile1 = null; Array.Copy(value.ToBytes(), 48, data, 48, 6); }
        }

        public SpecialDownloadProfile SpecialDownloadProfile2
        {
            get { if (specialDownloadProfile2 == null) { specialDownloadProfile2 = new SpecialDownloadProfile(ref data, 56); } return specialDownloadProfile2; }
            set { specialDownloadProfile2 = null; Array.Copy(value.ToBytes(), 56, data, 56, 6); }
        }

        public DateRange DateRange
        {
            get { if (dateRange == null) { dateRange = new DateRange(ref data, 64); } return dateRange; }
            // Copies the 8-byte range 64 to 71 from value's array.
            set { dateRange = null; Array.Copy(value.ToBytes(), 64, data, 64, 8); }
        }
    }

    /// <summary>
    /// Keeps the digifobpro offsets for shared settings and adds LCDColor at offset 8.
    /// </summary>
    public class digipostproConfiguration : DeviceConfiguration
    {
        internal digipostproConfiguration(byte[] data) : base(data) { }

        public byte LCDContrast
        {
            get { return data[2]; }
            set { data[2] = value; }
        }

        public byte TimeZone
        {
            get { return data[6]; }
            set { data[6] = value; }
        }

        public Bit POAIsBreak
        {
            get { return (Bit)data[7]; }
            set { data[7] = (byte)value; }
        }

        public byte LCDColor
        {
            get { return data[8]; }
            set { data[8] = value; }
        }

        public AutoDeleteMode AutoDeleteMode
        {
            get { return (AutoDeleteMode)data[9]; }
            set { data[9] = (byte)value; }
        }

        public ExtendedOptions ExtendedOptions
        {
            get { return (ExtendedOptions)data[11]; }
            set { data[11] = (byte)value; }
        }
    }

    public class digipostpro2Configuration : DeviceConfiguration
    {
        internal digipostpro2Configuration(byte[] data) : base(data) { }

        public Bit DaylightSaving
        {
            // Inverted flag in bit 0x40 of byte 8: 0x40 reads as Zero, 0x00 as One. Setting One
            // masks with 0xBF and leaves the other bits alone.
            get { return (data[8] & 0x40) == 0x40 ? Bit.Zero : Bit.One; }
            set { data[8] = value != Bit.Zero ? (byte)(data[8] & 0xFF - 0x40) : (byte)(data[8] | 0x40); }
        }

        public byte CurrentLanguage
        {
            get { return data[9]; }
            set { data[9] = value; }
        }

        public byte TimeZone
        {
            get { return data[10]; }
            set { data[10] = value; }
        }
    }

    /// <summary>
    /// Flags in byte 0 use direct sense, a set bit reads as Bit.One, unlike the inverted flags in
    /// the digifobpro2 and digipostpro2 classes.
    /// </summary>
    [Serializable]
    public class digidlConfiguration : DeviceConfiguration, IXmlSerializable
    {
        /// <summary>
        /// Length of the array made by the parameterless constructor; it does not limit arrays
        /// passed in or read from XML.
        /// </summary>
        static int maxSize = 16;

        private digidlConfiguration()
            : this(new byte[maxSize])
        {
            // The array starts all zero, so every flag reads Zero and every byte setting reads 0.
            for (int i = 0; i < maxSize; i++) { data[i] = 0x00; }
        }

        internal digidlConfiguration(byte[] data) : base(data) { }

        public Bit TachographModeLogging
        {
            get { return ((data[0] & 0x2) == 0x2) ? Bit.One : Bit.Zero; }
            // Setting ORs in 0x2; clearing ANDs with 0xFD, every bit except 0x2, so the other
            // flags in byte 0 keep their values.
            set { data[0] = (bool)value ? (byte)(data[0] | 0x2) : (byte)(data[0] & 0xFD); }
        }

        public Bit DriverDecisionLogging
        {
            get { return ((data[0] & 0x4) == 0x4) ? Bit.One : Bit.Zero; }
            set { data[0] = (bool)value ? (byte)(data[0] | 0x4) : (byte)(data[0] & 0xFB); }
        }

        public Bit OdometerLogging
        {
            get { return ((data[0] & 0x8) == 0x8) ? Bit.One : Bit.Zero; }
            set { data[0] = (bool)value ? (byte)(data[0] | 0x8) : (byte)(data[0] & 0xF7); }
        }

        public Bit ReducedTachographMode
        {
            get { return ((data[0] & 0x10) == 0x10) ? Bit.One : Bit.Zero; }
            set { data[0] = (bool)value ? (byte)(data[0] | 0x10) : (byte)(data[0] & 0xEF); }
        }

        public byte TaskPollInterval
        {
            get { return data[1]; }
            set { data[1] = value; }
        }

        public byte WakeFromSleepInterval
        {
            get { return data[2]; }
            set { data[2] = value; }
        }

        public byte LogSendInterval
        {
            get { return data[3]; }
            set { data[3] = value; }
        }

        public byte CANAddress
        {
            get { return data[4]; }
            set { data[4] = value; }
        }

        /// <summary>
        /// Offset 5 is not mapped; this class reads offset 6.
        /// </summary>
        public byte DDSLogFrequency
        {
            get { return data[6]; }
            set { data[6] = value; }
        }

        public SinceLastDefault SinceLastDefault
        {
            get { return (SinceLastDefault)data[14]; }
            set { data[14] = (byte)value; }
        }

        #region CustomXMLSerializer

        /// <summary>
        /// Returns null, as the IXmlSerializable contract expects for types without a custom
        /// schema.
        /// </summary>
        public global::System.Xml.Schema.XmlSchema GetSchema()
        {
            return (null);
        }

        /// <summary>
        /// Replaces data with the bytes decoded from the element's hex text. The new length comes
        /// from the XML, so a short string makes later property reads past its end throw
        /// IndexOutOfRangeException.
        /// </summary>
        public void ReadXml(global::System.Xml.XmlReader reader)
        {
            data = ByteArray.FromHexString(reader.ReadElementContentAsString());
        }

        /// <summary>
        /// Writes the whole array as hex text inside the element the serializer has already opened,
        /// which ReadXml reads back.
        /// </summary>
        public void WriteXml(global::System.Xml.XmlWriter writer)
        {
            writer.WriteString(ByteArray.ToHexString(data));
        }

        #endregion
    }

    /// <summary>
    /// Only offsets 6, 7 and 10 are mapped; byte 10 is read as AnalysisIncludes here rather than
    /// ShowOptions.
    /// </summary>
    public class digifobConfiguration : DeviceConfiguration
    {
        internal digifobConfiguration(byte[] data) : base(data) { }

        public byte TimeZone
        {
            get { return data[6]; }
            set { data[6] = value; }
        }

        public Bit POAIsBreak
        {
            get { return (Bit)data[7]; }
            set { data[7] = (byte)value; }
        }

        public AnalysisIncludes AnalysisIncludes
        {
            get { return (AnalysisIncludes)data[10]; }
            set { data[10] = (byte)value; }
        }
    }

    /// <summary>
    /// In this 104-byte layout a byte of 0xFF means unset, and most getters substitute a default
    /// for it; setters store the raw value.
    /// </summary>
    [Serializable]
    public class digiDLeexConfiguration : DeviceConfiguration, IXmlSerializable
    {
        /// <summary>
        /// Cached views whose constructors get only the array by ref, without an offset, unlike the
        /// digifobpro2 views.
        /// </summary>
        FeatureControlEX featureControl;
        DataBundleControlEX dataControl;
        SensorControl sensorControl;
        FMSControl fmsControl;
        IdleTimes idleTimes;

        static int maxSize = 104;

        private digiDLeexConfiguration()
            : this(new byte[maxSize])
        {
            // Filling with 0xFF makes every getter that checks for 0xFF return its default right
            // away.
            for (int i = 0; i < maxSize; i++) { data[i] = 0xFF; }
        }

        internal digiDLeexConfiguration(byte[] data) : base(data) { }

        public FeatureControlEX FeatureControl
        {
            get { if (featureControl == null) { featureControl = new FeatureControlEX(ref data); } return featureControl; }
            // FeatureControl takes bytes 0 and 1 of value's array.
            set { featureControl = null; Array.Copy(value.ToBytes(), 0, data, 0, 2); }
        }

        public ClockSource ClockSource
        {
            // 0xFF reads as Default; the setter maps Default back to 0xFF and casts any other
            // value straight to its byte.
            get { return data[8] == 0xFF ? ClockSource.Default : (ClockSource)data[8]; }
            set { if (value == Valnenix.digiDevice.ClockSource.Default) { data[8] = 0xFF; } else { data[8] = (byte)value; } }
        }

        public byte TaskPollInterval
        {
            // Unset reads as 6. The setter stores the raw byte, so writing 0xFF reads back as 6,
            // not 255.
            get { return data[9] == 0xFF ? (byte)6 : data[9]; }
            set { data[9] = value; }
        }

        public byte IdleTimeBeforeSleep
        {
            get { return data[10] == 0xFF ? (byte)3 : data[10]; }
            set { data[10] = value; }
        }

        public byte WakeFromSleepInterval
        {
            get { return data[11] == 0xFF ? (byte)12 : data[11]; }
            set { data[11] = value; }
        }

        public RegistrationSource RegistrationSource
        {
            get { return data[12] == 0xFF ? RegistrationSource.Default : (RegistrationSource)data[12]; }
            set { if (value == Valnenix.digiDevice.RegistrationSource.Default) { data[12] = 0xFF; } else { data[12] = (byte)value; } }
        }

        public AuxiliaryButtonFunction AuxiliaryButtonFunction
        {
            get { return data[13] == 0xFF ? AuxiliaryButtonFunction.Default : (AuxiliaryButtonFunction)data[13]; }
            set { if (value == Valnenix.digiDevice.AuxiliaryButtonFunction.Default) { data[13] = 0xFF; } else { data[13] = (byte)value; } }
        }

        public DataBundleControlEX DataBundleControl
        {
            get { if (dataControl == null) { dataControl = new DataBundleControlEX(ref data); } return dataControl; }
            // Copies bytes 16 and 17 from value's full-layout array.
            set { dataControl = null; Array.Copy(value.ToBytes(), 16, data, 16, 2); }
        }

        public byte DataBundleThreshold
        {
            get { return data[18] == 0xFF ? (byte)128 : data[18]; }
            set { data[18] = value; }
        }

        public byte DataBundleDelay
        {
            get { return data[19] == 0xFF ? (byte)0x6 : data[19]; }
            set { data[19] = value; }
        }

        public TachographSource TachographDownloadSource
        {
            // Byte 24 packs three 2-bit sources: bits 7–6, 5–4 and 3–2. For 0xE4 this getter gives
            // 3, TachographModeSource gives 2 and DriverDecisionSupportSource gives 1.
            get { return (TachographSource)((data[24] & 0xC0) >> 6); }
            // Clears bits 7–6, then ORs in the value shifted left 6. The byte cast drops higher
            // bits, so only values 0 to 3 keep their meaning.
            set { data[24] &= 0x3F; data[24] |= (byte)((byte)value << 6); }
        }

        public TachographSource TachographModeSource
        {
            get { return (TachographSource)((data[24] & 0x30) >> 4); }
            // Clears bits 5–4 before ORing; a value above 3 spills into bits 7–6, the download
            // source.
            set { data[24] &= 0xCF; data[24] |= (byte)((byte)value << 4); }
        }

        public TachographSource DriverDecisionSupportSource
        {
            get { return (TachographSource)((data[24] & 0x0C) >> 2); }
            // Clears bits 3–2; a value above 3 spills into the mode source bits.
            set { data[24] &= 0xF3; data[24] |= (byte)((byte)value << 2); }
        }

        public SinceLastDefaults SinceLastDefault
        {
            get { return (SinceLastDefaults)data[25]; }
            set { data[25] = (byte)value; }
        }

        public byte DDSPollInterval
        {
            get { return data[26] == 0xFF ? (byte)0x02 : data[26]; }
            set { data[26] = value; }
        }

        public byte CANAddress
        {
            // Unset reads as 0xFB.
            get { return data[27] == 0xFF ? (byte)0xFB : data[27]; }
            set { data[27] = value; }
        }

        public SensorControl SensorControl
        {
            get { if (sensorControl == null) { sensorControl = new SensorControl(ref data); } return sensorControl; }
            // Copies bytes 32 and 33 from value's array.
            set { sensorControl = null; Array.Copy(value.ToBytes(), 32, data, 32, 2); }
        }

        public byte Analogue0SamplingInterval
        {
            get { return data[34] == 0xFF ? (byte)5 : data[34]; }
            set { data[34] = value; }
        }

        public byte Analogue1SamplingInterval
        {
            get { return data[35] == 0xFF ? (byte)5 : data[35]; }
            set { data[35] = value; }
        }

        public byte AccelerometerSamplingInterval
        {
            get { return data[36] == 0xFF ? (byte)5 : data[36]; }
            set { data[36] = value; }
        }

        public ushort Analogue0ThresholdLow
        {
            // Little-endian at 48–49; unset 0xFFFF reads as 0 here, but the High thresholds have
            // no such check and read 65535 when unset.
            get { var y = ByteArray.ToLittleEndianUInt16(data, 48); return y == 0xFFFF ? (ushort)0x0000 : y; }
            set { Array.Copy(ByteArray.FromLittleEndianUInt16(value), 0, data, 48, 2); }
        }

        public ushort Analogue0ThresholdHigh
        {
            get { return ByteArray.ToLittleEndianUInt16(data, 50); }
            set { Array.Copy(ByteArray.FromLittleEndianUInt16(value), 0, data, 50, 2); }
        }

        public ushort Analogue1ThresholdLow
        {
            get { var y = ByteArray.ToLittleEndianUInt16(data, 52); return y == 0xFFFF ? (ushort)0x0000 : y; }
            set { Array.Copy(ByteArray.FromLittleEndianUInt16(value), 0, data, 52, 2); }
        }

        public ushort Analogue1ThresholdHigh
        {
            get { return ByteArray.ToLittleEndianUInt16(data, 54); }
            set { Array.Copy(ByteArray.FromLittleEndianUInt16(value), 0, data, 54, 2); }
        }

        public byte Analogue0Interval
        {
            get { return data[56] == 0xFF ? (byte)6 : data[56]; }
            set { data[56] = value; }
        }

        public byte Analogue1Interval
        {
            get { return data[57] == 0xFF ? (byte)6 : data[57]; }
            set { data[57] = value; }
        }

        /// <summary>
        /// Raw little-endian value at 58–59 with no unset check.
        /// </summary>
        public ushort AccelerometerThreshold
        {
            get { return ByteArray.ToLittleEndianUInt16(data, 58); }
            set { Array.Copy(ByteArray.FromLittleEndianUInt16(value), 0, data, 58, 2); }
        }

        public FMSControl FMSControl
        {
            get { if (fmsControl == null) { fmsControl = new FMSControl(ref data); } return fmsControl; }
            // Copies only byte 64; byte 65 is InJourneyPollInterval.
            set { fmsControl = null; Array.Copy(value.ToBytes(), 64, data, 64, 1); }
        }

        public byte InJourneyPollInterval
        {
            get { return data[65] == 0xFF ? (byte)6 : data[65]; }
            set { data[65] = value; }
        }

        public UInt32 FMSBaudRate
        {
            // Stored as the divisor of 2,000,000 minus one: byte 7 gives 250,000, the same as
            // unset. Setting 300,000 stores 2,000,000/300,000−1 = 5, which reads back as 333,333.
            // A rate of 0 throws DivideByZeroException; a rate above 2,000,000 gives 0−1 in uint,
            // cast to 0xFF, which reads back as 250,000.
            get { return data[66] == 0xFF ? 250000 : ((uint)2000000 / (uint)(data[66] + 1)); }
            set { data[66] = (byte)(2000000 / value - 1); }
        }

        public IdleTimes IdleTimes
        {
            get { if (idleTimes == null) { idleTimes = new IdleTimes(ref data); } return idleTimes; }
            // Copies only byte 72; 73 is HighEngineLoadThreshold.
            set { idleTimes = null; Array.Copy(value.ToBytes(), 72, data, 72, 1); }
        }

        public byte HighEngineLoadThreshold
        {
            get { return data[73] == 0xFF ? (byte)90 : data[73]; }
            set { data[73] = value; }
        }

        public decimal HeavyBrakingThreshold
        {
            get
            {
                var x = ByteArray.ToLittleEndianUInt16(data, 74);
                // Raw counts are 92.16 per unit, and reading rounds to the nearest quarter. Raw
                // 138 gives 138/92.16 = 1.4974, times 4 = 5.99, rounded to 6, divided by 4 = 1.5.
                return x == 0xFFFF ? (decimal)1.500 : Math.Round((decimal)x / (decimal)92.16 * (decimal)4, MidpointRounding.AwayFromZero) / (decimal)4;
            }
            set
            {
                // 1.5 gives 138.24, rounded to 138. A product outside 0 to 65535, about anything
                // above 711.1 or below −0.005, makes the decimal-to-ushort cast throw
                // OverflowException.
                Array.Copy(ByteArray.FromLittleEndianUInt16((ushort)Math.Round(value * (decimal)92.16, 0, MidpointRounding.AwayFromZero)), 0, data, 74, 2);
            }
        }

        public decimal HeavyAccelerationThreshold
        {
            get
            {
                var x = ByteArray.ToLittleEndianUInt16(data, 76);
                // Uses the same quarter rounding and the same 1.5 default as
                // HeavyBrakingThreshold, at bytes 76–77.
                return x == 0xFFFF ? (decimal)1.500 : Math.Round((decimal)x / (decimal)92.16 * (decimal)4, MidpointRounding.AwayFromZero) / (decimal)4;
            }
            set
            {
                Array.Copy(ByteArray.FromLittleEndianUInt16((ushort)Math.Round(value * (decimal)92.16, 0, MidpointRounding.AwayFromZero)), 0, data, 76, 2);
            }
        }

        #region CustomXMLSerializer

        public global::System.Xml.Schema.XmlSchema GetSchema()
        {
            return (null);
        }

        public void ReadXml(global::System.Xml.XmlReader reader)
        {
            data = ByteArray.FromHexString(reader.ReadElementContentAsString());
        }

        public void WriteXml(global::System.Xml.XmlWriter writer)
        {
            writer.WriteString(ByteArray.ToHexString(data));
        }

        #endregion
    }

    /// <summary>
    /// Exposes no settings; it only carries the 24-byte array through XML as hex.
    /// </summary>
    [Serializable]
    public class digiTRKConfiguration : DeviceConfiguration, IXmlSerializable
    {
        static int maxSize = 24;
        
        private digiTRKConfiguration()
            : this(new byte[maxSize])
        {
            for (int i = 0; i < maxSize; i++) { data[i] = 0xFF; }
        }

        internal digiTRKConfiguration(byte[] data) : base(data) { }

        #region CustomXMLSerializer

        public global::System.Xml.Schema.XmlSchema GetSchema()
        {
            return (null);
        }

        public void ReadXml(global::System.Xml.XmlReader reader)
        {
            data = ByteArray.FromHexString(reader.ReadElementContentAsString());
        }

        public void WriteXml(global::System.Xml.XmlWriter writer)
        {
            writer.WriteString(ByteArray.ToHexString(data));
        }

        #endregion
    }

    /// <summary>
    /// 8-byte layout; the 0xFF fill from the parameterless constructor makes every flag read One
    /// and BaudRate read 65535.
    /// </summary>
    [Serializable]
    public class digidlbConfiguration : DeviceConfiguration, IXmlSerializable
    {
        static int maxSize = 8;

        private digidlbConfiguration()
            : this(new byte[maxSize])
        {
            for (int i = 0; i < maxSize; i++) { data[i] = 0xFF; }
        }

        internal digidlbConfiguration(byte[] data) : base(data) { }

        #region CustomProperties

        public Bit UseCANTachographSource
        {
            // Direct sense: a set 0x10 bit in byte 0 reads as One; clearing masks with 0xEF.
            get { return (data[0] & 0x10) == 0x10  ? Bit.One : Bit.Zero; }
            set { data[0] = ((bool)value)  ? (byte)(data[0] | 0x10) : (byte)(data[0] &  0xEF); }
        }

        public UInt16 BaudRate
        {
            // Little-endian across bytes 4 and 5: 9600 = 0x2580 stores 0x80 then 0x25, and reads
            // back as 0x80 + 0x25 × 256 = 9600.
            get { return (UInt16)(data[4] + (data[5] * 0x100)); }
            set { data[4] = (byte)(value & 0x00FF); data[5] = (byte)((value & 0xFF00) >> 8); }
        }

        public Bit WrappedCommand
        {
            get { return (data[6] & 0x80) == 0x80 ? Bit.One : Bit.Zero; }
            // Bit 0x80 of byte 6, direct sense; clearing masks with 0x7F.
            set { data[6] =  (bool)value ? (byte)(data[6] | 0x80) : (byte)(data[6] & 0x7F); }
        }

        public byte CANAddress
        {
            get { return data[7]; }
            set { data[7] = value; }
        }

        #endregion

        #region CustomXMLSerializer

        public global::System.Xml.Schema.XmlSchema GetSchema()
        {
            return (null);
        }

        public void ReadXml(global::System.Xml.XmlReader reader)
        {
            // Like the other ReadXml methods, replaces the array, so its length comes from the
            // XML.
            data = ByteArray.FromHexString(reader.ReadElementContentAsString());
        }

        public void WriteXml(global::System.Xml.XmlWriter writer)
        {
            writer.WriteString(ByteArray.ToHexString(data));
        }

        #endregion
    }
}
