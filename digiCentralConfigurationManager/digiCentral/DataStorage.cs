/*
 * Loads a data-store plugin assembly from the executable's folder and hands out objects of its
 * classes that derive from each data-store base type. Load must run first: it finds the plugin,
 * records one full type name per base, checks that every public property yields an object, logs
 * the load and starts the application record. Each property then creates a fresh instance by name
 * on every read, so callers never share an object through this class.
 */
using System;
using System.Reflection;
using digiCentral.DataStore;
using digiCentral.Properties;
using ObveRix;
using ObveRix.Utilities;

namespace digiCentral
{
    internal class DataStorage
    {
        /// <summary>
        /// Full type names found by Load, one per base type. Each stays null until Load runs, or if
        /// the plugin has no class for that base.
        /// </summary>
        static string _applicationFullName;
        static string _archiveFullName;
        static string _clockingLogFullName;
        static string _commandFullName;
        static string _companyCardFullName;
        static string _dataLogFullName;
        static string _deviceFullName;
        static string _employeeFullName;
        static string _firmwareFullName;
        static string _messagesFullName;
        static string _smsMessagesFullName;
        static string _smsSenderFullName;
        static string _tasksFullName;
        static string _vehicleFullName;

        /// <summary>
        /// The loaded plugin. It is null until Load runs, so reading any other property before then
        /// fails.
        /// </summary>
        public static Assembly Assembly { get; private set; }

        public static ApplicationBase Application
        {
            // Creates a new object by type name on each read, so state set on one instance is not
            // seen through the next read.
            get { return (ApplicationBase)Assembly.CreateInstance(_applicationFullName); }
        }

        public static ArchiveBase Archive
        {
            get { return (ArchiveBase)Assembly.CreateInstance(_archiveFullName); }
        }

        public static ClockingLogBase ClockingLog
        {
            get { return (ClockingLogBase)Assembly.CreateInstance(_clockingLogFullName); }
        }

        public static CommandBase Command
        {
            get { return (CommandBase)Assembly.CreateInstance(_commandFullName); }
        }

        public static CompanyCardBase CompanyCard
        {
            get { return (CompanyCardBase)Assembly.CreateInstance(_companyCardFullName); }
        }

        public static DataLogBase DataLog
        {
            get { return (DataLogBase)Assembly.CreateInstance(_dataLogFullName); }
        }

        public static DeviceBase Device
        {
            get { return (DeviceBase)Assembly.CreateInstance(_deviceFullName); }
        }

        public static EmployeeBase Employee
        {
            get { return (EmployeeBase)Assembly.CreateInstance(_employeeFullName); }
        }

        public static FirmwareBase Firmware
        {
            get { return (FirmwareBase)Assembly.CreateInstance(_firmwareFullName); }
        }

        public static MessagesBase Messages
        {
            get { return (MessagesBase)Assembly.CreateInstance(_messagesFullName); }
        }

        public static SMSMessagesBase SMSMessages
        {
            get { return (SMSMessagesBase)Assembly.CreateInstance(_smsMessagesFullName); }
        }

        public static SMSSenderBase SMSSender
        {
            get { return (SMSSenderBase)Assembly.CreateInstance(_smsSenderFullName); }
        }

        public static TasksBase Tasks
        {
            get { return (TasksBase)Assembly.CreateInstance(_tasksFullName); }
        }

        public static VehicleBase Vehicle
        {
            get { return (VehicleBase)Assembly.CreateInstance(_vehicleFullName); }
        }

        /// <summary>
        /// Calls OnStop on a newly created application object, not on the one OnStart was called
        /// on.
        /// </summary>
        public static void Close()
        {
            Application.OnStop();
        }

        public static void Load()
        {
            // Find any digiCentral.DataStore.*.dll
            var dataStores = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), System.IO.Path.GetFileNameWithoutExtension(new Service().ServiceName) + ".DataStore.*.dll");
            // The pattern is the service name plus ".DataStore.*.dll". The first file in the
            // listing is loaded, and finding none throws.
            if (dataStores.Length == 0)
            {
                throw new DataStorageException();
            }

            // Load the first data store
            var ass = System.Reflection.Assembly.LoadFrom(dataStores[0]);
            // Interrogate the class in that data store
            foreach (var t in ass.GetTypes())
            {
                // Each type is recorded under the first base in this chain that it derives from. A
                // later subclass of the same base replaces the earlier name.
                if (t.IsSubclassOf(typeof(ApplicationBase)))
                {
                    _applicationFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(ArchiveBase)))
                {
                    _archiveFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(ClockingLogBase)))
                {
                    _clockingLogFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(CommandBase)))
                {
                    _commandFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(CompanyCardBase)))
                {
                    _companyCardFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(DataLogBase)))
                {
                    _dataLogFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(DeviceBase)))
                {
                    _deviceFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(EmployeeBase)))
                {
                    _employeeFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(FirmwareBase)))
                {
                    _firmwareFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(MessagesBase)))
                {
                    _messagesFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(SMSMessagesBase)))
                {
                    _smsMessagesFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(SMSSenderBase)))
                {
                    _smsSenderFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(TasksBase)))
                {
                    _tasksFullName = t.FullName;
                }
                else if (t.IsSubclassOf(typeof(VehicleBase)))
                {
                    _vehicleFullName = t.FullName;
                }
            }
            // Set before the checks below because the property getters create their instances from
            // it.
            Assembly = ass;

            // Covers public properties only, Assembly included. A new public property of another
            // base type needs a matching branch above, or Load fails here.
            foreach (var p in typeof(DataStorage).GetProperties())
            {
                // A base with no subclass in the plugin is reported before its getter runs,
                // because the || stops there. Otherwise the getter creates an instance, and a null
                // result is reported too. Assembly passes because its value is the loaded plugin.
                if ((p.PropertyType != typeof(Assembly) && Array.Find(ass.GetTypes(), t => t.IsSubclassOf(p.PropertyType)) == null) || p.GetValue(null, null) == null)
                {
                    // One of our properties is missing it's data storage class
                    throw new DataStorageClassMissingException(p.Name);
                }
            }

            Log.WriteLine(string.Format(Resources.DataStoreLoaded, ass.GetName().Name, ass.Location), true);

            // Create the application record if one doesn't already exist
            try
            {
                // OnStart receives the configured log folder. Any failure is logged and rethrown,
                // so Load can still fail after every type check has passed.
                Application.OnStart(new StartEventArgs(Properties.ApplicationSettings.Default.LogFolder));
            }
            catch (Exception e)
            {
                Log.WriteException(e);
                throw e;
            }
        }
    }
}
