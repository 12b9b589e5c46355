/*
 * Holds the service's settings and the CIDR subnets used to refuse connections.
 * ApplicationSettings keeps one shared instance in Default. LoadSettings replaces it from an XML
 * file in the application data folder, and SaveSettings writes it back. When no file exists, the
 * built-in defaults from the private constructor stay in use and IsDefaults reports that. IPSubnet
 * parses "address/prefix" text once, so Contains only has to compare bytes.
 */
namespace digiCentral.Properties
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using ObveRix.Utilities;

    /// <summary>
    /// A subnet in CIDR text form whose Contains test compares only the first prefixLength bits of
    /// an address.
    /// </summary>
    public class IPSubnet
    {
        /// <summary>
        /// Network bytes parsed from the text before the slash: 4 for IPv4, 16 for IPv6.
        /// </summary>
        private byte[] address;
        private int prefixLength;
        /// <summary>
        /// The original CIDR text, returned unchanged by Mask and compared by exact string in the
        /// blacklist removal command.
        /// </summary>
        private string value;

        /// <summary>
        /// Leaves every field unset until Mask is assigned.
        /// </summary>
        private IPSubnet() { }

        public IPSubnet(string value)
        {
            Mask = value;
        }

        /// <summary>
        /// Setting Mask is the only place address and prefixLength are filled, so a serialized
        /// subnet is restored just by reading this one string.
        /// </summary>
        public string Mask
        {
            get
            {
                return value;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                string[] segments = value.Split('/');
                if (segments.Length != 2)
                {
                    throw new ArgumentException("Invalid CIDR notation.", "value");
                }

                this.value = value;
                address = IPAddress.Parse(segments[0]).GetAddressBytes();
                prefixLength = Convert.ToInt32(segments[1], 10);
            }
        }

        public bool Contains(string address)
        {
            return Contains(IPAddress.Parse(address).GetAddressBytes());
        }

        public bool Contains(byte[] address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            // An IPv4 address never matches an IPv6 subnet, or the reverse, because their byte
            // lengths differ.
            if (this.address.Length != address.Length)
            {
                return false;
            }

            int i = 0;
            int j = prefixLength;
            for (; j >= 8; j -= 8)
            {
                if (this.address[i] != address[i])
                {
                    return false;
                }
                i++;
            }

            if (j > 0)
            {
                // 255 >> j keeps the low bits that are ignored, so its complement keeps the top j
                // bits. For j = 4 that is ~0x0F, giving 0xF0.
                int mask = (byte)~(255 >> j);
                if ((this.address[i] & mask) != (address[i] & mask))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// The single serializable settings object shared through Default. Every public property is
    /// written to and read from application.config.
    /// </summary>
    public sealed class ApplicationSettings
    {
        /// <summary>
        /// CommonApplicationData\CompanyName\ServiceName. Building it constructs a Service only to
        /// read its ServiceName.
        /// </summary>
        private static string pathAppData = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationInfo.CompanyName), new Service().ServiceName);

        /// <summary>
        /// Assigning a new folder rebuilds Default, so LogFolder is recalculated under the new path
        /// and any settings loaded earlier are discarded.
        /// </summary>
        public static string PathAppData
        {
            get
            {
                return pathAppData;
            }
            set
            {
                pathAppData = value;
                defaultInstance = new ApplicationSettings();
            }
        }

        /// <summary>
        /// Must stay declared after pathAppData. Static initializers run in textual order, and the
        /// constructor reads pathAppData to build LogFolder.
        /// </summary>
        private static ApplicationSettings defaultInstance = new ApplicationSettings();

        public static ApplicationSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Becomes true only when LoadSettings finds no file, and becomes false again after any
        /// SaveSettings.
        /// </summary>
        private static bool isDefaults = false;

        public static bool IsDefaults
        {
            get
            {
                return isDefaults;
            }
        }

        /// <summary>
        /// Always overwrites application.config with the current Default. The Service calls it
        /// after each blacklist or log filter change. Creating the folder first lets the first save
        /// succeed on a new machine.
        /// </summary>
        public static void SaveSettings()
        {
            string path = Path.Combine(pathAppData, "application.config");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(pathAppData);
            }
            // IPSubnet is listed explicitly so the serializer can handle the Blacklist entries.
            System.Type[] extraTypes = { typeof(IPSubnet) };
            System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(ApplicationSettings), extraTypes);
            using (StreamWriter openWriter = new StreamWriter(path, false))
            {
                s.Serialize(openWriter, Default);
                openWriter.Close();
            }
            isDefaults = false;
        }

        /// <summary>
        /// A missing file is not an error: defaults are kept and IsDefaults is set. If the file
        /// exists but cannot be read or parsed, the exception is rethrown, so a damaged file stops
        /// startup rather than silently being replaced.
        /// </summary>
        public static void LoadSettings()
        {
            string path = Path.Combine(pathAppData, "application.config");
            try
            {
                System.Type[] extraTypes = { typeof(IPSubnet) };
                System.Xml.Serialization.XmlSerializer s = new System.Xml.Serialization.XmlSerializer(typeof(ApplicationSettings), extraTypes);
                using (FileStream openFileStream = new FileStream(path, FileMode.Open))
                {
                    defaultInstance = (ApplicationSettings)s.Deserialize(openFileStream);
                    openFileStream.Close();
                }
            }
            catch
            {
                if (File.Exists(path))
                {
                    throw;
                }
                isDefaults = true;
            }
        }

        public string LogFolder
        {
            get;
            set;
        }

        public string IPAddress
        {
            get;
            set;
        }

        public int PortNumber
        {
            get;
            set;
        }

        public int BroadcastPortNumber
        {
            get;
            set;
        }

        public int FirstCommandTimeout
        {
            get;
            set;
        }

        public int InactivityTimeout
        {
            get;
            set;
        }

        public int ProbeByteLimit
        {
            get;
            set;
        }

        public int LogHoursPerLog
        {
            get;
            set;
        }

        public string UnauthorisedDeviceMessage
        {
            get;
            set;
        }

        public string AuthenticateFailed
        {
            get;
            set;
        }

        public int digiCentralAuthenticationPoll
        {
            get;
            set;
        }

        public int digiCentralAuthenticationInactivityTimeout
        {
            get;
            set;
        }

        public int digiCentralAuthenticationTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Subnets checked for every accepted connection in Service.AcceptCallback. The list is
        /// edited at runtime by the blacklist command.
        /// </summary>
        public List<IPSubnet> Blacklist
        {
            get;
            set;
        }

        public List<string> LogFilter
        {
            get;
            set;
        }

        /// <summary>
        /// Supplies every default used when no file is loaded: ports 4616 for TCP and 4615 for UDP,
        /// timeouts in seconds, and empty lists.
        /// </summary>
        private ApplicationSettings()
        {
            LogFolder = Path.Combine(pathAppData, "Log");
            IPAddress = "";
            PortNumber = 4616;
            BroadcastPortNumber = 4615;
            FirstCommandTimeout = 10;
            InactivityTimeout = 600;
            ProbeByteLimit = 5;
            LogHoursPerLog = 24;
            UnauthorisedDeviceMessage = Resources.UnauthorisedDeviceMessage;
            AuthenticateFailed = Resources.AuthenticateFailed;
            digiCentralAuthenticationPoll = 60;
            digiCentralAuthenticationInactivityTimeout = 20;
            digiCentralAuthenticationTimeout = 10;
            Blacklist = new List<IPSubnet>();
            LogFilter = new List<string>();
        }
    }
}
