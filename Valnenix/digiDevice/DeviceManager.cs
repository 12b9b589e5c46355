/*
 * Gives application code one static entry point to shared collections of devices, card readers,
 * licence dongles, networked devices, direct downloaders and settings, and passes on connection
 * and device-change events. Each collection is created lazily on first property access and kept in
 * a static field. Close shuts down and discards every collection created so far except Settings,
 * so the next access builds a fresh instance. The static constructor subscribes to the Connections
 * events once, and every handler re-raises the event with a null sender.
 */
using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Stellt die zentrale Kontrollklasse für die Verwaltung von digiControl-Testgeräten dar
    /// Von hier aus kann auf alle bekannten Geräte zugegriffen werden.
    /// </summary>
    public static class DeviceManager
    {
        #region private Members
        /// <summary>
        /// Each of these fields stays null until its property is first read, and Close sets it back
        /// to null.
        /// </summary>
        private static Devices devices;
        private static CardReaders cardReaders;
        private static LicenceDongles licenceDongles;
        private static NetworkedDevices networkedDevices;
        private static DirectDownloaders directDownloaders;
        /// <summary>
        /// Close neither closes nor clears this field, so the same Settings instance outlives a
        /// Close call.
        /// </summary>
        private static Settings settings;
        #endregion


        #region public Events
        public static event EventHandler ConnectionAdded;
        public static event EventHandler ConnectionRemoved;
        public static event DeviceChangeEventHandler DeviceChange;
        #endregion



        #region Konstruktoren und Initalisierungsmethoden
        /// <summary>
        /// The runtime runs this once, before any DeviceManager member is first used, so forwarding
        /// is in place as soon as the class is touched; Close does not remove these subscriptions.
        /// </summary>
        static DeviceManager()
        {
            Connections.ConnectionAdded += new EventHandler(Connections_ConnectionAdded);
            Connections.ConnectionRemoved += new EventHandler(Connections_ConnectionRemoved);
            Connections.DeviceChange += new DeviceChangeEventHandler(Connections_DeviceChange);
        }
        #endregion




        #region public properties
        public static Devices Devices
        {
            get
            {
                // Lazy creation: the first read, or the first read after Close, builds a new
                // Devices, and later reads return that same instance.
                if (DeviceManager.devices == null)
                    DeviceManager.devices = new Devices();

                return DeviceManager.devices;
            }
        }

        public static CardReaders CardReaders
        {
            get
            {
                if (DeviceManager.cardReaders == null)
                    DeviceManager.cardReaders = new CardReaders();

                return DeviceManager.cardReaders;
            }
        }


        public static LicenceDongles LicenceDongles
        {
            get
            {
                if (DeviceManager.licenceDongles == null)
                    DeviceManager.licenceDongles = new LicenceDongles();

                return DeviceManager.licenceDongles;
            }
        }


        public static NetworkedDevices NetworkedDevices
        {
            get
            {
                if (DeviceManager.networkedDevices == null)
                    DeviceManager.networkedDevices = new NetworkedDevices();

                return DeviceManager.networkedDevices;
            }
        }

        public static DirectDownloaders DirectDownloaders
        {
            get
            {
                if (DeviceManager.directDownloaders == null)
                    DeviceManager.directDownloaders = new DirectDownloaders();

                return DeviceManager.directDownloaders;
            }
        }


        public static Settings Settings
        {
            get
            {
                if (DeviceManager.settings == null)
                    DeviceManager.settings = new Settings();

                return DeviceManager.settings;
            }
        }
        #endregion


        #region public Methoden

        /// <summary>
        /// Schließt alle bekannten Geräte
        /// </summary>
        public static void Close()
        {
            // Collections are closed only if they were ever created, so Close on an unused manager
            // does nothing; nulling the field lets the property create a new instance afterwards.
            if (DeviceManager.devices != null)
            {
                DeviceManager.devices.Close();
                DeviceManager.devices = null;
            }


            if (DeviceManager.cardReaders != null)
            {
                DeviceManager.cardReaders.Close();
                DeviceManager.cardReaders = null;
            }


            if (DeviceManager.licenceDongles != null)
            {
                DeviceManager.licenceDongles.Close();
                DeviceManager.licenceDongles = null;
            }


            if (DeviceManager.networkedDevices != null)
            {
                DeviceManager.networkedDevices.Close();
                DeviceManager.networkedDevices = null;
            }


            if (DeviceManager.directDownloaders != null)
            {
                DeviceManager.directDownloaders.Close();
                DeviceManager.directDownloaders = null;
            }
        }
        #endregion


        #region private Methoden


        private static void Connections_ConnectionAdded(object sender, EventArgs e)
        {
            // The delegate is copied to a local first so that a subscriber removed between the
            // null check and the call cannot cause a null invocation.
            EventHandler handler = DeviceManager.ConnectionAdded;
            if (handler != null)
                handler(null, e);
        }


        private static void Connections_ConnectionRemoved(object sender, EventArgs e)
        {
            EventHandler handler = DeviceManager.ConnectionRemoved;
            if (handler != null)
                handler(null, e);
        }


        private static void Connections_DeviceChange(object sender, DeviceChangeEventArgs e)
        {
            // Same copy-then-check pattern as the other handlers, passing the
            // DeviceChangeEventArgs through unchanged.
            DeviceChangeEventHandler handler = DeviceManager.DeviceChange;
            if (handler != null)
                handler(null, e);
        }
        #endregion
    }
}
