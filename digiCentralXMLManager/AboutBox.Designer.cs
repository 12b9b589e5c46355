using System;
using System.Drawing;
using System.Windows.Forms;

namespace digiCentralXMLManager
{
    partial class AboutBox
    {
        private System.ComponentModel.IContainer components;
        private Label labelProductName;
        private Label labelVersion;
        private Label labelCopyright;
        private Label labelResourceLanguage;
        private ListView listAssembly;
        private Button buttonOK;
        private Button buttonMore;
        private Button buttonCopy;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            this.labelProductName = new Label();
            this.labelVersion = new Label();
            this.labelCopyright = new Label();
            this.labelResourceLanguage = new Label();
            this.listAssembly = new ListView();
            this.buttonOK = new Button();
            this.buttonMore = new Button();
            this.buttonCopy = new Button();
            TableLayoutPanel tableLayoutPanelAbout = new TableLayoutPanel();
            TableLayoutPanel tableLayoutPanelText = new TableLayoutPanel();
            ColumnHeader columnAssembly = new ColumnHeader();
            ColumnHeader columnVersion = new ColumnHeader();
            ColumnHeader columnLocation = new ColumnHeader();
            tableLayoutPanelAbout.SuspendLayout();
            tableLayoutPanelText.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelAbout
            // 
            tableLayoutPanelAbout.BackColor = SystemColors.Control;
            resources.ApplyResources(tableLayoutPanelAbout, "tableLayoutPanelAbout");
            tableLayoutPanelAbout.Controls.Add(tableLayoutPanelText, 0, 0);
            tableLayoutPanelAbout.Controls.Add(this.listAssembly, 0, 1);
            tableLayoutPanelAbout.Controls.Add(this.buttonOK, 1, 2);
            tableLayoutPanelAbout.Controls.Add(this.buttonMore, 0, 2);
            tableLayoutPanelAbout.Controls.Add(this.buttonCopy, 2, 1);
            tableLayoutPanelAbout.Name = "tableLayoutPanelAbout";
            // 
            // tableLayoutPanelText
            // 
            tableLayoutPanelText.BackColor = Color.White;
            resources.ApplyResources(tableLayoutPanelText, "tableLayoutPanelText");
            tableLayoutPanelAbout.SetColumnSpan(tableLayoutPanelText, 3);
            tableLayoutPanelText.Controls.Add(this.labelProductName, 1, 1);
            tableLayoutPanelText.Controls.Add(this.labelVersion, 1, 2);
            tableLayoutPanelText.Controls.Add(this.labelCopyright, 1, 3);
            tableLayoutPanelText.Controls.Add(this.labelResourceLanguage, 1, 5);
            tableLayoutPanelText.ForeColor = Color.Black;
            tableLayoutPanelText.Name = "tableLayoutPanelText";
            // 
            // labelProductName
            // 
            resources.ApplyResources(this.labelProductName, "labelProductName");
            this.labelProductName.ForeColor = Color.Black;
            this.labelProductName.Name = "labelProductName";
            // 
            // labelVersion
            // 
            resources.ApplyResources(this.labelVersion, "labelVersion");
            this.labelVersion.ForeColor = Color.Black;
            this.labelVersion.Name = "labelVersion";
            // 
            // labelCopyright
            // 
            resources.ApplyResources(this.labelCopyright, "labelCopyright");
            this.labelCopyright.ForeColor = Color.Black;
            this.labelCopyright.Name = "labelCopyright";
            // 
            // labelResourceLanguage
            // 
            resources.ApplyResources(this.labelResourceLanguage, "labelResourceLanguage");
            this.labelResourceLanguage.ForeColor = Color.Black;
            this.labelResourceLanguage.Name = "labelResourceLanguage";
            // 
            // listAssembly
            // 
            this.listAssembly.Columns.AddRange(new ColumnHeader[] { columnAssembly, columnVersion, columnLocation });
            tableLayoutPanelAbout.SetColumnSpan(this.listAssembly, 2);
            resources.ApplyResources(this.listAssembly, "listAssembly");
            this.listAssembly.Name = "listAssembly";
            this.listAssembly.UseCompatibleStateImageBehavior = false;
            this.listAssembly.View = View.Details;
            // 
            // columns
            // 
            resources.ApplyResources(columnAssembly, "columnAssembly");
            resources.ApplyResources(columnVersion, "columnVersion");
            resources.ApplyResources(columnLocation, "columnLocation");
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            tableLayoutPanelAbout.SetColumnSpan(this.buttonOK, 2);
            this.buttonOK.DialogResult = DialogResult.Cancel;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonMore
            // 
            this.buttonMore.FlatAppearance.BorderSize = 0;
            this.buttonMore.FlatAppearance.MouseDownBackColor = SystemColors.Control;
            this.buttonMore.FlatAppearance.MouseOverBackColor = SystemColors.Control;
            resources.ApplyResources(this.buttonMore, "buttonMore");
            this.buttonMore.Image = Properties.Resources.more;
            this.buttonMore.Name = "buttonMore";
            this.buttonMore.TabStop = false;
            this.buttonMore.UseVisualStyleBackColor = true;
            this.buttonMore.Click += new EventHandler(this.buttonMore_Click);
            this.buttonMore.MouseEnter += new EventHandler(this.buttonMore_MouseEnter);
            this.buttonMore.MouseLeave += new EventHandler(this.buttonMore_MouseLeave);
            // 
            // buttonCopy
            // 
            resources.ApplyResources(this.buttonCopy, "buttonCopy");
            this.buttonCopy.FlatAppearance.BorderSize = 0;
            this.buttonCopy.FlatAppearance.MouseDownBackColor = SystemColors.Control;
            this.buttonCopy.FlatAppearance.MouseOverBackColor = SystemColors.Control;
            this.buttonCopy.Image = Properties.Resources.copy_btn;
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.TabStop = false;
            this.buttonCopy.UseVisualStyleBackColor = false;
            this.buttonCopy.Click += new EventHandler(this.buttonCopy_Click);
            this.buttonCopy.MouseDown += new MouseEventHandler(this.buttonCopy_MouseDown);
            this.buttonCopy.MouseEnter += new EventHandler(this.buttonCopy_MouseEnter);
            this.buttonCopy.MouseLeave += new EventHandler(this.buttonCopy_MouseLeave);
            this.buttonCopy.MouseMove += new MouseEventHandler(this.buttonCopy_MouseMove);
            this.buttonCopy.MouseUp += new MouseEventHandler(this.buttonCopy_MouseUp);
            // 
            // AboutBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonOK;
            this.Controls.Add(tableLayoutPanelAbout);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            tableLayoutPanelAbout.ResumeLayout(false);
            tableLayoutPanelText.ResumeLayout(false);
            tableLayoutPanelText.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
