/*
 * Shows the application-wide wait cursor for the lifetime of an instance: the constructor turns it
 * on and Dispose turns it off, so it suits a using block. All instances share the single
 * Application.UseWaitCursor flag, so disposing any one of them clears the cursor for all.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class Hourglass : IDisposable
{
    private const int WM_SETCURSOR = 0x0020;

    private bool disposed;

    public Hourglass()
    {
        this.Enabled = true;
    }

    public bool Enabled
    {
        get
        {
            return Application.UseWaitCursor;
        }
        set
        {
            if (value == Application.UseWaitCursor)
            {
                return;
            }

            Application.UseWaitCursor = value;

            var activeForm = Form.ActiveForm;
            if (activeForm != null)
            {
                // The handle is read on the form's own thread through Invoke, and WM_SETCURSOR
                // then makes the form refresh its cursor at once.
                var handle = (IntPtr)activeForm.Invoke(new HandleInvoker(() => activeForm.Handle));
                SendMessage(handle, WM_SETCURSOR, handle, new IntPtr(1));
            }
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            this.Enabled = false;
        }

        this.disposed = true;
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    private delegate IntPtr HandleInvoker();
}
