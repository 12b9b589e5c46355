/*
 * Runs as a Windows service that accepts TCP connections from devices and tools. Each incoming
 * frame is assembled byte by byte into a SocketState, checked, and dispatched on its instruction
 * byte to handlers that update DataStorage and reply. A UDP responder answers lookups for company
 * cards held by this server. Two background workers close stale sockets and send keep-alive
 * commands to company card tools once a second. Commands to a card are relayed through
 * ExecuteCommand, which reuses the same receive chain and waits until ProcessReply marks the
 * answer complete. OnStart must load storage and bind sockets before starting the threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using Valnenix.digiDevice;
using Valnenix.digiDevice.Files;
using Valnenix.Files;
using Valnenix.System;
using ObveRix;
using ObveRix.Cryptography;
using ObveRix.Utilities;
using digiCentral.DataStore;
using ApplicationException = ObveRix.ApplicationException;

namespace digiCentral
{
    public partial class Service : ServiceBase
    {
        #region Fields
        /// <summary>
        /// TCP listener for device connections. Stopping it during shutdown completes the pending
        /// accept, so BeginAcceptSocket can see cancel and exit.
        /// </summary>
        private TcpListener listener;
        /// <summary>
        /// UDP socket bound to BroadcastPortNumber. Closing it ends the pending receive in
        /// BeginBroadcastResponse.
        /// </summary>
        private Socket broadcast;
        /// <summary>
        /// Per-run temporary folder that holds upload temp files and split-transfer files. It is
        /// emptied at each start and swept by CleanTempFiles.
        /// </summary>
        private string workingDirectory;
        private BackgroundWorker workerDisconnections;
        private BackgroundWorker workerCompanyCards;
        private System.Threading.Timer timer;
        private Thread threadListener;
        private Thread threadBroadcast;
        /// <summary>
        /// Shutdown flag set by TerminateListener. The accept loop, the broadcast loop and both of
        /// their callbacks test it.
        /// </summary>
        private bool cancel;
        /// <summary>
        /// Service start time, returned by connections command 0x02.
        /// </summary>
        private TimeReal startTime = DateTime.UtcNow;
        /// <summary>
        /// Reset before each accept and set in AcceptCallback's finally block, so the listener
        /// thread keeps exactly one accept outstanding.
        /// </summary>
        private ManualResetEvent clientConnected = new ManualResetEvent(false);
        private ManualResetEvent broadcastConnected = new ManualResetEvent(false);
        /// <summary>
        /// Live sockets of authorised company card tools, added by card instruction 0x44 and pruned
        /// by CloseCompanyCardSockets.
        /// </summary>
        private CompanyCardSocketStates companyCardSockets = new CompanyCardSocketStates();
        /// <summary>
        /// Every accepted connection plus outgoing shared-card connections. Additions and removals
        /// take a lock on this list.
        /// </summary>
        private List<SocketState> socketStates = new List<SocketState>();
        /// <summary>
        /// Hooks supplied by DataStorage for startup lines, readiness, exceptions and acknowledge
        /// requests.
        /// </summary>
        private ApplicationBase application;
        #endregion

        #region .. enum FileTransferDirection ..
        /// <summary>
        /// The enum name is formatted into split-transfer file names such as
        /// "AB123456_Upload_0000001F.tmp". Renaming a member changes which files are found.
        /// </summary>
        private enum FileTransferDirection
        {
            Upload = 0,
            Download = 1
        }
        #endregion

        #region Construction
        /// <summary>
        /// ApplicationSettings also constructs a Service to read its ServiceName, so anything added
        /// here runs during settings initialisation too.
        /// </summary>
        public Service()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        #region .. ServiceBase Overrides ..
        /// <summary>
        /// Startup order: logging first, then a clean working folder, then storage. The service
        /// waits for storage to be ready before it binds sockets, logs the effective settings and
        /// starts workers and threads.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Sets the UI culture so resource strings in the log use the configured language.
            // OnStop and OnShutdown repeat this on their own threads.
            System.Threading.Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;
            InitialiseLogging();
            InitialiseWorkingDirectory();
            // DataStorage.Load must run before Application is read, because application is used by
            // every exception hook below.
            DataStorage.Load();
            application = DataStorage.Application;
            try
            {
                // A failure while writing the startup lines is reported and logged but does not
                // stop the start.
                foreach (string line in application.StartupLogLines())
                    Log.WriteLine(line);
            }
            catch (Exception error)
            {
                OnException(new ExceptionEventArgs(error));
                Log.WriteException(error);
            }
            // Polls once a second with no upper limit, so OnStart does not return until storage
            // reports ready.
            while (true)
            {
                if (application.IsReady())
                    break;
                Thread.Sleep(1000);
            }
            Log.WriteLine(Properties.Resources.DataStoreReady);
            // Sockets are created and bound here, but their threads only start at the end of
            // OnStart, after cancel has been cleared.
            InitialiseListeners();
            InitialiseBroadcastResponder();
            Log.WriteLine(string.Format(Properties.Resources.InactivityTimeout, Properties.ApplicationSettings.Default.InactivityTimeout));
            Log.WriteLine(string.Format(Properties.Resources.FirstCommandTimeout, Properties.ApplicationSettings.Default.FirstCommandTimeout));
            Log.WriteLine(string.Format(Properties.Resources.ProbeByteLimit, Properties.ApplicationSettings.Default.ProbeByteLimit));
            Log.WriteLine(string.Format(Properties.Resources.AuthenticationPoll, Properties.ApplicationSettings.Default.digiCentralAuthenticationPoll));
            Log.WriteLine(string.Format(Properties.Resources.AuthenticationTimeout, Properties.ApplicationSettings.Default.digiCentralAuthenticationTimeout));
            Log.WriteLine(string.Format(Properties.Resources.AuthenticationInactivityTimeout, Properties.ApplicationSettings.Default.digiCentralAuthenticationInactivityTimeout));
            // Logs each log filter and blacklisted subnet so the active restrictions appear at
            // every start.
            foreach (string filter in Properties.ApplicationSettings.Default.LogFilter)
                Log.WriteLine(string.Format(Properties.Resources.LogFilter, filter));
            foreach (Properties.IPSubnet ipSubnet in Properties.ApplicationSettings.Default.Blacklist)
                Log.WriteLine(string.Format(Properties.Resources.Blacklisting, ipSubnet.Mask));
            // Start a thread that will perform work for handling company card management
            workerCompanyCards = new BackgroundWorker();
            // Cancellation support is required for the CancelAsync calls in TerminateListener.
            workerCompanyCards.WorkerSupportsCancellation = true;
            workerCompanyCards.DoWork += workerCompanyCards_DoWork;
            workerCompanyCards.RunWorkerAsync();
            // Start a thread that will perform work for handling stale disconnections
            workerDisconnections = new BackgroundWorker();
            workerDisconnections.WorkerSupportsCancellation = true;
            workerDisconnections.DoWork += workerDisconnections_DoWork;
            workerDisconnections.RunWorkerAsync();
            // First sweep of old temp files after 10 seconds, then every 10 seconds.
            timer = new System.Threading.Timer(CleanTempFiles, null, 10000, 10000);
            // Cleared just before the threads start, so their loops run and stale callbacks from a
            // previous run no longer bail out.
            cancel = false;
            // threadListener stays null when the OS supports neither IPv6 nor IPv4, so it is only
            // started when it was created.
            if (threadListener != null)
                threadListener.Start();
            if (threadBroadcast != null)
                threadBroadcast.Start();
        }

        /// <summary>
        /// Closes storage first, then stops listeners and workers. OnShutdown follows the same
        /// order.
        /// </summary>
        protected override void OnStop()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;
            Log.WriteLine(Properties.Resources.StopRequest, true);
            DataStorage.Close();
            TerminateListener();
        }

        protected override void OnShutdown()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;
            Log.WriteLine(Properties.Resources.ServerShutdown, true);
            DataStorage.Close();
            TerminateListener();
        }
        #endregion

        #region .. Event Invoke Methods ..
        /// <summary>
        /// Forwards errors to the application hook and swallows anything the hook throws, so
        /// reporting can never break a socket callback.
        /// </summary>
        private void OnException(ExceptionEventArgs e)
        {
            try { application.OnException(e); }
            catch { }
        }

        /// <summary>
        /// Same pattern for file errors raised while archiving uploads.
        /// </summary>
        private void OnFileException(FileExceptionEventArgs e)
        {
            try { application.OnFileException(e); }
            catch { }
        }
        #endregion

        #region .. General ..
        // Command-line help
        private static void ShowCommandLineHelpText()
        {
            Console.WriteLine(Properties.Resources.Usage);
        }

        /// <summary>
        /// Pairs every "-name" with the argument after it. {"-p","4616","-v"} gives {"-p":"4616"},
        /// because "-v" has no following value. {"-a","-b","c"} gives "-a"→"-b" and "-b"→"c". A
        /// repeated name makes Dictionary.Add throw.
        /// </summary>
        private static Dictionary<string, string> GetCommandLineArgs(string[] args)
        {
            var parameters = new Dictionary<string, string>();

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("-") && i + 1 < args.Length)
                    parameters.Add(args[i], args[i + 1]);
            }

            return parameters;
        }
        #endregion

        #region .. Initialisation and Termination ..
        /// <summary>
        /// Shutdown sequence. Setting cancel first means the callbacks fired by Stop and Close
        /// return early, and their finally blocks release the waiting loops so the threads can
        /// reach Stopped. Each wait spins in 1 ms steps until the thread or worker has ended.
        /// </summary>
        private void TerminateListener()
        {
            cancel = true;
            if (threadListener != null)
            {
                // Stopping the listener completes the outstanding BeginAcceptSocket, which runs
                // AcceptCallback and sets clientConnected.
                listener.Stop();
                while (threadListener != null && threadListener.ThreadState != System.Threading.ThreadState.Stopped)
                    Thread.Sleep(1);
            }
            if (threadBroadcast != null)
            {
                // Closing the UDP socket completes the pending BeginReceiveFrom, so
                // BroadcastResponse signals broadcastConnected.
                broadcast.Close();
                while (threadBroadcast != null && threadBroadcast.ThreadState != System.Threading.ThreadState.Stopped)
                    Thread.Sleep(1);
            }
            // Workers check CancellationPending between passes and inside their socket loops, so
            // each stops within about one pass.
            workerCompanyCards.CancelAsync();
            while (workerCompanyCards.IsBusy)
                Thread.Sleep(1);
            workerDisconnections.CancelAsync();
            while (workerDisconnections.IsBusy)
                Thread.Sleep(1);
        }

        /// <summary>
        /// An empty IPAddress setting means every local address. With IPv6 available, the IPv6
        /// wildcard plus IPv6Only = false gives one dual-stack socket that also accepts IPv4
        /// clients. A configured IPv4 address skips that option because it applies only to IPv6
        /// sockets.
        /// </summary>
        private void InitialiseListeners()
        {
            // Create server socket
            string ipAddressText = digiCentral.Properties.Resources.IPAddressAny;
            IPAddress localAddress = null;
            if (!string.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
            {
                localAddress = IPAddress.Parse(digiCentral.Properties.ApplicationSettings.Default.IPAddress);
                ipAddressText = localAddress.ToString();
            }
            if (Socket.OSSupportsIPv6)
            {
                if (localAddress == null)
                    localAddress = IPAddress.IPv6Any;
                // The accept thread is only created here. OnStart starts it once all other setup
                // is done.
                threadListener = new Thread(BeginAcceptSocket);
                listener = new TcpListener(localAddress, Properties.ApplicationSettings.Default.PortNumber);
                if (localAddress.AddressFamily == AddressFamily.InterNetworkV6)
                    listener.Server.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
                listener.Start();
            }
            else if (Socket.OSSupportsIPv4)
            {
                if (localAddress == null)
                    localAddress = IPAddress.Any;
                threadListener = new Thread(BeginAcceptSocket);
                listener = new TcpListener(localAddress, Properties.ApplicationSettings.Default.PortNumber);
                listener.Start();
            }
            Log.WriteLine(string.Format(Properties.Resources.ListeningOn, ipAddressText, Properties.ApplicationSettings.Default.PortNumber));
        }

        /// <summary>
        /// Binds the UDP responder on BroadcastPortNumber (default 4615). Its address family
        /// follows the configured address, and the default is IPv4 Any.
        /// </summary>
        private void InitialiseBroadcastResponder()
        {
            string ipAddressText = digiCentral.Properties.Resources.IPAddressAny;
            IPAddress localAddress = IPAddress.Any;
            if (!string.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
            {
                localAddress = IPAddress.Parse(digiCentral.Properties.ApplicationSettings.Default.IPAddress);
                ipAddressText = localAddress.ToString();
            }
            threadBroadcast = new Thread(BeginBroadcastResponse);
            broadcast = new Socket(localAddress.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            // ReuseAddress must be set before Bind to let the port be bound while another socket
            // already uses it.
            broadcast.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            broadcast.Bind(new IPEndPoint(localAddress, Properties.ApplicationSettings.Default.BroadcastPortNumber));
            Log.WriteLine(string.Format(Properties.Resources.RespondingOn, ipAddressText, Properties.ApplicationSettings.Default.BroadcastPortNumber));
        }

        /// <summary>
        /// Runs first in OnStart so every later step can write to the event log.
        /// </summary>
        private void InitialiseLogging()
        {
            Log.EventLog = this.EventLog;
            Log.WriteApplicationInfo();
            Log.WriteLine(string.Format(Properties.Resources.ApplicationSettingsFolder, Properties.ApplicationSettings.PathAppData));
            Log.WriteLine(string.Format(Properties.Resources.LogFolder, Properties.ApplicationSettings.Default.LogFolder));
        }

        /// <summary>
        /// The folder under the system temp path is deleted with its contents at every start. No
        /// temp or split-transfer file survives a restart.
        /// </summary>
        private void InitialiseWorkingDirectory()
        {
            string path = Path.Combine(Path.GetTempPath(), ApplicationInfo.AssemblyName);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            workingDirectory = path;
            Log.WriteLine(string.Format(Properties.Resources.WorkingDirectory, workingDirectory));
        }
        #endregion

        #region .. Connection Processing ..
        /// <summary>
        /// One accept at a time. The loop issues an accept, then blocks until AcceptCallback
        /// signals, and checks cancel again before the next one.
        /// </summary>
        private void BeginAcceptSocket()
        {
            while (!cancel)
            {
                clientConnected.Reset();
                listener.BeginAcceptSocket(new AsyncCallback(AcceptCallback), new AcceptSocketState(listener, clientConnected));
                clientConnected.WaitOne();
            }
        }

        /// <summary>
        /// Receives up to 1024 bytes per datagram and waits for BroadcastResponse before posting
        /// the next receive. An error while posting is logged and the loop simply tries again.
        /// </summary>
        private void BeginBroadcastResponse()
        {
            while (!cancel)
            {
                broadcastConnected.Reset();
                try
                {
                    var socketState = new BroadcastSocketState(broadcast, broadcastConnected);
                    EndPoint clientEndPoint = new IPEndPoint(IPAddress.Any, 0);
                    broadcast.BeginReceiveFrom(
                        socketState.Buffer,
                        0,
                        1024,
                        SocketFlags.None,
                        ref clientEndPoint,
                        BroadcastResponse,
                        socketState);
                    broadcastConnected.WaitOne();
                }
                catch (Exception error)
                {
                    OnException(new ExceptionEventArgs(error));
                    Log.WriteException(error);
                }
            }
        }

        // Client connection initiated
        private void AcceptCallback(IAsyncResult ar)
        {
            // Retrieve the socket from the state object.
            var acceptState = (AcceptSocketState)ar.AsyncState;
            var listener = acceptState.Listener;
            var signaller = acceptState.Signaller;
            // Stays null until the socket is accepted, so the handler knows whether there is a
            // connection to close.
            SocketState state = null;
            try
            {
                // After shutdown the callback returns at once. The finally block still signals, so
                // the accept loop wakes and sees cancel.
                if (cancel)
                    return;
                state = new SocketState(listener.EndAcceptSocket(ar));
                // The blacklist is checked before the socket joins socketStates, so refused
                // clients never show in connection listings or timeouts.
                foreach (Properties.IPSubnet ipSubnet in Properties.ApplicationSettings.Default.Blacklist)
                {
                    if (ipSubnet.Contains(state.RemoteEndPoint.Address.GetAddressBytes()))
                    {
                        Log.WriteConnectionBlacklisted(state);
                        state.Close();
                        return;
                    }
                }
                lock (socketStates)
                    socketStates.Add(state);
                Log.WriteConnectedInfo(state);
                // Starts the receive chain with a single byte: LocateHeader, then LocateLength,
                // then ReceiveDataCallback, then ReceiveData.
                state.BeginReceive(state.buffer, 0, 1, SocketFlags.None, LocateHeader);
            }
            catch (Exception error)
            {
                // A socket already disconnected during setup is logged as a disconnect, not as an
                // error.
                if (state != null && !state.Connected)
                    Log.WriteDisconnectInfo(state);
                else
                {
                    OnException(new ExceptionEventArgs(error));
                    Log.WriteException(error);
                }
                if (state != null)
                    state.Close();
            }
            finally
            {
                // Signalled in every path, including early returns and exceptions, or the accept
                // thread would wait forever.
                signaller.Set();
            }
        }

        /// <summary>
        /// Answers UDP lookups for a company card. A request must start with the raw 8-bit header
        /// byte. Its total length must equal 4, plus the 16-bit length at offset 2, plus 1 checksum
        /// byte. It must pass CheckChecksum and carry instruction byte 0x4B. With a declared length
        /// of 6, only an 11-byte datagram is accepted.
        /// </summary>
        private void BroadcastResponse(IAsyncResult ar)
        {
            // Retrieve the socket from the state object.
            var socketState = (BroadcastSocketState)ar.AsyncState;
            var broadcast = socketState.Socket;
            var signaller = socketState.Signaller;
            try
            {
                if (cancel)
                    return;

                EndPoint clientEndPoint = new IPEndPoint(IPAddress.Any, 0);

                int received = broadcast.EndReceiveFrom(ar, ref clientEndPoint);

                // Keeps only the bytes received. Reading data[0] of an empty datagram throws, and
                // that ends in the catch, where it is only logged.
                byte[] data = ByteArray.Subbyte(socketState.Buffer, 0, received);

                Log.WriteBroadcastReceived((IPEndPoint)clientEndPoint, data);

                if (data[0] == Protocol.Packet.HeaderRaw8bit
                    && data.Length == 4 + ByteArray.ToUInt16(data, 2) + 1
                    && CheckChecksum(data)
                    && data[1] == 0x4B)
                {
                    // The identifier is the declared-length IA5 text starting at offset 4.
                    string identifier = ByteArray.ToIA5String(data, 4, ByteArray.ToUInt16(data, 2));
                    // Replies only if a card with that identifier is connected here. The
                    // acknowledge carries this server's TCP port, so the asker can connect, as
                    // LocateCompanyCardOnNetwork does.
                    if (companyCardSockets.FindAll(identifier).Count > 0)
                    {
                        broadcast.SendTo(Protocol.Acknowledge(ByteArray.FromUInt16((ushort)digiCentral.Properties.ApplicationSettings.Default.PortNumber)), clientEndPoint);
                        Log.WriteCompanyCardAvailable((IPEndPoint)clientEndPoint, identifier);
                    }
                    else
                        Log.WriteCompanyCardNotAvailable(identifier);
                }
            }
            catch (Exception error)
            {
                Log.WriteException(error);
            }
            finally
            {
                signaller.Set();
            }
        }
        #endregion

        #region .. Business Logic ..
        /// <summary>
        /// Runs CloseCompanyCardSockets about once a second, checking every 1 ms. The schedule
        /// advances by exactly one second per pass, so a pass that overruns is followed by
        /// back-to-back passes until it catches up. A start at 10:00:00 and a 3.5-second pass
        /// leaves three overdue marks.
        /// </summary>
        private void workerCompanyCards_DoWork(object sender, DoWorkEventArgs e)
        {
            var oneSecond = DateTime.UtcNow;
            while (true)
            {
                if (workerCompanyCards.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }
                else
                {
                    try
                    {
                        if (oneSecond < DateTime.UtcNow)
                        {
                            CloseCompanyCardSockets();
                            oneSecond = oneSecond.AddSeconds(1);
                        }
                    }
                    catch (Exception error)
                    {
                        // Errors are logged and the loop keeps running. One failing socket never
                        // stops the worker.
                        Log.WriteException(error);
                    }
                    finally
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

        /// <summary>
        /// Same one-second schedule as the company card worker, but it drives CloseSockets for
        /// ordinary connections.
        /// </summary>
        private void workerDisconnections_DoWork(object sender, DoWorkEventArgs e)
        {
            var oneSecond = DateTime.UtcNow;
            while (true)
            {
                if (workerDisconnections.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }
                else
                {
                    try
                    {
                        if (oneSecond < DateTime.UtcNow)
                        {
                            CloseSockets();
                            oneSecond = oneSecond.AddSeconds(1);
                        }
                    }
                    catch (Exception error)
                    {
                        Log.WriteException(error);
                    }
                    finally
                    {
                        Thread.Sleep(1);
                    }
                }
            }
        }

        /// <summary>
        /// Keep-alive and cleanup for company card tools. A disconnected card is removed and its
        /// IsCompanyCard flag cleared. An async command past AsyncCommandTimeout is logged and its
        /// socket closed. A card that is Busy and quiet for longer than
        /// digiCentralAuthenticationInactivityTimeout (default 20 s) is sent Ask. An idle card
        /// quiet for longer than digiCentralAuthenticationPoll (default 60 s) is marked Busy and
        /// sent Ask.
        /// </summary>
        private void CloseCompanyCardSockets()
        {
            int index = 0;
            while (index < companyCardSockets.Count)
            {
                // Checked for every entry, so shutdown need not wait for a long list.
                if (workerCompanyCards.CancellationPending)
                    return;
                var socketState = companyCardSockets[index];
                if (!socketState.Connected)
                {
                    // Removing shifts the next card into this index, which is why index is not
                    // advanced.
                    companyCardSockets.Remove(socketState);
                    socketState.IsCompanyCard = false;
                }
                else if (socketState.ExecutingCommandAsync && socketState.AsyncCommandTimeout < DateTime.UtcNow)
                {
                    Log.WriteCompanyCardAcknowledgeFailed(socketState);
                    // The index is not advanced, so the next iteration finds this entry again, now
                    // closed, and removes it.
                    socketState.Close();
                }
                else
                {
                    if (socketState.Busy && socketState.LastActivity.AddSeconds(Properties.ApplicationSettings.Default.digiCentralAuthenticationInactivityTimeout) < DateTime.UtcNow)
                    {
                        try
                        {
                            ExecuteCommandAsync(socketState, Protocol.Ask());
                        }
                        catch (Exception error)
                        {
                            Log.WriteException(socketState, error);
                            socketState.Close();
                        }
                        continue;
                    }
                    if (socketState.LastActivity.AddSeconds(Properties.ApplicationSettings.Default.digiCentralAuthenticationPoll) < DateTime.UtcNow)
                    {
                        try
                        {
                            // Busy is set before Ask is sent. The 0xA0 reply then clears it in
                            // ReceiveAcknowledge and records the card as available.
                            socketState.Busy = true;
                            ExecuteCommandAsync(socketState, Protocol.Ask());
                        }
                        catch (Exception error)
                        {
                            Log.WriteException(socketState, error);
                            socketState.Close();
                        }
                    }
                    else
                        index++;
                }
            }
        }

        // Close sockets after activity timeout
        private void CloseSockets()
        {
            int index = 0;
            while (index < socketStates.Count)
            {
                if (workerDisconnections.CancellationPending)
                    return;
                var state = socketStates[index];
                if (state.IsCompanyCard && !state.IsShare)
                {
                    index++;
                    continue;
                }
                // Stays true on every path that removes or closes a socket, so its final traffic
                // counts are stored.
                var saveDataUsage = true;
                if (!state.Connected)
                {
                    Log.WriteLine(string.Format(Properties.Resources.UniqueSocketID, state.UniqueID, Properties.Resources.SocketRemoved));
                    lock (socketStates)
                        socketStates.Remove(state);
                }
                else if (state.DisconnectionRequested)
                {
                    Log.WriteDisconnectionRequested(state);
                    state.Close();
                }
                else
                {
                    // ConnectedAt equal to LastActivity means nothing has been exchanged since
                    // connect.
                    if (state.ConnectedAt == state.LastActivity && state.ConnectedAt.AddSeconds(Properties.ApplicationSettings.Default.FirstCommandTimeout) < DateTime.UtcNow)
                    {
                        Log.WriteForceDisconnectInfo(state);
                        state.Close();
                    }
                    else if (state.LastActivity.AddSeconds(Properties.ApplicationSettings.Default.InactivityTimeout) < DateTime.UtcNow)
                    {
                        Log.WriteInactivityTimeoutInfo(state);
                        state.Close();
                    }
                    else
                    {
                        index++;
                        // Open sockets only save usage when the last update is more than 10
                        // minutes old.
                        saveDataUsage = state.LastUsageUpdate.AddMinutes(10) < DateTime.UtcNow;
                    }
                }
                // Sockets that never identified themselves have no serial number and no device
                // record to update.
                if (saveDataUsage && !String.IsNullOrEmpty(state.SerialNumber))
                {
                    DataUsage download, upload;
                    state.GetDataUsage(out download, out upload);
                    // Packet and byte counts are narrowed to int for storage.
                    DataStorage.Device.PacketInfo(state.SerialNumber, (int)download.Packets, (int)download.Bytes, (int)upload.Packets, (int)upload.Bytes);
                }
            }
        }

        // Stream just connected, start receiving asynchronously first instruction - locate packet header
        private void LocateHeader(IAsyncResult ar)
        {
            // First step of every frame: reads one byte and decides how many more bytes carry the
            // length. A raw 8-bit frame reads 3 more bytes. ASCII hex and Base64 frames read 7
            // more. Any other byte counts as noise.
            var state = (SocketState)ar.AsyncState;
            try
            {
                SocketError error;
                int bytesRead = state.EndReceive(ar, out error);
                // A socket error and a zero-byte read both mean the peer is gone, so the state is
                // closed. No further receive is posted because bytesRead is not positive.
                if (error != SocketError.Success)
                {
                    Log.WriteDisconnectInfo(state, error);
                    state.Close();
                }
                else if (bytesRead == 0)
                {
                    Log.WriteDisconnectInfo(state);
                    state.Close();
                }
                if (bytesRead > 0)
                {
                    if (state.buffer[0] == Protocol.Packet.HeaderRaw8bit)
                    {
                        // insertPos moves past the header byte, so the following receive appends
                        // directly after it.
                        state.insertPos++;
                        state.Encoding = Protocol.PacketEncoding.Raw8bit;
                        state.BeginReceive(state.buffer, state.insertPos, 3, SocketFlags.None, LocateLength);
                    }
                    else if (state.buffer[0] == Protocol.Packet.HeaderASCIIHex)
                    {
                        state.insertPos++;
                        state.Encoding = Protocol.PacketEncoding.ASCIIHex;
                        state.BeginReceive(state.buffer, state.insertPos, 7, SocketFlags.None, LocateLength);
                    }
                    else if (state.buffer[0] == Protocol.Packet.HeaderBase64)
                    {
                        state.insertPos++;
                        state.Encoding = Protocol.PacketEncoding.Base64;
                        state.BeginReceive(state.buffer, state.insertPos, 7, SocketFlags.None, LocateLength);
                    }
                    else
                    {
                        // Each unrecognised byte is counted and the buffer cleared before the next
                        // one-byte read. Once unknownByteCount reaches ProbeByteLimit (default 5),
                        // the connection is dropped.
                        if (state.unknownByteCount >= Properties.ApplicationSettings.Default.ProbeByteLimit)
                        {
                            Log.WriteForceDisconnectInfo(state);
                            state.Close();
                        }
                        else
                        {
                            state.unknownByteCount++;
                            state.Clear();
                            state.BeginReceive(state.buffer, 0, 1, SocketFlags.None, LocateHeader);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Errors on an already-closed socket are logged as disconnects. Other errors go to
                // the application hook and the log, and the state is always closed.
                if (!state.Connected)
                    Log.WriteDisconnectInfo(state);
                else
                {
                    OnException(new ExceptionEventArgs(error, state.SerialNumber));
                    Log.WriteException(error);
                }
                state.Close();
            }
        }

        /// <summary>
        /// Appends header bytes until SocketState can tell the frame length. Then it asks for the
        /// remainder of the buffer in one receive. A frame already complete goes straight to
        /// ReceiveData. Until the length is known, bytes are read one at a time.
        /// </summary>
        private void LocateLength(IAsyncResult ar)
        {
            var state = (SocketState)ar.AsyncState;
            try
            {
                int bytesRead = state.EndReceive(ar);
                if (bytesRead > 0)
                {
                    state.insertPos += bytesRead;
                    if (state.IsPacketReceived)
                        ReceiveData(state);
                    else if (state.IsPacketLengthKnown)
                        state.BeginReceive(state.buffer, state.insertPos,
                            state.buffer.Length - state.insertPos, SocketFlags.None, ReceiveDataCallback);
                    else
                        state.BeginReceive(state.buffer, state.insertPos, 1,
                            SocketFlags.None, LocateLength);
                }
                else
                {
                    // A zero-byte read is a clean disconnect by the peer.
                    Log.WriteDisconnectInfo(state);
                    state.Close();
                }
            }
            catch (Exception error)
            {
                if (!state.Connected)
                    Log.WriteDisconnectInfo(state);
                else
                {
                    OnException(new ExceptionEventArgs(error, state.SerialNumber));
                    Log.WriteException(error);
                }
                state.Close();
            }
        }

        // Stream is receiving data asynchonously
        private void ReceiveDataCallback(IAsyncResult ar)
        {
            // TCP can deliver a frame in pieces, so it keeps posting receives for the rest of the
            // buffer until IsPacketReceived is true.
            var state = (SocketState)ar.AsyncState;
            try
            {
                int bytesRead = state.EndReceive(ar);
                if (bytesRead > 0)
                {
                    state.insertPos += bytesRead;
                    if (state.IsPacketReceived)
                        ReceiveData(state);
                    else
                        state.BeginReceive(state.buffer, state.insertPos,
                            state.buffer.Length - state.insertPos, SocketFlags.None, ReceiveDataCallback);
                }
                else
                {
                    Log.WriteDisconnectInfo(state);
                    state.Close();
                }
            }
            catch (Exception error)
            {
                if (!state.Connected)
                    Log.WriteDisconnectInfo(state);
                else
                {
                    OnException(new ExceptionEventArgs(error, state.SerialNumber));
                    Log.WriteException(error);
                }
                state.Close();
            }
        }

        // Stream has finished receiving data, process the packet
        private void ReceiveData(SocketState state)
        {
            // Records arrival time before dispatch. Company card sockets go to ProcessReply, which
            // completes the ExecuteCommand wait, and no new receive is posted from here. For other
            // sockets the next header read is posted only if ProcessReceived returns true.
            state.PacketSent();
            state.InstructionReceivedAt = DateTime.UtcNow;
            Log.WriteReceivedInstructionInfo(state);
            if (state.IsCompanyCard)
                ProcessReply(state);
            else
            {
                if (ProcessReceived(state))
                {
                    state.Clear();
                    state.BeginReceive(state.buffer, 0, 1, SocketFlags.None, LocateHeader);
                }
            }
        }

        // Generate the checksum value of the array
        private byte GetChecksum(byte[] buffer)
        {
            // Additive checksum modulo 256. For 0x10, 0xF5, 0x02: 0x10 + 0xF5 = 0x105, which
            // becomes 0x05, and adding 0x02 gives 0x07.
            int sum = 0;
            foreach (byte value in buffer)
                sum = (sum + value) % 256;
            return (byte)sum;
        }
        /// <summary>
        /// The last byte of a packet must equal the checksum of all bytes before it. A one-byte
        /// packet is compared against 0, the sum of nothing.
        /// </summary>
        private bool CheckChecksum(byte[] packet)
        {
            var checkbuffer = new byte[packet.Length - 1];
            Array.Copy(packet, checkbuffer, packet.Length - 1);
            return packet[packet.Length - 1] == GetChecksum(checkbuffer);
        }
        // Process the received command
        private bool ProcessReceived(SocketState state)
        {
            // A bad checksum is answered with the checksum the server computed, and the connection
            // stays open for the next frame.
            if (!CheckChecksum(state.Packet))
                Reply(state, Protocol.AcknowledgeChecksumFailure(GetChecksum(ByteArray.Subbyte(state.Packet, 0, state.Packet.Length - 1))));
            else
            {
                try
                {
                    // The high nibble of the instruction picks the handler group. 0xD4 / 0x10 =
                    // 0xD selects the device group. Unrecognised groups get AcknowledgeFailure and
                    // the connection continues.
                    if (state.Authenticated)
                    {
                        switch (state.Packet[1] / 0x10)
                        {
                            case 0xA:
                                ProcessInstructionAcknowledge(state); break;
                            case 0xD:
                                ProcessInstructionDevice(state); break;
                            case 0xF:
                                ProcessInstructionFile(state); break;
                            case 0x8:
                                ProcessInstructionSplitFile(state); break;
                            case 0x3:
                                ProcessInstructionMessage(state); break;
                            case 0x1:
                                ProcessInstructionTask(state); break;
                            case 0x0:
                                ProcessInstructionClock(state); break;
                            case 0x4:
                                ProcessInstructionCard(state); break;
                            case 0x7:
                                ProcessInstructionTachograph(state); break;
                            default:
                                Reply(state, Protocol.AcknowledgeFailure()); break;
                        }
                        return true;
                    }
                    else
                    {
                        // Before authentication, only these are allowed: acknowledge, the device
                        // group (which holds the hello and 0xD4 authentication), card 0x45 (stay
                        // connected), card 0x44 and 0x4E, and message 0x33. For 0x44 and 0x4E the
                        // method returns false, so no further read is posted on this socket.
                        switch (state.Packet[1] / 0x10)
                        {
                            case 0xA:
                                ProcessInstructionAcknowledge(state);
                                return true;
                            case 0xD:
                                ProcessInstructionDevice(state);
                                return true;
                            case 0x4:
                                switch (state.Packet[1])
                                {
                                    // For company cards, process and stay connected
                                    case 0x45:
                                        ProcessInstructionCard(state);
                                        return true;
                                    // For servers and shares, process and disconnect
                                    case 0x44:
                                    case 0x4E:
                                        ProcessInstructionCard(state);
                                        return false;
                                }
                                break;
                            case 0x3:
                                if (state.Packet[1] == 0x33)
                                {
                                    ProcessInstructionMessage(state);
                                    return true;
                                }
                                break;
                        }
                    }
                    // Anything else before authentication is refused with the configured
                    // AuthenticateFailed text, and the connection is closed.
                    Reply(state, Protocol.AcknowledgeError(state.Packet[1], Properties.ApplicationSettings.Default.AuthenticateFailed));
                    Log.WriteForceDisconnectInfo(state);
                    state.Close();
                }
                catch (Exception error)
                {
                    // A handler exception is reported to the application, and its message is sent
                    // back as an error acknowledge. Whether or not that reply works, the error is
                    // logged, the callback thread waits 5 seconds, and the connection is closed.
                    try
                    {
                        var errorEventArgs = new ExceptionEventArgs(error, state.SerialNumber);
                        OnException(errorEventArgs);
                        Reply(state, Protocol.AcknowledgeError(state.Packet[1], errorEventArgs.Message));
                    }
                    finally
                    {
                        Log.WriteException(state, error);
                        Thread.Sleep(5000);
                        state.Close();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only 0xAA is handled. The application hook can cancel it, and its message is then
        /// returned as an error.
        /// </summary>
        private void ProcessInstructionAcknowledge(SocketState state)
        {
            if (state.Packet[1] == 0xAA)
            {
                var eventArgs = new AskAcknowledgeEventArgs();
                application.OnAskAcknowledge(eventArgs);
                if (!eventArgs.Cancel)
                    Reply(state, Protocol.Acknowledge());
                else
                    Reply(state, Protocol.AcknowledgeError(state.Packet[1], eventArgs.Message));
            }
            else
                Reply(state, Protocol.AcknowledgeFailure());
        }

        private void ProcessInstructionDevice(SocketState state)
        {
            switch (state.Packet[1])
            {
                // Lists assemblies used by the service and by the storage assembly, each name only
                // once. Each entry is name, NUL, version, NUL, shortened location, and entries are
                // joined with NUL. The text is UTF-16 encoded and cut to at most 4090 bytes
                // whatever the entry boundaries.
                case 0xD0:
                    // Get installed assemblies list with version information
                    var assemblyList = new Hashtable();
                    var assemblyStringList = new List<string>();
                    foreach (AssemblyInfo assemblyInfo in AssemblyList.GetUsedAssemblyList(System.Reflection.Assembly.GetExecutingAssembly()))
                    {
                        if (!assemblyList.Contains(assemblyInfo.Name))
                        {
                            assemblyList.Add(assemblyInfo.Name, assemblyInfo.Name);
                            assemblyStringList.Add(string.Concat(assemblyInfo.Name, '\x00', assemblyInfo.Version, '\x00', assemblyInfo.Location.ShortenFilenames()));
                        }
                    }
                    foreach (AssemblyInfo assemblyInfo in AssemblyList.GetUsedAssemblyList(DataStorage.Assembly))
                    {
                        if (!assemblyList.Contains(assemblyInfo.Name))
                        {
                            assemblyList.Add(assemblyInfo.Name, assemblyInfo.Name);
                            assemblyStringList.Add(string.Concat(assemblyInfo.Name, '\x00', assemblyInfo.Version, '\x00', assemblyInfo.Location.ShortenFilenames()));
                        }
                    }
                    byte[] responseData = Encoding.Unicode.GetBytes(string.Join('\x00'.ToString(), assemblyStringList));
                    Reply(state, Protocol.Acknowledge(ByteArray.Subbyte(responseData, 0, Math.Min(responseData.Length, 4090))));
                    break;
                case 0xDB:
                    ProcessInstructionBlacklist(state);
                    break;
                case 0xDC:
                    ProcessInstructionConnections(state);
                    break;
                case 0xDF:
                    ProcessInstructionLogFilter(state);
                    break;
                case 0xDA:
                    // Returns the server's current UTC time.
                    Reply(state, Protocol.Acknowledge(ByteArray.FromTimeReal(DateTime.UtcNow)));
                    break;
                case 0xD1:
                    ProcessInstructionDeviceHi(state);
                    break;
                case 0xD3:
                    ProcessInstructionDeviceHello(state);
                    break;
                case 0xD9:
                    ProcessInstructionDeviceUpgrade(state);
                    break;
                case 0xD4:
                    // Authentication. The first 9 IA5 characters of the payload are passed through
                    // Numeric.Decrypt and compared with the 24-bit value at byte 1 of
                    // ConnectedAt's TimeReal encoding. The hello replies (0xD1, 0xD3) and the SMS
                    // login (0x33) send that same ConnectedAt, so the client's answer is bound to
                    // this connection. A mismatch closes the socket.
                    var receivedData = new ByteArray(state.Payload);
                    if (ObveRix.Cryptography.Numeric.Decrypt(receivedData.ToIA5String(0, 9)) == ByteArray.ToUInt24(ByteArray.FromTimeReal(state.ConnectedAt), 1))
                    {
                        state.Authenticated = true;
                        Reply(state, Protocol.Acknowledge());
                    }
                    else
                    {
                        state.Authenticated = false;
                        Reply(state, Protocol.AcknowledgeError(0xD4, Properties.ApplicationSettings.Default.AuthenticateFailed));
                        Log.WriteForceDisconnectInfo(state);
                        state.Close();
                    }
                    break;
                case 0xDE:
                    ProcessInstructionDeviceEncryption(state);
                    break;
                case 0xD7:
                    // Appends the payload to the data log under the device and registration. The
                    // reply byte 0x01 tells the device that multi-packet logs are accepted.
                    var dataLog = DataStorage.DataLog;
                    dataLog.Append(state.SerialNumber, state.Registration, state.Payload);
                    if (dataLog.IsMultiPacketLogsSupported())
                        Reply(state, Protocol.Acknowledge(new byte[] { 0x01 }));
                    else
                        Reply(state, Protocol.Acknowledge());
                    break;
                default:
                    Reply(state, Protocol.AcknowledgeFailure());
                    break;
            }
        }

        /// <summary>
        /// Device login. The serial is 8 IA5 characters at offset 0. A 13-byte payload carries a
        /// 5-byte firmware version at offset 8. Otherwise a 3-byte version sits at 8 and 16
        /// characters of language at 11. Authentication is reset, so 0xD4 must follow every hello.
        /// </summary>
        private void ProcessInstructionDeviceHi(SocketState state)
        {
            var data = new ByteArray(state.Payload);
            state.Authenticated = false;
            state.SerialNumber = data.ToIA5String(0, 8);
            string firmwareLanguage = null;
            if (data.Length == 13)
                state.FirmwareVersion = new FirmwareVersion(data.Subbyte(8, 5));
            else
            {
                state.FirmwareVersion = new FirmwareVersion(data.Subbyte(8, 3));
                firmwareLanguage = data.ToIA5String(11, 16);
            }
            // An empty serial gets the unauthorised message but the connection is left open.
            if (string.IsNullOrEmpty(state.SerialNumber))
                Reply(state, Protocol.AcknowledgeError(0xD1, Properties.ApplicationSettings.Default.UnauthorisedDeviceMessage));
            else
            {
                // The device record is updated before the authorisation check, so unauthorised
                // devices are still recorded with their address and firmware.
                var device = DataStorage.Device;
                device.Open(state.SerialNumber);
                device.ConnectedAt = state.ConnectedAt;
                device.IPAddress = state.RemoteEndPoint.Address.ToString();
                device.FirmwareVersion = state.FirmwareVersion.ToString();
                device.FirmwareLanguage = firmwareLanguage;
                device.Save();
                if (device.Authorised)
                {
                    state.GroupName = device.GroupName;
                    state.UseSecureConnection = device.UseSecureConnection;
                    // Replies with the connection time, which 0xD4 must later prove knowledge of.
                    Reply(state, Protocol.Acknowledge(ByteArray.FromTimeReal(state.ConnectedAt)));
                }
                else
                {
                    Reply(state, Protocol.AcknowledgeError(0xD1, Properties.ApplicationSettings.Default.UnauthorisedDeviceMessage));
                    // The 5-second pause before closing slows repeated attempts by unauthorised
                    // devices and blocks this callback meanwhile.
                    Thread.Sleep(5000);
                    state.Close();
                }
            }
        }

        /// <summary>
        /// Hello with driver details. The payload holds the serial at 0–7, firmware at 8–10,
        /// licence at 11–26, card number at 27–40, surname at 41–76 and forename at 77–112, each
        /// part present only if the payload is long enough. A payload of 11 bytes or less gets only
        /// the connection time.
        /// </summary>
        private void ProcessInstructionDeviceHello(SocketState state)
        {
            var data = new ByteArray(state.Payload);
            state.Authenticated = false;
            state.SerialNumber = data.ToIA5String(0, 8);
            if (string.IsNullOrEmpty(state.SerialNumber))
                Reply(state, Protocol.AcknowledgeError(0xD3, Properties.ApplicationSettings.Default.UnauthorisedDeviceMessage));
            else
            {
                var device = DataStorage.Device;
                device.Open(state.SerialNumber);
                device.ConnectedAt = state.ConnectedAt;
                device.IPAddress = state.RemoteEndPoint.Address.ToString();
                if (data.Length > 8)
                {
                    state.FirmwareVersion = new FirmwareVersion(data.Subbyte(8, 3));
                    device.FirmwareVersion = state.FirmwareVersion.ToString();
                }
                device.Save();
                if (device.Authorised)
                {
                    // See if device has new messages or needs to upload or download card data
                    // Payload: {Currentdatetime, Messages, Tasks, UploadType, Tasks, ClockingState}
                    state.GroupName = device.GroupName;
                    state.UseSecureConnection = device.UseSecureConnection;
                    // Per-driver session fields are cleared first, so values from an earlier hello
                    // on this socket do not leak into this one.
                    state.DriverCardNumber = "";
                    state.DriverLicenceNumber = "";
                    state.Messages = null;
                    state.Task = null;
                    if (data.Length <= 11)
                        Reply(state, Protocol.Acknowledge(ByteArray.FromTimeReal(state.ConnectedAt)));
                    else
                    {
                        state.DriverLicenceNumber = data.ToIA5String(11, 16);
                        string surname = null;
                        string forename = null;
                        if (data.Length > 27)
                            state.DriverCardNumber = data.ToIA5String(27, 14);
                        if (data.Length > 41)
                        {
                            surname = data.ToString(41, 36).TrimEnd(new char[] { '\x00', ' ' });
                            forename = data.ToString(77, 36).TrimEnd(new char[] { '\x00', ' ' });
                        }
                        var employee = DataStorage.Employee;
                        // Open or create an employee with this driver licence number
                        employee.Open(state.GroupName, state.DriverCardNumber, state.DriverLicenceNumber);
                        // Set the latest details received from the device
                        employee.CardNumber = state.DriverCardNumber;
                        employee.DrivingLicenceNumber = state.DriverLicenceNumber;
                        if (!string.IsNullOrEmpty(surname) && !string.IsNullOrEmpty(forename))
                        {
                            employee.Surname = surname;
                            employee.Forename = forename;
                        }
                        // If the employee is not clocked on, and automatic clocking is enabled, start clocking on
                        if (device.ClockingEnabled && employee.ClockState == ClockStates.ClockedOff)
                            employee.ClockState = ClockStates.ClockedOn;
                        else if (!device.ClockingEnabled)
                            employee.ClockState = ClockStates.ClockedOff;
                        employee.Save();
                        // Compose response
                        var returnData = new ByteArray(9);
                        returnData.SetRange(0, ByteArray.FromTimeReal(state.ConnectedAt));
                        returnData[4] = 0x01;
                        var messages = DataStorage.Messages;
                        messages.Open(state.GroupName, state.DriverCardNumber);
                        // Kept on the socket so message reads and deletes (0x3A, 0x3D) can address
                        // these messages by position.
                        state.Messages = messages;
                        returnData[5] = (byte)messages.Count;
                        TasksBase tasks;
                        // An interval of 0 always requests an upload. Otherwise the due date is
                        // the date part of LastUpload plus the interval. With a 7-day interval and
                        // a last upload on the 1st at 15:00, an upload is due from 00:00 on the
                        // 8th. Work also requests one if nothing was uploaded today. Break allows
                        // one extra day. Any other state reports 0.
                        if (device.CardUploadInterval == 0)
                            returnData[6] = 0x01;
                        else
                        {
                            if (employee.ClockState == ClockStates.ClockedOff)
                            {
                                if (employee.LastUpload.AddDays(device.CardUploadInterval).Date < DateTime.UtcNow)
                                    returnData[6] = 0x01;
                            }
                            else if (employee.ClockState == ClockStates.Work)
                            {
                                if (employee.LastUpload.Date != DateTime.UtcNow.Date || employee.LastUpload.AddDays(device.CardUploadInterval).Date < DateTime.UtcNow)
                                    returnData[6] = 0x01;
                            }
                            else if (employee.ClockState == ClockStates.Break)
                            {
                                if (employee.LastUpload.AddDays(device.CardUploadInterval + 1).Date < DateTime.UtcNow)
                                    returnData[6] = 0x01;
                            }
                            else
                                returnData[6] = 0x00;
                        }
                        // Sent as the sum of the device's ClockingAdjust and the clock state, or 0
                        // when clocking is disabled.
                        returnData[7] = (device.ClockingEnabled ? (byte)((int)device.ClockingAdjust + (int)employee.ClockState) : (byte)0x00);
                        tasks = DataStorage.Tasks;
                        tasks.Open(state.SerialNumber);
                        if (tasks.Count > 0)
                        {
                            returnData[8] = 0x01;
                            // The first pending task is kept on the socket for the task read and
                            // delivered instructions (0x10, 0x1A).
                            state.Task = tasks[0];
                        }
                        else
                            state.Task = null;
                        Reply(state, Protocol.Acknowledge(returnData.ToBytes()));
                    }
                }
                else
                {
                    Reply(state, Protocol.AcknowledgeError(0xD3, Properties.ApplicationSettings.Default.UnauthorisedDeviceMessage));
                    Thread.Sleep(5000);
                    state.Close();
                }
            }
        }

        /// <summary>
        /// Upgrade check. The serial is at 0–7 and a 3-byte firmware version at 8. If firmware is
        /// offered, it is marked delivered immediately and kept in state.Firmware for the file info
        /// and split info instructions. Reply byte 4 is 0x01 when firmware is available.
        /// </summary>
        private void ProcessInstructionDeviceUpgrade(SocketState state)
        {
            var data = new ByteArray(state.Payload);
            var device = DataStorage.Device;
            state.SerialNumber = data.ToIA5String(0, 8);
            state.FirmwareVersion = new FirmwareVersion(data.Subbyte(8, 3));
            device.Open(state.SerialNumber);
            device.ConnectedAt = state.ConnectedAt;
            device.FirmwareVersion = state.FirmwareVersion.ToString();
            device.Save();
            if (device.Authorised)
            {
                var sendData = new ByteArray(5);
                sendData.SetRange(0, ByteArray.FromTimeReal(state.ConnectedAt));
                var firmware = DataStorage.Firmware;
                if (firmware.Open(state.SerialNumber, state.FirmwareVersion))
                {
                    state.Firmware = firmware;
                    firmware.Delivered(state.SerialNumber);
                    sendData[4] = 0x01;
                }
                else
                    state.Firmware = null;
                Reply(state, Protocol.Acknowledge(sendData.ToBytes()));
            }
            else
                Reply(state, Protocol.AcknowledgeError(0xD9, Properties.ApplicationSettings.Default.UnauthorisedDeviceMessage));
        }

        /// <summary>
        /// Only devices flagged UseSecureConnection may negotiate. The server's preference is
        /// AES_256_CTR, then StreamCipher, then None, whatever order the device lists them in. The
        /// reply echoes the chosen value.
        /// </summary>
        private void ProcessInstructionDeviceEncryption(SocketState state)
        {
            byte[] value = state.Payload;
            if (state.UseSecureConnection)
            {
                if (value.Contains((byte)Protocol.PacketEncryption.AES_256_CTR))
                {
                    state.Encryption = Protocol.PacketEncryption.AES_256_CTR;
                    Reply(state, Protocol.Acknowledge(new byte[] { (byte)Protocol.PacketEncryption.AES_256_CTR }));
                }
                else if (value.Contains((byte)Protocol.PacketEncryption.StreamCipher))
                {
                    state.Encryption = Protocol.PacketEncryption.StreamCipher;
                    Reply(state, Protocol.Acknowledge(new byte[] { (byte)Protocol.PacketEncryption.StreamCipher }));
                }
                else if (value.Contains((byte)Protocol.PacketEncryption.None))
                {
                    state.Encryption = Protocol.PacketEncryption.None;
                    Reply(state, Protocol.Acknowledge(new byte[] { (byte)Protocol.PacketEncryption.None }));
                }
                else
                    Reply(state, Protocol.AcknowledgeFailure());
            }
            else
                Reply(state, Protocol.AcknowledgeFailure());
        }

        // Manage the IP address blacklist
        private void ProcessInstructionBlacklist(SocketState state)
        {
            var received = new ByteArray(state.Payload);
            uint command = 0x00;
            if (received.Length > 0)
                command = received.ToUInt32(0x00, 0x02);
            switch (command)
            {
                case 0x00:
                    var responseData = new ByteArray(0);
                    foreach (Properties.IPSubnet block in Properties.ApplicationSettings.Default.Blacklist)
                    {
                        // Each mask is sent as IA5 text followed by a NUL terminator.
                        responseData.Append(ByteArray.FromIA5String(block.Mask));
                        responseData.Append(new byte[] { 0x00 });
                    }
                    Reply(state, Protocol.Acknowledge(responseData.ToBytes()));
                    break;
                case 0x01:
                    var subnetMask = received.ToIA5String(0x02, received.Length - 0x02);
                    foreach (Properties.IPSubnet block in Properties.ApplicationSettings.Default.Blacklist)
                    {
                        if (block.Mask == subnetMask)
                        {
                            // Leaving the loop right after Remove keeps the foreach from
                            // continuing over a list that has just changed. Only the first exact
                            // text match is removed.
                            Properties.ApplicationSettings.Default.Blacklist.Remove(block);
                            Properties.ApplicationSettings.SaveSettings();
                            Log.WriteLine(string.Format(Properties.Resources.BlacklistingRemoved, block.Mask));
                            break;
                        }
                    }
                    Reply(state, Protocol.Acknowledge());
                    break;
                case 0x02:
                    var requestSubnetMask = received.ToIA5String(0x02, received.Length - 0x02);
                    // The text is parsed by IPSubnet. Malformed input throws and ends in
                    // ProcessReceived's error handler, which closes the connection.
                    Properties.ApplicationSettings.Default.Blacklist.Add(new Properties.IPSubnet(requestSubnetMask));
                    Properties.ApplicationSettings.SaveSettings();
                    Log.WriteLine(string.Format(Properties.Resources.Blacklisting, requestSubnetMask));
                    Reply(state, Protocol.Acknowledge());
                    break;
            }
        }

        // Retrieves or counts the number of connections (or closes a specific connection)
        private void ProcessInstructionConnections(SocketState state)
        {
            // Connection queries selected by the first two payload bytes: 0 gives details of each
            // socket, 1 gives counts per serial prefix, 2 gives the service start time, and 3
            // requests disconnects by serial pattern.
            var received = new ByteArray(state.Payload);
            uint command = 0x00;
            if (received.Length > 0)
                command = received.ToUInt32(0x00, 0x02);
            int index = 0x00;
            var response = new ByteArray(0);
            switch (command)
            {
                case 0x00:
                    while (index < socketStates.Count)
                    {
                        // Process connection
                        var item = socketStates[index];
                        // A 10-byte record per socket. Byte 0 holds the status (2 company card, 1
                        // connected, 0 otherwise), then the connect time and last activity as
                        // 4-byte times, then the address length. The 4 or 16 address bytes follow
                        // the record.
                        var header = new ByteArray(10);
                        header[0x00] = (byte)(item.IsCompanyCard ? 0x02 : item.Connected ? 0x01 : 0x00);
                        header.SetRange(0x01, ByteArray.FromTimeReal(item.ConnectedAt));
                        header.SetRange(0x05, ByteArray.FromTimeReal(item.LastActivity));
                        var ipAddressBytes = item.RemoteEndPoint.Address.GetAddressBytes();
                        header[0x09] = (byte)ipAddressBytes.Length;
                        response.Append(header.ToBytes());
                        response.Append(ipAddressBytes);
                        index++;
                    }
                    Reply(state, Protocol.Acknowledge(response.ToBytes()));
                    break;
                case 0x01:
                    var serialNumbers = new Dictionary<string, UInt16>();
                    while (index < socketStates.Count)
                    {
                        // Process connection
                        var item = socketStates[index];
                        string serialNumber;
                        // Counts sockets by serial prefix. Company cards count under "0". A
                        // missing or unusual serial counts under a space. An 8-character serial
                        // gives 2 prefix characters and a 7-character serial gives 1. "AB123456",
                        // "AB999999" and "C123456" give AB:2 and C:1.
                        if (item.IsCompanyCard)
                            serialNumber = "0";
                        else if (string.IsNullOrEmpty(item.SerialNumber))
                            serialNumber = " ";
                        else if (item.SerialNumber.Length == 8)
                            serialNumber = item.SerialNumber.Left(2);
                        else if (item.SerialNumber.Length == 7)
                            serialNumber = item.SerialNumber.Left(1);
                        else
                            serialNumber = " ";
                        if (serialNumbers.ContainsKey(serialNumber))
                            serialNumbers[serialNumber]++;
                        else
                            serialNumbers.Add(serialNumber, 1);
                        index++;
                    }
                    foreach (var pair in serialNumbers)
                    {
                        // Each count is sent as the key text, a NUL and a 16-bit count.
                        response.Append(ByteArray.FromIA5String(pair.Key));
                        response.Append(new byte[] { 0x00 });
                        response.Append(ByteArray.FromUInt16(pair.Value));
                    }
                    Reply(state, Protocol.Acknowledge(response.ToBytes()));
                    break;
                case 0x02:
                    Reply(state, Protocol.Acknowledge(ByteArray.FromTimeReal(startTime)));
                    break;
                case 0x03:
                    uint result = 0x00;
                    var uniqueID = received.ToIA5String(0x02, 8);
                    Log.WriteLine(string.Format(Properties.Resources.RequestDisconnect, uniqueID));
                    // Turns the 8-character request into a regular expression in which ? matches
                    // one character and * matches any run. "AB*" becomes ^AB.*$ and matches
                    // AB123456. Regex.Escape first turns ? and * into \? and \*, which is what the
                    // Replace calls look for.
                    var pattern = "^" + Regex.Escape(uniqueID).Replace("\\?", ".").Replace("\\*", ".*") + "$";
                    while (index < socketStates.Count)
                    {
                        // Process connection
                        var item = socketStates[index];
                        if (!string.IsNullOrEmpty(item.SerialNumber) && Regex.IsMatch(item.SerialNumber, pattern))
                        {
                            // Only marks the socket. CloseSockets closes it within about one
                            // second and replies with how many sockets were marked.
                            item.DisconnectionRequested = true;
                            result++;
                        }
                        index++;
                    }
                    Reply(state, Protocol.Acknowledge(ByteArray.FromUInt32(result)));
                    break;
            }
        }

        // Manages the log filters
        private void ProcessInstructionLogFilter(SocketState state)
        {
            // Same command layout as the blacklist: 0 lists, 1 removes one entry if present, 2
            // adds. Adding does not check for duplicates, and every change is saved at once.
            var received = new ByteArray(state.Payload);
            uint command = 0x00;
            if (received.Length > 0)
                command = received.ToUInt32(0x00, 0x02);
            switch (command)
            {
                case 0x00:
                    var responseData = new ByteArray(0);
                    foreach (string filterItem in Properties.ApplicationSettings.Default.LogFilter)
                    {
                        responseData.Append(ByteArray.FromIA5String(filterItem));
                        responseData.Append(new byte[] { 0x00 });
                    }
                    Reply(state, Protocol.Acknowledge(responseData.ToBytes()));
                    break;
                case 0x01:
                    var removeItem = received.ToIA5String(0x02, received.Length - 0x02);
                    if (Properties.ApplicationSettings.Default.LogFilter.Contains(removeItem))
                    {
                        Properties.ApplicationSettings.Default.LogFilter.Remove(removeItem);
                        Properties.ApplicationSettings.SaveSettings();
                        Log.WriteLine(string.Format(Properties.Resources.LogFilterRemoved, removeItem));
                    }
                    Reply(state, Protocol.Acknowledge());
                    break;
                case 0x02:
                    var requestItem = received.ToIA5String(0x02, received.Length - 0x02);
                    Properties.ApplicationSettings.Default.LogFilter.Add(requestItem);
                    Properties.ApplicationSettings.SaveSettings();
                    Log.WriteLine(string.Format(Properties.Resources.LogFilter, requestItem));
                    Reply(state, Protocol.Acknowledge());
                    break;
            }
        }

        private void ProcessInstructionFile(SocketState state)
        {
            var received = state.Payload;
            switch (state.Packet[1])
            {
                // Starts an upload into a fresh temp file in the working folder and reads its
                // header. The stream stays open on the socket for the 0xFD writes that follow.
                case 0xFC:
                    // Create file stream
                    state.FileStream = new FileStream(GetTempFilename(), FileMode.Create, FileAccess.Write, FileShare.Read);
                    // Process data
                    ProcessInstructionFileCreate(state, received);
                    Reply(state, Protocol.Acknowledge());
                    break;
                case 0xFD:
                    ProcessInstructionFileWrite(state, received);
                    break;
                case 0xFE:
                    ProcessInstructionFileInfo(state);
                    break;
                case 0xFA:
                    ProcessInstructionFileRead(state);
                    break;
                default:
                    Reply(state, Protocol.AcknowledgeFailure());
                    break;
            }
        }

        /// <summary>
        /// Reads the upload header. The low nibble of byte 0 is the file type, bytes 1–3 the 24-bit
        /// size, and bytes 4–7 the download date. When the header is longer than 8 bytes, a display
        /// name is built from offset 8 in a form that depends on the type. Shorter headers get "New
        /// File.bin".
        /// </summary>
        private void ProcessInstructionFileCreate(SocketState state, byte[] received)
        {
            state.FileType = (Valnenix.digiDevice.Files.Types)(received[0] & 0xF);
            if (received.Length > 8)
            {
                Encoding encoding = Encoding.GetEncoding("iso-8859-1");
                switch (state.FileType)
                {
                    case Valnenix.digiDevice.Files.Types.DriverCard:
                    case Valnenix.digiDevice.Files.Types.VehicleUnit:
                        // Byte 22 selects between the two name layouts: 14 IA5 characters at 8
                        // with 41 characters at 23, or 16 at 8 with 40 ISO-8859-1 bytes at 24 cut
                        // at the first NUL.
                        if (received[22] == 0)
                        {
                            state.Filename = ByteArray.ToIA5String(received, 8, 14) + " - " + ByteArray.ToString(received, 23, 41);
                        }
                        else
                        {
                            state.Filename = ByteArray.ToIA5String(received, 8, 16) + " - " + TrimFromNullChar(encoding.GetString(ByteArray.Subbyte(received, 24, 40)));
                        }
                        break;
                    case Valnenix.digiDevice.Files.Types.WorkshopCard:
                        if (received[21] > 0)
                        {
                            // 2.z Card has consecutive index
                            var buffer = new byte[14];
                            buffer[0] = received[21];
                            Array.Copy(received, 8, buffer, 1, 13);
                            state.Filename = ByteArray.ToString(buffer, 0, 13);
                        }
                        else
                        {
                            state.Filename = TrimFromNullChar(encoding.GetString(ByteArray.Subbyte(received, 8, 14)));
                        }
                        break;
                    default:
                        state.Filename = TrimFromNullChar(encoding.GetString(ByteArray.Subbyte(received, 8, 56)));
                        break;
                }
            }
            else
            {
                state.Filename = "New File.bin";
            }
            state.FileSize = ByteArray.ToUInt24(received, 1);
            state.DownloadDate = ByteArray.ToTimeReal(received, 4);
        }

        /// <summary>
        /// Appends one chunk. The 24-bit position at offset 0 must equal the current stream
        /// position, so a repeated or out-of-order chunk gets AcknowledgeFailure. The data after it
        /// is decrypted in 256-byte blocks. Each block's key is byte 3 of the ConnectedAt time XOR
        /// bits 8–15 of the block's absolute position. At position 0x300 with offset 0x100, that is
        /// the time byte XOR 0x04.
        /// </summary>
        private void ProcessInstructionFileWrite(SocketState state, byte[] received)
        {
            uint position = ByteArray.ToUInt24(received, 0);
            uint offset = 0x00;
            if (state.FileStream.Position == position)
            {
                var outputStream = new BinaryWriter(state.FileStream);
                var wholeBuffer = new ByteArray(0);
                do
                {
                    var block = ByteArray.Subbyte(received, (int)offset + 0x03, 0x100);
                    var key = (byte)(ByteArray.FromTimeReal(state.ConnectedAt)[3] ^ ByteArray.FromUInt24(position + offset)[1]);
                    block = Data.Decrypt(block, key);
                    wholeBuffer.Append(block);
                    offset += 0x100;
                }
                while (offset < received.Length - 0x03);
                // The last chunk is cut to the declared size, so padding past the file's end is
                // dropped. With FileSize 0x250 and position 0x200, only 0x50 bytes are written.
                // The file is then closed and archived.
                if (position + wholeBuffer.Length >= state.FileSize)
                {
                    outputStream.Write(wholeBuffer.ToBytes(), 0x00, (int)(state.FileSize - position));
                    outputStream.Close();
                    ArchiveFile(state);
                }
                else
                {
                    outputStream.Write(wholeBuffer.ToBytes());
                    outputStream.Flush();
                }
                Reply(state, Protocol.Acknowledge());
            }
            else
                Reply(state, Protocol.AcknowledgeFailure());
        }

        /// <summary>
        /// Same position rule as the plain write, but the bytes are stored as received with no
        /// block decryption. The upload is archived once the written length reaches FileSize.
        /// </summary>
        private void ProcessInstructionFileSecureWrite(SocketState state, byte[] received)
        {
            uint position = ByteArray.ToUInt24(received, 0);
            if (state.FileStream.Position == position)
            {
                var outputStream = new BinaryWriter(state.FileStream);
                outputStream.Write(received, 0x03, received.Length - 0x03);
                outputStream.Flush();
                if (position + (received.Length - 0x03) >= state.FileSize)
                {
                    outputStream.Close();
                    ArchiveFile(state);
                }
                Reply(state, Protocol.Acknowledge());
            }
            else
                Reply(state, Protocol.AcknowledgeFailure());
        }

        /// <summary>
        /// Tachograph types are parsed first. A file that fails to parse is reported and archived
        /// as an ordinary file. A file that parses but fails signature checks is reported yet still
        /// archived as a tachograph file. The temp file is deleted afterwards either way.
        /// </summary>
        private void ArchiveFile(SocketState state)
        {
            switch (state.FileType)
            {
                case Valnenix.digiDevice.Files.Types.DriverCard:
                case Valnenix.digiDevice.Files.Types.VehicleUnit:
                case Valnenix.digiDevice.Files.Types.WorkshopCard:
                    var tachoFile = new TachographFile(state.FileStream.Name);
                    bool parseSuccessful = tachoFile.IsFileParseSuccessful;
                    bool verifySuccessful = tachoFile.IsVerifySignaturesSuccessful;
                    if (!parseSuccessful)
                    {
                        var error = new ApplicationException(string.Format(Properties.Resources.CorruptFileReceived, state.SerialNumber, state.Filename), tachoFile.FileParseException);
                        var errorEventArgs = new FileExceptionEventArgs(error, state.SerialNumber, state.Filename);
                        OnFileException(errorEventArgs);
                        Log.WriteException(state, error);
                    }
                    else if (!verifySuccessful)
                    {
                        var verifyResult = tachoFile.VerifySignatures();
                        var error = new ApplicationException(string.Format(Properties.Resources.BadSignaturesInFileReceived, state.SerialNumber, state.Filename), verifyResult.Exception);
                        var errorEventArgs = new FileExceptionEventArgs(error, state.SerialNumber, state.Filename);
                        OnFileException(errorEventArgs);
                        Log.WriteException(state, error);
                    }
                    if (parseSuccessful)
                        ArchiveTachographFile(state, tachoFile);
                    else
                        ArchiveOtherFile(state);
                    break;
                default:
                    ArchiveOtherFile(state);
                    break;
            }
            // The writer was closed before this call, but the stream's Name is still available to
            // locate and remove the file.
            if (File.Exists(state.FileStream.Name))
                File.Delete(state.FileStream.Name);
        }

        /// <summary>
        /// Prepares a firmware download on an open stream. It needs state.Firmware from an earlier
        /// 0xD9 or 0x1C. Without it the lookup throws, and ProcessReceived replies with the error
        /// and closes. The file must be upgrade firmware, pass its checksum and be allowed for this
        /// serial. Otherwise FirmwareFileException is thrown.
        /// </summary>
        private void ProcessInstructionFileInfo(SocketState state)
        {
            string filename = state.Firmware.Filename;
            var fileInfo = new DeviceFile(filename);
            int length = fileInfo.Length;
            if (fileInfo.Type == Valnenix.digiDevice.Files.Types.UpgradeFirmware)
            {
                var firmware = fileInfo.Firmware;
                if (!firmware.IsChecksumCorrect())
                    throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);
                if (!firmware.IsUpgradeAllowed(state.SerialNumber))
                    throw new FirmwareFileException(Properties.Resources.FirmwareFileDeviceMismatch);
            }
            else
                throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);
            // Check if firmware file has a signature
            state.FileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            // When header byte 4 is 0xAA, the first 0x40 bytes are not sent. FileOffset makes the
            // read positions reported to the device start from 0.
            if (fileInfo.GetDeviceFileHeader()[4] == 0xAA) // Send remainder of file
            {
                length -= 0x40;
                state.FileOffset = 0x40;
                state.FileStream.Position = 0x40;
            }
            // Reply: file type plus 0x30, the 24-bit length to send, then the device file header.
            var typeByte = new byte[] { (byte)((int)fileInfo.Type + 0x30) };
            var lengthBytes = ByteArray.FromUInt24((uint)length);
            var headerBytes = fileInfo.GetDeviceFileHeader();
            Reply(state, Protocol.Acknowledge(ByteArray.Concat(typeByte, lengthBytes, headerBytes)));
        }

        /// <summary>
        /// Prepares a resumable firmware download keyed by uid. It uses the same firmware checks as
        /// the single-stream version, but copies the bytes to send into a working file read later
        /// by 0x8A and 0x80. Without state.Firmware it answers an error with code 0.
        /// </summary>
        private void ProcessInstructionSplitFileInfo(SocketState state, uint uid)
        {
            // Make sure there is no old transfer happening
            if (state.Firmware == null)
            {
                Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x00));
                return;
            }
            string filename = state.Firmware.Filename;
            var fileInfo = new DeviceFile(filename);
            int length = fileInfo.Length;
            if (fileInfo.Type == Valnenix.digiDevice.Files.Types.UpgradeFirmware)
            {
                var firmware = fileInfo.Firmware;
                if (!firmware.IsChecksumCorrect())
                    throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);
                if (!firmware.IsUpgradeAllowed(state.SerialNumber))
                    throw new FirmwareFileException(Properties.Resources.FirmwareFileDeviceMismatch);
            }
            else
                throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);
            var direction = FileTransferDirection.Download;
            string workingFilename = Path.Combine(this.workingDirectory, GetSplitFilename(state.SerialNumber, uid, direction));
            // Earlier download files for this serial are removed whatever their uid, leaving only
            // the one about to be written.
            foreach (string file in Directory.GetFiles(this.workingDirectory, string.Format("{0}_{1}_*.tmp", state.SerialNumber, direction)))
            {
                try { File.Delete(file); }
                catch { }
            }
            int offset = 0;
            var header = new byte[] { };
            // Check if firmware file has a signature
            if (ByteArray.ToHexString(fileInfo.FileContents, 0, 4) != "000817FF" && fileInfo.GetDeviceFileHeader()[4] == 0xAA) // Send remainder of file
            {
                offset = 0x40;
                length -= 0x40;
            }
            var buffer = new byte[length];
            using (var inputStream = new FileStream(state.Firmware.Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var inputReader = new BinaryReader(inputStream);
                inputStream.Position = offset;
                inputReader.Read(buffer, 0x00, length);
            }
            // Write the remainder to a new file
            using (var outputStream = new FileStream(workingFilename, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                var outputWriter = new BinaryWriter(outputStream);
                outputWriter.Write(buffer);
            }
            var typeByte = new byte[] { (byte)((int)fileInfo.Type + 0x30) };
            var lengthBytes = ByteArray.FromUInt24((uint)length);
            // For files starting with that sequence, the reply carries only the type and length,
            // with no header.
            if (ByteArray.ToHexString(fileInfo.FileContents, 0, 4) != "000817FF") // Send header and files without signature
                header = fileInfo.GetDeviceFileHeader();
            Reply(state, Protocol.Acknowledge(ByteArray.Concat(typeByte, lengthBytes, header)));
        }

        /// <summary>
        /// Sends the next block of the open firmware stream. The 16-bit payload value is the block
        /// size. Each reply starts with the position relative to FileOffset, taken before the read:
        /// with FileOffset 0x40 and the stream at 0x140, the device sees 0x100. At end of file the
        /// reader, and with it the stream, is closed.
        /// </summary>
        private void ProcessInstructionFileRead(SocketState state)
        {
            int blockLength = ByteArray.ToUInt16(state.Payload, 0);
            var filePositionBytes = ByteArray.FromUInt24((uint)(state.FileStream.Position - state.FileOffset));
            var inputReader = new BinaryReader(state.FileStream);
            byte[] buffer = inputReader.ReadBytes(blockLength);
            if (state.FileStream.Position == state.FileStream.Length)
                inputReader.Close();
            Reply(state, Protocol.Acknowledge(ByteArray.Concat(filePositionBytes, buffer)));
        }

        /// <summary>
        /// Reads from the split download file at the requested position and returns whole 256-byte
        /// blocks, each encrypted with the same position-based key used for uploads. It stops at
        /// end of file or once the requested length is covered. A request for 0x180 bytes returns
        /// two blocks, 0x200 bytes.
        /// </summary>
        private void ProcessInstructionSplitFileRead(SocketState state, byte[] received)
        {
            uint position = ByteArray.ToUInt24(received, 0);
            uint offset = 0x00;
            int length = ByteArray.ToUInt16(received, 0x03);
            // Read decrypted data from file
            state.FileStream.Position = position;
            var inputReader = new BinaryReader(state.FileStream);
            var wholeBuffer = new ByteArray(0);
            do
            {
                var block = new byte[0x100];
                if (inputReader.Read(block, 0x00, 0x100) == 0)
                    break;
                var key = (byte)(ByteArray.FromTimeReal(state.ConnectedAt)[3] ^ ByteArray.FromUInt24(position + offset)[1]);
                block = Data.Encrypt(block, key);
                wholeBuffer.Append(block);
                offset += 0x100;
            }
            while (wholeBuffer.Length < length);
            Reply(state, Protocol.Acknowledge(wholeBuffer.ToBytes()));
        }

        /// <summary>
        /// Returns exactly the bytes read at the requested position and length, without block
        /// encryption.
        /// </summary>
        private void ProcessInstructionSplitFileSecureRead(SocketState state, byte[] received)
        {
            uint position = ByteArray.ToUInt24(received, 0);
            int length = ByteArray.ToUInt16(received, 0x03);
            // Read encrypted data from file
            state.FileStream.Position = position;
            var inputReader = new BinaryReader(state.FileStream);
            byte[] buffer = new byte[length];
            int bytesRead = inputReader.Read(buffer, 0x00, length);
            Reply(state, Protocol.Acknowledge(ByteArray.Subbyte(buffer, 0, bytesRead)));
        }

        /// <summary>
        /// Resumable transfers. The first 4 payload bytes are the uid, and the rest goes to the
        /// shared handlers. The working file is opened for each packet and closed in finally, so a
        /// transfer can continue over a new connection as long as the device sends the same serial
        /// and uid.
        /// </summary>
        private void ProcessInstructionSplitFile(SocketState state)
        {
            var received = state.Payload;
            uint uid = ByteArray.ToUInt32(received, 0);
            switch (state.Packet[1])
            {
                case 0x8C:
                    // Create file stream
                    if (SplitFileOpen(state, uid, FileTransferDirection.Upload))
                    {
                        uint position = 0;
                        try
                        {
                            // Process data
                            ProcessInstructionFileCreate(state, ByteArray.Subbyte(received, 4, received.Length - 4));
                            position = (uint)state.FileStream.Position;
                        }
                        finally
                        {
                            state.FileStream.Close();
                        }
                        Reply(state, Protocol.Acknowledge(ByteArray.FromUInt24(position)));
                    }
                    break;
                case 0x8D:
                    // Writes are only accepted once 0x8C has created the working file. Otherwise
                    // SplitFileCheck replies with error 0x05.
                    if (SplitFileCheck(state, uid, FileTransferDirection.Upload))
                    {
                        try
                        {
                            // Process data
                            ProcessInstructionFileWrite(state, ByteArray.Subbyte(received, 4, received.Length - 4));
                        }
                        finally
                        {
                            state.FileStream.Close();
                        }
                    }
                    break;
                case 0x83:
                    // Make sure file already exists (has been opened)
                    if (SplitFileCheck(state, uid, FileTransferDirection.Upload))
                    {
                        try
                        {
                            // Process data
                            ProcessInstructionFileSecureWrite(state, ByteArray.Subbyte(received, 4, received.Length - 4));
                        }
                        finally
                        {
                            state.FileStream.Close();
                        }
                    }
                    break;
                case 0x8E:
                    ProcessInstructionSplitFileInfo(state, uid);
                    break;
                case 0x8A:
                    if (SplitFileCheck(state, uid, FileTransferDirection.Download))
                    {
                        try
                        {
                            ProcessInstructionSplitFileRead(state, ByteArray.Subbyte(received, 4, received.Length - 4));
                        }
                        finally
                        {
                            state.FileStream.Close();
                        }
                    }
                    break;
                case 0x80:
                    if (SplitFileCheck(state, uid, FileTransferDirection.Download))
                    {
                        try
                        {
                            ProcessInstructionSplitFileSecureRead(state, ByteArray.Subbyte(received, 4, received.Length - 4));
                        }
                        finally
                        {
                            state.FileStream.Close();
                        }
                    }
                    break;
                // Ends a split download by removing its working file and recording the firmware as
                // delivered.
                case 0x8B:
                    string workingFilename = Path.Combine(this.workingDirectory, GetSplitFilename(state.SerialNumber, uid, FileTransferDirection.Download));
                    if (File.Exists(workingFilename))
                        File.Delete(workingFilename);
                    DataStorage.Firmware.Delivered(state.SerialNumber);
                    Reply(state, Protocol.Acknowledge());
                    break;
                default:
                    Reply(state, Protocol.AcknowledgeFailure());
                    break;
            }
        }
        
        /// <summary>
        /// Refreshes the driver, vehicle or workshop record from the parsed file, then stores the
        /// file in the archive. Other tachograph types return without archiving, which leaves the
        /// temp file to be deleted by ArchiveFile.
        /// </summary>
        private void ArchiveTachographFile(SocketState state, TachographFile tachoFile)
        {
            string message;
            switch (tachoFile.Type)
            {
                case Valnenix.Files.Types.DriverCard:
                    var driverCard = tachoFile.DriverCard;
                    var employee = DataStorage.Employee;
                    employee.Open(state.GroupName, driverCard.CardNumber.driverIdentification, driverCard.DrivingLicenceNumber);
                    employee.DrivingLicenceNumber = driverCard.DrivingLicenceNumber;
                    employee.CardNumber = driverCard.CardNumber.driverIdentification;
                    employee.Forename = driverCard.CardHolderFirstNames.TrimEnd();
                    employee.Surname = driverCard.CardHolderSurname.TrimEnd();
                    employee.LastUpload = DateTime.UtcNow;
                    employee.Save();
                    break;
                case Valnenix.Files.Types.VehicleUnit:
                    var vehicleUnit = tachoFile.VehicleUnit;
                    var vehicle = DataStorage.Vehicle;
                    vehicle.Open(state.GroupName, vehicleUnit.VehicleRegistrationNumber.Trim());
                    vehicle.LastUpload = DateTime.UtcNow;
                    vehicle.Save();
                    break;
                case Valnenix.Files.Types.WorkshopCard:
                    var workshopCard = tachoFile.WorkshopCard;
                    var workshop = DataStorage.Employee;
                    // Workshop cards are keyed by owner identification joined with the consecutive
                    // index.
                    workshop.Open(state.GroupName, workshopCard.CardNumber.ownerIdentification + workshopCard.CardNumber.cardConsecutiveIndex);
                    workshop.CardNumber = workshopCard.CardNumber.ownerIdentification + workshopCard.CardNumber.cardConsecutiveIndex;
                    workshop.Forename = workshopCard.CardHolderFirstNames.TrimEnd();
                    workshop.Surname = workshopCard.CardHolderSurname.TrimEnd();
                    workshop.LastUpload = DateTime.UtcNow;
                    workshop.Save();
                    break;
                default:
                    return;
            }
            DataStorage.Archive.SaveTachographFile(state.SerialNumber, state.GroupName, (DateTime)state.DownloadDate, state.FileStream.Name, out message);
            Log.WriteLine(message);
        }

        private void ArchiveOtherFile(SocketState state)
        {
            string message;
            DataStorage.Archive.SaveOtherFile(state.SerialNumber, state.GroupName, (DateTime)state.DownloadDate, state.FileType.ToString(), state.Filename, state.FileStream.Name, out message);
            Log.WriteLine(message);
        }

        /// <summary>
        /// Picks random names in the working folder until one is free. The .tmp extension lets
        /// CleanTempFiles remove abandoned uploads.
        /// </summary>
        private string GetTempFilename()
        {
            string filename;
            do
            {
                filename = System.IO.Path.Combine(this.workingDirectory, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".tmp");
            }
            while (File.Exists(filename));
            Log.WriteLine("Using temporary file '" + filename + "'.");
            return filename;
        }

        /// <summary>
        /// Deletes other uploads for this serial and direction, keeping the current uid's file so
        /// its partial content can be appended to. Always returns true.
        /// </summary>
        private bool SplitFileOpen(SocketState state, uint uid, FileTransferDirection direction)
        {
            string workingFilename = Path.Combine(this.workingDirectory, GetSplitFilename(state.SerialNumber, uid, direction));
            foreach (string file in Directory.GetFiles(this.workingDirectory, string.Format("{0}_{1}_*.tmp", state.SerialNumber, direction)))
            {
                if (file != workingFilename)
                {
                    try { File.Delete(file); }
                    catch { }
                }
            }
            state.FileStream = new FileStream(workingFilename, FileMode.Append, FileAccess.Write, FileShare.Read);
            return true;
        }

        /// <summary>
        /// Opens an existing working file: for append on upload, read-only on download. A missing
        /// file is answered with error 0x05 and returns false, so the caller does nothing more.
        /// </summary>
        private bool SplitFileCheck(SocketState state, uint uid, FileTransferDirection direction)
        {
            string workingFilename = Path.Combine(this.workingDirectory, GetSplitFilename(state.SerialNumber, uid, direction));
            if (File.Exists(workingFilename))
            {
                if (direction == FileTransferDirection.Upload)
                {
                    state.FileStream = new FileStream(workingFilename, FileMode.Append, FileAccess.Write, FileShare.Read);
                    return true;
                }
                else if (direction == FileTransferDirection.Download)
                {
                    state.FileStream = new FileStream(workingFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
                    return true;
                }
            }
            Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x05));
            return false;
        }

        /// <summary>
        /// Gives serial_direction_uid.tmp with the uid as 8 hex digits. Serial "AB123456", uid 0x1F
        /// and Upload give "AB123456_Upload_0000001F.tmp". The serial comes from the device, so
        /// characters not allowed in file names, path separators included, are rejected first.
        /// </summary>
        private string GetSplitFilename(string serialNumber, uint uid, FileTransferDirection direction)
        {
            if (serialNumber == null || serialNumber.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Serial number is not a valid file name part.", nameof(serialNumber));
            return string.Format("{0}_{2}_{1:X8}.tmp", serialNumber, uid, direction);
        }

        /// <summary>
        /// Cuts at the first NUL. "ABC\0\0x" becomes "ABC", and text without a NUL is returned
        /// unchanged.
        /// </summary>
        private string TrimFromNullChar(string text)
        {
            int position = text.IndexOf('\x00');
            if (position >= 0)
                return text.Substring(0, position);
            else
                return text;
        }

        /// <summary>
        /// Timer callback every 10 seconds. It deletes .tmp files in the working folder not written
        /// for 72 hours, which ends abandoned uploads and split transfers. Every error is swallowed
        /// so the timer callback never throws.
        /// </summary>
        private void CleanTempFiles(Object state)
        {
            try
            {
                foreach (string file in Directory.GetFiles(this.workingDirectory, "*.tmp"))
                {
                    if (File.GetLastWriteTimeUtc(file) < DateTime.UtcNow.AddHours(-72))
                    {
                        try { File.Delete(file); }
                        catch { }
                    }
                }
            }
            catch { }
        }

        private void ProcessInstructionMessage(SocketState state)
        {
            var received = new ByteArray(state.Payload);
            digiCentral.DataStore.MessageBase item = null;
            digiCentral.DataStore.SMSMessagesBase smsItems = null;
            switch (state.Packet[1])
            {
                // SMS sender login, allowed before authentication. Like the device hello, it
                // replies with the connection time and leaves the socket unauthenticated until
                // 0xD4 succeeds.
                case 0x33:
                    state.Authenticated = false;
                    state.SerialNumber = received.ToIA5String(0, 8);
                    var smsSender = DataStorage.SMSSender;
                    smsSender.Open(state.SerialNumber);
                    if (smsSender.Authorised)
                        Reply(state, Protocol.Acknowledge(ByteArray.FromTimeReal(state.ConnectedAt)));
                    else
                    {
                        Reply(state, Protocol.AcknowledgeError(0x33, Properties.ApplicationSettings.Default.UnauthorisedDeviceMessage));
                        Thread.Sleep(5000);
                        state.Close();
                    }
                    break;
                case 0x36:
                    // Return an SMS message queued for sending to this device
                    smsItems = DataStorage.SMSMessages;
                    smsItems.Open(state.SerialNumber);
                    if (smsItems.Count == 0)
                        Reply(state, Protocol.Acknowledge());
                    else
                    {
                        // Only the oldest queued message is returned. It stays queued until 0x35
                        // reports it sent.
                        var smsMessage = smsItems[0];
                        // Encode message, mobile number and SMS identifier
                        byte[] smsIdentifierBytes = ByteArray.FromUInt32((uint)smsMessage.ID);
                        byte[] mobileNumberBytes = ByteArray.FromIA5String(smsMessage.MobileNumber);
                        byte[] messageBytes = System.Text.Encoding.Unicode.GetBytes(smsMessage.Message);
                        // Packet must end on 256 (0x100) byte boundary for encrypted transfer
                        int messageSize = (int)(Math.Ceiling((double)(smsIdentifierBytes.Length + mobileNumberBytes.Length + messageBytes.Length + 3) / 0x100) * 0x100);
                        var wholeBuffer = new ByteArray(messageSize);
                        var partBuffer = new ByteArray(0);
                        partBuffer.Append(ByteArray.Concat(smsIdentifierBytes, mobileNumberBytes, new byte[] { 0x00 }));
                        partBuffer.Append(ByteArray.Concat(messageBytes, new byte[] { 0x00 }));
                        wholeBuffer.SetRange(0, partBuffer.ToBytes());
                        // Encrypt message in 256 (0x100) byte blocks
                        partBuffer = new ByteArray(0);
                        // Each block is encrypted with the position-based key used for file
                        // transfers, counting offsets from the start of the message.
                        for (uint offset = 0; offset < (uint)wholeBuffer.Length; offset += 0x100)
                        {
                            var block = wholeBuffer.Subbyte((int)offset, 0x100);
                            var key = (byte)(ByteArray.FromTimeReal(state.ConnectedAt)[3] ^ ByteArray.FromUInt24(offset)[1]);
                            block = Data.Encrypt(block, key);
                            partBuffer.Append(block);
                        }
                        Reply(state, Protocol.Acknowledge(partBuffer.ToBytes()));
                    }
                    break;
                case 0x35:
                    // Mark SMS message as sent using its client generated identifier
                    smsItems = DataStorage.SMSMessages;
                    // The 4-byte identifier is followed by status text that fills the rest of the
                    // payload.
                    smsItems.Sent(state.SerialNumber, (int)received.ToUInt32(0, 4), received.ToIA5String(4, received.Length - 4));
                    Reply(state, Protocol.Acknowledge());
                    break;
                case 0x3A:
                    // The device counts messages from 1, and the position refers to the list
                    // loaded by the last 0xD3 hello on this socket.
                    var messageIndex = received[0] - 1;
                    item = state.Messages[messageIndex];
                    Reply(state, Protocol.Acknowledge(ByteArray.FromIA5String(item.Text)));
                    break;
                case 0x3D:
                    var deleteMessageIndex = received[0] - 1;
                    item = state.Messages[deleteMessageIndex];
                    item.Delete();
                    Reply(state, Protocol.Acknowledge());
                    break;
                default:
                    Reply(state, Protocol.AcknowledgeFailure());
                    break;
            }
        }

        private void ProcessInstructionTask(SocketState state)
        {
            switch (state.Packet[1])
            {
                case 0x1C:
                    // Return next pending task and next firmware if existing
                    ProcessInstructionTaskCheck(state);
                    break;
                case 0x10:
                    // Return next pending task
                    ProcessInstructionTaskRead(state);
                    break;
                case 0x1A:
                    // Mark the next pending task as being delivered
                    ProcessInstructionTaskDelivered(state);
                    break;
                case 0x15:
                    // Task response: the task id at 0, the time at 4, an 18-character answer at 8
                    // and 3 further bytes at 26.
                    var data = state.Payload;
                    DataStorage.Tasks.Response(state.SerialNumber, (int)ByteArray.ToUInt32(data, 0),
                        (DateTime)ByteArray.ToTimeReal(data, 4), ByteArray.ToIA5String(data, 8, 18), ByteArray.Subbyte(data, 26, 3));
                    Reply(state, Protocol.Acknowledge());
                    break;
                case 0x1F:
                    DataStorage.Firmware.Delivered(state.SerialNumber);
                    Reply(state, Protocol.Acknowledge());
                    break;
                case 0x16:
                    // return pending command
                    Reply(state, Protocol.Acknowledge(state.Command.Command));
                    break;
                case 0x12:
                    // response to pending command
                    state.Command.Response(state.SerialNumber, state.Payload);
                    Reply(state, Protocol.Acknowledge());
                    break;
                default:
                    Reply(state, Protocol.AcknowledgeFailure());
                    break;
            }
        }

        /// <summary>
        /// Reports three flags: a pending task, available firmware and a pending command. It keeps
        /// each item on the socket for the instructions that follow.
        /// </summary>
        private void ProcessInstructionTaskCheck(SocketState state)
        {
            var returnData = new ByteArray(3);
            // Check task
            var taskStore = DataStorage.Tasks;
            taskStore.Open(state.SerialNumber);
            if (taskStore.Count > 0)
            {
                state.Task = taskStore[0];
                returnData[0] = 0x01;
            }
            else
                state.Task = null;
            // Check firmware
            var firmwareStore = DataStorage.Firmware;
            if (firmwareStore.Open(state.SerialNumber, state.FirmwareVersion))
            {
                state.Firmware = firmwareStore;
                returnData[1] = 0x01;
            }
            else
                state.Firmware = null;
            // Check command
            var commandStore = DataStorage.Command;
            if (commandStore.Open(state.SerialNumber))
            {
                state.Command = commandStore;
                returnData[2] = 0x01;
            }
            else
                state.Command = null;
            Reply(state, Protocol.Acknowledge(returnData.ToBytes()));
        }

        /// <summary>
        /// Marks the current task delivered, then reloads the list. The reply says whether another
        /// task follows, and that task becomes the current one.
        /// </summary>
        private void ProcessInstructionTaskDelivered(SocketState state)
        {
            state.Task.Delivered();
            // Check for and load next task, if present
            var returnData = new byte[] { 0x00 };
            var taskStore = DataStorage.Tasks;
            taskStore.Open(state.SerialNumber);
            if (taskStore.Count > 0)
            {
                returnData = new byte[] { 0x01 };
                state.Task = taskStore[0];
            }
            else
            {
                returnData = new byte[] { 0x00 };
                state.Task = null;
            }
            Reply(state, Protocol.Acknowledge(returnData));
        }

        /// <summary>
        /// A first byte of 0 asks for a 128-byte fixed block followed by the first 128 characters
        /// of the message, which has a NUL appended. Any other value asks for the rest of the
        /// message beyond character 128. A 200-character message (201 with the NUL) therefore comes
        /// as 128 characters plus 73.
        /// </summary>
        private void ProcessInstructionTaskRead(SocketState state)
        {
            var received = state.Payload;
            ByteArray returnData;
            var task = state.Task;
            string message = task.Message + '\x00';
            if (received[0] == 0x00)
            {
                returnData = new ByteArray(128);
                // Initialise with 0xFF instead of 0x00 for unset
                for (int i = 0x00; i <= 0x0C; i++)
                    returnData[i] = 0xFF;
                for (int i = 0x67; i <= 0x7F; i++)
                    returnData[i] = 0xFF;
                returnData.SetRange(0x01, ByteArray.FromUInt32((uint)task.ID));
                returnData.SetRange(0x05, ByteArray.FromTimeReal(task.DateDue));
                // Response texts start at 0x0D, 0x1F, 0x31, 0x43 and 0x55, 18 bytes apart. Only
                // the first is always written.
                returnData.SetRange(0x0D, ByteArray.FromIA5String(task.Response1));
                if (!string.IsNullOrEmpty(task.Response2))
                    returnData.SetRange(0x1F, ByteArray.FromIA5String(task.Response2));
                if (!string.IsNullOrEmpty(task.Response3))
                    returnData.SetRange(0x31, ByteArray.FromIA5String(task.Response3));
                if (!string.IsNullOrEmpty(task.Response4))
                    returnData.SetRange(0x43, ByteArray.FromIA5String(task.Response4));
                if (!string.IsNullOrEmpty(task.Response5))
                    returnData.SetRange(0x55, ByteArray.FromIA5String(task.Response5));
                // Download tasks set the task type byte (0xF3 if automatic, 0xF7 otherwise) and
                // the download type. Start and end dates are written only for the listed TREP02
                // values. TREP02 and the TREP table follow at 0x74 and 0x75.
                if (task.DownloadSetting != null)
                {
                    returnData[0] = (byte)(task.Automatic ? 0xF3 : 0xF7);
                    returnData[0x6B] = (byte)task.DownloadSetting.DownloadType;
                    if (task.DownloadSetting.TREP02 == 0x40 || task.DownloadSetting.TREP02 == 0xE0 || task.DownloadSetting.TREP02 == 0xEE || task.DownloadSetting.TREP02 == 0xFC)
                    {
                        returnData.SetRange(0x6C, ByteArray.FromTimeReal(task.DownloadSetting.DownloadStartDate));
                        returnData.SetRange(0x70, ByteArray.FromTimeReal(task.DownloadSetting.DownloadEndDate));
                    }
                    returnData[0x74] = task.DownloadSetting.TREP02;
                    for (int i = 0; i < DownloadSetting.MaxTREP; i++)
                        returnData[0x75 + i] = task.DownloadSetting.TREP[i];
                }
                returnData.Append(ByteArray.FromIA5String(message.Left(128)));
            }
            else if (message.Length > 128)
                returnData = new ByteArray(ByteArray.FromIA5String(message.Substring(128)));
            else
                returnData = new ByteArray(0);
            Reply(state, Protocol.Acknowledge(returnData.ToBytes()));
        }

        // Clock in/out from vehicle
        private void ProcessInstructionClock(SocketState state)
        {
            // Clock event: state at byte 0 and time at bytes 1–4. A 21-byte payload also carries
            // eight 16-bit durations: recorded rest, available, work and drive at 5–11, then the
            // adjusted values at 13–19. The driver is the one named by the last hello on this
            // socket.
            if (state.Packet[1] == 0x05)
            {
                var received = state.Payload;
                var employee = DataStorage.Employee;
                employee.Open(state.GroupName, state.DriverCardNumber, state.DriverLicenceNumber);
                // Update clock state
                Durations durations = new Durations();
                if (received.Length == 21)
                {
                    // Clock out has been requested
                    durations.Recorded.Rest = ByteArray.ToUInt16(received, 5);
                    durations.Recorded.Available = ByteArray.ToUInt16(received, 7);
                    durations.Recorded.Work = ByteArray.ToUInt16(received, 9);
                    durations.Recorded.Drive = ByteArray.ToUInt16(received, 11);
                    durations.Adjusted.Rest = ByteArray.ToUInt16(received, 13);
                    durations.Adjusted.Available = ByteArray.ToUInt16(received, 15);
                    durations.Adjusted.Work = ByteArray.ToUInt16(received, 17);
                    durations.Adjusted.Drive = ByteArray.ToUInt16(received, 19);
                }
                DataStorage.ClockingLog.Append(state.SerialNumber, state.DriverCardNumber, state.DriverLicenceNumber, (ClockStates)received[0], ByteArray.ToTimeReal(received, 1), durations);
                employee.ClockState = (ClockStates)received[0];
                employee.Save();
                Reply(state, Protocol.Acknowledge());
            }
            else
                Reply(state, Protocol.AcknowledgeFailure());
        }

        /// <summary>
        /// Company card instructions. A ReceiveErrorException raised while relaying to the card is
        /// answered with error code 0 and logged, keeping the connection. Anything else propagates
        /// to ProcessReceived.
        /// </summary>
        private void ProcessInstructionCard(SocketState state)
        {
            try
            {
                byte[] received;
                switch (state.Packet[1])
                {
                    // Identification
                    case 0x44:
                        // Open/create company card entry in database
                        received = state.Payload;
                        // The payload is NUL-separated ASCII text: the card id, the key and an
                        // optional third field.
                        var toolInformation = System.Text.Encoding.ASCII.GetString(received).Split(new char[] { '\x00' });
                        var newCard = DataStorage.CompanyCard;
                        newCard.Open(toolInformation[0], toolInformation[1], toolInformation.Length > 2 ? toolInformation[2] : string.Empty);
                        if (newCard.Authorised)
                        {
                            // Add socket to company card list
                            state.IsCompanyCard = true;
                            state.CompanyCardID = toolInformation[0];
                            state.CompanyCardKey = toolInformation[1];
                            companyCardSockets.Add(state);
                            Reply(state, Protocol.Acknowledge());
                        }
                        else
                            Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x05, Properties.Resources.CompanyCardDetailsIncorrect));
                        break;
                    // Share
                    case 0x45:
                        received = state.Payload;
                        // A share is accepted only if the identifier matches a card connected
                        // here. The connection then becomes authenticated without the 0xD4
                        // exchange.
                        string sharedCompanyCardIdentifier = ByteArray.ToIA5String(received);
                        if (companyCardSockets.FindAll(sharedCompanyCardIdentifier).Count > 0)
                        {
                            state.CompanyCardKey = sharedCompanyCardIdentifier;
                            state.Authenticated = true;
                            state.IsShare = true;
                            Reply(state, Protocol.Acknowledge());
                        }
                        else
                            Reply(state, Protocol.AcknowledgeFailure());
                        break;
                    case 0x40:
                        ProcessInstructionCardOpen(state);
                        break;
                    case 0x4C:
                        ProcessInstructionCardCommand(state);
                        break;
                    case 0x4F:
                        ProcessInstructionCardClose(state);
                        break;
                    case 0x4E:
                        received = state.Payload;
                        // Error report with three NUL-separated fields and an optional fourth,
                        // stored against the company card.
                        var errorDetails = System.Text.Encoding.ASCII.GetString(received).Split(new char[] { '\x00' });
                        DataStorage.CompanyCard.Error(errorDetails[0], errorDetails[1], errorDetails[2], errorDetails.Length > 3 ? errorDetails[3] : string.Empty);
                        Reply(state, Protocol.Acknowledge());
                        break;
                    default:
                        Reply(state, Protocol.AcknowledgeFailure());
                        break;
                }
            }
            catch (ReceiveErrorException error)
            {
                Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x00));
                Log.WriteCompanyCardError(state, error.Message);
            }
            catch { throw; }
        }

        /// <summary>
        /// Selects a card for this vehicle session. A non-share session takes the card key from its
        /// vehicle record, which needs the registration from 0x75. With no card connected locally,
        /// it tries another server on the network. Otherwise the first card that is not Busy is
        /// reserved and opened. When every card is busy, error 0x0B is sent and the event recorded.
        /// </summary>
        private void ProcessInstructionCardOpen(SocketState state)
        {
            VehicleBase vehicle;
            if (!state.IsShare)
            {
                vehicle = DataStorage.Vehicle;
                vehicle.Open(state.GroupName, state.Registration);
                vehicle.Save();
                state.CompanyCardKey = vehicle.CompanyCard;
            }
            if (string.IsNullOrEmpty(state.CompanyCardKey))
            {
                Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x05));
                Log.WriteCompanyCardError(state, Properties.Resources.CompanyCardNotOnVehicle);
                return;
            }
            var sockets = companyCardSockets.FindAll(state.CompanyCardKey);
            // A share session never searches the network. With no matching card, the loop below
            // finds nothing and the busy error is sent.
            if (sockets.Count == 0 && !state.IsShare)
            {
                // Company card not found, locate company card on network
                if (LocateCompanyCardOnNetwork(state))
                {
                    // Begin open command
                    var result = ExecuteCommand(state.CompanyCardSocket, Protocol.CardOpen());
                    Reply(state, Protocol.Acknowledge(result));
                }
                else
                {
                    Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x05));
                    Log.WriteCompanyCardError(state, Properties.Resources.CompanyCardNotFound);
                }
                return;
            }
            else
            {
                foreach (var socket in sockets)
                {
                    if (!socket.Busy)
                    {
                        state.CompanyCardSocket = socket;
                        // Busy reserves the card until ProcessInstructionCardClose clears it.
                        socket.Busy = true;
                        var result = ExecuteCommand(socket, Protocol.CardOpen());
                        Reply(state, Protocol.Acknowledge(result));
                        return;
                    }
                }
                Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x0B));
                Log.WriteCompanyCardError(state, Properties.Resources.CompanyCardBusy);
                DataStorage.CompanyCard.Busy(state.GroupName, state.CompanyCardKey, state.SerialNumber, state.Registration);
                return;
            }
        }

        /// <summary>
        /// Relays one card command to the reserved card and returns the card's answer. For
        /// non-share sessions it also tracks the command bytes, for two purposes: remembering the
        /// selected file, used in failure reports on close, and capturing the card identification
        /// as it passes through.
        /// </summary>
        private void ProcessInstructionCardCommand(SocketState state)
        {
            var received = new ByteArray(state.Payload);
            var companyCard = state.CompanyCardSocket;
            if (string.IsNullOrEmpty(state.CompanyCardKey))
            {
                Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x05));
                Log.WriteCompanyCardError(state, Properties.Resources.CompanyCardNotOnVehicle);
                return;
            }
            if (companyCard == null)
            {
                Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x05));
                Log.WriteCompanyCardError(state, Properties.Resources.CompanyCardNotFound);
                return;
            }
            var result = ExecuteCommand(companyCard, Protocol.CardCommand(received.ToBytes()));
            Reply(state, Protocol.Acknowledge(result));
            if (!state.IsShare)
            {
                var correctResponse = new byte[] { 0x90, 0x00 };
                // The matched command prefixes record the two-byte file identifier that was
                // selected or read, as the inline notes describe.
                if (received.Length >= 7 && received.Subbyte(0, 5).SequenceEqual(new byte[] { 0x00, 0xA4, 0x02, 0x0C, 0x02 }))
                    state.InterceptSelectedFile = received.Subbyte(5, 2); /* File identifier */
                else if (received.Length >= 9 && received.Subbyte(0, 7).SequenceEqual(new byte[] { 0x0C, 0xA4, 0x02, 0x0C, 0x0E, 0x81, 0x02 }))
                    state.InterceptSelectedFile = received.Subbyte(7, 2); /* File identifier */
                else if (received.Length >= 4 && received.Subbyte(0, 4).SequenceEqual(new byte[] { 0x0C, 0xB0, 0x81, 0x00 }))
                    state.InterceptSelectedFile = new byte[] { 0x05, 0x01 }; /* Card Icc Identification II - EF 0x0501 */
                else if (received.Length >= 4 && received.Subbyte(0, 4).SequenceEqual(new byte[] { 0x00, 0xB0, 0x82, 0x00 }))
                    state.InterceptSelectedFile = new byte[] { 0xC1, 0x00 }; /* Back Up Name - EF 0xC100*/
                else if (received.Length >= 4 && received.Subbyte(0, 4).SequenceEqual(new byte[] { 0x0C, 0xB0, 0x86, 0x00 }))
                {
                    // This read returns identification directly. If the answer ends with the
                    // expected two bytes (correctResponse), card number, expiry and company name
                    // are parsed from result bytes 3–67 and 68–141 and stored. The method then
                    // returns early, so the selection state machine below is skipped.
                    state.InterceptSelectedFile = new byte[] { 0x05, 0x20 }; /* Card Identification - EF 0x0520 */
                    state.InterceptState = InterceptCompanyCardIdentificationStage.SecureMessaging;
                    if (correctResponse.SequenceEqual(ByteArray.Subbyte(result, result.Length - 2, 2)))
                    {
                        var cardIdentification = new CardIdentification(ByteArray.Subbyte(result, 3, 65));
                        var companyCardHolderIdentification = new CompanyCardHolderIdentification(ByteArray.Subbyte(result, 68, 74));
                        DataStorage.CompanyCard.Identification(state.GroupName, state.CompanyCardKey, cardIdentification.cardNumber.ToString(), (DateTime)cardIdentification.cardExpiryDate, companyCardHolderIdentification.companyName);
                        state.InterceptState = InterceptCompanyCardIdentificationStage.None;
                    }
                    return;
                }
                // Selecting file 0520 arms the state machine. The following read captures
                // identification either straight from its answer or, when the answer is only the
                // listed two bytes, from the next response command.
                if (received.Length >= 7 && received.Subbyte(0, 7).SequenceEqual(new byte[] { 0x00, 0xA4, 0x02, 0x0C, 0x02, 0x05, 0x20 }))
                {
                    state.InterceptState = InterceptCompanyCardIdentificationStage.Select0520; /* State 1 */
                }
                else if (received.Length >= 9 && received.Subbyte(0, 9).SequenceEqual(new byte[] { 0x0C, 0xA4, 0x02, 0x0C, 0x0E, 0x81, 0x02, 0x05, 0x20 }))
                {
                    state.InterceptState = InterceptCompanyCardIdentificationStage.Select0520; /* State 2 */
                }
                else if (received.Length >= 10 && state.InterceptState == InterceptCompanyCardIdentificationStage.Select0520 && received.Subbyte(0, 10).SequenceEqual(new byte[] { 0x0C, 0xB0, 0x00, 0x00, 0x09, 0x97, 0x01, 0x8B, 0x8E, 0x04 }))
                {
                    /* Identification */
                    if ((new byte[] { 0x61, 0x94 }).SequenceEqual(result))
                        state.InterceptState = InterceptCompanyCardIdentificationStage.SecureMessaging;
                    else if (correctResponse.SequenceEqual(ByteArray.Subbyte(result, result.Length - 2, 2)))
                    {
                        var cardIdentification = new CardIdentification(ByteArray.Subbyte(result, 3, 65));
                        var companyCardHolderIdentification = new CompanyCardHolderIdentification(ByteArray.Subbyte(result, 68, 74));
                        DataStorage.CompanyCard.Identification(state.GroupName, state.CompanyCardKey, cardIdentification.cardNumber.ToString(), (DateTime)cardIdentification.cardExpiryDate, companyCardHolderIdentification.companyName);
                        state.InterceptState = InterceptCompanyCardIdentificationStage.None;
                    }
                }
                else if (received.Length >= 10 && state.InterceptState == InterceptCompanyCardIdentificationStage.Select0520 && received.Subbyte(0, 10).SequenceEqual(new byte[] { 0x0C, 0xB0, 0x00, 0x00, 0x0D, 0x97, 0x01, 0x8B, 0x8E, 0x08 }))
                {
                    /* Enhanced Identification */
                    if ((new byte[] { 0x61, 0x9C }).SequenceEqual(result))
                        state.InterceptState = InterceptCompanyCardIdentificationStage.SecureMessaging;
                    else if (correctResponse.SequenceEqual(ByteArray.Subbyte(result, result.Length - 2, 2)))
                    {
                        var cardIdentification = new CardIdentification(ByteArray.Subbyte(result, 3, 65));
                        var companyCardHolderIdentification = new CompanyCardHolderIdentification(ByteArray.Subbyte(result, 68, 74));
                        DataStorage.CompanyCard.Identification(state.GroupName, state.CompanyCardKey, cardIdentification.cardNumber.ToString(), (DateTime)cardIdentification.cardExpiryDate, companyCardHolderIdentification.companyName);
                        state.InterceptState = InterceptCompanyCardIdentificationStage.None;
                    }
                }
                else if (received.Length >= 4 && state.InterceptState == InterceptCompanyCardIdentificationStage.SecureMessaging && received.Subbyte(0, 4).SequenceEqual(new byte[] { 0x00, 0xC0, 0x00, 0x00 }))
                {
                    var cardIdentification = new CardIdentification(ByteArray.Subbyte(result, 3, 65));
                    var companyCardHolderIdentification = new CompanyCardHolderIdentification(ByteArray.Subbyte(result, 68, 74));
                    DataStorage.CompanyCard.Identification(state.GroupName, state.CompanyCardKey, cardIdentification.cardNumber.ToString(), (DateTime)cardIdentification.cardExpiryDate, companyCardHolderIdentification.companyName);
                    state.InterceptState = InterceptCompanyCardIdentificationStage.None;
                }
                else if (!received.Subbyte(0, 4).SequenceEqual(new byte[] { 0x00, 0xC0, 0x00, 0x00 })) /* NOT GET RESPONSE */
                {
                    state.InterceptState = InterceptCompanyCardIdentificationStage.None;/* State 0 */
                }
            }
        }

        /// <summary>
        /// Ends the card session. A first payload byte above 0 stores the vehicle's
        /// LastAuthenticated time and records a failure entry with zero codes. A 0 byte followed by
        /// a two-byte code records that code together with the last selected file. The card is then
        /// closed, released from Busy and detached from this session.
        /// </summary>
        private void ProcessInstructionCardClose(SocketState state)
        {
            var received = state.Payload;
            var companyCard = state.CompanyCardSocket;
            if (string.IsNullOrEmpty(state.CompanyCardKey))
            {
                Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x05));
                Log.WriteCompanyCardError(state, Properties.Resources.CompanyCardNotOnVehicle);
                return;
            }
            if (companyCard == null)
            {
                Reply(state, Protocol.AcknowledgeError(state.Packet[1], 0x05));
                Log.WriteCompanyCardError(state, Properties.Resources.CompanyCardNotFound);
                return;
            }
            if (!state.IsShare)
            {
                if (received.Length > 0 && received[0] > 0x00)
                {
                    var vehicle = DataStorage.Vehicle;
                    vehicle.Open(state.GroupName, state.Registration);
                    vehicle.LastAuthenticated = DateTime.UtcNow;
                    vehicle.Save();
                    DataStorage.CompanyCard.Failure(state.GroupName, state.CompanyCardKey, new byte[] { 0x00, 0x00 }, new byte[] { 0x00, 0x00 }, state.SerialNumber, state.Registration);
                }
                else if (received.Length > 1 && received[0] == 0x00)
                {
                    DataStorage.CompanyCard.Failure(state.GroupName, state.CompanyCardKey, ByteArray.Subbyte(received, 1, 2), state.InterceptSelectedFile ?? new byte[] { 0x00, 0x00 }, state.SerialNumber, state.Registration);
                }
            }
            // The close command is sent before Busy is cleared, so no other session can open the
            // card mid-close.
            var result = ExecuteCommand(companyCard, Protocol.CardClose());
            Reply(state, Protocol.Acknowledge(result));
            companyCard.Busy = false;
            state.CompanyCardSocket = null;
            state.InterceptSelectedFile = null;
        }

        private void ProcessInstructionTachograph(SocketState state)
        {
            var received = state.Payload;
            VehicleBase vehicle;
            DeviceBase device;
            switch (state.Packet[1])
            {
                // Stores the vehicle unit's last-accessed time for the current registration.
                case 0x71:
                    // Update VU last accessed on vehicle
                    vehicle = DataStorage.Vehicle;
                    vehicle.Open(state.GroupName, state.Registration);
                    vehicle.LastVUAccessed = (DateTime)ByteArray.ToTimeReal(received, 0);
                    vehicle.Save();
                    Reply(state, Protocol.Acknowledge());
                    break;
                case 0x75:
                    // Sets the session's registration, taken as 14 characters and trimmed. It also
                    // refreshes the vehicle and device records and picks up the vehicle's company
                    // card key, which card open (0x40) depends on.
                    state.Registration = ByteArray.ToString(received, 0, 14).Trim();
                    vehicle = DataStorage.Vehicle;
                    vehicle.Open(state.GroupName, state.Registration);
                    vehicle.Save();
                    state.CompanyCardKey = vehicle.CompanyCard;
                    device = DataStorage.Device;
                    device.Open(state.SerialNumber);
                    device.Registration = state.Registration;
                    device.Save();
                    Reply(state, Protocol.Acknowledge());
                    break;
                case 0x7D:
                    // Update driver card numbers on device
                    string driverCardNumber1 = ByteArray.ToIA5String(received, 0, 14);
                    string driverCardNumber2 = null;
                    string surname;
                    string forename;
                    // Check if employee details were passed
                    surname = null;
                    forename = null;
                    if (received.Length > 14)
                    {
                        surname = ByteArray.ToString(received, 14, 36).TrimEnd();
                        forename = ByteArray.ToString(received, 50, 36).TrimEnd();
                    }
                    if (!string.IsNullOrEmpty(surname) && !string.IsNullOrEmpty(forename))
                    {
                        var employee = DataStorage.Employee;
                        employee.Open(state.GroupName, driverCardNumber1);
                        employee.Surname = surname;
                        employee.Forename = forename;
                        employee.Save();
                    }
                    if (received.Length > 86)
                    {
                        driverCardNumber2 = ByteArray.ToIA5String(received, 86, 14);
                        // Check if employee details were passed
                        surname = null;
                        forename = null;
                        if (received.Length > 100)
                        {
                            surname = ByteArray.ToString(received, 100, 36).TrimEnd();
                            forename = ByteArray.ToString(received, 136, 36).TrimEnd();
                        }
                        if (!string.IsNullOrEmpty(surname) && !string.IsNullOrEmpty(forename))
                        {
                            var employee = DataStorage.Employee;
                            employee.Open(state.GroupName, driverCardNumber2);
                            employee.Surname = surname;
                            employee.Forename = forename;
                            employee.Save();
                        }
                    }
                    device = DataStorage.Device;
                    device.Open(state.SerialNumber);
                    // Empty card numbers are stored as null, so an empty slot clears the device
                    // field.
                    device.Slot1CardNumber = string.IsNullOrEmpty(driverCardNumber1) ? null : driverCardNumber1;
                    device.Slot2CardNumber = string.IsNullOrEmpty(driverCardNumber2) ? null : driverCardNumber2;
                    device.Save();
                    Reply(state, Protocol.Acknowledge());
                    break;
                case 0x7E:
                    // Update network Info on device
                    device = DataStorage.Device;
                    device.Open(state.SerialNumber);
                    // Network types 1, 2 and 4 store two IA5 fields (6 characters at 1 and 15 at
                    // 7), plus SIM and IMEI when the payload is longer than 22 bytes. Types 5 and
                    // 6 store byte 1 as a number and the rest as text. An unknown type gets
                    // AcknowledgeFailure and nothing is saved.
                    switch (received[0])
                    {
                        // 9.92.2 GSM
                        case 0x01:
                        case 0x02:
                        case 0x04:
                            device.NetworkInfo = string.Format("{0} - {1}", ByteArray.ToIA5String(received, 1, 6), ByteArray.ToIA5String(received, 7, 15));
                            if (received.Length > 22)
                            {
                                device.SIMNumber = ByteArray.ToIA5String(received, 22, 20);
                                device.IMEINumber = ByteArray.ToIA5String(received, 42, 16);
                            }
                            device.Save();
                            break;
                        // 9.100 WiFi
                        // 9.101 LAN
                        case 0x05:
                        case 0x06:
                            device.NetworkInfo = string.Format("{0} - {1}", received[1], ByteArray.ToIA5String(received, 2, received.Length - 2));
                            device.Save();
                            break;
                        default:
                            Reply(state, Protocol.AcknowledgeFailure());
                            return;
                    }
                    Reply(state, Protocol.Acknowledge());
                    break;
                default:
                    Reply(state, Protocol.AcknowledgeFailure());
                    break;
            }
        }

        /// <summary>
        /// Asks other servers for the card by IPv4 broadcast to 0x1207, which is 4615, the default
        /// BroadcastPortNumber answered by BroadcastResponse. It waits up to 3000 ms for one reply,
        /// checked as in BroadcastResponse, with a TCP port at offset 4. It connects to that port,
        /// registers the link as a shared card and sends CardShare. A timeout returns false without
        /// logging.
        /// </summary>
        private bool LocateCompanyCardOnNetwork(SocketState state)
        {
            // Broadcast tool identifier and wait for acknowledgement
            var clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
            clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 3000);
            EndPoint clientEndPoint = new IPEndPoint(IPAddress.Any, 0);
            clientSocket.Bind(clientEndPoint);
            clientSocket.SendTo(Protocol.CardBroadcast(state.CompanyCardKey), new IPEndPoint(IPAddress.Broadcast, 0x1207));
            try
            {
                byte[] response = new byte[1024];
                clientEndPoint = new IPEndPoint(IPAddress.Any, 0);
                int received = clientSocket.ReceiveFrom(response, ref clientEndPoint);
                byte[] data = ByteArray.Subbyte(response, 0, received);
                if (data[0] == Protocol.Packet.HeaderRaw8bit
                    && data.Length == 4 + ByteArray.ToUInt16(data, 2) + 1
                    && CheckChecksum(data))
                {
                    int port = ByteArray.ToUInt16(data, 4);
                    Log.WriteLine(string.Format(Properties.Resources.CompanyCardShared, ((IPEndPoint)clientEndPoint).Address.ToString(), port));
                    var socket = new Socket(clientEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    socket.Connect(((IPEndPoint)clientEndPoint).Address, port);
                    var socketState = new SocketState(socket);
                    // The outgoing link is marked as both card and share. It is kept in
                    // socketStates, so CloseSockets still applies its timeouts and disconnect
                    // handling.
                    socketState.IsCompanyCard = true;
                    socketState.IsShare = true;
                    state.CompanyCardSocket = socketState;
                    lock (socketStates)
                        socketStates.Add(socketState);
                    // Connect company card
                    ExecuteCommand(state.CompanyCardSocket, Protocol.CardShare(state.CompanyCardKey));
                    return true;
                }
            }
            catch (SocketException error)
            {
                if (error.SocketErrorCode != SocketError.TimedOut)
                    Log.WriteException(state, error);
            }
            catch (Exception error)
            {
                Log.WriteException(state, error);
            }
            return false;
        }

        // Replies to all request commands with an acknowledge or exception message 
        private void Reply(SocketState state, byte[] data)
        {
            // Sends an answer to the requesting socket and counts its size in the data usage
            // through PacketReceived. A send failure is reported and closes the connection,
            // without throwing to the caller.
            try
            {
                state.Send(data);
                state.PacketReceived(data.Length);
                Log.WriteSentInstructionInfo(state, data);
            }
            catch (Exception error)
            {
                OnException(new ExceptionEventArgs(error, state.SerialNumber));
                Log.WriteException(state, error);
                state.Close();
            }
        }

        // Executes commands to company cards and returns the responses to all commands
        private byte[] ExecuteCommand(SocketState state, byte[] data)
        {
            try
            {
                state.Send(data);
                state.PacketReceived(data.Length);
                Log.WriteSentCommandInfo(state, data);
            }
            catch (Exception error)
            {
                // A failed send closes the card socket and rethrows, so the caller's error path
                // answers the device.
                Log.WriteException(state, error);
                state.Close();
                throw;
            }
            var endTime = DateTime.UtcNow.AddSeconds(Properties.ApplicationSettings.Default.digiCentralAuthenticationTimeout);
            state.Clear();
            state.BeginReceive(state.buffer, 0, 1, SocketFlags.None, LocateHeader);
            while (true)
            {
                if (state.IsCompleted)
                {
                    // An error recorded by ProcessReply, such as a checksum failure or an error
                    // reply from the card, is thrown here on the waiting thread.
                    if (state.Exception == null)
                        break;
                    else
                        throw state.Exception;
                }
                else if (DateTime.UtcNow > endTime)
                    throw new AcknowledgeTimeoutException();
                Thread.Sleep(1);
            }
            return state.Payload;
        }

        // Executes commands to company cards asynchronously and returns the response to the command
        private void ExecuteCommandAsync(SocketState state, byte[] data)
        {
            state.ExecutingCommandAsync = true;
            state.Send(data);
            state.PacketReceived(data.Length);
            Log.WriteSentCommandInfo(state, data);
            state.AsyncCommandTimeout = DateTime.UtcNow.AddSeconds(Properties.ApplicationSettings.Default.digiCentralAuthenticationTimeout);
            state.Clear();
            state.BeginReceive(state.buffer, 0, 1, SocketFlags.None, LocateHeader);
        }

        /// <summary>
        /// Completes a card reply. A bad checksum is recorded as an error but acknowledge handling
        /// still runs. IsCompleted is set last, so the waiting ExecuteCommand sees the final
        /// Exception.
        /// </summary>
        private void ProcessReply(SocketState state)
        {
            if (!CheckChecksum(state.Packet))
                state.Exception = new ChecksumFailureException();
            if (state.Packet[1] / 0x10 == 0xA)
                ReceiveAcknowledge(state);
            state.IsCompleted = true;
        }

        private void ReceiveAcknowledge(SocketState state)
        {
            // 0xA0 ends a pending keep-alive by recording the card as available and clearing Busy.
            // 0xAE carries error text from the card. 0xAF means the card did not recognise the
            // command.
            switch (state.Packet[1])
            {
                case 0xA0:
                    if (state.ExecutingCommandAsync)
                    {
                        DataStorage.CompanyCard.Available(state.CompanyCardID, state.CompanyCardKey);
                        state.ExecutingCommandAsync = false;
                        state.Busy = false;
                    }
                    break;
                case 0xAE:
                    ReceiveError(state);
                    break;
                case 0xAF:
                    state.Exception = new DigiCentralException(Properties.Resources.CommandNotRecognised);
                    break;
            }
        }

        // Errors from remote device or tool are acknowledged to the user and the connection closed
        private void ReceiveError(SocketState state)
        {
            // The error text follows the first two payload bytes and becomes the message of the
            // ReceiveErrorException handled in ProcessInstructionCard.
            var received = state.Payload;
            state.Exception = new ReceiveErrorException(ByteArray.ToIA5String(received, 2, received.Length - 2));
        }
        #endregion
        #endregion
    }
}
