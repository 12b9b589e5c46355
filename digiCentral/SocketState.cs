/*
 * Holds per-connection state for a TCP client: the receive buffer and its fill position, the
 * framing encoding and encryption chosen for the link, identity and session fields, and traffic
 * counters. The receive callback appends bytes to buffer at insertPos, IsPacketLengthKnown and
 * IsPacketReceived decide when a whole frame has arrived, Packet decodes it from its text
 * encoding, and Payload strips the header and decrypts it. Send reads the flags of the packet
 * still held in the buffer to choose how to mark or encrypt the reply, then encodes it the same
 * way. Payload and Send share one AES counter block, so packets in both directions advance it in
 * turn.
 */
namespace digiCentral
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text.RegularExpressions;
    using digiCentral.Properties;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Security;
    using ObveRix.Cryptography;
    using Valnenix.digiDevice.Files;
    using Valnenix.System;

    /// <summary>
    /// Packet and byte counters for one direction of traffic, accumulated between calls to
    /// GetDataUsage.
    /// </summary>
    internal struct DataUsage
    {
        public uint Packets;
        public uint Bytes;

        public void Reset()
        {
            Packets = 0;
            Bytes = 0;
        }
    }

    internal class SocketState
    {
        // State object for reading client data asynchronously
        private readonly byte[] AES_256_CTR_Key = new byte[32]; // Placeholder key

        /// <summary>
        /// Guards nextID so that two connections accepted at the same time never take the same
        /// UniqueID.
        /// </summary>
        private static object idLock = new object();
        private static int nextID = 0;

        private const int bufferSize = 5120;
        /// <summary>
        /// Raw received bytes, still in the link's text encoding when Encoding is ASCIIHex or
        /// Base64; insertPos counts how many of them are filled.
        /// </summary>
        public byte[] buffer = new byte[bufferSize];  // Receive buffer
        public int insertPos;
        public int unknownByteCount;

        public bool Authenticated;
        public bool Busy;
        public bool ExecutingCommandAsync;
        public DateTime AsyncCommandTimeout;

        private string serialNumber = null;
        public bool IsLogging;

        public string GroupName;

        public bool UseSecureConnection;

        public string DriverCardNumber;
        public string DriverLicenceNumber;
        public string Registration;
        public TimeReal DownloadDate;

        public string CompanyCardID;
        public string CompanyCardKey;
        public SocketState CompanyCardSocket;

        public InterceptCompanyCardIdentificationStage InterceptState = InterceptCompanyCardIdentificationStage.NotSet;
        public byte[] InterceptSelectedFile;

        public Protocol.PacketEncoding Encoding;
        public DataStore.CommandBase Command;
        public DataStore.FirmwareBase Firmware;
        public DataStore.MessagesBase Messages;
        public DataStore.TaskBase Task;
        public FirmwareVersion FirmwareVersion = new FirmwareVersion(0, 0);

        /// <summary>
        /// Incoming and Outgoing are only read or changed under usageLock, because the receive path
        /// and the send path can update them from different threads.
        /// </summary>
        private DataUsage Incoming;
        private DataUsage Outgoing;
        private object usageLock = new object();
        public DateTime LastUsageUpdate;

        /// <summary>
        /// cipherAES, cipherKey and cipherIV are only built when Encryption is set to AES_256_CTR,
        /// and cipherStream only for StreamCipher; Payload and Send use them without null checks.
        /// </summary>
        private IBufferedCipher cipherAES = null;
        private ByteArray cipherKey;
        private byte[] cipherIV;
        private StreamCipher cipherStream = null;

        private FileStream stream;
        private bool isClosed;
        private Protocol.PacketEncryption encryption;
        private byte[] payload;

        public DateTime InstructionReceivedAt = DateTime.MinValue;

        #region Constructors and Finaliser

        public SocketState(Socket socket)
        {
            lock (idLock)
            {
                UniqueID = nextID;
                // Wraps back to 0 rather than letting the increment overflow to int.MinValue, so
                // IDs stay non-negative.
                if (nextID == int.MaxValue)
                {
                    nextID = 0;
                }
                else
                {
                    nextID++;
                }
            }
            Socket = socket;
            Authenticated = false;
            RemoteEndPoint = (IPEndPoint)socket.RemoteEndPoint;
            ConnectedAt = DateTime.UtcNow;
            LastActivity = DateTime.UtcNow;
            Encoding = Protocol.PacketEncoding.Raw8bit;
            LastUsageUpdate = DateTime.UtcNow;
            IsLogging = true;
        }

        /// <summary>
        /// Runs Close when the state is collected without an explicit Close; every step of Close
        /// swallows its exceptions, so repeating it is harmless.
        /// </summary>
        ~SocketState()
        {
            Log.WriteSocketStateFinalize(this);
            Close();
        }

        #endregion

        #region Public Methods, Properties & Fields

        public bool Connected
        {
            get
            {
                if (Socket == null)
                {
                    return false;
                }
                return Socket.Connected;
            }
        }

        public FileStream FileStream
        {
            get
            {
                return stream;
            }
            // Closes and disposes any previous stream before replacing it, so assigning a new
            // file, or null, releases the old handle.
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
        public int UniqueID
        {
            get;
            private set;
        }

        public DateTime ConnectedAt
        {
            get;
            private set;
        }

        public DateTime LastActivity
        {
            get;
            private set;
        }

        public bool DisconnectionRequested
        {
            get;
            set;
        }

        public IPEndPoint RemoteEndPoint
        {
            get;
            private set;
        }

        public Exception Exception
        {
            get;
            set;
        }

        public bool IsCompanyCard
        {
            get;
            set;
        }

        public bool IsCompleted
        {
            get;
            set;
        }

        public bool IsShare
        {
            get;
            set;
        }

        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }

            set
            {
                // The serial number is matched against each LogFilter wildcard, where ? stands for
                // one character and * for any run; for example the filter AB* becomes ^AB.*$ and
                // matches AB123. The first match is logged and leaves IsLogging unchanged. If no
                // filter matches, including when the list is empty, logging is switched off for
                // this connection.
                serialNumber = value;
                foreach (string filter in ApplicationSettings.Default.LogFilter)
                {
                    // Convert to regex
                    string pattern = "^" + Regex.Escape(filter).Replace("\\?", ".").Replace("\\*", ".*") + "$";
                    if (Regex.IsMatch(serialNumber, pattern))
                    {
                        string message = string.Format(Resources.LogFilter, serialNumber);
                        Log.WriteLine(string.Format(Resources.UniqueSocketID, UniqueID, message));
                        return;
                    }
                }
                string reason = string.Format(Resources.LogFilterRemoved, serialNumber);
                Log.WriteLine(string.Format(Resources.UniqueSocketID, UniqueID, reason));
                IsLogging = false;
            }
        }

        public Socket Socket
        {
            get;
            private set;
        }

        public TcpClient TcpClient
        {
            get
            {
                // Each call wraps the same socket in a new TcpClient and counts as activity by
                // refreshing LastActivity.
                TcpClient tc = new TcpClient();
                tc.Client = Socket;
                LastActivity = DateTime.UtcNow;
                return tc;
            }
        }

        public void BeginReceive(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback)
        {
            // Passes this state as the async state object, so the callback can recover it from the
            // IAsyncResult's AsyncState.
            Socket.BeginReceive(buffer, offset, size, socketFlags, callback, this);
        }

        public int EndReceive(IAsyncResult ar)
        {
            return Socket.EndReceive(ar);
        }

        public int EndReceive(IAsyncResult ar, out SocketError socketError)
        {
            return Socket.EndReceive(ar, out socketError);
        }

        public void Clear()
        {
            // Allocates a fresh buffer rather than zeroing the old one, and drops the cached
            // payload so that Payload decodes the next packet instead of returning the previous
            // one.
            buffer = new byte[bufferSize];
            payload = null;
            insertPos = 0;
            Exception = null;
            IsCompleted = false;
        }

        public void Close()
        {
            // Logs only on the first call; the shutdown and dispose steps run every time, each
            // guarded so that one failure does not stop the rest.
            if (!isClosed)
            {
                Log.WriteSocketStateDisposing(this);
            }
            try
            {
                Socket.Shutdown(SocketShutdown.Both);
            }
            catch { }
            try
            {
                if (FileStream != null)
                {
                    FileStream.Close();
                }
            }
            catch { }
            try
            {
                if (FileStream != null)
                {
                    FileStream.Dispose();
                }
            }
            catch { }
            try
            {
                Socket.Close();
            }
            catch { }
            try
            {
                Socket.Dispose();
            }
            catch { }

            isClosed = true;
        }

        public bool IsPacketLengthKnown
        {
            get
            {
                // Reports whether enough bytes have arrived to read the length field at offsets 2
                // and 3. Raw needs the 4 header bytes and hex needs 8 characters for them.
                switch (Encoding)
                {
                    case Protocol.PacketEncoding.Raw8bit:
                        return insertPos >= 4;
                    case Protocol.PacketEncoding.ASCIIHex:
                        return insertPos >= 8;
                    case Protocol.PacketEncoding.Base64:
                        int mod;
                        // First 8 bytes = 6 Base64 bytes + 2 FillBytes
                        mod = 5;
                        if (mod % 4 != 0)
                        {
                            mod += 4 - (mod % 4);
                        }
                        return insertPos >= mod;
                    default:
                        return false;
                }
            }
        }

        public bool IsPacketReceived
        {
            get
            {
                try
                {
                    switch (Encoding)
                    {
                        case Protocol.PacketEncoding.Raw8bit:
                            // A frame is a 4-byte header, a payload whose length is the low 12
                            // bits of the value at offset 2, and one checksum byte. For example, a
                            // length of 10 needs 15 raw bytes.
                            return insertPos >= (4 + (ByteArray.ToUInt16(buffer, 2) & 0x0FFF) + 1);
                        case Protocol.PacketEncoding.ASCIIHex:
                            byte[] headerHex = ByteArray.FromHexString(ByteArray.ToIA5String(buffer, 0, 8));
                            // Hex uses two characters per byte, so a length of 10 needs 30
                            // characters.
                            return insertPos >= ((4 + (ByteArray.ToUInt16(headerHex, 2) & 0x0FFF) + 1) * 2);
                        case Protocol.PacketEncoding.Base64:
                            byte[] headerBase64 = Convert.FromBase64String(ByteArray.ToIA5String(buffer, 0, 8));
                            int mod = 0;
                            // Base64 needs 4/3 of the byte count, rounded up to a multiple of 4. A
                            // length of 11 gives 16 bytes, 21.33 truncates to 21, and rounding up
                            // gives 24. A length of 10 gives 15 bytes and exactly 20.
                            mod = (int)((4.0f / 3.0f) * (4 + (ByteArray.ToUInt16(headerBase64, 2) & 0x0FFF) + 1));
                            if (mod % 4 != 0)
                            {
                                mod += 4 - (mod % 4);
                            }
                            return insertPos >= mod;
                        default:
                            break;
                    }
                }
                catch { }

                return false;
            }
        }

        /// <summary>
        /// Decodes the frame again on every access using the same length rules as IsPacketReceived;
        /// bytes past the frame's end in buffer are ignored.
        /// </summary>
        public byte[] Packet
        {
            get
            {
                switch (Encoding)
                {
                    case Protocol.PacketEncoding.Raw8bit:
                        return ByteArray.Subbyte(buffer, 0, 4 + (ByteArray.ToUInt16(buffer, 2) & 0x0FFF) + 1);
                    case Protocol.PacketEncoding.ASCIIHex:
                        byte[] headerHex = ByteArray.FromHexString(ByteArray.ToIA5String(buffer, 0, 8));
                        int len = (4 + (ByteArray.ToUInt16(headerHex, 2) & 0x0FFF) + 1) * 2;
                        return ByteArray.FromHexString(ByteArray.ToIA5String(buffer, 0, len));
                    case Protocol.PacketEncoding.Base64:
                        byte[] headerBase64 = Convert.FromBase64String(ByteArray.ToIA5String(buffer, 0, 8));
                        int mod = 0;
                        mod = (int)((4.0f / 3.0f) * (4 + (ByteArray.ToUInt16(headerBase64, 2) & 0x0FFF) + 1));
                        if (mod % 4 != 0)
                        {
                            mod += 4 - (mod % 4);
                        }
                        return Convert.FromBase64String(ByteArray.ToIA5String(buffer, 0, mod));
                    default:
                        return new byte[0];
                }
            }
        }

        public Protocol.PacketEncryption Encryption
        {
            get
            {
                return encryption;
            }

            set
            {
                encryption = value;
                switch (encryption)
                {
                    case Protocol.PacketEncryption.StreamCipher:
                        // The stream cipher is keyed with the shared Stream_Cipher_Key and seeded
                        // with byte 3 of ConnectedAt converted to TimeReal bytes.
                        cipherStream = new StreamCipher(Stream_Cipher_Key, ByteArray.FromTimeReal((TimeReal)ConnectedAt)[3]);
                        break;
                    case Protocol.PacketEncryption.AES_256_CTR:
                        // The AES key is a copy of the 32-byte key with the serial number's IA5
                        // bytes written over its start, so SerialNumber must be set before this
                        // encryption is chosen.
                        cipherKey = new ByteArray(AES_256_CTR_Key);
                        cipherKey.SetRange(0, ByteArray.FromIA5String(SerialNumber));
                        ByteArray array = new ByteArray(0x00, 0x10);	// 128 bit IV
                        // The 16-byte counter block starts as zeros with the TimeReal bytes of
                        // ConnectedAt written at its start; both ends derive it from the
                        // connection time.
                        array.SetRange(0, ByteArray.FromTimeReal((TimeReal)ConnectedAt));
                        cipherIV = array.ToBytes();
                        cipherAES = Org.BouncyCastle.Security.CipherUtilities.GetCipher("AES/CTR/NoPadding");
                        break;
                    default:
                        break;
                }
            }
        }

        public byte[] Payload
        {
            get
            {
                // The result is cached until Clear. Caching matters because the AES path advances
                // cipherIV, and decoding the same packet twice would push the counter out of step
                // with the peer.
                if (payload == null)
                {
                    // Get length and encryption type
                    int len = ByteArray.ToUInt16(Packet, Protocol.PacketBytePosition.Length) & 0x0FFF;
                    // Bit 0x80 of byte 2 marks an encrypted payload; it is honoured only when the
                    // link has a matching Encryption set, otherwise the bytes are returned as they
                    // arrived.
                    bool encrypted = (Packet[2] & 0x80) == 0x80;

                    if (len == 0)
                    {
                        payload = new byte[0];
                    }
                    else if (encrypted && Encryption == Protocol.PacketEncryption.AES_256_CTR)
                    {
                        // CTR mode applies the same keystream either way, so initialising for
                        // encryption also decrypts.
                        cipherAES.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(ParameterUtilities.CreateKeyParameter("AES", cipherKey.ToBytes()), cipherIV));
                        byte[] decrypted = new byte[cipherAES.GetOutputSize(len)];
                        int bytesCopied = cipherAES.ProcessBytes(ByteArray.Subbyte(Packet, Protocol.PacketBytePosition.Data, len), decrypted, 0);
                        cipherAES.DoFinal(decrypted, bytesCopied);

                        // Advances the counter once per 16-byte block used. For example, a 20-byte
                        // payload consumes two blocks, so the next packet starts two counter
                        // values later.
                        for (int i = 0; i < Math.Ceiling((decimal)len / (decimal)0x10); ++i)
                        {
                            IncrementByteArray(cipherIV);
                        }
                        payload = decrypted;
                    }
                    else if (encrypted && Encryption == Protocol.PacketEncryption.StreamCipher)
                    {
                        payload = cipherStream.Decrypt(ByteArray.Subbyte(Packet, Protocol.PacketBytePosition.Data, len));
                    }
                    else
                    {
                        payload = ByteArray.Subbyte(Packet, Protocol.PacketBytePosition.Data, len);
                    }
                }
                return payload;
            }
        }

        /// <summary>
        /// FileSize, FileType, FileOffset and Filename describe a file being transferred on this
        /// connection alongside FileStream.
        /// </summary>
        public uint FileSize;
        public Types FileType;
        public int FileOffset;
        public string Filename;

        public void PacketReceived(int length)
        {
            lock (usageLock)
            {
                Incoming.Packets++;
                Incoming.Bytes += (uint)length;
            }
        }

        public void PacketSent()
        {
            lock (usageLock)
            {
                Outgoing.Packets++;
                // Adds the length of the packet currently held in the receive buffer, not the
                // length of the data passed to Send.
                Outgoing.Bytes += (uint)Packet.Length;
            }
        }

        /// <summary>
        /// Copies and resets both counters under one lock, so each call returns only the traffic
        /// since the previous call and no update is lost between the copy and the reset.
        /// </summary>
        public void GetDataUsage(out DataUsage incoming, out DataUsage outgoing)
        {
            lock (usageLock)
            {
                incoming.Packets = Incoming.Packets;
                incoming.Bytes = Incoming.Bytes;
                outgoing.Packets = Outgoing.Packets;
                outgoing.Bytes = Outgoing.Bytes;
                Incoming.Reset();
                Outgoing.Reset();
                LastUsageUpdate = DateTime.UtcNow;
            }
        }

        public void Send(byte[] data)
        {
            // Modify header to Secure
            int len = ByteArray.ToUInt16(data, Protocol.PacketBytePosition.Length) & 0x0FFF;
            // The flags are taken from byte 2 of the received packet in the buffer, so Send must
            // be called before Clear discards it.
            bool zeroLength = (Packet[2] & 0x10) == 0x10;
            bool requestEncryption = (Packet[2] & 0x40) == 0x40;
            if ((zeroLength && len == 0) || (requestEncryption && Encryption == Protocol.PacketEncryption.None))
            {
                // Sets flag 0x20 and recomputes the checksum. The last byte is zeroed first so
                // that the old checksum does not feed into the new one.
                data[2] |= 0x20;
                data[data.Length - 1] = 0;
                data[data.Length - 1] = Protocol.Packet.GetChecksum(data);  // Calculate Checksum
            }
            // Encrypt payload
            else if (zeroLength && Encryption == Protocol.PacketEncryption.AES_256_CTR)
            {
                Log.WriteUnencryptedSentInstructionInfo(this, data);
                // Encrypts only the payload in place; the header and its length stay readable, and
                // the checksum is recomputed over the encrypted bytes.
                data[2] |= 0xA0;	// Turn on Secure Encryption flags.
                cipherAES.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(ParameterUtilities.CreateKeyParameter("AES", cipherKey.ToBytes()), cipherIV));
                byte[] encrypted = new byte[cipherAES.GetOutputSize(len)];
                int bytesCopied = cipherAES.ProcessBytes(ByteArray.Subbyte(data, Protocol.PacketBytePosition.Data, len), encrypted, 0);
                cipherAES.DoFinal(encrypted, bytesCopied);
                for (int i = 0; i < Math.Ceiling((decimal)len / (decimal)0x10); ++i)
                {
                    IncrementByteArray(cipherIV);
                }
                // The counter is advanced by the same block count as in Payload, keeping the
                // shared counter in step for the next packet in either direction.
                Array.Copy(encrypted, 0, data, Protocol.PacketBytePosition.Data, len);     // Encrypted data.
                data[data.Length - 1] = 0;                  // Zero previous checksum.
                data[data.Length - 1] = Protocol.Packet.GetChecksum(data);  // Calculate Checksum
            }
            else if (zeroLength && Encryption == Protocol.PacketEncryption.StreamCipher)
            {
                Log.WriteUnencryptedSentInstructionInfo(this, data);
                data[2] |= 0xA0;	// Turn on Secure Encryption flags.
                Array.Copy(cipherStream.Encrypt(ByteArray.Subbyte(data, Protocol.PacketBytePosition.Data, len)), 0, data, Protocol.PacketBytePosition.Data, len);            // Copy encrypted payload to data buffer.
                data[data.Length - 1] = 0;                                  // Zero previous checksum.
                data[data.Length - 1] = Protocol.Packet.GetChecksum(data);  // Calculate Checksum
            }

            // Send response to digiTachoPC
            switch (Encoding)
            {
                case Protocol.PacketEncoding.Raw8bit:
                    Socket.Send(data);
                    break;
                case Protocol.PacketEncoding.ASCIIHex:
                    Socket.Send(ByteArray.FromIA5String(ByteArray.ToHexString(data)));
                    break;
                case Protocol.PacketEncoding.Base64:
                    Socket.Send(ByteArray.FromIA5String(Convert.ToBase64String(data)));
                    break;
                default:
                    break;
            }
            LastActivity = DateTime.UtcNow;
            // If the send happens in the same clock tick as the connection, LastActivity is pushed
            // one second later so that it always differs from ConnectedAt.
            if (ConnectedAt == LastActivity)
            {
                // Add 1 second
                LastActivity = LastActivity.AddSeconds(1);
            }
        }

        /// <summary>
        /// Treats the array as one big-endian number and adds one, carrying into earlier bytes. For
        /// example, 00 FF becomes 01 00, and an array of all FF bytes wraps to all zeros.
        /// </summary>
        private void IncrementByteArray(byte[] data)
        {
            for (int i = data.Length - 1; i >= 0; i--)
            {
                if (++data[i] != 0x00)
                {
                    break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Shared by every connection as the stream cipher key; only the seed derived from
        /// ConnectedAt differs between connections.
        /// </summary>
        private static readonly byte[] Stream_Cipher_Key = new byte[255]; // Placeholder key
    }

    // System.Collections.Generic.List class wrapper for SocketState class to handle CompanyCardSocketStates
    internal class CompanyCardSocketStates : System.Collections.Generic.List<SocketState>
    {
        /// <summary>
        /// Returns every state whose CompanyCardKey equals companyCard by ordinal string
        /// comparison; two null values also match.
        /// </summary>
        public System.Collections.Generic.List<SocketState> FindAll(string companyCard)
        {
            MatchCompanyCard mcc = new MatchCompanyCard(companyCard);
            return FindAll(mcc.Match());
        }

        private class MatchCompanyCard
        {
            public MatchCompanyCard(string companyCard)
            {
                CompanyCard = companyCard;
            }

            public string CompanyCard
            {
                get;
                set;
            }

            /// <summary>
            /// Binds the stored card value into a Predicate for List.FindAll, which checks each
            /// state in order.
            /// </summary>
            public Predicate<SocketState> Match()
            {
                return IsMatch;
            }

            private bool IsMatch(SocketState s)
            {
                return (CompanyCard == s.CompanyCardKey);
            }
        }
    }
}
