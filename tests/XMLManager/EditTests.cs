/*
 * Drives the manager's Viewer form against a sample store through its toolbar buttons and its grid
 * double-click handler, then checks both the XML files saved in the store's folders and the rows
 * the grid shows afterwards. Each test makes its own XMLManagerStore in a using block, fills it
 * with Sample, opens a Viewer, picks a tree node with Select and answers the dialogs an action
 * opens through the handlers given to Dialogs. The class is in the Service collection, so its
 * tests run one after another with the other tests that change process-wide settings.
 */
extern alias XMLManager;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using static digiCentral.Tests.XMLManager.XMLManagerStore;

namespace digiCentral.Tests.XMLManager
{
    [Collection("Service")]
    public class EditTests
    {
        /// <summary>
        /// Reads one child element of a saved file's root as a string; a missing element gives
        /// null, since the XElement-to-string conversion returns null for a null element.
        /// </summary>
        static string Value(string file, string element) => (string)XDocument.Load(file).Root.Element(element);

        /// <summary>
        /// New makes an authorised company card with the next key; Edit (button or double-click)
        /// saves a device, an employee, a vehicle and a company card through their own Save.
        /// </summary>
        [Fact]
        public void NewAndEditSaveTheEntry()
        {
            using (var store = new XMLManagerStore())
            {
                store.Sample();
                var viewer = store.Viewer();

                // grid is reassigned from Select for each node below, and Cells and SelectRows
                // then work on the grid of the node just chosen.
                var grid = Select(viewer, "nodeCompanyCards");
                using (new Dialogs(f => { Find<TextBox>(f, "textBoxDescription").Text = "Depot"; Click(f, "buttonOK"); }))
                    Press(viewer, "toolStripButtonNew");
                // The new card is found by its description, not by file name; Single fails if no
                // saved card, or more than one, has that description.
                var card = Directory.GetFiles(Folder("CompanyCardFolder")).Single(f => Value(f, "Description") == "Depot");
                Assert.Equal("true", Value(card, "Authorised"));
                // Two Key cells after New: the card just created plus one more already in the
                // sample.
                Assert.Equal(2, Cells(grid, "Key").Length);

                grid = Select(viewer, "nodeDevices");
                string[] groups = null;
                // The handler copies the group box's items before changing its text, so the
                // assertion below can check which groups the dialog offered.
                using (new Dialogs(f => { var box = Find<ComboBox>(f, "comboBoxGroupName"); groups = box.Items.Cast<string>().ToArray(); box.Text = "East"; Click(f, "buttonOK"); }))
                    Call(viewer, "dataGridDetails_CellDoubleClick", grid, new DataGridViewCellEventArgs(0, 0));
                // The offered groups are North and South only, so East is a new name typed into
                // the box rather than one picked from its list.
                Assert.Equal(new[] { "North", "South" }, groups);
                Assert.Equal("East", Value(Path.Combine(Folder("DevicesFolder"), "19000001.xml"), "GroupName"));
                Assert.Equal("East", Cells(grid, "GroupName")[0]);

                grid = Select(viewer, "nodeEmployees");
                // Row index 1 is selected before Edit is pressed; the file checked below is
                // DRV0000000000002, so that employee is expected at index 1.
                SelectRows(grid, 1);
                using (new Dialogs(f => { Find<TextBox>(f, "textBoxSurname").Text = "Baker"; Click(f, "buttonOK"); }))
                    Press(viewer, "toolStripButtonEdit");
                Assert.Equal("Baker", Value(Path.Combine(Folder("EmployeesFolder"), "DRV0000000000002.xml"), "Surname"));

                grid = Select(viewer, "nodeVehicles");
                // Choosing index 0 of the company-card box is expected to clear the vehicle's
                // card: both the saved file and the grid cell end up empty.
                using (new Dialogs(f => { Find<ComboBox>(f, "comboBoxCompanyCard").SelectedIndex = 0; Click(f, "buttonOK"); }))
                    Call(viewer, "dataGridDetails_CellDoubleClick", grid, new DataGridViewCellEventArgs(0, 0));
                Assert.Equal("", Value(Path.Combine(Folder("VehiclesFolder"), "AB12CDE.xml"), "CompanyCard"));
                Assert.Equal("", Cells(grid, "CompanyCardDisplayText").Single());

                // Cancel saves nothing.
                grid = Select(viewer, "nodeCompanyCards");
                // The whole file text is kept before the cancelled edit, so the comparison catches
                // any write at all, not just a changed description.
                var before = File.ReadAllText(card);
                // The double-clicked row is looked up by its Depot description, so the test does
                // not depend on where the new card sits in the grid.
                using (new Dialogs(f => { Find<TextBox>(f, "textBoxDescription").Text = "Lost"; Click(f, "buttonCancel"); }))
                    Call(viewer, "dataGridDetails_CellDoubleClick", grid, new DataGridViewCellEventArgs(0, Cells(grid, "Description").ToList().IndexOf("Depot")));
                Assert.Equal(before, File.ReadAllText(card));
            }
        }

