/*
 * Drives a vehicle unit through a Bluetooth adapter using one background task that runs a state
 * machine. It reads the adapter identity and sets up the port and a session with the unit. It then
 * reads the unit's fixed details once and keeps polling the card slots, with a one-second pause
 * after each poll, until a download is requested. DownloadCard and DownloadVehicleUnit, called
 * from other threads, only fill the TREP lists and set the state to Download. The worker then
 * configures the port again, fetches each TREP (activities day by day), reports the parts through
 * DownloadComplete and starts over from Ready. The state field is shared by caller threads and the
 * worker, so each step checks it again before moving on, and Close sets Stopping and waits for the
 * worker to end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Valnenix.System;
using Valnenix.Files;
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Each instance has one worker task; once the task returns on ConnectionLost or Stopping,
    /// nothing restarts it, so a new instance is needed to talk to the adapter again.
    /// </summary>
    public class DirectDownloader
    {
        /// <summary>
        /// Steps of the worker loop started in the constructor. PollComplete and DownloadComplete
        /// mark the pauses after a poll or a download, and Ready clears the previous results and
        /// starts the sequence again from GetDeviceIdentity.
        /// </summary>
        private enum States
        {
            Ready,
            GetDeviceIdentity,
            PrepareKLine,
            GetStaticKLine,
            PollKLine,
            PollComplete,
            Download,
            DownloadComplete,
            ConnectionLost,
            /// <summary>
            /// Set by Close; the failure paths in the worker loop check for it so a failed step
            /// does not replace it.
            /// </summary>
            Stopping
        }

        private BluetoothConnection connection;
        /// <summary>
        /// Set by GetStaticKLine from the unit's manufacturer name and not cleared by Ready, so it
        /// keeps the last static read; DownloadVehicleUnit reads it to decide on the extra
        /// SpecialTREPs pass.
        /// </summary>
        private ManufacturerCode tachographManufacturer;
        /// <summary>
        /// Gen2 flag from the last static read, false before any. It picks the 0x2n TREP codes in
        /// DownloadVehicleUnit and whether card downloads send a slot parameter.
        /// </summary>
        private bool tachographGen2;
        /// <summary>
        /// TREP codes fetched in the first pass of Download; a lone 6 selects the card path in
        /// DownloadTreps.
        /// </summary>
        private byte[] TREPS;
        /// <summary>
        /// TREP codes for a second pass that gives a second file part; empty unless extended speed
        /// was asked for on a Continental unit.
        /// </summary>
        private byte[] SpecialTREPs;
        /// <summary>
        /// Options of the last vehicle-unit request; CalculateDateRange reads Activities, StartDate
        /// and EndDate from it.
        /// </summary>
        private DownloadOptions options;
        /// <summary>
        /// Sent as the parameter of TREP 6 on Gen2 units only.
        /// </summary>
        private byte slotNumber;
        /// <summary>
        /// Running byte count reported through DownloadProgress: DownloadTrep adds 0xff for each
        /// full sub-message, and DownloadTreps sets it to the collected length after each TREP.
        /// </summary>
        private int progressSize;
        /// <summary>
        /// Written by the worker and by caller threads (DownloadCard, DownloadVehicleUnit, Close)
        /// without locking; each step moves it on only while it still holds that step's own value.
        /// </summary>
        private States state;
        /// <summary>
        /// Worker started in the constructor; Close polls its status to wait for it to end.
        /// </summary>
        private Task task;
        /// <summary>
        /// Last exception caught in PrepareSerial, wrapped in the ApplicationException passed to
        /// DownloadComplete; cleared in the Ready state.
        /// </summary>
        private Exception downloadError;

        /// <summary>
        /// Forwarded unchanged from the connection's DataReceived and DataSent through the handlers
        /// further down.
        /// </summary>
        public event DataEventHandler DataReceived;
        public event DataEventHandler DataSent;
        /// <summary>
        /// Raised at the end of a Download run with either an exception or the collected parts; a
        /// run that finishes after Close set Stopping skips the success event.
        /// </summary>
        public event DownloadCompleteEventHandler DownloadComplete;
        /// <summary>
        /// Carries a running byte count, not a percentage.
        /// </summary>
        public event DownloadProgressEventHandler DownloadProgress;
        /// <summary>
        /// Raised on the worker thread just before it ends, after reading the adapter identity
        /// fails.
        /// </summary>
        public event EventHandler ConnectionLost;
        /// <summary>
        /// Raised only after each completed poll of the card slots, when PollKLineInfo and
        /// StaticKLineInfo have both been set.
        /// </summary>
        public event EventHandler StateChanged;

        protected virtual void OnDataReceived(DataEventArgs e)
        {
            this.DataReceived?.Invoke(this, e);
        }

        protected virtual void OnDataSent(DataEventArgs e)
        {
            this.DataSent?.Invoke(this, e);
        }

        /// <summary>
        /// Handlers run on the worker thread, which carries on only after they return.
        /// </summary>
        protected virtual void OnDownloadComplete(DownloadCompleteEventArgs e)
        {
            this.DownloadComplete?.Invoke(this, e);
        }

        protected virtual void OnDownloadProgress(DownloadProgressEventArgs e)
        {
            this.DownloadProgress?.Invoke(this, e);
        }

        protected virtual void OnConnectionLost(EventArgs e)
        {
            ConnectionLost?.Invoke(this, e);
        }

        protected virtual void OnStateChanged(EventArgs e)
        {
            StateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Hooks the connection events first, so the traffic of the identity read is forwarded,
        /// then starts the worker at once; the loop keeps running steps until ConnectionLost or
        /// Stopping makes it return.
        /// </summary>
        internal DirectDownloader(BluetoothConnection connection)
        {
            this.connection = connection;
            this.connection.DataReceived += connection_DataReceived;
            this.connection.DataSent += connection_DataSent;

            state = States.Ready;
            task = Task.Run(() =>
            {
                for (; ; )
                {
                    // Each case runs one step. A step returns false on a failed exchange, and the
                    // case then sends the loop back to Ready (or to ConnectionLost for the
                    // identity step) unless Close has set Stopping meanwhile.
                    switch (this.state)
                    {
                        // Clears the previous results so readers of StaticKLineInfo and
                        // PollKLineInfo see null until the new reads finish; Identity and the
                        // manufacturer and Gen2 fields are kept.
                        case States.Ready:
                            this.downloadError = null;
                            this.StaticKLineInfo = null;
                            this.PollKLineInfo = null;
                            this.state = States.GetDeviceIdentity;
                            break;

                        case States.GetDeviceIdentity:
                            // Unlike the later steps, a failed identity read ends the worker
                            // through ConnectionLost instead of retrying.
                            if (!GetDeviceIdentity())
                            {
                                // continue runs the switch again, which then reaches the Stopping
                                // case and returns.
                                if (state == States.Stopping) continue;
                                this.state = States.ConnectionLost;
                            }
                            break;

                        case States.PrepareKLine:
                            if (!PrepareKLine())
                            {
                                if (state == States.Stopping) continue;
                                state = States.Ready;
                            }
                            break;

                        case States.GetStaticKLine:
                            if (!GetStaticKLine())
                            {
                                if (state == States.Stopping) continue;
                                state = States.Ready;
                            }
                            break;

                        case States.PollKLine:
                            if (!PollKLine())
                            {
                                if (state == States.Stopping) continue;
                                state = States.Ready;
                            }
                            break;

                        // Nothing to do in this pause state; the loop comes straight round and
                        // checks the state again.
                        case States.PollComplete:
                            break;

                        case States.Download:
                            // Every false return from Download comes after it has raised
                            // DownloadComplete with the error. Going to Ready then redoes the
                            // identity read and K-line set-up before polling resumes.
                            if (!Download())
                            {
                                if (state != States.Stopping) state = States.Ready;
                            }
                            break;

                        case States.DownloadComplete:
                            break;

                        case States.ConnectionLost:
                            this.OnConnectionLost(new EventArgs());
                            // The worker ends here and the instance does not reconnect.
                            return;

                        case States.Stopping:
                            return;
                    }
                }
            });
        }

        ~DirectDownloader()
        {
            // Stops the worker if it is still running and unhooks the connection events.
            this.Close();
        }

        internal void Close()
        {
            // Close then spins in 1 ms sleeps until the task leaves Running. A step in progress
            // holds Close until it returns, including any remaining reads of a poll and pauses of
            // up to 5 s.
            this.state = States.Stopping;
            while (this.task.Status == TaskStatus.Running)
            {
                Thread.Sleep(1);
            }
            // The null check makes a second call skip the unhook.
            if (this.connection != null)
            {
                this.connection.DataReceived -= connection_DataReceived;
                this.connection.DataSent -= connection_DataSent;
                this.connection = null;
            }
        }

        /// <summary>
        /// Re-raise connection traffic as this object's events, on whatever thread the connection
        /// raises them.
        /// </summary>
        private void connection_DataReceived(object sender, DataEventArgs e)
        {
            this.OnDataReceived(e);
        }

        private void connection_DataSent(object sender, DataEventArgs e)
        {
            this.OnDataSent(e);
        }

        public string ConnectionPath
        {
            get { return connection.ConnectionPath; }
        }

        /// <summary>
        /// Set by each successful identity read and not cleared by Ready.
        /// </summary>
        public DeviceIdentity Identity
        { get; private set; }

        /// <summary>
        /// Null from each pass through Ready until all static reads have succeeded again.
        /// </summary>
        public StaticKLineInfo StaticKLineInfo
        { get; private set; }

        /// <summary>
        /// Replaced only after a whole poll succeeds; a failed poll leaves it null after the
        /// restart through Ready.
        /// </summary>
        public PollKLineInfo PollKLineInfo
        { get; private set; }

        public DateTime LastCommandTime
        {
            get { return this.connection.LastCommandTime; }
        }

        /// <summary>
        /// Requests a card download from the given slot. Setting the state lets the running step
        /// finish, and the worker then runs Download. The single TREP 6 takes the card path in
        /// DownloadTreps, and an empty special list means no second pass.
        /// </summary>
        public void DownloadCard(byte slotNumber)
        {
            this.TREPS = new byte[] { 6 };
            this.SpecialTREPs = Array.Empty<byte>();
            this.slotNumber = slotNumber;
            this.progressSize = 0;
            this.state = States.Download;
        }

        /// <summary>
        /// Builds the TREP list in a fixed order with the overview first, using 0x21 to 0x25 for
        /// Gen2 units and 1 to 5 otherwise, from the Gen2 flag of the last static read. For
        /// example, overview plus technical data on a Gen2 unit gives {0x21, 0x25}. The order
        /// matters because the activities TREP takes its date range from the data gathered before
        /// it.
        /// </summary>
        public void DownloadVehicleUnit(DownloadOptions options)
        {
            var treps = new List<byte>();
            if (options.Overview) treps.Add(this.tachographGen2 ? (byte)0x21 : (byte)1);
            if (options.Activities != 0) treps.Add(this.tachographGen2 ? (byte)0x22 : (byte)2);
            if (options.EventsFaults) treps.Add(this.tachographGen2 ? (byte)0x23 : (byte)3);
            if (options.DetailedSpeed) treps.Add(this.tachographGen2 ? (byte)0x24 : (byte)4);
            if (options.TechnicalData) treps.Add(this.tachographGen2 ? (byte)0x25 : (byte)5);

            this.TREPS = treps.ToArray();
            this.options = options;
            // The extended-speed pass is added only when GetStaticKLine found a Continental or
            // Siemens name; every other manufacturer gets an empty second list.
            if (options.ExtendedSpeed && this.tachographManufacturer == ManufacturerCode.ContinentalAutomotive)
            {
                this.SpecialTREPs = this.tachographGen2 ? new byte[] { 0x21, 0x25, 0x12, 0x19 } : new byte[] { 1, 0x12, 0x19 };
            }
            else
            {
                this.SpecialTREPs = Array.Empty<byte>();
            }
            this.slotNumber = 0;
            this.progressSize = 0;
            this.state = States.Download;
        }

        /// <summary>
        /// Sends the three-byte sequence between two 500 ms pauses, the same pattern that precedes
        /// every ExecuteCommand exchange in this class, then checks that the adapter answers and
        /// reads its identity section. Any DigiDeviceException makes the worker report
        /// ConnectionLost.
        /// </summary>
        private bool GetDeviceIdentity()
        {
            Thread.Sleep(500);
            connection.Send(new byte[] { 43, 43, 43 });
            Thread.Sleep(500);
            try
            {
                connection.ExecuteCommand(Protocol.AskAcknowledge());
                var r = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceIdentity));
                this.Identity = new DeviceIdentity(r);
            }
            catch (DigiDeviceException)
            {
                return false;
            }

            // Moves on only if the state is still this step's own, so a Download or Stopping set
            // by another thread during the read is kept.
            if (this.state == States.GetDeviceIdentity) this.state = States.PrepareKLine;
            return true;
        }

        /// <summary>
        /// Configures the adapter port with the one-byte setting {75}, leaves command mode and
        /// opens a diagnostic session with the unit. A failed adapter exchange returns at once,
        /// while a failed unit exchange first waits 5 s, which spaces out the retries because the
        /// worker then restarts from Ready.
        /// </summary>
        private bool PrepareKLine()
        {
            Thread.Sleep(500);
            connection.Send(new byte[] { 43, 43, 43 });
            Thread.Sleep(500);
            try
            {
                connection.ExecuteCommand(Protocol.AskAcknowledge());
                connection.ExecuteCommand(Protocol.ConfigurePort(new byte[] { 75 }));
                connection.ExecuteCommand(Protocol.ExitCommandMode());
            }
            catch (DigiDeviceException)
            {
                return false;
            }

            try
            {
                connection.ExecuteVUCommand(VehicleUnitProtocol.StartCommunications());
                connection.ExecuteVUCommand(VehicleUnitProtocol.StartDiagnostic());
            }
            catch (DigiDeviceException)
            {
                Thread.Sleep(5000);
                return false;
            }

            if (this.state == States.PrepareKLine) this.state = States.GetStaticKLine;
            return true;
        }

        /// <summary>
        /// Reads manufacturer, part and software numbers, works out the version and Gen2 flag from
        /// them, then reads VIN, registration and next calibration date. Every reply is read from
        /// offset 3 on. StaticKLineInfo is published only when all the DigiDeviceException-guarded
        /// reads succeed and the state is unchanged.
        /// </summary>
        private bool GetStaticKLine()
        {
            var kLineInfo = new StaticKLineInfo();
            byte[] r;

            try
            {
                r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.TachographManufacturer));
                // The first payload byte decides the decoding: 16 or less reads a fixed 36-byte
                // field with ByteArray.ToString, and anything higher reads the rest of the reply
                // as IA5 text.
                var vuManufacturerName = (r[3] & 0xff) <= 16
                    ? ByteArray.ToString(r, 3, 36).Trim()
                    : ByteArray.ToIA5String(r, 3, r.Length - 3);
                // The first two checks are case-sensitive; only the Intellic check lower-cases the
                // name first.
                if (vuManufacturerName.Contains("Continental") || vuManufacturerName.Contains("Siemens"))
                {
                    this.tachographManufacturer = ManufacturerCode.ContinentalAutomotive;
                }
                else if (vuManufacturerName.Contains("Stoneridge"))
                {
                    this.tachographManufacturer = ManufacturerCode.StoneridgeElectronics;
                }
                else if (vuManufacturerName.ToLower().Contains("intellic"))
                {
                    this.tachographManufacturer = ManufacturerCode.Intellic;
                }
                else
                {
                    this.tachographManufacturer = ManufacturerCode.Unknown;
                }
                kLineInfo.vuManufacturerName = vuManufacturerName;
                kLineInfo.ManufacturerCode = this.tachographManufacturer;
                
                r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.TachographPartNumber));
                kLineInfo.vuPartNumber = ByteArray.ToIA5String(r, 3, r.Length - 3).Trim();
                r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.TachographSoftwareNumber));
                kLineInfo.vuSoftwareNumber = ByteArray.ToIA5String(r, 3, r.Length - 3).Trim();
            }
            catch (DigiDeviceException)
            {
                return false;
            }

            // Reset before detection. In every branch below, the flag is set only after the parse
            // that could throw, so any exception leaves it false.
            this.tachographGen2 = false;
            try
            {
                if (kLineInfo.ManufacturerCode == ManufacturerCode.StoneridgeElectronics)
                {
                    // Part numbers containing 900588 or 900653 are taken as version 8.0 and Gen2.
                    // Other Stoneridge units get a version parsed from the text after the first R,
                    // or else after the first T, and the flag stays false; a part number ending
                    // "R7.3" gives 7.3.
                    if (kLineInfo.vuPartNumber.Contains("900588") || kLineInfo.vuPartNumber.Contains("900653"))
                    {
                        kLineInfo.TachographVersion = 8.0m;
                        this.tachographGen2 = true;
                    }
                    else if (kLineInfo.vuPartNumber.Contains("R"))
                    {
                        kLineInfo.TachographVersion = decimal.Parse(kLineInfo.vuPartNumber.Substring(kLineInfo.vuPartNumber.IndexOf("R") + 1));
                    }
                    else if (kLineInfo.vuPartNumber.Contains("T"))
                    {
                        kLineInfo.TachographVersion = decimal.Parse(kLineInfo.vuPartNumber.Substring(kLineInfo.vuPartNumber.IndexOf("T") + 1));
                    }
                }
                else if (kLineInfo.ManufacturerCode == ManufacturerCode.ContinentalAutomotive)
                {
                    // The software number is read as tenths: "42" gives 4.2, which is 4.0 or more
                    // and so Gen2, while "38" gives 3.8 and not Gen2.
                    kLineInfo.TachographVersion = decimal.Parse(kLineInfo.vuSoftwareNumber) / 10.0m;
                    this.tachographGen2 = kLineInfo.TachographVersion >= 4.0m;
                }
                else if (kLineInfo.ManufacturerCode == ManufacturerCode.Intellic && kLineInfo.vuPartNumber.StartsWith("EFAS-"))
                {
                    // Takes the text between "EFAS-" and the next space: "EFAS-4.10 X" gives
                    // "4.10", which parses to 4.10 and so is Gen2. With no space after offset 5,
                    // IndexOf returns -1, Substring throws and the catch below sets the version to
                    // 0.
                    var menuVersion = kLineInfo.vuPartNumber.Substring(5, kLineInfo.vuPartNumber.IndexOf(" ", 5) - 5);
                    kLineInfo.TachographVersion = this.ParseIntellicVersion(menuVersion);
                    tachographGen2 = kLineInfo.TachographVersion >= (decimal)4.10;
                }
                kLineInfo.TachographGen2 = this.tachographGen2;
            }
            catch
            {
                // Catches every exception type, so a parse failure only zeroes the version and the
                // static read continues.
                kLineInfo.TachographVersion = 0;
            }

            try
            {
                // VIN is a fixed 17-character IA5 field and registration a 14-byte field, both
                // starting at offset 3.
                r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.VehicleIdentificationNumber));
                kLineInfo.VIN = ByteArray.ToIA5String(r, 3, 17).Trim();
                r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.VehicleRegistration));
                kLineInfo.VRN = ByteArray.ToString(r, 3, 14).Trim();
                r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.NextCalibrationDate));
                kLineInfo.NextCalibrationDate = ByteArray.ToFMSDate(r, 3);
            }
            catch (DigiDeviceException)
            {
                return false;
            }

            // A stop or download request during the static read leaves that state in place so the
            // worker loop can act on it.
            if (this.state != States.GetStaticKLine) return true;
            // PollComplete is held during the 500 ms pause. StateChanged is not raised here, so
            // the first event comes after the first poll, when both results are set.
            this.state = States.PollComplete;
            this.StaticKLineInfo = kLineInfo;
            Thread.Sleep(500);
            if (this.state == States.PollComplete) this.state = States.PollKLine;
            return true;
        }

        /// <summary>
        /// Reads card presence for both slots, then the driver identity and name for each occupied
        /// slot, then expiry and download-due dates. Each read passes true as the extra argument,
        /// and an empty reply leaves the field unset instead of failing. Only a DigiDeviceException
        /// fails the poll and sends the worker back to Ready.
        /// </summary>
        private bool PollKLine()
        {
            var pollInfo = new PollKLineInfo();
            byte[] r;

            try
            {
                // Unknown stays when the slot reply is empty; otherwise byte 3 is cast straight to
                // CardPresent, and any value above 0 counts as a card.
                pollInfo.Slot1.CardPresent = CardPresent.Unknown;
                r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.TachographCardSlot1), true);
                if (r.Length != 0)
                {
                    pollInfo.Slot1.CardPresent = (CardPresent)r[3];
                }

                pollInfo.Slot2.CardPresent = CardPresent.Unknown;
                r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.TachographCardSlot2), true);
                if (r.Length != 0)
                {
                    pollInfo.Slot2.CardPresent = (CardPresent)r[3];
                }

                if ((int)pollInfo.Slot1.CardPresent > 0)
                {
                    r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.DriverIdentificationSlot1), true);
                    // The card number is 14 IA5 characters: from offset 6 in a 22-byte reply, and
                    // from offset 3 in any other non-empty reply.
                    if (r.Length == 22)
                    {
                        pollInfo.Slot1.CardNumber = ByteArray.ToIA5String(r, 6, 14);
                    }
                    else if (r.Length != 0)
                    {
                        pollInfo.Slot1.CardNumber = ByteArray.ToIA5String(r, 3, 14);
                    }
                    r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.DriverNameSlot1), true);
                    if (r.Length != 0)
                    {
                        // The name reply holds two 36-byte fields, the surname at offset 3 and the
                        // first names at offset 39.
                        pollInfo.Slot1.DriverSurname = ByteArray.ToString(r, 3, 36).Trim();
                        pollInfo.Slot1.DriverFirstNames = ByteArray.ToString(r, 39, 36).Trim();
                    }
                }

                if ((int)pollInfo.Slot2.CardPresent > 0)
                {
                    r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.DriverIdentificationSlot2), true);
                    if (r.Length == 22)
                    {
                        pollInfo.Slot2.CardNumber = ByteArray.ToIA5String(r, 6, 14);
                    }
                    else if (r.Length != 0)
                    {
                        pollInfo.Slot2.CardNumber = ByteArray.ToIA5String(r, 3, 14);
                    }

                    r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.DriverNameSlot2), true);
                    if (r.Length != 0)
                    {
                        pollInfo.Slot2.DriverSurname = ByteArray.ToString(r, 3, 36).Trim();
                        pollInfo.Slot2.DriverFirstNames = ByteArray.ToString(r, 39, 36).Trim();
                    }
                }

                // -1 marks a non-Stoneridge unit and selects the per-slot date reads below; a
                // Stoneridge unit that gives no reply to the DDS format read is treated as format
                // 0.
                int ddsFormat = -1;
                if (this.tachographManufacturer == ManufacturerCode.StoneridgeElectronics)
                {
                    ddsFormat = 0;
                    r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.StoneridgeDDSFormat), true);
                    if (r.Length != 0)
                        ddsFormat = r[3];
                }

                // Format 0 turns day counts into dates from the unit's current time, for slot 1
                // only. A count of 30 gives the current time plus 30 days, and counts of 250 or
                // more are ignored.
                if (ddsFormat == 0)
                {
                    r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.CurrentDateTime), true);
                    var dt = ByteArray.ToFMSDateTime(r, 3);
                    r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.TimeLeftToExpiredCard), true);
                    if (r.Length != 0 && r[3] < 250)
                        pollInfo.Slot1.DriverCardExpiryDate = dt.AddDays(r[3]);
                    r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.TimeLeftToDownloadCard), true);
                    if (r.Length != 0 && r[3] < 250)
                        pollInfo.Slot1.DriverNextDownloadDue = dt.AddDays(r[3]);
                }
                else
                {
                    // Other units, and Stoneridge units reporting a non-zero format, read the
                    // dates directly, and only for slots holding a driver card.
                    if (pollInfo.Slot1.CardPresent == CardPresent.DriverCard)
                    {
                        r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.Driver1CardExpiryDate), true);
                        if (r.Length != 0)
                            pollInfo.Slot1.DriverCardExpiryDate = ByteArray.ToFMSDate(r, 3);
                        r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.Driver1CardNextMandatoryDownloadDate), true);
                        if (r.Length != 0)
                            pollInfo.Slot1.DriverNextDownloadDue = ByteArray.ToFMSDate(r, 3);
                    }

                    if (pollInfo.Slot2.CardPresent == CardPresent.DriverCard)
                    {
                        r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.Driver2CardExpiryDate), true);
                        if (r.Length != 0)
                            pollInfo.Slot2.DriverCardExpiryDate = ByteArray.ToFMSDate(r, 3);
                        r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.ReadDataByIdentifier(ReadDataIdentifier.Driver2CardNextMandatoryDownloadDate), true);
                        if (r.Length != 0)
                            pollInfo.Slot2.DriverNextDownloadDue = ByteArray.ToFMSDate(r, 3);
                    }
                }
            }
            catch (DigiDeviceException)
            {
                return false;
            }

            // Publishes the poll, raises StateChanged on the worker thread, then pauses 1 s in
            // PollComplete before polling again. Polls repeat this way until a download, a stop or
            // a failed read.
            if (this.state != States.PollKLine) return true;
            this.state = States.PollComplete;
            this.PollKLineInfo = pollInfo;
            this.OnStateChanged(new EventArgs());
            Thread.Sleep(1000);
            if (this.state == States.PollComplete) this.state = States.PollKLine;
            return true;
        }

        /// <summary>
        /// Sets up the serial session, fetches the TREP list and then the special list as separate
        /// parts, and ends the unit session. Each failing path raises DownloadComplete with the
        /// error before returning false.
        /// </summary>
        private bool Download()
        {
            if (!PrepareSerial())
            {
                this.OnDownloadComplete(new DownloadCompleteEventArgs(
                    new ApplicationException(Resources.DownloadFailed, this.downloadError)));
                return false;
            }

            // At most two parts, the main TREP data and then the special TREP data. An empty list
            // adds no part, so two empty lists give an empty result.
            var fileParts = new List<byte[]>();
            if (this.TREPS.Length != 0)
            {
                if (!this.DownloadTreps(this.TREPS, out var fileBytes)) return false;
                fileParts.Add(fileBytes);
            }
            if (this.SpecialTREPs.Length != 0)
            {
                if (!this.DownloadTreps(this.SpecialTREPs, out var fileBytes)) return false;
                fileParts.Add(fileBytes);
            }
            try
            {
                // A DigiDeviceException while closing the session is ignored, so it cannot discard
                // the collected parts.
                this.connection.Send(VehicleUnitProtocol.RequestTransferExit());
                this.connection.Send(VehicleUnitProtocol.StopCommunications());
            }
            catch (DigiDeviceException)
            {
            }

            if (this.state == States.Stopping) return true;
            // DownloadComplete is raised while the state is DownloadComplete. After 1 s the worker
            // goes to Ready, which redoes the identity read and K-line set-up, unless a new
            // request or a stop has come in.
            state = States.DownloadComplete;
            OnDownloadComplete(new DownloadCompleteEventArgs(fileParts.AsReadOnly()));
            Thread.Sleep(1000);
            if (this.state == States.DownloadComplete) this.state = States.Ready;
            return true;
        }

        /// <summary>
        /// Configures the adapter port with setting {86}, starts communications in up to five
        /// attempts, opens a diagnostic session, switches baud rate if the unit allows it, and
        /// requests upload. Failures are stored in downloadError for the caller to wrap. Only
        /// TachographException is caught, and other exception types pass up to the caller.
        /// DownloadTreps also calls this to redo the handshake in the middle of a download.
        /// </summary>
        private bool PrepareSerial()
        {
            // Prepare serial port
            Thread.Sleep(500); // Required to wait for model to exit command mode
            this.connection.Send(new byte[] { 43, 43, 43 });
            Thread.Sleep(500);
            try
            {
                this.connection.ExecuteCommand(Protocol.AskAcknowledge());
                this.connection.ExecuteCommand(Protocol.ConfigurePort(new byte[] { 86 }));
                this.connection.ExecuteCommand(Protocol.ExitCommandMode());
            }
            catch (TachographException ex)
            {
                this.downloadError = ex;
                return false;
            }

            // Perform handshake
            try
            {
                var tries = 0;
                for (; ; )
                {
                    try
                    {
                        // tries counts attempts. A failure whose error code starts with 0xF0 is
                        // retried after 2 s while fewer than five attempts have been made, so the
                        // fifth such failure goes to the outer catch.
                        tries++;
                        this.connection.ExecuteVUCommand(VehicleUnitProtocol.StartCommunications());
                        break;
                    }
                    catch (TachographException ex)
                    {
                        if (ex.ErrorCode != null && ex.ErrorCode[0] == 0xF0 && tries < 5)
                        {
                            // algorithm "cmdWakeUpVU"
                            Thread.Sleep(2000);
                        }
                        else throw;
                    }
                }
                this.connection.ExecuteVUCommand(VehicleUnitProtocol.StartDiagnostic());

                // Perform manual baud rate test.
                var testedOkay = false;
                // A failed baud test is not an error, and the download carries on at the current
                // rate.
                try
                {
                    this.connection.ExecuteVUCommand(VehicleUnitProtocol.VerifyBaudRate(5));
                    testedOkay = true;
                }
                catch (TachographException)
                {
                }

                // Once the unit accepts the new rate, the adapter port is configured again with an
                // eight-byte setting in a fresh command-mode exchange; the replies are not
                // inspected.
                if (testedOkay)
                {
                    this.connection.Send(VehicleUnitProtocol.TransitionBaudRate());
                    Thread.Sleep(500); // Required to wait for KL-Com to transition
                    this.connection.Send(new byte[] { 43, 43, 43 });
                    Thread.Sleep(500); // Required to wait for model to exit command mode
                    var r = this.connection.ExecuteCommand(Protocol.AskAcknowledge());
                    r = this.connection.ExecuteCommand(Protocol.ConfigurePort(new byte[] { 83, 0x00, 0x01, 0xc2, 0x00, 0x01, 0x13, 0x88 }));
                    r = this.connection.ExecuteCommand(Protocol.ExitCommandMode());
                }

                this.connection.ExecuteVUCommand(VehicleUnitProtocol.RequestUpload());
            }
            catch (TachographException ex)
            {
                downloadError = ex;
                // The 5 s pause happens before the failure is passed back to the caller.
                Thread.Sleep(5000);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches each TREP in the list and joins the results, each prefixed by 0x76 and the TREP
        /// value. On any failure it raises DownloadComplete itself and returns false with an empty
        /// array. TREP 6 on its own skips the prefix and the protection test and returns the data
        /// as received.
        /// </summary>
        private bool DownloadTreps(byte[] treps, out byte[] fileBytes)
        {
            ByteArray ba;
            if (treps.Length == 1 && treps[0] == 6)
            {
                try
                {
                    if (this.tachographGen2)
                    {
                        fileBytes = this.DownloadTrep(0x06, this.slotNumber);
                    }
                    else
                    {
                        fileBytes = this.DownloadTrep(0x06);
                    }
                    return true;
                }
                catch (TachographException ex)
                {
                    this.OnDownloadComplete(new DownloadCompleteEventArgs(ex));
                    fileBytes = Array.Empty<byte>();
                    return false;
                }
            }

            // Test for download protection.
            try
            {
                // TREP 0 is requested only to test for download protection, and its data is
                // discarded. A 7F 36 12 reply still lets the download go on; any other error
                // fails the download.
                this.DownloadTrep(0x00);
            }
            catch (TachographException ex)
            {
                // warning still returned: 7F 36 12
                if (ex.ErrorCode != null && ex.ErrorCode.SequenceEqual(new byte[] { 0x7F, 0x36, 0x12 }))
                {
                }
                else
                {
                    this.OnDownloadComplete(new DownloadCompleteEventArgs(ex));
                    fileBytes = Array.Empty<byte>();
                    return false;
                }
            }

            // Holds the data of this list gathered so far; the activities TREP parses it to find
            // its date range.
            ba = new ByteArray(0);
            foreach (var trep in treps)
            {
                // Activities TREPs are fetched one day at a time over a range that
                // CalculateDateRange reads from records already in ba. If the TREPs earlier in the
                // list give no downloadable period, the download fails here.
                if (trep == 0x02 || trep == 0x22 || trep == 0x32)
                {
                    // download activities day by day for the required period
                    TimeReal startDate, endDate;
                    try
                    {
                        this.CalculateDateRange(ba.ToBytes(), out startDate, out endDate);
                    }
                    catch (Exception ex)
                    {
                        this.OnDownloadComplete(new DownloadCompleteEventArgs(
                            new ApplicationException(Resources.DownloadFailed, ex)));
                        fileBytes = Array.Empty<byte>();
                        return false;
                    }

                    var data = new byte[] { };
                    var data2 = new byte[] { };
                    var current = startDate;
                    // Each day's data is held in data and appended only after the next day's
                    // request has returned, and the last day is appended after the loop. For days
                    // D1 to D3, fetching D2 appends D1, fetching D3 appends D2, and the final
                    // block appends D3. Days with an empty reply add nothing, not even a prefix.
                    while (current <= endDate)
                    {
                        try
                        {
                            data2 = this.DownloadTrep(trep, current);
                        }
                        catch (TachographException ex)
                        {
                            if (ex.ErrorCode != null && ex.ErrorCode.SequenceEqual(new byte[] { 0x7F, 0x36, 0xFA }))
                            {
                                // no data for this date
                                data2 = new byte[] { };
                            }
                            else if (ex.ErrorCode != null && ex.ErrorCode.SequenceEqual(new byte[] { 0x7F, 0x36, 0x22 }))
                            {
                                // tachograph has removed handshake, retry until success
                                if (!this.PrepareSerial())
                                {
                                    this.OnDownloadComplete(new DownloadCompleteEventArgs(
                                        new ApplicationException(Resources.DownloadFailed, this.downloadError)));
                                    fileBytes = Array.Empty<byte>();
                                    return false;
                                }
                                // After the handshake is redone, the held previous day is kept
                                // and `current` is not advanced, so the same date is requested
                                // again.
                                data2 = new byte[] { };
                                continue;
                            }
                            else
                            {
                                this.OnDownloadComplete(new DownloadCompleteEventArgs(ex));
                                fileBytes = Array.Empty<byte>();
                                return false;
                            }
                        }

                        if (data.Length != 0)
                        {
                            ba.Append(new byte[] { 0x76, trep });
                            ba.Append(data);
                            this.progressSize = ba.Length;
                            this.OnDownloadProgress(new DownloadProgressEventArgs(this.progressSize));
                        }
                        data = data2;
                        current = current.AddDays(1);
                    }
                    // No progress event here; the one after the if-else reports the final length.
                    if (data2.Length != 0)
                    {
                        ba.Append(new byte[] { 0x76, trep });
                        ba.Append(data2);
                        this.progressSize = ba.Length;
                    }
                }
                else
                {
                    // The prefix goes in before the request, and on failure the whole result is
                    // dropped.
                    ba.Append(new byte[] { 0x76, trep });
                    try
                    {
                        ba.Append(this.DownloadTrep(trep));
                    }
                    catch (TachographException ex)
                    {
                        this.OnDownloadComplete(new DownloadCompleteEventArgs(ex));
                        fileBytes = Array.Empty<byte>();
                        return false;
                    }
                    // Replaces the count that DownloadTrep built up with the length collected so
                    // far in this list.
                    this.progressSize = ba.Length;
                }
                this.OnDownloadProgress(new DownloadProgressEventArgs(this.progressSize));
            }

            fileBytes = ba.ToBytes();
            return true;
        }

        /// <summary>
        /// These overloads turn a date, a slot or nothing into the parameter bytes of the request.
        /// </summary>
        private byte[] DownloadTrep(byte trep, TimeReal date)
        {
            return this.DownloadTrep(trep, ByteArray.FromTimeReal(date));
        }

        private byte[] DownloadTrep(byte trep, byte slot)
        {
            return this.DownloadTrep(trep, new byte[] { slot });
        }

        private byte[] DownloadTrep(byte trep)
        {
            return this.DownloadTrep(trep, new byte[] { });
        }

        /// <summary>
        /// Sends one transfer request. A 255-byte reply means more sub-messages follow: each loses
        /// its first 4 bytes and is acknowledged with the next sequence number from 2 on, until a
        /// reply of another length, which is also kept. Replies of 255, 255 and 100 bytes give 251
        /// + 251 + 96 = 598 bytes and add 255 twice to progressSize. A first reply of any other
        /// length is kept without its first 2 bytes.
        /// </summary>
        private byte[] DownloadTrep(byte trep, byte[] data)
        {
            var ba = new ByteArray(0);
            var r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.TransferDataRequest(trep, data));
            if (r.Length == 0xff)
            {
                ushort seq = 1;
                for (; ; )
                {
                    ba.Append(ByteArray.Subbyte(r, 4, r.Length - 4));
                    if (r.Length != 0xff) break;
                    this.progressSize += 0xff;
                    this.OnDownloadProgress(new DownloadProgressEventArgs(this.progressSize));
                    seq++;
                    r = this.connection.ExecuteVUCommand(VehicleUnitProtocol.AcknowledgeSubMessage(0x76, seq));
                }
            }
            else
            {
                ba.Append(ByteArray.Subbyte(r, 2, r.Length - 2));
            }
            return ba.ToBytes();
        }

        /// <summary>
        /// Parses the bytes gathered so far as a TachographFile and looks up the downloadable
        /// period under "7621", falling back to "7601". It then turns options.Activities into a
        /// start and end time, and throws TachographException when no period record is found.
        /// </summary>
        private void CalculateDateRange(byte[] data, out TimeReal activityStartDate, out TimeReal activityEndDate)
        {
            var vu = new TachographFile(data).VehicleUnit;
            var downloadablePeriod = (VUDownloadablePeriod)vu.GetDataModel("7621", RecordType.VUDownloadablePeriod);
            if (downloadablePeriod == null)
                downloadablePeriod = (VUDownloadablePeriod)vu.GetDataModel("7601", "VuDownloadablePeriod");
            if (downloadablePeriod == null)
                throw new TachographException("Unable to calculate activity download period");
            switch (this.options.Activities)
            {
                case (int)VUDownloadOptions.TREP02.All:
                    activityStartDate = downloadablePeriod.minDownloadableTime;
                    activityEndDate = downloadablePeriod.maxDownloadableTime;
                    break;
                // Combines each bound of the downloadable period with the requested StartDate or
                // EndDate through TimeReal.Last and TimeReal.First.
                case (int)VUDownloadOptions.TREP02.DateRange:
                    activityStartDate = TimeReal.Last(downloadablePeriod.minDownloadableTime, this.options.StartDate);
                    activityEndDate = TimeReal.First(downloadablePeriod.maxDownloadableTime, this.options.EndDate);
                    break;
                // Starts at the date part of the last downloading time, taken from the Gen2 record
                // or from the Gen1 record when the first is missing, and runs to the end of the
                // downloadable period.
                case (int)VUDownloadOptions.TREP02.SinceLastDownload:
                    TimeReal dl;
                    var G2ActData = (VUDownloadActivityData_G2)vu.GetDataModel("7621", RecordType.VUDownloadActivityData);
                    if (G2ActData != null)
                    {
                        dl = G2ActData.downloadingTime;
                    }
                    else
                    {
                        var G1ActData = (VUDownloadActivityData_G1)vu.GetDataModel("7601", "VuDownloadActivityData");
                        if (G1ActData != null)
                        {
                            dl = G1ActData.downloadingTime;
                        }
                        else 
                        {
                            throw new TachographException("Unable to calculate activity download period");
                        }
                    }
                    activityStartDate = dl.Date;
                    activityEndDate = downloadablePeriod.maxDownloadableTime;
                    break;
                // Any other Activities value is a day count back from the end of the period: 28
                // gives the maximum time minus 28 days, combined with the period start through
                // TimeReal.Last.
                default:
                    activityEndDate = downloadablePeriod.maxDownloadableTime;
                    activityStartDate = downloadablePeriod.minDownloadableTime;
                    activityStartDate = TimeReal.Last(activityStartDate, activityEndDate.AddDays(-this.options.Activities));
                    break;
            }
        }

        /// <summary>
        /// Reads "major.minor" with minor as hundredths, so "4.10" gives 4.10 but "4.1" gives 4.01.
        /// Text without a dot gives 0. Non-numeric parts make int.Parse throw, which the catch in
        /// GetStaticKLine handles.
        /// </summary>
        private decimal ParseIntellicVersion(string version)
        {
            var dot = version.IndexOf(".");
            if (dot < 0) return 0;
            int major = int.Parse(version.Substring(0, dot));
            int minor = int.Parse(version.Substring(dot + 1));
            return major + (decimal)minor / 100;
        }
    }
}
