extern alias XMLManager;

using System.IO;
using System.Linq;
using Xunit;
using static digiCentral.Tests.XMLManager.XMLManagerStore;

namespace digiCentral.Tests.XMLManager
{
    [Collection("Service")]
    public class StoreFileTests
    {
        /// <summary>
        /// The files the service's plug-in writes are read by every node with their values, and
        /// are left as they were (a file the manager cannot read would be deleted).
        /// </summary>
        [Fact]
        public void FilesTheServiceWroteAreReadBackUnchanged()
        {
            using (var store = new XMLManagerStore())
            {
                store.Sample();
                var files = Directory.GetFiles(store.Root, "*.xml", SearchOption.AllDirectories).ToDictionary(f => f, File.ReadAllBytes);
                var viewer = store.Viewer();

                var grid = Select(viewer, "nodeDevices");
                Assert.Equal(new[] { "V1.0", "V1.0", "V1.0" }, Cells(grid, "FirmwareVersion"));
                grid = Select(viewer, "nodeEmployees");
                Assert.Equal(new[] { "Brown", "Adams" }, Cells(grid, "Surname"));
                grid = Select(viewer, "nodeTachographData");
                Assert.Equal("19000001", Cells(grid, "SerialNumber").Single());
                Assert.NotEqual("", Cells(grid, "DateDelivered").Single());
                foreach (var node in new[] { "nodeVehicles", "nodeCompanyCards", "nodeScheduledDC", "nodeScheduledVU" })
                    Assert.Single(Select(viewer, node).Rows);

                Assert.All(files, file => Assert.Equal(file.Value, File.ReadAllBytes(file.Key)));
            }
        }
    }
}
