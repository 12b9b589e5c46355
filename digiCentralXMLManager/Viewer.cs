using digiCentralXMLManager.Properties;
using ObveRix.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace digiCentralXMLManager
{
    /// <summary>
    /// The main viewer
    /// </summary>
    public partial class Viewer : Form
    {
        // Currently selected node
        TreeNode selectedNode;
        private ToolStripButton toolStripButtonDefaultSchedule;
        private ToolStripButton toolStripButtonLicence;
        private ToolStrip toolStripLeftJustified;
        private ToolStrip toolStripRightJustified;
        private ToolStripButton toolStripButtonBulkUpgrade;

        /// <summary>
        /// Constructor
        /// </summary>
        public Viewer()
        {
            // Initiliase
            Point location = new Point();
            Size size = new Size();
            FormWindowState windowState = FormWindowState.Normal;
            bool defaultLocation = true;

            try
            {
                // If reading any setting throws, defaultLocation stays true and the primary
                // screen's working area is used.
                location = Settings.Default.Location;
                size = Settings.Default.Size;
                windowState = Settings.Default.WindowState;
                defaultLocation = false;
            }
            catch { }

            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Add custom initialisation here
            InitialiseImageList();

            // Constrain view to visible screen, and initialise size and location from settings
            if (!defaultLocation && SystemInformation.VirtualScreen.Contains(location))
            {
                // Saved location is ok
                Location = location;
                // Only the saved top-left corner is tested against the virtual screen. The saved
                // size and window state are applied without a check.
                Size = size;
                WindowState = windowState;
            }
            else
            {
                // Use primary screen as default
                Location = Screen.PrimaryScreen.WorkingArea.Location;
                Size = Screen.PrimaryScreen.WorkingArea.Size;
            }

            // This is read outside the try above, so it is not covered by the fallback to
            // defaults.
            splitContainer.SplitterDistance = Settings.Default.SplitterDistance;

            // Choose an appropriate icon for the application
            Icon = digiCentralXMLManager.Properties.Resources.App;

            // Initialise title with application title
            Text = ApplicationInfo.Title;

            // Use consistent font
            FontHelper.UseStandardFont(Controls);

            // Use automatically generated columns for the DataGridView
            dataGridDetails.AutoGenerateColumns = true;
            bindingSource.DataSourceChanged += new EventHandler(bindingSource_DataSourceChanged);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Set standard row height
            treeView.ItemHeight = Math.Max(treeView.ItemHeight, 18);

            // Initialise the root node
            TreeNode rootNode = treeView.Nodes["NodeRoot"];
            // Replaces the "{0}" placeholder in the designer text with the application title.
            rootNode.Text = string.Format(rootNode.Text, ApplicationInfo.Title);
            rootNode.Expand();

            // Set the selected node from the Settings data, default to devices if missing
            selectedNode = rootNode.Nodes[Settings.Default.SelectedNode] ?? rootNode.Nodes["nodeDevices"];

            // Display the default selection
            treeView.SelectedNode = selectedNode;

            // Lock or show the display as the licence checked at start allows
            LicenceChanged();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // Keep the splitter position with the other window settings
            Settings.Default.SplitterDistance = splitContainer.SplitterDistance;
        }

        #region Public methods

        /// <summary>
        /// Must be called when the licence changes
        /// </summary>
        public void LicenceChanged()
        {
            // Check to make sure that it's being performed on the UI thread
            if (InvokeRequired)
            {
                // Invoke using a lambda expression
                Invoke(new Action(() => LicenceChanged()));
                // Invoke blocks until the UI thread has run the call, so nothing below may run on
                // the calling thread.
                return;
            }

            // Reset if the licence is empty, otherwise display the current selection
            if (string.IsNullOrEmpty(LicenceInfo.LicenceText))
            {
                // With no licence text, the grid is cleared and navigation is blocked. The
                // right-hand toolbar with Licence stays enabled, so a licence can still be
                // entered.
                ResetDisplay();
                treeView.Enabled = false;

                // Disable toolbar buttons
                foreach (ToolStripItem button in toolStripLeftJustified.Items)
                {
                    // This disables every item in the left toolbar, separators included.
                    // ShowSelection re-enables only New and Edit.
                    button.Enabled = false;
                }
            }
            else
            {
                treeView.Enabled = true;
                // Reloading the grid re-runs CellFormatting, so device highlighting follows the
                // new licence.
                ShowSelection();
            }
        }

        #endregion

        #region Events

        #region Window events

        /// <summary>
        /// Keep track of the current location (if the window is normal windowstate) so that it can
        /// saved to settings.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);

            // Check it's not minimised or maximised
            if (WindowState == FormWindowState.Normal)
            {
                // Only the normal-state location is recorded, so a maximised or minimised window
                // does not overwrite the bounds it restores to.
                Settings.Default.Location = Location;
            }
        }

        /// <summary>
        /// Keep track of the current size (if the window is normal windowstate) so that it can
        /// saved to settings.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Check it's not minimised or maximised
            if (WindowState == FormWindowState.Normal)
            {
                Settings.Default.Size = Size;
            }

            // Save the current window state so that it can be restored
            Settings.Default.WindowState = WindowState;
        }

        #endregion

        #region datagrid events

        private void dataGridDetails_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Edit this entry if allowed
            if (e.RowIndex >= 0) EditEntry(e.RowIndex);
        }

        private void dataGridDetails_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // This is an exact type match, so only a bound Devices instance gets licence
            // highlighting.
            if (bindingSource.DataSource.GetType() == typeof(Devices))
            {
                // Highlight all cells for devices not permitted by the licence
                if (LicenceInfo.IsDeviceTypePermitted((Device)bindingSource[e.RowIndex]))
                {
                    // Cells of permitted devices go back to the grid default, and any earlier
                    // error icon in the row header is cleared.
                    e.CellStyle = dataGridDetails.DefaultCellStyle;
                    dataGridDetails.Rows[e.RowIndex].ErrorText = null;
                }
                else
                {
                    // Create highlighted device format, selection text are red on selected rows
                    e.CellStyle.BackColor = Color.Red;
                    e.CellStyle.ForeColor = Color.White;
                    // Selected rows keep the system selection background, so the warning shows as
                    // red text on them.
                    e.CellStyle.SelectionForeColor = Color.Red;
                    dataGridDetails.Rows[e.RowIndex].ErrorText = Resources.LicenceNotPermitDeviceType;
                }
            }
        }

        private void bindingSource_DataSourceChanged(object sender, EventArgs e)
        {
            // Rebind, so the grid generates the columns of the new list (Mono's grid keeps the
            // old ones otherwise)
            dataGridDetails.DataSource = null;
            dataGridDetails.DataSource = bindingSource;
        }

        private void dataGridDetails_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Data errors are suppressed only for the ErrorCode column. Other columns keep the
            // grid's default handling.
            if (dataGridDetails.Columns[e.ColumnIndex].Name == "ErrorCode")
            {
                e.ThrowException = false;
            }
        }

        #endregion

        #region toolstrip events

        private void toolStripButtonNew_Click(object sender, EventArgs e)
        {
            // Ensure that the button is valid
            if (!toolStripButtonNew.Enabled) return;

            // Add a new entry depending on the current selection
            switch (selectedNode.Name)
            {
                case "nodeFirmware":
                    // Special dialog for manual firmware upgrading
                    EditFirmware firmwareDialog = new EditFirmware { BindingSource = bindingSource };
                    if (firmwareDialog.ShowDialog() == DialogResult.OK) ShowSelection();
                    firmwareDialog.Close();
                    break;
                case "nodeCompanyCards":
                    // Regular dialog
                    EditDialog editDialog = new EditDialog { BindingSource = bindingSource };
                    if (editDialog.ShowDialog() == DialogResult.OK) ShowSelection();
                    editDialog.Close();
                    break;
                case "nodeScheduledDC":
                case "nodeScheduledVU":
                    // Schedule dialog
                    EditScheduleDialog editScheduleDialog = new EditScheduleDialog { BindingSource = bindingSource };
                    if (editScheduleDialog.ShowDialog() == DialogResult.OK) ShowSelection();
                    editScheduleDialog.Close();
                    break;
            }
        }

        private void toolStripButtonEdit_Click(object sender, EventArgs e)
        {
            // Edit the selected entry if there is one
            if (dataGridDetails.SelectedRows.Count == 0) return;
            // Only one row is edited, even when several are selected.
            EditEntry(dataGridDetails.SelectedRows[0].Index);
        }

        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            bool deleted = false;

            // Step through the items in this file
            DeleteItemsBox delete = new DeleteItemsBox(this, ApplicationInfo.Title);
            foreach (DataGridViewRow row in dataGridDetails.SelectedRows)
            {
                // Properties are bound at run time. A property missing on a row's bound type
                // throws when that row is reached, not when the code is compiled.
                dynamic item = row.DataBoundItem;
                string message = null;
                string displayName = null;
                YesAllNoCancelDialogResult result;

                switch (selectedNode.Name)
                {
                    case "nodeDevices":
                        // Show the details
                        message = string.Format(Resources.DeviceDelete, item.SerialNumber);
                        break;

                    case "nodeFirmware":
                        // Show the details
                        message = string.Format(Resources.FirmwareDelete, item.SerialNumber);
                        // The two values go on separate lines of the box.
                        displayName = item.Upgrade + "\r\n" + item.Filename;
                        break;

                    case "nodeEmployees":
                        // Display the Name, otherwise the Surname and Forename, or the card number if both are blank
                        string employee = item.Name;
                        if (string.IsNullOrEmpty(employee))
                        {
                            if (string.IsNullOrEmpty(item.Surname) && string.IsNullOrEmpty(item.Forename))
                            {
                                employee = item.CardNumber;
                            }
                            else
                            {
                                employee = item.Surname + ", " + item.Forename;
                            }
                        }
                        message = string.Format(Resources.EmployeeDelete, employee);
                        break;

                    case "nodeVehicles":
                        // Show the details
                        message = string.Format(Resources.VehicleDelete, item.Registration);
                        break;

                    case "nodeCompanyCards":
                        // Show the details
                        message = string.Format(Resources.CompanyCardDelete, item.Key);

                        // Build up card number and company name
                        List<string> cardDetails = new List<string>();
                        if (!string.IsNullOrEmpty(item.CardNumber)) cardDetails.Add(item.CardNumber);
                        if (!string.IsNullOrEmpty(item.CompanyName)) cardDetails.Add(item.CompanyName);

                        // Build up display string, description first
                        List<string> displayParts = new List<string>();
                        if (!string.IsNullOrEmpty(item.Description)) displayParts.Add(item.Description);
                        // The card details are added only when there is at least one. Example:
                        // Description "D", CardNumber "1" and an empty CompanyName give "D - 1".
                        // All three empty gives "".
                        if (!string.IsNullOrEmpty(string.Join(", ", cardDetails.ToArray()))) displayParts.Add(string.Join(", ", cardDetails.ToArray()));
                        displayName = string.Join(" - ", displayParts.ToArray());
                        break;

                    case "nodeScheduledDC":
                        // Show the details
                        message = string.Format(Resources.ScheduleDelete, item.CardNumber);
                        displayName = item.Frequency;
                        break;

                    case "nodeScheduledVU":
                        // Show the details
                        message = string.Format(Resources.ScheduleDelete, item.Registration);
                        displayName = item.Settings + "\r\n" + item.Frequency;
                        break;

                    case "nodeTachographData":
                        // Show the details
                        message = string.Format(Resources.TachographDataDelete, item.ID);
                        displayName = item.SerialNumber + " - " + item.Download;
                        break;

                    default:
                        // Returns from the whole method, not just the switch, so an unknown node
                        // asks nothing and refreshes nothing.
                        return;
                }

                // Show the delete message, including the details
                result = delete.Show(message, displayName);

                // See if the user cancelled the operation
                if (result == YesAllNoCancelDialogResult.Cancel) break;

                // See if user pressed yes
                if (result == YesAllNoCancelDialogResult.Yes)
                {
                    // Delete the row
                    item.Delete();
                    deleted = true;
                }
            }

            // Refresh the view if deleted
            if (deleted) ShowSelection();
        }

        private void toolStripButtonDefaultSchedule_Click(object sender, EventArgs e)
        {
            EditScheduleDialog editScheduleDialog = new EditScheduleDialog { BindingSource = bindingSource };
            // The dialog result is ignored and the grid is not reloaded afterwards.
            editScheduleDialog.ShowDialog(true);
            editScheduleDialog.Close();
        }

        private void toolStripButtonBulkUpgrade_Click(object sender, EventArgs e)
        {
            // Special dialog for manual bulk firmware upgrading
            EditFirmware firmwareDialog = new EditFirmware { BindingSource = bindingSource };
            if (firmwareDialog.ShowDialog(true) == DialogResult.OK) ShowSelection();
            firmwareDialog.Close();
        }

        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            // Refresh display
            ShowSelection();
        }

        private void toolStripButtonLicence_Click(object sender, EventArgs e)
        {
            // Check licence details
            LicenceInfo.ShowDialog();
        }

        private void toolStripButtonAbout_Click(object sender, EventArgs e)
        {
            // Show the about window, but be a bit smart and check to see if it's already open
            Form aboutForm = Application.OpenForms["AboutBox"];
            if (aboutForm == null)
            {
                aboutForm = new AboutBox();
                aboutForm.Show();
            }
            else
            {
                aboutForm.Activate();
            }
        }

        #endregion

        #region treeview events

        /// <summary>
        /// Don't allow the user to collapse the root node
        /// </summary>
        private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Check for root node
            if (e.Node.Name == "nodeRoot") e.Cancel = true;
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Store selected tree node to settings
            Settings.Default.SelectedNode = e.Node.Name;
        }

        /// <summary>
        /// Don't allow the root node to be selected
        /// </summary>
        private void treeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Check for root node
            if (e.Node.Name == "nodeRoot") e.Cancel = true;
        }

        private void treeView_KeyUp(object sender, KeyEventArgs e)
        {
            // Duplicate the mouse click event if return is pressed
            if (e.KeyCode == Keys.Return) Invoke(new TreeNodeMouseClickEventHandler(treeView_NodeMouseClick), new object[] { sender, new TreeNodeMouseClickEventArgs(treeView.SelectedNode, MouseButtons.Left, 1, 0, 0) });
        }

        private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Check valid node, and that's it's not the same as currently selected
            if (e.Node.Name == "nodeRoot") return;
            // Clicking the current node does nothing. Refresh reloads it.
            if (!e.Node.Equals(selectedNode))
            {
                selectedNode = e.Node;
                ShowSelection();
            }
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Initialse the icons in the image list
        /// </summary>
        private void InitialiseImageList()
        {
            // Add the icons to the image list
            Icon icon = new Icon(digiCentralXMLManager.Properties.Resources.App, new Size(16, 16));
            imageList.Images.Add("App", icon);
            imageList.Images.Add("Devices", digiCentralXMLManager.Properties.Resources.device);
            imageList.Images.Add("Firmware", digiCentralXMLManager.Properties.Resources.firmware);
            imageList.Images.Add("Employees", digiCentralXMLManager.Properties.Resources.employee);
            imageList.Images.Add("Vehicles", digiCentralXMLManager.Properties.Resources.vehicle);
            imageList.Images.Add("CompanyCards", digiCentralXMLManager.Properties.Resources.companycard);
            imageList.Images.Add("ScheduledDC", digiCentralXMLManager.Properties.Resources.calendar);
            imageList.Images.Add("ScheduledVU", digiCentralXMLManager.Properties.Resources.calendar);
            imageList.Images.Add("TachographData", digiCentralXMLManager.Properties.Resources.disk_black);

            // Apply images to tree nodes
            TreeNode rootNode = treeView.Nodes["nodeRoot"];
            rootNode.ImageKey = "App";
            rootNode.SelectedImageKey = "App";

            foreach (TreeNode node in rootNode.Nodes)
            {
                // Image keys are the node names without their four-character "node" prefix, e.g.
                // "nodeScheduledDC" becomes "ScheduledDC". Every child node name must start with
                // "node" and match a key added above.
                node.ImageKey = node.Name.Substring(4);
                node.SelectedImageKey = node.ImageKey;
            }
        }

        #region display control methods

        /// <summary>
        /// Show the currently selected node on the display panels
        /// </summary>
        private void ShowSelection()
        {
            // Initialise column order
            string[] orderedList = new string[] { };
            string[] removeList = new string[] { };

            // The Hourglass is disposed even if the rebuild throws.
            using (new Hourglass())
            {
                // Clear current columns and restore defaults
                ResetDisplay();

                // Show details and visibility for current selection
                switch (selectedNode.Name)
                {
                    case "nodeDevices":
                        // A new collection is bound on every refresh. Because AutoGenerateColumns
                        // is turned on in the constructor, columns are generated from its
                        // properties. Every name in orderedList and removeList must be one of
                        // those properties, or the lookup or removal fails.
                        bindingSource.DataSource = new Devices();
                        orderedList = new string[] { "SerialNumber", "IPAddress", "FirmwareVersion", "FirmwareLanguage", "GroupName", "ConnectedAt", "LastAccessed", "SIMNumber", "IMEINumber", "NetworkInfo", "Slot1CardNumber", "Slot2CardNumber", "Registration" };
                        removeList = new string[] { "FirstUse", "CardUploadInterval", "ClockingAdjust", "ClockingEnabled", "Authorised", "Filename" };
                        break;
                    case "nodeFirmware":
                        bindingSource.DataSource = new FirmwareUpgrades();
                        orderedList = new string[] { "SerialNumber", "Current", "Upgrade", "Filename" };
                        removeList = new string[] { };
                        toolStripButtonNew.Enabled = true;
                        toolStripButtonEdit.Enabled = false;

                        // Display special toolbar items
                        toolStripSeparator2.Visible = true;
                        toolStripButtonBulkUpgrade.Visible = true;
                        break;
                    case "nodeEmployees":
                        bindingSource.DataSource = new Employees();
                        orderedList = new string[] { "Forename", "Surname", "Name", "GroupName", "CardNumber", "DrivingLicenceNumber", "LastAccessed", "LastUpload" };
                        removeList = new string[] { "FirstUse", "ClockState", "Filename" };
                        break;
                    case "nodeVehicles":
                        bindingSource.DataSource = new Vehicles();

                        // Change header text for company card cell
                        dataGridDetails.Columns["CompanyCardDisplayText"].HeaderText = "CompanyCard";

                        orderedList = new string[] { "Registration", "GroupName", "CompanyCardDisplayText", "LastUpload", "LastAccessed", "LastVUAccessed", "LastAuthenticated" };
                        removeList = new string[] { "FirstUse", "CompanyCard", "Filename" };
                        break;
                    case "nodeCompanyCards":
                        bindingSource.DataSource = new CompanyCards();
                        orderedList = new string[] { "Key", "Description", "CardNumber", "CompanyName", "CardExpiryDate", "LastAccessed", "ErrorMessage" };
                        removeList = new string[] { "FirstUse", "Filename", "Authorised", "DisplayText" };
                        toolStripButtonNew.Enabled = true;
                        break;
                    case "nodeScheduledDC":
                        bindingSource.DataSource = new DriverSchedules();
                        orderedList = new string[] { "CardNumber", "EmployeeName", "LastRequest", "NextRequest", "Frequency", "TaskID" };
                        removeList = new string[] { "Registration", "IsVehicle", "IsDriver", "Message", "Response1", "Response2", "DownloadSetting", "Settings", "FrequencyType", "FrequencyInterval", "FrequencyRecurrence", "FrequencyRelativeInterval", "Filename" };
                        toolStripButtonNew.Enabled = true;

                        // Display special toolbar items
                        toolStripSeparator2.Visible = true;
                        toolStripButtonDefaultSchedule.Visible = true;
                        break;
                    case "nodeScheduledVU":
                        bindingSource.DataSource = new VehicleSchedules();
                        orderedList = new string[] { "Registration", "LastRequest", "NextRequest", "Settings", "Frequency", "TaskID" };
                        removeList = new string[] { "CardNumber", "EmployeeName", "IsVehicle", "IsDriver", "Message", "Response1", "Response2", "DownloadSetting", "FrequencyType", "FrequencyInterval", "FrequencyRecurrence", "FrequencyRelativeInterval", "Filename" };
                        toolStripButtonNew.Enabled = true;

                        // Display special toolbar items
                        toolStripSeparator2.Visible = true;
                        toolStripButtonDefaultSchedule.Visible = true;
                        break;
                    case "nodeTachographData":
                        bindingSource.DataSource = new Tasks();
                        orderedList = new string[] { "ID", "SerialNumber", "Download", "DateDue", "Settings", "DateDelivered", "DateCompleted", "Response" };
                        removeList = new string[] { "CardNumber", "Registration", "Response1", "Response2", "Response3", "Response4", "Response5", "Message", "Automatic", "DownloadSetting", "ErrorCode", "Filename" };
                        toolStripButtonEdit.Enabled = false;
                        break;
                }

                // Remove unwvanted and rearrange ordering of columns
                RemoveColumns(removeList);
                ArrangeColumns(orderedList);

                // Allow sorting on every column
                foreach (DataGridViewColumn column in dataGridDetails.Columns) column.SortMode = DataGridViewColumnSortMode.Automatic;

                // Autosize and sort column display
                dataGridDetails.AutoResizeColumns();
                // Every case sets a non-empty orderedList, and its first entry is the initial
                // ascending sort column. A node name with no case here would leave the list empty.
                dataGridDetails.Sort(dataGridDetails.Columns[orderedList[0]], ListSortDirection.Ascending);

                // Refresh the display
                dataGridDetails.Refresh();
            }
        }

        /// <summary>
        /// Create the display with the default columns, no sorting, and restore toolbar and menu options
        /// </summary>
        private void ResetDisplay()
        {
            // Clear current columns and restore defaults
            dataGridDetails.Columns.Clear();

            // Restore toolbar and menu options
            toolStripButtonNew.Enabled = false;
            toolStripButtonEdit.Enabled = true;

            // Hide advanced scheduling option toolbar
            toolStripSeparator2.Visible = false;
            toolStripButtonDefaultSchedule.Visible = false;
            toolStripButtonBulkUpgrade.Visible = false;
        }

        /// <summary>
        /// Arrange the displayed columns in the given order
        /// </summary>
        /// <param name="order"></param>
        private void ArrangeColumns(string[] order)
        {
            for (int i = 0; i < order.Length; i++)
            {
                // DisplayIndex follows the array position, e.g. Firmware gives SerialNumber 0,
                // Current 1, Upgrade 2, Filename 3.
                dataGridDetails.Columns[order[i]].DisplayIndex = i;
            }
        }

        /// <summary>
        /// Remove the given columns
        /// </summary>
        private void RemoveColumns(string[] remove)
        {
            for (int i = 0; i < remove.Length; i++)
            {
                dataGridDetails.Columns.Remove(remove[i]);
            }
        }

        /// <summary>
        /// Edit an entry in the data grid
        /// </summary>
        /// <param name="index"></param>
        private void EditEntry(int index)
        {
            // Edit is disabled for Firmware and Tachograph data, which blocks double-click editing
            // there as well.
            if (!toolStripButtonEdit.Enabled) return;

            // Edit an entry depending on the current selection
            switch (selectedNode.Name)
            {
                case "nodeDevices":
                case "nodeEmployees":
                case "nodeVehicles":
                case "nodeCompanyCards":
                    EditDialog editDialog = new EditDialog { BindingSource = bindingSource, Index = index };
                    if (editDialog.ShowDialog() == DialogResult.OK) ShowSelection();
                    editDialog.Close();
                    break;
                case "nodeScheduledDC":
                case "nodeScheduledVU":
                    EditScheduleDialog editScheduleDialog = new EditScheduleDialog { BindingSource = bindingSource, Index = index };
                    if (editScheduleDialog.ShowDialog() == DialogResult.OK) ShowSelection();
                    editScheduleDialog.Close();
                    break;
            }
        }

        #endregion

        #endregion
    }
}
