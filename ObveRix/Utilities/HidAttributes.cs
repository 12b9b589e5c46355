using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using UnmanagedFileIO = ObveRix.Utilities.UnmanagedFileIO;

namespace ObveRix.Utilities
{
    /// <summary>
    /// Provides a HID attributes.
    /// </summary>
    internal sealed class HidAttributes
    {
        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_GetAttributes(SafeFileHandle HidDeviceObject, ref HIDD_ATTRIBUTES Attributes);

        /// <summary>
        /// Initializes a new instance of the ObveRix.Utilities.HidAttributes class by using the specified device path.
        /// </summary>
        public HidAttributes(string devicePath)
        {
            DevicePath = devicePath;

            // A path that cannot be opened leaves VendorID, ProductID and VersionNumber at 0
            // instead of throwing.
            SafeFileHandle handle = UnmanagedFileIO.CreateFile(devicePath, UnmanagedFileIO.FileAccess.None, UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write, UnmanagedFileIO.FileMode.OpenExisting);
            if (!handle.IsInvalid)
            {
                HIDD_ATTRIBUTES attributes = new HIDD_ATTRIBUTES();
                // Size must hold the structure size before the call. An Int32 and three UInt16
                // fields make 10 bytes, padded to 12.
                attributes.Size = Marshal.SizeOf(attributes);
                // If this call fails, the ID fields keep the 0 they were created with.
                HidD_GetAttributes(handle, ref attributes);
                VendorID = attributes.VendorID;
                ProductID = attributes.ProductID;
                VersionNumber = attributes.VersionNumber;
            }
            handle.Close();
        }

        /// <summary>
        /// Gets the device path.
        /// </summary>
        public string DevicePath { get; private set; }

        /// <summary>
        /// Gets the Product ID.
        /// </summary>
        public UInt16 ProductID { get; private set; }

        /// <summary>
        /// Gets the Vendor ID.
        /// </summary>
        public UInt16 VendorID { get; private set; }

        /// <summary>
        /// Gets the Version Number.
        /// </summary>
        public UInt16 VersionNumber { get; private set; }

        /// <summary>
        /// Field order and widths must match the native HIDD_ATTRIBUTES layout; reordering them
        /// breaks marshalling.
        /// </summary>
        private struct HIDD_ATTRIBUTES
        {
            public Int32 Size;
            public UInt16 VendorID;
            public UInt16 ProductID;
            public UInt16 VersionNumber;
        }
    }
}
