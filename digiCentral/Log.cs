/*
 * Formats diagnostic and connection messages from resource strings and funnels them all through
 * WriteLine. Most socket-related methods prefix the text with the connection's unique ID via the
 * UniqueSocketID format. WriteLine echoes to the console when running interactively, or to the
 * event log when asked and not interactive. It then appends a timestamped line to a log file
 * chosen by UTC date and hour bucket. Event log output depends on the EventLog property having
 * been assigned by the host before logging starts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using ObveRix.Utilities;
using Valnenix.System;
using Valnenix.Files;
using digiCentral.Properties;

namespace digiCentral
{
    internal sealed class Log
    {
        /// <summary>
        /// Serialises appends to the shared log file so concurrent socket threads cannot interleave
        /// or collide on the file handle.
        /// </summary>
        private static object fileLock = new object();

        private static EventLog _eventLog;

        public static EventLog EventLog
        {
            get { return _eventLog; }
            set { _eventLog = value; }
        }

        #region Write to log

        public static void WriteApplicationInfo()
        {
            // The identity lines pass true, so a non-interactive service also copies them to the
            // event log.
            WriteLine(ApplicationInfo.CompanyName + " " + ApplicationInfo.Title, true);
            WriteLine(String.Format(Resources.VersionDisplay, ApplicationInfo.Version.Major, ApplicationInfo.Version.Minor, ApplicationInfo.Version.Build, ApplicationInfo.Version.Revision), true);
            WriteLine(ApplicationInfo.Copyright, true);
            WriteLine(String.Format(Resources.LanguageDisplay, Resources.Language), true);
        }

        public static void WriteReceivedInstructionInfo(SocketState state)
        {
            // Only instruction traffic is gated by the per-connection IsLogging flag; the other
            // methods log unconditionally.
            if (!state.IsLogging) return;

            string text;

            // The high bit of byte 2, the first length byte, marks an encrypted packet, and two
            // lines are logged: the raw packet as received, then a reconstructed plain version.
            if ((state.Packet[2] & 128) == 128)     // Encrypted instruction packet
            {
                text = String.Format(Resources.EncryptedReceivedFrom, AddressString(state.RemoteEndPoint), state.Encoding.ToString(), ByteArray.ToHexString(state.Packet, " "));
                WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));

                ByteArray unencrypted = new ByteArray(state.Packet);
                // Masking with 0x0f drops the upper four flag bits, so 0x83 becomes 0x03. The
                // decoded Payload is then written over the bytes from the Data position, offset 4.
                unencrypted[2] = (byte)(unencrypted[2] & 0x0f);
                unencrypted.SetRange(Protocol.PacketBytePosition.Data, state.Payload);
                text = String.Format(Resources.ReceivedFrom, AddressString(state.RemoteEndPoint), state.Encoding.ToString(), ByteArray.ToHexString(unencrypted.ToBytes(), " "));
            }
            else
            {
                text = String.Format(Resources.ReceivedFrom, AddressString(state.RemoteEndPoint), state.Encoding.ToString(), ByteArray.ToHexString(state.Packet, " "));
            }

            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }
        
        public static void WriteSentInstructionInfo(SocketState state, byte[] data)
        {
            if (!state.IsLogging) return;

            int processInstructionTime = 0;
            // DateTime.MinValue means no receive time was recorded, so the reported processing
            // time stays 0 ms; otherwise it is the elapsed milliseconds until now in UTC.
            if (state.InstructionReceivedAt != DateTime.MinValue) processInstructionTime = (int)(DateTime.UtcNow - state.InstructionReceivedAt).TotalMilliseconds;

            string text = String.Format(Resources.SentTo, AddressString(state.RemoteEndPoint), ByteArray.ToHexString(data, " "), processInstructionTime);
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteUnencryptedSentInstructionInfo(SocketState state, byte[] data)
        {
            if (!state.IsLogging) return;

            string text = String.Format(Resources.UnencryptedSentTo, AddressString(state.RemoteEndPoint), ByteArray.ToHexString(data, " "));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        /// <summary>
        /// Unlike the instruction methods, commands are logged whether or not IsLogging is set.
        /// </summary>
        public static void WriteSentCommandInfo(SocketState state, byte[] data)
        {
            string text = String.Format(Resources.CommandTo, AddressString(state.RemoteEndPoint), ByteArray.ToHexString(data, " "));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteBroadcastReceived(IPEndPoint endpoint, byte[] data)
        {
            WriteLine(String.Format(Resources.BroadcastReceived, AddressString(endpoint), ByteArray.ToHexString(data, 0, data.Length, " ")));
        }

        public static void WriteCompanyCardAvailable(IPEndPoint endpoint, string key)
        {
            WriteLine(String.Format(Resources.CompanyCardAvailable, AddressString(endpoint), key));
        }

        public static void WriteCompanyCardNotAvailable(string key)
        {
            WriteLine(String.Format(Resources.CompanyCardNotAvailable, key));
        }

        public static void WriteCompanyCardAcknowledgeFailed(SocketState state)
        {
            string text = String.Format(Resources.CompanyCardAcknowledgeFailed, AddressString(state.RemoteEndPoint));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteCompanyCardError(SocketState state, string message)
        {
            // The message is concatenated into the format string before formatting, so only the
            // address fills the {0} placeholder.
            WriteLine(String.Format(Resources.LogErrorReply + " " + message, AddressString(state.RemoteEndPoint)));
        }

        public static void WriteConnectionBlacklisted(SocketState state)
        {
            string text = String.Format(Resources.ConnectionBlacklisted, AddressString(state.RemoteEndPoint));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteConnectedInfo(SocketState state)
        {
            string text = String.Format(Resources.ConnectionFrom, AddressString(state.RemoteEndPoint));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteDisconnectInfo(SocketState state)
        {
            string text = String.Format(Resources.DisconnectFrom, AddressString(state.RemoteEndPoint));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteDisconnectInfo(SocketState state, System.Net.Sockets.SocketError socketError)
        {
            string text = String.Format(Resources.DisconnectSocketError, AddressString(state.RemoteEndPoint), socketError);
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteSocketStateDisposing(SocketState state)
        {
            // RemoteEndPoint may be null for a state being torn down, so a fixed placeholder is
            // logged instead of calling AddressString.
            string text = String.Format(Resources.SocketStateDisposing, state.RemoteEndPoint == null ? "<unknown>" : AddressString(state.RemoteEndPoint));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteSocketStateFinalize(SocketState state)
        {
            string text = String.Format(Resources.SocketStateFinalize, state.RemoteEndPoint == null ? "<unknown>" : AddressString(state.RemoteEndPoint));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteForceDisconnectInfo(SocketState state)
        {
            string text = String.Format(Resources.ForceDisconnect, AddressString(state.RemoteEndPoint));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteDisconnectionRequested(SocketState state)
        {
            string text = String.Format(Resources.DisconnectionRequested, AddressString(state.RemoteEndPoint));
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteInactivityTimeoutInfo(SocketState state)
        {
            string text = null;
            // Uses the raw address rather than AddressString, so an IPv4-mapped address keeps its
            // "::ffff:" prefix here.
            text = String.Format(Resources.InactivityTimeoutReached, state.RemoteEndPoint.Address.ToString());
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
        }

        public static void WriteException(Exception ex)
        {
            // Logs the outer message, then each inner exception's message in order down the chain,
            // then only the outermost stack trace.
            WriteLine(String.Format(Resources.LogError, ex.Message));
            Exception innerException = ex.InnerException;
            while (innerException != null)
            {
                WriteLine(innerException.Message);
                innerException = innerException.InnerException;
            }
            WriteLine(ex.StackTrace);
        }

        public static void WriteException(SocketState state, Exception ex)
        {
            string text = String.Format(Resources.LogError, ex.Message);
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, text));
            Exception innerException = ex.InnerException;
            while (innerException != null)
            {
                WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, innerException.Message));
                innerException = innerException.InnerException;
            }
            WriteLine(String.Format(Resources.UniqueSocketID, state.UniqueID, ex.StackTrace));
        }

        public static void WriteLine(string text)
        {
            WriteLine(text, false);
        }

        public static void WriteLine(string text, bool copyToEventLog)
        {
            // The folder check runs on every call, including console-only output, because the file
            // write below always happens.
            if (!Directory.Exists(ApplicationSettings.Default.LogFolder)) Directory.CreateDirectory(ApplicationSettings.Default.LogFolder);

            // Interactive runs take the console branch and skip the event log even when
            // copyToEventLog is true.
            if (Environment.UserInteractive)
            {
                // Write to command line (for debugging)
                Console.WriteLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + " - " + text);
            }
            else if (copyToEventLog)
            {
                // Write to event log
                try
                {
                    EventLog.WriteEntry(text);
                }
                catch (Exception ex)
                {
                    // An event log failure is recorded in the file instead, and any error from
                    // that attempt is swallowed so the main file write below still runs.
                    try
                    {
                        WriteLineToLogFile(ex.Message);
                    }
                    catch {}
                }
            }

            // Write to log file
            try
            {
                WriteLineToLogFile(text);
            }
            catch (Exception ex)
            {
                // If the file write fails, the error goes to the console when interactive or to
                // the event log otherwise; the original text itself is not written elsewhere.
                if (Environment.UserInteractive)
                {
                    Console.WriteLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + " - " + ex.Message);
                }
                else
                {
                    EventLog.WriteEntry(ex.Message);
                }
            }
        }

        private static void WriteLineToLogFile(string text)
        {
            lock (fileLock)
            {
                // The name is the UTC date plus the hour divided by LogHoursPerLog using integer
                // division. For example, with 6 hours per log, 14:30 UTC gives bucket 2 and a file
                // named like yyyy-MM-dd_2.log. A setting of 0 throws DivideByZeroException, which
                // the caller's catch handles.
                string logFileName = DateTime.UtcNow.ToString("yyyy-MM-dd") + "_" + (DateTime.UtcNow.Hour / ApplicationSettings.Default.LogHoursPerLog);
                logFileName = Path.Combine(ApplicationSettings.Default.LogFolder, logFileName + ".log");
                // Append creates the file if it is missing. FileShare.Read lets other processes
                // read the log while this write holds it open.
                using (FileStream file = new FileStream(logFileName, FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    StreamWriter stream = new StreamWriter(file);
                    stream.WriteLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + " - " + text);
                    // Closing the writer flushes the buffered line and closes the underlying
                    // stream; the using block then disposes the same stream again.
                    stream.Close();
                }
            }
        }

        private static string AddressString(IPEndPoint endpoint)
        {
            string result = endpoint.Address.ToString();
            if (result.StartsWith("::ffff:")) return result.Remove(0, 7);
            return result;
        }
        #endregion
    }
}
