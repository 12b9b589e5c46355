/*
 * LicenceDongle wraps one HID connection and passes its DataReceived and DataSent events on as its
 * own. It reads or writes up to eight licences, which the dongle stores as four pages each.
 * LicenceDongles keeps these dongles in a dictionary keyed by connection path. It rescans HID
 * devices once, one second after construction, and again on each Connections.ConnectionAdded or
 * ConnectionRemoved. A rescan builds a new dictionary, reusing known dongles, probing new paths
 * with AskAcknowledge and closing those that vanished, then swaps it in and only then raises the
 * queued events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;

namespace Valnenix.digiDevice
{
    public class LicenceDongle
    {
        private ConnectionBase connection;

        public event DataEventHandler DataReceived;

        protected virtual void OnDataReceived(DataEventArgs e)
        {
            DataEventHandler eh = DataReceived;
            if (eh != null) eh(this, e);
        }

        public event DataEventHandler DataSent;

        protected virtual void OnDataSent(DataEventArgs e)
        {
            DataEventHandler eh = DataSent;
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// The serial number is read once from the connection path and cached, so FindDongle can
        /// compare it without talking to the device.
        /// </summary>
        internal LicenceDongle(ConnectionBase connection)
        {
            this.connection = connection;
            SerialNumber = ObveRix.Utilities.Hid.SerialNumberString(connection.ConnectionPath);
            connection.DataReceived += new DataEventHandler(connection_DataReceived);
            connection.DataSent += new DataEventHandler(connection_DataSent);
        }

        ~LicenceDongle()
        {
            Close();
        }

        /// <summary>
        /// Removing a newly created delegate works because delegate equality compares target and
        /// method. After Close the connection is null, so ConnectionPath, Licences, Reboot and
        /// GetSignedSerialNumber throw NullReferenceException; a second Close does nothing.
        /// </summary>
        internal void Close()
        {
            if (connection != null)
            {
                connection.DataReceived -= new DataEventHandler(connection_DataReceived);
                connection.DataSent -= new DataEventHandler(connection_DataSent);
                connection = null;
            }
        }

        private void connection_DataReceived(object sender, DataEventArgs e)
        {
            OnDataReceived(e);
        }

        private void connection_DataSent(object sender, DataEventArgs e)
        {
            OnDataSent(e);
        }

        public string ConnectionPath
        {
            get
            {
                return connection.ConnectionPath;
            }
        }

        public string SerialNumber
        {
            get;
            private set;
        }

        public Licences Licences
        {
            // Each get sends up to 32 page reads: slots 0 to 7, pages 0 to 3. A slot whose page 0
            // starts with 0 counts as empty and is skipped without reading its other pages.
            // Otherwise all four pages are joined and parsed as one Licence, so the result holds
            // only non-empty slots, in slot order.
            get
            {
                Licences licences = new Licences();
                for (byte i = 0; i < 8; i++)
                {
                    Valnenix.System.ByteArray licenceData = new Valnenix.System.ByteArray(0);
                    for (byte j = 0; j < 4; j++)
                    {
                        byte[] page = connection.ExecuteCommand(Protocol.LicenceReadPage(i, j));
                        if ((j == 0) && (page[0] == 0))
                        {
                            break;
                        }
                        licenceData.Append(page);
                    }
                    if (licenceData.Length > 0)
                    {
                        licences.Add(new Licence(licenceData.ToBytes()));
                    }
                }
                return licences;
            }
            // Each licence is written into a 1024-byte buffer and sent as four 256-byte pages,
            // page j taken from offset j * 256. The slots after the last licence, up to slot 7,
            // are overwritten with pages built by ByteArray(0, 256). For three licences, slots 0
            // to 2 get data and slots 3 to 7 get those pages, 32 page writes in all.
            set
            {
                byte licceNumber = 0;
                foreach (Licence licence in value)
                {
                    Valnenix.System.ByteArray licenceData = new Valnenix.System.ByteArray(1024);
                    licenceData.SetRange(0, licence.ToBytes());
                    for (byte j = 0; j < 4; j++)
                    {
                        connection.ExecuteCommand(Protocol.LicenceWritePage(licceNumber, j, licenceData.Subbyte(j * 256, 256)));
                    }
                    licceNumber++;
                }
                for (; licceNumber < 8; licceNumber++)
                {
                    for (byte j = 0; j < 4; j++)
                    {
                        connection.ExecuteCommand(Protocol.LicenceWritePage(licceNumber, j, new Valnenix.System.ByteArray(0, 256).ToBytes()));
                    }
                }
            }
        }

        /// <summary>
        /// Only the local side is disconnected. The dongle stays in LicenceDongles until a rescan,
        /// such as the one on ConnectionRemoved, drops it.
        /// </summary>
        public void Reboot()
        {
            connection.ExecuteCommand(Protocol.Reboot());
            connection.Disconnect();
        }

        public byte[] GetSignedSerialNumber(byte[] data)
        {
            return connection.ExecuteCommand(Protocol.GetSignedSerialNumber(data));
        }
    }

    public class LicenceDongles : IEnumerable
    {
        private HybridDictionary licenceDongles = new HybridDictionary();
        /// <summary>
        /// Static, so it is shared by all instances. A rescan requested while one is running
        /// returns at once, and the finally block clears the flag even when a scan fails.
        /// </summary>
        private static bool inDetectConnections = false;

        public event LicenceDongleConnectionEventHandler LicenceDongleConnected;

        protected virtual void OnLicenceDongleConnected(LicenceDongleConnectionEventArgs e)
        {
            LicenceDongleConnectionEventHandler eh = LicenceDongleConnected;
            if (eh != null) eh(this, e);
        }

        public event LicenceDongleConnectionEventHandler LicenceDongleDisconnected;

        protected virtual void OnLicenceDongleDisconnected(LicenceDongleConnectionEventArgs e)
        {
            LicenceDongleConnectionEventHandler eh = LicenceDongleDisconnected;
            if (eh != null) eh(this, e);
        }

        internal LicenceDongles()
        {
            Connections.ConnectionAdded += Connections_ConnectionAdded;
            Connections.ConnectionRemoved += Connections_ConnectionRemoved;
            Timer timer = null;
            timer = new Timer((object state) =>
            {
                timer.Dispose();
                DetectConnections();
            });
            timer.Change(1000, Timeout.Infinite);
        }

        ~LicenceDongles()
        {
            Close();
        }

        internal void Close()
        {
            Connections.ConnectionAdded -= Connections_ConnectionAdded;
            Connections.ConnectionRemoved -= Connections_ConnectionRemoved;
        }

        public int Count
        {
            get
            {
                return licenceDongles.Count;
            }
        }

        /// <summary>
        /// Searches the current dongles in order and returns the first with an equal serial number,
        /// or null if none matches.
        /// </summary>
        public LicenceDongle FindDongle(string serialNumber)
        {
            foreach (LicenceDongle licenceDongle in licenceDongles.Values)
            {
                if (licenceDongle.SerialNumber == serialNumber)
                {
                    return licenceDongle;
                }
            }
            return null;
        }

        public Enumerator GetEnumerator() // non-IEnumerable version
        {
            return new Enumerator(licenceDongles);
        }

        IEnumerator IEnumerable.GetEnumerator() // IEnumerable version
        {
            return new Enumerator(licenceDongles);
        }

        public LicenceDongle this[string connectionPath]
        {
            get
            {
                if (licenceDongles.Contains(connectionPath))
                {
                    return (LicenceDongle)(licenceDongles[connectionPath]);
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

        /// <summary>
        /// Connects, asks for an acknowledge and reads the serial number. Any exception along the
        /// way yields null, so the path is left out and tried again on the next rescan.
        /// </summary>
        private LicenceDongle AddLicenceDongle(string connectionPath)
        {
            ConnectionBase connection = new HIDConnection(connectionPath);
            try
            {
                connection.Connect();
                connection.ExecuteCommand(Protocol.AskAcknowledge());
                LicenceDongle licenceDongle = new LicenceDongle(connection);
                string sn = licenceDongle.SerialNumber;
                return licenceDongle;
            }
            catch
            {
                return null;
            }
        }

        private void DetectConnections()
        {
            if (inDetectConnections) { return; }
            try
            {
                inDetectConnections = true;
                HybridDictionary newDongleList = new HybridDictionary();
                List<Action> eventList = new List<Action>();
                // Hid.GetDevices receives two identifiers parsed from hexadecimal text with
                // Convert.ToUInt16(..., 16).
                string[] LicenceDonglePorts = ObveRix.Utilities.Hid.GetDevices(Convert.ToUInt16("266b", 16), new ushort[] { Convert.ToUInt16("0e00", 16) });
                foreach (string licenceDonglePort in LicenceDonglePorts)
                {
                    // Skips a path that is listed twice, so Add does not throw on a duplicate key.
                    if (!newDongleList.Contains(licenceDonglePort))
                    {
                        if (licenceDongles.Contains(licenceDonglePort))
                        {
                            newDongleList.Add(licenceDonglePort, licenceDongles[licenceDonglePort]);
                        }
                        else
                        {
                            LicenceDongle licenceDongle = AddLicenceDongle(licenceDonglePort);
                            if (licenceDongle != null)
                            {
                                newDongleList.Add(licenceDonglePort, licenceDongle);
                                eventList.Add(() => { OnLicenceDongleConnected(new LicenceDongleConnectionEventArgs(licenceDongle)); });
                            }
                        }
                    }
                }
                // Dongles that disappeared are closed before the queued events run, so
                // Disconnected handlers receive a dongle whose connection is already released.
                foreach (LicenceDongle licenceDongle in licenceDongles.Values)
                {
                    if (!newDongleList.Contains(licenceDongle.ConnectionPath))
                    {
                        eventList.Add(() => { OnLicenceDongleDisconnected(new LicenceDongleConnectionEventArgs(licenceDongle)); });
                        licenceDongle.Close();
                    }
                }
                // The events run after the swap, so handlers that query Count, the indexer or
                // FindDongle see the new state. Any enumerator created earlier keeps walking the
                // old dictionary.
                licenceDongles = newDongleList;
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
            private LicenceDongle current;
            private HybridDictionary collection;
            private string[] keys;

            /// <summary>
            /// Copies the keys now and bounds MoveNext by the dictionary's Count. It looks entries
            /// up through this key copy, so a later rescan that replaces the dictionary does not
            /// affect it.
            /// </summary>
            internal Enumerator(HybridDictionary collection)
            {
                index = -1;
                this.collection = collection;
                keys = new string[collection.Keys.Count];
                collection.Keys.CopyTo(keys, 0);
            }

            public LicenceDongle Current
            {
                get
                {
                    // Kein aktuelles Element vorhanden, da MoveNext noch nicht aufgerufen oder die Enumeration abgeschlossen wurde.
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
                if (index < collection.Count - 1)
                {
                    index++;
                    current = (LicenceDongle)collection[keys[index]];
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
