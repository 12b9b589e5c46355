/*
 * Keeps a map from connection path to CardReader for the card readers now present, and raises
 * CardReaderConnected and CardReaderDisconnected as that map changes. DetectConnections takes the
 * ports GetConnections lists, keeps readers already known, probes new ones through AddCardReader
 * and closes missing ones through RemoveCardReader, then swaps in new maps. The cardReaders and
 * connections maps hold the same keys and are replaced whole rather than edited, so an Enumerator
 * keeps walking the map it was given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The card readers connected to this computer: the Valnenix USB HID devices with a card slot
    /// (digicard, digicard2, digifob) and the PC/SC smart card readers. Scanned one second after
    /// construction and again on every connection notice.
    /// </summary>
    public class CardReaders : IEnumerable
    {
        /// <summary>
        /// Connection path to CardReader; connections holds, under the same path, the
        /// ConnectionBase that reader was built on, so the two are closed together.
        /// </summary>
        private HybridDictionary cardReaders = new HybridDictionary();
        private HybridDictionary connections = new HybridDictionary();
        /// <summary>
        /// Static, so every CardReaders instance shares one flag and one lock; a scan started while
        /// another runs returns at once instead of waiting.
        /// </summary>
        private static bool inDetectConnections = false;
        private static readonly object detectLock = new object();

        public event CardReaderConnectionEventHandler CardReaderConnected;

        protected virtual void OnCardReaderConnected(CardReaderConnectionEventArgs e)
        {
            CardReaderConnectionEventHandler eh = CardReaderConnected;
            if (eh != null) eh(this, e);
        }

        public event CardReaderConnectionEventHandler CardReaderDisconnected;

        protected virtual void OnCardReaderDisconnected(CardReaderConnectionEventArgs e)
        {
            CardReaderConnectionEventHandler eh = CardReaderDisconnected;
            if (eh != null) eh(this, e);
        }

        internal CardReaders()
        {
            Connections.ConnectionAdded += Connections_ConnectionAdded;
            Connections.ConnectionRemoved += Connections_ConnectionRemoved;
            // The timer disposes itself in its own callback, so it fires once, on a pool thread;
            // declaring it null first lets the lambda capture the variable.
            Timer timer = null;
            timer = new Timer((object state) =>
            {
                timer.Dispose();
                DetectConnections();
            });
            timer.Change(1000, Timeout.Infinite);
        }

        ~CardReaders()
        {
            Close();
        }

        /// <summary>
        /// Stops following connection notices and closes every card reader and its connection.
        /// </summary>
        internal void Close()
        {
            Connections.ConnectionAdded -= Connections_ConnectionAdded;
            Connections.ConnectionRemoved -= Connections_ConnectionRemoved;
            // Loops over a copy of the keys, then replaces both maps, so afterwards Count is 0 and
            // the indexer returns null.
            foreach (string connectionPath in new ArrayList(cardReaders.Keys))
            {
                RemoveCardReader(connectionPath);
            }
            cardReaders = new HybridDictionary();
            connections = new HybridDictionary();
        }

        public int Count
        {
            get
            {
                return cardReaders.Count;
            }
        }

        /// <summary>
        /// Both enumerators bind to the map current at the call; a later scan swaps in a new map
        /// and leaves an enumeration already made unchanged.
        /// </summary>
        public Enumerator GetEnumerator() // non-IEnumerable version
        {
            return new Enumerator(cardReaders);
        }

        IEnumerator IEnumerable.GetEnumerator() // IEnumerable version
        {
            return new Enumerator(cardReaders);
        }

        /// <summary>
        /// Returns null, not an exception, for a path that is not a current card reader.
        /// </summary>
        public CardReader this[string connectionPath]
        {
            get
            {
                if (cardReaders.Contains(connectionPath))
                {
                    return (CardReader)(cardReaders[connectionPath]);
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
        /// A HID port counts as a card reader only when it connects and answers the acknowledge
        /// command; a PC/SC reader only needs to be listed. Any failure returns null, so the port
        /// is tried again on the next scan.
        /// </summary>
        private CardReader AddCardReader(ConnectionBase connection)
        {
            try
            {
                connection.Connect();
                // Only a HID port is probed with the acknowledge command; for a PC/SC reader a
                // successful Connect is enough.
                if (connection is HIDConnection)
                    connection.ExecuteCommand(Protocol.AskAcknowledge());
                return new CardReader(connection);
            }
            catch
            {
                // Failures from Connect, the acknowledge or the CardReader constructor all land
                // here, and the port is disconnected before null is returned.
                connection.Disconnect();
                return null;
            }
        }

        /// <summary>
        /// Reads the old maps, so DetectConnections and Close call it before they replace them.
        /// </summary>
        private void RemoveCardReader(string connectionPath)
        {
            ((CardReader)cardReaders[connectionPath]).Close();
            ((ConnectionBase)connections[connectionPath]).Disconnect();
        }

        /// <summary>
        /// The ports present now: HID devices of the Valnenix vendor ID whose serial number gives a
        /// type with a card slot, and the readers PC/SC lists.
        /// </summary>
        private Dictionary<string, ConnectionBase> GetConnections()
        {
            Dictionary<string, ConnectionBase> result = new Dictionary<string, ConnectionBase>();
            // Each HID path is typed by the serial-number string it reports; only digicard,
            // digicard2 and digifob become connections, and other types, Unsupported included, are
            // left out.
            foreach (string devicePath in ObveRix.Utilities.Hid.GetDevices(Devices.VendorID))
            {
                switch (DeviceIdentity.GetDeviceType(ObveRix.Utilities.Hid.SerialNumberString(devicePath)))
                {
                    case DeviceTypes.digicard:
                    case DeviceTypes.digicard2:
                    case DeviceTypes.digifob:
                        result[devicePath] = new HIDConnection(devicePath);
                        break;
                }
            }
            foreach (string reader in ObveRix.Utilities.SmartCard.GetReaders())
            {
                result[reader] = new PCSCConnection(reader);
            }
            return result;
        }

        /// <summary>
        /// Builds a fresh map from the ports present now: known card readers are kept, new ones
        /// probed, and missing ones closed. Events are raised after the maps are swapped.
        /// </summary>
        private void DetectConnections()
        {
            // The flag is tested and set under detectLock so two threads cannot both start a scan;
            // the finally below clears it even when a probe or an event handler throws.
            lock (detectLock)
            {
                if (inDetectConnections) { return; }
                inDetectConnections = true;
            }
            try
            {
                HybridDictionary newCardReaders = new HybridDictionary();
                HybridDictionary newConnections = new HybridDictionary();
                List<Action> eventList = new List<Action>();
                // GetConnections makes a fresh ConnectionBase for every port on each scan; for a
                // known path it goes unused and the existing reader and connection carry over.
                foreach (KeyValuePair<string, ConnectionBase> connection in GetConnections())
                {
                    if (cardReaders.Contains(connection.Key))
                    {
                        newCardReaders.Add(connection.Key, cardReaders[connection.Key]);
                        newConnections.Add(connection.Key, connections[connection.Key]);
                    }
                    else
                    {
                        // Worked case: known A and B, present now A and C. A carries over, C is
                        // probed and, if it answers, gets a Connected event queued; B is missing,
                        // so below it is closed and a Disconnected event queued. Events then run
                        // as C connected, B disconnected.
                        CardReader cardReader = AddCardReader(connection.Value);
                        if (cardReader != null)
                        {
                            newCardReaders.Add(connection.Key, cardReader);
                            newConnections.Add(connection.Key, connection.Value);
                            eventList.Add(() => { OnCardReaderConnected(new CardReaderConnectionEventArgs(cardReader)); });
                        }
                    }
                }
                foreach (string connectionPath in cardReaders.Keys)
                {
                    if (!newCardReaders.Contains(connectionPath))
                    {
                        CardReader cardReader = (CardReader)cardReaders[connectionPath];
                        eventList.Add(() => { OnCardReaderDisconnected(new CardReaderConnectionEventArgs(cardReader)); });
                        RemoveCardReader(connectionPath);
                    }
                }
                // The swap comes before the events, so a handler reading Count or the indexer sees
                // the new set of readers.
                cardReaders = newCardReaders;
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

        /// <summary>
        /// Walks a HybridDictionary through a copy of its keys taken at construction, looking each
        /// value up by key as it advances.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private CardReader current;
            private HybridDictionary collection;
            private string[] keys;

            internal Enumerator(HybridDictionary collection)
            {
                index = -1;
                this.collection = collection;
                keys = new string[collection.Keys.Count];
                collection.Keys.CopyTo(keys, 0);
            }

            public CardReader Current
            {
                get
                {
                    // index is -1 before the first MoveNext and after Reset, so Current throws
                    // until MoveNext has run.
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
                // For two readers MoveNext gives true, true, then false with index left at 2; for
                // an empty map it returns false at once.
                if (index < collection.Count - 1)
                {
                    index++;
                    current = (CardReader)collection[keys[index]];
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
