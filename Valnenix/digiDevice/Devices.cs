/*
 * Keeps a map from connection path to Device for the tachograph devices now present, and raises
 * DeviceConnected, DeviceDisconnected and BatteryLow. DetectConnections takes the ports
 * GetConnections lists, keeps devices already known, probes new ones through AddDevice and closes
 * missing ones through RemoveDevice, then swaps in new maps. The devices and connections maps hold
 * the same keys and are replaced whole, never edited. Each Device added gets a BatteryLow handler
 * that RemoveDevice takes off again before closing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO.Ports;
using System.Threading;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The tachograph devices connected to this computer: the Valnenix USB HID devices other than
    /// licence dongles and card-only readers, and the devices on the serial ports named in
    /// Settings.UseSerialPort. Scanned one second after construction and again on every
    /// connection notice.
    /// </summary>
    public class Devices : IEnumerable
    {
        /// <summary>
        /// USB vendor ID of the Valnenix devices (the licence dongle is 266B:0E00).
        /// </summary>
        internal const int VendorID = 0x266B;

        /// <summary>
        /// Connection path to Device; connections holds, under the same path, the ConnectionBase
        /// that device was built on.
        /// </summary>
        private HybridDictionary devices = new HybridDictionary();
        private HybridDictionary connections = new HybridDictionary();
        /// <summary>
        /// Static, so one guard serves every Devices instance; it is separate from the guard in
        /// CardReaders, so a device scan and a card reader scan can run at the same time.
        /// </summary>
        private static bool inDetectConnections = false;
        private static readonly object detectLock = new object();

        public event DeviceConnectionEventHandler DeviceConnected;

        protected virtual void OnDeviceConnected(DeviceConnectionEventArgs e)
        {
            DeviceConnectionEventHandler eh = DeviceConnected;
            if (eh != null) eh(this, e);
        }

        public event DeviceConnectionEventHandler DeviceDisconnected;

        protected virtual void OnDeviceDisconnected(DeviceConnectionEventArgs e)
        {
            DeviceConnectionEventHandler eh = DeviceDisconnected;
            if (eh != null) eh(this, e);
        }

        public event BatteryLowEventHandler BatteryLow;

        protected virtual void OnBatteryLow(BatteryLowEventArgs e)
        {
            BatteryLowEventHandler eh = BatteryLow;
            if (eh != null) eh(this, e);
        }

        internal Devices()
        {
            Connections.ConnectionAdded += Connections_ConnectionAdded;
            Connections.ConnectionRemoved += Connections_ConnectionRemoved;
            // One-shot: the callback disposes the timer, so the first scan runs once on a pool
            // thread about 1000 ms after construction.
            Timer timer = null;
            timer = new Timer((object state) =>
            {
                timer.Dispose();
                DetectConnections();
            });
            timer.Change(1000, Timeout.Infinite);
        }

        ~Devices()
        {
            Close();
        }

        /// <summary>
        /// Stops following connection notices and closes every device and its connection.
        /// </summary>
        internal void Close()
        {
            Connections.ConnectionAdded -= Connections_ConnectionAdded;
            Connections.ConnectionRemoved -= Connections_ConnectionRemoved;
            // Iterates a copy of the keys, then replaces both maps, so Count reads 0 and the
            // indexer returns null.
            foreach (string connectionPath in new ArrayList(devices.Keys))
            {
                RemoveDevice(connectionPath);
            }
            devices = new HybridDictionary();
            connections = new HybridDictionary();
        }

        public int Count
        {
            get
            {
                return devices.Count;
            }
        }

        /// <summary>
        /// Bound to the map current at this call; because scans replace the map rather than edit
        /// it, a later scan does not change what this enumeration yields.
        /// </summary>
        public Enumerator GetEnumerator() // non-IEnumerable version
        {
            return new Enumerator(devices);
        }

        IEnumerator IEnumerable.GetEnumerator() // IEnumerable version
        {
            return new Enumerator(devices);
        }

        public Device this[string connectionPath]
        {
            get
            {
                if (devices.Contains(connectionPath))
                {
                    return (Device)(devices[connectionPath]);
                }
                else
                {
                    return null;
                }
            }
        }

        private void Connections_ConnectionAdded(object sender, EventArgs e)
        {
            DetectConnections();
        }

        private void Connections_ConnectionRemoved(object sender, EventArgs e)
        {
            DetectConnections();
        }

        private void device_BatteryLow(object sender, EventArgs e)
        {
            // sender is the Device that raised the event; its flag is set before BatteryLow is
            // raised, so handlers already read IsBatteryLow as true.
            Device device = (Device)sender;
            device.IsBatteryLow = true;
            OnBatteryLow(new BatteryLowEventArgs(device));
        }

        /// <summary>
        /// A port counts as a device only when it connects and answers the acknowledge command; any
        /// failure returns null, so the port is tried again on the next scan.
        /// </summary>
        private Device AddDevice(ConnectionBase connection)
        {
            try
            {
                connection.Connect();
                // Every port, HID or serial, must answer the acknowledge command before a Device
                // is built on it.
                connection.ExecuteCommand(Protocol.AskAcknowledge());
                Device device = new Device(connection);
                // Detached again in RemoveDevice; a new EventHandler over the same method and
                // target compares equal, so that removal matches this subscription.
                device.BatteryLow += new EventHandler(device_BatteryLow);
                return device;
            }
            catch
            {
                // Any failure, including one from the Device constructor, disconnects the port, so
                // a port kept out of the map is not left open.
                connection.Disconnect();
                return null;
            }
        }

        private void RemoveDevice(string connectionPath)
        {
            Device device = (Device)devices[connectionPath];
            device.BatteryLow -= new EventHandler(device_BatteryLow);
            device.Close();
            ((ConnectionBase)connections[connectionPath]).Disconnect();
        }

        /// <summary>
        /// The ports present now: HID devices of the Valnenix vendor ID that are neither licence
        /// dongles nor card-only readers (the type the serial number gives), and the ports of
        /// Settings.UseSerialPort (separated by commas) that the system lists.
        /// </summary>
        private Dictionary<string, ConnectionBase> GetConnections()
        {
            Dictionary<string, ConnectionBase> result = new Dictionary<string, ConnectionBase>();
            foreach (string devicePath in ObveRix.Utilities.Hid.GetDevices(VendorID))
            {
                // Each HID path is typed by its serial-number string; digiDongle, digicard and
                // digicard2 are skipped and every other type, Unsupported included, becomes a HID
                // connection, so a digifob is listed here as well as in CardReaders.
                switch (DeviceIdentity.GetDeviceType(ObveRix.Utilities.Hid.SerialNumberString(devicePath)))
                {
                    case DeviceTypes.digiDongle:
                    case DeviceTypes.digicard:
                    case DeviceTypes.digicard2:
                        break;
                    default:
                        result[devicePath] = new HIDConnection(devicePath);
                        break;
                }
            }
            // Example: with UseSerialPort "COM3, COM4," and the system listing COM1 and COM3, the
            // split gives "COM3" and " COM4"; after trimming only COM3 is listed, so only it is
            // added, under the trimmed key.
            string useSerialPort = DeviceManager.Settings.UseSerialPort;
            if (!string.IsNullOrEmpty(useSerialPort))
            {
                // The system port list is read once per scan, so a port that appears later is only
                // picked up by the next scan.
                string[] portNames = SerialPort.GetPortNames();
                foreach (string portName in useSerialPort.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (Array.IndexOf(portNames, portName.Trim()) >= 0)
                        result[portName.Trim()] = new SerialConnection(portName.Trim());
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a fresh map from the ports present now: known devices are kept, new ones probed,
        /// and missing ones closed. Events are raised after the maps are swapped.
        /// </summary>
        private void DetectConnections()
        {
            // The flag is tested and set under the lock, so a second caller returns at once
            // without scanning; finally clears it even when a probe or a handler throws.
            lock (detectLock)
            {
                if (inDetectConnections) { return; }
                inDetectConnections = true;
            }
            try
            {
                HybridDictionary newDevices = new HybridDictionary();
                HybridDictionary newConnections = new HybridDictionary();
                List<Action> eventList = new List<Action>();
                // GetConnections makes a new ConnectionBase for every port each time; for a known
                // path it goes unused and the existing device and connection carry over.
                foreach (KeyValuePair<string, ConnectionBase> connection in GetConnections())
                {
                    if (devices.Contains(connection.Key))
                    {
                        newDevices.Add(connection.Key, devices[connection.Key]);
                        newConnections.Add(connection.Key, connections[connection.Key]);
                    }
                    else
                    {
                        // A port that fails the probe stays out of both maps and raises no event,
                        // so the next scan probes it again.
                        Device device = AddDevice(connection.Value);
                        if (device != null)
                        {
                            newDevices.Add(connection.Key, device);
                            newConnections.Add(connection.Key, connection.Value);
                            eventList.Add(() => { OnDeviceConnected(new DeviceConnectionEventArgs(device)); });
                        }
                    }
                }
                // Walks the old map, which RemoveDevice does not change; each lambda captures its
                // own device variable, so every queued Disconnected event names the right device.
                foreach (string connectionPath in devices.Keys)
                {
                    if (!newDevices.Contains(connectionPath))
                    {
                        Device device = (Device)devices[connectionPath];
                        eventList.Add(() => { OnDeviceDisconnected(new DeviceConnectionEventArgs(device)); });
                        RemoveDevice(connectionPath);
                    }
                }
                // Worked case: known X and Y, present Y and Z with Z answering. The new map is {Y,
                // Z}; X is already closed, and after the swap the events run as Z connected, then
                // X disconnected, with Count and the indexer already showing the new set.
                devices = newDevices;
                connections = newConnections;
                foreach (Action action in eventList)
                {
                    action();
                }
            }
            finally
            {
                inDetectConnections = false;
            }
        }

        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private Device current;
            private HybridDictionary collection;
            private string[] keys;

            internal Enumerator(HybridDictionary collection)
            {
                index = -1;
                this.collection = collection;
                keys = new string[collection.Keys.Count];
                collection.Keys.CopyTo(keys, 0);
            }

            public Device Current
            {
                get
                {
                    // Throws while index is -1, that is before the first MoveNext and after Reset.
                    if (index == -1 || index > collection.Count)
                        throw (new IndexOutOfRangeException("Enumerator not started."));
                    return current;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public bool MoveNext()
            {
                // For three devices MoveNext returns true three times, then false with index set
                // to 3; for an empty map the first call returns false.
                if (index < collection.Count - 1)
                {
                    index++;
                    current = (Device)collection[keys[index]];
                    return true;
                }
                index = collection.Count;
                return false;
            }

            public void Reset()
            {
                index = -1;
                current = null;
            }
        }
    }
}