        /// <summary>
        /// Delete on each node asks about the row with the node's own text and removes it on Yes.
        /// </summary>
        [Theory]
        [InlineData("nodeDevices", "Delete device 19000001?")]
        [InlineData("nodeFirmware", "Delete the firmware upgrade of device 19000001?")]
        [InlineData("nodeEmployees", "Delete employee Al Brown?")]
        [InlineData("nodeVehicles", "Delete vehicle AB12CDE?")]
        [InlineData("nodeCompanyCards", "Delete company card ")]
        [InlineData("nodeScheduledDC", "Delete the schedule of DRV0000000000001?")]
        [InlineData("nodeScheduledVU", "Delete the schedule of AB12CDE?")]
        [InlineData("nodeTachographData", "Delete tachograph data request 7?")]
        public void DeleteRemovesTheRowOnYes(string node, string prompt)
        {
            using (var store = new XMLManagerStore())
            {
                store.Sample();
                var viewer = store.Viewer();
                var grid = Select(viewer, node);
                // Row count before the delete; the grid must show exactly one row fewer
                // afterwards.
                var rows = grid.Rows.Count;
                // Only the first row is selected, so one prompt is expected and the single handler
                // answers it with Yes.
                SelectRows(grid, 0);

                string shown = null;
                using (new Dialogs(f => { shown = Find<Label>(f, "labelPrompt").Text; Click(f, "buttonYes"); }))
                    Press(viewer, "toolStripButtonDelete");

                // StartsWith lets the company-card prompt, whose expected text stops after "card
                // ", match whatever identifies the card.
                Assert.StartsWith(prompt, shown);
                // The list is read again from the store after a delete.
                Assert.Equal(rows - 1, grid.Rows.Count);
            }
        }

        /// <summary>
        /// Over several rows: No keeps a row, Yes to all deletes the rest without asking again, and
        /// Cancel stops with nothing deleted.
        /// </summary>
        [Fact]
        public void DeleteAnswersNoYesToAllAndCancel()
        {
            using (var store = new XMLManagerStore())
            {
                store.Sample();
                var viewer = store.Viewer();
                var grid = Select(viewer, "nodeDevices");
                var asked = new List<string>();

                // Three device rows are selected; the first handler answers No and the second Yes
                // to all, and no handler is given for a third prompt.
                SelectRows(grid, 0, 1, 2);
                using (new Dialogs(
                    f => { asked.Add(Find<Label>(f, "labelPrompt").Text); Click(f, "buttonNo"); },
                    f => { asked.Add(Find<Label>(f, "labelPrompt").Text); Click(f, "buttonYesToAll"); }))
                    Press(viewer, "toolStripButtonDelete");
                // Single fails unless exactly one device row is left after the deletes.
                var kept = Cells(grid, "SerialNumber").Single();
                // Two prompts for three rows: after Yes to all, the third row was deleted without
                // being asked about.
                Assert.Equal(2, asked.Count);
                // The kept serial appears in the first prompt, so No kept the row asked about
                // first.
                Assert.Contains(kept, asked[0]);
                Assert.Single(Directory.GetFiles(Folder("DevicesFolder")));

                SelectRows(grid, 0);
                // Cancel on the one remaining row must leave its file in place.
                using (new Dialogs(f => Click(f, "buttonCancel")))
                    Press(viewer, "toolStripButtonDelete");
                Assert.Single(Directory.GetFiles(Folder("DevicesFolder")));
            }
        }
    }
}
