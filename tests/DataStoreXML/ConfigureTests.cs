/*
 * Drives the archive plug-in's configuration control inside a shown form. It checks that the
 * control starts from the stored settings, changes four of them through its child controls and
 * counts the SettingChanged events. It then saves, reloads the settings file and compares the
 * results. The four original values are captured before anything changes and are written back and
 * saved in the finally block, so later tests in the shared Service collection see the settings as
 * they were.
 */
using System;
using System.IO;
using System.Windows.Forms;
using digiCentral.DataStore;
using digiCentral.Tests.Shared;
using Xunit;
using Settings = digiCentral.DataStore.XML.Properties.ApplicationSettings;

namespace digiCentral.Tests.DataStoreXML
{
    /// <summary>
    /// The archive's Configure control as the configuration manager shows it: it shows the
    /// archive settings, reports edits and saves them to the plug-in's settings file.
    /// </summary>
    [Collection("Service")]
    public class ConfigureTests
    {
        [Fact]
        public void ConfigureControlEditsAndSavesTheArchiveSettings()
        {
            ServiceDataStore.EnsureLoaded();
            var settings = Settings.Default;
            // Boxed in the order NamingConvention, UseLocalTimezone, ArchiveFolder,
            // ArchiveFolderHierarchy; the expected array and the finally block both index into
            // this order.
            var saved = new object[] { settings.NamingConvention, settings.UseLocalTimezone, settings.ArchiveFolder, settings.ArchiveFolderHierarchy };
            var archive = ServiceDataStore.Get<ArchiveBase>("Archive");
            using (var form = new Form())
            {
                try
                {
                    // Set before ConfigureControl is read, so the control's combo box starts at 1,
                    // as the first assertion requires.
                    settings.NamingConvention = 1;
                    var control = archive.ConfigureControl;
                    form.Controls.Add(control);
                    form.Show();
                    var changes = 0;
                    // Subscribed only after the form is shown, so any events raised while the
                    // control loads its values are not counted.
                    control.SettingChanged += (sender, e) => changes++;
                    var naming = (ComboBox)control.Controls.Find("comboBoxNamingConvention", true)[0];
                    var folder = (TextBox)control.Controls.Find("textBoxArchiveFolder", true)[0];
                    Assert.Equal(1, naming.SelectedValue);
                    Assert.Equal(settings.ArchiveFolder, folder.Text);

                    // Set in code, the naming convention commits no change of its own.
                    naming.SelectedValue = 2;
                    ((CheckBox)control.Controls.Find("checkBoxUseLocalTimezone", true)[0]).Checked = !settings.UseLocalTimezone;
                    ((CheckBox)control.Controls.Find("checkBoxFolderHierarchy", true)[0]).Checked = !settings.ArchiveFolderHierarchy;
                    folder.Text = Path.Combine(ServiceDataStore.Root, "Archive2");
                    // Three events come from the two check boxes and the folder text; the naming
                    // value set in code adds none.
                    Assert.Equal(3, changes);
                    archive.SaveConfiguration();

                    // Reloads the settings after SaveConfiguration, so the comparison below sees
                    // the persisted values rather than only the edits made in memory.
                    Settings.LoadSettings();
                    Assert.Equal(new object[] { 2, !(bool)saved[1], folder.Text, !(bool)saved[3] },
                        new object[] { Settings.Default.NamingConvention, Settings.Default.UseLocalTimezone, Settings.Default.ArchiveFolder, Settings.Default.ArchiveFolderHierarchy });
                }
                finally
                {
                    Settings.Default.NamingConvention = (int)saved[0];
                    Settings.Default.UseLocalTimezone = (bool)saved[1];
                    Settings.Default.ArchiveFolder = (string)saved[2];
                    Settings.Default.ArchiveFolderHierarchy = (bool)saved[3];
                    Settings.SaveSettings();
                }
            }
        }
    }
}
