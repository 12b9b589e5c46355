/*
 * Reads a Windows service's Win32_Service object over WMI to fill a dialog, and writes start mode
 * and log-on changes back through that object's methods. Every action looks the service up again
 * by name through GetService, so nothing works from an old object. OnLoad and each Start or Stop
 * click call ShowServiceInfo, which fills the controls and records the current start mode and
 * account in fields. The OK handler compares the edited values with those fields and invokes only
 * the WMI methods whose values changed. Errors and nonzero WMI return codes are shown in a message
 * box, and the dialog stays open.
 */
using System;
using System.Drawing;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using ObveRix.Utilities;

namespace digiCentralConfigurationManager
{
	/// <summary>
	/// Shows the properties of a Windows service (state, start mode and log on account), lets the
	/// user change the start mode and account, and starts and stops the service.
	/// </summary>
	public class Service : Form
	{
		/// <summary>
		/// Account name compared with Win32_Service.StartName to choose between the two log-on
		/// radio buttons, and passed to Change when Local System is chosen.
		/// </summary>
		private const string LocalSystem = "LocalSystem";

		/// <summary>
		/// Defaults to the name reported by digiCentral.Service, so the dialog controls that
		/// service unless ServiceName is set before it loads.
		/// </summary>
		private string serviceName = new digiCentral.Service().ServiceName;
		/// <summary>
		/// Start mode and account as last read by ShowServiceInfo; buttonOK_Click compares the
		/// edited values with these to decide which WMI calls to make.
		/// </summary>
		private string startMode;
		private string startName;
		private System.ComponentModel.IContainer components;
		private Label labelServiceName;
		private Label labelState;
		private ComboBox comboBoxStartMode;
		private Button buttonStart;
		private Button buttonStop;
		private RadioButton radioLocalSystem;
		private RadioButton radioAccount;
		private TextBox textBoxAccount;
		private TextBox textBoxPassword;
		private TextBox textBoxConfirmPassword;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// Initializes a new instance of the <see cref="Service"/> class.
		/// </summary>
		public Service()
		{
			InitializeComponent();

			this.Icon = Properties.Resources.Services;
			FontHelper.UseStandardFont(this.Controls);
		}

		/// <summary>
		/// Gets or sets the name of the service the dialog shows and controls.
		/// </summary>
		public string ServiceName
		{
			get { return serviceName; }
			// Every later lookup uses the new name, but the controls keep the old service's values
			// until ShowServiceInfo runs again.
			set { serviceName = value; }
		}

		/// <summary>
		/// Starts the service and waits until it has left the Stopped state.
		/// </summary>
		public void Start()
		{
			// The wait ends once State reads Running or 30 seconds have passed, whichever comes
			// first.
			ControlService("StartService", "Running");
		}

		/// <summary>
		/// Stops the service and waits until it has stopped.
		/// </summary>
		public void Stop()
		{
			ControlService("StopService", "Stopped");
		}

		#region CLASS OVERRIDES

		/// <summary>
		/// Overrides <c>OnLoad</c>.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Runs before the user can press OK, so startMode and startName hold the values OK
			// compares against.
			ShowServiceInfo();
		}

		#endregion

		#region CONTROL EVENTS

		private void buttonStart_Click(object sender, EventArgs e)
		{
			Start();
			// Reads the service again after the wait, so the state label and the enabled Start and
			// Stop buttons show the state that was reached.
			ShowServiceInfo();
		}

		private void buttonStop_Click(object sender, EventArgs e)
		{
			Stop();
			ShowServiceInfo();
		}

