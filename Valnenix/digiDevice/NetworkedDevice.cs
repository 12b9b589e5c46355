/*
 * Serves one TCP connection to a device, reading framed packets, checking their checksum,
 * dispatching them by instruction group and answering through Send. Receiving is a chain of
 * asynchronous callbacks that share the buffer and insertPos: LocateHeader waits for the header
 * byte, LocateLength collects the instruction and length bytes, and ReceiveData collects the rest
 * of the frame, processes it, then clears the buffer and restarts the chain. The split-file
 * instructions are accepted only after Authenticate succeeds. They store files sent by the device
 * as .tmp files in the working directory and serve a prepared firmware upgrade back to it. Each of
 * these instructions opens fileStream and closes it again. ConnectedAt, fixed at construction and
 * sent to the device in the Hi reply, is the base for both the authentication value and the
 * per-block cipher keys.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Valnenix.digiDevice.Files;
using Valnenix.digiDevice.Properties;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Valnenix network-equiped device.
    /// </summary>
    public class NetworkedDevice
    {
        #region Inheritance

        // STRUCTURES
        private enum FileTransferDirection
        {
            /// <summary>
            /// Upload is for files the device sends here (Create and Write); Download is for the
            /// firmware copy served to the device (Info and Read). Its name is written into split
            /// file names.
            /// </summary>
            Upload = 0,
            Download = 1
        }

        // CONSTANTS
        private const int bufferSize = 5120;

        // VARIABLES
        private TcpClient client;
        /// <summary>
        /// Directory holding the split .tmp files for this device, supplied by the owner at
        /// construction.
        /// </summary>
        private string workingDirectory;

        /// <summary>
        /// Set by the Authenticate instruction; ProcessInstructionSplitFile refuses every
        /// split-file instruction while this is false.
        /// </summary>
        private bool authenticated = false;
        /// <summary>
        /// fileSize, fileType, downloadDate and filename are set by ProcessInstructionFileCreate
        /// and read by ProcessInstructionFileWrite on later packets, so Write relies on a Create
        /// having run on the same connection.
        /// </summary>
        private uint fileSize;
        private Types fileType;
        private FileStream stream;
        private TimeReal downloadDate;
        private string filename;

        /// <summary>
        /// Number of bytes of the current frame already in buffer, which is also the offset where
        /// the next receive writes.
        /// </summary>
        private int insertPos = 0;

        // This is here so that the device can be tracked near the start of the file selection
        // event. This is required to allow the application to name the device in the file dialogue.
        internal event EventHandler IdentityReceived;

        /// <summary>
        /// Assigning a new stream closes and disposes the previous one first, so opening another
        /// split file, or assigning null, releases the old handle.
        /// </summary>
        private FileStream fileStream
        {
            get { return stream; }
            set
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                stream = value;
            }
        }

        /// <summary>
        /// Replaced by Clear for every frame and shrunk by Array.Resize once a frame is complete,
        /// so each frame lives in its own array.
        /// </summary>
        private byte[] buffer = new byte[NetworkedDevice.bufferSize];

        // EVENTS
        /// <summary>
        /// Occurs when an object file is successfully transferred from the device.
        /// </summary>
        public event FileTransferCompleteEventHandler ArchiveComplete;
        /// <summary>
        /// Occurs when an object file is about to be transferred.
        /// </summary>
        public event FileTransferProgressEventHandler FileProgress;
        /// <summary>
        /// Occurs when a firmware upgrade is successfully tranferred to the device.
        /// </summary>
        public event EventHandler FirmwareUpgradeComplete;
        /// <summary>
        /// Occurs when data is received from the device.
        /// </summary>
        /// <remarks>This is for diagnostic purposes only.</remarks>
        public event DataEventHandler DataReceived;
        /// <summary>
        /// Occurs when data is sent to the device.
        /// </summary>
        /// <remarks>This is for diagnostic purposes only.</remarks>
        public event DataEventHandler DataSent;

        /// <summary>
        /// Raises the ArchiveComplete event.
        /// </summary>
        /// <param name="e">A FileTransferCompleteEventArgs object containing the event arguments.</param>
        protected virtual void OnArchiveComplete(FileTransferCompleteEventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation; the other raisers follow the same pattern.
            FileTransferCompleteEventHandler fileTransferComplete = ArchiveComplete;
            if (fileTransferComplete != null)
            {
                fileTransferComplete(this, e);
            }
        }
        /// <summary>
        /// Raises the FileProgress event.
        /// </summary>
        /// <param name="e">A FileTransferProgressEventArgs object containing the event arguments.</param>
        protected virtual void OnFileProgress(FileTransferProgressEventArgs e)
        {
            FileTransferProgressEventHandler fileTransferProgress = FileProgress;
            if (fileTransferProgress != null)
            {
                fileTransferProgress(this, e);
            }
        }
        /// <summary>
        /// Raises the FirmwareUpgradeComplete event.
        /// </summary>
        /// <param name="e">An EventArgs object containing the event arguments.</param>
        protected virtual void OnFirmwareUpgradeComplete(EventArgs e)
        {
            EventHandler deviceControlComplete = FirmwareUpgradeComplete;
            if (deviceControlComplete != null)
            {
                deviceControlComplete(this, e);
            }
        }
        /// <summary>
        /// Raises the DataReceived event.
        /// </summary>
        /// <param name="e">A DataEventArgs object containing the event arguments.</param>
        protected virtual void OnDataReceived(DataEventArgs e)
        {
            DataEventHandler dataReceived = DataReceived;
            if (dataReceived != null)
            {
                dataReceived(this, e);
            }
        }
        /// <summary>
        /// Raises the DataSent event.
        /// </summary>
        /// <param name="e">A DataEventArgs object containing the event arguments.</param>
        protected virtual void OnDataSent(DataEventArgs e)
        {
            DataEventHandler dataSent = DataSent;
            if (dataSent != null)
            {
                dataSent(this, e);
            }
        }
        /// <summary>
        /// Called from ProcessInstructionDeviceHi after SerialNumber and FirmwareVersion are set,
        /// so listeners see the identity already filled in.
        /// </summary>
        internal void OnIdentityReceived()
        {
            EventHandler onIdentityReceived = IdentityReceived;
            if (onIdentityReceived != null)
            {
                onIdentityReceived(this, new EventArgs());
            }
        }

        // TOOLS
        internal NetworkedDevice(IPAddress ipAddress, TcpClient client, string workingDirectory)
        {
            IPAddress = ipAddress;
            this.client = client;
            this.workingDirectory = workingDirectory;
            // ConnectedAt must stay fixed for the connection's life, because the authentication
            // value and every cipher key are derived from it.
            ConnectedAt = DateTime.UtcNow;
            // Starting LastActivity at the connect time gives the device a full inactivity period
            // to speak before the monitor closes it.
            LastActivity = DateTime.UtcNow;

            Clear();
            // Starts the receive chain with a one-byte read. From here on, each callback issues
            // the next receive itself.
            BeginReceive(0, 1, LocateHeader);
        }

        #endregion

        /// <summary>
        /// Gets the TCP/IP address for the device.
        /// </summary>
        /// <value>An IPAddress object containing the device's address.</value>
        public IPAddress IPAddress { get; private set; }
        /// <summary>
        /// Gets the serial number for the device.
        /// </summary>
        /// <value>A String object containing the device's serial number.</value>
        public string SerialNumber { get; private set; }
        /// <summary>
        /// Gets the device type for this device.
        /// </summary>
        /// <value>A DeviceTypes value representing the type of device.</value>
        public DeviceTypes DeviceType
        {
            get
            {
                // The device class is the leading digits of the serial number. For example,
                // "1234567" (7 characters) gives 1 and "12345678" (8 characters) gives 12. Any
                // other length, or a non-numeric prefix, leaves 0, and any value not defined in
                // DeviceTypes yields Unsupported.
                int deviceClass = 0;

                if (!String.IsNullOrEmpty(this.SerialNumber))
                {
                    switch (this.SerialNumber.Length)
                    {
                        case 7:
                            int.TryParse(this.SerialNumber.Substring(0, 1), out deviceClass);
                            break;
                        case 8:
                            int.TryParse(this.SerialNumber.Substring(0, 2), out deviceClass);
                            break;

                    }
                    if (Enum.IsDefined(typeof(DeviceTypes), deviceClass))
                    {
                        return (DeviceTypes)deviceClass;
                    }
                }
                return DeviceTypes.Unsupported;
            }
        }
        /// <summary>
        /// Gets the firmware version for this device.
        /// </summary>
        /// <value>A FirmwareVersion object containing the device's firmware version.</value>
        public FirmwareVersion FirmwareVersion { get; private set; }
        /// <summary>
        /// Gets or sets the firmware upgrade file to be deployed when possible.
        /// </summary>
        /// <value>String containing the file location, or null if no upgrade is prepared for this device.</value>
        public string FirmwareUpgrade { get; set; }

        /// <summary>
        /// Determines if the device is capable of a particular function.
        /// </summary>
        /// <param name="feature">Specific feature.</param>
        /// <returns>True if the specified feature is supported, otherwise false.</returns>
        public bool IsFeatureSupported(Feature feature)
        {
            // Only FirmwareUpgradeable is reported as supported, whatever the device.
            if (feature == Feature.FirmwareUpgradeable)
            {
                return true;
            }
            return false;
        }

        ~NetworkedDevice()
        {
            // The finalizer releases the socket and any open split file through Close.
            this.Close();
        }

        /// <summary>
        /// Each step has its own try, so a failure in one still lets the others run. The socket is
        /// shut down before the file is released and the socket itself closed.
        /// </summary>
        internal void Close()
        {
            try { this.Socket.Shutdown(SocketShutdown.Both); }
            catch { }
            try
            {
                if (this.fileStream != null)
                {
                    this.fileStream.Close();
                }
            }
            catch { }
            try
            {
                if (this.fileStream != null)
                {
                    this.fileStream.Dispose();
                }
            }
            catch { }
            try { this.Socket.Close(); }
            catch { }
            try { this.Socket.Dispose(); }
            catch { }
        }

        // NETWORKING FUNCTIONS
        internal Socket Socket
        {
            get
            {
                // Any exception while reading the client's socket is returned as null rather than
                // thrown.
                try { return this.client.Client; }
                catch { return null; }
            }
        }

        // TIMEOUT FUNCTIONS
        internal DateTime ConnectedAt { get; private set; }
        /// <summary>
        /// Updated by each successful Send and forced to MinValue when a firmware upgrade
        /// completes. The monitor in NetworkedDevices compares it with its inactivity timeout.
        /// </summary>
        internal DateTime LastActivity { get; private set; }

        private void BeginReceive(int offset, int length, AsyncCallback callback)
        {
            // Every stage receives into the shared buffer at the given offset, passing the next
            // stage as the callback and no state object.
            this.Socket.BeginReceive(buffer, offset, length, SocketFlags.None, callback, null);
        }
        private int EndReceive(IAsyncResult asyncResult)
        {
            // A missing or disconnected socket counts as zero bytes. Every stage then issues no
            // further receive, so the chain stops.
            if (this.Socket == null || !this.Socket.Connected)
            {
                return 0;
            }

            return this.Socket.EndReceive(asyncResult);
        }

        private void Clear()
        {
            // Resets both the write position and the array before a new frame is read.
            insertPos = 0;
            buffer = new byte[NetworkedDevice.bufferSize];
        }
        /// <summary>
        /// Reads one byte at buffer[0]. A non-header byte is dropped and another single byte is
        /// requested. The empty catch means any exception ends the receive chain without notice.
        /// </summary>
        private void LocateHeader(IAsyncResult ar)
        {
            try
            {
                if (this.EndReceive(ar) > 0)
                {
                    // 0x55
                    if (buffer[0] == Protocol.Packet.Header)
                    {
                        // insertPos becomes 1, and three bytes are requested for positions 1 to 3:
                        // the instruction and the two length bytes.
                        insertPos++;
                        this.BeginReceive(insertPos, 3, LocateLength);
                    }
                    else
                    {
                        Clear();
                        this.BeginReceive(0, 1, LocateHeader);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Accumulates short reads until at least 4 bytes are held. For example, if only 2 of the 3
        /// bytes arrive, insertPos is 3 and another 3 bytes are requested at offset 3. Any payload
        /// bytes that arrive early are counted by ReceiveData through insertPos.
        /// </summary>
        private void LocateLength(IAsyncResult ar)
        {
            try
            {
                int dataLength = this.EndReceive(ar);
                if (dataLength > 0)
                {
                    insertPos += dataLength;
                    if (insertPos >= 4)
                    {
                        // Requests all remaining buffer space. The exact frame length is worked
                        // out in ReceiveData from bytes 2 and 3.
                        this.BeginReceive(insertPos, buffer.Length - insertPos, ReceiveData);
                    }
                    else
                    {
                        this.BeginReceive(insertPos, 3, LocateLength);
                    }
                }
            }
            catch
            {
            }
        }
        private void ReceiveData(IAsyncResult ar)
        {
            // Frame length is 4 leading bytes plus the declared payload length plus 1 checksum
            // byte; a declared length of 10 gives 15. It is computed from bytes already in the
            // buffer, before this read is ended.
            int bufferLength = 4 + ByteArray.ToInt16(buffer, 2) + 1;
            
            try
            {
                int dataLength = this.EndReceive(ar);
                if (dataLength > 0)
                {
                    insertPos += dataLength;
                    if (insertPos >= bufferLength)
                    {
                        // Trimming the array to exactly the frame length lets the checksum check,
                        // the handlers and the DataReceived event treat buffer.Length as the frame
                        // size.
                        Array.Resize(ref buffer, bufferLength);
                        OnDataReceived(new DataEventArgs(buffer));

                        ProcessReceived();

                        // Clear allocates a new array, so the array just passed to DataReceived is
                        // not overwritten by the next frame.
                        Clear();
                        this.BeginReceive(0, 1, LocateHeader);
                    }
                    else
                    {
                        this.BeginReceive(insertPos, buffer.Length - insertPos, ReceiveData);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// On a bad checksum, the reply carries the checksum computed over every byte except the
        /// last. Otherwise the group is the high nibble of the instruction byte (0x23 / 16 = 2).
        /// Any exception from a handler, including the firmware file checks, is sent back as an
        /// error acknowledgement with the instruction byte and the exception message.
        /// </summary>
        private void ProcessReceived()
        {
            if (!Protocol.Packet.CheckChecksum(buffer))
            {
                this.Send(Protocol.AcknowledgeChecksumFailure(Protocol.Packet.GetChecksum(ByteArray.Subbyte(buffer, 0, buffer.Length - 1))));
            }
            else
            {
                try
                {
                    switch (buffer[1] / 16)
                    {
                        case ((int)Protocol.Instructions.Groups.Acknowledge):
                            ProcessInstructionAcknowledge();
                            break;
                        case ((int)Protocol.Instructions.Groups.Device):
                            ProcessInstructionDevice();
                            break;
                        case ((int)Protocol.Instructions.Groups.Task):
                            ProcessInstructionTask();
                            break;
                        case ((int)Protocol.Instructions.Groups.SplitFile):
                            ProcessInstructionSplitFile();
                            break;
                        default:
                            this.Send(Protocol.AcknowledgeFailure());
                            break;
                    }
                }
                catch (Exception x)
                {
                    this.Send(Protocol.AcknowledgeError(buffer[1], x.Message));
                }
            }
        }

        private void ProcessInstructionAcknowledge()
        {
            // Only the Ask instruction of the acknowledge group gets a positive reply.
            if (buffer[1] == Protocol.Instructions.Acknowledge.Ask)
            {
                this.Send(Protocol.Acknowledge());
            }
            else
            {
                this.Send(Protocol.AcknowledgeFailure());
            }
        }

        private void ProcessInstructionDevice()
        {
            // The payload starts at byte 4, and its length is the 16-bit value in bytes 2 and 3.
            ByteArray data = new ByteArray(ByteArray.Subbyte(buffer, 4, ByteArray.ToUInt16(buffer, 2)));
            switch (buffer[1])
            {
                case Protocol.Instructions.Device.Hi:
                    ProcessInstructionDeviceHi();
                    break;
                case Protocol.Instructions.Device.Authenticate:
                    {
                        // The first 9 payload characters, after the numeric decrypt, must equal
                        // the 24-bit value in bytes 1 to 3 of ConnectedAt's TimeReal encoding,
                        // which the device received in the Hi reply. A failed attempt also clears
                        // an earlier success.
                        if (ObveRix.Cryptography.Numeric.Decrypt(data.ToIA5String(0, 9)) == ByteArray.ToUInt24(ByteArray.FromTimeReal(this.ConnectedAt), 1))
                        {
                            this.authenticated = true;
                            this.Send(Protocol.Acknowledge());
                        }
                        else
                        {
                            this.authenticated = false;
                            this.Send(Protocol.AcknowledgeError(Protocol.Instructions.Device.Authenticate, Protocol.AcknowledgeErrors.General));
                        }
                    }
                     break;
                case Protocol.Instructions.Device.Date:
                    // The Date instruction is answered with the current UTC time in TimeReal form.
                    this.Send(Protocol.Acknowledge(ByteArray.FromTimeReal(DateTime.UtcNow)));
                     break;
                default:
                    this.Send(Protocol.AcknowledgeFailure());
                     break;
            }
        }
        private void ProcessInstructionDeviceHi()
        {
            // The payload holds an 8-character serial number followed by 5 firmware version bytes
            // at offset 8.
            ByteArray data = new ByteArray(ByteArray.Subbyte(buffer, 4, ByteArray.ToUInt16(buffer, 2)));

            this.SerialNumber = data.ToIA5String(0, 8);
            if (String.IsNullOrEmpty(this.SerialNumber))
            {
                this.Send(Protocol.AcknowledgeError(Protocol.Instructions.Device.Hi, Protocol.AcknowledgeErrors.General));
            }
            else
            {
                this.FirmwareVersion = new FirmwareVersion(data.Subbyte(8, 5));
                // IdentityReceived is raised before the acknowledgement is sent, so it runs before
                // the device gets ConnectedAt.
                this.OnIdentityReceived();
                // The reply carries ConnectedAt, which the device then needs to authenticate and
                // to derive the per-block keys.
                this.Send(Protocol.Acknowledge(ByteArray.FromTimeReal(this.ConnectedAt)));
            }
        }
        private void ProcessInstructionTask()
        {
            if (buffer[1] == Protocol.Instructions.Task.Check)
            {
                ProcessInstructionTaskCheck();
            }
            else
            {
                this.Send(Protocol.AcknowledgeFailure());
            }
        }
        /// <summary>
        /// Replies with 3 bytes, of which only the middle one varies: it is 0x01 when a
        /// FirmwareUpgrade path is set and 0x00 otherwise.
        /// </summary>
        private void ProcessInstructionTaskCheck()
        {
            ByteArray data = new ByteArray(3);
            data[0] = 0x00;
            if (!String.IsNullOrEmpty(this.FirmwareUpgrade))
            {
                data[1] = 0x01;
            }
            else
            {
                data[1] = 0x00;
            }
            data[2] = 0x00;
            this.Send(Protocol.Acknowledge(data.ToBytes()));
        }

        /// <summary>
        /// received is the split-file payload after the 4-byte uid. The low nibble of byte 0 is the
        /// file type, bytes 1 to 3 are the 24-bit size and the TimeReal from byte 4 is the download
        /// date. A payload of 8 bytes or fewer gets the fixed name "New File.bin".
        /// </summary>
        private void ProcessInstructionFileCreate(byte[] received)
        {
            this.fileType = (Types)(received[0] & 0x0F);

            if (received.Length > 8)
            {
                Encoding encoding = Encoding.GetEncoding("iso-8859-1");
                switch (this.fileType)
                {
                    case Types.DriverCard:
                    case Types.WorkshopCard:
                        // For driver and workshop cards, a zero at byte 22 selects a 14-character
                        // field at 8 and text from 23. Otherwise a 16-character field at 8 and
                        // ISO-8859-1 text from 24, cut at the first NUL, are used.
                        if (received[22] == 0)
                        {
                            this.filename = String.Format("{0} - {1}", ByteArray.ToIA5String(received, 8, 14), ByteArray.ToString(received, 23, 41));                         
                        }
                        else
                        {
                            this.filename = String.Format("{0} - {1}", ByteArray.ToIA5String(received, 8, 16), TrimFromNullChar(encoding.GetString(ByteArray.Subbyte(received, 24, 40))));
                        }
                        break;
                    case Types.VehicleUnit:
                        // When byte 21 is non-zero it becomes the first byte of a 14-byte array,
                        // followed by the 13 bytes from offset 8, and the name is taken from its
                        // first 13 bytes. When byte 21 is zero, 14 bytes from offset 8 are decoded
                        // and cut at the first NUL.
                        if (received[21] > 0)
                        {
                            byte[] registration = new byte[14];
                            registration[0] = received[21];
                            Array.Copy(received, 8, registration, 1, 13);
                            this.filename = ByteArray.ToString(registration,0,13);
                        }
                        else
                        {
                            this.filename = TrimFromNullChar(encoding.GetString(ByteArray.Subbyte(received, 8, 14)));
                        }
                        break;
                    default:
                        this.filename = TrimFromNullChar(encoding.GetString(ByteArray.Subbyte(received, 8, 56)));
                        break;
                }
            }
            else
            {
                this.filename = "New File.bin";
            }
            this.fileSize = ByteArray.ToUInt24(received, 1);
            this.downloadDate = ByteArray.ToTimeReal(received, 4);
            // Announces the transfer with 0 of fileSize bytes done, before any data arrives.
            this.OnFileProgress(new FileTransferProgressEventArgs(this.filename, 0, (int)this.fileSize, 0));
        }
        private void ProcessInstructionFileWrite(byte[] received)
        {
            uint offset = ByteArray.ToUInt24(received, 0);
            uint access = 0;

            // The stream is opened in append mode, so its position is the length already stored. A
            // chunk is accepted only when its offset equals that length; repeated or out-of-order
            // chunks get AcknowledgeFailure.
            if (this.fileStream.Position == offset)
            {
                BinaryWriter writer = new BinaryWriter(this.fileStream);

                ByteArray data = new ByteArray(0);
                do
                {
                    // The data follows the 3-byte offset and is handled as 256-byte blocks.
                    byte[] buffer = ByteArray.Subbyte(received, (int)access + 3, 256);

                    // Each block has its own key: byte 3 of ConnectedAt's TimeReal encoding XOR
                    // byte 1 of the 24-bit value offset + access. The key therefore changes as the
                    // block position advances.
                    byte key = (byte)(ByteArray.FromTimeReal(this.ConnectedAt)[3] ^ ByteArray.FromUInt24(offset + access)[1]);
                    buffer = ObveRix.Cryptography.Data.Decrypt(buffer, key);
                    
                    data.Append(buffer);

                    // The do-while runs at least once, so even a chunk with no data bytes goes
                    // through one Subbyte and decrypt pass.
                    access += 256;
                }
                while (access < (received.Length - 3));

                // Progress is capped at fileSize, so padding in the last block never reports more
                // than the whole file.
                OnFileProgress(new FileTransferProgressEventArgs(this.filename, 0, (int)this.fileSize, (int)Math.Min(offset + data.Length, this.fileSize)));

                if ((offset + data.Length) >= this.fileSize)
                {
                    // Only fileSize - offset bytes of the final chunk are written. For example,
                    // with fileSize 1000 and offset 768, 232 of the decrypted bytes are kept.
                    writer.Write(data.ToBytes(), 0, (int)(this.fileSize - offset));
                    writer.Close();
                    this.Send(Protocol.Acknowledge());

                    // Handlers get the path of the .tmp file while it still exists. The file is
                    // deleted as soon as they return, so they must read or copy it synchronously.
                    OnArchiveComplete(new FileTransferCompleteEventArgs(this.downloadDate, this.filename, fileStream.Name, this.fileType));
                    if (File.Exists(fileStream.Name))
                    {
                        File.Delete(fileStream.Name);
                    }
                }
                else
                {
                    writer.Write(data.ToBytes());
                    writer.Flush();
                    this.Send(Protocol.Acknowledge());
                }
            }
            else
            {
                this.Send(Protocol.AcknowledgeFailure());
            }
        }

        /// <summary>
        /// Checks the prepared upgrade file's type, checksum and match with this serial number,
        /// throwing on failure so that ProcessReceived sends an error. It then writes the bytes to
        /// serve into a Download split file for this uid and replies with a type byte, a 24-bit
        /// size and, for some files, the device header.
        /// </summary>
        private void ProcessInstructionSplitFileInfo(uint uid)
        {
            if (String.IsNullOrEmpty(this.FirmwareUpgrade))
            {
                this.Send(Protocol.AcknowledgeError(Protocol.Instructions.SplitFile.Info, Protocol.AcknowledgeErrors.General));
            }
            else
            {
                DeviceFile fileContents = new DeviceFile(this.FirmwareUpgrade);
                int fileSize = fileContents.Length;
                if (fileContents.Type == Files.Types.UpgradeFirmware)
                {
                    Firmware firmware = fileContents.Firmware;
                    
                    // Check the integrity of the firmware file
                    if (!firmware.IsChecksumCorrect())
                    {
                        throw new FirmwareFileException(Resources.FirmwareFileNotRecognised);
                    }

                    // Check that the device is expecting an upgrade from this device type
                    if (!firmware.IsUpgradeAllowed(this.SerialNumber))
                    {
                        throw new FirmwareFileException(Resources.FirmwareFileDeviceMismatch);
                    }
                }
                else
                {
                    throw new FirmwareFileException(Resources.FirmwareFileNotRecognised);
                }

                FileTransferDirection direction = FileTransferDirection.Download;
                
                // Create the new file to store the upgrade
                string fileName = Path.Combine(this.workingDirectory, this.GetSplitFilename(this.SerialNumber, uid, direction));

                // Remove any existing split files (to minimise the build up of bogus split files)
                string[] existingSplitFiles = Directory.GetFiles(this.workingDirectory, string.Format("{0}_{1}_*.tmp", this.SerialNumber, direction));
                for (int index = 0; index < existingSplitFiles.Length; index++)
                {
                    try { File.Delete(existingSplitFiles[index]); }
                    catch { }
                }
           
                // Remove the first 64 bytes if they contain the _header and are required for this particular device
                int startPosition = 0;
                byte[] deviceHeader = new byte[0];
                // The first 64 bytes are skipped only when the file does not begin with bytes 00
                // 08 17 FF and byte 4 of the device header is 0xAA. The size announced and copied
                // shrinks by the same 64.
                if (ByteArray.ToHexString(fileContents.FileContents, 0, 4) != "000817FF" && fileContents.GetDeviceFileHeader()[4] == 0xAA)
                {
                    startPosition = 64;
                    fileSize = fileSize - 64;
                }

                byte[] fileBytes = new byte[fileSize];

                using (FileStream fileStream = new FileStream(this.FirmwareUpgrade, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    BinaryReader reader = new BinaryReader(fileStream);

                    fileStream.Position = startPosition;
                    reader.Read(fileBytes, 0, fileSize);
                }

                // FileMode.Create truncates any file of the same name, so the copy always holds
                // exactly fileSize bytes.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    BinaryWriter writer = new BinaryWriter(fileStream);
                    writer.Write(fileBytes);
                }

                // Preprare the response
                byte[] fileTypeArray = new byte[] { ((byte)((byte)fileContents.Type + 0x30)) };
                byte[] fileSizeArray = ByteArray.FromUInt24((uint)fileSize);
                // The device header is appended to the reply only when the file does not begin
                // with that 4-byte prefix; otherwise an empty array is appended.
                if (ByteArray.ToHexString(fileContents.FileContents, 0, 4) != "000817FF")
                {
                    deviceHeader = fileContents.GetDeviceFileHeader();
                }

                this.Send(Protocol.Acknowledge(ByteArray.Concat(new byte[][] { fileTypeArray, fileSizeArray, deviceHeader })));
            }
        }
        /// <summary>
        /// Bytes 0 to 2 give the 24-bit offset and bytes 3 and 4 the requested length. Reading goes
        /// in 256-byte steps until the collected data reaches length or the file ends, each block
        /// encrypted with the same per-offset key as uploads. A short final read still appends a
        /// full 256-byte array, zero-padded after the bytes read.
        /// </summary>
        private void ProcessInstructionSplitFileRead(byte[] received)
        {
            uint offset = ByteArray.ToUInt24(received, 0);
            uint access = 0;
            int length = ByteArray.ToUInt16(received, 3);

            fileStream.Position = offset;
            BinaryReader reader = new BinaryReader(this.fileStream);

            ByteArray data = new ByteArray(0);
            do
            {
                byte[] buffer = new byte[256];
                if (reader.Read(buffer, 0, 256) == 0)
                {
                    break;
                }
                byte key = (byte)(ByteArray.FromTimeReal(this.ConnectedAt)[3] ^ ByteArray.FromUInt24(offset + access)[1]);
                buffer = ObveRix.Cryptography.Data.Encrypt(buffer, key);
                data.Append(buffer);
                access += 256;

            } while (data.Length < length);

            this.Send(Protocol.Acknowledge(data.ToBytes()));
        }

        /// <summary>
        /// The payload starts with a 4-byte uid, and each handler gets the bytes after it. Every
        /// case that opens fileStream closes it in a finally block, so no handle stays open between
        /// packets.
        /// </summary>
        private void ProcessInstructionSplitFile()
        {
            byte[] data = ByteArray.Subbyte(buffer, 4, ByteArray.ToUInt16(buffer, 2));

            uint uid = ByteArray.ToUInt32(data, 0);

            if (!this.authenticated)
            {
                this.Send(Protocol.AcknowledgeFailure());
                return;
            }

            switch (buffer[1])
            {
                case Protocol.Instructions.SplitFile.Create:
                    {
                        // The size returned is the stream position after an append-mode open,
                        // which is the length already stored. This lets the device continue a
                        // partial upload from that point.
                        if (this.SplitFileOpen(uid, FileTransferDirection.Upload))
                        {
                            uint size = 0;
                            try
                            {
                                ProcessInstructionFileCreate(ByteArray.Subbyte(data, 4, data.Length - 4));
                                size = (uint)this.fileStream.Position;
                            }
                            finally
                            {
                                this.fileStream.Close();
                            }
                            this.Send(Protocol.Acknowledge(ByteArray.FromUInt24(size)));
                        }
                        else
                        {
                            this.Send(Protocol.AcknowledgeFailure());
                        }
                    }
                    break;
                case Protocol.Instructions.SplitFile.Write:
                    // When the upload file does not exist, SplitFileCheck has already sent the
                    // error reply, so nothing more is sent here.
                    if (this.SplitFileCheck(uid, FileTransferDirection.Upload))
                    {
                        try
                        {
                            ProcessInstructionFileWrite(ByteArray.Subbyte(data, 4, data.Length - 4));
                        }
                        finally
                        {
                            this.fileStream.Close();
                        }
                    }

                    break;
                case Protocol.Instructions.SplitFile.Info:
                    this.ProcessInstructionSplitFileInfo(uid);
                    break;
                case Protocol.Instructions.SplitFile.Read:
                    if (this.SplitFileCheck(uid, FileTransferDirection.Download))
                    {
                        try
                        {
                            ProcessInstructionSplitFileRead(ByteArray.Subbyte(data, 4, data.Length - 4));
                        }
                        finally
                        {
                            this.fileStream.Close();
                        }
                    }
                    break;
                case Protocol.Instructions.SplitFile.Complete:
                    {
                        // Completion deletes the served copy and clears FirmwareUpgrade. It also
                        // sets LastActivity to MinValue, so the connection monitor treats the
                        // connection as timed out at its next check.
                        string filePath = Path.Combine(this.workingDirectory, this.GetSplitFilename(this.SerialNumber, uid, FileTransferDirection.Download));
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }

                        this.Send(Protocol.Acknowledge());
                        this.FirmwareUpgrade = null;
                        this.LastActivity = DateTime.MinValue;
                        this.OnFirmwareUpgradeComplete(new EventArgs());
                    }
                    break;
                default:
                    this.Send(Protocol.AcknowledgeFailure());
                    break;
            }
        }

        /// <summary>
        /// Deletes the other split files for this serial number and direction but keeps the one for
        /// this uid, then opens it for appending. It always returns true; failures surface as
        /// exceptions.
        /// </summary>
        private bool SplitFileOpen(uint uid, FileTransferDirection direction)
        {
            string fileName = Path.Combine(this.workingDirectory, this.GetSplitFilename(this.SerialNumber, uid, direction));

            // Remove any existing split files (to minimise the build up of bogus split files)
            string[] existingSplitFiles = Directory.GetFiles(this.workingDirectory, string.Format("{0}_{1}_*.tmp", this.SerialNumber, direction));
            for (int index = 0; index < existingSplitFiles.Length; index++)
            {
                if (existingSplitFiles[index] != fileName)
                {
                    try { File.Delete(existingSplitFiles[index]); }
                    catch { }
                }
            }

            // An existing file will be appended to.
            this.fileStream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.Read);

            return true;
        }
        /// <summary>
        /// Opens the existing split file for appending (Upload) or reading (Download). If the file
        /// is missing it sends an InvalidUidField error for the current instruction and returns
        /// false.
        /// </summary>
        private bool SplitFileCheck(uint uid, FileTransferDirection direction)
        {
            string fileName = Path.Combine(this.workingDirectory, this.GetSplitFilename(this.SerialNumber, uid, direction));
            
            if (File.Exists(fileName))
            {
                switch (direction)
                {
                    case FileTransferDirection.Upload:
                        this.fileStream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                        break;
                    case FileTransferDirection.Download:
                        this.fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                        break;
                }
                return true;
            }
            else
            {
                Send(Protocol.AcknowledgeError(buffer[1],Protocol.InvalidUidField));
            }

            return false;
        }
        private string GetSplitFilename(string serialNumber, uint uid, FileTransferDirection direction)
        {
            // Any character that is not allowed in a file name throws, so a serial number cannot
            // place path parts in the name. A null or empty serial number passes through
            // unchanged.
            if (!String.IsNullOrEmpty(serialNumber) && serialNumber.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("Serial number contains characters that are not allowed in a file name.", "serialNumber");
            }
            // The name is serial, direction name and uid as 8 hex digits. For example, "12345678",
            // uid 26 and Upload give "12345678_Upload_0000001A.tmp".
            return string.Format("{0}_{2}_{1:X8}.tmp", serialNumber, uid, direction);
        }

        // TOOLS
        private string TrimFromNullChar(string text)
        {
            // Keeps the text before the first NUL: "AB\0C" becomes "AB", and text without a NUL is
            // returned whole.
            int pos = text.IndexOf('\0');
            if (pos >= 0)
            {
                return text.Substring(0, pos);
            }
            return text;
        }

        private void Send(byte[] data)
        {
            // Send failures are swallowed. LastActivity is refreshed only by successful sends, not
            // by received frames, so a connection that gets no replies eventually times out.
            try
            {
                this.Socket.Send(data);
                OnDataSent(new DataEventArgs(data));
                LastActivity = DateTime.UtcNow;
            }
            catch
            {
            }
        }

    }
}
