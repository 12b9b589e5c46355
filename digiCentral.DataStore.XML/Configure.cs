/*
 * Loads the stored archive settings into the panel's controls when it is built, reports user edits
 * through OnSettingChanged, and writes the control values back when SaveConfiguration is called.
 * While ShowArchiveInfo fills the controls it sets isCodeUpdating, so Setting_Changed ignores the
 * change events that loading fires. A CellPaint handler draws separator lines in two spacer rows.
 */
using digiCentral.DataStore.XML.Properties;
using ObveRix.Utilities;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace digiCentral.DataStore.XML
{
    public partial class Configure : ConfigureControlBase
    {
        /// <summary>
        /// True only while ShowArchiveInfo fills the controls, so programmatic loading is not
        /// reported as a user edit.
        /// </summary>
        private bool isCodeUpdating;

        public Configure()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it writes into the controls created there.
            ShowArchiveInfo();
        }

        #region Public Methods

        public void SaveConfiguration()
        {
            // SelectedValue holds the item's Index, because LoadNamingConventions sets ValueMember
            // to "Index".
            ApplicationSettings.Default.NamingConvention = (int)comboBoxNamingConvention.SelectedValue;
            ApplicationSettings.Default.UseLocalTimezone = checkBoxUseLocalTimezone.Checked;
            ApplicationSettings.Default.ArchiveFolder = textBoxArchiveFolder.Text;
            ApplicationSettings.Default.ArchiveFolderHierarchy = checkBoxFolderHierarchy.Checked;
            ApplicationSettings.SaveSettings();
        }

        #endregion

        #region Control Event Handlers

        private void buttonBrowseArchive_Click(object sender, EventArgs e)
        {
            // Seeds the dialog with the current text; on cancel the text box stays unchanged.
            folderBrowserDialog.SelectedPath = textBoxArchiveFolder.Text;
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // Not guarded by isCodeUpdating, so this raises TextChanged and reports a setting
                // change.
                textBoxArchiveFolder.Text = folderBrowserDialog.SelectedPath;
                textBoxArchiveFolder.SelectAll();
                ActiveControl = textBoxArchiveFolder;
            }
        }

        private void tableLayoutPanelArchive_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            switch (e.Row)
            {
                // Rows 4 and 8 are the 15-pixel spacer rows of the layout; a line is drawn across
                // the vertical middle of each of their cells.
                case 4:
                case 8:
                    {
                        Rectangle bounds = e.CellBounds;
                        int left = 0;
                        int right = 0;

                        if (e.Column == 0)
                        {
                            left = 3;
                        }
                        else
                        {
                            right = -6;
                        }

                        // With integer division, a cell spanning top 60 to bottom 75 gets its line
                        // at y = 60 + 7 = 67.
                        e.Graphics.DrawLine(SystemPens.ControlDark, bounds.Left + left, bounds.Top + ((bounds.Bottom - bounds.Top) / 2), bounds.Right + right, bounds.Top + ((bounds.Bottom - bounds.Top) / 2));
                        break;
                    }
            }
        }

        private void Setting_Changed(object sender, EventArgs e)
        {
            if (!isCodeUpdating) { OnSettingChanged(e); }
        }

        #endregion

        #region Methods

        private void ShowArchiveInfo()
        {
            try
            {
                isCodeUpdating = true;

                LoadNamingConventions(ApplicationSettings.Default.NamingConvention);
                checkBoxUseLocalTimezone.Checked = ApplicationSettings.Default.UseLocalTimezone;
                textBoxArchiveFolder.Text = ApplicationSettings.Default.ArchiveFolder;
                checkBoxFolderHierarchy.Checked = ApplicationSettings.Default.ArchiveFolderHierarchy;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowException(ex);
            }
            finally
            {
                // Resets the flag even when loading throws, so later user edits are still
                // reported.
                isCodeUpdating = false;
            }
        }

        private void LoadNamingConventions(int value)
        {
            comboBoxNamingConvention.DataSource = new Valnenix.digiDevice.NamingConventions();
            comboBoxNamingConvention.DisplayMember = "Description";
            comboBoxNamingConvention.ValueMember = "Index";
            // Set after ValueMember, so the stored number is matched against each item's Index.
            comboBoxNamingConvention.SelectedValue = value;
        }

        #endregion
    }
}
