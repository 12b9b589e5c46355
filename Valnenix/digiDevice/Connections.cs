using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ObveRix.Utilities;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Reports device arrivals and removals. On Windows a hidden window on its own thread receives
    /// WM_DEVICECHANGE for every device interface; elsewhere no window is made and the events never
    /// fire. The events are raised on a pool thread, so the window's message loop never waits for a
    /// scan.
    /// </summary>
    internal static class Connections
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private static DeviceChangeWindow window;

        public static event EventHandler ConnectionAdded;
        public static event EventHandler ConnectionRemoved;
        public static event DeviceChangeEventHandler DeviceChange;

        static Connections()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;

            Thread thread = new Thread(() =>
            {
                window = new DeviceChangeWindow();
                window.MessageReceived += new EventHandler<MessageReceivedEventArgs>(window_MessageReceived);
                Application.Run();
            });
            // A background thread does not keep the process alive.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private static void window_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            int eventType = (int)e.Message.WParam.ToInt64();
            ThreadPool.QueueUserWorkItem((object state) =>
            {
                if (eventType == DBT_DEVICEARRIVAL)
                {
                    EventHandler handler = ConnectionAdded;
                    if (handler != null) handler(null, EventArgs.Empty);
                }
                else if (eventType == DBT_DEVICEREMOVECOMPLETE)
                {
                    EventHandler handler = ConnectionRemoved;
                    if (handler != null) handler(null, EventArgs.Empty);
                }
                DeviceChangeEventHandler changeHandler = DeviceChange;
                if (changeHandler != null) changeHandler(null, new DeviceChangeEventArgs());
            });
        }

        /// <summary>
        /// A hidden top-level window registered for the notices of all device interface classes.
        /// </summary>
        private sealed class DeviceChangeWindow : NativeWindow
        {
            private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
            private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
            private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

            [DllImport("user32.dll", SetLastError = true)]
            private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, int Flags);

            /// <summary>
            /// Field order and widths must match the native DEV_BROADCAST_DEVICEINTERFACE layout.
            /// </summary>
            private struct DEV_BROADCAST_DEVICEINTERFACE
            {
                public int dbcc_size;
                public int dbcc_devicetype;
                public int dbcc_reserved;
                public Guid dbcc_classguid;
                public short dbcc_name;
            }

            public event EventHandler<MessageReceivedEventArgs> MessageReceived;

            public DeviceChangeWindow()
            {
                CreateHandle(new CreateParams());
                DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
                filter.dbcc_size = Marshal.SizeOf(filter);
                filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
                RegisterDeviceNotification(Handle, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_DEVICECHANGE)
                {
                    EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
                    if (handler != null) handler(this, new MessageReceivedEventArgs(m));
                }
                base.WndProc(ref m);
            }
        }
    }
}
