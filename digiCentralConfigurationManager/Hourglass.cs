/*
 * Shows the application-wide wait cursor from construction until disposal, so an instance can wrap
 * slow work in a using block. Enabled switches Application.UseWaitCursor and asks the active form
 * to refresh its cursor, while Dispose turns it off once.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class Hourglass : IDisposable {

	[DllImport("user32.dll")]
	static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
	const  int  WM_SETCURSOR = 0x0020;

	public Hourglass() {
		this.Enabled = true;
    }

	public bool Enabled {
        get { return Application.UseWaitCursor; }
        set {
			if (value == Application.UseWaitCursor)
				return;
			Application.UseWaitCursor = value;
			Form f = Form.ActiveForm;
			if (f != null) {
				// The handle is read through Invoke so it is taken on the form's own thread.
				// WM_SETCURSOR then makes the form set its cursor without waiting for the mouse to
				// move.
				IntPtr hWnd = (IntPtr)f.Invoke(new HandleInvoker(() => { return f.Handle; }));
				SendMessage(hWnd, WM_SETCURSOR, hWnd, new IntPtr(1));
			}
		}
	}

	protected virtual void Dispose(bool disposing) {
		if (!this.disposed)
			this.Enabled = false;
		this.disposed = true;
	}

	public void Dispose() {
        this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	private delegate IntPtr HandleInvoker();

	private bool disposed = false;
}
