/*
 * Talks to smart cards through the winscard.dll PC/SC API. The static GetReaders opens a temporary
 * resource-manager context, lists the reader names and releases the context again. An instance is
 * bound to one reader name: Connect creates a context and an exclusive card connection and stores
 * the context, the card handle and the negotiated protocol, which Status and Transmit then use, so
 * Connect must succeed before either of them is called. Disconnect powers the card down and
 * releases the context. Every nonzero native return code goes through GetException, which turns it
 * into a typed SmartCardException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Valnenix.digiDevice;
using Valnenix.digiDevice.Properties;
using Valnenix.System;

namespace ObveRix.Utilities
{
    /// <summary>
    /// Represents a connection to a smart card.
    /// </summary>
    internal class SmartCard
    {
        /// <summary>
        /// The Wrong Length warning
        /// </summary>
        public const int WRONG_LENGTH = 0x6700;

        /// <summary>
        /// The normal ending of the command
        /// </summary>
        public const int SC_OK = 0x9000;

        /// <summary>
        /// Reader name passed to SCardConnect and compared exactly with the names from GetReaders
        /// in IsAvailable.
        /// </summary>
        private string connectionPath;
        /// <summary>
        /// Context owned by this instance between Connect and Disconnect; zero means no context is
        /// held.
        /// </summary>
        private IntPtr hContext = IntPtr.Zero;
        /// <summary>
        /// Card handle from SCardConnect; IsConnected reports only whether this is nonzero.
        /// </summary>
        private IntPtr hCard = IntPtr.Zero;
        /// <summary>
        /// Holds the active protocol number that SCardConnect returns through its out parameter; it
        /// is a value, not a pointer, and Transmit narrows it to UInt32.
        /// </summary>
        private IntPtr pProtocol = IntPtr.Zero;

        [DllImport("winscard.dll", CharSet = CharSet.Unicode)]
        private static extern int SCardConnect(IntPtr hContext, string szReader, UInt32 dwSharedMode, UInt32 PreferredProtocols, out IntPtr phCard, out IntPtr pdwActiveProtocol);

        [DllImport("winscard.dll")]
        private static extern int SCardDisconnect(IntPtr hCard, UInt32 dwDisposition);

        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(UInt32 dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        [DllImport("winscard.dll", CharSet = CharSet.Unicode)]
        private static extern int SCardListReaders(IntPtr hContext, string mszGroups, string mszReaders, ref UInt32 pcchReaders);

        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr hContext);

        [DllImport("winscard.dll", CharSet = CharSet.Unicode)]
        private static extern int SCardStatus(IntPtr hCard, string szReaderName, ref UInt32 pcchReaderLen, out IntPtr pdwState, out IntPtr pdwProtocol, byte[] pbAtr, ref UInt32 pcbAtrLen);

        [DllImport("winscard.dll")]
        private static extern int SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, uint cbSendLength, ref SCARD_IO_REQUEST pioRecvPci, byte[] pbRecvBuffer, ref UInt32 pcbRecvLength);

        // constant for SCardConnect shared mode
        private enum Share : uint
        {
            /// <summary>
            /// Connect asks for Exclusive, so other applications cannot share the card while this
            /// instance holds it.
            /// </summary>
            Exclusive = 0x01,
            Shared = 0x02
        }

        // constant for SCardConnect preferred protocols
        private enum Protocol : uint
        {
            /// <summary>
            /// Connect ORs both values, so either protocol may be chosen; the one actually used
            /// comes back in pProtocol.
            /// </summary>
            T0 = 0x00000001,
            T1 = 0x00000002,
        }

        // constant for SCardDisconnect action
        private enum Action : uint
        {
            /// <summary>
            /// The disposition that Disconnect passes to SCardDisconnect.
            /// </summary>
            Unpower = 2 // reset the card on close
        }

        // constant for SCardEstablishContext scope
        private enum Scope : uint
        {
            /// <summary>
            /// The scope used for every context this class creates.
            /// </summary>
            User = 0x00000000
        }

        // structure for the current transaction state
        private struct SCARD_IO_REQUEST
        {
            /// <summary>
            /// Field order and sizes must match the native structure; Transmit fills both fields
            /// before each call.
            /// </summary>
            public UInt32 dwProtocol;
            public UInt32 cbPciLength;
        }

        /// <summary>
        /// Only these codes map to specific exception types; any other code becomes a plain
        /// SmartCardException.
        /// </summary>
        private enum ErrorCodes : uint
        {
            SCARD_E_UNKNOWN_READER = 0x80100009,
            SCARD_E_PROTO_MISMATCH = 0x8010000F,
            SCARD_E_SHARING_VIOLATION = 0x8010000B,
            SCARD_W_UNRESPONSIVE_CARD = 0x80100066,
            SCARD_W_REMOVED_CARD = 0x80100069,
            SCARD_E_COMM_DATA_LOST = 0x8010002F,
        }

        /// <summary>
        /// Gets all connected smart card readers.
        /// </summary>
        public static string[] GetReaders()
        {
            IntPtr hContext = IntPtr.Zero;
            try
            {
                hContext = SmartCard.EstablishContext(Scope.User);

                List<string> readers = new List<string>();
                string mszReaders = "";
                UInt32 pcchReaders = 0;
                // The first call has no buffer and only writes the required length, in characters,
                // into pcchReaders.
                if (SCardListReaders(hContext, null, null, ref pcchReaders) == 0)
                {
                    // The string is created with exactly the length reported by the first call
                    // before the second call.
                    mszReaders = new string(' ', (int)pcchReaders);
                    if (SCardListReaders(hContext, null, mszReaders, ref pcchReaders) == 0)
                    {
                        // Reader names are separated by null characters. Empty or whitespace-only
                        // pieces are dropped, so "A\0B\0\0" yields "A" and "B".
                        foreach (string s in mszReaders.Split('\0'))
                            if (s.TrimEnd().Length > 0)
                                readers.Add(s);
                    }
                }
                // If either listing call returns nonzero, the list stays empty and an empty array
                // is returned.
                return readers.ToArray();

            }
            catch
            {
                // Any failure, including failure to establish the context, is reported as no
                // readers.
                return new string[] { };
            }
            finally
            {
                // Runs on every path; when EstablishContext threw, hContext is still zero and
                // ReleaseContext does nothing.
                SmartCard.ReleaseContext(hContext);
            }
        }

        /// <summary>
        /// Initializes a new instance of the ObveRix.Utilities.SmartCard
        /// </summary>
        public SmartCard(string connectionPath)
        {
            // Only stores the reader name; no native call happens until Connect.
            this.connectionPath = connectionPath;
        }

        /// <summary>
        /// Connects to a smart card.
        /// </summary>
        public void Connect()
        {
            // A new context is created on every call and replaces the stored handle, so the
            // earlier one must be released first; IsCardInserted calls Disconnect before this for
            // that reason.
            hContext = SmartCard.EstablishContext(Scope.User);

            // If the connection fails, hContext stays set, and a later Disconnect still releases
            // it.
            int err = SCardConnect(hContext, connectionPath, (uint)Share.Exclusive, (uint)Protocol.T0 | (uint)Protocol.T1, out hCard, out pProtocol);
            if (err != 0)
                throw SmartCard.GetException(err);
        }

        /// <summary>
        /// Disconnects from a smart card.
        /// </summary>
        public void Disconnect()
        {
            if (hCard != IntPtr.Zero)
            {
                int err = SCardDisconnect(hCard, (uint)Action.Unpower);
                // Cleared before the error check, so IsConnected returns false even when
                // SCardDisconnect failed.
                this.hCard = IntPtr.Zero;
                // A throw here skips the context release below, leaving hContext set so that a
                // later Disconnect call can still release it.
                if (err != 0)
                    throw SmartCard.GetException(err);
            }

            if (hContext != IntPtr.Zero)
            {
                SmartCard.ReleaseContext(hContext);
                this.hContext = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Gets whether the smart card is available.
        /// </summary>
        public bool IsAvailable()
        {
            try
            {
                // The comparison is exact and case-sensitive against each listed reader name.
                foreach (string reader in SmartCard.GetReaders())
                    if (reader == this.connectionPath)
                        return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Gets whether a smart card is inserted.
        /// </summary>
        public bool IsCardInserted()
        {
            // Called outside the try, so a failing Disconnect propagates to the caller.
            this.Disconnect();
            try
            {
                this.Connect();
                // On success the new connection stays open, so the instance is connected
                // afterwards.
                return true;
            }
            catch (CardRemovedException)
            {
                // A removed card, and the lost-data code that GetException maps to the same
                // exception, both count as no card present.
                return false;
            }
            catch (ProtocolMismatchException)
            {
                // This exception also covers sharing violations, so a card held by another
                // application is reported as not inserted.
                return false;
            }
            catch
            {
                // Any other error, such as an unknown reader, reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// Gets whether the smart card is connected.
        /// </summary>
        public bool IsConnected()
        {
            // Reflects only the stored handle; the card is not queried.
            return hCard != IntPtr.Zero;
        }

        /// <summary>
        /// Gets the status of a smart card.
        /// </summary>
        public byte[] Status()
        {
            // The reader-name buffer holds 256 characters, and its length is passed in
            // pcchReaderLen.
            string szReaderName = new string('\0', 0x100);
            UInt32 pcchReaderLen = (UInt32)szReaderName.Length;

            // On input pcbAtrLen is the buffer capacity of 32; on return it holds the actual ATR
            // length.
            byte[] pbAtr = new byte[32];
            UInt32 pcbAtrLen = (UInt32)pbAtr.Length;
            IntPtr pdwState, pdwProtocol;

            int err = SCardStatus(hCard, szReaderName, ref pcchReaderLen, out pdwState, out pdwProtocol, pbAtr, ref pcbAtrLen);
            if (err != 0)
                throw SmartCard.GetException(err);
            // With an ATR of 19 bytes, pcbAtrLen becomes 19 and only those 19 bytes are returned.
            return ByteArray.Subbyte(pbAtr, 0, (int)pcbAtrLen);
        }

        /// <summary>
        /// Transmits an Application Protocol Data Unit (APDU) to a smart card.
        /// </summary>
        public byte[] Transmit(byte[] data)
        {
            // send structure
            SCARD_IO_REQUEST sendPci = new SCARD_IO_REQUEST();
            // Both request structures carry the protocol negotiated by Connect and their own size
            // of two UInt32 fields.
            sendPci.dwProtocol = (UInt32)pProtocol.ToInt32();
            sendPci.cbPciLength = (UInt32)Marshal.SizeOf(typeof(SCARD_IO_REQUEST));

            // receive structure
            SCARD_IO_REQUEST recvPci = new SCARD_IO_REQUEST();
            recvPci.dwProtocol = (UInt32)pProtocol.ToInt32();
            recvPci.cbPciLength = (UInt32)Marshal.SizeOf(typeof(SCARD_IO_REQUEST));

            // recvLength goes in as the buffer capacity of 512 and comes back as the number of
            // bytes received.
            UInt32 recvLength = 512;
            byte[] recvBuffer = new byte[recvLength];

            // A null data argument throws at data.Length before any native call is made.
            int err = SCardTransmit(hCard, ref sendPci, data, (uint)data.Length, ref recvPci, recvBuffer, ref recvLength);
            if (err != 0)
                throw SmartCard.GetException(err);
            // With recvLength 2 on return, the result is a two-byte array taken from the start of
            // recvBuffer.
            return ByteArray.Subbyte(recvBuffer, 0, (int)recvLength);
        }

        /// <summary>
        /// Establishes the resource manager context.
        /// </summary>
        private static IntPtr EstablishContext(Scope scope)
        {
            IntPtr hContext;
            // The two reserved arguments are passed as IntPtr.Zero.
            int err = SCardEstablishContext((UInt32)scope, IntPtr.Zero, IntPtr.Zero, out hContext);
            if (err != 0)
                throw SmartCard.GetException(err);
            return hContext;
        }

        /// <summary>
        /// Releases the resource manager context.
        /// </summary>
        private static void ReleaseContext(IntPtr hContext)
        {
            // A zero handle is ignored, which lets GetReaders call this unconditionally in its
            // finally block.
            if (hContext != IntPtr.Zero)
            {
                int err = SCardReleaseContext(hContext);
                hContext = IntPtr.Zero;
                if (err != 0)
                    throw SmartCard.GetException(err);
            }
        }

        /// <summary>
        /// Gets the exception from the error code.
        /// </summary>
        private static SmartCardException GetException(int lastError)
        {
            // PC/SC error codes have the high bit set, so err is negative; the default unchecked
            // cast reinterprets the bits so they match the uint enum values.
            switch ((ErrorCodes)lastError)
            {
                case ErrorCodes.SCARD_E_UNKNOWN_READER: return new ReaderNotFoundException();
                case ErrorCodes.SCARD_W_REMOVED_CARD:
                // Both the removed-card and the lost-data codes become CardRemovedException.
                case ErrorCodes.SCARD_E_COMM_DATA_LOST: return new CardRemovedException();
                case ErrorCodes.SCARD_E_PROTO_MISMATCH:
                // Both the protocol-mismatch and the sharing-violation codes become
                // ProtocolMismatchException.
                case ErrorCodes.SCARD_E_SHARING_VIOLATION: return new ProtocolMismatchException();
                case ErrorCodes.SCARD_W_UNRESPONSIVE_CARD: return new UnresponsiveCardException();
                default:
                    {
                        // Frame 1 is the method that called GetException, such as Connect or
                        // Transmit.
                        MethodBase info = new StackTrace().GetFrame(1).GetMethod();
                        string text = info.ReflectedType.FullName + ": " + info.Name;

                        // Resources.ErrorMessage is formatted with the numeric code as argument 0
                        // and the calling type and method as argument 1.
                        return new SmartCardException(string.Format(Resources.ErrorMessage, lastError, text));
                    }
            }
        }
    }
}
