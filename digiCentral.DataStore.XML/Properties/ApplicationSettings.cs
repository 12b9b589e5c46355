/*
 * Keeps one shared settings object in a static field and saves it with XmlSerializer to a fixed
 * file name in the current data folder; loading reads it back from there. PathAppData sets both
 * where that file lives and the default folder paths, so it must be set before LoadSettings;
 * setting it afterwards throws the loaded values away. IsDefaults reports that the last load
 * failed, until the next save.
 */
namespace digiCentral.DataStore.XML.Properties
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// The plug-in's settings, shared with the XML manager: one file under common application
    /// data, then company name, then digiCentral, with each data folder beside it by default.
    /// </summary>
    public sealed class ApplicationSettings
    {
        // ApplicationSettings::Global (Properties)

        /// <summary>
        /// Setting the folder also resets the settings to the defaults under it.
        /// </summary>
        public static string PathAppData { get { return pathAppData; } set { pathAppData = value; defaultInstance = new ApplicationSettings(); } }
        /// <summary>
        /// Starts as a fresh default instance and is replaced only by a successful load or by a
        /// change to PathAppData.
        /// </summary>
        public static ApplicationSettings Default
        {
            get
            {
                return defaultInstance;
            }
        }
        public static bool IsDefaults { get { return isDefaults; } }

        /// <summary>
        /// Must stay above defaultInstance. Static fields are initialised in textual order, and the
        /// constructor run for defaultInstance combines every folder with this path; a null path
        /// there would make Path.Combine throw.
        /// </summary>
        static string pathAppData = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ObveRix.Utilities.ApplicationInfo.CompanyName), "digiCentral");

        const string filename = "digiCentral.DataStore.XML.config";

        // ApplicationSettings::Global (Methods)

        public static void SaveSettings()
        {
            string tpath = Path.Combine(pathAppData, filename);

            // Creates the folder when it is missing, so the first save works even before anything
            // else has created it.
            Directory.CreateDirectory(pathAppData);

            XmlSerializer x = new XmlSerializer(typeof(ApplicationSettings));
            // false overwrites any earlier file instead of appending to it.
            using (StreamWriter sw = new StreamWriter(tpath, false))
            {
                x.Serialize(sw, ApplicationSettings.Default);
                sw.Close();
            }

            // A successful save clears the flag, but a successful load does not.
            isDefaults = false;
        }

        /// <summary>
        /// Any failure, including a missing file, keeps the current values and flags them as
        /// defaults.
        /// </summary>
        public static void LoadSettings()
        {
            string tpath = Path.Combine(pathAppData, filename);

            try
            {
                XmlSerializer x = new XmlSerializer(typeof(ApplicationSettings));

                using (FileStream fs = new FileStream(tpath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Elements missing from the file keep the values the new object starts with,
                    // so an older file still loads.
                    defaultInstance = (ApplicationSettings)x.Deserialize(fs);
                    fs.Close();
                }
            }
            catch
            {
                // defaultInstance is assigned only after Deserialize returns, so a failure leaves
                // the previous object in place.
                isDefaults = true;
            }
        }

        static ApplicationSettings defaultInstance = new ApplicationSettings();
        static bool isDefaults = false;

        // ApplicationSettings::Class (Properties)

        public string ArchiveFolder { get; set; }
        public string CommandFolder { get; set; }
        public string CompanyCardFolder { get; set; }
        public string DevicesFolder { get; set; }
        public string EmployeesFolder { get; set; }
        public string FirmwareFolder { get; set; }
        public string SchedulesFolder { get; set; }
        public string TasksFolder { get; set; }
        public string VehiclesFolder { get; set; }
        public int LogFileRetentionDays { get; set; }
        public bool UseLocalTimezone { get; set; }
        public bool ArchiveFolderHierarchy { get; set; }
        /// <summary>
        /// Index into Valnenix.digiDevice.NamingConventions.
        /// </summary>
        public int NamingConvention { get; set; }

        // ApplicationSettings::Class (Constructors)

        private ApplicationSettings()
        {
            // Each folder defaults to a subfolder of the data folder that is current when the
            // instance is built. A later PathAppData change therefore only affects instances built
            // after it.
            ArchiveFolder = Path.Combine(pathAppData, "Archive");
            CommandFolder = Path.Combine(pathAppData, "Commands");
            CompanyCardFolder = Path.Combine(pathAppData, "CompanyCards");
            DevicesFolder = Path.Combine(pathAppData, "Devices");
            EmployeesFolder = Path.Combine(pathAppData, "Employees");
            FirmwareFolder = Path.Combine(pathAppData, "Firmware");
            SchedulesFolder = Path.Combine(pathAppData, "Schedules");
            TasksFolder = Path.Combine(pathAppData, "Tasks");
            VehiclesFolder = Path.Combine(pathAppData, "Vehicles");
            LogFileRetentionDays = 30;
            UseLocalTimezone = false;
            ArchiveFolderHierarchy = true;
            NamingConvention = 0;
        }
    }
}
