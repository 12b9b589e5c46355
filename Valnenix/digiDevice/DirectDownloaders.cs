/*
 * Watches for Bluetooth serial ports whose device description matches a fixed pattern, and turns
 * each one into a DirectDownloader once the device reports an identity. A scan runs once, one
 * second after construction, and again on each Connections.ConnectionAdded. Each scan starts one
 * BackgroundWorker per port that is not yet in connections. The worker connects with retries,
 * waits for the identity, stores the downloader and raises DirectDownloaderConnected. On
 * ConnectionLost both tables drop the path, DirectDownloaderDisconnected is raised and a new scan
 * follows; syncRoot guards changes to both tables, and Close stops the workers.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using Timer = System.Threading.Timer;

namespace Valnenix.digiDevice
{
    public class DirectDownloaders : IEnumerable
    {
        /// <summary>
        /// Maps connection path to the BackgroundWorker serving it. The key stays from
        /// AddConnection until ConnectionLost, and its presence keeps DetectConnections from
        /// starting a second worker for that port.
        /// </summary>
        private HybridDictionary connections = new HybridDictionary();
        /// <summary>
        /// Holds only downloaders that reported an identity, so Count, the indexer and enumeration
        /// never show ports that are still connecting.
        /// </summary>
        private HybridDictionary downloaders = new HybridDictionary();
        private readonly object syncRoot = new object();
        /// <summary>
        /// Static, so one scan runs at a time across all instances, and a request made during a
        /// scan returns at once instead of waiting.
        /// </summary>
        private static readonly object detectLock = new object();
        private static bool inDetectConnections = false;
        /// <summary>
        /// Once Close sets this, the connect retries and the identity wait in each worker stop, so
        /// the worker can reach its cancellation check.
        /// </summary>
        private bool closing = false;


        /// <summary>
        /// The timer variable exists before the callback runs, so the callback can dispose it. With
        /// a period of Timeout.Infinite the scan runs once, about 1000 ms later, on a thread-pool
        /// thread.
        /// </summary>
        internal DirectDownloaders()
        {
            Connections.ConnectionAdded += Connections_ConnectionAdded;
            Timer timer = null;
            timer = new Timer((object state) =>
            {
                timer.Dispose();
                DetectConnections();
            });
            timer.Change(1000, Timeout.Infinite);
        }

        ~DirectDownloaders()
        {
            Close();
        }

        /// <summary>
        /// closing is set before CancelAsync because a worker checks CancellationPending only at
        /// the top of its outer loop. While a worker is busy, Application.DoEvents keeps UI
        /// messages flowing. Any exception ends the loop, and the remaining workers are then not
        /// waited for.
        /// </summary>
        internal void Close()
        {
            closing = true;
            Connections.ConnectionAdded -= Connections_ConnectionAdded;
            try
            {
                foreach (BackgroundWorker backgroundWorker in connections.Values)
                {
                    backgroundWorker.CancelAsync();
                    while (backgroundWorker.IsBusy)
                    {
                        Application.DoEvents();
                        Thread.Sleep(1);
                    }
                }
            }
            catch
            {
            }
        }

        public int Count
        {
            get
            {
                return downloaders.Count;
            }
        }

        public Enumerator GetEnumerator() // non-IEnumerable version
        {
            return new Enumerator(downloaders);
        }

        IEnumerator IEnumerable.GetEnumerator() // IEnumerable version
        {
            return new Enumerator(downloaders);
        }

        /// <summary>
        /// Returns null both for an unknown path and for a port whose worker has not yet seen an
        /// identity.
        /// </summary>
        public DirectDownloader this[string connectionPath]
        {
            get
            {
                if (downloaders.Contains(connectionPath))
                {
                    return (DirectDownloader)(downloaders[connectionPath]);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread, one per port, so the UI culture is set first. Each outer pass
        /// connects, builds a DirectDownloader and polls Identity every 100 ms. Once the downloader
        /// is registered the method returns, and from then on only ConnectionLost drives
        /// reconnection. If closing is set, the inner loops fall through, the connection is dropped
        /// and the next pass marks the work cancelled.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = DeviceManager.Settings.Language;
            BackgroundWorker asyncWorker = (BackgroundWorker)sender;
            BluetoothConnection connection = (BluetoothConnection)e.Argument;
            while (true)
            {
                if (asyncWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                while (!closing)
                {
                    try
                    {
                        connection.Connect();
                        break;
                    }
                    catch
                    {
                        Thread.Sleep(1000);  // Erneuter Versuch nach 1 Sek.
                    }
                }
                DirectDownloader downloader = new DirectDownloader(connection);
                while (!closing)
                {
                    if (downloader.Identity != null)
                    {
                        lock (syncRoot)
                        {
                            // HybridDictionary.Add throws on a duplicate key. The ConnectionLost
                            // handler removes the path, so a port that reconnects through a new
                            // worker can be added again.
                            downloaders.Add(downloader.ConnectionPath, downloader);
                        }
                        OnDirectDownloaderConnected(new DirectDownloaderConnectionEventArgs(downloader));
                        // Removing the path from connections is what lets the DetectConnections
                        // call, made 500 ms after disconnecting, start a fresh worker for this
                        // port.
                        downloader.ConnectionLost += delegate (object o, EventArgs ea)
                        {
                            lock (syncRoot)
                            {
                                downloaders.Remove(downloader.ConnectionPath);
                                connections.Remove(downloader.ConnectionPath);
                            }
                            connection.Disconnect();
                            OnDirectDownloaderDisconnected(new DirectDownloaderConnectionEventArgs(downloader));
                            Thread.Sleep(500);
                            DetectConnections();
                        };
                        return;
                    }
                    Thread.Sleep(100);
                }
                connection.Disconnect();
            }
        }

        private void Connections_ConnectionAdded(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = DeviceManager.Settings.Language;
            DetectConnections();
        }


        private void AddConnection(string connectionPath)
        {
            BluetoothConnection bluetoothConnection = new BluetoothConnection(connectionPath);
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerAsync(bluetoothConnection);
            lock (syncRoot)
            {
                connections.Add(connectionPath, backgroundWorker);
            }
        }

        /// <summary>
        /// Ports already in connections are skipped, whether identified or not. Clearing the flag
        /// in finally keeps a failed scan from blocking later ones.
        /// </summary>
        private void DetectConnections()
        {
            lock (detectLock)
            {
                if (inDetectConnections) { return; }
                inDetectConnections = true;
            }
            try
            {
                string[] btPorts = BluetoothPortList("Serial over Bluetooth", "BTHENUM", @"^DIGIBLU_[0-9]*");
                foreach (string btPort in btPorts)
                {
                    if (!connections.Contains(btPort))
                    {
                        AddConnection(btPort);
                    }
                }
            }
            finally
            {
                inDetectConnections = false;
            }
        }

        /// <summary>
        /// Returns the PortName of each interface whose DeviceDescription matches the regex. With
        /// the pattern used, "DIGIBLU_12" matches but "X DIGIBLU_1" does not, because only the
        /// start is anchored. Any exception yields an empty array, which looks the same as finding
        /// no ports.
        /// </summary>
        private string[] BluetoothPortList(string description, string deviceId, string name)
        {
            try
            {
                ObveRix.Utilities.DeviceInterfaceSearcher searcher = new ObveRix.Utilities.DeviceInterfaceSearcher(description, deviceId);
                ObveRix.Utilities.DeviceInterfaceCollection devices = searcher.Get();
                List<string> bluetoothPortList = new List<string>();
                foreach (ObveRix.Utilities.DeviceInterfacePath di in devices)
                {
                    if (Regex.IsMatch(di.DeviceDescription, name))
                    {
                        bluetoothPortList.Add(di.PortName);
                    }
                }
                return bluetoothPortList.ToArray();
            }
            catch
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Raised on the worker thread that found the identity, so Windows Forms handlers must
        /// marshal to their controls.
        /// </summary>
        public event DirectDownloaderConnectionEventHandler DirectDownloaderConnected;
        protected virtual void OnDirectDownloaderConnected(DirectDownloaderConnectionEventArgs e)
        {
            DirectDownloaderConnected?.Invoke(this, e);
        }
        public event DirectDownloaderConnectionEventHandler DirectDownloaderDisconnected;
        protected virtual void OnDirectDownloaderDisconnected(DirectDownloaderConnectionEventArgs e)
        {
            DirectDownloaderDisconnected?.Invoke(this, e);
        }

        /// <summary>
        /// Copies the keys when created and looks each value up as it moves. A path removed in the
        /// meantime gives null from the dictionary indexer, so Current can be null.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private DirectDownloader current;
            private HybridDictionary collection;
            private string[] keys;

            internal Enumerator(HybridDictionary collection)
            {
                index = -1;
                this.collection = collection;
                keys = new string[collection.Keys.Count];
                collection.Keys.CopyTo(keys, 0);
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public DirectDownloader Current
            {
                get
                {
                    // Kein aktuelles Element vorhanden, da MoveNext noch nicht aufgerufen oder die Enumeration abgeschlossen wurde.
                    if (index == -1 || index > collection.Count)
                        throw (new IndexOutOfRangeException("Enumerator not started."));
                    return current;
                }
            }

            /// <summary>
            /// After the last key the index is parked at keys.Length, so later calls return false
            /// until Reset.
            /// </summary>
            public bool MoveNext()
            {
                if (index < keys.Length - 1)
                {
                    index++;
                    current = (DirectDownloader)collection[keys[index]];
                    return true;
                }
                index = keys.Length;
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
