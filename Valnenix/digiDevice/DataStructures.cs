/*
 * Converts device configuration records between fixed-size byte layouts and editable objects. Each
 * type's internal constructor parses a byte array at fixed offsets, and its ToBytes method writes
 * the same offsets back into a new buffer of the record's length. Text fields travel as IA5
 * strings through ByteArray. WiFi passphrases and the proxy password are held only in encrypted
 * form, with Data.Encrypt seeded by the first byte of the SSID or host name. Because that seed
 * depends on another property, the SSID and HostName setters re-encrypt the stored secret under
 * the new seed. The ICloneable types make shallow copies, and WiFiConnections is a list wrapper
 * for WiFiConnection items.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using ObveRix.Cryptography;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Contains information about Company Cards approved for use on the digiSmart Pro-G.
    /// </summary>
    public class CompanyCardId
    {
        /// <summary>
        /// Reads a 64-byte record: the account ID from bytes 0–31 and the key from bytes 32–63, the
        /// same offsets that ToBytes writes.
        /// </summary>
        internal CompanyCardId(byte[] b)
        {
            AccountID = ByteArray.ToIA5String(b, 0, 32);
            Key = ByteArray.ToIA5String(b, 32, 32);
        }

        /// <summary>
        /// The company card account ID.
        /// </summary>
        public string AccountID { get; set; }

        /// <summary>
        /// The company card key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Returns the company card ID converted to a 64-byte array.
        /// </summary>
        public byte[] ToBytes()
        {
            // Builds the 64-byte layout that the internal constructor reads; each string is placed
            // at its field offset and the rest of the field keeps the buffer's initial content.
            ByteArray b = new ByteArray(64);
            b.SetRange(0, ByteArray.FromIA5String(AccountID));
            b.SetRange(32, ByteArray.FromIA5String(Key));
            return b.ToBytes();
        }
    }

    /// <summary>
    /// Contains information about a WiFi Access Point.
    /// </summary>
    [Serializable]
    public class WiFiAccessPoint : ICloneable
    {
        /// <summary>
        /// Creates a new instance of the WiFiAccessPoint class.
        /// </summary>
        public WiFiAccessPoint()
        {
            // SSID is set before Passphrase, so the passphrase is encrypted with the seed of the
            // empty SSID, which is 0. PassphraseEncrypted is still null at that point, so the SSID
            // setter has nothing to re-encrypt.
            SSID = string.Empty;
            Passphrase = string.Empty;
        }

        /// <summary>
        /// Parses a 96-byte record: the SSID is in bytes 0–31 and the passphrase in bytes 32–95.
        /// SSID is assigned first so that the passphrase is encrypted with the seed taken from the
        /// SSID just read.
        /// </summary>
        internal WiFiAccessPoint(byte[] b)
        {
            SSID = ByteArray.ToIA5String(b, 0, 32);
            Passphrase = ByteArray.ToIA5String(b, 32, 64);
        }

        /// <summary>
        /// Backing field for SSID; its first IA5 byte is the encryption seed for
        /// PassphraseEncrypted.
        /// </summary>
        private string ssid;
        /// <summary>
        /// Holds the last array produced by the Passphrase setter, so the SSID setter can tell its
        /// own ciphertext from one assigned straight to PassphraseEncrypted. It is excluded from
        /// binary serialization, so after binary deserialization it is null and never matches.
        /// </summary>
        [NonSerialized]
        private byte[] passphraseOwn;

        /// <summary>
        /// The SSID of the WiFi Access Point.
        /// </summary>
        public string SSID
        {
            get { return ssid; }
            // Changing the SSID changes the seed, so the current passphrase is decrypted with the
            // old SSID before the assignment and re-encrypted with the new one after it.
            // Re-encryption is skipped when no ciphertext exists. It is also skipped when the old
            // SSID is empty and the ciphertext was not made by this instance's setter; the stored
            // bytes are then kept as they are. Example: changing the SSID from "Home" to "Office"
            // changes the seed from the code of 'H' to that of 'O'.
            set
            {
                string pass = null;
                if (PassphraseEncrypted != null && (!string.IsNullOrEmpty(ssid) || PassphraseEncrypted == passphraseOwn))
                    pass = Passphrase;
                ssid = value;
                if (pass != null)
                    Passphrase = pass;
            }
        }

        /// <summary>
        /// Serialized to XML under the element name Passphrase, so only the encrypted bytes are
        /// written; the plain Passphrase property is marked XmlIgnore.
        /// </summary>
        [XmlElement("Passphrase")]
        public byte[] PassphraseEncrypted;

        /// <summary>
        /// The passphrase of the WiFi Access Point.
        /// </summary>
        [XmlIgnore]
        public string Passphrase
        {
            // Decrypts with the seed taken from the current SSID, so the result is correct only if
            // PassphraseEncrypted was produced under that same SSID. Returns null when no
            // ciphertext is stored.
            get
            {
                if (PassphraseEncrypted == null)
                    return null;
                ByteArray arr = new ByteArray(ByteArray.FromIA5String(SSID));
                byte seed = (byte)(arr.Length > 0 ? arr[0] : 0);
                return ByteArray.ToIA5String(Data.Decrypt(PassphraseEncrypted, seed));
            }
            // Copies the passphrase into a 256-byte buffer and encrypts the whole buffer, so the
            // input to Data.Encrypt is the same length whatever the passphrase length. An empty
            // SSID gives seed 0.
            set
            {
                ByteArray arr = new ByteArray(ByteArray.FromIA5String(SSID));
                byte seed = (byte)(arr.Length > 0 ? arr[0] : 0);
                arr = new ByteArray(256);
                arr.SetRange(0, ByteArray.FromIA5String(value));
                PassphraseEncrypted = Data.Encrypt(arr.ToBytes(), seed);
                passphraseOwn = PassphraseEncrypted;
            }
        }
        
        /// <summary>
        /// Returns the access point settings converted to a 96-byte array.
        /// </summary>
        public byte[] ToBytes()
        {
            // The SSID goes to bytes 0–31 and the decrypted passphrase to bytes 32–95, matching
            // the internal constructor.
            ByteArray b = new ByteArray(96);
            b.SetRange(0, ByteArray.FromIA5String(SSID));
            b.SetRange(32, ByteArray.FromIA5String(Passphrase));
            return b.ToBytes();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        public WiFiAccessPoint Clone()
        {
            // MemberwiseClone copies references, so the clone shares the PassphraseEncrypted and
            // passphraseOwn arrays with the original. The Passphrase setter replaces the field
            // with the array returned by Data.Encrypt instead of writing into the old one, and the
            // matching passphraseOwn keeps the SSID setter working on the clone.
            return (WiFiAccessPoint)MemberwiseClone();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        object ICloneable.Clone()
        {
            // Same shallow copy as Clone, returned as object for ICloneable.
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Contains information about WiFi connectivity on the digiSmart Pro-G.
    /// </summary>
    [Serializable]
    public class WiFiConnection : ICloneable
    {
        /// <summary>
        /// Creates a new instance of the WiFiConnection class.
        /// </summary>
        public WiFiConnection()
        {
            // Same order as WiFiAccessPoint: SSID first, then the passphrase, encrypted with seed
            // 0.
            SSID = "";
            Passphrase = "";
        }

        /// <summary>
        /// Parses a 194-byte record. Byte 1 packs Encryption in its low nibble and PassphraseFormat
        /// in its high nibble; for example, 0x23 gives Encryption 3 and PassphraseFormat 2. The
        /// SSID occupies bytes 2–65 and the passphrase bytes 66–193, and a field whose first byte
        /// is 0xFF is read as an empty string.
        /// </summary>
        internal WiFiConnection(byte[] b)
        {
            Encryption = (Encryption)(b[1] & 0x0F);
            PassphraseFormat = (PassphraseFormat)((b[1] & 0xF0) / 0x10);
            SSID = b[2] == 0xFF ? "" : ByteArray.ToIA5String(b, 2, 64);
            Passphrase = b[66] == 0xFF ? "" : ByteArray.ToIA5String(b, 66, 128);
        }

        /// <summary>
        /// The encryption algorithm used by the access point.
        /// </summary>
        public Encryption Encryption { get; set; }

        /// <summary>
        /// Backing field for SSID and the source of the passphrase encryption seed; passphraseOwn
        /// plays the same role as in WiFiAccessPoint.
        /// </summary>
        private string ssid;
        [NonSerialized]
        private byte[] passphraseOwn;

        /// <summary>
        /// The SSID of the access point.
        /// </summary>
        public string SSID
        {
            get { return ssid; }
            set
            {
                // Re-keys the stored passphrase exactly as WiFiAccessPoint.SSID does, because the
                // seed is the first byte of the SSID.
                string pass = null;
                if (PassphraseEncrypted != null && (!string.IsNullOrEmpty(ssid) || PassphraseEncrypted == passphraseOwn))
                    pass = Passphrase;
                ssid = value;
                if (pass != null)
                    Passphrase = pass;
            }
        }

        /// <summary>
        /// The format of the access point passphrase.
        /// </summary>
        public PassphraseFormat PassphraseFormat { get; set; }

        /// <summary>
        /// Written to XML as the Passphrase element, carrying only the encrypted bytes.
        /// </summary>
        [XmlElement("Passphrase")]
        public byte[] PassphraseEncrypted;

        /// <summary>
        /// The Passphrase of the access point.
        /// </summary>
        [XmlIgnore]
        public string Passphrase
        {
            // Decrypts with the current SSID's seed; returns null when nothing is stored.
            get
            {
                if (PassphraseEncrypted == null)
                    return null;
                ByteArray arr = new ByteArray(ByteArray.FromIA5String(SSID));
                byte seed = (byte)(arr.Length > 0 ? arr[0] : 0);
                return ByteArray.ToIA5String(Data.Decrypt(PassphraseEncrypted, seed));
            }
            set
            {
                // Encrypts a 256-byte buffer holding the passphrase, seeded by the SSID's first
                // byte.
                ByteArray arr = new ByteArray(ByteArray.FromIA5String(SSID));
                byte seed = (byte)(arr.Length > 0 ? arr[0] : 0);
                arr = new ByteArray(256);
                arr.SetRange(0, ByteArray.FromIA5String(value));
                PassphraseEncrypted = Data.Encrypt(arr.ToBytes(), seed);
                passphraseOwn = PassphraseEncrypted;
            }
        }

        /// <summary>
        /// Returns the WiFi settings converted to a byte array.
        /// </summary>
        public byte[] ToBytes()
        {
            ByteArray b = new ByteArray(194);
            // Rebuilds the packed byte: Encryption goes in the low nibble and PassphraseFormat,
            // multiplied by 0x10, goes in the high nibble. Both enum values are expected to fit in
            // four bits, because the cast does not mask them.
            b[1] = (byte)((byte)(Encryption) | ((byte)(PassphraseFormat) * 0x10));
            // The SSID and passphrase go back to offsets 2 and 66, where the constructor reads
            // them.
            b.SetRange(2, ByteArray.FromIA5String(SSID));
            b.SetRange(66, ByteArray.FromIA5String(Passphrase));
            return b.ToBytes();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        public WiFiConnection Clone()
        {
            // Shallow copy; the clone shares PassphraseEncrypted with the original until either
            // side sets a new passphrase.
            return (WiFiConnection)MemberwiseClone();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }
    }
    
    /// <summary>
    /// Contains the collection of WiFiConnections from which the user may select.
    /// </summary>
    public class WiFiConnections : global::System.Collections.Generic.IEnumerable<WiFiConnection>
    {
        /// <summary>
        /// Written with global:: because inside this namespace a bare System would resolve to
        /// Valnenix.System.
        /// </summary>
        global::System.Collections.Generic.List<WiFiConnection> list;

        /// <summary>
        /// Internal, so instances are created only within this assembly; callers fill the
        /// collection through Add.
        /// </summary>
        internal WiFiConnections()
        {
            list = new global::System.Collections.Generic.List<WiFiConnection>();
        }

        /// <summary>
        /// Adds a WiFi connection to the collection.
        /// </summary>
        /// <param name="item">The item to be added to the collection.</param>
        public void Add(WiFiConnection item)
        { 
            // Follows list rules: duplicates and null are accepted, and items are enumerated in
            // the order they were added.
            list.Add(item); 
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Removes a WiFi connection from the collection.
        /// </summary>
        /// <param name="item">The item to be removed from the collection.</param>
        public void Remove(WiFiConnection item)
        {
            // WiFiConnection does not override Equals, so this removes the first entry that is the
            // same instance. A clone with equal settings is not matched, and nothing happens when
            // the item is absent.
            list.Remove(item);
        }

        /// <summary>
        /// Gets an enumerator that iterates through the WiFiConnections collection.
        /// </summary>
        /// <returns>A System.Collections.Generic.IEnumerator&lt;WiFiConnection&gt; for the WiFiConnections collection.</returns>
        public global::System.Collections.Generic.IEnumerator<WiFiConnection> GetEnumerator()
        {
            // Returns the list's own enumerator, so changing the collection during a foreach makes
            // the next MoveNext throw.
            return list.GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator that iterates through the WiFiConnections collection.
        /// </summary>
        /// <returns>A System.Collections.IEnumerator enumerator for the WiFiConnections collection.</returns>
        global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    /// <summary>
    /// Contains LAN connectivity settings for the digiSmart Pro-G.
    /// </summary>
    [Serializable]
    public class LANConnection : ICloneable
    {
        /// <summary>
        /// Creates a new instance of the LANConnection class.
        /// </summary>
        public LANConnection() { UseDHCP = (Bit)true; }

        /// <summary>
        /// Parses an 81-byte record. Byte 0 is the DHCP flag, followed by five 16-byte IA5 fields
        /// at offsets 1, 17, 33, 49 and 65: IP address, subnet mask, gateway, preferred DNS and
        /// alternate DNS. Each field goes through AddressToBytes, so a field that reads as an empty
        /// string becomes a null address.
        /// </summary>
        internal LANConnection(byte[] b)
        {
            UseDHCP = (Bit)b[0];
            IPAddress = AddressToBytes(ByteArray.ToIA5String(b, 1, 16));
            SubnetMask = AddressToBytes(ByteArray.ToIA5String(b, 17, 16));
            DefaultGateway = AddressToBytes(ByteArray.ToIA5String(b, 33, 16));
            PreferredDNS = AddressToBytes(ByteArray.ToIA5String(b, 49, 16));
            AlternateDNS = AddressToBytes(ByteArray.ToIA5String(b, 65, 16));
        }

        /// <summary>
        /// Indicates if the DHCP client should be used, i.e. if the device is configured
        /// to receive IP address information automatically via DHCP.
        /// </summary>
        public Bit UseDHCP { get; set; }

        /// <summary>
        /// The IP address of the device.
        /// </summary>
        public byte[] IPAddress { get; set; }

        /// <summary>
        /// The subnet mask of the device.
        /// </summary>
        public byte[] SubnetMask { get; set; }

        /// <summary>
        /// The default gateway of the device.
        /// </summary>
        public byte[] DefaultGateway { get; set; }

        /// <summary>
        /// The primary DNS server for the device.
        /// </summary>
        public byte[] PreferredDNS { get; set; }

        /// <summary>
        /// The secondary DNS server for the device.
        /// </summary>
        public byte[] AlternateDNS { get; set; }

        /// <summary>
        /// Returns the LAN settings converted to a byte array.
        /// </summary>
        public byte[] ToBytes()
        {
            // Null addresses are skipped, leaving their 16 bytes as the new buffer holds them.
            // Each present address is written as a 15-character dotted string, which fits its
            // 16-byte field.
            ByteArray b = new ByteArray(81);
            b[0] = (byte)UseDHCP;
            if (IPAddress != null) b.SetRange(1, ByteArray.FromIA5String(AddressToString(IPAddress)));
            if (SubnetMask != null) b.SetRange(17, ByteArray.FromIA5String(AddressToString(SubnetMask)));
            if (DefaultGateway != null) b.SetRange(33, ByteArray.FromIA5String(AddressToString(DefaultGateway)));
            if (PreferredDNS != null) b.SetRange(49, ByteArray.FromIA5String(AddressToString(PreferredDNS)));
            if (AlternateDNS != null) b.SetRange(65, ByteArray.FromIA5String(AddressToString(AlternateDNS)));
            return b.ToBytes();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        public LANConnection Clone()
        {
            // Shallow copy: the five address arrays are shared, so changing a byte in the clone's
            // IPAddress also changes the original's. Assign a new array to keep the two apart.
            return (LANConnection)MemberwiseClone();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }

        private byte[] AddressToBytes(string address)
        {
            if (string.IsNullOrEmpty(address)) return null;
            byte[] b = new byte[4];
            string[] split = address.Split('.');
            for (int x = 0; x < 4; x++)
                b[x] = Convert.ToByte(split[x]);
            return b;
        }

        private string AddressToString(byte[] address)
        {
            string[] split = new string[4];
            for (int x = 0; x < 4; x++)
                split[x] = address[x].ToString("000");
            return string.Join(".", split);
        }
    }

    /// <summary>
    /// Contains information about the mobile network to which the digiSmart Pro-G is currently attached.
    /// </summary>
    [Serializable]
    public class MobileNetworkInfo
    {
        /// <summary>
        /// Takes the network ID from bytes 0–5 and the name from bytes 6–21 of networkInfo, and
        /// reads the SIM and IMEI arrays whole.
        /// </summary>
        internal MobileNetworkInfo(byte[] networkInfo, byte[] simNumber, byte[] imeiNumber)
        {
            ID = ByteArray.ToIA5String(networkInfo, 0, 6);
            Name = ByteArray.ToIA5String(networkInfo, 6, 16);
            SIMNumber = ByteArray.ToIA5String(simNumber);
            IMEINumber = ByteArray.ToIA5String(imeiNumber);
        }
        /// <summary>
        /// Leaves every property null; because the setters are private, only the internal
        /// constructor fills them.
        /// </summary>
        public MobileNetworkInfo() { }

        /// <summary>
        /// The ID of the mobile network.
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// The name of the mobile network
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The MSISDN of the digiSmart Pro-G.
        /// </summary>
        public string SIMNumber { get; private set; }

        /// <summary>
        /// The IMEI number of the digiSmart Pro-G.
        /// </summary>
        public string IMEINumber { get; private set; }
    }

    /// <summary>
    /// Contains information about the proxy server which is required for certain mobile network connections.
    /// </summary>
    [Serializable]
    public class ProxyServer : ICloneable
    {
        /// <summary>
        /// Creates a new instance of the ProxyServer class.
        /// </summary>
        public ProxyServer() { PortNumber = 1080; }

        /// <summary>
        /// Parses a 128-byte record: byte 0 is the proxy option, bytes 1–2 the port, then the host
        /// name (bytes 3–63), username (64–95) and password (96–127). A stored port of 0 is
        /// replaced by 1080, the same default the public constructor uses. HostName is set before
        /// Password so that the password is encrypted with the seed of the host name just read.
        /// </summary>
        internal ProxyServer(byte[] b)
        {
            UseProxy = (ProxyOptions)b[0];
            PortNumber = ByteArray.ToUInt16(b, 1);
            if (PortNumber == 0) PortNumber = 1080;
            HostName = ByteArray.ToIA5String(b, 3, 61);
            Username = ByteArray.ToIA5String(b, 64, 32);
            Password = ByteArray.ToIA5String(b, 96, 32);
        }

        /// <summary>
        /// Indicates if a proxy server is required to connect via the mobile network.
        /// </summary>
        public ProxyOptions UseProxy { get; set; }

        /// <summary>
        /// Backing field for HostName; its first IA5 byte seeds the password encryption.
        /// passwordOwn marks ciphertext made by the Password setter, as passphraseOwn does in
        /// WiFiAccessPoint.
        /// </summary>
        private string hostName;
        [NonSerialized]
        private byte[] passwordOwn;

        /// <summary>
        /// The host name or IP address of the proxy server, as supplied by the network operator.
        /// </summary>
        public string HostName
        {
            get { return hostName; }
            // Re-keys the stored password under the new host name's seed, under the same
            // conditions as WiFiAccessPoint.SSID. It is skipped when no ciphertext exists, or when
            // the old host name is empty and the ciphertext was assigned directly to
            // PasswordEncrypted.
            set
            {
                string pass = null;
                if (PasswordEncrypted != null && (!string.IsNullOrEmpty(hostName) || PasswordEncrypted == passwordOwn))
                    pass = Password;
                hostName = value;
                if (pass != null)
                    Password = pass;
            }
        }

        /// <summary>
        /// The port number of the proxy server, as supplied by the network operator.
        /// </summary>
        public UInt16 PortNumber { get; set; }

        /// <summary>
        /// The username for accessing the proxy server, as supplied by the network operator.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Serialized to XML as the Password element, so only the encrypted bytes leave the object.
        /// </summary>
        [XmlElement("Password")]
        public byte[] PasswordEncrypted;

        /// <summary>
        /// The password for accessing the proxy server, as supplied by the network operator.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            // Decrypts with the seed from the current host name. Returns null when nothing is
            // stored, which is the state after the public constructor.
            get
            {
                if (PasswordEncrypted == null)
                    return null;
                ByteArray arr = new ByteArray(ByteArray.FromIA5String(HostName));
                byte seed = (byte)(arr.Length > 0 ? arr[0] : 0);
                return ByteArray.ToIA5String(Data.Decrypt(PasswordEncrypted, seed));
            }
            set
            {
                // Encrypts a 256-byte buffer holding the password, seeded by the host name's first
                // byte, or 0 when the host name is empty.
                ByteArray arr = new ByteArray(ByteArray.FromIA5String(HostName));
                byte seed = (byte)(arr.Length > 0 ? arr[0] : 0);
                arr = new ByteArray(256);
                arr.SetRange(0, ByteArray.FromIA5String(value));
                PasswordEncrypted = Data.Encrypt(arr.ToBytes(), seed);
                passwordOwn = PasswordEncrypted;
            }
        }

        /// <summary>
        /// Returns the ProxyServer settings converted to a byte array.
        /// </summary>
        public byte[] ToBytes()
        {
            // Writes back the layout the constructor reads, skipping null strings. The port is
            // written as given, so a caller's port of 0 is stored and later read back as 1080.
            ByteArray b = new ByteArray(128);
            b[0] = (byte)UseProxy;
            b.SetRange(1, ByteArray.FromUInt16(PortNumber));
            if (HostName != null) b.SetRange(3, ByteArray.FromIA5String(HostName));
            if (Username != null) b.SetRange(64, ByteArray.FromIA5String(Username));
            if (Password != null) b.SetRange(96, ByteArray.FromIA5String(Password));
            return b.ToBytes();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        public ProxyServer Clone()
        {
            // Shallow copy; PasswordEncrypted is shared until either side sets a new password.
            return (ProxyServer)MemberwiseClone();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Contains server configuration settings for the digiSmart Pro-G.
    /// </summary>
    [Serializable]
    public class ServerConfiguration : ICloneable
    {
        /// <summary>
        /// Creates a new instance of the ServerConfiguration class.
        /// </summary>
        public ServerConfiguration()
        {
            // These defaults are also used by the byte constructor when the record holds no usable
            // server.
            PortNumber = 4616;
            HostName = string.Empty;
            ServerType = ServerTypes.digiCentral;
        }

        /// <summary>
        /// Falls back to port 4616, a null host name and digiCentral when byte 0 is 0x00, or when
        /// the host-name byte at offset 2 is 0x00 or 0xFF. Otherwise it reads the port from bytes
        /// 0–1 and the host name from bytes 2–126. Byte 128 holds the server type only in records
        /// longer than 128 bytes; shorter records get digiCentral.
        /// </summary>
        internal ServerConfiguration(byte[] b)
        {
            if (b[0] == 0x00 || b[2] == 0xFF || b[2] == 0x00 || b[2] == 0xFF)
            {
                PortNumber = 4616;
                HostName = null;
                ServerType = ServerTypes.digiCentral;
            }
            else
            {
                PortNumber = ByteArray.ToUInt16(b, 0);
                HostName = ByteArray.ToIA5String(b, 2, 125);
                if (b.Length > 128)
                    ServerType = (ServerTypes)b[128];
                else
                    ServerType = ServerTypes.digiCentral;
            }
        }

        /// <summary>
        /// The host name or IP address of the server.
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// The port number on which the server is listening.
        /// </summary>
        public UInt16 PortNumber { get; set; }

        /// <summary>
        /// The type of server to which the digiSmart Pro-G is connecting.
        /// </summary>
        public ServerTypes ServerType { get; set; }

        /// <summary>
        /// Returns the ServerConfiguration settings converted to a byte array.
        /// </summary>
        public byte[] ToBytes()
        {
            // Produces 129 bytes: the port at 0–1, the host name from 2 and the server type at
            // 128, matching what the constructor reads.
            ByteArray b = new ByteArray(129);
            b.SetRange(0, ByteArray.FromUInt16(PortNumber));
            b.SetRange(2, ByteArray.FromIA5String(HostName));
            b[128] = (byte)ServerType;
            return b.ToBytes();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        public ServerConfiguration Clone()
        {
            // Shallow copy; every field is a string or a value, so the copy does not share
            // anything that can be changed in place.
            return (ServerConfiguration)MemberwiseClone();
        }

        /// <summary>
        /// Creates a shallow copy of the instance.
        /// </summary>
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }
    }
}
