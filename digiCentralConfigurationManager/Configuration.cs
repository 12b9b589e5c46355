/*
 * Presents a settings and diagnostics window for the digiCentral service. Selecting a tree node
 * shows one of several panels that all sit at the same location. On load, values from
 * ApplicationSettings fill the network and event-log panels, a WMI query fills the service list,
 * and an archive panel is added when the archive reports it is configurable. Each diagnostic
 * action opens its own Client to the configured address, or to loopback when none is set, sends
 * one command with a byte payload, reads the reply and disconnects in a finally block. The
 * codeUpdating flag keeps programmatic filling from counting as an edit, and the enabled state of
 * Save marks unsaved changes for both Save and the close prompt.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Management;
using System.Net;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;

using digiCentral;
using Valnenix.System;
using Valnenix.digiDevice;

using ObveRix.Utilities;
using digiCentral.DataStore;

#endregion

namespace digiCentralConfigurationManager
{
	/// <summary>
	/// Provides a user interface will display configuration details for digiCentral.
	/// </summary>
	public class Configuration : Form
	{
		/// <summary>
		/// Archive taken from DataStorage in OnLoad. It stays null until then, which is why the
		/// Save handler tests it before calling SaveConfiguration.
		/// </summary>
		private ArchiveBase archiveBase;
		/// <summary>
		/// Starts as a bare control that is never added to the form, and is replaced by the
		/// archive's own control when the archive is configurable.
		/// </summary>
		private ConfigureControlBase panelArchive = new ConfigureControlBase();
		/// <summary>
		/// Shared flag. It is raised while code writes control values and while the connection view
		/// buttons are toggled programmatically, and both change handlers return early while it is
		/// set.
		/// </summary>
		private bool codeUpdating;
		/// <summary>
		/// Container that owns the image list and the services context menu, both created with it
		/// in InitializeComponent, and is disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.ImageList imageList;
		internal System.Windows.Forms.Label labelNetworkStatus;
		internal System.Windows.Forms.Label labelServiceStatus;
		private System.Windows.Forms.ListView listViewServices;
		private ContextMenuStrip contextMenuStripServices;
		private Button buttonSave;
		private Button buttonClose;
		private ToolStripMenuItem toolStripMenuItemStart;
		private ToolStripMenuItem toolStripMenuItemStop;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem toolStripMenuItemProperties;
		private TableLayoutPanel tableLayoutPanelNetwork;
		/// <summary>
		/// These network-panel controls are internal, not private, so other code in the same
		/// assembly can reach them.
		/// </summary>
		internal TextBox textBoxPortNumber;
		internal ComboBox comboBoxIPAddress;
		internal RadioButton radioIPAny;
		internal RadioButton radioIPSpecific;
		internal ComboBox comboBoxInactivityTimeout;
		internal NumericUpDown numericProbeBytes;
		internal NumericUpDown numericFirstCommand;
		internal NumericUpDown numericAuthenticatePoll;
		internal NumericUpDown numericAuthenticateTimeout;
		internal NumericUpDown numericAuthenticateInactivityTimeout;
		private TableLayoutPanel tableLayoutPanelAbout;
		private Label labelProductName;
		private Label labelVersion;
		private Label labelCopyright;
		private Label labelResourceLanguage;
		internal ListView listViewAssembly;
		private TableLayoutPanel tableLayoutPanelConnections;
		private ToolStripButton toolStripButtonConnectionCount;
		private ToolStripButton toolStripButtonConnectionDetails;
		private ListView listViewConnectionDetails;
		private ListView listViewConnectionCount;
		private Button buttonRefresh;
		private TableLayoutPanel tableLayoutPanelEventLog;
		private LinkLabel linkLabelLogFolder;
		private ComboBox comboBoxLogHours;
		private Button buttonFilterList;
		private Button buttonFilterDelete;
		private Button buttonFilterAdd;
		private TextBox textBoxFilter;
		private ListView listLoggingFilter;
		private ColumnHeader columnHeader11;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripTextBox toolStripTextBoxDisconnect;
		private ToolStripButton toolStripButtonRequestDisconnect;

		/// <summary>
		/// Initializes a new instance of the <see cref="Configuration"/> class.
		/// </summary>
		public Configuration()
		{
			// Must run first, because every later statement reads or changes controls that the
			// designer code creates.
			InitializeComponent();

			// The designed size becomes the smallest allowed size, so the anchored panels and the
			// bevel line never overlap when the form is shrunk.
			this.MinimumSize = this.Size;
			this.Icon = Properties.Resources.App;
			this.Text = ApplicationInfo.Title;

			// Applies the standard font to the designer controls. The archive panel gets the same
			// treatment in OnLoad, because it is added later.
			FontHelper.UseStandardFont(this.Controls);
			// Any user edit enables Save, which then serves as the unsaved-changes flag.
			// codeUpdating is set while the form fills controls itself, so loading values does not
			// count as an edit.
			SettingsDialogHelper.HandleControlChanged(this.Controls, delegate(Object o, EventArgs ea)
				{
					// Programmatic loads in ShowNetworkInfo and ShowEventLogInfo raise the same
					// change events. Without this test, simply opening the form would enable Save
					// and trigger the discard prompt on close.
					if (!codeUpdating)
					{
						buttonSave.Enabled = true;
					}
				});

			// Apply the Application title including the machine name to the root node.
			TreeNode node = treeView.Nodes["nodeRoot"];

			node.ImageKey = "App";
			node.SelectedImageKey = "App";
			// With a title of "digiCentral" on machine "HOST1", the root reads "digiCentral
			// (HOST1)".
			node.Text = String.Format("{0} ({1})", ApplicationInfo.Title, Environment.MachineName);

			// Images are registered in the list before any node is given an image key.
			InitialiseImageList();
			SetNodeImages(treeView.Nodes);

			// The designer gives both status labels a single border, and it is removed here at run
			// time.
			labelServiceStatus.BorderStyle = BorderStyle.None;
			labelNetworkStatus.BorderStyle = BorderStyle.None;

			// Start in count view to match the Count button, which the designer leaves checked.
			// The details row collapses and the count row fills the panel.
			listViewConnectionDetails.Visible = false;
			// Row 1 holds the details list and row 2 the count list. These three lines match the
			// layout that the toggle handler produces when Count is checked.
			tableLayoutPanelConnections.RowStyles[1].SizeType = SizeType.AutoSize;
			tableLayoutPanelConnections.RowStyles[2].SizeType = SizeType.Percent;
			tableLayoutPanelConnections.RowStyles[2].Height = 100f;

			// Every node is expanded, so all pages are visible without clicking the expanders.
			treeView.ExpandAll();
		}

		#region CLASS OVERRIDES

		/// <summary>
		/// Overrides <c>OnFormClosing</c>.
		/// </summary>
		/// <param name="e">A <c>FormClosingEventArgs</c> that contains the event data.</param>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The prompt appears only when Save is enabled. Its default button is No, so pressing
			// Enter keeps the form open with the edits.
			base.OnFormClosing(e);

			// Check if the settings has changed, if so don't close the form until the configuration has been saved
			if (buttonSave.Enabled && MessageBox.Show(Properties.Resources.DiscardChanges, ApplicationInfo.Title, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				// Cancelling here keeps the form open both for the Close button, which calls
				// Close, and for the window's own close box.
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Overrides <c>OnLoad</c>.
		/// </summary>
		/// <param name="e">The e.</param>
		protected override void OnLoad(EventArgs e)
		{
			// The base handler runs first, so Load subscribers see the form before the settings
			// are read into the controls.
			base.OnLoad(e);

			// Show the current configuration settings
			archiveBase = DataStorage.Archive;
			// When the archive is not configurable, no archive control is added and the Archive
			// node is removed, so that page cannot be reached.
			if (archiveBase.Configurable)
			{
				// The archive panel takes the same bounds as the other content panels and stays
				// hidden until its tree node is selected.
				panelArchive = archiveBase.ConfigureControl;

				// Anchored on all four sides, so it resizes with the form like the designer panels
				// it overlays.
				panelArchive.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				panelArchive.Location = tableLayoutPanelNetwork.Location;
				panelArchive.Size = tableLayoutPanelNetwork.Size;
				panelArchive.TabIndex = tableLayoutPanelNetwork.TabIndex;
				panelArchive.Visible = false;

				// This handler does not check codeUpdating, so any change the archive control
				// reports enables Save.
				panelArchive.SettingChanged += delegate(Object o, EventArgs ea) { buttonSave.Enabled = true; };

				FontHelper.UseStandardFont(panelArchive.Controls);
				// Added after the font and bounds are set, so it appears already laid out in the
				// panel area.
				this.Controls.Add(panelArchive);
			}
			else
			{
				// Without a configurable archive the node is removed. panelArchive keeps its
				// initial instance, so treeView_AfterSelect can still hide it.
				treeView.Nodes["nodeRoot"].Nodes["nodeArchive"].Remove();
			}

			// Fills the service list and both status labels. The three calls after it load the
			// network, About and event-log pages, and the Assemblies and Connections pages are
			// loaded on selection instead.
			ListServiceInfo();
			ShowNetworkInfo();
			ShowAboutInfo();
			ShowEventLogInfo();
		}

		/// <summary>
		/// Overrides <c>OnPaint</c>.
		/// </summary>
		/// <param name="e">The e.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The whole clip area is refilled with the dialog colour before the bevel lines are
			// drawn on top.
			base.OnPaint(e);

			// Fix the background of the Window to be the standard dialog colour
			e.Graphics.FillRectangle(SystemBrushes.Control, e.ClipRectangle);

			// Draw the bevel between the Save and Close buttons and the rest of the panel
			e.Graphics.DrawLine(SystemPens.ControlDark,
				treeView.Left + treeView.Width + 9, treeView.Top + treeView.Height - 2,
				buttonClose.Right - 1, treeView.Top + treeView.Height - 2);
			// The dark line and a light line one pixel below it form the bevel. Both start 9
			// pixels right of the tree and end at the Close button's right edge.
			e.Graphics.DrawLine(SystemPens.ControlLightLight,
				treeView.Left + treeView.Width + 9, treeView.Top + treeView.Height - 1,
				buttonClose.Right - 1, treeView.Top + treeView.Height - 1);
		}

		/// <summary>
		/// Overrides <c>OnResize</c>.
		/// </summary>
		/// <param name="e">The e.</param>
		protected override void OnResize(EventArgs e)
		{
			// The base handler runs first, so anchored controls have already moved before the
			// repaint is requested.
			base.OnResize(e);

			// The bevel runs from the tree to the Close button, so it moves with the form size.
			// Invalidating repaints the whole form, not just the newly exposed area.
			this.Invalidate(); // Force re-drawing on resize
		}

		#endregion

		#region CONTROL EVENTS

		/// <summary>
		/// Handles Click event of the buttonClose control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void buttonClose_Click(object sender, EventArgs e)
		{
			// Goes through OnFormClosing, so unsaved edits still bring up the discard prompt.
			Close();
		}

		/// <summary>
		/// Handles Click event of the buttonSave control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void buttonSave_Click(object sender, EventArgs e)
		{
			// Acts as a guard for calls made while there is nothing unsaved, since Save is
			// disabled whenever no edit is pending.
			if (!buttonSave.Enabled)
			{
				return;
			}

			int portNumber;
			try
			{
				// Text such as "abc" throws FormatException and "99999999999" throws
				// OverflowException. Both are shown to the user and focus returns to the port box
				// for correction.
				portNumber = Convert.ToInt32(textBoxPortNumber.Text);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ShowException(ex);
				textBoxPortNumber.Focus();
				return;
			}

			// Save values
			if (radioIPAny.Checked)
			{
				// An empty address means any interface. The loading and connecting code all test
				// for empty to pick that mode.
				digiCentral.Properties.ApplicationSettings.Default.IPAddress = "";
			}
			else
			{
				// The items are address strings from GetIPAddresses, so the cast gives the text
				// the user picked.
				digiCentral.Properties.ApplicationSettings.Default.IPAddress = (string)comboBoxIPAddress.SelectedItem;				
			}
			// The port was read before any setting was changed, so a value that is not a number
			// leaves every setting as it was.
			digiCentral.Properties.ApplicationSettings.Default.PortNumber = portNumber;
			// NumericUpDown values are decimals, so they are converted to the integer settings.
			digiCentral.Properties.ApplicationSettings.Default.FirstCommandTimeout = Convert.ToInt32(numericFirstCommand.Value);
			digiCentral.Properties.ApplicationSettings.Default.ProbeByteLimit = Convert.ToInt32(numericProbeBytes.Value);
			// Combo values come through SelectedValue, i.e. the Timeout and Duration members bound
			// in LoadInactivityTimeouts and LoadLogHours.
			digiCentral.Properties.ApplicationSettings.Default.InactivityTimeout = (Int32)comboBoxInactivityTimeout.SelectedValue;
			digiCentral.Properties.ApplicationSettings.Default.LogHoursPerLog = (Int32)comboBoxLogHours.SelectedValue;

			// The three authentication values use explicit casts from decimal to Int32.
			digiCentral.Properties.ApplicationSettings.Default.digiCentralAuthenticationPoll = (Int32)numericAuthenticatePoll.Value;
			digiCentral.Properties.ApplicationSettings.Default.digiCentralAuthenticationTimeout = (Int32)numericAuthenticateTimeout.Value;
			digiCentral.Properties.ApplicationSettings.Default.digiCentralAuthenticationInactivityTimeout = (Int32)numericAuthenticateInactivityTimeout.Value;

			// Settings are written to storage here. The archive is saved only after them, so if
			// this call throws, the archive save is never reached.
			digiCentral.Properties.ApplicationSettings.SaveSettings();

			// Apply changes to the archive configuration
			if (archiveBase != null)
			{
				// Null only when OnLoad has not run.
				archiveBase.SaveConfiguration();
			}

			// Confirmation is shown before Save is disabled. If an exception escapes earlier, Save
			// stays enabled and the edits still count as unsaved.
			MessageBox.Show(Properties.Resources.SettingsChanged, ApplicationInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			// Disabling Save clears the unsaved-changes state checked on closing.
			buttonSave.Enabled = false;
		}

		/// <summary>
		/// Handles Click event of the buttonRefresh control.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void buttonRefresh_Click(object sender, EventArgs e)
		{
			// Requeries the service for whichever connection view the toolbar buttons have
			// selected.
			ShowConnectionsInfo();
		}
		#endregion

		#region EVENT LOG EVENTS

		private void buttonFilterList_Click(object sender, EventArgs e)
		{
			// The Hourglass instance is disposed when the block ends, including when an exception
			// leaves it.
			using (new Hourglass())
			{
				// Each request uses a new Client, which is disconnected in the finally block
				// below.
				Client client = new Client();

				// Old entries are cleared before drawing is suspended, so a failed request leaves
				// an empty list.
				listLoggingFilter.Items.Clear();
				listLoggingFilter.BeginUpdate();
				// The list has just been cleared, so nothing can be deleted until the reply
				// arrives.
				buttonFilterDelete.Enabled = false;

				try
				{
					// Connect to the service - using the configured host and port number
					if (String.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
					{
						// With no address configured the service listens on every interface, so it
						// is reached through loopback. Otherwise the configured address is used,
						// and a value that is not a valid address makes IPAddress.Parse throw,
						// which the catch reports.
						client.Connect(IPAddress.Loopback, digiCentral.Properties.ApplicationSettings.Default.PortNumber);
					}
					else
					{
						client.Connect(IPAddress.Parse(digiCentral.Properties.ApplicationSettings.Default.IPAddress), digiCentral.Properties.ApplicationSettings.Default.PortNumber);
					}
					// The 30-second request timeout is set after connecting and before sending.
					// The Delete and Add handlers do not set it.
					client.RequestTimeout = 30;

					// Send the List Logging Filters command
					client.Send(0xDF, new byte[2]);

					// Subcommand 0,0 of 0xDF lists the filters (a new byte[2] is two zeros). The
					// reply is ASCII with the filters separated by NUL. An empty reply still adds
					// one empty item, because Split always returns at least one element.
					foreach (String text in Encoding.ASCII.GetString(client.Received).Split((char)0))
					{
						// Each NUL-separated piece becomes one row. For example, "hostA\0hostB"
						// gives two rows.
						listLoggingFilter.Items.Add(text);
					}
					if (listLoggingFilter.Items.Count > 0)
					{
						// Selecting the first item raises SelectedIndexChanged, which re-enables
						// Delete.
						listLoggingFilter.Items[0].Selected = true;
					}
				}
				catch (Exception ex)
				{
					// A connection or parse failure is reported, and the rows added so far remain
					// in the list.
					ExceptionHelper.ShowException(ex);
				}
				finally
				{
					client.Disconnect();
					// EndUpdate is in finally so the list is redrawn even when the request fails.
					listLoggingFilter.EndUpdate();
				}
			}
		}

		private void listLoggingFilter_SelectedIndexChanged(Object sender, EventArgs e)
		{
			buttonFilterDelete.Enabled = listLoggingFilter.SelectedItems.Count > 0;
		}

		private void buttonFilterDelete_Click(Object sender, EventArgs e)
		{
			// Guards the case where no row is selected, for example right after the list is
			// refreshed.
			if (listLoggingFilter.SelectedItems.Count == 0)
			{
				return;
			}

			using (new Hourglass())
			{
				Client client = new Client();

				// Only the first selected row is deleted, and its text is sent unchanged as the
				// filter to remove.
				String hostName = listLoggingFilter.SelectedItems[0].Text;
				try
				{
					// Connect to the service - using the configured host and port number
					if (String.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
					{
						client.Connect(IPAddress.Loopback, digiCentral.Properties.ApplicationSettings.Default.PortNumber);
					}
					else
					{
						client.Connect(IPAddress.Parse(digiCentral.Properties.ApplicationSettings.Default.IPAddress), digiCentral.Properties.ApplicationSettings.Default.PortNumber);
					}

					// Send the Delete Logging Filter command
					ByteArray filter = new ByteArray(new Byte[] { 0, 1 });
					// Subcommand 0,1 deletes the named filter, and 0,2 in the Add handler adds
					// one. The text follows the two subcommand bytes.
					filter.Append(ByteArray.FromIA5String(hostName));
					// The reply is not read, and the list is not refreshed afterwards, so Refresh
					// list shows the result.
					client.Send(0xDF, filter.ToBytes());
				}
				catch (Exception ex)
				{
					ExceptionHelper.ShowException(ex);
				}
				finally
				{
					client.Disconnect();
				}
			}
		}

		private void buttonFilterAdd_Click(Object sender, EventArgs e)
		{
			using (new Hourglass())
			{
				// Follows the same connect, send and disconnect pattern as the Delete handler,
				// using the Add subcommand.
				Client client = new Client();

				try
				{
					// Connect to the service - using the configured host and port number
					if (String.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
					{
						client.Connect(IPAddress.Loopback, digiCentral.Properties.ApplicationSettings.Default.PortNumber);
					}
					else
					{
						client.Connect(IPAddress.Parse(digiCentral.Properties.ApplicationSettings.Default.IPAddress), digiCentral.Properties.ApplicationSettings.Default.PortNumber);
					}

					// Send the Add Logging Filter command
					ByteArray filter = new ByteArray(new Byte[] { 0, 2 });
					// The text box content is sent exactly as typed, with no trimming or check
					// that it is non-empty.
					filter.Append(ByteArray.FromIA5String(textBoxFilter.Text));
					client.Send(0xDF, filter.ToBytes());
				}
				catch (Exception ex)
				{
					ExceptionHelper.ShowException(ex);
				}
				finally
				{
					client.Disconnect();
				}
			}
		}
		#endregion

		#region SERVICE EVENTS

		private void contextMenuStripServices_Opening(object sender, CancelEventArgs e)
		{
			// Cancelling stops the menu from opening on a right-click over empty space.
			if (listViewServices.SelectedItems.Count == 0)
			{
				e.Cancel = true;
				return;
			}

			// The menu acts on the first selected row, and the handlers that run its commands read
			// the same row.
			ListViewItem item = listViewServices.SelectedItems[0];

			// A "Play" image marks a started service. Start is therefore offered only when the
			// service is stopped, and Stop only when it is running.
			toolStripMenuItemStart.Enabled = item.ImageKey != "Play";
			// The image keys come from ListServiceInfo, where WMI's Started value picks "Play" or
			// "Stop".
			toolStripMenuItemStop.Enabled = item.ImageKey != "Stop";
		}
		#endregion

		#region LINKLABEL EVENTS

		/// <summary>
		/// LinkData carries the full log folder path set in ShowEventLogInfo, not the shortened
		/// label text.
		/// </summary>
		private void linkLabelLogFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Starting a folder path through the shell opens it in Explorer.
			Process.Start((String)e.Link.LinkData);
		}
		#endregion

		#region RADIO/CHECKBOX/COMBOBOX EVENTS

		private void radioIP_CheckedChanged(object sender, EventArgs e)
		{
			// Both radio buttons share this handler, so the address list is editable only while
			// the specific-address option is checked.
			comboBoxIPAddress.Enabled = radioIPSpecific.Checked;
		}
		#endregion

		#region LISTVIEW EVENTS

		private void listViewServices_DoubleClick(object sender, EventArgs e)
		{
			if (listViewServices.SelectedItems.Count == 0)
			{
				return;
			}

			ListViewItem item = listViewServices.SelectedItems[0];

			// The dialog is shown modally, so the refresh below runs only after the user closes
			// it.
			Service service = new Service();
			service.Text = item.Text;
			// The Tag holds the WMI Name value stored in ListServiceInfo, which is the service
			// name used to control the service. The row text is its display name.
			service.ServiceName = (String)item.Tag;
			service.ShowDialog();

			// Refresh the information about the selected item and then re-select it
			ListServiceInfo();
			item.Selected = true;
		}
		#endregion

		#region DRAWING EVENTS

		private void tableLayoutPanelNetwork_CellPaint(Object sender, TableLayoutCellPaintEventArgs e)
		{
			// Rows 5 and 10 are the 10-pixel spacer rows of the network panel. A line is drawn
			// through the middle of each, inset 3 pixels at the left of column 0 and stopping 6
			// pixels short of the right of column 3. A cell from y=100 to y=110 gets its line at
			// y=105.
			if ((e.Row == 5) || (e.Row == 10))
			{
				// CellBounds is in the panel's coordinates, which are the ones the cell Graphics
				// draws in.
				Rectangle r = e.CellBounds;
				int left = 0;
				int right = 0;

				// Only the outer columns are inset, so the segments in the inner columns meet and
				// form one continuous line across the row.
				if (e.Column == 0)
				{
					left = 3;
				}
				else if (e.Column == 3)
				{
					right = -6;
				}
				// The half height uses integer division. A cell 11 pixels high, from y=100 to
				// y=111, gets its line at y=105.
				e.Graphics.DrawLine(SystemPens.ControlDark, r.Left + left, r.Top + (r.Bottom - r.Top) / 2, r.Right + right, r.Top + (r.Bottom - r.Top) / 2);
			}
		}
		#endregion

		/// <summary>
		/// Handles the Click event of the toolStripMenuItemServices control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void toolStripMenuItemServices_Click(object sender, EventArgs e)
		{
			if (listViewServices.SelectedItems.Count == 0)
			{
				return;
			}

			// The row is kept so it can be reselected after the list is reloaded.
			ListViewItem item = listViewServices.SelectedItems[0];
			
			// All three menu items share this handler, and the sender is compared by reference to
			// find the one clicked.
			if (sender == toolStripMenuItemStart)
			{
				Service service = new Service();
				service.ServiceName = (String)item.Tag;
				service.Start();
			}
			else if (sender == toolStripMenuItemStop)
			{
				// Each command uses a new Service instance that carries only the service name.
				Service service = new Service();
				service.ServiceName = (String)item.Tag;
				service.Stop();
			}
			else if (sender == toolStripMenuItemProperties)
			{
				// Control.Invoke with an EventHandler passes the list view as sender and
				// EventArgs.Empty, so this runs the same code as a double-click.
				listViewServices.Invoke(new EventHandler(listViewServices_DoubleClick));
			}

			// Refresh the information about the selected item and then re-select it
			ListServiceInfo();
			// The refresh runs after every command, including Properties, which has already
			// refreshed once through the double-click handler.
			item.Selected = true;
		}
#region Handles the CheckedChanged event of the toolStripButtonConnection control.
/// <summary>
/// Handles the CheckedChanged event of the toolStripButtonConnection control.
/// </summary>
/// <param name="sender">The source of the event.</param>
/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
private void toolStripButtonConnection_CheckedChanged(object sender, EventArgs e)
{
// Setting Checked below raises CheckedChanged again on both buttons, and the flag makes those
// nested calls return at once.
if (codeUpdating)
{
// Returns for the nested CheckedChanged events raised by the two assignments below.
return;
}

// Set before the Checked assignments so the events they raise are ignored.
codeUpdating = true;

// The clicked button always ends up checked, even when CheckOnClick has just unchecked it, and the
// other is cleared. Exactly one view is therefore selected.
toolStripButtonConnectionCount.Checked = toolStripButtonConnectionCount == sender;
toolStripButtonConnectionDetails.Checked = toolStripButtonConnectionDetails == sender;

// The visible list follows the button states, so exactly one list is shown.
listViewConnectionCount.Visible = toolStripButtonConnectionCount.Checked;
listViewConnectionDetails.Visible = toolStripButtonConnectionDetails.Checked;

// Details sit in row 1 and counts in row 2. The visible list's row takes all remaining height, and
// the hidden list's row is autosized to nothing.
tableLayoutPanelConnections.RowStyles[listViewConnectionCount.Visible ? 1 : 2].SizeType = SizeType.AutoSize;
tableLayoutPanelConnections.RowStyles[listViewConnectionCount.Visible ? 2 : 1].SizeType = SizeType.Percent;
tableLayoutPanelConnections.RowStyles[listViewConnectionCount.Visible ? 2 : 1].Height = 100f;

// The flag is cleared before the reload so that later user clicks are handled normally.
codeUpdating = false;

// Reloads the list that has just become visible, because the hidden list was not updated while it
// was hidden.
ShowConnectionsInfo();
}
#endregion
private void toolStripButtonRequestDisconnect_Click(object sender, EventArgs e)
{
using (new Hourglass())
{
// A new Client per request, as in the other diagnostic actions.
Client client = new Client();

try
{
// Connect to the service - using the configured host and port number
if (String.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
{
client.Connect(IPAddress.Loopback, digiCentral.Properties.ApplicationSettings.Default.PortNumber);
}
else
{
client.Connect(IPAddress.Parse(digiCentral.Properties.ApplicationSettings.Default.IPAddress), digiCentral.Properties.ApplicationSettings.Default.PortNumber);
}
client.RequestTimeout = 30;

// The request buffer is built as two subcommand bytes followed by the typed text.
ByteArray request = new ByteArray(10);
request.SetRange(0, new Byte[] { 0, 3 });
// Subcommand 3 of 0xDC asks the service to disconnect connections matching the typed text. The
// text starts after the two subcommand bytes.
request.SetRange(2, ByteArray.FromIA5String(toolStripTextBoxDisconnect.Text));

// Same command byte as the connection listings, with subcommand 3 in the payload.
client.Send(0xDC, request.ToBytes());

// The reply starts with the number of matching connections as a four-byte unsigned value.
UInt32 count = ByteArray.ToUInt32(client.Received, 0);
// The count is inserted into the ConnectionsFound resource text, for example 2 matches gives that
// message with 2.
MessageBox.Show(String.Format(Properties.Resources.ConnectionsFound, count), ApplicationInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
}
catch (Exception ex)
{
ExceptionHelper.ShowException(ex);
}
finally
{
client.Disconnect();
}
}
}

/// <summary>
/// Every panel sits at the same location, so all are hidden first and then only the one for the
/// selected node is shown.
/// </summary>
private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
{
	// Ensure all panels are hidden
	listViewServices.Visible = false;
	tableLayoutPanelNetwork.Visible = false;
	panelArchive.Visible = false;
	tableLayoutPanelAbout.Visible = false;
	listViewAssembly.Visible = false;
	tableLayoutPanelConnections.Visible = false;
	tableLayoutPanelEventLog.Visible = false;
	// Refresh applies only to the Connections page and is shown again only in that case.
	buttonRefresh.Visible = false;

	// nodeRoot shares the services view. A node with no case here, such as nodeDiagnostics, leaves
	// every panel hidden.
	switch (e.Node.Name)
	{
		case "nodeRoot":
		case "nodeServices":
			// The root node shows the services list too, so the window opens on the service view.
			listViewServices.Visible = true;
			break;

		case "nodeNetwork":
			tableLayoutPanelNetwork.Visible = true;
			break;

		case "nodeArchive":
			panelArchive.Visible = true;
			break;

		case "nodeSoftware":
			tableLayoutPanelAbout.Visible = true;
			break;

		case "nodeAssemblies":
			listViewAssembly.Visible = true;
			// Assemblies and connections are queried again every time their node is selected.
			ShowAssemblyInfo();
			break;

		case "nodeConnections":
			tableLayoutPanelConnections.Visible = true;
			buttonRefresh.Visible = true;
			ShowConnectionsInfo();
			break;

		case "nodeEventLogs":
			tableLayoutPanelEventLog.Visible = true;
			break;
	}
}

/// <summary>
/// Pre-load the images used in the form.
/// </summary>
private void InitialiseImageList()
{
	// Resource icons are rebuilt at 16x16 to match the image list size, while bitmaps such as
	// Network are added as they are.
	Icon icon = new Icon(Properties.Resources.App, new Size(16, 16));
	imageList.Images.Add("App", icon);

	icon = new Icon(Properties.Resources.Software, new Size(16, 16));
	imageList.Images.Add("Software", icon);

	// The system exclamation icon is registered under its own key like the resource images.
	icon = new Icon(SystemIcons.Exclamation, new Size(16, 16));
	imageList.Images.Add("Exclamation", icon);

	icon = new Icon(Properties.Resources.Services, new Size(16, 16));
	imageList.Images.Add("Services", icon);

	// The keys must match the node names without their "node" prefix, because SetNodeImages builds
	// node image keys from those names.
	imageList.Images.Add("Network", Properties.Resources.Network);

	icon = new Icon(Properties.Resources.Assemblies, new Size(16, 16));
	imageList.Images.Add("Assemblies", icon);

	imageList.Images.Add("Diagnostics", Properties.Resources.wrench);

	imageList.Images.Add("Connections", Properties.Resources.Connections);

	icon = new Icon(Properties.Resources.EventLog, new Size(16, 16));
	imageList.Images.Add("EventLogs", icon);

	// "Play" and "Stop" are the service-state keys used by ListServiceInfo and tested by the
	// context menu.
	imageList.Images.Add("Play", Properties.Resources.Play);
	imageList.Images.Add("Stop", Properties.Resources.Stopped);
	imageList.Images.Add("Archive", Properties.Resources.folder);
}

private void ListServiceInfo()
{
	// Cleared first, so a refresh replaces the rows rather than adding to them.
	listViewServices.Items.Clear();
	
	// The name is embedded in a quoted WQL string literal, so backslashes and single quotes are
	// escaped first. A null name becomes an empty string, which matches no service.
	string serviceName = (new digiCentral.Service().ServiceName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
	string query = String.Format("SELECT * FROM Win32_Service WHERE Name = '{0}'", serviceName);
	// The query runs against the root\CIMV2 namespace, where Win32_Service lives.
	ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", query);

	// If the query returns nothing, the list stays empty and both status labels keep their
	// previous text.
	foreach (ManagementObject service in searcher.Get())
	{
		// Columns are filled in designer order: display name, then state, start mode and logon
		// account.
		ListViewItem item = listViewServices.Items.Add((string)service["DisplayName"]);
		item.SubItems.AddRange(new string[] { (string)service["State"], (string)service["StartMode"], (string)service["StartName"] });
		// The Started property is a boolean in WMI, and it decides whether the service is shown as
		// running.
		item.ImageKey = (bool)service["Started"] ? "Play" : "Stop";
		item.Tag = (string)service["Name"];

		// The labels are rewritten for each result, so the last matching service decides their
		// text.
		labelServiceStatus.Text = String.Format(Properties.Resources.ServiceStatus, service["DisplayName"], service["State"]);
		// An empty address means listening on every interface. One local address is shown as it
		// is; several are shown as the first one followed by ",...".
		if (String.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
		{
			string[] iPAddress = GetIPAddresses();
			if (iPAddress.Length == 1)
			{
				labelNetworkStatus.Text = String.Format(Properties.Resources.NetworkStatus, iPAddress[0], digiCentral.Properties.ApplicationSettings.Default.PortNumber);
			}
			else
			{
				labelNetworkStatus.Text = String.Format(Properties.Resources.NetworkStatus, iPAddress[0] + ",...", digiCentral.Properties.ApplicationSettings.Default.PortNumber);
			}
		}
		else
		{
			labelNetworkStatus.Text = String.Format(Properties.Resources.NetworkStatus, digiCentral.Properties.ApplicationSettings.Default.IPAddress, digiCentral.Properties.ApplicationSettings.Default.PortNumber);
		}
	}

	// A width of -1 sizes the name column to its longest display name.
	listViewServices.Columns[0].Width = -1;
}

private void ShowNetworkInfo()
{
	// Runs once from OnLoad, before the user can change anything.
	try
	{
		// While the flag is set, loading values does not enable Save. A setting outside a
		// NumericUpDown's range throws ArgumentOutOfRangeException, reported below, and leaves the
		// later fields unloaded. The finally still clears the flag.
		codeUpdating = true;

		// An empty saved address selects the any-address option. The address list is still filled
		// below, so switching options later has entries to pick from.
		radioIPAny.Checked = String.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress);
		// Called with the saved address, so a specific saved address is preselected in the list.
		LoadIPAddresses(digiCentral.Properties.ApplicationSettings.Default.IPAddress);
		// The port is shown as text and parsed again by Convert.ToInt32 when saving.
		textBoxPortNumber.Text = digiCentral.Properties.ApplicationSettings.Default.PortNumber.ToString();
		numericFirstCommand.Value = digiCentral.Properties.ApplicationSettings.Default.FirstCommandTimeout;
		numericProbeBytes.Value = digiCentral.Properties.ApplicationSettings.Default.ProbeByteLimit;
		LoadInactivityTimeouts(digiCentral.Properties.ApplicationSettings.Default.InactivityTimeout);

		numericAuthenticatePoll.Value = digiCentral.Properties.ApplicationSettings.Default.digiCentralAuthenticationPoll;
		numericAuthenticateTimeout.Value = digiCentral.Properties.ApplicationSettings.Default.digiCentralAuthenticationTimeout;
		numericAuthenticateInactivityTimeout.Value = digiCentral.Properties.ApplicationSettings.Default.digiCentralAuthenticationInactivityTimeout;
	}
	catch (Exception ex)
	{
		ExceptionHelper.ShowException(ex);
	}
	finally
	{
		codeUpdating = false;
	}
}

/// <summary>
/// Gets the list of IP addresses available on this computer.
/// </summary>
/// <returns>A string array of IP addresses.</returns>
private String[] GetIPAddresses()
{
	// Addresses are collected in adapter order, so index 0 in the callers is the first address of
	// the first IP-enabled adapter.
	List<String> ipAddresses = new List<String>();

	// Only adapters with IPEnabled set are queried, so adapters without IP are left out.
	ManagementObjectSearcher searcher =
		new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled = True");

	foreach (ManagementObject objAdapter in searcher.Get())
	{
		// The IPAddress property holds both IPv4 and IPv6 entries for the adapter, and only those
		// two families are kept.
		foreach (String ip in (string[])objAdapter["IPAddress"])
		{
			// TryParse skips entries that are not valid addresses instead of throwing.
			IPAddress ipAddress;
			if (IPAddress.TryParse(ip, out ipAddress))
			{
				if ((ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ||
					(ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6))
				{
					ipAddresses.Add(ip);
				}
			}
		}
	}

	// Returns an empty array when no address qualifies.
	return ipAddresses.ToArray();
}

private void LoadIPAddresses(String selectedIP)
{
	try
	{
		// AddRange appends to the existing items, and this method runs once, from ShowNetworkInfo.
		comboBoxIPAddress.Items.AddRange(GetIPAddresses());
		// FindString matches the start of an item and ignores case, so the first address beginning
		// with the saved text is chosen. With no match index 0 is used. If no addresses were
		// found, that assignment throws ArgumentOutOfRangeException, which the catch reports.
		int index = comboBoxIPAddress.FindString(selectedIP);

		if (index == -1)
		{
			// With no match, the first address is selected, so the list never starts without a
			// selection.
			comboBoxIPAddress.SelectedIndex = 0;
		}
		else
		{
			comboBoxIPAddress.SelectedIndex = index;
		}
	}
	catch (Exception ex)
	{
		ExceptionHelper.ShowException(ex);
	}
}

private void LoadInactivityTimeouts(Int32 value)
{
	// DataSource is set first, then the member names, then SelectedValue, so the saved value is
	// matched against each item's Timeout.
	comboBoxInactivityTimeout.DataSource = new InactivityTimeouts();
	comboBoxInactivityTimeout.DisplayMember = "Description";
	comboBoxInactivityTimeout.ValueMember = "Timeout";
	// The combo lists each Description and saves the Timeout of the selected item.
	comboBoxInactivityTimeout.SelectedValue = value;
}

private void ShowAboutInfo()
{
	// With company "Example" and title "digiCentral", the label reads "Example digiCentral".
	labelProductName.Text = ApplicationInfo.CompanyName + " " + ApplicationInfo.Title;
	labelVersion.Text = String.Format(labelVersion.Text, ApplicationInfo.Version.Major, ApplicationInfo.Version.Minor, ApplicationInfo.Version.Build, ApplicationInfo.Version.Revision);
	labelCopyright.Text = ApplicationInfo.Copyright;
	// Also formats the designer text, filling {0} with the Language resource string.
	labelResourceLanguage.Text = String.Format(labelResourceLanguage.Text, Properties.Resources.Language);
}

private void ShowAssemblyInfo()
{
	// Rows are cleared on every visit to the Assemblies node before both lists are queried again.
	listViewAssembly.Items.Clear();
	listViewAssembly.BeginUpdate();

	// The Hourglass is created after drawing is suspended. EndUpdate runs in finally inside it, so
	// drawing resumes even on failure.
	using (new Hourglass())
	{
		try
		{
			// Get list of used assemblies by reflection
			HashSet<String> assembliesFound = new HashSet<String>();

			// Passing the same set to both queries is what removes duplicates between the local
			// and service lists.
			List<AssemblyInfo> usedAssemblies = GetUsedAssemblyList(System.Reflection.Assembly.GetExecutingAssembly(), assembliesFound);
			foreach (var info in usedAssemblies)
			{
				listViewAssembly.Items.Add(info.Name).SubItems.AddRange(new String[] { info.Version, info.Location });
			}

			// Queried after the local walk, because it relies on the set already holding every
			// local name.
			List<AssemblyInfo> serviceAssemblies = GetServiceAssemblyList(assembliesFound);
			foreach (var info in serviceAssemblies)
			{
				listViewAssembly.Items.Add(info.Name).SubItems.AddRange(new String[] { info.Version, info.Location });
			}

			// Assigning the sorter sorts the items already added, so it is set after both lists
			// are filled.
			listViewAssembly.ListViewItemSorter = new ListViewItemAssemblyInfoComparer();
			// A width of -1 sizes each of the three columns to its widest entry.
			foreach (ColumnHeader header in listViewAssembly.Columns)
			{
				header.Width = -1;
			}
		}
		catch (Exception ex)
		{
			ExceptionHelper.ShowException(ex);
		}
		finally
		{
			listViewAssembly.EndUpdate();
		}
	}
}

/// <summary>
/// Gets the list of used assemblies and sub-assemblies starting to the specified root package.
/// </summary>
/// <param name="root">The assembly to start searching from.</param>
/// <param name="found">The List of found assemblies.</param>
/// <returns>A <c>AssemblyInfo</c> list of used assemblies.</returns>
private List<AssemblyInfo> GetUsedAssemblyList(System.Reflection.Assembly root, HashSet<String> found)
{
	// The walk uses an explicit stack, so it goes depth-first without recursion. The root is level
	// 0, its references level 1, and so on.
	List<AssemblyInfo> assemblyCollection = new List<AssemblyInfo>();
	Stack<AssemblyInfo> stack = new Stack<AssemblyInfo>();
	stack.Push(new AssemblyInfo(root, 0));

	while (stack.Count > 0)
	{
		// Items come off the stack in reverse push order, so the last reference pushed is visited
		// first.
		AssemblyInfo current = stack.Pop();
		// The shared set makes each name appear once even when several assemblies reference it,
		// and it stops the walk from looping on circular references.
		if (!found.Contains(current.Name))
		{
			found.Add(current.Name);
			assemblyCollection.Add(current);

			// Only assemblies whose names start with the application or company name are expanded.
			// Other references are listed, but their own references are not followed.
			if ((current.Name.StartsWith(ApplicationInfo.AssemblyName)) || (current.Name.StartsWith(ApplicationInfo.CompanyName)))
			{
				// Only the names the assembly records as references are read, not assemblies
				// loaded at run time.
				foreach (System.Reflection.AssemblyName referencedName in current.Assembly.GetReferencedAssemblies())
				{
					System.Reflection.Assembly assembly = null;

					try
					{
						// ReflectionOnlyLoad reads metadata without running the assembly's code.
						// An assembly that cannot be found or loaded is skipped rather than ending
						// the whole walk.
						assembly = System.Reflection.Assembly.ReflectionOnlyLoad(referencedName.FullName);
					}
					catch
					{
						// Bad DLL so just skip it
					}

					if (assembly != null)
					{
						// Level is the depth below the root, one more than the referencing
						// assembly.
						stack.Push(new AssemblyInfo(assembly, current.Level + 1));
					}
				}
			}
		}
	}

	// Returned in visit order. The final display order comes from the comparer set in
	// ShowAssemblyInfo.
	return assemblyCollection;
}

/// <summary>
/// Gets the list of used assemblies and sub-assemblies by the Service.
/// </summary>
/// <param name="found">The List of found assemblies.</param>
/// <returns>A <c>AssemblyInfo</c> list of used assemblies.</returns>
private List<AssemblyInfo> GetServiceAssemblyList(HashSet<String> found)
{
	// Its own connection, separate from the other requests, disconnected in finally.
	Client client = new Client();
	List<AssemblyInfo> assemblyCollection = new List<AssemblyInfo>();

	try
	{
		// Connect to the service - using the configured host and port number
		if (String.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
		{
			client.Connect(IPAddress.Loopback, digiCentral.Properties.ApplicationSettings.Default.PortNumber);
		}
		else
		{
			client.Connect(IPAddress.Parse(digiCentral.Properties.ApplicationSettings.Default.IPAddress), digiCentral.Properties.ApplicationSettings.Default.PortNumber);
		}
		// Set after connecting and before the request, like the other listing requests.
		client.RequestTimeout = 30;

		// Send the Show Assemblies command
		client.Send(0xD0, new byte[0]);

		// The service answers in UTF-16 with NUL-separated name, version and location triples,
		// hence the step of three.
		String[] assemblyList = Encoding.Unicode.GetString(client.Received).Split((char)0);

		// If the element count is not a multiple of three, reading i + 1 or i + 2 past the end
		// throws, the catch reports it, and the triples already added are still returned.
		for (int i = 0; i < assemblyList.Length; i += 3)
		{
			// The set already holds the names listed from this process, so an assembly used by
			// both sides is shown once, with the local details.
			if (!found.Contains(assemblyList[i]))
			{
				// Added to the shared set as well, so a name repeated in the reply is shown only
				// once.
				found.Add(assemblyList[i]);
				assemblyCollection.Add(new AssemblyInfo(assemblyList[i], assemblyList[i + 1], assemblyList[i + 2]));
			}
		}
	}
	catch (Exception ex)
	{
		ExceptionHelper.ShowException(ex);
	}
	finally
	{
		client.Disconnect();
	}

	return assemblyCollection;
}

private void ShowConnectionsInfo()
{
	// The toggle handler keeps exactly one button checked, so one of these two branches runs.
	if (toolStripButtonConnectionCount.Checked)
	{
		ShowConnectionCount();
	}
	else if (toolStripButtonConnectionDetails.Checked)
	{
		ShowConnectionDetails();
	}
}

private void ShowConnectionCount()
{
	using (new Hourglass())
	{
		// A new Client per refresh, as in the details listing.
		Client client = new Client();

		listViewConnectionCount.Items.Clear();
		listViewConnectionCount.BeginUpdate();

		try
		{
			// Connect to the service - using the configured host and port number
			if (String.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
			{
				client.Connect(IPAddress.Loopback, digiCentral.Properties.ApplicationSettings.Default.PortNumber);
			}
			else
			{
				client.Connect(IPAddress.Parse(digiCentral.Properties.ApplicationSettings.Default.IPAddress), digiCentral.Properties.ApplicationSettings.Default.PortNumber);
			}
			client.RequestTimeout = 30;

			// Send the Show Devices command
			client.Send(0xDC, new Byte[] { 0x00, 0x01 });

			// Offset of the current count record within the reply.
			int i = 0;

			while (i < client.Received.Length)
			{
				// Count records are a zero-terminated IA5 device type followed by a two-byte
				// count. For type "12" the record is '1','2',0,c1,c2, so j = i + 2, the count is
				// read at j + 1 and the next record starts at j + 3 = i + 5.
				int j = Array.IndexOf(client.Received, Convert.ToByte(0), i);

				// The device type is the text between the record start and its zero terminator.
				string deviceType = ByteArray.ToIA5String(client.Received, i, j - i);
				// Two bytes are read right after the terminator.
				int count = ByteArray.ToUInt16(client.Received, j + 1);

				// GetDeviceName turns the type code into a readable name when it can.
				ListViewItem item = listViewConnectionCount.Items.Add(GetDeviceName(deviceType));
				item.SubItems.AddRange(new String[] { count.ToString() });

				// Skips the terminator and the two count bytes.
				i = j + 3;
			}

			foreach (ColumnHeader ch in listViewConnectionCount.Columns)
			{
				// -2 sizes the column to its header text and -1 to its widest item. Keeping the
				// larger of the two stops either the header or the data from being cut off.
				ch.Width = -2;
				// The header-based width is saved before the column is resized to its widest item.
				int width = ch.Width;
				ch.Width = -1;
				if (ch.Width < width)
				{
					ch.Width = width;
				}
			}
		}
		catch (Exception ex)
		{
			ExceptionHelper.ShowException(ex);
		}
		finally
		{
			client.Disconnect();
			listViewConnectionCount.EndUpdate();
		}
	}
}

private void ShowConnectionDetails()
{
	using (new Hourglass())
	{
		Client client = new Client();

		listViewConnectionDetails.Items.Clear();
		listViewConnectionDetails.BeginUpdate();

		try
		{
			// Connect to the service - using the configured host and port number
			if (String.IsNullOrEmpty(digiCentral.Properties.ApplicationSettings.Default.IPAddress))
			{
				client.Connect(IPAddress.Loopback, digiCentral.Properties.ApplicationSettings.Default.PortNumber);
			}
			else
			{
				client.Connect(IPAddress.Parse(digiCentral.Properties.ApplicationSettings.Default.IPAddress), digiCentral.Properties.ApplicationSettings.Default.PortNumber);
			}
			client.RequestTimeout = 30;

			// Send the Show Connections command
			client.Send(0xDC, new Byte[] { 0x00, 0x00 });

			// Offset of the current connection record.
			int i = 0;

			while (i < client.Received.Length)
			{
				// The status byte indexes this array, so only 0, 1 and 2 are valid. Any other
				// value throws IndexOutOfRangeException, which lands in the catch below and ends
				// the listing.
				string[] status = new String[] { Properties.Resources.StatusDisconnected, Properties.Resources.StatusConnected, Properties.Resources.digiCentralAuthenticate };
				// Each connection record is laid out as byte 0 status index, bytes 1-4 connect
				// time, bytes 5-8 last activity, byte 9 address length, then that many address
				// bytes. An IPv4 entry is therefore 10 + 4 = 14 bytes long and an IPv6 entry 10 +
				// 16 = 26.
				DateTime connectTime = (DateTime)ByteArray.ToTimeReal(client.Received, i + 1);
				DateTime lastActivity = (DateTime)ByteArray.ToTimeReal(client.Received, i + 5);

				// Address length byte, 4 for IPv4 and 16 for IPv6.
				int length = client.Received[i + 9];
				// IPAddress accepts only 4 or 16 bytes. Any other length throws, and the records
				// after it are not shown.
				IPAddress ipAddress = new IPAddress(ByteArray.Subbyte(client.Received, i + 10, length));

				ListViewItem item;

				// Loopback connections are shown with the LocalHost resource text instead of the
				// address.
				if (IPAddress.IsLoopback(ipAddress))
				{
					item = listViewConnectionDetails.Items.Add(Properties.Resources.LocalHost);
				}
				else
				{
					item = listViewConnectionDetails.Items.Add(ipAddress.ToString());
				}
				// The times use the current culture's default DateTime format, and the status text
				// is chosen by the record's first byte.
				item.SubItems.AddRange(new String[] { connectTime.ToString(), lastActivity.ToString(), status[client.Received[i]] });

				// Advance past the fixed 10-byte header plus the variable-length address.
				i += length + 10;
			}

			foreach (ColumnHeader ch in listViewConnectionDetails.Columns)
			{
				ch.Width = -2;
				int width = ch.Width;
				// If the item width is smaller than the header width, the header width is restored
				// on the next line.
				ch.Width = -1;
				if (ch.Width < width)
				{
					ch.Width = width;
				}
			}
		}
		catch (Exception ex)
		{
			ExceptionHelper.ShowException(ex);
		}
		finally
		{
			client.Disconnect();
			listViewConnectionDetails.EndUpdate();
		}
	}
}

private String GetDeviceName(String value)
{
	// A single space and "0" are handled before the numeric lookup. Any other value that is not a
	// number makes Convert.ToInt32 throw FormatException, which the caller's catch reports.
	if (value == " ")
	{
		// A single space stands for an unknown type here.
		return "Unknown";
	}
	else if (value == "0")
	{
		// "0" is shown as Authenticate before any numeric lookup.
		return "Authenticate";
	}
	else if (Enum.IsDefined(typeof(DeviceTypes), Convert.ToInt32(value)))
	{
		// For example "12" is looked up as 12, and if DeviceTypes defines 12 its member name is
		// returned.
		return ((DeviceTypes)Convert.ToInt16(value)).ToString();
	}
	// A numeric code with no DeviceTypes member, such as "99", is shown as the original text.
	return value.ToString();
}

private void ShowEventLogInfo()
{
	// Raised before try and cleared in finally, so filling the log-hours combo does not enable
	// Save.
	codeUpdating = true;

	try
	{
		// The log folder comes from the shared application settings.
		String folder = digiCentral.Properties.ApplicationSettings.Default.LogFolder;

		if (!Directory.Exists(folder))
		{
			// The folder is created up front so the link always opens an existing folder.
			Directory.CreateDirectory(folder);
		}

		// The label shows the path shortened with an ellipsis to fit 20 pixels less than its
		// width. The link data keeps the full path, which is what gets opened.
		linkLabelLogFolder.Text = StringHelper.CompactString(folder, linkLabelLogFolder.Width - 20, linkLabelLogFolder.Font, TextFormatFlags.PathEllipsis);
		// Each call adds another link. This method runs once, from OnLoad.
		linkLabelLogFolder.Links.Add(0, folder.Length, folder);

		// The saved hours value is loaded last, so a failure on the folder skips it and the catch
		// reports it.
		LoadLogHours(digiCentral.Properties.ApplicationSettings.Default.LogHoursPerLog);
	}
	catch (Exception ex)
	{
		ExceptionHelper.ShowException(ex);
	}
	finally
	{
		codeUpdating = false;
	}
}

private void LoadLogHours(Int32 value)
{
	// Uses the same order as LoadInactivityTimeouts: data source, then member names, then selected
	// value.
	comboBoxLogHours.DataSource = new LogHours();
	comboBoxLogHours.DisplayMember = "Description";
	// Duration is the value that the Save handler reads back through SelectedValue and casts to
	// Int32.
	comboBoxLogHours.ValueMember = "Duration";
	// The saved value is matched against each item's Duration, in the same order as the inactivity
	// timeouts.
	comboBoxLogHours.SelectedValue = value;
}

private void SetNodeImages(TreeNodeCollection nodes)
{
	// Children are handled before their parent, so the whole tree gets keys whatever its depth.
	foreach (TreeNode node in nodes)
	{
		if (node.Nodes.Count > 0)
		{
			SetNodeImages(node.Nodes);
		}
		// Image keys are the node names without their four-character prefix, e.g. "nodeEventLogs"
		// uses "EventLogs" and "nodeServices" uses "Services", matching the keys added in
		// InitialiseImageList.
		node.ImageKey = node.Name.Substring("Node".Length);
		// The same key is used when the node is selected, so its icon does not change on
		// selection.
		node.SelectedImageKey = node.ImageKey;
	}
}

/// <summary>
/// Releases unmanaged and - optionally - managed resources
/// </summary>
/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
protected override void Dispose(bool disposing)
{
	// Disposing the container also disposes the image list and the context menu created with it.
	if (disposing && (components != null))
	{
		components.Dispose();
	}
	// The base call disposes the form and the controls it contains.
	base.Dispose(disposing);
}

#region Windows Form Designer generated code
/// <summary>
/// Required method for Designer support - do not modify
/// the contents of this method with the code editor.
/// </summary>
private void InitializeComponent()
{
	System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Services");
	System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Network");
	System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Archive");
	System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Configuration", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3});
	System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Assemblies");
	System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Software", new System.Windows.Forms.TreeNode[] {
            treeNode5});
	System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Connections");
	System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Event Logs");
	System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Diagnostics", new System.Windows.Forms.TreeNode[] {
            treeNode7,
            treeNode8});
	this.components = new System.ComponentModel.Container();
	System.Windows.Forms.ColumnHeader columnHeader1;
	System.Windows.Forms.ColumnHeader columnHeader2;
	System.Windows.Forms.ColumnHeader columnHeader3;
	System.Windows.Forms.ColumnHeader columnHeader4;
	System.Windows.Forms.Label labelPort;
	System.Windows.Forms.Label label4;
	System.Windows.Forms.Label label5;
	System.Windows.Forms.Label label1;
	System.Windows.Forms.Label label2;
	System.Windows.Forms.Label label8;
	System.Windows.Forms.Label label9;
	System.Windows.Forms.Label label10;
	System.Windows.Forms.Label label11;
	System.Windows.Forms.Label label12;
	System.Windows.Forms.Label label13;
	System.Windows.Forms.Label label14;
	System.Windows.Forms.Label label15;
	System.Windows.Forms.Label label16;
	System.Windows.Forms.Label label17;
	System.Windows.Forms.Panel panelAboutLogo;
	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configuration));
	System.Windows.Forms.ColumnHeader columnHeader5;
	System.Windows.Forms.ColumnHeader columnHeader6;
	System.Windows.Forms.ColumnHeader columnHeader7;
	System.Windows.Forms.ToolStrip toolStrip;
	System.Windows.Forms.ToolStripLabel toolStripLabel1;
	System.Windows.Forms.ColumnHeader columnHeader8;
	System.Windows.Forms.ColumnHeader columnHeader9;
	System.Windows.Forms.ColumnHeader columnHeader10;
	System.Windows.Forms.ColumnHeader columnHeader12;
	System.Windows.Forms.ColumnHeader columnHeader13;
	System.Windows.Forms.ColumnHeader columnHeader14;
	System.Windows.Forms.Label label3;
	System.Windows.Forms.Label label7;
	System.Windows.Forms.Label label6;
	System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	System.Windows.Forms.Label label18;
	this.toolStripButtonConnectionCount = new System.Windows.Forms.ToolStripButton();
	this.toolStripButtonConnectionDetails = new System.Windows.Forms.ToolStripButton();
	this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
	this.toolStripTextBoxDisconnect = new System.Windows.Forms.ToolStripTextBox();
	this.toolStripButtonRequestDisconnect = new System.Windows.Forms.ToolStripButton();
	this.buttonFilterList = new System.Windows.Forms.Button();
	this.buttonFilterDelete = new System.Windows.Forms.Button();
	this.buttonFilterAdd = new System.Windows.Forms.Button();
	this.textBoxFilter = new System.Windows.Forms.TextBox();
	this.treeView = new System.Windows.Forms.TreeView();
	this.imageList = new System.Windows.Forms.ImageList(this.components);
	this.labelNetworkStatus = new System.Windows.Forms.Label();
	this.labelServiceStatus = new System.Windows.Forms.Label();
	this.listViewServices = new System.Windows.Forms.ListView();
	this.contextMenuStripServices = new System.Windows.Forms.ContextMenuStrip(this.components);
	this.toolStripMenuItemStart = new System.Windows.Forms.ToolStripMenuItem();
	this.toolStripMenuItemStop = new System.Windows.Forms.ToolStripMenuItem();
	this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
	this.toolStripMenuItemProperties = new System.Windows.Forms.ToolStripMenuItem();
	this.buttonSave = new System.Windows.Forms.Button();
	this.buttonClose = new System.Windows.Forms.Button();
	this.buttonRefresh = new System.Windows.Forms.Button();
	this.tableLayoutPanelNetwork = new System.Windows.Forms.TableLayoutPanel();
	this.textBoxPortNumber = new System.Windows.Forms.TextBox();
	this.comboBoxIPAddress = new System.Windows.Forms.ComboBox();
	this.radioIPAny = new System.Windows.Forms.RadioButton();
	this.radioIPSpecific = new System.Windows.Forms.RadioButton();
	this.comboBoxInactivityTimeout = new System.Windows.Forms.ComboBox();
	this.numericProbeBytes = new System.Windows.Forms.NumericUpDown();
	this.numericFirstCommand = new System.Windows.Forms.NumericUpDown();
	this.numericAuthenticatePoll = new System.Windows.Forms.NumericUpDown();
	this.numericAuthenticateTimeout = new System.Windows.Forms.NumericUpDown();
	this.numericAuthenticateInactivityTimeout = new System.Windows.Forms.NumericUpDown();
	this.tableLayoutPanelAbout = new System.Windows.Forms.TableLayoutPanel();
	this.labelProductName = new System.Windows.Forms.Label();
	this.labelVersion = new System.Windows.Forms.Label();
	this.labelCopyright = new System.Windows.Forms.Label();
	this.labelResourceLanguage = new System.Windows.Forms.Label();
	this.listViewAssembly = new System.Windows.Forms.ListView();
	this.tableLayoutPanelConnections = new System.Windows.Forms.TableLayoutPanel();
	this.listViewConnectionDetails = new System.Windows.Forms.ListView();
	this.listViewConnectionCount = new System.Windows.Forms.ListView();
	this.tableLayoutPanelEventLog = new System.Windows.Forms.TableLayoutPanel();
	this.linkLabelLogFolder = new System.Windows.Forms.LinkLabel();
	this.comboBoxLogHours = new System.Windows.Forms.ComboBox();
	this.listLoggingFilter = new System.Windows.Forms.ListView();
	this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
	columnHeader1 = new System.Windows.Forms.ColumnHeader();
	columnHeader2 = new System.Windows.Forms.ColumnHeader();
	columnHeader3 = new System.Windows.Forms.ColumnHeader();
	columnHeader4 = new System.Windows.Forms.ColumnHeader();
	labelPort = new System.Windows.Forms.Label();
	label4 = new System.Windows.Forms.Label();
	label5 = new System.Windows.Forms.Label();
	label1 = new System.Windows.Forms.Label();
	label2 = new System.Windows.Forms.Label();
	label8 = new System.Windows.Forms.Label();
	label9 = new System.Windows.Forms.Label();
	label10 = new System.Windows.Forms.Label();
	label11 = new System.Windows.Forms.Label();
	label12 = new System.Windows.Forms.Label();
	label13 = new System.Windows.Forms.Label();
	label14 = new System.Windows.Forms.Label();
	label15 = new System.Windows.Forms.Label();
	label16 = new System.Windows.Forms.Label();
	label17 = new System.Windows.Forms.Label();
	panelAboutLogo = new System.Windows.Forms.Panel();
	columnHeader5 = new System.Windows.Forms.ColumnHeader();
	columnHeader6 = new System.Windows.Forms.ColumnHeader();
	columnHeader7 = new System.Windows.Forms.ColumnHeader();
	toolStrip = new System.Windows.Forms.ToolStrip();
	toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
	columnHeader8 = new System.Windows.Forms.ColumnHeader();
	columnHeader9 = new System.Windows.Forms.ColumnHeader();
	columnHeader10 = new System.Windows.Forms.ColumnHeader();
	columnHeader12 = new System.Windows.Forms.ColumnHeader();
	columnHeader13 = new System.Windows.Forms.ColumnHeader();
	columnHeader14 = new System.Windows.Forms.ColumnHeader();
	label3 = new System.Windows.Forms.Label();
	label7 = new System.Windows.Forms.Label();
	label6 = new System.Windows.Forms.Label();
	tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
	label18 = new System.Windows.Forms.Label();
	toolStrip.SuspendLayout();
	tableLayoutPanel1.SuspendLayout();
	this.contextMenuStripServices.SuspendLayout();
	this.tableLayoutPanelNetwork.SuspendLayout();
	((System.ComponentModel.ISupportInitialize)(this.numericProbeBytes)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.numericFirstCommand)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.numericAuthenticatePoll)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.numericAuthenticateTimeout)).BeginInit();
	((System.ComponentModel.ISupportInitialize)(this.numericAuthenticateInactivityTimeout)).BeginInit();
	this.tableLayoutPanelAbout.SuspendLayout();
	this.tableLayoutPanelConnections.SuspendLayout();
	this.tableLayoutPanelEventLog.SuspendLayout();
	this.SuspendLayout();
	// 
	// columnHeader1
	// 
	columnHeader1.Text = "Name";
	columnHeader1.Width = 100;
	// 
	// columnHeader2
	// 
	columnHeader2.Text = "State";
	columnHeader2.Width = 100;
	// 
	// columnHeader3
	// 
	columnHeader3.Text = "Start Mode";
	columnHeader3.Width = 100;
	// 
	// columnHeader4
	// 
	columnHeader4.Text = "Log On As";
	columnHeader4.Width = 100;
	// 
	// labelPort
	// 
	labelPort.AutoSize = true;
	labelPort.Dock = System.Windows.Forms.DockStyle.Fill;
	labelPort.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	labelPort.Location = new System.Drawing.Point(12, 88);
	labelPort.Margin = new System.Windows.Forms.Padding(12, 6, 3, 0);
	labelPort.Name = "labelPort";
	labelPort.Size = new System.Drawing.Size(29, 20);
	labelPort.TabIndex = 4;
	labelPort.Text = "Port:";
	// 
	// label4
	// 
	label4.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(label4, 4);
	label4.Dock = System.Windows.Forms.DockStyle.Fill;
	label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label4.Location = new System.Drawing.Point(3, 19);
	label4.Name = "label4";
	label4.Size = new System.Drawing.Size(488, 13);
	label4.TabIndex = 0;
	label4.Text = "Specify the network interface that digiCentral will accept connections on:";
	// 
	// label5
	// 
	label5.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(label5, 2);
	label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label5.Location = new System.Drawing.Point(3, 118);
	label5.Name = "label5";
	label5.Size = new System.Drawing.Size(118, 13);
	label5.TabIndex = 6;
	label5.Text = "Closing of Connections:";
	// 
	// label1
	// 
	label1.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(label1, 2);
	label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label1.Location = new System.Drawing.Point(12, 189);
	label1.Margin = new System.Windows.Forms.Padding(12, 6, 3, 0);
	label1.Name = "label1";
	label1.Size = new System.Drawing.Size(89, 13);
	label1.TabIndex = 13;
	label1.Text = "Inactivity timeout:";
	// 
	// label2
	// 
	label2.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(label2, 2);
	label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label2.Location = new System.Drawing.Point(12, 136);
	label2.Margin = new System.Windows.Forms.Padding(12, 5, 3, 0);
	label2.Name = "label2";
	label2.Size = new System.Drawing.Size(115, 13);
	label2.TabIndex = 7;
	label2.Text = "First command timeout:";
	// 
	// label8
	// 
	label8.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(label8, 2);
	label8.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label8.Location = new System.Drawing.Point(12, 162);
	label8.Margin = new System.Windows.Forms.Padding(12, 5, 3, 0);
	label8.Name = "label8";
	label8.Size = new System.Drawing.Size(121, 13);
	label8.TabIndex = 10;
	label8.Text = "Maximum unrecognised:";
	// 
	// label9
	// 
	label9.AutoSize = true;
	label9.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label9.Location = new System.Drawing.Point(215, 136);
	label9.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
	label9.Name = "label9";
	label9.Size = new System.Drawing.Size(47, 13);
	label9.TabIndex = 9;
	label9.Text = "seconds";
	// 
	// label10
	// 
	label10.AutoSize = true;
	label10.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label10.Location = new System.Drawing.Point(215, 162);
	label10.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
	label10.Name = "label10";
	label10.Size = new System.Drawing.Size(32, 13);
	label10.TabIndex = 12;
	label10.Text = "bytes";
	// 
	// label11
	// 
	label11.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(label11, 3);
	label11.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label11.Location = new System.Drawing.Point(3, 220);
	label11.Name = "label11";
	label11.Size = new System.Drawing.Size(192, 13);
	label11.TabIndex = 15;
	label11.Text = "digiCentral Authentication Connections:";
	// 
	// label12
	// 
	label12.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(label12, 2);
	label12.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label12.Location = new System.Drawing.Point(12, 238);
	label12.Margin = new System.Windows.Forms.Padding(12, 5, 3, 0);
	label12.Name = "label12";
	label12.Size = new System.Drawing.Size(79, 13);
	label12.TabIndex = 16;
	label12.Text = "Keep alive poll:";
	// 
	// label13
	// 
	label13.AutoSize = true;
	label13.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label13.Location = new System.Drawing.Point(215, 238);
	label13.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
	label13.Name = "label13";
	label13.Size = new System.Drawing.Size(47, 13);
	label13.TabIndex = 18;
	label13.Text = "seconds";
	// 
	// label14
	// 
	label14.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(label14, 2);
	label14.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label14.Location = new System.Drawing.Point(12, 264);
	label14.Margin = new System.Windows.Forms.Padding(12, 5, 3, 0);
	label14.Name = "label14";
	label14.Size = new System.Drawing.Size(94, 13);
	label14.TabIndex = 19;
	label14.Text = "Command timeout:";
	// 
	// label15
	// 
	label15.AutoSize = true;
	label15.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label15.Location = new System.Drawing.Point(215, 264);
	label15.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
	label15.Name = "label15";
	label15.Size = new System.Drawing.Size(47, 13);
	label15.TabIndex = 21;
	label15.Text = "seconds";
	// 
	// label16
	// 
	label16.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(label16, 2);
	label16.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label16.Location = new System.Drawing.Point(12, 290);
	label16.Margin = new System.Windows.Forms.Padding(12, 5, 3, 0);
	label16.Name = "label16";
	label16.Size = new System.Drawing.Size(89, 13);
	label16.TabIndex = 22;
	label16.Text = "Inactivity timeout:";
	// 
	// label17
	// 
	label17.AutoSize = true;
	label17.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	label17.Location = new System.Drawing.Point(215, 290);
	label17.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
	label17.Name = "label17";
	label17.Size = new System.Drawing.Size(47, 13);
	label17.TabIndex = 24;
	label17.Text = "seconds";
	// 
	// panelAboutLogo
	// 
	panelAboutLogo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelAboutLogo.BackgroundImage")));
	panelAboutLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
	this.tableLayoutPanelAbout.SetColumnSpan(panelAboutLogo, 2);
	panelAboutLogo.Dock = System.Windows.Forms.DockStyle.Fill;
	panelAboutLogo.Location = new System.Drawing.Point(30, 80);
	panelAboutLogo.Margin = new System.Windows.Forms.Padding(30, 0, 0, 0);
	panelAboutLogo.Name = "panelAboutLogo";
	panelAboutLogo.Size = new System.Drawing.Size(464, 91);
	panelAboutLogo.TabIndex = 4;
	// 
	// columnHeader5
	// 
	columnHeader5.Text = "Name";
	// 
	// columnHeader6
	// 
	columnHeader6.Text = "Version";
	// 
	// columnHeader7
	// 
	columnHeader7.Text = "Location";
	// 
	// toolStrip
	// 
	toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
	toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripLabel1,
            this.toolStripButtonConnectionCount,
            this.toolStripButtonConnectionDetails,
            this.toolStripSeparator2,
            this.toolStripTextBoxDisconnect,
            this.toolStripButtonRequestDisconnect});
	toolStrip.Location = new System.Drawing.Point(0, 0);
	toolStrip.Name = "toolStrip";
	toolStrip.Size = new System.Drawing.Size(494, 25);
	toolStrip.TabIndex = 0;
	// 
	// toolStripLabel1
	// 
	toolStripLabel1.Name = "toolStripLabel1";
	toolStripLabel1.Size = new System.Drawing.Size(72, 22);
	toolStripLabel1.Text = "Connection:";
	// 
	// toolStripButtonConnectionCount
	// 
	this.toolStripButtonConnectionCount.Checked = true;
	this.toolStripButtonConnectionCount.CheckOnClick = true;
	this.toolStripButtonConnectionCount.CheckState = System.Windows.Forms.CheckState.Checked;
	this.toolStripButtonConnectionCount.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
	this.toolStripButtonConnectionCount.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonConnectionCount.Image")));
	this.toolStripButtonConnectionCount.ImageTransparentColor = System.Drawing.Color.Magenta;
	this.toolStripButtonConnectionCount.Name = "toolStripButtonConnectionCount";
	this.toolStripButtonConnectionCount.Size = new System.Drawing.Size(44, 22);
	this.toolStripButtonConnectionCount.Text = "Count";
	this.toolStripButtonConnectionCount.CheckedChanged += new System.EventHandler(this.toolStripButtonConnection_CheckedChanged);
	// 
	// toolStripButtonConnectionDetails
	// 
	this.toolStripButtonConnectionDetails.CheckOnClick = true;
	this.toolStripButtonConnectionDetails.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
	this.toolStripButtonConnectionDetails.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonConnectionDetails.Image")));
	this.toolStripButtonConnectionDetails.ImageTransparentColor = System.Drawing.Color.Magenta;
	this.toolStripButtonConnectionDetails.Name = "toolStripButtonConnectionDetails";
	this.toolStripButtonConnectionDetails.Size = new System.Drawing.Size(46, 22);
	this.toolStripButtonConnectionDetails.Text = "Details";
	this.toolStripButtonConnectionDetails.CheckedChanged += new System.EventHandler(this.toolStripButtonConnection_CheckedChanged);
	// 
	// toolStripSeparator2
	// 
	this.toolStripSeparator2.Name = "toolStripSeparator2";
	this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
	// 
	// toolStripTextBoxDisconnect
	// 
	this.toolStripTextBoxDisconnect.Font = new System.Drawing.Font("Segoe UI", 9F);
	this.toolStripTextBoxDisconnect.Name = "toolStripTextBoxDisconnect";
	this.toolStripTextBoxDisconnect.Size = new System.Drawing.Size(100, 25);
	// 
	// toolStripButtonRequestDisconnect
	// 
	this.toolStripButtonRequestDisconnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
	this.toolStripButtonRequestDisconnect.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonRequestDisconnect.Image")));
	this.toolStripButtonRequestDisconnect.ImageTransparentColor = System.Drawing.Color.Magenta;
	this.toolStripButtonRequestDisconnect.Name = "toolStripButtonRequestDisconnect";
	this.toolStripButtonRequestDisconnect.Size = new System.Drawing.Size(114, 22);
	this.toolStripButtonRequestDisconnect.Text = "Request disconnect";
	this.toolStripButtonRequestDisconnect.Click += new System.EventHandler(this.toolStripButtonRequestDisconnect_Click);
	// 
	// columnHeader8
	// 
	columnHeader8.Text = "IP Address";
	columnHeader8.Width = 100;
	// 
	// columnHeader9
	// 
	columnHeader9.Text = "Connected At";
	columnHeader9.Width = 100;
	// 
	// columnHeader10
	// 
	columnHeader10.Text = "Last Activity";
	columnHeader10.Width = 100;
	// 
	// columnHeader12
	// 
	columnHeader12.Text = "Status";
	columnHeader12.Width = 100;
	// 
	// columnHeader13
	// 
	columnHeader13.Text = "Device Type";
	columnHeader13.Width = 100;
	// 
	// columnHeader14
	// 
	columnHeader14.Text = "Count";
	columnHeader14.Width = 100;
	// 
	// label3
	// 
	label3.AutoSize = true;
	this.tableLayoutPanelEventLog.SetColumnSpan(label3, 3);
	label3.Location = new System.Drawing.Point(3, 19);
	label3.Name = "label3";
	label3.Size = new System.Drawing.Size(300, 13);
	label3.TabIndex = 0;
	label3.Text = "The event logs for digiCentral are stored in the following folder:";
	// 
	// label7
	// 
	label7.AutoSize = true;
	this.tableLayoutPanelEventLog.SetColumnSpan(label7, 3);
	label7.Location = new System.Drawing.Point(3, 55);
	label7.Name = "label7";
	label7.Size = new System.Drawing.Size(251, 13);
	label7.TabIndex = 7;
	label7.Text = "The files will only hold a set number of hours of logs.";
	// 
	// label6
	// 
	label6.AutoSize = true;
	this.tableLayoutPanelEventLog.SetColumnSpan(label6, 3);
	label6.Location = new System.Drawing.Point(3, 105);
	label6.Name = "label6";
	label6.Size = new System.Drawing.Size(402, 13);
	label6.TabIndex = 9;
	label6.Text = "The log will only show data sent and received for devices matching the below filt" +
    "ers:";
	// 
	// tableLayoutPanel1
	// 
	tableLayoutPanel1.ColumnCount = 7;
	this.tableLayoutPanelEventLog.SetColumnSpan(tableLayoutPanel1, 2);
	tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
	tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	tableLayoutPanel1.Controls.Add(this.buttonFilterList, 0, 0);
	tableLayoutPanel1.Controls.Add(this.buttonFilterDelete, 2, 0);
	tableLayoutPanel1.Controls.Add(this.buttonFilterAdd, 5, 0);
	tableLayoutPanel1.Controls.Add(label18, 3, 0);
	tableLayoutPanel1.Controls.Add(this.textBoxFilter, 4, 0);
	tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
	tableLayoutPanel1.Location = new System.Drawing.Point(20, 274);
	tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
	tableLayoutPanel1.Name = "tableLayoutPanel1";
	tableLayoutPanel1.RowCount = 1;
	tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
	tableLayoutPanel1.Size = new System.Drawing.Size(474, 30);
	tableLayoutPanel1.TabIndex = 11;
	// 
	// buttonFilterList
	// 
	this.buttonFilterList.Location = new System.Drawing.Point(3, 3);
	this.buttonFilterList.Name = "buttonFilterList";
	this.buttonFilterList.Size = new System.Drawing.Size(75, 23);
	this.buttonFilterList.TabIndex = 0;
	this.buttonFilterList.Text = "Refresh list";
	this.buttonFilterList.UseVisualStyleBackColor = true;
	this.buttonFilterList.Click += new System.EventHandler(this.buttonFilterList_Click);
	// 
	// buttonFilterDelete
	// 
	this.buttonFilterDelete.Enabled = false;
	this.buttonFilterDelete.Location = new System.Drawing.Point(104, 3);
	this.buttonFilterDelete.Name = "buttonFilterDelete";
	this.buttonFilterDelete.Size = new System.Drawing.Size(75, 23);
	this.buttonFilterDelete.TabIndex = 1;
	this.buttonFilterDelete.Text = "Delete";
	this.buttonFilterDelete.UseVisualStyleBackColor = true;
	this.buttonFilterDelete.Click += new System.EventHandler(this.buttonFilterDelete_Click);
	// 
	// buttonFilterAdd
	// 
	this.buttonFilterAdd.Location = new System.Drawing.Point(327, 3);
	this.buttonFilterAdd.Name = "buttonFilterAdd";
	this.buttonFilterAdd.Size = new System.Drawing.Size(75, 23);
	this.buttonFilterAdd.TabIndex = 2;
	this.buttonFilterAdd.Text = "Add";
	this.buttonFilterAdd.UseVisualStyleBackColor = true;
	this.buttonFilterAdd.Click += new System.EventHandler(this.buttonFilterAdd_Click);
	// 
	// label18
	// 
	label18.AutoSize = true;
	label18.Location = new System.Drawing.Point(185, 7);
	label18.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
	label18.Name = "label18";
	label18.Size = new System.Drawing.Size(54, 13);
	label18.TabIndex = 3;
	label18.Text = "New item:";
	// 
	// textBoxFilter
	// 
	this.textBoxFilter.Location = new System.Drawing.Point(245, 4);
	this.textBoxFilter.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
	this.textBoxFilter.Name = "textBoxFilter";
	this.textBoxFilter.Size = new System.Drawing.Size(76, 20);
	this.textBoxFilter.TabIndex = 4;
	// 
	// treeView
	// 
	this.treeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
	this.treeView.HideSelection = false;
	this.treeView.ImageIndex = 0;
	this.treeView.ImageList = this.imageList;
	this.treeView.Location = new System.Drawing.Point(6, 6);
	this.treeView.Name = "treeView";
	treeNode1.Name = "nodeServices";
	treeNode1.Text = "Services";
	treeNode2.Name = "nodeNetwork";
	treeNode2.Text = "Network";
	treeNode3.Name = "nodeArchive";
	treeNode3.Text = "Archive";
	treeNode4.Name = "nodeRoot";
	treeNode4.Text = "Configuration";
	treeNode5.Name = "nodeAssemblies";
	treeNode5.Text = "Assemblies";
	treeNode6.Name = "nodeSoftware";
	treeNode6.Text = "Software";
	treeNode7.Name = "nodeConnections";
	treeNode7.Text = "Connections";
	treeNode8.Name = "nodeEventLogs";
	treeNode8.Text = "Event Logs";
	treeNode9.Name = "nodeDiagnostics";
	treeNode9.Text = "Diagnostics";
	this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode4,
            treeNode6,
            treeNode9});
	this.treeView.SelectedImageIndex = 0;
	this.treeView.ShowRootLines = false;
	this.treeView.Size = new System.Drawing.Size(289, 359);
	this.treeView.TabIndex = 0;
	this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
	// 
	// imageList
	// 
	this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
	this.imageList.ImageSize = new System.Drawing.Size(16, 16);
	this.imageList.TransparentColor = System.Drawing.Color.Transparent;
	// 
	// labelNetworkStatus
	// 
	this.labelNetworkStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
	this.labelNetworkStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	this.labelNetworkStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	this.labelNetworkStatus.Location = new System.Drawing.Point(6, 391);
	this.labelNetworkStatus.Name = "labelNetworkStatus";
	this.labelNetworkStatus.Size = new System.Drawing.Size(289, 13);
	this.labelNetworkStatus.TabIndex = 6;
	// 
	// labelServiceStatus
	// 
	this.labelServiceStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
	this.labelServiceStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	this.labelServiceStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	this.labelServiceStatus.Location = new System.Drawing.Point(6, 376);
	this.labelServiceStatus.Name = "labelServiceStatus";
	this.labelServiceStatus.Size = new System.Drawing.Size(289, 13);
	this.labelServiceStatus.TabIndex = 5;
	// 
	// listViewServices
	// 
	this.listViewServices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.listViewServices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader2,
            columnHeader3,
            columnHeader4});
	this.listViewServices.ContextMenuStrip = this.contextMenuStripServices;
	this.listViewServices.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
	this.listViewServices.HideSelection = false;
	this.listViewServices.Location = new System.Drawing.Point(301, 6);
	this.listViewServices.Name = "listViewServices";
	this.listViewServices.Size = new System.Drawing.Size(494, 359);
	this.listViewServices.SmallImageList = this.imageList;
	this.listViewServices.TabIndex = 1;
	this.listViewServices.UseCompatibleStateImageBehavior = false;
	this.listViewServices.View = System.Windows.Forms.View.Details;
	this.listViewServices.DoubleClick += new System.EventHandler(this.listViewServices_DoubleClick);
	// 
	// contextMenuStripServices
	// 
	this.contextMenuStripServices.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemStart,
            this.toolStripMenuItemStop,
            this.toolStripSeparator1,
            this.toolStripMenuItemProperties});
	this.contextMenuStripServices.Name = "contextMenuStripServices";
	this.contextMenuStripServices.ShowImageMargin = false;
	this.contextMenuStripServices.ShowItemToolTips = false;
	this.contextMenuStripServices.Size = new System.Drawing.Size(103, 76);
	this.contextMenuStripServices.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripServices_Opening);
	// 
	// toolStripMenuItemStart
	// 
	this.toolStripMenuItemStart.Name = "toolStripMenuItemStart";
	this.toolStripMenuItemStart.Size = new System.Drawing.Size(102, 22);
	this.toolStripMenuItemStart.Text = "Start";
	this.toolStripMenuItemStart.Click += new System.EventHandler(this.toolStripMenuItemServices_Click);
	// 
	// toolStripMenuItemStop
	// 
	this.toolStripMenuItemStop.Name = "toolStripMenuItemStop";
	this.toolStripMenuItemStop.Size = new System.Drawing.Size(102, 22);
	this.toolStripMenuItemStop.Text = "Stop";
	this.toolStripMenuItemStop.Click += new System.EventHandler(this.toolStripMenuItemServices_Click);
	// 
	// toolStripSeparator1
	// 
	this.toolStripSeparator1.Name = "toolStripSeparator1";
	this.toolStripSeparator1.Size = new System.Drawing.Size(99, 6);
	// 
	// toolStripMenuItemProperties
	// 
	this.toolStripMenuItemProperties.Name = "toolStripMenuItemProperties";
	this.toolStripMenuItemProperties.Size = new System.Drawing.Size(102, 22);
	this.toolStripMenuItemProperties.Text = "Properties";
	this.toolStripMenuItemProperties.Click += new System.EventHandler(this.toolStripMenuItemServices_Click);
	// 
	// buttonSave
	// 
	this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	this.buttonSave.Enabled = false;
	this.buttonSave.Location = new System.Drawing.Point(639, 378);
	this.buttonSave.Name = "buttonSave";
	this.buttonSave.Size = new System.Drawing.Size(75, 23);
	this.buttonSave.TabIndex = 2;
	this.buttonSave.Text = "Save";
	this.buttonSave.UseVisualStyleBackColor = true;
	this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
	// 
	// buttonClose
	// 
	this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	this.buttonClose.Location = new System.Drawing.Point(720, 378);
	this.buttonClose.Name = "buttonClose";
	this.buttonClose.Size = new System.Drawing.Size(75, 23);
	this.buttonClose.TabIndex = 3;
	this.buttonClose.Text = "Close";
	this.buttonClose.UseVisualStyleBackColor = true;
	this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
	// 
	// buttonRefresh
	// 
	this.buttonRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
	this.buttonRefresh.Location = new System.Drawing.Point(301, 378);
	this.buttonRefresh.Name = "buttonRefresh";
	this.buttonRefresh.Size = new System.Drawing.Size(75, 23);
	this.buttonRefresh.TabIndex = 4;
	this.buttonRefresh.Text = "Refresh";
	this.buttonRefresh.UseVisualStyleBackColor = true;
	this.buttonRefresh.Visible = false;
	this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
	// 
	// tableLayoutPanelNetwork
	// 
	this.tableLayoutPanelNetwork.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.tableLayoutPanelNetwork.ColumnCount = 4;
	this.tableLayoutPanelNetwork.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelNetwork.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
	this.tableLayoutPanelNetwork.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
	this.tableLayoutPanelNetwork.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	this.tableLayoutPanelNetwork.Controls.Add(this.textBoxPortNumber, 1, 4);
	this.tableLayoutPanelNetwork.Controls.Add(labelPort, 0, 4);
	this.tableLayoutPanelNetwork.Controls.Add(label4, 0, 1);
	this.tableLayoutPanelNetwork.Controls.Add(this.comboBoxIPAddress, 2, 3);
	this.tableLayoutPanelNetwork.Controls.Add(this.radioIPAny, 0, 2);
	this.tableLayoutPanelNetwork.Controls.Add(this.radioIPSpecific, 0, 3);
	this.tableLayoutPanelNetwork.Controls.Add(label5, 0, 6);
	this.tableLayoutPanelNetwork.Controls.Add(this.comboBoxInactivityTimeout, 2, 9);
	this.tableLayoutPanelNetwork.Controls.Add(label1, 0, 9);
	this.tableLayoutPanelNetwork.Controls.Add(label2, 0, 7);
	this.tableLayoutPanelNetwork.Controls.Add(label8, 0, 8);
	this.tableLayoutPanelNetwork.Controls.Add(this.numericProbeBytes, 2, 8);
	this.tableLayoutPanelNetwork.Controls.Add(this.numericFirstCommand, 2, 7);
	this.tableLayoutPanelNetwork.Controls.Add(label9, 3, 7);
	this.tableLayoutPanelNetwork.Controls.Add(label10, 3, 8);
	this.tableLayoutPanelNetwork.Controls.Add(label11, 0, 11);
	this.tableLayoutPanelNetwork.Controls.Add(label12, 0, 12);
	this.tableLayoutPanelNetwork.Controls.Add(this.numericAuthenticatePoll, 2, 12);
	this.tableLayoutPanelNetwork.Controls.Add(label13, 3, 12);
	this.tableLayoutPanelNetwork.Controls.Add(label14, 0, 13);
	this.tableLayoutPanelNetwork.Controls.Add(this.numericAuthenticateTimeout, 2, 13);
	this.tableLayoutPanelNetwork.Controls.Add(label15, 3, 13);
	this.tableLayoutPanelNetwork.Controls.Add(label16, 0, 14);
	this.tableLayoutPanelNetwork.Controls.Add(this.numericAuthenticateInactivityTimeout, 2, 14);
	this.tableLayoutPanelNetwork.Controls.Add(label17, 3, 14);
	this.tableLayoutPanelNetwork.Location = new System.Drawing.Point(301, 6);
	this.tableLayoutPanelNetwork.Name = "tableLayoutPanelNetwork";
	this.tableLayoutPanelNetwork.RowCount = 16;
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 19F));
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelNetwork.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
	this.tableLayoutPanelNetwork.Size = new System.Drawing.Size(494, 357);
	this.tableLayoutPanelNetwork.TabIndex = 1;
	this.tableLayoutPanelNetwork.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tableLayoutPanelNetwork_CellPaint);
	// 
	// textBoxPortNumber
	// 
	this.textBoxPortNumber.Location = new System.Drawing.Point(47, 85);
	this.textBoxPortNumber.Name = "textBoxPortNumber";
	this.textBoxPortNumber.Size = new System.Drawing.Size(38, 20);
	this.textBoxPortNumber.TabIndex = 5;
	this.textBoxPortNumber.Text = "88888";
	// 
	// comboBoxIPAddress
	// 
	this.tableLayoutPanelNetwork.SetColumnSpan(this.comboBoxIPAddress, 2);
	this.comboBoxIPAddress.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
	this.comboBoxIPAddress.FormattingEnabled = true;
	this.comboBoxIPAddress.Location = new System.Drawing.Point(155, 58);
	this.comboBoxIPAddress.Name = "comboBoxIPAddress";
	this.comboBoxIPAddress.Size = new System.Drawing.Size(143, 21);
	this.comboBoxIPAddress.TabIndex = 3;
	// 
	// radioIPAny
	// 
	this.radioIPAny.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(this.radioIPAny, 2);
	this.radioIPAny.Dock = System.Windows.Forms.DockStyle.Fill;
	this.radioIPAny.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	this.radioIPAny.Location = new System.Drawing.Point(12, 35);
	this.radioIPAny.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
	this.radioIPAny.Name = "radioIPAny";
	this.radioIPAny.Size = new System.Drawing.Size(137, 17);
	this.radioIPAny.TabIndex = 1;
	this.radioIPAny.Text = "Any IP Address";
	this.radioIPAny.UseVisualStyleBackColor = true;
	this.radioIPAny.CheckedChanged += new System.EventHandler(this.radioIP_CheckedChanged);
	// 
	// radioIPSpecific
	// 
	this.radioIPSpecific.AutoSize = true;
	this.tableLayoutPanelNetwork.SetColumnSpan(this.radioIPSpecific, 2);
	this.radioIPSpecific.Dock = System.Windows.Forms.DockStyle.Fill;
	this.radioIPSpecific.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	this.radioIPSpecific.Location = new System.Drawing.Point(12, 58);
	this.radioIPSpecific.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
	this.radioIPSpecific.Name = "radioIPSpecific";
	this.radioIPSpecific.Size = new System.Drawing.Size(137, 21);
	this.radioIPSpecific.TabIndex = 2;
	this.radioIPSpecific.Text = "Use specific IP Address";
	this.radioIPSpecific.UseVisualStyleBackColor = true;
	this.radioIPSpecific.CheckedChanged += new System.EventHandler(this.radioIP_CheckedChanged);
	// 
	// comboBoxInactivityTimeout
	// 
	this.tableLayoutPanelNetwork.SetColumnSpan(this.comboBoxInactivityTimeout, 2);
	this.comboBoxInactivityTimeout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
	this.comboBoxInactivityTimeout.FormattingEnabled = true;
	this.comboBoxInactivityTimeout.Location = new System.Drawing.Point(155, 186);
	this.comboBoxInactivityTimeout.Name = "comboBoxInactivityTimeout";
	this.comboBoxInactivityTimeout.Size = new System.Drawing.Size(143, 21);
	this.comboBoxInactivityTimeout.TabIndex = 14;
	// 
	// numericProbeBytes
	// 
	this.numericProbeBytes.Location = new System.Drawing.Point(155, 160);
	this.numericProbeBytes.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
	this.numericProbeBytes.Name = "numericProbeBytes";
	this.numericProbeBytes.Size = new System.Drawing.Size(54, 20);
	this.numericProbeBytes.TabIndex = 11;
	this.numericProbeBytes.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	this.numericProbeBytes.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
	// 
	// numericFirstCommand
	// 
	this.numericFirstCommand.Location = new System.Drawing.Point(155, 134);
	this.numericFirstCommand.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
	this.numericFirstCommand.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
	this.numericFirstCommand.Name = "numericFirstCommand";
	this.numericFirstCommand.Size = new System.Drawing.Size(54, 20);
	this.numericFirstCommand.TabIndex = 8;
	this.numericFirstCommand.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	this.numericFirstCommand.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
	// 
	// numericAuthenticatePoll
	// 
	this.numericAuthenticatePoll.Location = new System.Drawing.Point(155, 236);
	this.numericAuthenticatePoll.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
	this.numericAuthenticatePoll.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
	this.numericAuthenticatePoll.Name = "numericAuthenticatePoll";
	this.numericAuthenticatePoll.Size = new System.Drawing.Size(54, 20);
	this.numericAuthenticatePoll.TabIndex = 17;
	this.numericAuthenticatePoll.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	this.numericAuthenticatePoll.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
	// 
	// numericAuthenticateTimeout
	// 
	this.numericAuthenticateTimeout.Location = new System.Drawing.Point(155, 262);
	this.numericAuthenticateTimeout.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
	this.numericAuthenticateTimeout.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
	this.numericAuthenticateTimeout.Name = "numericAuthenticateTimeout";
	this.numericAuthenticateTimeout.Size = new System.Drawing.Size(54, 20);
	this.numericAuthenticateTimeout.TabIndex = 20;
	this.numericAuthenticateTimeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	this.numericAuthenticateTimeout.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
	// 
	// numericAuthenticateInactivityTimeout
	// 
	this.numericAuthenticateInactivityTimeout.Location = new System.Drawing.Point(155, 288);
	this.numericAuthenticateInactivityTimeout.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
	this.numericAuthenticateInactivityTimeout.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
	this.numericAuthenticateInactivityTimeout.Name = "numericAuthenticateInactivityTimeout";
	this.numericAuthenticateInactivityTimeout.Size = new System.Drawing.Size(54, 20);
	this.numericAuthenticateInactivityTimeout.TabIndex = 23;
	this.numericAuthenticateInactivityTimeout.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
	this.numericAuthenticateInactivityTimeout.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
	// 
	// tableLayoutPanelAbout
	// 
	this.tableLayoutPanelAbout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.tableLayoutPanelAbout.BackColor = System.Drawing.Color.White;
	this.tableLayoutPanelAbout.ColumnCount = 2;
	this.tableLayoutPanelAbout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 163F));
	this.tableLayoutPanelAbout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	this.tableLayoutPanelAbout.Controls.Add(this.labelProductName, 1, 0);
	this.tableLayoutPanelAbout.Controls.Add(this.labelVersion, 1, 1);
	this.tableLayoutPanelAbout.Controls.Add(this.labelCopyright, 1, 2);
	this.tableLayoutPanelAbout.Controls.Add(this.labelResourceLanguage, 1, 4);
	this.tableLayoutPanelAbout.Controls.Add(panelAboutLogo, 0, 3);
	this.tableLayoutPanelAbout.Location = new System.Drawing.Point(301, 6);
	this.tableLayoutPanelAbout.Margin = new System.Windows.Forms.Padding(0);
	this.tableLayoutPanelAbout.Name = "tableLayoutPanelAbout";
	this.tableLayoutPanelAbout.RowCount = 5;
	this.tableLayoutPanelAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
	this.tableLayoutPanelAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
	this.tableLayoutPanelAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
	this.tableLayoutPanelAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 91F));
	this.tableLayoutPanelAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
	this.tableLayoutPanelAbout.Size = new System.Drawing.Size(494, 359);
	this.tableLayoutPanelAbout.TabIndex = 1;
	// 
	// labelProductName
	// 
	this.labelProductName.Dock = System.Windows.Forms.DockStyle.Fill;
	this.labelProductName.ForeColor = System.Drawing.Color.Black;
	this.labelProductName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	this.labelProductName.Location = new System.Drawing.Point(169, 10);
	this.labelProductName.Margin = new System.Windows.Forms.Padding(6, 10, 3, 0);
	this.labelProductName.MaximumSize = new System.Drawing.Size(0, 17);
	this.labelProductName.Name = "labelProductName";
	this.labelProductName.Size = new System.Drawing.Size(322, 17);
	this.labelProductName.TabIndex = 0;
	this.labelProductName.Text = "Product Name";
	// 
	// labelVersion
	// 
	this.labelVersion.Dock = System.Windows.Forms.DockStyle.Fill;
	this.labelVersion.ForeColor = System.Drawing.Color.Black;
	this.labelVersion.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	this.labelVersion.Location = new System.Drawing.Point(169, 30);
	this.labelVersion.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
	this.labelVersion.MaximumSize = new System.Drawing.Size(0, 17);
	this.labelVersion.Name = "labelVersion";
	this.labelVersion.Size = new System.Drawing.Size(322, 17);
	this.labelVersion.TabIndex = 1;
	this.labelVersion.Text = "Version {0}.{1:00}.{2}.{3}";
	this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	// 
	// labelCopyright
	// 
	this.labelCopyright.Dock = System.Windows.Forms.DockStyle.Fill;
	this.labelCopyright.ForeColor = System.Drawing.Color.Black;
	this.labelCopyright.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	this.labelCopyright.Location = new System.Drawing.Point(169, 50);
	this.labelCopyright.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
	this.labelCopyright.MaximumSize = new System.Drawing.Size(0, 17);
	this.labelCopyright.Name = "labelCopyright";
	this.labelCopyright.Size = new System.Drawing.Size(322, 17);
	this.labelCopyright.TabIndex = 2;
	this.labelCopyright.Text = "Copyright";
	this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	// 
	// labelResourceLanguage
	// 
	this.labelResourceLanguage.AutoSize = true;
	this.labelResourceLanguage.BackColor = System.Drawing.Color.Transparent;
	this.labelResourceLanguage.Dock = System.Windows.Forms.DockStyle.Fill;
	this.labelResourceLanguage.ForeColor = System.Drawing.Color.Black;
	this.labelResourceLanguage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
	this.labelResourceLanguage.Location = new System.Drawing.Point(169, 171);
	this.labelResourceLanguage.Margin = new System.Windows.Forms.Padding(6, 0, 3, 0);
	this.labelResourceLanguage.Name = "labelResourceLanguage";
	this.labelResourceLanguage.Size = new System.Drawing.Size(322, 188);
	this.labelResourceLanguage.TabIndex = 3;
	this.labelResourceLanguage.Text = "Resource Language {0}";
	// 
	// listViewAssembly
	// 
	this.listViewAssembly.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.listViewAssembly.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader5,
            columnHeader6,
            columnHeader7});
	this.listViewAssembly.HideSelection = false;
	this.listViewAssembly.Location = new System.Drawing.Point(301, 6);
	this.listViewAssembly.Name = "listViewAssembly";
	this.listViewAssembly.Size = new System.Drawing.Size(494, 359);
	this.listViewAssembly.TabIndex = 1;
	this.listViewAssembly.UseCompatibleStateImageBehavior = false;
	this.listViewAssembly.View = System.Windows.Forms.View.Details;
	// 
	// tableLayoutPanelConnections
	// 
	this.tableLayoutPanelConnections.ColumnCount = 1;
	this.tableLayoutPanelConnections.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	this.tableLayoutPanelConnections.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
	this.tableLayoutPanelConnections.Controls.Add(toolStrip, 0, 0);
	this.tableLayoutPanelConnections.Controls.Add(this.listViewConnectionDetails, 0, 1);
	this.tableLayoutPanelConnections.Controls.Add(this.listViewConnectionCount, 0, 2);
	this.tableLayoutPanelConnections.Location = new System.Drawing.Point(301, 6);
	this.tableLayoutPanelConnections.Name = "tableLayoutPanelConnections";
	this.tableLayoutPanelConnections.RowCount = 3;
	this.tableLayoutPanelConnections.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelConnections.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
	this.tableLayoutPanelConnections.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
	this.tableLayoutPanelConnections.Size = new System.Drawing.Size(494, 359);
	this.tableLayoutPanelConnections.TabIndex = 1;
	// 
	// listViewConnectionDetails
	// 
	this.listViewConnectionDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader8,
            columnHeader9,
            columnHeader10,
            columnHeader12});
	this.listViewConnectionDetails.Dock = System.Windows.Forms.DockStyle.Fill;
	this.listViewConnectionDetails.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
	this.listViewConnectionDetails.HideSelection = false;
	this.listViewConnectionDetails.Location = new System.Drawing.Point(0, 25);
	this.listViewConnectionDetails.Margin = new System.Windows.Forms.Padding(0);
	this.listViewConnectionDetails.Name = "listViewConnectionDetails";
	this.listViewConnectionDetails.Size = new System.Drawing.Size(494, 167);
	this.listViewConnectionDetails.TabIndex = 1;
	this.listViewConnectionDetails.UseCompatibleStateImageBehavior = false;
	this.listViewConnectionDetails.View = System.Windows.Forms.View.Details;
	// 
	// listViewConnectionCount
	// 
	this.listViewConnectionCount.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader13,
            columnHeader14});
	this.listViewConnectionCount.Dock = System.Windows.Forms.DockStyle.Fill;
	this.listViewConnectionCount.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
	this.listViewConnectionCount.HideSelection = false;
	this.listViewConnectionCount.Location = new System.Drawing.Point(0, 192);
	this.listViewConnectionCount.Margin = new System.Windows.Forms.Padding(0);
	this.listViewConnectionCount.Name = "listViewConnectionCount";
	this.listViewConnectionCount.Size = new System.Drawing.Size(494, 167);
	this.listViewConnectionCount.TabIndex = 2;
	this.listViewConnectionCount.UseCompatibleStateImageBehavior = false;
	this.listViewConnectionCount.View = System.Windows.Forms.View.Details;
	// 
	// tableLayoutPanelEventLog
	// 
	this.tableLayoutPanelEventLog.ColumnCount = 3;
	this.tableLayoutPanelEventLog.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
	this.tableLayoutPanelEventLog.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
	this.tableLayoutPanelEventLog.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	this.tableLayoutPanelEventLog.Controls.Add(label3, 0, 1);
	this.tableLayoutPanelEventLog.Controls.Add(this.linkLabelLogFolder, 0, 2);
	this.tableLayoutPanelEventLog.Controls.Add(label7, 2, 3);
	this.tableLayoutPanelEventLog.Controls.Add(this.comboBoxLogHours, 1, 5);
	this.tableLayoutPanelEventLog.Controls.Add(label6, 0, 7);
	this.tableLayoutPanelEventLog.Controls.Add(this.listLoggingFilter, 1, 8);
	this.tableLayoutPanelEventLog.Controls.Add(tableLayoutPanel1, 1, 9);
	this.tableLayoutPanelEventLog.Location = new System.Drawing.Point(301, 6);
	this.tableLayoutPanelEventLog.Name = "tableLayoutPanelEventLog";
	this.tableLayoutPanelEventLog.RowCount = 11;
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 19F));
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle());
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
	this.tableLayoutPanelEventLog.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
	this.tableLayoutPanelEventLog.Size = new System.Drawing.Size(494, 357);
	this.tableLayoutPanelEventLog.TabIndex = 1;
	// 
	// linkLabelLogFolder
	// 
	this.linkLabelLogFolder.AutoSize = true;
	this.tableLayoutPanelEventLog.SetColumnSpan(this.linkLabelLogFolder, 3);
	this.linkLabelLogFolder.Dock = System.Windows.Forms.DockStyle.Fill;
	this.linkLabelLogFolder.Location = new System.Drawing.Point(3, 32);
	this.linkLabelLogFolder.Name = "linkLabelLogFolder";
	this.linkLabelLogFolder.Size = new System.Drawing.Size(488, 13);
	this.linkLabelLogFolder.TabIndex = 1;
	this.linkLabelLogFolder.TabStop = true;
	this.linkLabelLogFolder.Text = "linkLabelLogFolder";
	this.linkLabelLogFolder.UseMnemonic = false;
	this.linkLabelLogFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelLogFolder_LinkClicked);
	// 
	// comboBoxLogHours
	// 
	this.tableLayoutPanelEventLog.SetColumnSpan(this.comboBoxLogHours, 2);
	this.comboBoxLogHours.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
	this.comboBoxLogHours.FormattingEnabled = true;
	this.comboBoxLogHours.Location = new System.Drawing.Point(23, 71);
	this.comboBoxLogHours.Name = "comboBoxLogHours";
	this.comboBoxLogHours.Size = new System.Drawing.Size(121, 21);
	this.comboBoxLogHours.TabIndex = 8;
	// 
	// listLoggingFilter
	// 
	this.listLoggingFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
	this.listLoggingFilter.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader11});
	this.tableLayoutPanelEventLog.SetColumnSpan(this.listLoggingFilter, 2);
	this.listLoggingFilter.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
	this.listLoggingFilter.HideSelection = false;
	this.listLoggingFilter.Location = new System.Drawing.Point(23, 121);
	this.listLoggingFilter.Name = "listLoggingFilter";
	this.listLoggingFilter.Size = new System.Drawing.Size(468, 150);
	this.listLoggingFilter.TabIndex = 10;
	this.listLoggingFilter.UseCompatibleStateImageBehavior = false;
	this.listLoggingFilter.View = System.Windows.Forms.View.Details;
	this.listLoggingFilter.SelectedIndexChanged += new System.EventHandler(this.listLoggingFilter_SelectedIndexChanged);
	// 
	// columnHeader11
	// 
	this.columnHeader11.Text = "Logging filter";
	this.columnHeader11.Width = 350;
	// 
	// Configuration
	// 
	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	this.ClientSize = new System.Drawing.Size(802, 413);
	this.Controls.Add(this.tableLayoutPanelConnections);
	this.Controls.Add(this.tableLayoutPanelEventLog);
	this.Controls.Add(this.tableLayoutPanelNetwork);
	this.Controls.Add(this.listViewAssembly);
	this.Controls.Add(this.tableLayoutPanelAbout);
	this.Controls.Add(this.buttonRefresh);
	this.Controls.Add(this.buttonClose);
	this.Controls.Add(this.buttonSave);
	this.Controls.Add(this.listViewServices);
	this.Controls.Add(this.labelNetworkStatus);
	this.Controls.Add(this.labelServiceStatus);
	this.Controls.Add(this.treeView);
	this.Name = "Configuration";
	this.Text = "Configuration";
	toolStrip.ResumeLayout(false);
	toolStrip.PerformLayout();
	tableLayoutPanel1.ResumeLayout(false);
	tableLayoutPanel1.PerformLayout();
	this.contextMenuStripServices.ResumeLayout(false);
	this.tableLayoutPanelNetwork.ResumeLayout(false);
	this.tableLayoutPanelNetwork.PerformLayout();
	((System.ComponentModel.ISupportInitialize)(this.numericProbeBytes)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.numericFirstCommand)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.numericAuthenticatePoll)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.numericAuthenticateTimeout)).EndInit();
	((System.ComponentModel.ISupportInitialize)(this.numericAuthenticateInactivityTimeout)).EndInit();
	this.tableLayoutPanelAbout.ResumeLayout(false);
	this.tableLayoutPanelAbout.PerformLayout();
	this.tableLayoutPanelConnections.ResumeLayout(false);
	this.tableLayoutPanelConnections.PerformLayout();
	this.tableLayoutPanelEventLog.ResumeLayout(false);
	this.tableLayoutPanelEventLog.PerformLayout();
	this.ResumeLayout(false);

}
#endregion
	}
}
