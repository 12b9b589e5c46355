/*
 * Declares P/Invoke bindings for the Win32 CreateFile, CloseHandle and CancelIo functions in
 * kernel32.dll, and supplies nested enums that carry the native numeric values for access rights,
 * share mode, creation disposition and flags. The two managed CreateFile overloads call the
 * seven-parameter extern. They fill in the security-attributes and template arguments, so callers
 * pick only the path, access, sharing, disposition and, optionally, flags. Because every import
 * sets SetLastError, a caller can read Marshal.GetLastWin32Error after a failed call. A failed
 * CreateFile gives back a handle whose IsInvalid is true rather than throwing.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ObveRix.Utilities
{
    /// <summary>
    /// The nested enums shadow the System.IO types of the same names inside this class. The
    /// MarshalAs U4 attributes pass each one as a 32-bit unsigned DWORD. Flags members combine
    /// bitwise; for example, FileShare.Read | FileShare.Write sends 0x3, letting other openers both
    /// read and write.
    /// </summary>
    internal sealed class UnmanagedFileIO
    {

        #region FileIO extern calls - kernel32.dll
        /// <summary>
        ///  CreateFile - kernel32.dll
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern SafeFileHandle CreateFile(
            string fileName,
            [MarshalAs(UnmanagedType.U4)] FileAccess fileAccess,
            [MarshalAs(UnmanagedType.U4)] FileShare fileShare,
            IntPtr securityAttributes,
            [MarshalAs(UnmanagedType.U4)] FileMode creationDisposition,
            [MarshalAs(UnmanagedType.U4)] FileFlags flags,
            IntPtr template);

        /// <summary>
        /// CloseHandle - kernel32.dll
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(SafeFileHandle hObject);
        /// <summary>
        /// CancelIo - kernel32.dll
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CancelIo(SafeFileHandle hFile);
        #endregion

        #region DLLImport - Overloads
        /// <summary>
        /// DllImport
        /// </summary>
        public static SafeFileHandle CreateFile(
        string filename,
        FileAccess fileAccess,
        FileShare fileShare,
        FileMode creationDisposition)
        {
            // The literal 0 converts implicitly to FileFlags, so no flag is set. IntPtr.Zero for
            // security attributes gives default security and a non-inheritable handle, and
            // IntPtr.Zero for the template means no template file. Overload resolution reaches the
            // extern because only it takes seven arguments.
            return UnmanagedFileIO.CreateFile(filename, fileAccess, fileShare,
                IntPtr.Zero, creationDisposition, 0, IntPtr.Zero);
        }

        /// <summary>
        /// DllImport
        /// </summary>
        public static SafeFileHandle CreateFile(
        string filename,
        FileAccess fileAccess,
        FileShare fileShare,
        FileMode creationDisposition,
        FileFlags flags)
        {
            // Same as the shorter overload, except the caller's flags are forwarded. Passing
            // FileFlags.Overlapped opens the handle for asynchronous I/O, and CancelIo can then
            // cancel that handle's pending operations issued by the calling thread.
            return UnmanagedFileIO.CreateFile(filename, fileAccess, fileShare,
                IntPtr.Zero, creationDisposition, flags, IntPtr.Zero);
        }
        #endregion

        #region Enums
        /// <summary>
        /// Enumeration that defines FileAccess
        /// </summary>
        [Flags]
        public enum FileAccess : uint
        {
            /// <summary>
            /// None
            /// </summary>
            None,
            /// <summary>
            /// Read
            /// </summary>
            GenericRead = 0x80000000,
            /// <summary>
            /// Write
            /// </summary>
            GenericWrite = 0x40000000,
            /// <summary>
            /// Execute
            /// </summary>
            GenericExecute = 0x20000000,
            /// <summary>
            /// All
            /// </summary>
            GenericAll = 0x10000000
        }

        /// <summary>
        /// Enumeration FileMode
        /// </summary>
        public enum FileMode : uint
        {
            /// <summary>
            /// CreateNew
            /// </summary>
            CreateNew = 1,
            /// <summary>
            /// CreateAlways
            /// </summary>
            CreateAlways = 2,
            /// <summary>
            /// OpenExisting
            /// </summary>
            OpenExisting = 3,
            /// <summary>
            /// OpenAlways
            /// </summary>
            OpenAlways = 4,
            /// <summary>
            /// TruncateExisting
            /// </summary>
            TruncateExisting = 5
        }

        /// <summary>
        /// Share modes for file access
        /// </summary>
        [Flags]
        public enum FileShare : uint
        {
            /// <summary>None</summary>
            None = 0x00000000,
            /// <summary>Read</summary>
            Read = 0x00000001,
            /// <summary>Write</summary>
            Write = 0x00000002,
            /// <summary>Delete</summary>
            Delete = 0x00000004
        }
        /// <summary>
        /// Enumeration FileFlags
        /// </summary>
        [Flags]
        public enum FileFlags : uint
        {
            /// <summary>Overlapped</summary>
            Overlapped = 0x40000000
        }
        #endregion

    }
}