		private void radioAccount_CheckedChanged(object sender, EventArgs e)
		{
			// The account and both password boxes can be edited only when a named account is
			// chosen.
			textBoxAccount.Enabled = radioAccount.Checked;
			textBoxPassword.Enabled = radioAccount.Checked;
			textBoxConfirmPassword.Enabled = radioAccount.Checked;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Local System is sent by its fixed name; otherwise the typed text is sent as it is,
			// even when empty.
			string account = radioLocalSystem.Checked ? LocalSystem : textBoxAccount.Text;

			// Passwords are checked only for a named account, because the Local System path sends
			// an empty password.
			if (radioAccount.Checked && textBoxPassword.Text != textBoxConfirmPassword.Text)
			{
				MessageBox.Show(Properties.Resources.PasswordMismatch, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			using (new Hourglass())
			{
				try
				{
					ManagementObject service = GetService();

					// Compared as strings with the mode read on load, so ChangeStartMode runs only
					// for a different choice; for example, Auto to Manual calls it and Auto to
					// Auto does not.
					if ((string)comboBoxStartMode.SelectedItem != startMode)
					{
						// Win32_Service.ChangeStartMode(StartMode)
						uint result = (uint)service.InvokeMethod("ChangeStartMode", new object[] { comboBoxStartMode.SelectedItem });
						// A nonzero return code stops here, before the account change, and keeps
						// the dialog open.
						if (result != 0)
						{
							MessageBox.Show(String.Format(Properties.Resources.ServiceChangeError, result), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
					}

					// Runs when the account differs or any password is typed, so typing only a new
					// password for the same account still sends it.
					if (account != startName || textBoxPassword.Text.Length > 0)
					{
						// Win32_Service.Change(DisplayName, PathName, ServiceType, ErrorControl,
						// StartMode, DesktopInteract, StartName, StartPassword); null leaves a value
						// as it is.
						uint result = (uint)service.InvokeMethod("Change", new object[] { null, null, null, null, null, null, account, radioLocalSystem.Checked ? "" : textBoxPassword.Text });
						if (result != 0)
						{
							MessageBox.Show(String.Format(Properties.Resources.ServiceChangeError, result), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
						// Shown only after Change has returned 0.
						MessageBox.Show(Properties.Resources.AccountChangeRequiresReboot, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				catch (Exception ex)
				{
					ExceptionHelper.ShowException(ex);
					return;
				}
			}

			// Reached only when every needed WMI call returned 0, or none was needed; this closes
			// the dialog with OK.
			DialogResult = DialogResult.OK;
		}

		#endregion

		/// <summary>
		/// Gets the service's Win32_Service object, or throws when the service is not installed.
		/// </summary>
		private ManagementObject GetService()
		{
			// The name is embedded in a quoted WQL string literal, so backslashes and single quotes
			// are escaped first.
			string query = String.Format("SELECT * FROM Win32_Service WHERE Name = '{0}'", (serviceName ?? "").Replace("\\", "\\\\").Replace("'", "\\'"));
			foreach (ManagementObject service in new ManagementObjectSearcher("root\\CIMV2", query).Get())
			{
				// The first match is returned.
				return service;
			}
			// An empty result means no service has this name; callers catch the exception and show
			// it.
			throw new ArgumentException(serviceName);
		}

		private void ShowServiceInfo()
		{
			try
			{
				ManagementObject service = GetService();

				labelServiceName.Text = (string)service["Name"];
				labelState.Text = (string)service["State"];
				// Stored for buttonOK_Click to compare against.
				startMode = (string)service["StartMode"];
				startName = (string)service["StartName"];

				comboBoxStartMode.SelectedItem = startMode;
				radioLocalSystem.Checked = startName == LocalSystem;
				radioAccount.Checked = startName != LocalSystem;
				textBoxAccount.Text = startName == LocalSystem ? "" : startName;
				// Called directly because setting Checked to the value it already holds raises no
				// CheckedChanged, and the text boxes would keep their old enabled state.
				radioAccount_CheckedChanged(radioAccount, EventArgs.Empty);
				// Exactly one of Start and Stop is enabled, chosen by the Started flag.
				buttonStart.Enabled = !(bool)service["Started"];
				buttonStop.Enabled = (bool)service["Started"];
			}
			catch (Exception ex)
			{
				// A failed lookup leaves the controls and the stored fields as they were.
				ExceptionHelper.ShowException(ex);
			}
		}

		/// <summary>
		/// Runs a Win32_Service control method, then waits up to 30 seconds for the state.
		/// </summary>
		private void ControlService(string method, string state)
		{
			using (new Hourglass())
			{
				try
				{
					// The control method is invoked with no arguments on a fresh lookup of the
					// service.
					uint result = (uint)GetService().InvokeMethod(method, null);
					if (result != 0)
					{
						MessageBox.Show(String.Format(Properties.Resources.ServiceChangeError, result), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// Deadline 30 seconds ahead; with a 250 ms sleep per pass, the loop makes
					// about 120 lookups at most.
					DateTime timeout = DateTime.Now.AddSeconds(30);
					// Each pass looks the service up again to read its current State; when the
					// deadline passes, the loop ends without a message.
					while (((string)GetService()["State"] != state) && (DateTime.Now < timeout))
					{
						Thread.Sleep(250);
					}
				}
				catch (Exception ex)
				{
					// Any error, including a failed lookup during the wait, ends the wait and is
					// shown.
					ExceptionHelper.ShowException(ex);
				}
			}
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label3;
			System.Windows.Forms.Label label4;
			System.Windows.Forms.Label label5;
			System.Windows.Forms.Label label6;
			this.labelServiceName = new System.Windows.Forms.Label();
			this.labelState = new System.Windows.Forms.Label();
			this.comboBoxStartMode = new System.Windows.Forms.ComboBox();
			this.buttonStart = new System.Windows.Forms.Button();
			this.buttonStop = new System.Windows.Forms.Button();
			this.radioLocalSystem = new System.Windows.Forms.RadioButton();
			this.radioAccount = new System.Windows.Forms.RadioButton();
			this.textBoxAccount = new System.Windows.Forms.TextBox();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.textBoxConfirmPassword = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			label6 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.Location = new System.Drawing.Point(12, 15);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(100, 17);
			label1.Text = "Service name:";
			// 
			// labelServiceName
			// 
			this.labelServiceName.Location = new System.Drawing.Point(118, 15);
			this.labelServiceName.Name = "labelServiceName";
			this.labelServiceName.Size = new System.Drawing.Size(250, 17);
			// 
			// label2
			// 
			label2.Location = new System.Drawing.Point(12, 42);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(100, 17);
			label2.Text = "Startup type:";
			// 
			// comboBoxStartMode
			// 
			this.comboBoxStartMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxStartMode.Items.AddRange(new object[] {
			"Auto",
			"Manual",
			"Disabled"});
			this.comboBoxStartMode.Location = new System.Drawing.Point(118, 39);
			this.comboBoxStartMode.Name = "comboBoxStartMode";
			this.comboBoxStartMode.Size = new System.Drawing.Size(150, 21);
			this.comboBoxStartMode.TabIndex = 0;
			// 
			// label3
			// 
			label3.Location = new System.Drawing.Point(12, 72);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(100, 17);
			label3.Text = "Service status:";
			// 
			// labelState
			// 
			this.labelState.Location = new System.Drawing.Point(118, 72);
			this.labelState.Name = "labelState";
			this.labelState.Size = new System.Drawing.Size(250, 17);
			// 
			// buttonStart
			// 
			this.buttonStart.Location = new System.Drawing.Point(118, 95);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.Size = new System.Drawing.Size(75, 23);
			this.buttonStart.TabIndex = 1;
			this.buttonStart.Text = "&Start";
			this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
			// 
			// buttonStop
			// 
			this.buttonStop.Location = new System.Drawing.Point(199, 95);
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Size = new System.Drawing.Size(75, 23);
			this.buttonStop.TabIndex = 2;
			this.buttonStop.Text = "S&top";
			this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// label4
			// 
			label4.Location = new System.Drawing.Point(12, 135);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(100, 17);
			label4.Text = "Log on as:";
			// 
			// radioLocalSystem
			// 
			this.radioLocalSystem.Location = new System.Drawing.Point(15, 155);
			this.radioLocalSystem.Name = "radioLocalSystem";
			this.radioLocalSystem.Size = new System.Drawing.Size(200, 20);
			this.radioLocalSystem.TabIndex = 3;
			this.radioLocalSystem.Text = "&Local System account";
			// 
			// radioAccount
			// 
			this.radioAccount.Location = new System.Drawing.Point(15, 180);
			this.radioAccount.Name = "radioAccount";
			this.radioAccount.Size = new System.Drawing.Size(100, 20);
			this.radioAccount.TabIndex = 4;
			this.radioAccount.Text = "T&his account:";
			this.radioAccount.CheckedChanged += new System.EventHandler(this.radioAccount_CheckedChanged);
			// 
			// textBoxAccount
			// 
			this.textBoxAccount.Location = new System.Drawing.Point(118, 180);
			this.textBoxAccount.Name = "textBoxAccount";
			this.textBoxAccount.Size = new System.Drawing.Size(250, 20);
			this.textBoxAccount.TabIndex = 5;
			// 
			// label5
			// 
			label5.Location = new System.Drawing.Point(32, 209);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(80, 17);
			label5.Text = "&Password:";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(118, 206);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.Size = new System.Drawing.Size(250, 20);
			this.textBoxPassword.TabIndex = 6;
			this.textBoxPassword.UseSystemPasswordChar = true;
			// 
			// label6
			// 
			label6.Location = new System.Drawing.Point(32, 235);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(80, 17);
			label6.Text = "&Confirm:";
			// 
			// textBoxConfirmPassword
			// 
			this.textBoxConfirmPassword.Location = new System.Drawing.Point(118, 232);
			this.textBoxConfirmPassword.Name = "textBoxConfirmPassword";
			this.textBoxConfirmPassword.Size = new System.Drawing.Size(250, 20);
			this.textBoxConfirmPassword.TabIndex = 7;
			this.textBoxConfirmPassword.UseSystemPasswordChar = true;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(212, 272);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 8;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(293, 272);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Cancel";
			// 
			// Service
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(380, 307);
			this.Controls.Add(label1);
			this.Controls.Add(this.labelServiceName);
			this.Controls.Add(label2);
			this.Controls.Add(this.comboBoxStartMode);
			this.Controls.Add(label3);
			this.Controls.Add(this.labelState);
			this.Controls.Add(this.buttonStart);
			this.Controls.Add(this.buttonStop);
			this.Controls.Add(label4);
			this.Controls.Add(this.radioLocalSystem);
			this.Controls.Add(this.radioAccount);
			this.Controls.Add(this.textBoxAccount);
			this.Controls.Add(label5);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(label6);
			this.Controls.Add(this.textBoxConfirmPassword);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Service";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Service";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
