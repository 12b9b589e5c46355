using System;
using System.Windows.Forms;

namespace digiCentralConfigurationManager
{
	/// <summary>
	/// The main form set when start-up fails. It closes itself as soon as it loads, so the
	/// application ends without showing a window.
	/// </summary>
	public class CloseForm : Form
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CloseForm"/> class.
		/// </summary>
		public CloseForm()
		{
			this.ShowInTaskbar = false;
			this.Opacity = 0;
		}

		/// <summary>
		/// Overrides <c>OnLoad</c>.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			BeginInvoke(new MethodInvoker(Close));
		}
	}
}
