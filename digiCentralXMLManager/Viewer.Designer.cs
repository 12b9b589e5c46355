namespace digiCentralXMLManager
{
    partial class Viewer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolStripButton toolStripButtonAbout;
        private System.Windows.Forms.ToolStripButton toolStripButtonNew;
        private System.Windows.Forms.ToolStripButton toolStripButtonEdit;
        private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
        private System.Windows.Forms.ToolStripButton toolStripButtonRefresh;
        private System.Windows.Forms.DataGridView dataGridDetails;
        private System.Windows.Forms.BindingSource bindingSource;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;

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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
            System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Viewer));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Devices");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Firmware");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Employees");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Vehicles");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Company Cards");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Scheduled Driver Card requests");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Scheduled Vehicle Unit requests");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Tachograph data requests");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("{0}", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8});
            this.toolStripLeftJustified = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonEdit = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRefresh = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonDefaultSchedule = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonBulkUpgrade = new System.Windows.Forms.ToolStripButton();
            this.toolStripRightJustified = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonLicence = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonAbout = new System.Windows.Forms.ToolStripButton();
            this.dataGridDetails = new System.Windows.Forms.DataGridView();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.treeView = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            tableLayoutPanel.SuspendLayout();
            this.toolStripLeftJustified.SuspendLayout();
            this.toolStripRightJustified.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridDetails)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel.Controls.Add(this.toolStripLeftJustified, 0, 0);
            tableLayoutPanel.Controls.Add(this.toolStripRightJustified, 1, 0);
            tableLayoutPanel.Controls.Add(this.dataGridDetails, 0, 1);
            tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 2;
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel.Size = new System.Drawing.Size(974, 450);
            tableLayoutPanel.TabIndex = 0;
            // 
            // toolStripLeftJustified
            // 
            this.toolStripLeftJustified.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripLeftJustified.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonNew,
            this.toolStripButtonEdit,
            this.toolStripButtonDelete,
            toolStripSeparator1,
            this.toolStripButtonRefresh,
            this.toolStripSeparator2,
            this.toolStripButtonDefaultSchedule,
            this.toolStripButtonBulkUpgrade});
            this.toolStripLeftJustified.Location = new System.Drawing.Point(0, 0);
            this.toolStripLeftJustified.Name = "toolStripLeftJustified";
            this.toolStripLeftJustified.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripLeftJustified.Size = new System.Drawing.Size(876, 25);
            this.toolStripLeftJustified.TabIndex = 0;
            // 
            // toolStripButtonNew
            // 
            this.toolStripButtonNew.Image = global::digiCentralXMLManager.Properties.Resources.add;
            this.toolStripButtonNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonNew.Name = "toolStripButtonNew";
            this.toolStripButtonNew.Size = new System.Drawing.Size(51, 22);
            this.toolStripButtonNew.Text = "New";
            this.toolStripButtonNew.Click += new System.EventHandler(this.toolStripButtonNew_Click);
            // 
            // toolStripButtonEdit
            // 
            this.toolStripButtonEdit.Image = global::digiCentralXMLManager.Properties.Resources.edit;
            this.toolStripButtonEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonEdit.Name = "toolStripButtonEdit";
            this.toolStripButtonEdit.Size = new System.Drawing.Size(47, 22);
            this.toolStripButtonEdit.Text = "Edit";
            this.toolStripButtonEdit.Click += new System.EventHandler(this.toolStripButtonEdit_Click);
            // 
            // toolStripButtonDelete
            // 
            this.toolStripButtonDelete.Image = global::digiCentralXMLManager.Properties.Resources.delete;
            this.toolStripButtonDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Size = new System.Drawing.Size(60, 22);
            this.toolStripButtonDelete.Text = "Delete";
            this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonRefresh
            // 
            this.toolStripButtonRefresh.Image = global::digiCentralXMLManager.Properties.Resources.refresh;
            this.toolStripButtonRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Size = new System.Drawing.Size(66, 22);
            this.toolStripButtonRefresh.Text = "Refresh";
            this.toolStripButtonRefresh.Click += new System.EventHandler(this.toolStripButtonRefresh_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator2.Visible = false;
            // 
            // toolStripButtonDefaultSchedule
            // 
            this.toolStripButtonDefaultSchedule.Image = global::digiCentralXMLManager.Properties.Resources.calendar;
            this.toolStripButtonDefaultSchedule.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDefaultSchedule.Name = "toolStripButtonDefaultSchedule";
            this.toolStripButtonDefaultSchedule.Size = new System.Drawing.Size(115, 22);
            this.toolStripButtonDefaultSchedule.Text = "Default schedule";
            this.toolStripButtonDefaultSchedule.Visible = false;
            this.toolStripButtonDefaultSchedule.Click += new System.EventHandler(this.toolStripButtonDefaultSchedule_Click);
            // 
            // toolStripButtonBulkUpgrade
            // 
            this.toolStripButtonBulkUpgrade.Image = global::digiCentralXMLManager.Properties.Resources.plus_multiple;
            this.toolStripButtonBulkUpgrade.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonBulkUpgrade.Name = "toolStripButtonBulkUpgrade";
            this.toolStripButtonBulkUpgrade.Size = new System.Drawing.Size(97, 22);
            this.toolStripButtonBulkUpgrade.Text = "Bulk upgrade";
            this.toolStripButtonBulkUpgrade.Visible = false;
            this.toolStripButtonBulkUpgrade.Click += new System.EventHandler(this.toolStripButtonBulkUpgrade_Click);
            // 
            // toolStripRightJustified
            // 
            this.toolStripRightJustified.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripRightJustified.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonLicence,
            this.toolStripButtonAbout});
            this.toolStripRightJustified.Location = new System.Drawing.Point(876, 0);
            this.toolStripRightJustified.Name = "toolStripRightJustified";
            this.toolStripRightJustified.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripRightJustified.Size = new System.Drawing.Size(98, 25);
            this.toolStripRightJustified.TabIndex = 1;
            // 
            // toolStripButtonLicence
            // 
            this.toolStripButtonLicence.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonLicence.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLicence.Image")));
            this.toolStripButtonLicence.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLicence.Name = "toolStripButtonLicence";
            this.toolStripButtonLicence.Size = new System.Drawing.Size(51, 22);
            this.toolStripButtonLicence.Text = "Licence";
            this.toolStripButtonLicence.Click += new System.EventHandler(this.toolStripButtonLicence_Click);
            // 
            // toolStripButtonAbout
            // 
            this.toolStripButtonAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonAbout.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAbout.Image")));
            this.toolStripButtonAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAbout.Name = "toolStripButtonAbout";
            this.toolStripButtonAbout.Size = new System.Drawing.Size(44, 22);
            this.toolStripButtonAbout.Text = "About";
            this.toolStripButtonAbout.Click += new System.EventHandler(this.toolStripButtonAbout_Click);
            // 
            // dataGridDetails
            // 
            this.dataGridDetails.AllowUserToAddRows = false;
            this.dataGridDetails.AllowUserToDeleteRows = false;
            this.dataGridDetails.AllowUserToResizeRows = false;
            this.dataGridDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridDetails.AutoGenerateColumns = false;
            this.dataGridDetails.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridDetails.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridDetails.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            tableLayoutPanel.SetColumnSpan(this.dataGridDetails, 2);
            this.dataGridDetails.DataSource = this.bindingSource;
            this.dataGridDetails.GridColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridDetails.Location = new System.Drawing.Point(0, 25);
            this.dataGridDetails.Margin = new System.Windows.Forms.Padding(0);
            this.dataGridDetails.Name = "dataGridDetails";
            this.dataGridDetails.ReadOnly = true;
            this.dataGridDetails.RowHeadersWidth = 46;
            this.dataGridDetails.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridDetails.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridDetails.Size = new System.Drawing.Size(974, 425);
            this.dataGridDetails.TabIndex = 2;
            this.dataGridDetails.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridDetails_CellDoubleClick);
            this.dataGridDetails.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridDetails_CellFormatting);
            this.dataGridDetails.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridDetails_DataError);
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(124)))), ((int)(((byte)(161)))), ((int)(((byte)(206)))));
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.treeView);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(tableLayoutPanel);
            this.splitContainer.Size = new System.Drawing.Size(1176, 450);
            this.splitContainer.SplitterDistance = 198;
            this.splitContainer.TabIndex = 0;
            this.splitContainer.TabStop = false;
            // 
            // treeView
            // 
            this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.ImageIndex = 0;
            this.treeView.ImageList = this.imageList;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Name = "treeView";
            treeNode1.Name = "nodeDevices";
            treeNode1.Text = "Devices";
            treeNode2.Name = "nodeFirmware";
            treeNode2.Text = "Firmware";
            treeNode3.Name = "nodeEmployees";
            treeNode3.Text = "Employees";
            treeNode4.Name = "nodeVehicles";
            treeNode4.Text = "Vehicles";
            treeNode5.Name = "nodeCompanyCards";
            treeNode5.Text = "Company Cards";
            treeNode6.Name = "nodeScheduledDC";
            treeNode6.Text = "Scheduled Driver Card requests";
            treeNode7.Name = "nodeScheduledVU";
            treeNode7.Text = "Scheduled Vehicle Unit requests";
            treeNode8.Name = "nodeTachographData";
            treeNode8.Text = "Tachograph data requests";
            treeNode9.Name = "nodeRoot";
            treeNode9.Text = "{0}";
            this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode9});
            this.treeView.SelectedImageIndex = 0;
            this.treeView.ShowRootLines = false;
            this.treeView.Size = new System.Drawing.Size(198, 450);
            this.treeView.TabIndex = 0;
            this.treeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeCollapse);
            this.treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeSelect);
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.treeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            this.treeView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_KeyUp);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // Viewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1176, 450);
            this.Controls.Add(this.splitContainer);
            this.Name = "Viewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Viewer";
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            this.toolStripLeftJustified.ResumeLayout(false);
            this.toolStripLeftJustified.PerformLayout();
            this.toolStripRightJustified.ResumeLayout(false);
            this.toolStripRightJustified.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridDetails)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
