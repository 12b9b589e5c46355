/*
 * Window that shows the state of the licence dongle and lets the user load a new licence file.
 * DisplayLicenceInfo reads LicenceInfo when the window opens and after each successful upgrade. It
 * shows a message in the text box or, when licence text exists, a two-column table parsed from its
 * JSON. The upgrade button reads the chosen file as UTF-8, hands it to LicenceInfo.UpgradeLicence
 * and redraws. A failure is shown to the user and leaves the display as it was.
 */
using ObveRix.Utilities;
using Valnenix.digiDevice;
using Valnenix.digiDevice.Files;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace digiCentralXMLManager
{
    class Licence : Form
    {
        private System.ComponentModel.IContainer components;
        private ToolStripButton toolStripButtonUpgrade;
        private TextBox textBoxLicence;
        private OpenFileDialog openFileDialog;
        private ToolStripLabel toolStripLabelSerialNumber;
        private ToolStrip toolStrip;
        private ListView listViewLicence;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;

        public Licence() : base()
        {
            InitializeComponent();

            DisplayLicenceInfo();

            Icon = Properties.Resources.App;
            FontHelper.UseStandardFont(this.Controls);
            FontHelper.UseMonospaceFont(textBoxLicence);
        }

        void DisplayLicenceInfo()
        {
            // Without a dongle serial number, every toolbar item is hidden, so no upgrade can be
            // started.
            if (String.IsNullOrEmpty(LicenceInfo.SerialNumber))
            {
                textBoxLicence.Text = Properties.Resources.LicenceDongleNotFound;

                foreach (ToolStripItem item in toolStrip.Items)
                    item.Visible = false;
            }
            else
            {
                // The label starts as a format string with a {0} placeholder. Formatting replaces
                // it, so a later call finds no placeholder and the label keeps the first serial
                // number shown.
                toolStripLabelSerialNumber.Text = string.Format(toolStripLabelSerialNumber.Text, LicenceInfo.SerialNumber);

                if (String.IsNullOrEmpty(LicenceInfo.LicenceText))
                    textBoxLicence.Text = Properties.Resources.LicenceDongleLicenceMissing;
                else
                {
                    // Both controls fill the same area with the text box in front, so hiding it
                    // uncovers the list view.
                    textBoxLicence.Visible = false;

                    listViewLicence.Items.Clear();

                    // The licence text is parsed as JSON and read dynamically; it is expected to
                    // carry SerialNumber, ApplicationTitle and Tokens properties.
                    dynamic jsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject(LicenceInfo.LicenceText);

                    listViewLicence.Items.Add(new ListViewItem(new string[]
                    {
                        Properties.Resources.LicenceSerialNumber,
                        jsonObject.SerialNumber.Value
                    }));

                    listViewLicence.Items.Add(new ListViewItem(new string[]
                    {
                        Properties.Resources.LicenceApplicationTitle,
                        jsonObject.ApplicationTitle.Value
                    }));

                    // Tokens is passed through Convert.ToString because its JSON value may be a
                    // number rather than a string.
                    listViewLicence.Items.Add(new ListViewItem(new string[]
                    {
                        Properties.Resources.LicenceTokens,
                        Convert.ToString(jsonObject.Tokens.Value)
                    }));

                    int numberOfDevices;
                    // A false result only shows a notice; the used-token row is still added with
                    // whatever count came back.
                    if (!LicenceInfo.GetTotalDeviceCost(new Devices(), out numberOfDevices))
                        MessageBox.Show(Properties.Resources.LicenceNotPermitDeviceType, ApplicationInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    listViewLicence.Items.Add(new ListViewItem(new[]
                    {
                        Properties.Resources.LicenceUsedTokens,
                        numberOfDevices.ToString()
                    }));

                    // Width -1 sizes the first column to its longest item; -2 on the last column
                    // stretches it across the remaining width.
                    listViewLicence.Columns[0].Width = -1;
                    listViewLicence.Columns[1].Width = -2;
                }
            }

            // Moving the caret to the end leaves the message unselected when the form opens.
            textBoxLicence.SelectionStart = textBoxLicence.Text.Length;
            textBoxLicence.SelectionLength = 0;
        }

        private void toolStripButtonUpgrade_Click(object sender, EventArgs e)
        {
            // Clearing the name makes the dialog open without the previously chosen file filled
            // in.
            openFileDialog.FileName = null;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string signedString;
                // The whole file is read and closed before the upgrade is attempted, so it is not
                // held open while the licence is processed.
                using (FileStream input = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    StreamReader reader = new StreamReader(input, Encoding.UTF8);
                    signedString = reader.ReadToEnd();
                }

                try
                {
                    // The display is redrawn only when the upgrade succeeds.
                    LicenceInfo.UpgradeLicence(signedString);
                    DisplayLicenceInfo();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowException(ex);
                }
            }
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
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabelSerialNumber = new System.Windows.Forms.ToolStripLabel();
            System.Windows.Forms.ToolStripSeparator toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonUpgrade = new System.Windows.Forms.ToolStripButton();
            this.textBoxLicence = new System.Windows.Forms.TextBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.listViewLicence = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelSerialNumber,
            toolStripSeparator1,
            this.toolStripButtonUpgrade});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.Size = new System.Drawing.Size(371, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // toolStripLabelSerialNumber
            // 
            this.toolStripLabelSerialNumber.Name = "toolStripLabelSerialNumber";
            this.toolStripLabelSerialNumber.Size = new System.Drawing.Size(140, 22);
            this.toolStripLabelSerialNumber.Text = "Dongle serial number: {0}";
            // 
            // toolStripButtonUpgrade
            // 
            this.toolStripButtonUpgrade.Image = global::digiCentralXMLManager.Properties.Resources.certificate_up;
            this.toolStripButtonUpgrade.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonUpgrade.Name = "toolStripButtonUpgrade";
            this.toolStripButtonUpgrade.Size = new System.Drawing.Size(72, 22);
            this.toolStripButtonUpgrade.Text = "Upgrade";
            this.toolStripButtonUpgrade.Click += new System.EventHandler(this.toolStripButtonUpgrade_Click);
            // 
            // textBoxLicence
            // 
            this.textBoxLicence.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxLicence.Location = new System.Drawing.Point(0, 25);
            this.textBoxLicence.Multiline = true;
            this.textBoxLicence.Name = "textBoxLicence";
            this.textBoxLicence.Size = new System.Drawing.Size(371, 285);
            this.textBoxLicence.TabIndex = 1;
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "txt";
            this.openFileDialog.Filter = "Licence files|*.txt|All files|*.*";
            this.openFileDialog.Title = "Open licence file";
            // 
            // listViewLicence
            // 
            this.listViewLicence.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listViewLicence.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewLicence.FullRowSelect = true;
            this.listViewLicence.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewLicence.Location = new System.Drawing.Point(0, 25);
            this.listViewLicence.MultiSelect = false;
            this.listViewLicence.Name = "listViewLicence";
            this.listViewLicence.Size = new System.Drawing.Size(371, 285);
            this.listViewLicence.TabIndex = 2;
            this.listViewLicence.UseCompatibleStateImageBehavior = false;
            this.listViewLicence.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Item";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            // 
            // Licence
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(371, 310);
            this.Controls.Add(this.textBoxLicence);
            this.Controls.Add(this.listViewLicence);
            this.Controls.Add(this.toolStrip);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Licence";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Licence";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
