namespace digiCentral.DataStore.XML
{
    partial class Configure
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonBrowseArchive = new System.Windows.Forms.Button();
            this.checkBoxFolderHierarchy = new System.Windows.Forms.CheckBox();
            this.comboBoxNamingConvention = new System.Windows.Forms.ComboBox();
            this.textBoxArchiveFolder = new System.Windows.Forms.TextBox();
            this.checkBoxUseLocalTimezone = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanelArchive;
            System.Windows.Forms.Label Label5;
            System.Windows.Forms.Label label4;
            tableLayoutPanelArchive = new System.Windows.Forms.TableLayoutPanel();
            Label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            tableLayoutPanelArchive.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelArchive
            // 
            tableLayoutPanelArchive.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanelArchive.ColumnCount = 2;
            tableLayoutPanelArchive.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelArchive.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanelArchive.Controls.Add(this.buttonBrowseArchive, 1, 6);
            tableLayoutPanelArchive.Controls.Add(this.checkBoxFolderHierarchy, 0, 7);
            tableLayoutPanelArchive.Controls.Add(Label5, 0, 1);
            tableLayoutPanelArchive.Controls.Add(this.comboBoxNamingConvention, 0, 2);
            tableLayoutPanelArchive.Controls.Add(this.textBoxArchiveFolder, 0, 6);
            tableLayoutPanelArchive.Controls.Add(label4, 0, 5);
            tableLayoutPanelArchive.Controls.Add(this.checkBoxUseLocalTimezone, 0, 3);
            tableLayoutPanelArchive.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanelArchive.Name = "tableLayoutPanelArchive";
            tableLayoutPanelArchive.RowCount = 10;
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 19F));
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            tableLayoutPanelArchive.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelArchive.Size = new System.Drawing.Size(494, 359);
            tableLayoutPanelArchive.TabIndex = 3;
            tableLayoutPanelArchive.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tableLayoutPanelArchive_CellPaint);
            // 
            // buttonBrowseArchive
            // 
            this.buttonBrowseArchive.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonBrowseArchive.Location = new System.Drawing.Point(467, 115);
            this.buttonBrowseArchive.Name = "buttonBrowseArchive";
            this.buttonBrowseArchive.Size = new System.Drawing.Size(24, 22);
            this.buttonBrowseArchive.TabIndex = 9;
            this.buttonBrowseArchive.Text = "…";
            this.buttonBrowseArchive.UseVisualStyleBackColor = true;
            this.buttonBrowseArchive.Click += new System.EventHandler(this.buttonBrowseArchive_Click);
            // 
            // checkBoxFolderHierarchy
            // 
            this.checkBoxFolderHierarchy.AutoSize = true;
            this.checkBoxFolderHierarchy.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxFolderHierarchy.Location = new System.Drawing.Point(4, 144);
            this.checkBoxFolderHierarchy.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxFolderHierarchy.Name = "checkBoxFolderHierarchy";
            this.checkBoxFolderHierarchy.Size = new System.Drawing.Size(456, 17);
            this.checkBoxFolderHierarchy.TabIndex = 10;
            this.checkBoxFolderHierarchy.Text = "Place downloaded files into the sub-folder of the Driver or Vehicle.";
            this.checkBoxFolderHierarchy.CheckedChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // Label5
            // 
            Label5.AutoSize = true;
            tableLayoutPanelArchive.SetColumnSpan(Label5, 2);
            Label5.Dock = System.Windows.Forms.DockStyle.Fill;
            Label5.Location = new System.Drawing.Point(3, 19);
            Label5.Name = "Label5";
            Label5.Size = new System.Drawing.Size(488, 13);
            Label5.TabIndex = 0;
            Label5.Text = "When files are archived through digiCentral they will be named according to a st" +
    "andard convention.";
            // 
            // comboBoxNamingConvention
            // 
            this.comboBoxNamingConvention.FormattingEnabled = true;
            this.comboBoxNamingConvention.Location = new System.Drawing.Point(4, 36);
            this.comboBoxNamingConvention.Margin = new System.Windows.Forms.Padding(4);
            this.comboBoxNamingConvention.Name = "comboBoxNamingConvention";
            this.comboBoxNamingConvention.Size = new System.Drawing.Size(198, 21);
            this.comboBoxNamingConvention.TabIndex = 1;
            this.comboBoxNamingConvention.SelectionChangeCommitted += new System.EventHandler(this.Setting_Changed);
            // 
            // textBoxArchiveFolder
            // 
            this.textBoxArchiveFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxArchiveFolder.Location = new System.Drawing.Point(4, 116);
            this.textBoxArchiveFolder.Margin = new System.Windows.Forms.Padding(4);
            this.textBoxArchiveFolder.Name = "textBoxArchiveFolder";
            this.textBoxArchiveFolder.Size = new System.Drawing.Size(456, 20);
            this.textBoxArchiveFolder.TabIndex = 8;
            this.textBoxArchiveFolder.TextChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // label4
            // 
            label4.AutoSize = true;
            tableLayoutPanelArchive.SetColumnSpan(label4, 2);
            label4.Dock = System.Windows.Forms.DockStyle.Fill;
            label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label4.Location = new System.Drawing.Point(3, 99);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(488, 13);
            label4.TabIndex = 4;
            label4.Text = "Files will be copied to the Archive folder:";
            // 
            // checkBoxUseLocalTimezone
            // 
            this.checkBoxUseLocalTimezone.AutoSize = true;
            tableLayoutPanelArchive.SetColumnSpan(this.checkBoxUseLocalTimezone, 2);
            this.checkBoxUseLocalTimezone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBoxUseLocalTimezone.Location = new System.Drawing.Point(3, 64);
            this.checkBoxUseLocalTimezone.Name = "checkBoxUseLocalTimezone";
            this.checkBoxUseLocalTimezone.Size = new System.Drawing.Size(488, 17);
            this.checkBoxUseLocalTimezone.TabIndex = 21;
            this.checkBoxUseLocalTimezone.Text = "Use the local time zone on the server when writing the Download Date in the file " +
    "name.";
            this.checkBoxUseLocalTimezone.UseVisualStyleBackColor = true;
            this.checkBoxUseLocalTimezone.CheckedChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // folderBrowserDialog
            // 
            this.folderBrowserDialog.Description = "Select the location of the folder:";
            // 
            // Configure
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(tableLayoutPanelArchive);
            this.Name = "Configure";
            this.Size = new System.Drawing.Size(494, 359);
            tableLayoutPanelArchive.ResumeLayout(false);
            tableLayoutPanelArchive.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.Button buttonBrowseArchive;
        internal System.Windows.Forms.CheckBox checkBoxFolderHierarchy;
        internal System.Windows.Forms.ComboBox comboBoxNamingConvention;
        internal System.Windows.Forms.CheckBox checkBoxUseLocalTimezone;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.TextBox textBoxArchiveFolder;
    }
}
