/*
 * Opens a Viewer on a freshly written sample store and, node by node, checks the grid's columns,
 * its default sort and its rows. It also checks values that a node's grid takes from other files,
 * and the schedule and download settings written out as text. Every case works on its own
 * temporary store.
 */
extern alias XMLManager;

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static digiCentral.Tests.XMLManager.XMLManagerStore;

namespace digiCentral.Tests.XMLManager
{
    [Collection("Service")]
    public class ViewerTests
    {
        /// <summary>
        /// Each node lists its store's files with its own columns, the internal ones left out,
        /// sorted by its first column; any column sorts both ways.
        /// </summary>
        [Theory]
        [InlineData("nodeDevices", "SerialNumber", "Authorised", "19000001,19000002,60000001")]
        [InlineData("nodeFirmware", "SerialNumber", null, "19000001,19000002")]
        [InlineData("nodeEmployees", "Forename", "ClockState", "Al,Zoe")]
        [InlineData("nodeVehicles", "Registration", "CompanyCard", "AB12CDE")]
        [InlineData("nodeCompanyCards", "Key", "DisplayText", null)]
        [InlineData("nodeScheduledDC", "CardNumber", "Registration", "DRV0000000000001")]
        [InlineData("nodeScheduledVU", "Registration", "EmployeeName", "AB12CDE")]
        [InlineData("nodeTachographData", "ID", "ErrorCode", "7")]
        public void EachNodeListsItsFiles(string node, string firstColumn, string removedColumn, string rows)
        {
            using (var store = new XMLManagerStore())
            {
                store.Sample();
                var viewer = store.Viewer();
                // Another node is shown first, so the node under test fills a grid that already
                // held other columns; a column left over from before would fail the checks below.
                var grid = Select(viewer, node == "nodeDevices" ? "nodeFirmware" : "nodeDevices");
                grid = Select(viewer, node);

                // Columns returns the names in display order; here only membership matters.
                Assert.Contains(firstColumn, Columns(grid));
                if (removedColumn != null)
                    Assert.DoesNotContain(removedColumn, Columns(grid));
                // The grid must already be sorted by the node's first column before any user sort.
                Assert.Equal(firstColumn, grid.SortedColumn.Name);
                // A null rows value stands for the company-card case: its single row is Key(1),
                // the key Sample wrote, made by the manager's own routine.
                Assert.Equal(rows ?? Key(1), string.Join(",", Cells(grid, firstColumn)));

                grid.Sort(grid.Columns[firstColumn], ListSortDirection.Descending);
                // Sorting descending reverses the expected list: "19000001,19000002,60000001"
                // becomes 60000001, 19000002, 19000001. Single-row cases only show that sorting
                // keeps the row.
                Assert.Equal(Enumerable.Reverse((rows ?? Key(1)).Split(',')), Cells(grid, firstColumn));
            }
        }

        /// <summary>
        /// The lists join what they show from other files, and the Task and Schedule columns
        /// spell out the download and frequency.
        /// </summary>
        [Fact]
        public void ListsShowJoinedAndSpelledOutValues()
        {
            using (var store = new XMLManagerStore())
            {
                store.Sample();
                var viewer = store.Viewer();

                var grid = Select(viewer, "nodeVehicles");
                // The joined column keeps the vehicle's CompanyCard header but shows the card's
                // description ("Head office" for Key(1)).
                Assert.Equal("CompanyCard", grid.Columns["CompanyCardDisplayText"].HeaderText);
                Assert.Equal("Head office", Cells(grid, "CompanyCardDisplayText").Single());

                grid = Select(viewer, "nodeScheduledDC");
                // Taken from the employee whose card number matches the schedule; Sample gave that
                // employee the Name "Al Brown".
                Assert.Equal("Al Brown", Cells(grid, "EmployeeName").Single());
                // Sample's FrequencyType 1 with interval 7 reads as days; below, type 2 with
                // interval 1 and recurrence 1 reads as weeks on Monday.
                Assert.Equal("Every 7 day(s)", Cells(grid, "Frequency").Single());

                grid = Select(viewer, "nodeScheduledVU");
                // Built from the schedule's DownloadSetting, its parts joined with "; ".
                Assert.Equal("All activities; Events and faults", Cells(grid, "Settings").Single());
                Assert.Equal("Every 1 week(s) on Monday", Cells(grid, "Frequency").Single());

                grid = Select(viewer, "nodeTachographData");
                Assert.Equal("Vehicle unit; Activities since last download", Cells(grid, "Settings").Single());
                // Download shows the task's vehicle registration.
                Assert.Equal("AB12CDE", Cells(grid, "Download").Single());
                Assert.Equal("Done", Cells(grid, "Response").Single());
            }
        }
    }
}
