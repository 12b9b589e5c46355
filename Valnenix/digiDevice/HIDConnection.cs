using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using ObveRix.Utilities;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// A connection to a USB HID device. A packet goes out in output reports (report ID 0, then as
    /// many packet bytes as the report holds, the last report padded with zeros) and the reply is
    /// gathered from input reports until the length in its header is complete. The handle is
    /// opened for overlapped I/O, so a read that passes the request timeout is cancelled with
    /// CancelIo.
    /// </summary>
    internal class HIDConnection : ConnectionBase
    {
        private SafeFileHandle handle;
        private FileStream stream;
        private int inputReportLength;
        private int outputReportLength;

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_GetPreparsedData(SafeFileHandle HidDeviceObject, out IntPtr PreparsedData);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_FreePreparsedData(IntPtr PreparsedData);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern int HidP_GetCaps(IntPtr PreparsedData, ref HIDP_CAPS Capabilities);

        /// <summary>
        /// Field order and widths must match the native HIDP_CAPS layout: five USHORTs, then 17
        /// reserved and 10 count USHORTs that are not read here.
        /// </summary>
        private struct HIDP_CAPS
        {
            public UInt16 Usage;
            public UInt16 UsagePage;
            public UInt16 InputReportByteLength;
            public UInt16 OutputReportByteLength;
            public UInt16 FeatureReportByteLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 27)]
            public UInt16[] Reserved;
        }

        public HIDConnection(string path)
            : base(path)
        {
        }

        /// <summary>
        /// Gets the request timeout, in seconds, of the library settings for HID devices.
        /// </summary>
        public override int DefaultRequestTimeout
        {
            get { return DeviceManager.Settings.HIDDefaultRequestTimeout; }
        }

        /// <summary>
        /// Opens the device for reading and writing and reads its report lengths. Connecting an
        /// open connection does nothing.
        /// </summary>
        public override bool Connect()
        {
            lock (commandLock)
            {
                if (stream != null)
                    return true;
                try
                {
                    handle = UnmanagedFileIO.CreateFile(ConnectionPath, UnmanagedFileIO.FileAccess.GenericRead | UnmanagedFileIO.FileAccess.GenericWrite, UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write, UnmanagedFileIO.FileMode.OpenExisting, UnmanagedFileIO.FileFlags.Overlapped);
                    if (handle.IsInvalid)
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    IntPtr preparsedData;
                    if (!HidD_GetPreparsedData(handle, out preparsedData))
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    HIDP_CAPS caps = new HIDP_CAPS();
                    HidP_GetCaps(preparsedData, ref caps);
                    HidD_FreePreparsedData(preparsedData);
                    inputReportLength = caps.InputReportByteLength;
                    outputReportLength = caps.OutputReportByteLength;

                    // A buffer of one byte means every report is read and written by itself, as
                    // HID requires.
                    stream = new FileStream(handle, FileAccess.ReadWrite, 1, true);
                }
                catch (Exception ex)
                {
                    if (handle != null)
                        handle.Close();
                    handle = null;
                    throw new ConnectFailureException(ex);
                }
                return true;
            }
        }

        public override void Disconnect()
        {
            lock (commandLock)
            {
                if (stream != null)
                {
                    // Closing the stream closes the handle; a device already gone may fail the
                    // close, which changes nothing.
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                    stream = null;
                    handle = null;
                }
                base.Disconnect();
            }
        }

        /// <summary>
        /// Sends a packet and returns the data of its reply, after ProcessReceived has checked it.
        /// </summary>
        public override byte[] ExecuteCommand(byte[] data)
        {
            lock (commandLock)
            {
                if (stream == null)
                    throw new ConnectionClosedException();

                LastCommandTime = DateTime.Now;
                // Input reports still queued from an earlier exchange are not part of this reply.
                Hid.FlushQueue(handle);
                try
                {
                    for (int position = 0; position < data.Length; position += outputReportLength - 1)
                    {
                        byte[] outputReport = new byte[outputReportLength];
                        Array.Copy(data, position, outputReport, 1, Math.Min(outputReportLength - 1, data.Length - position));
                        stream.Write(outputReport, 0, outputReport.Length);
                    }
                    stream.Flush();
                }
                catch (Exception ex)
                {
                    throw new SendFailureException(ex);
                }
                OnDataSent(new DataEventArgs(data));

                received = new byte[0];
                insertPos = 0;
                timeout = DateTime.Now.AddSeconds(RequestTimeout);
                byte[] inputReport = new byte[inputReportLength];
                // The reply is complete once its header (4 bytes) and its data and checksum are in.
                while (insertPos < 4 || insertPos < ByteArray.ToUInt16(received, 2) + 5)
                {
                    int remaining = (int)(timeout - DateTime.Now).TotalMilliseconds;
                    IAsyncResult result = stream.BeginRead(inputReport, 0, inputReport.Length, null, null);
                    if (!result.AsyncWaitHandle.WaitOne(Math.Max(remaining, 0)))
                    {
                        UnmanagedFileIO.CancelIo(handle);
                        try
                        {
                            stream.EndRead(result);
                        }
                        catch (Exception)
                        {
                        }
                        throw new AcknowledgeTimeoutException();
                    }
                    int count;
                    try
                    {
                        count = stream.EndRead(result);
                    }
                    catch (IOException)
                    {
                        throw new ConnectionClosedException();
                    }
                    if (count <= 1)
                        throw new ConnectionClosedException();
                    // Byte 0 of each report is its report ID.
                    Array.Resize(ref received, insertPos + count - 1);
                    Array.Copy(inputReport, 1, received, insertPos, count - 1);
                    insertPos += count - 1;
                }
                // The padding of the last report is not part of the reply.
                Array.Resize(ref received, ByteArray.ToUInt16(received, 2) + 5);

                ProcessReceived();
                return received;
            }
        }
    }
}
