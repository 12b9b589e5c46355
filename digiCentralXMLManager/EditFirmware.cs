/*
 * A dialog that queues one firmware file for one or more devices. OnLoad fills the list with the
 * serial numbers of the known devices. UpdateButtons keeps OK disabled until a device is selected
 * and a file path is typed. buttonOK_Click passes each selected serial and the path to the
 * FirmwareUpgrades held in BindingSource.DataSource. It reports any FirmwareFileException messages
 * together in one warning box. The caller must set BindingSource before OK is clicked, and must
 * call ShowDialog(true) rather than ShowDialog() to allow more than one device.
 */
using ObveRix.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace digiCentralXMLManager
{
    /// <summary>
    /// Queues a firmware file for a device through FirmwareUpgrades.Add, or with ShowDialog(true)
    /// for many devices at once. Files the devices refuse are reported with their messages; the
    /// result is OK once at least one device has the file queued.
    /// </summary>
    public class EditFirmware : Form
    {
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Label labelDevices;
        private ListBox listBoxDevices;
        private Label labelFile;
        private TextBox textBoxFile;
        private Button buttonBrowse;
        private FlowLayoutPanel flowLayoutPanelButtons;
        private Button buttonOK;
        private Button buttonCancel;
        private OpenFileDialog openFileDialog;

        /// <summary>
        /// Its DataSource must be a FirmwareUpgrades: buttonOK_Click casts it without a check, and
        /// the cast throws outside the try block.
        /// </summary>
        public BindingSource BindingSource { get; set; }

        public EditFirmware()
        {
            InitializeComponent();

            Icon = Properties.Resources.App;
            FontHelper.UseStandardFont(Controls);
        }

        /// <summary>
        /// A bulk upgrade lets many devices be chosen for the one file.
        /// </summary>
        public DialogResult ShowDialog(bool bulkUpgrade)
        {
            // Without bulk mode the list keeps the designer's single selection, so at most one
            // serial reaches buttonOK_Click.
            if (bulkUpgrade)
            {
                Text = "Bulk firmware upgrade";
                listBoxDevices.SelectionMode = SelectionMode.MultiExtended;
            }

            return ShowDialog();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Offer the serial numbers of the known devices
            foreach (Device device in new Devices())
                if (!string.IsNullOrEmpty(device.SerialNumber)) listBoxDevices.Items.Add(device.SerialNumber);

            // Runs once after the list is filled, so OK starts disabled because nothing is
            // selected yet.
            UpdateButtons(this, EventArgs.Empty);
        }

        private void UpdateButtons(object sender, EventArgs e)
        {
            // Wired to both SelectedIndexChanged and TextChanged. A path made only of spaces still
            // counts as given, and Add decides whether it is usable.
            buttonOK.Enabled = listBoxDevices.SelectedItems.Count > 0 && textBoxFile.Text.Length > 0;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog(this) == DialogResult.OK) textBoxFile.Text = openFileDialog.FileName;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            FirmwareUpgrades firmwareUpgrades = (FirmwareUpgrades)BindingSource.DataSource;
            List<string> refused = new List<string>();
            bool added = false;

            // Each serial is tried on its own. A refusal for one device does not stop the others
            // from being queued.
            foreach (string serialNumber in listBoxDevices.SelectedItems)
            {
                try
                {
                    firmwareUpgrades.Add(serialNumber, textBoxFile.Text);
                    added = true;
                }
                catch (FirmwareFileException exception)
                {
                    // Each refusal becomes one line of the warning, for example "12340001: "
                    // followed by the exception's message.
                    refused.Add(serialNumber + ": " + exception.Message);
                }
                catch (Exception exception)
                {
                    // The file could not be read at all
                    ExceptionHelper.ShowException(exception);
                    // Leaves the dialog open and shows no refusal summary. Adds that already
                    // succeeded for earlier serials are not undone here.
                    return;
                }
            }

            if (refused.Count > 0)
                MessageBox.Show(this, string.Join(Environment.NewLine, refused.ToArray()), ApplicationInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);

            // buttonOK has no DialogResult of its own, so the form stays open when every device
            // refused the file.
            if (added) DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labelDevices = new System.Windows.Forms.Label();
            this.listBoxDevices = new System.Windows.Forms.ListBox();
            this.labelFile = new System.Windows.Forms.Label();
            this.textBoxFile = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.tableLayoutPanel.SuspendLayout();
            this.flowLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.labelDevices, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.listBoxDevices, 1, 0);
            this.tableLayoutPanel.SetColumnSpan(this.listBoxDevices, 2);
            this.tableLayoutPanel.Controls.Add(this.labelFile, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.textBoxFile, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.buttonBrowse, 2, 1);
            this.tableLayoutPanel.Controls.Add(this.flowLayoutPanelButtons, 0, 2);
            this.tableLayoutPanel.SetColumnSpan(this.flowLayoutPanelButtons, 3);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(6);
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // labelDevices
            // 
            this.labelDevices.AutoSize = true;
            this.labelDevices.Name = "labelDevices";
            this.labelDevices.Text = "Devices:";
            // 
            // listBoxDevices
            // 
            this.listBoxDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxDevices.Name = "listBoxDevices";
            this.listBoxDevices.Sorted = true;
            this.listBoxDevices.TabIndex = 0;
            this.listBoxDevices.SelectedIndexChanged += new System.EventHandler(this.UpdateButtons);
            // 
            // labelFile
            // 
            this.labelFile.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelFile.AutoSize = true;
            this.labelFile.Name = "labelFile";
            this.labelFile.Text = "Firmware file:";
            // 
            // textBoxFile
            // 
            this.textBoxFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.TabIndex = 1;
            this.textBoxFile.TextChanged += new System.EventHandler(this.UpdateButtons);
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // flowLayoutPanelButtons
            // 
            this.flowLayoutPanelButtons.AutoSize = true;
            this.flowLayoutPanelButtons.Controls.Add(this.buttonCancel);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonOK);
            this.flowLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            this.flowLayoutPanelButtons.TabIndex = 3;
            // 
            // buttonOK
            // 
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "All files|*.*";
            this.openFileDialog.Title = "Open firmware file";
            // 
            // EditFirmware
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(400, 260);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditFirmware";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Firmware upgrade";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.flowLayoutPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
