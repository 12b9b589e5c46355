/*
 * Wraps a connection to a tachograph card reader, either a HID device or a PC/SC reader, and
 * exposes device commands, configuration, firmware and language uploads, and reading or writing of
 * the inserted card. Each operation builds a request with Protocol and sends it through the
 * connection's ExecuteCommand. Device settings read that way are cached in fields until a setter
 * overwrites them or an upload clears them. Card operations check that a card is present, raise
 * the request timeout to 15, open a fresh TachographCard on the same connection and restore the
 * default timeout in a finally block. A full card read walks the card's G1 application and, when
 * it can be selected, its G2 application, appending each file into per-generation buffers and
 * reporting progress through one shared progress object.
 */
namespace Valnenix.digiDevice
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Text;
    using global::System.Threading;
    using Valnenix.digiDevice.Files;
    using Valnenix.System;

    /// <summary>
    /// Implements a card reader providing methods to read and write digital tachograph cards, upload firmware, and set configuration.
    /// </summary>
    public class CardReader
    {
        #region Fields

        /// <summary>
        /// Transport for every command; Close sets it to null, after which the methods that check
        /// it throw ConnectionClosedException.
        /// </summary>
        private ConnectionBase connection;

        /// <summary>
        /// Progress state for the card read that is running. GetTachographCardContents creates it,
        /// the per-card readers and tachoCard_DataReceived update it, and it is reset to null when
        /// the read ends, whether it succeeded or threw.
        /// </summary>
        private CardReadProgressEventArgs cardReaderProgress;

        /// <summary>
        /// The fields below are filled from the device on first use and then served from memory.
        /// Setters write to the device first and update the field only if that write returns.
        /// </summary>
        private string name = null;
        private CardReaderIdentity identity = null;
        private FirmwareVersion version = null;
        private FirmwareVersion languagesVersion = null;
        private DeviceConfiguration deviceConfiguration = null;
        private CardReaderLanguages languages = null;
        private CompanyCardId companyCardId = null;
        private ServerConfiguration serverConfiguration = null;
        private WiFiConnection wifiConnection = null;

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised during a card read each time the status, maximum or running byte count changes;
        /// the same argument instance is passed for the whole read.
        /// </summary>
        public event CardReadProgressEventHandler CardReadProgress;

        /// <summary>
        /// Mirrors the connection's DataReceived event, with this reader instead of the connection
        /// as sender.
        /// </summary>
        public event DataEventHandler DataReceived;

        /// <summary>
        /// Mirrors the connection's DataSent event, with this reader instead of the connection as
        /// sender.
        /// </summary>
        public event DataEventHandler DataSent;

        /// <summary>
        /// Raised by UploadFile with a range of 0 to 255 whose value is the number of chunks
        /// written so far.
        /// </summary>
        public event FileProgressEventHandler FileProgress;

        #endregion Events

        #region Event handlers

        /// <summary>
        /// Raises the event only when at least one handler is attached.
        /// </summary>
        protected virtual void OnCardReadProgress(CardReadProgressEventArgs e)
        {
            if (CardReadProgress != null)
            {
                CardReadProgress(this, e);
            }
        }

        protected virtual void OnDataReceived(DataEventArgs e)
        {
            if (DataReceived != null)
            {
                DataReceived(this, e);
            }
        }

        protected virtual void OnDataSent(DataEventArgs e)
        {
            if (DataSent != null)
            {
                DataSent(this, e);
            }
        }

        protected virtual void OnFileProgress(FileProgressEventArgs e)
        {
            if (FileProgress != null)
            {
                FileProgress(this, e);
            }
        }

        #endregion Event handlers

        #region Constructors and finalizer

        /// <summary>
        /// Constructor
        /// </summary>
        internal CardReader(ConnectionBase connection)
        {
            this.connection = connection;
            // Subscribes before any command is sent, so traffic from the lazy property reads is
            // also forwarded to this object's events.
            connection.DataReceived += new DataEventHandler(connection_DataReceived);
            connection.DataSent += new DataEventHandler(connection_DataSent);
        }

        ~CardReader()
        {
            // Runs Close during finalization, detaching the event handlers if Close was not called
            // earlier.
            Close();
        }

        internal void Close()
        {
            // A second call does nothing because of the null check. Removing freshly created
            // delegates works because delegate equality compares target and method, so they match
            // the ones added in the constructor.
            if (connection != null)
            {
                connection.DataReceived -= new DataEventHandler(connection_DataReceived);
                connection.DataSent -= new DataEventHandler(connection_DataSent);
                connection = null;
            }
        }

        #endregion Constructors and finalizer

        #region Internal methods

        /// <summary>
        /// Called when data are received from the connection.
        /// </summary>
        private void connection_DataReceived(object sender, DataEventArgs e)
        {
            // Forwards the connection's event with this reader, not the connection, as sender.
            OnDataReceived(e);
        }

        /// <summary>
        /// Called when data are sent to the connection.
        /// </summary>
        private void connection_DataSent(object sender, DataEventArgs e)
        {
            OnDataSent(e);
        }

        /// <summary>
        /// Called when data are received from the tachograph card.
        /// </summary>
        private void tachoCard_DataReceived(object sender, DataEventArgs e)
        {
            // Received bytes count toward progress only after a per-card reader has set Maximum.
            // Before that, during ATR, ICC, IC and type detection, Maximum is 0 and the data is
            // ignored. The per-card readers later overwrite Value with the summed buffer lengths,
            // so this handler only fills in the increments between those resets.
            if (e.Data != null && cardReaderProgress.Maximum > 0)
            {
                cardReaderProgress.Value += e.Data.Length;
                OnCardReadProgress(cardReaderProgress);
            }
        }

        #endregion Internal methods

        #region Public general methods

        /// <summary>
        /// Returns the type of card reader.
        /// </summary>
        public CardReaderType CardReaderType
        {
            get
            {
                // Any connection other than HIDConnection is treated as a PC/SC reader.
                if (connection is HIDConnection) return digiDevice.CardReaderType.digicard;
                return digiDevice.CardReaderType.PCSC;
            }
        }

        /// <summary>
        /// Returns the connection path, which can be used to initiate another connection.
        /// </summary>
        public string ConnectionPath
        {
            get { return connection.ConnectionPath; }
        }

        /// <summary>
        /// Returns the time the last command was sent to the connection.
        /// </summary>
        public DateTime LastCommandTime
        {
            get { return connection.LastCommandTime; }
        }

        /// <summary>
        /// Returns the device name, including manufacturer and product.
        /// </summary>
        public string Name
        {
            get
            {
                // The name is kept only once it is non-empty, so a null or empty result is
                // computed again on the next call.
                if (string.IsNullOrEmpty(name))
                {
                    switch (CardReaderType)
                    {
                        case digiDevice.CardReaderType.digicard:
                            string manufacturer = ObveRix.Utilities.Hid.ManufacturerString(this.connection.ConnectionPath);
                            string product = ObveRix.Utilities.Hid.ProductString(this.connection.ConnectionPath);
                            // Strips the manufacturer text from the product string so it is not
                            // repeated. For manufacturer "Maker" and product "Maker Reader 2",
                            // product becomes "Reader 2" and the name becomes "Maker Reader 2
                            // (serial)".
                            product = product.Replace(manufacturer, "").Trim();
                            // Reading Identity here may create and cache the identity object as a
                            // side effect.
                            this.name = string.Format("{0} {1} ({2})", manufacturer, product, this.Identity.SerialNumber);
                            break;
                        case digiDevice.CardReaderType.PCSC:
                            // For PC/SC readers the connection path serves as the display name.
                            this.name = ConnectionPath;
                            break;
                        default:
                            this.name = null;
                            break;
                    }
                }
                return this.name;
            }
        }

        /// <summary>
        /// Returns the identity of the device.
        /// </summary>
        public CardReaderIdentity Identity
        {
            get
            {
                // PC/SC readers get a new empty identity on every call and nothing is cached.
                // Their DeviceType, SerialNumber and Connectivity are whatever the parameterless
                // constructor gives.
                if (CardReaderType == digiDevice.CardReaderType.PCSC)
                {
                    return new CardReaderIdentity();
                }
                if (this.identity == null)
                {
                    // For HID readers the serial number comes from the HID serial string. The
                    // identity also receives a delegate that issues a DeviceIdentity config read
                    // over this connection whenever it invokes it.
                    this.identity = new CardReaderIdentity(ObveRix.Utilities.Hid.SerialNumberString(connection.ConnectionPath),
                        new CardReaderIdentityRefresh(() => connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceIdentity))));
                }
                return this.identity;
            }
            // Assignments are accepted and ignored.
            set { }
        }

        /// <summary>
        /// Reads the version of firmware loaded in the device.
        /// </summary>
        public FirmwareVersion FirmwareVersion
        {
            get
            {
                if (version == null)
                {
                    // The raw reply is parsed by FirmwareVersion; the device is asked only once
                    // per CardReader instance.
                    byte[] data = connection.ExecuteCommand(Protocol.FirmwareVersion());
                    version = new FirmwareVersion(data);
                }
                return version;
            }
        }

        /// <summary>
        /// Reads the version of languages loaded in the device.
        /// </summary>
        public FirmwareVersion LanguagesVersion
        {
            get
            {
                if (languagesVersion == null)
                {
                    // Only digifob devices are asked for a languages version. digicard2 gets a
                    // fixed 0.0 without a device request. Other types return null without caching,
                    // so they are evaluated again on each call.
                    switch (Identity.DeviceType)
                    {
                        case DeviceTypes.digifob:
                            byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.LanguagesVersion));
                            languagesVersion = new FirmwareVersion(data);
                            break;
                        case DeviceTypes.digicard2:
                            languagesVersion = new FirmwareVersion(0, 0);
                            break;
                        default:
                            return null;
                    }
                }
                return languagesVersion;
            }
        }

        /// <summary>
        /// Writes a text message on the display of the device.
        /// </summary>
        public void Message(byte x1, byte y1, byte x2, byte y2, string text)
        {
            connection.ExecuteCommand(Protocol.Message(x1, y1, x2, y2, text));
        }

        /// <summary>
        /// Reads the active device configuration.
        /// </summary>
        public DeviceConfiguration DeviceConfiguration
        {
            get
            {
                if (deviceConfiguration == null)
                {
                    // The device type is read before the configuration so that the reply can be
                    // parsed by the digifob-specific subclass when needed.
                    DeviceTypes deviceType = Identity.DeviceType;
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceConfiguration));
                    if (deviceType == DeviceTypes.digifob)
                    {
                        deviceConfiguration = new digifobConfiguration(data);
                    }
                    else
                    {
                        deviceConfiguration = new DeviceConfiguration(data);
                    }
                }
                return deviceConfiguration;
            }
            set
            {
                // The new value is serialized with ToBytes and written first. The cache changes
                // only if ExecuteCommand returns, so a failed write leaves the previous cached
                // value in place.
                connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.DeviceConfiguration, value.ToBytes()));
                deviceConfiguration = value;
            }
        }

        /// <summary>
        /// Reads the available languages in the device.
        /// </summary>
        public CardReaderLanguages Languages
        {
            get
            {
                if (languages == null)
                {
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceLanguages));
                    // The languages object receives a callback that writes a byte array back to
                    // the DeviceLanguages section. This lets it push changes to the device without
                    // holding the connection.
                    languages = new CardReaderLanguages(data, new SetConfiguration((bytes) =>
                    {
                        connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.DeviceLanguages, bytes));
                    }));
                }
                return languages;
            }
        }

        /// <summary>
        /// Resets the device configuration to its factory default.
        /// </summary>
        public void Restore()
        {
            connection.ExecuteCommand(Protocol.Restore(0));
        }

        /// <summary>
        /// Upload firmware to the device.
        /// </summary>
        /// <param name="filename"></param>
        public void UploadFirmware(string filename)
        {
            // A firmware file that fails validation makes IsFirmwareFile throw. A file of any type
            // other than UpgradeFirmware makes this method return without sending anything.
            DeviceFile df = new DeviceFile(filename);
            if (IsFirmwareFile(df))
            {
                Types type = df.Type;
                int length = df.Length;
                bool isKeyed = false;
                // Only byte 4 of the firmware header decides whether the file counts as keyed.
                if (df.Firmware.GetDeviceFileHeader()[4] == 0xAA) // Keyed
                {
                    isKeyed = true;
                }

                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Keyed upgrade files have their first 0x40 (64) bytes left out: the stream
                    // starts at offset 64 and the announced length is cut by the same 64. For a
                    // reported length of 10,000, the device is told 9,936 bytes and receives the
                    // file from byte 64 onward.
                    if ((type == Types.UpgradeFirmware) && isKeyed)
                    {
                        length = length - 64;
                        fs.Position = 0X40;
                    }
                    // The file is announced with its type, length and header before UploadFile
                    // writes any chunk, and UploadFile then streams from the current position.
                    connection.ExecuteCommand(Protocol.OriginalFileCreate(type, length, df.GetDeviceFileHeader()));
                    UploadFile(fs);
                }
            }
        }

        /// <summary>
        /// Upload languages to the device.
        /// </summary>
        /// <param name="filename"></param>
        public void UploadLanguages(string filename)
        {
            DeviceFile df = new DeviceFile(filename);
            // Language files pass the same firmware checks, so a language upload also requires the
            // UpgradeFirmware type, a correct checksum and a serial number the file permits.
            if (IsFirmwareFile(df))
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The language block starts at offset 0x010000 of the file, and the 16 bytes
                    // there carry its version as ASCII digits.
                    fs.Position = 0X010000;
                    byte[] header = new byte[16];
                    fs.Read(header, 0, 16);
                    // Major is one character at offset 0x0A and minor is two characters at 0x0C,
                    // both parsed as decimal; "3" and "07" give major 3, minor 7. Non-digit text
                    // or a value above 255 throws here, before anything is uploaded.
                    byte major = Convert.ToByte(ByteArray.ToIA5String(header, 0X0A, 1));
                    byte minor = Convert.ToByte(ByteArray.ToIA5String(header, 0X0C, 2));
                    // Rewinds to the start of the language block so that its 16-byte header is
                    // uploaded too.
                    fs.Position = 0X010000;
                    UploadFile(fs);
                    // The version is written only after the data upload completes, as major, minor
                    // and a trailing 0x20 byte.
                    connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.LanguagesVersion, new byte[] { major, minor, 0x20 }));
                    // Clears the cached version so the next LanguagesVersion read asks the device
                    // again.
                    languagesVersion = null;
                }
            }
        }

        /// <summary>
        /// Checks if the file is a valid firmware file for this device.
        /// </summary>
        private bool IsFirmwareFile(DeviceFile file)
        {
            // Returns false instead of throwing for non-upgrade files. The checksum is checked
            // before the device serial number, so a corrupt file is reported as unrecognised even
            // if it targets another device.
            if (file.Type == Types.UpgradeFirmware)
            {
                Firmware fw = file.Firmware;
                if (!fw.IsChecksumCorrect())
                {
                    throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);
                }
                if (!fw.IsUpgradeAllowed(Identity.SerialNumber))
                {
                    throw new FirmwareFileException(Properties.Resources.FirmwareFileDeviceMismatch);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Transfers file to device.
        /// </summary>
        private void UploadFile(FileStream fs)
        {
            // Progress runs from 0 to 255 and counts chunks, not bytes, matching the one-byte
            // chunk counter.
            int min = 0;
            int max = 0xFF;
            OnFileProgress(new FileProgressEventArgs(min, max, 0));

            BinaryReader reader = new BinaryReader(fs);
            int bytesRead = 0;
            byte count = 0;

            // Each pass reads up to 256 bytes and sends them with a byte-sized sequence number
            // that starts at 0.
            while (true)
            {
                byte[] buffer = new byte[256];
                bytesRead = reader.Read(buffer, 0, 256);
                // End of stream ends the loop and reports full progress; an empty stream sends no
                // chunk at all.
                if (bytesRead == 0) // finished
                {
                    OnFileProgress(new FileProgressEventArgs(min, max, max));
                    break;
                }
                // The last chunk is trimmed to the bytes actually read. A 600-byte stream goes out
                // as 256, 256 and 88 bytes, numbered 0, 1 and 2.
                Array.Resize(ref buffer, bytesRead);
                connection.ExecuteCommand(Protocol.OriginalFileWrite(0, count, buffer));
                // Stops after the chunk numbered 0xFF, because incrementing the byte counter
                // further would wrap it to 0. At most 256 chunks, or 65,536 bytes, are written per
                // call.
                if (count == 0xFF) // maximum count
                {
                    OnFileProgress(new FileProgressEventArgs(min, max, max));
                    break;
                }
                count++;
                OnFileProgress(new FileProgressEventArgs(min, max, count));
            }
            // Closing the BinaryReader also closes the FileStream it wraps; the caller's using
            // block disposing the closed stream again has no further effect.
            reader.Close();
        }

        /// <summary>
        /// Reboot the device.
        /// </summary>
        public void Reboot()
        {
            // Disconnects as soon as the reboot request returns; the cached properties of this
            // object keep their old values.
            connection.ExecuteCommand(Protocol.Reboot());
            connection.Disconnect();
        }

        /// <summary>
        /// Performs self-test of device.
        /// </summary>
        public SelfTestResult PerformSelfTest(SelfTest test, out Exception exception)
        {
            connection.RequestTimeout = 30;
            // Only Wi-Fi devices are tested. Others report NotSupported with a null exception and
            // no request is sent.
            if (Identity.Connectivity != ConnectivityTypes.WiFi)
            {
                exception = null;
                return SelfTestResult.NotSupported;
            }
            // Any exception from the request, including a timeout, becomes a Failed result, and
            // the exception is handed back through the out parameter instead of being thrown. The
            // finally block restores the default timeout on every path through the try.
            try
            {
                connection.ExecuteCommand(Protocol.SelfTest(test));
                exception = null;
                return SelfTestResult.Success;
            }
            catch (Exception e)
            {
                exception = e;
                return SelfTestResult.Failed;
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        /// <summary>
        /// Performs self-test of device.
        /// </summary>
        public SelfTestResult PerformSelfTest(SelfTest test)
        {
            // Discards the exception detail and returns only the result.
            Exception exception;
            return PerformSelfTest(test, out exception);
        }

        /// <summary>
        /// Reads or sets Company Card ID.
        /// </summary>
        public CompanyCardId CompanyCardId
        {
            get
            {
                if (companyCardId == null)
                {
                    // Read once and cached; the setter below keeps the cache matched to what was
                    // last written.
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.CompanyCardIdentification));
                    companyCardId = new CompanyCardId(data);
                }
                return companyCardId;
            }
            set
            {
                connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.CompanyCardIdentification, value.ToBytes()));
                companyCardId = value;
            }
        }

        /// <summary>
        /// Reads or sets Server Configuration.
        /// </summary>
        public ServerConfiguration ServerConfiguration
        {
            get
            {
                if (serverConfiguration == null)
                {
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.ServerConfiguration));
                    serverConfiguration = new ServerConfiguration(data);
                }
                return serverConfiguration;
            }
            set
            {
                connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.ServerConfiguration, value.ToBytes()));
                serverConfiguration = value;
            }
        }

        /// <summary>
        /// Gets or sets Wi-Fi Connection Configuration.
        /// </summary>
        public WiFiConnection WiFiConnection
        {
            get
            {
                if (wifiConnection == null)
                {
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.Wifi));
                    wifiConnection = new WiFiConnection(data);
                }
                return wifiConnection;
            }
            set
            {
                connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.Wifi, value.ToBytes()));
                wifiConnection = value;
            }
        }

        /// <summary>
        /// Scans visible Wi-Fi networks. Returns a Wi-Fi Scan List.
        /// </summary>
        public WiFiScanInfoCollection WiFiScan()
        {
            WiFiScanInfoCollection list = new WiFiScanInfoCollection();
            // The scan gets a timeout of 600 while the device searches, and the default is put
            // back before the reply is parsed.
            connection.RequestTimeout = 600;
            byte[] data = connection.ExecuteCommand(Protocol.WiFiScan());
            connection.RequestTimeout = connection.DefaultRequestTimeout;
            // The reply is ASCII text with one network per CRLF-separated line; empty lines are
            // dropped.
            string[] networks = Encoding.ASCII.GetString(data, 0, data.Length).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string network in networks)
            {
                try
                {
                    String[] info = network.Split(',');
                    // Fields 1 and 3 are parsed as bytes, and field 4 has its quote characters
                    // removed, so the line X,5,Y,60,"net" yields WiFiScanInfo(5, 60, "net"). A
                    // line with fewer than five fields or a non-numeric value throws and is
                    // skipped by the empty catch. A malformed reply therefore gives a shorter or
                    // empty list instead of an error.
                    list.Add(new WiFiScanInfo(Convert.ToByte(info[1]), Convert.ToByte(info[3]), info[4].Replace("\"", "")));
                }
                catch { }
            }
            return list;
        }

        #endregion

        #region Card methods

        /// <summary>
        /// Check if a smart card is inserted.
        /// </summary>
        public bool IsCardInserted()
        {
            if (connection == null)
            {
                throw new ConnectionClosedException();
            }
            // Only the first byte of the reply is used, converted through Bit into the boolean
            // result.
            return (bool)(Bit)connection.ExecuteCommand(Protocol.IsCardInserted())[0];
        }

        /// <summary>
        /// Get the Answer to Reset (ATR) from tachograph card.
        /// </summary>
        public byte[] GetATR()
        {
            // Removal is reported as CardRemovedException before the timeout is changed, so the
            // finally block below runs only after a card was seen.
            if (!IsCardInserted())
            {
                throw new CardRemovedException();
            }
            try
            {
                // Card requests get a timeout of 15, and the finally block restores the default
                // even when the ATR request throws.
                connection.RequestTimeout = 15;
                // A fresh TachographCard is created on the shared connection for each call, so no
                // card object carries over between calls.
                TachographCard tachoCard = new TachographCard(connection);
                return tachoCard.ATR();
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        /// <summary>
        /// Get type of tachograph card.
        /// </summary>
        public EquipmentType GetTachographCardType()
        {
            // Card removal still throws here, but every failure after this point, including a card
            // that is not a tachograph card, yields EquipmentType.Unknown.
            if (!IsCardInserted())
            {
                throw new CardRemovedException();
            }
            try
            {
                connection.RequestTimeout = 15;
                TachographCard tachoCard = new TachographCard(connection);
                // The ATR is requested and the G1 tachograph DF selected before the type can be
                // read.
                tachoCard.ATR();
                if (!tachoCard.SelectDFTachograph_G1())
                {
                    throw new CardReadingException(Properties.Resources.NotTachographCard);
                }
                return tachoCard.GetTachographCardType();
            }
            catch
            {
                return EquipmentType.Unknown;
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        /// <summary>
        /// Gets the contents of the tachograph card.
        /// </summary>
        public byte[] GetTachographCardContents()
        {
            EquipmentType cardType;
            // Discards the detected card type and returns only the bytes.
            return GetTachographCardContents(out cardType);
        }

        /// <summary>
        /// Gets the contents of the tachograph card.
        /// </summary>
        public byte[] GetTachographCardContents(out EquipmentType cardType)
        {
            if (!IsCardInserted())
            {
                throw new CardRemovedException();
            }
            try
            {
                // Maximum starts at 0, so tachoCard_DataReceived ignores the ATR, ICC, IC and
                // type-detection traffic until the per-card reader sets the real maximum.
                cardReaderProgress = new CardReadProgressEventArgs(Properties.Resources.CardReading, 0, 0, 0);
                OnCardReadProgress(cardReaderProgress);
                connection.RequestTimeout = 15;
                ByteArray ba = new ByteArray(0);
                TachographCard tachoCard = new TachographCard(connection);
                // Every data block the card returns is counted into the progress value through
                // this handler.
                tachoCard.DataReceived += new DataEventHandler(tachoCard_DataReceived);
                tachoCard.ATR();
                // The result starts with the ICC and IC data, read before the tachograph DF is
                // selected, followed by the contents specific to the card type.
                ba.Append(tachoCard.GetICC());
                ba.Append(tachoCard.GetIC());
                if (!tachoCard.SelectDFTachograph_G1())
                {
                    throw new CardReadingException(Properties.Resources.NotTachographCard);
                }
                // The type also goes back through the out parameter. Any type other than the four
                // handled below ends in a SmartCardException.
                cardType = tachoCard.GetTachographCardType();
                // Each case names the card type in the status before the long read starts.
                switch (cardType)
                {
                    case EquipmentType.DriverCard:
                        cardReaderProgress.Status = string.Format(Properties.Resources.CardReadingCard, Properties.Resources.CardTypeDriverCard);
                        OnCardReadProgress(cardReaderProgress);
                        ba.Append(GetDriverCardContents(tachoCard));
                        return ba.ToBytes();
                    case EquipmentType.WorkshopCard:
                        cardReaderProgress.Status = string.Format(Properties.Resources.CardReadingCard, Properties.Resources.CardTypeWorkshopCard);
                        OnCardReadProgress(cardReaderProgress);
                        ba.Append(GetWorkshopCardContents(tachoCard));
                        return ba.ToBytes();
                    case EquipmentType.ControlCard:
                        cardReaderProgress.Status = string.Format(Properties.Resources.CardReadingCard, Properties.Resources.CardTypeControlCard);
                        OnCardReadProgress(cardReaderProgress);
                        ba.Append(GetControlCardContents(tachoCard));
                        return ba.ToBytes();
                    case EquipmentType.CompanyCard:
                        cardReaderProgress.Status = string.Format(Properties.Resources.CardReadingCard, Properties.Resources.CardTypeCompanyCard);
                        OnCardReadProgress(cardReaderProgress);
                        ba.Append(GetCompanyCardContents(tachoCard));
                        return ba.ToBytes();
                    default:
                        throw new SmartCardException(Properties.Resources.CardReadNotSupported);
                }
            }
            finally
            {
                // Clearing the field marks the end of the read, whether it succeeded or threw.
                cardReaderProgress = null;
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        /// <summary>
        /// Gets the contents of the inserted driver card.
        /// </summary>
        private byte[] GetDriverCardContents(TachographCard tachoCard)
        {
            // Files are gathered in three buffers and joined at the end. The output always lists
            // all G1 files, then G2, then G2v2, whatever order the card was read in.
            ByteArray g1 = new ByteArray(0);
            ByteArray g2 = new ByteArray(0);
            ByteArray g2v2 = new ByteArray(0);
            DriverCard driverCard = new DriverCard(tachoCard);
            g1.Append(driverCard.GetEFApplicationIdentification_G1());
            // If a G2 DF can be selected, its certificates and application identification are read
            // first. The structure version in that identification decides whether G2v2 files are
            // read.
            if (tachoCard.SelectDFTachograph_G2())
            {
                g2.Append(driverCard.GetEFCardSignCertificate_G2());
                g2.Append(driverCard.GetEFCACertificate_G2());
                g2.Append(driverCard.GetEFLinkCertificate_G2());
                g2.Append(driverCard.GetEFApplicationIdentification_G2());
                if (driverCard.ApplicationIdentification_G2.cardStructureVersion == "0101")
                {
                    g2v2.Append(driverCard.GetEFApplicationIdentification_G2v2());
                }
                // Returns to the G1 DF so that the following G1 file reads address that
                // application.
                tachoCard.SelectDFTachograph_G1();
            }
            // Once Maximum is non-zero, tachoCard_DataReceived starts adding received bytes. After
            // each file, Value is reset to the total length appended so far, which includes the
            // files read before this point.
            cardReaderProgress.Maximum = driverCard.CardSize;
            OnCardReadProgress(cardReaderProgress);
            g1.Append(driverCard.GetEFCardCertificate_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFCACertificate_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFIdentification_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            // The status gains the holder's first names and surname, with trailing padding
            // removed, once the identification file has been appended.
            cardReaderProgress.Status = string.Format(Properties.Resources.CardReadingCardName, Properties.Resources.CardTypeDriverCard,
                driverCard.Identification.cardHolderFirstNames.TrimEnd() + " " +
                driverCard.Identification.cardHolderSurname.TrimEnd());
            OnCardReadProgress(cardReaderProgress);
            g1.Append(driverCard.GetEFCardDownload_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFDrivingLicenceInfo_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFEventsData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFFaultsData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFDriverActivityData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFVehiclesUsed_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFPlaces_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFCurrentUsage_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFControlActivityData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(driverCard.GetEFSpecificConditions_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            // Selecting the G2 DF again switches to the second-generation data files; a card
            // without it finishes with G1 data only.
            if (tachoCard.SelectDFTachograph_G2())
            {
                g2.Append(driverCard.GetEFIdentification_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFCardDownload_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFDrivingLicenceInfo_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFEventsData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFFaultsData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFDriverActivityData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFVehiclesUsed_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFPlaces_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFCurrentUsage_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFControlActivityData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFSpecificConditions_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFVehicleUnitsUsed_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                g2.Append(driverCard.GetEFGNSSPlaces_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                // Structure version "0101" adds five more files to the G2v2 buffer, each followed
                // by a progress update that now includes that buffer.
                if (driverCard.ApplicationIdentification_G2.cardStructureVersion == "0101")
                {
                    g2v2.Append(driverCard.GetEFPlacesAuthentication());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                    g2v2.Append(driverCard.GetEFGNSSPlacesAuthentication());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                    g2v2.Append(driverCard.GetEFBorderCrossing());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                    g2v2.Append(driverCard.GetEFLoadUnloadOperations());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                    g2v2.Append(driverCard.GetEFLoadTypeEntries());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                }
            }
            // Empty buffers add no bytes, so a card without G2 returns its G1 files alone.
            return ByteArray.Concat(g1.ToBytes(), g2.ToBytes(), g2v2.ToBytes());
        }

        /// <summary>
        /// Gets the contents of the inserted workshop card.
        /// </summary>
        private byte[] GetWorkshopCardContents(TachographCard tachoCard)
        {
            // Follows the same sequence as the driver card reader, with calibration files in place
            // of the driving licence file and, for version "0101", one extra calibration file in
            // G2v2. Here the progress total includes g2v2 throughout.
            ByteArray g1 = new ByteArray(0);
            ByteArray g2 = new ByteArray(0);
            ByteArray g2v2 = new ByteArray(0);
            WorkshopCard workshopCard = new WorkshopCard(tachoCard);
            g1.Append(workshopCard.GetEFApplicationIdentification_G1());
            if (tachoCard.SelectDFTachograph_G2())
            {
                g2.Append(workshopCard.GetEFCardSignCertificate_G2());
                g2.Append(workshopCard.GetEFCACertificate_G2());
                g2.Append(workshopCard.GetEFLinkCertificate_G2());
                g2.Append(workshopCard.GetEFApplicationIdentification_G2());
                if (workshopCard.ApplicationIdentification_G2.cardStructureVersion == "0101")
                {
                    g2v2.Append(workshopCard.GetEFApplicationIdentification_G2v2());
                }
                tachoCard.SelectDFTachograph_G1();
            }
            // Progress counting starts here, as in the driver card reader.
            cardReaderProgress.Maximum = workshopCard.CardSize;
            OnCardReadProgress(cardReaderProgress);
            g1.Append(workshopCard.GetEFCardCertificate_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFCACertificate_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFIdentification_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            // The holder name is shown the same way as for driver cards.
            cardReaderProgress.Status = string.Format(Properties.Resources.CardReadingCardName, Properties.Resources.CardTypeWorkshopCard,
                workshopCard.Identification.cardHolderFirstNames.TrimEnd() + " " +
                workshopCard.Identification.cardHolderSurname.TrimEnd());
            OnCardReadProgress(cardReaderProgress);
            g1.Append(workshopCard.GetEFCardDownload_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFCalibration_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFEventsData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFFaultsData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFDriverActivityData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFVehiclesUsed_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFPlaces_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFCurrentUsage_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFControlActivityData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            g1.Append(workshopCard.GetEFSpecificConditions_G1());
            cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
            // Second pass on the G2 DF for the generation-2 data files, skipped when the card has
            // none.
            if (tachoCard.SelectDFTachograph_G2())
            {
                g2.Append(workshopCard.GetEFIdentification_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFCardDownload_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFCalibration_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFEventsData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFFaultsData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFDriverActivityData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFVehiclesUsed_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFPlaces_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFCurrentUsage_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFControlActivityData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFSpecificConditions_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFVehicleUnitsUsed_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                g2.Append(workshopCard.GetEFGNSSPlaces_G2());
                cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                if (workshopCard.ApplicationIdentification_G2.cardStructureVersion == "0101")
                {
                    g2v2.Append(workshopCard.GetEFPlacesAuthentication());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                    g2v2.Append(workshopCard.GetEFGNSSPlacesAuthentication());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                    g2v2.Append(workshopCard.GetEFBorderCrossing());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                    g2v2.Append(workshopCard.GetEFLoadUnloadOperations());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                    g2v2.Append(workshopCard.GetEFLoadTypeEntries());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                    // Only workshop cards read this extra calibration file in the G2v2 set.
                    g2v2.Append(workshopCard.GetEFCalibrationAdditionalData());
                    cardReaderProgress.Value = g1.Length + g2.Length + g2v2.Length;
                }
            }
            return ByteArray.Concat(g1.ToBytes(), g2.ToBytes(), g2v2.ToBytes());
        }

        /// <summary>
        /// Gets the contents of the inserted control card.
        /// </summary>
        private byte[] GetControlCardContents(TachographCard tachoCard)
        {
            // Control cards have no G2v2 buffer. Their G2 part holds the CA and link certificates,
            // application identification, identification and controller activity.
            ByteArray g1 = new ByteArray(0);
            ByteArray g2 = new ByteArray(0);
            ControlCard controlCard = new ControlCard(tachoCard);
            g1.Append(controlCard.GetEFApplicationIdentification_G1());
            if (tachoCard.SelectDFTachograph_G2())
            {
                g2.Append(controlCard.GetEFCACertificate_G2());
                g2.Append(controlCard.GetEFLinkCertificate_G2());
                g2.Append(controlCard.GetEFApplicationIdentification_G2());
                tachoCard.SelectDFTachograph_G1();
            }
            cardReaderProgress.Maximum = controlCard.CardSize;
            OnCardReadProgress(cardReaderProgress);
            g1.Append(controlCard.GetEFCardCertificate_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(controlCard.GetEFCACertificate_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(controlCard.GetEFControllerActivityData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            // The holder-name status is set only when a G2 DF exists, since identification is read
            // from G2 here. A control card without G2 keeps the generic reading status.
            if (tachoCard.SelectDFTachograph_G2())
            {
                g2.Append(controlCard.GetEFIdentification_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                cardReaderProgress.Status = string.Format(Properties.Resources.CardReadingCardName, Properties.Resources.CardTypeControlCard,
                    controlCard.Identification.cardHolderFirstNames.TrimEnd() + " " +
                    controlCard.Identification.cardHolderSurname.TrimEnd());
                OnCardReadProgress(cardReaderProgress);
                g2.Append(controlCard.GetEFControllerActivityData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
            }
            return ByteArray.Concat(g1.ToBytes(), g2.ToBytes());
        }

        /// <summary>
        /// Gets the contents of the inserted company card.
        /// </summary>
        private byte[] GetCompanyCardContents(TachographCard tachoCard)
        {
            // Same layout as the control card reader, with company activity data in place of
            // controller activity data.
            ByteArray g1 = new ByteArray(0);
            ByteArray g2 = new ByteArray(0);
            CompanyCard companyCard = new CompanyCard(tachoCard);
            g1.Append(companyCard.GetEFApplicationIdentification_G1());
            if (tachoCard.SelectDFTachograph_G2())
            {
                g2.Append(companyCard.GetEFCACertificate_G2());
                g2.Append(companyCard.GetEFLinkCertificate_G2());
                g2.Append(companyCard.GetEFApplicationIdentification_G2());
                tachoCard.SelectDFTachograph_G1();
            }
            cardReaderProgress.Maximum = companyCard.CardSize;
            OnCardReadProgress(cardReaderProgress);
            g1.Append(companyCard.GetEFCardCertificate_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(companyCard.GetEFCACertificate_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            g1.Append(companyCard.GetEFCompanyActivityData_G1());
            cardReaderProgress.Value = g1.Length + g2.Length;
            if (tachoCard.SelectDFTachograph_G2())
            {
                g2.Append(companyCard.GetEFIdentification_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
                // The status shows the company name from the G2 identification instead of a
                // person's name.
                cardReaderProgress.Status = string.Format(Properties.Resources.CardReadingCardName, Properties.Resources.CardTypeCompanyCard,
                    companyCard.Identification.companyName.TrimEnd());
                OnCardReadProgress(cardReaderProgress);
                g2.Append(companyCard.GetEFCompanyActivityData_G2());
                cardReaderProgress.Value = g1.Length + g2.Length;
            }
            return ByteArray.Concat(g1.ToBytes(), g2.ToBytes());
        }

        /// <summary>
        /// Writes Card Download field (FID 050E) of the inserted tachograph card with
        /// the current date and time.
        /// </summary>
        public void WriteTachographCardDownloadDate()
        {
            // The current UTC time is converted to TimeReal and passed to the private writer.
            writeTachographCardDownloadDate((TimeReal)DateTime.UtcNow);
        }

        private void writeTachographCardDownloadDate(TimeReal downloadDate)
        {
            if (!IsCardInserted())
            {
                throw new CardRemovedException();
            }
            try
            {
                bool success = false;
                connection.RequestTimeout = 15;
                TachographCard tachoCard = new TachographCard(connection);
                tachoCard.ATR();
                // The card type is read again after each DF select, and the date is written into
                // every generation application that selects as a driver card. A card with both
                // applications gets it twice, once per DF.
                if (tachoCard.SelectDFTachograph_G1()
                    && (tachoCard.GetTachographCardType() == EquipmentType.DriverCard))
                {
                    DriverCard driverCard = new DriverCard(tachoCard);
                    driverCard.WriteEFCardDownload(ByteArray.FromTimeReal(downloadDate));
                    success = true;
                }
                if (tachoCard.SelectDFTachograph_G2()
                    && (tachoCard.GetTachographCardType() == EquipmentType.DriverCard))
                {
                    DriverCard driverCard = new DriverCard(tachoCard);
                    driverCard.WriteEFCardDownload(ByteArray.FromTimeReal(downloadDate));
                    success = true;
                }
                // If nothing was written, neither DF belonged to a driver card, and this is
                // reported as an unsupported write.
                if (!success)
                {
                    throw new SmartCardException(Properties.Resources.CardWriteNotSupported);
                }
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        /// <summary>
        /// Resets Calibrations since last download (FID 050E) of inserted workshop card to zero.
        /// </summary>
        public void ResetNoOfCalibrationsSinceDownload()
        {
            // Zero is passed as the 16-bit count to write.
            resetNoOfCalibrationsSinceDownload(0);
        }

        private void resetNoOfCalibrationsSinceDownload(UInt16 value)
        {
            if (!IsCardInserted())
            {
                throw new CardRemovedException();
            }
            try
            {
                bool success = false;
                connection.RequestTimeout = 15;
                TachographCard tachoCard = new TachographCard(connection);
                tachoCard.ATR();
                // Same two-pass write as the download date, but for workshop cards. The 16-bit
                // value is serialized by ByteArray.FromUInt16 into the EFCardDownload file.
                if (tachoCard.SelectDFTachograph_G1()
                    && (tachoCard.GetTachographCardType() == EquipmentType.WorkshopCard))
                {
                    WorkshopCard workshopCard = new WorkshopCard(tachoCard);
                    workshopCard.WriteEFCardDownload(ByteArray.FromUInt16(value));
                    success = true;
                }
                if (tachoCard.SelectDFTachograph_G2()
                    && (tachoCard.GetTachographCardType() == EquipmentType.WorkshopCard))
                {
                    WorkshopCard workshopCard = new WorkshopCard(tachoCard);
                    workshopCard.WriteEFCardDownload(ByteArray.FromUInt16(value));
                    success = true;
                }
                if (!success)
                {
                    throw new SmartCardException(Properties.Resources.CardWriteNotSupported);
                }
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        /// <summary>
        /// Sends card request to be sent to the inserted card.
        /// </summary>
        public byte[] Transmit(byte[] command)
        {
            // Unlike the other card methods, no card-presence check is made; the raw command is
            // wrapped by Protocol.CardCommand and the reply is returned as is.
            if (connection == null)
            {
                throw new ConnectionClosedException();
            }
            try
            {
                connection.RequestTimeout = 15;
                return connection.ExecuteCommand(Protocol.CardCommand(command));
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        #endregion Card methods

        #region Device methods

        /// <summary>
        /// Gets the battery level in percent.
        /// </summary>
        public int BatteryLevel()
        {
            byte[] batteryLevel = connection.ExecuteCommand(Protocol.BatteryLevel());
            // The first reply byte is capped at 8 and scaled to a percentage: 6 gives 75, 3 gives
            // 37 after truncation, and any value of 8 or more gives 100.
            return (int)(((double)Math.Min(8, (int)batteryLevel[0]) / 8d) * 100);
        }

        /// <summary>
        /// Sets the color of the status LED.
        /// </summary>
        public void LEDColor(LEDColor color)
        {
            // Switching off on a closed reader silently does nothing; any other colour needs a
            // live connection.
            if (connection == null)
            {
                if (color != digiDevice.LEDColor.Off)
                {
                    throw new ConnectionClosedException();
                }
                return;
            }
            // Only HID readers get the LED command; on PC/SC readers the call has no effect.
            if (CardReaderType == digiDevice.CardReaderType.digicard)
            {
                try
                {
                    connection.ExecuteCommand(Protocol.LEDColor(color));
                }
                catch (Exception)
                {
                    // A failure while switching off is swallowed, so turning the LED off never
                    // throws; failures for other colours propagate.
                    if (color != digiDevice.LEDColor.Off)
                    {
                        throw;
                    }
                }
            }
        }


        /// <summary>
        /// Sets flashing the status LED.
        /// </summary>
        public void LEDFlash(digiDevice.LEDColor color, int interval, int count)
        {
            // Flashes between the given colour and off.
            LEDFlash(color, digiDevice.LEDColor.Off, interval, count);
        }

        /// <summary>
        /// Sets flashing the status LED.
        /// </summary>
        public void LEDFlash(digiDevice.LEDColor color, digiDevice.LEDColor alternate, int interval, int count)
        {
            if (connection == null)
            {
                throw new ConnectionClosedException();
            }
            // For PC/SC readers no timer is started. Instead an ATR and a G1 DF select are issued
            // on the card, and any exception from them is ignored.
            if (CardReaderType == digiDevice.CardReaderType.PCSC)
            {
                try
                {
                    TachographCard tachoCard = new TachographCard(connection);
                    tachoCard.ATR();
                    tachoCard.SelectDFTachograph_G1();
                }
                catch
                {
                    // Ignore. The reply expected will cause a ConnectionIOException but not here. 
                }
                return;
            }
            Timer timer = null;
            int i = 0;
            // The Timer constructor that takes only a callback leaves the timer stopped. The
            // callback therefore cannot run before the timer variable it disposes has been
            // assigned.
            timer = new Timer(state =>
                {
                    try
                    {
                        // Even ticks show color and odd ticks show alternate. Errors from a single
                        // tick are ignored, so one failed LED command does not end the sequence
                        // early.
                        if ((i % 2) == 0)
                        {
                            LEDColor(color);
                        }
                        else
                        {
                            LEDColor(alternate);
                        }
                    }
                    catch
                    {
                    }
                    // Each flash takes two ticks. With count 3, ticks 0 to 5 show color,
                    // alternate, color, alternate, color, alternate, and the timer is disposed
                    // after the sixth.
                    if (++i == count * 2)
                    {
                        timer.Dispose();
                    }
                });
            // Fires the first tick at once and repeats every interval milliseconds; the method
            // returns without waiting for the flashes to finish.
            timer.Change(0, interval);
        }
        #endregion

        /// <summary>
        /// Checks if specified feature is supported by the device.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        public bool IsFeatureSupported(Feature feature)
        {
            // PC/SC readers support none of these features. For HID readers only the device type
            // from Identity decides, and any feature not listed is unsupported.
            switch (feature)
            {
                case Feature.FirmwareUpgradeable:
                    // Firmware upgrade is the only feature here that digicard2 devices share with
                    // digifob devices.
                    return ((CardReaderType == digiDevice.CardReaderType.digicard) && (Identity.DeviceType == DeviceTypes.digifob || Identity.DeviceType == DeviceTypes.digicard2));
                case Feature.LanguageUpgradeable:
                    return ((CardReaderType == digiDevice.CardReaderType.digicard) && (Identity.DeviceType == DeviceTypes.digifob));
                case Feature.IsBatteryPowered:
                    return ((CardReaderType == digiDevice.CardReaderType.digicard) && (Identity.DeviceType == DeviceTypes.digifob));
                case Feature.IsMultilingual:
                    return ((CardReaderType == digiDevice.CardReaderType.digicard) && (Identity.DeviceType == DeviceTypes.digifob));
                default:
                    return false;
            }
        }
    }
}
