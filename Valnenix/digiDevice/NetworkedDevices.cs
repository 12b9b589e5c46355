/*
 * Keeps one background worker per device address, which opens a TCP connection on a fixed port and
 * wraps it in a NetworkedDevice. The worker then watches the device's last activity until it has
 * been idle past the configured timeout, drops it and connects again. AddConnection starts a
 * worker; RemoveConnection cancels it, waits for it to stop, then closes and removes the device.
 * Connected is raised once a device reports its identity, and Disconnected when a device is
 * dropped. A static timer shared by all instances deletes old .tmp files from a temp folder that
 * is also handed to each device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ObveRix.Utilities;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Valnenix network-equiped devices.
    /// </summary>
    public class NetworkedDevices
    {
        #region Inheritance

        // CONSTANTS
        private const int portNumber = 4616;
        // VARIABLES
        private Dictionary<IPAddress, BackgroundWorker> connections = new Dictionary<IPAddress, BackgroundWorker>();
        /// <summary>
        /// Written by worker threads and by callers, so each access is under a lock on this
        /// dictionary; an address is here only while a socket is connected, while connections holds
        /// it from AddConnection until RemoveConnection.
        /// </summary>
        private Dictionary<IPAddress, NetworkedDevice> devices = new Dictionary<IPAddress, NetworkedDevice>();

        /// <summary>
        /// Set by the static constructor before the timer is created; read by CleanTempFiles and by
        /// each new NetworkedDevice.
        /// </summary>
        private static string workingDirectory;
        
        /// <summary>
        /// Holding the timer in a static field keeps it referenced for the life of the type so it
        /// keeps firing.
        /// </summary>
        private static global::System.Threading.Timer timer;


        // EVENTS
        #region <EVENTS>

        /// <summary>
        /// Occurs when a networked device is connected.
        /// </summary>
        public event NetworkedDeviceConnectionEventHandler NetworkedDeviceConnected;
        /// <summary>
        /// Occurs when a networked device is disconnected.
        /// </summary>
        public event NetworkedDeviceConnectionEventHandler NetworkedDeviceDisconnected;

        /// <summary>
        /// Raises the NetworkedDeviceConnected event.
        /// </summary>
        /// <param name="e">A NetworkedDeviceConnectionEventArgs object containing the event arguments.</param>
        protected virtual void OnNetworkedDeviceConnected(NetworkedDeviceConnectionEventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot lead to a null call; handlers run on the calling thread,
            // which for timeouts is the worker thread.
            NetworkedDeviceConnectionEventHandler valnenixNetworkedDeviceConnected = NetworkedDeviceConnected;
            if (valnenixNetworkedDeviceConnected != null)
            {
                valnenixNetworkedDeviceConnected(this, e);
            }
        }
        /// <summary>
        /// Raises the NetworkedDeviceDisconnected event.
        /// </summary>
        /// <param name="e">A NetworkedDeviceConnectionEventArgs object containing the event arguments.</param>
        protected virtual void OnNetworkedDeviceDisconnected(NetworkedDeviceConnectionEventArgs e)
        {
            NetworkedDeviceConnectionEventHandler valnenixNetworkedDeviceDisconnected = NetworkedDeviceDisconnected;
            if (valnenixNetworkedDeviceDisconnected != null)
            {
                valnenixNetworkedDeviceDisconnected(this, e);
            }
        }

        #endregion

        // TOOLS
        static NetworkedDevices()
        {
            InitialiseWorkingDirectory();
            // First fires after 10 seconds, then every 10 seconds, on a thread-pool thread.
            timer = new global::System.Threading.Timer(CleanTempFiles, null, 10000, 10000);
        }
        ~NetworkedDevices()
        {
            this.Close();
        }

        internal void Close()
        {
            if (this.connections == null)
            {
                return;
            }
            // Keys are copied because RemoveConnection removes entries during the loop, and
            // enumerating the live collection would throw.
            foreach (IPAddress ipAddress in connections.Keys.ToArray())
            {
                this.RemoveConnection(ipAddress);
            }
            // A second Close returns early, but the other members use this field unguarded, so
            // Close must be the last call.
            this.connections = null;
        }

        #endregion

        /// <summary>
        /// Attempts to connect to the specified device.
        /// </summary>
        /// <param name="ipAddress">IPAddress object containing the address of the device.</param>
        public void AddConnection(IPAddress ipAddress)
        {
            // A duplicate address is ignored, so each address has at most one worker.
            if (!this.connections.ContainsKey(ipAddress))
            {
                BackgroundWorker connection = new BackgroundWorker();
                connection.WorkerSupportsCancellation = true;
                connection.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                connection.RunWorkerAsync(ipAddress);
                this.connections.Add(ipAddress, connection);
            }
        }
        /// <summary>
        /// Disconnects the specified device.
        /// </summary>
        /// <param name="ipAddress">IPAddress object containing the address of the device.</param>
        public void RemoveConnection(IPAddress ipAddress)
        {
            if (this.connections.ContainsKey(ipAddress))
            {
                BackgroundWorker connection = connections[ipAddress];

                // CancelAsync only sets a flag, which the worker sees within about 100 ms, or once
                // a blocking Connect returns. IsBusy clears only when completion is posted back
                // through the synchronisation context, so on a UI thread messages must be pumped
                // here or the loop would not end.
                connection.CancelAsync();
                while (connection.IsBusy)
                {
                    Application.DoEvents();
                    Thread.Sleep(1);
                }
                this.connections.Remove(ipAddress);

                lock (this.devices)
                {
                    // The worker may already have removed the device on timeout, or never
                    // connected, in which case no Disconnected event is raised here.
                    if (this.devices.ContainsKey(ipAddress))
                    {
                        NetworkedDevice device = devices[ipAddress];

                        device.Close();
                        // Removing with a new delegate works because delegates compare equal by
                        // target and method.
                        device.IdentityReceived -= new EventHandler(NetworkedDevice_IdentityReceived);
                        this.devices.Remove(ipAddress);

                        OnNetworkedDeviceDisconnected(new NetworkedDeviceConnectionEventArgs(device));
                    }
                }
            }
        }

        /// <summary>
        /// Gets a list of device IP addresses that are currently being connected to.
        /// </summary>
        /// <value>An array of IPAddress objects containing all devices that are being connected to.</value>
        public IPAddress[] Connections
        {
            get
            {
                return this.connections.Keys.ToArray();
            }
        }

        private static void InitialiseWorkingDirectory()
        {
            // The folder is named after the assembly under the user's temp path and created if
            // absent.
            string workingDirectory = Path.Combine(Path.GetTempPath(), ApplicationInfo.AssemblyName);
            if (!Directory.Exists(workingDirectory))
            {
                Directory.CreateDirectory(workingDirectory);
            }
            NetworkedDevices.workingDirectory = workingDirectory;
        }
        private static void CleanTempFiles(object state)
        {
            try
            {
                string[] files = Directory.GetFiles(workingDirectory, "*.tmp");
                for (int i = 0; i < files.Length; i++)
                {
                    // A file last written 73 hours ago is deleted and one written 71 hours ago is
                    // kept. The inner catch keeps one undeletable file from stopping the rest, and
                    // the outer catch keeps a failure from escaping the timer thread.
                    if (File.GetLastWriteTimeUtc(files[i]) < DateTime.UtcNow.AddHours(-72))
                    {
                        try
                        {
                            File.Delete(files[i]);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Worker threads take the configured language as their UI culture.
            Thread.CurrentThread.CurrentUICulture = DeviceManager.Settings.Language;

            BackgroundWorker worker = (BackgroundWorker)sender;
            IPAddress address = (IPAddress)e.Argument;

            // Starting at now lets the first attempt run at once; after a failure it is pushed 5
            // seconds ahead, so retries wait 5 seconds while cancellation is still polled every
            // 100 ms.
            DateTime tryUntil = DateTime.UtcNow;

            NetworkedDevice device = null;
        
            while (true)
            {
                // CONNECT TO THE TCP/IP SOCKET
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                while (true)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    try
                    {
                        if (tryUntil < DateTime.UtcNow)
                        {
                            TcpClient client = new TcpClient(address.AddressFamily);

                            // Connect blocks, so a pending cancellation is not seen until it
                            // returns or throws.
                            client.Connect(address, portNumber);

                            device = new NetworkedDevice(address, client, workingDirectory);
                            device.IdentityReceived += new EventHandler(NetworkedDevice_IdentityReceived);
                            lock (this.devices)
                            {
                                this.devices.Add(device.IPAddress, device);
                            }

                            // Leaves only the connect loop; device is non-null from here.
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        tryUntil = DateTime.UtcNow.AddMilliseconds(5000);
                    }
                    Thread.Sleep(100);
                }

                // WAIT TO TIMEOUT OR BE CANCELLED
                while (true)
                {
                    if (worker.CancellationPending)
                    {
                        // The device is left open and registered here; RemoveConnection closes and
                        // removes it after the worker stops.
                        e.Cancel = true;
                        return;
                    }

                    // With a timeout of 30 and last activity at 12:00:00, the device is dropped at
                    // the first check after 12:00:30, and the outer loop then reconnects at once.
                    if (device.LastActivity.AddSeconds(DeviceManager.Settings.NetworkedDeviceInactivityTimeout) < DateTime.UtcNow)
                    {
                        device.Close();
                        device.IdentityReceived -= new EventHandler(NetworkedDevice_IdentityReceived);
                        lock (this.devices)
                        {
                            this.devices.Remove(device.IPAddress);
                        }
                        OnNetworkedDeviceDisconnected(new NetworkedDeviceConnectionEventArgs(device));
                        break;
                    }

                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Connected fires only when the device reports its identity, not when the socket opens,
        /// and on whatever thread the device raises it.
        /// </summary>
        private void NetworkedDevice_IdentityReceived(object sender, EventArgs e)
        {
            OnNetworkedDeviceConnected(new NetworkedDeviceConnectionEventArgs((NetworkedDevice)sender));
        }
    }
}
