using System;
using System.Drawing;
using System.Windows.Forms;
using ObveRix.Utilities;

namespace digiCentralConfigurationManager
{
	/// <summary>
	/// Shows the application title, version and copyright while the program starts.
	/// </summary>
	public class SplashScreen : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label applicationTitle;
		private System.Windows.Forms.Label version;
		private System.Windows.Forms.Label copyright;

		/// <summary>
		/// Initializes a new instance of the <see cref="SplashScreen"/> class.
		/// </summary>
		public SplashScreen()
		{
			InitializeComponent();

			this.Icon = Properties.Resources.App;

			// The title keeps its own larger font; the other labels take the standard font.
			Font font = this.applicationTitle.Font;
			FontHelper.UseStandardFont(this.Controls);
			this.applicationTitle.Font = font;

			this.applicationTitle.Text = ApplicationInfo.Title;

			// The designer text of this label is the format string; its placeholders 0 to 3 take
			// major, minor, build and revision.
			this.version.Text = String.Format(this.version.Text,
				ApplicationInfo.Version.Major,
				ApplicationInfo.Version.Minor,
				ApplicationInfo.Version.Build,
				ApplicationInfo.Version.Revision);

			this.copyright.Text = ApplicationInfo.Copyright;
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
			this.applicationTitle = new System.Windows.Forms.Label();
			this.version = new System.Windows.Forms.Label();
			this.copyright = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// applicationTitle
			// 
			this.applicationTitle.BackColor = System.Drawing.Color.Transparent;
			this.applicationTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
			this.applicationTitle.ForeColor = System.Drawing.Color.White;
			this.applicationTitle.Location = new System.Drawing.Point(12, 40);
			this.applicationTitle.Name = "applicationTitle";
			this.applicationTitle.Size = new System.Drawing.Size(440, 60);
			this.applicationTitle.TabIndex = 0;
			this.applicationTitle.Text = "Application Title";
			this.applicationTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// version
			// 
			this.version.BackColor = System.Drawing.Color.Transparent;
			this.version.ForeColor = System.Drawing.Color.White;
			this.version.Location = new System.Drawing.Point(12, 150);
			this.version.Name = "version";
			this.version.Size = new System.Drawing.Size(440, 17);
			this.version.TabIndex = 1;
			this.version.Text = "Version {0}.{1}.{2}.{3}";
			// 
			// copyright
			// 
			this.copyright.BackColor = System.Drawing.Color.Transparent;
			this.copyright.ForeColor = System.Drawing.Color.White;
			this.copyright.Location = new System.Drawing.Point(12, 170);
			this.copyright.Name = "copyright";
			this.copyright.Size = new System.Drawing.Size(440, 17);
			this.copyright.TabIndex = 2;
			this.copyright.Text = "Copyright";
			// 
			// SplashScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.SteelBlue;
			this.ClientSize = new System.Drawing.Size(464, 200);
			this.ControlBox = false;
			this.Controls.Add(this.applicationTitle);
			this.Controls.Add(this.version);
			this.Controls.Add(this.copyright);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
