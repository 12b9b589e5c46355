/*
 * Holds the service's configuration as one shared ApplicationSettings instance and stores it as
 * XML in application.config. The file sits under the common application-data folder, in a
 * subfolder named by company and then by service name. LoadSettings replaces the shared instance
 * from that file; if reading fails it keeps the built-in defaults and sets IsDefaults.
 * SaveSettings writes the shared instance back and clears IsDefaults. IPSubnet holds one blacklist
 * entry in CIDR form and tests whether an address falls inside it; it is passed to the serializer
 * as an extra known type.
 */
namespace digiCentral.Properties
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    public class IPSubnet
    {
        private byte[] address;                                  //network address
        private int prefixLength;                                //prefix length
        /// <summary>
        /// Kept exactly as given, so Mask returns the same string that was set and that string is
        /// what gets written to XML.
        /// </summary>
        private string value;                                    //original value

        // private constructor hides the default constructor
        private IPSubnet()
        {
        }
		
        // IPSubnet::Constructor (value)

        public IPSubnet(string value)
        {
            Mask = value;
        }
        public string Mask
        {
            get
            {
                return value;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                string[] args = value.Split('/');

                if (args.Length != 2)
                    throw new ArgumentException("Invalid CIDR notation.", "value");

                this.value = value;
                // The address gives 4 bytes for IPv4 and 16 for IPv6, and Contains uses that
                // length to tell the two families apart.
                address = System.Net.IPAddress.Parse(args[0]).GetAddressBytes();
                prefixLength = Convert.ToInt32(args[1], 10);
            }
        }

        public bool Contains(string address)
        {
            return Contains(System.Net.IPAddress.Parse(address).GetAddressBytes());
        }

        public bool Contains(byte[] address)
        {
            if (address == null)
                throw new ArgumentNullException("address");

            // An IPv4 address and an IPv6 address never match, because their byte arrays differ in
            // length.
            if (this.address.Length != address.Length)
                return false;

            int i = 0;
            int j = prefixLength;
            // Compares whole bytes while at least 8 prefix bits remain; with a prefix of 0 nothing
            // is compared, so every address of the same family matches.
            for (; j >= 8; j -= 8)
            {
                if (this.address[i] != address[i])
                    return false;

                ++i;
            }

            if (j > 0)
            {
                byte pattern = (byte)~(0xFF >> j);

                if ((this.address[i] & pattern) != (address[i] & pattern))
                    return false;
            }

            return true;
        }
    }
    public sealed class ApplicationSettings
    {
        // ApplicationSettings::Global (Properties)

        public static string PathAppData { get { return pathAppData; } set { pathAppData = value; } }
        public static ApplicationSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }
        public static bool IsDefaults { get { return isDefaults; } }

        /// <summary>
        /// Static initialisers run in textual order, so this path is set before defaultInstance
        /// below is built; the constructor needs it for LogFolder.
        /// </summary>
        static string pathAppData = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ObveRix.Utilities.ApplicationInfo.CompanyName), new digiCentral.Service().ServiceName);

        // ApplicationSettings::Global (Methods)

        public static void SaveSettings()
        {
            string tpath = Path.Combine(pathAppData, "application.config");

            if (!Directory.Exists(tpath))
                Directory.CreateDirectory(pathAppData);

            Type[] types = { typeof(IPSubnet) };
            XmlSerializer x = new XmlSerializer(typeof(ApplicationSettings), types);
            // Opened with append set to false, so an existing file is overwritten instead of
            // extended.
            using (StreamWriter sw = new StreamWriter(tpath, false))
            {
                x.Serialize(sw, ApplicationSettings.Default);
                sw.Close();
            }            

            isDefaults = false;
        }
        public static void LoadSettings()
        {
            string tpath = Path.Combine(pathAppData, "application.config");

            try
            {
                Type[] types = { typeof(IPSubnet) };
                XmlSerializer x = new XmlSerializer(typeof(ApplicationSettings), types);

                // FileMode.Open throws when the file is absent, and the catch below then keeps the
                // current instance.
                using (FileStream fs = new FileStream(tpath, FileMode.Open))
                {
                    defaultInstance = (ApplicationSettings)x.Deserialize(fs);
                    fs.Close();
                }
            }
            catch
            {
                // Any failure lands here, including a malformed file; defaultInstance is replaced
                // only after a successful deserialize, so the previous values stay in place.
                isDefaults = true;
            }
        }

        static ApplicationSettings defaultInstance = new ApplicationSettings();
        static bool isDefaults = false;

        // ApplicationSettings::Class (Properties)

        public string LogFolder { get; set; }
        public string IPAddress { get; set; }
        public int PortNumber { get; set; }
        public int BroadcastPortNumber { get; set; }
        public int FirstCommandTimeout { get; set; }
        public int InactivityTimeout { get; set; }
        public int ProbeByteLimit { get; set; }
        public int LogHoursPerLog { get; set; }
        public string UnauthorisedDeviceMessage { get; set; }
        public string AuthenticateFailed { get; set; }
        public int digiCentralAuthenticationPoll { get; set; }
        public int digiCentralAuthenticationInactivityTimeout { get; set; }
        public int digiCentralAuthenticationTimeout { get; set; }
        public List<IPSubnet> Blacklist { get; set; }
        public List<string> LogFilter { get; set; }

        // ApplicationSettings::Class (Constructors)

        private ApplicationSettings()
        {
            // Built-in values used when no saved file has been loaded; the log folder sits in the
            // same data folder as application.config.
            LogFolder = Path.Combine(pathAppData, "Log");
            IPAddress = "";
            PortNumber = 4616;
            BroadcastPortNumber = 4615;
            FirstCommandTimeout = 10;
            InactivityTimeout = 600;
            ProbeByteLimit = 5;
            LogHoursPerLog = 24;
            UnauthorisedDeviceMessage = digiCentralConfigurationManager.Properties.Resources.UnauthorisedDeviceMessage;
            AuthenticateFailed = digiCentralConfigurationManager.Properties.Resources.AuthenticateFailed;
            digiCentralAuthenticationPoll = 60;
            digiCentralAuthenticationInactivityTimeout = 20;
            digiCentralAuthenticationTimeout = 10;
            // Lists start empty instead of null, so callers can add entries without first checking
            // for null.
            Blacklist = new List<IPSubnet>();
            LogFilter = new List<string>();
        }
    }
}
