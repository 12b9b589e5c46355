/*
 * Wraps hid.dll for HID-class devices: it supplies the HID interface GUID, flushes a device's
 * report queue, reads a device's product, manufacturer and serial-number strings, and finds device
 * paths by vendor and product ID. Each string reader opens its own short-lived handle to the
 * device path and closes it before returning, so no handle state is shared between calls.
 * Enumeration passes the HID GUID to DeviceInterfaceSearcher, opens each returned path through
 * HidAttributes to read its IDs, and keeps the paths whose IDs match. Failures never throw out of
 * these helpers: the string readers return an empty string and the enumerators return an empty
 * array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using UnmanagedFileIO = ObveRix.Utilities.UnmanagedFileIO;

namespace ObveRix.Utilities
{
    /// <summary>
    /// Wraps the Microsoft Win32 HID unmanaged library.
    /// </summary>
    internal sealed class Hid
    {
        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_FlushQueue(SafeFileHandle HidDeviceObject);

        [DllImport("hid.dll", SetLastError = true)]
        private static extern void HidD_GetHidGuid(ref Guid hidGuid);

        [DllImport("hid.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool HidD_GetProductString(SafeFileHandle HidDeviceObject, IntPtr Buffer, uint BufferLength);

        [DllImport("hid.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool HidD_GetManufacturerString(SafeFileHandle HidDeviceObject, IntPtr Buffer, uint BufferLength);

        [DllImport("hid.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool HidD_GetSerialNumberString(SafeFileHandle HidDeviceObject, IntPtr Buffer, uint BufferLength);

        /// <summary>
        /// Gets the interface GUID GUID_DEVINTERFACE_HID.
        /// </summary>
        public static Guid Guid
        {
            // The native call runs on every read of this property; the value is not cached.
            get
            {
                // Guid.Empty is only the starting value; HidD_GetHidGuid overwrites it through the
                // ref parameter.
                Guid guid = Guid.Empty;
                HidD_GetHidGuid(ref guid);
                return guid;
            }
        }

        /// <summary>
        /// Attempts to free all the pending write reports in the queue for a top-level collection associated with a specified HID class device object.
        /// </summary>
        public static bool FlushQueue(SafeFileHandle handle)
        {
            // Passes the native result straight through; with SetLastError set, the Win32 error
            // code after a false result can be read with Marshal.GetLastWin32Error.
            return HidD_FlushQueue(handle);
        }

        /// <summary>
        /// Requests the product string from the specified device.
        /// </summary>
        public static string ProductString(string devicePath)
        {
            string result = string.Empty;

            // Opens the device without asking for read or write access and shares read and write,
            // so other handles to the device can still be opened.
            SafeFileHandle handle = UnmanagedFileIO.CreateFile(devicePath, UnmanagedFileIO.FileAccess.None, UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write, UnmanagedFileIO.FileMode.OpenExisting);
            if (!handle.IsInvalid)
            {
                // 126 bytes are allocated, and the same count is passed as BufferLength, so the
                // native call is told the real size of the buffer.
                IntPtr Buffer = Marshal.AllocHGlobal(128 - 2);
                if (HidD_GetProductString(handle, Buffer, 128 - 2))
                    result = Marshal.PtrToStringAuto(Buffer);
                // Freed whether or not the query succeeded, so the unmanaged buffer does not
                // outlive the call.
                Marshal.FreeHGlobal(Buffer);
            }
            // Closed even when the handle is invalid, so the handle never outlives the method.
            handle.Close();

            return result;
        }

        /// <summary>
        /// Requests a manufacturer string from the specified device.
        /// </summary>
        public static string ManufacturerString(string devicePath)
        {
            string result = string.Empty;

            SafeFileHandle handle = UnmanagedFileIO.CreateFile(devicePath, UnmanagedFileIO.FileAccess.None, UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write, UnmanagedFileIO.FileMode.OpenExisting);
            if (!handle.IsInvalid)
            {
                IntPtr Buffer = Marshal.AllocHGlobal(128 - 2);
                if (HidD_GetManufacturerString(handle, Buffer, 128 - 2))
                    result = Marshal.PtrToStringAuto(Buffer);
                Marshal.FreeHGlobal(Buffer);
            }
            handle.Close();

            return result;
        }

        /// <summary>
        /// Requests a serial number string from the specified device.
        /// </summary>
        public static string SerialNumberString(string devicePath)
        {
            string result = string.Empty;

            SafeFileHandle handle = UnmanagedFileIO.CreateFile(devicePath, UnmanagedFileIO.FileAccess.None, UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write, UnmanagedFileIO.FileMode.OpenExisting);
            if (!handle.IsInvalid)
            {
                IntPtr Buffer = Marshal.AllocHGlobal(128 - 2);
                if (HidD_GetSerialNumberString(handle, Buffer, 128 - 2))
                    result = Marshal.PtrToStringAuto(Buffer);
                Marshal.FreeHGlobal(Buffer);
            }
            handle.Close();

            return result;
        }

        /// <summary>
        /// Retrieves the device paths for the HID-class devices that match a specified GUID, vendor identifier and product identifiers.
        /// </summary>
        public static string[] GetDevices(int vendorID, params UInt16[] productIDs)
        {
            // Any exception during enumeration or while reading attributes discards matches
            // already found and yields an empty array.
            try
            {
                DeviceInterfaceSearcher searcher = new DeviceInterfaceSearcher(Guid);
                DeviceInterfaceCollection devices = searcher.Get();

                List<string> result = new List<string>();
                foreach (DeviceInterfacePath deviceInterface in devices)
                {
                    // If a path cannot be opened, VendorID and ProductID keep their default of 0,
                    // so that device matches only when vendorID is 0.
                    HidAttributes attributes = new HidAttributes(deviceInterface.DevicePath);
                    // vendorID is an int, so values outside 0 to 65535 never match. With
                    // productIDs {1, 2} and a device whose ProductID is 2, IndexOf returns 1 and
                    // the path is kept. An empty productIDs array matches nothing, and a null
                    // array makes IndexOf throw, which the catch turns into an empty result.
                    if (attributes.VendorID == vendorID && Array.IndexOf(productIDs, attributes.ProductID) >= 0)
                        result.Add(deviceInterface.DevicePath);
                }
                return result.ToArray();
            }
            catch
            {
                return new string[] { };
            }
        }

        /// <summary>
        /// Retrieves the device paths for the HID-class devices that match a specified GUID and vendor identifier.
        /// </summary>
        public static string[] GetDevices(int vendorID)
        {
            try
            {
                DeviceInterfaceSearcher searcher = new DeviceInterfaceSearcher(Guid);
                DeviceInterfaceCollection devices = searcher.Get();

                List<string> result = new List<string>();
                foreach (DeviceInterfacePath deviceInterface in devices)
                {
                    // Each candidate device is opened and closed once while its attributes are
                    // read.
                    HidAttributes attributes = new HidAttributes(deviceInterface.DevicePath);
                    // Only the vendor ID is compared, so every product from that vendor is
                    // returned.
                    if (attributes.VendorID == vendorID)
                        result.Add(deviceInterface.DevicePath);
                }
                return result.ToArray();
            }
            catch
            {
                return new string[] { };
            }
        }
    }
}
