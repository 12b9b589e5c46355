/*
 * Checks the Licence and About dialogs of the manager's Viewer. The first test saves an extra
 * device in a licensed sample store and expects the device grid, a message box and the Licence
 * dialog to report how the licence is used; the second opens About on an unlicensed store, expands
 * its details, copies them to the clipboard and disposes the form itself.
 */
extern alias XMLManager;

using System.Linq;
using System.Windows.Forms;
using digiCentral.DataStore.XML;
using Xunit;
using static digiCentral.Tests.XMLManager.XMLManagerStore;

namespace digiCentral.Tests.XMLManager
{
    [Collection("Service")]
    public class LicenceAboutTests
    {
        /// <summary>
        /// With a licence in place the Licence dialog lists it with the tokens the devices use,
        /// and says so when a device's type is not permitted; the Viewer marks that device.
        /// </summary>
        [Fact]
        public void LicenceDialogListsTheLicenceAndItsUse()
        {
            using (var store = new XMLManagerStore())
            {
                store.Sample();
                // Saved straight through DeviceXML, this device is expected as the fourth grid
                // row, the one the licence does not permit.
                new DeviceXML { SerialNumber = "99000001" }.Save();
                var viewer = store.Viewer();
                var grid = Select(viewer, "nodeDevices");
                // Each row's first cell is formatted before its ErrorText is read; a null error
                // text counts as empty, so rows without an error compare as "".
                Assert.Equal(new[] { "", "", "", "The licence does not permit this device type." },
                    grid.Rows.Cast<DataGridViewRow>().Select(r => { _ = r.Cells[0].FormattedValue; return r.ErrorText ?? ""; }));

                string notPermitted = null;
                string[] rows = null;
                string label = null;
                // Pressing Licence is expected to show the not-permitted message box first and
                // then the Licence dialog; each handler records its text and closes the form.
                using (new Dialogs(
                    f => { notPermitted = Get<string>(f, "msgbox_text"); f.Close(); },
                    f =>
                    {
                        // Each licence row is recorded as its text and first subitem joined by
                        // "=".
                        rows = Get<ListView>(f, "listViewLicence").Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text).ToArray();
                        label = Get<ToolStripLabel>(f, "toolStripLabelSerialNumber").Text;
                        f.Close();
                    }))
                    Press(viewer, "toolStripButtonLicence");

                Assert.Equal("The licence does not permit this device type.", notPermitted);
                Assert.Equal("Dongle serial number: " + DongleSerialNumber, label);
                // The rows are compared in order, with the dongle serial the store exposes in the
                // first one.
                Assert.Equal(new[] { "Serial number=" + DongleSerialNumber, "Application=digiCentral XML", "Tokens=20", "Used tokens=5" }, rows);
            }
        }

        /// <summary>
        /// About shows the product and version, opens once, lists the assemblies it uses (its own
        /// first) under Details, and Copy puts all of it on the clipboard.
        /// </summary>
        [Fact]
        public void AboutListsTheAssembliesAndCopiesThem()
        {
            // licensed: false, so About is shown with no licence in place and no sample data.
            using (var store = new XMLManagerStore(licensed: false))
            {
                var viewer = store.Viewer();
                Press(viewer, "toolStripButtonAbout");
                // About is pressed twice; Single below fails if the second press opened another
                // AboutBox.
                Press(viewer, "toolStripButtonAbout");
                // Only an AboutBox from the Viewer's own assembly matches, so a same-named form
                // from another loaded assembly is ignored.
                var about = Application.OpenForms.Cast<Form>().Single(f => f.Name == "AboutBox" && f.GetType().Assembly == viewer.GetType().Assembly);
                try
                {
                    Assert.Equal("About digiCentral XML Manager", about.Text);
                    Assert.Equal("Version 1.0.0.0", Get<Label>(about, "labelVersion").Text);
                    var list = Get<ListView>(about, "listAssembly");
                    // The assembly list starts hidden; buttonMore shows it and makes the form
                    // taller.
                    Assert.False(list.Visible);

                    var height = about.Height;
                    Click(about, "buttonMore");
                    Assert.True(list.Visible);
                    Assert.True(about.Height > height);
                    var names = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
                    // The manager's own assembly must come first; the others only need to be
                    // listed.
                    Assert.Equal("digiCentralXMLManager", names[0]);
                    Assert.Contains("digiCentral.DataStore.XML", names);
                    Assert.Contains("Valnenix.digiDevice", names);

                    // Copy writes the dialog's text to the clipboard, which GetText reads back.
                    Click(about, "buttonCopy");
                    var text = Clipboard.GetText();
                    Assert.StartsWith("Fabrikam digiCentral XML Manager", text);
                    Assert.Contains("digiCentral.DataStore.XML, 1.00.0.0", text);
                }
                finally
                {
                    // Disposed in finally, so a failing assert does not leave an AboutBox open for
                    // later tests that search Application.OpenForms.
                    about.Dispose();
                }
            }
        }
    }
}
