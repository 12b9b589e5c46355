/*
 * xUnit tests that open the configuration manager's Configuration form and drive its handlers
 * through the statically imported helpers Open, Get, Raise and Select. Dialogs records the message
 * boxes shown, in Seen, and answers them with the given DialogResult. Each test sets
 * Settings.Default first, then opens the form, acts, and checks the form's controls, the dialogs
 * seen, and the settings or files afterwards. The Service collection stops these tests from
 * running alongside the others that share the ServiceHost, the running service and its settings.
 */
extern alias ConfigurationManager;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using digiCentral.DataStore;
using digiCentral.Tests.Service;
using digiCentral.Tests.Shared;
using Xunit;
using static digiCentral.Tests.ConfigurationManager.ConfigurationManagerStore;
using Configuration = ConfigurationManager::digiCentralConfigurationManager.Configuration;
using Settings = ConfigurationManager::digiCentral.Properties.ApplicationSettings;

namespace digiCentral.Tests.ConfigurationManager
{
    /// <summary>
    /// The jobs of the configuration manager's Configuration form, behind the licence (the
    /// plug-in's types loaded by the refused Load), with its settings in a temp folder.
    /// </summary>
    [Collection("Service")]
    public class ConfigurationTests
    {
        /// <summary>
        /// Returns a snapshot of the items. The tests call it again after every action instead of
        /// reusing an old item.
        /// </summary>
        static ListViewItem[] Items(Configuration form, string listView)
        {
            return Get<ListView>(form, listView).Items.Cast<ListViewItem>().ToArray();
        }

        /// <summary>
        /// Binding to port 0 lets the system choose an unused loopback port. Disposing the socket
        /// releases the port again so the service can take it.
        /// </summary>
        static int FreePort(SocketType socketType, ProtocolType protocolType)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, socketType, protocolType))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        /// <summary>
        /// Reading Folder is kept only for the getter's side effects, which happen before any
        /// setting changes. The port then points the form at the shared ServiceHost.
        /// </summary>
        static void UseService()
        {
            _ = Folder;
            Settings.Default.IPAddress = "";
            Settings.Default.PortNumber = ServiceHost.Port;
        }

        [Fact]
        public void ServicesListShowsTheServiceAndStartAndStopControlIt()
        {
            _ = Folder;
            // The service that Start launches listens on free loopback ports of its own.
            Settings.Default.IPAddress = IPAddress.Loopback.ToString();
            Settings.Default.PortNumber = FreePort(SocketType.Stream, ProtocolType.Tcp);
            Settings.Default.BroadcastPortNumber = FreePort(SocketType.Dgram, ProtocolType.Udp);
            // This is the only test that saves its settings before opening the form.
            Settings.SaveSettings();

            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var form = Open())
            {
                try
                {
                    // Exactly one service is listed at the start, and it starts out stopped.
                    var item = Assert.Single(Items(form, "listViewServices"));
                    Assert.Equal("digiCentral", item.Tag);
                    Assert.Equal("Stopped", item.SubItems[1].Text);
                    Assert.Equal("Stop", item.ImageKey);

                    // The menu handlers act on the selected item, so the freshly listed item is
                    // selected again before each click.
                    item.Selected = true;
                    Raise(form, "toolStripMenuItemServices_Click", Get<ToolStripMenuItem>(form, "toolStripMenuItemStart"));
                    item = Assert.Single(Items(form, "listViewServices"));
                    Assert.Equal("Running", item.SubItems[1].Text);
                    Assert.Equal("Play", item.ImageKey);

                    item.Selected = true;
                    Raise(form, "toolStripMenuItemServices_Click", Get<ToolStripMenuItem>(form, "toolStripMenuItemStop"));
                    item = Assert.Single(Items(form, "listViewServices"));
                    Assert.Equal("Stopped", item.SubItems[1].Text);

                    // The stopped service's lock file is not in the way of the next Start.
                    item.Selected = true;
                    Raise(form, "toolStripMenuItemServices_Click", Get<ToolStripMenuItem>(form, "toolStripMenuItemStart"));
                    item = Assert.Single(Items(form, "listViewServices"));
                    Assert.Equal("Running", item.SubItems[1].Text);
                    Assert.Empty(dialogs.Seen);
                }
                finally
                {
                    // Whatever the assertions did, the process whose id is in the lock file is
                    // killed so the started service does not outlive the test. A missing process
                    // or a failed Kill is ignored.
                    var lockFile = Path.Combine(Folder, "digiCentral.lock");
                    int pid;
                    if (File.Exists(lockFile) && int.TryParse(File.ReadAllText(lockFile).Trim(), out pid))
                    {
                        try { Process.GetProcessById(pid).Kill(); } catch { }
                    }
                }
            }
        }

        [Fact]
        public void NetworkPanelShowsTheSavedSettingsAndSaveWritesThem()
        {
            _ = Folder;
            // These values are set in memory without saving, and the Network panel must show them
            // as they are.
            var settings = Settings.Default;
            settings.IPAddress = "";
            settings.PortNumber = 4711;
            settings.FirstCommandTimeout = 20;
            settings.ProbeByteLimit = 7;
            settings.InactivityTimeout = 900;

            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var form = Open())
            {
                Select(form, "nodeNetwork");
                Assert.True(Get<TableLayoutPanel>(form, "tableLayoutPanelNetwork").Visible);
                Assert.True(Get<RadioButton>(form, "radioIPAny").Checked);
                Assert.Equal("4711", Get<TextBox>(form, "textBoxPortNumber").Text);
                Assert.Equal(20m, Get<NumericUpDown>(form, "numericFirstCommand").Value);
                Assert.Equal(7m, Get<NumericUpDown>(form, "numericProbeBytes").Value);
                Assert.Equal(900, Get<ComboBox>(form, "comboBoxInactivityTimeout").SelectedValue);
                // Save starts disabled because nothing has been edited yet.
                Assert.False(Get<Button>(form, "buttonSave").Enabled);

                // A port that is not a number is reported and no setting is changed.
                Get<TextBox>(form, "textBoxPortNumber").Text = "47x2";
                // The port "47x2" fails to parse: PortNumber stays 4711 and Save stays enabled.
                // This produces the first of the two dialogs counted below.
                Raise(form, "buttonSave_Click");
                Assert.Equal(4711, settings.PortNumber);
                Assert.True(Get<Button>(form, "buttonSave").Enabled);

                Get<TextBox>(form, "textBoxPortNumber").Text = "4712";
                Get<ComboBox>(form, "comboBoxInactivityTimeout").SelectedValue = 1800;
                Assert.True(Get<Button>(form, "buttonSave").Enabled);
                Raise(form, "buttonSave_Click");

                // A successful save disables Save again. The second dialog seen comes from this
                // save.
                Assert.False(Get<Button>(form, "buttonSave").Enabled);
                Assert.Equal(2, dialogs.Seen.Count);
            }
            // The file on disk also holds ProbeByteLimit 7, which was never edited. This shows
            // that a save writes the unedited values as well as the edited ones.
            var saved = XDocument.Load(Path.Combine(Folder, "application.config")).Root;
            Assert.Equal("4712", saved.Element("PortNumber").Value);
            Assert.Equal("1800", saved.Element("InactivityTimeout").Value);
            Assert.Equal("7", saved.Element("ProbeByteLimit").Value);
        }

        [Fact]
        public void ArchivePanelIsThePluginsControlAndSaveSavesItsSettings()
        {
            _ = Folder;
            var pluginSettings = digiCentral.DataStore.XML.Properties.ApplicationSettings.Default;
            // The plug-in's settings are shared beyond this test, so the original folder is
            // restored and saved again in the finally block. The "N" Guid gives a new folder name
            // of 32 hex digits on every run.
            var original = pluginSettings.ArchiveFolder;
            var archive = Path.Combine(Folder, "Archive " + Guid.NewGuid().ToString("N"));
            try
            {
                using (var dialogs = new Dialogs(DialogResult.OK))
                using (var form = Open())
                {
                    Select(form, "nodeArchive");
                    var panel = Get<ConfigureControlBase>(form, "panelArchive");
                    Assert.IsType<digiCentral.DataStore.XML.Configure>(panel);
                    Assert.True(panel.Visible);

                    // Find searches all nested controls, and Single requires exactly one text box
                    // by that name.
                    var folder = (TextBox)panel.Controls.Find("textBoxArchiveFolder", true).Single();
                    Assert.Equal(original, folder.Text);
                    folder.Text = archive;
                    Assert.True(Get<Button>(form, "buttonSave").Enabled);
                    Raise(form, "buttonSave_Click");
                    Assert.Single(dialogs.Seen);
                }
                Assert.Equal(archive, digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.ArchiveFolder);
                // Besides the in-memory value, the plug-in's own config file under PathAppData
                // must hold the new folder.
                Assert.Contains(archive, File.ReadAllText(Path.Combine(digiCentral.DataStore.XML.Properties.ApplicationSettings.PathAppData, "digiCentral.DataStore.XML.config")));
            }
            finally
            {
                digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.ArchiveFolder = original;
                digiCentral.DataStore.XML.Properties.ApplicationSettings.SaveSettings();
            }
        }

        [Fact]
        public void SoftwarePanelShowsCompanyTitleVersionCopyrightAndLanguage()
        {
            var exe = typeof(Configuration).Assembly;
            var version = exe.GetName().Version;
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var form = Open())
            {
                Select(form, "nodeSoftware");
                Assert.True(Get<TableLayoutPanel>(form, "tableLayoutPanelAbout").Visible);
                Assert.Equal("Fabrikam digiCentral Configuration Manager", Get<Label>(form, "labelProductName").Text);
                Assert.Equal(string.Format("Version {0}.{1:00}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision), Get<Label>(form, "labelVersion").Text);
                Assert.Equal(exe.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright, Get<Label>(form, "labelCopyright").Text);
                Assert.Equal("Resource Language English", Get<Label>(form, "labelResourceLanguage").Text);
                Assert.Empty(dialogs.Seen);
            }
        }

        [Fact]
        public void AssembliesListsThisProgramsAndTheRunningServicesAssemblies()
        {
            UseService();
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var form = Open())
            {
                Select(form, "nodeAssemblies");
                var names = Items(form, "listViewAssembly").Select(i => i.Text).ToList();
                Assert.Contains("digiCentralConfigurationManager", names);
                Assert.Contains("Microsoft.VisualBasic", names);
                // Only the service's list (D0) holds the service program itself.
                Assert.Contains("digiCentral", names);
                Assert.Empty(dialogs.Seen);
            }
        }

        [Fact]
        public void ConnectionsShowCountAndDetailsAndRequestDisconnectByAShortPattern()
        {
            UseService();
            const string serialNumber = "12340001";
            ServiceDataStore.AdmitDevice(serialNumber);
            using (var device = new DeviceLink(ServiceHost.Port))
            {
                // The session must first be answered with instruction 0xA0 so that the service
                // lists this device as a connection before the form opens.
                Assert.Equal(0xA0, device.Exchange(0xD1, DeviceSessionTests.Hi(serialNumber)).Instruction);
                // Connections closed by earlier tests stay listed until the service's worker
                // removes them (about a second); their serials need not name a device type.
                var connections = (System.Collections.IList)ServiceHost.Get(ServiceHost.Service, "socketStates");
                // Waits at most 50 × 100 ms = 5 s for the leftover connections to go. After that
                // the test continues anyway, which is why the count below is checked with ">= 1".
                for (int i = 0; i < 50 && connections.Count > 1; i++)
                    System.Threading.Thread.Sleep(100);
                using (var dialogs = new Dialogs(DialogResult.OK))
                using (var form = Open())
                {
                    Select(form, "nodeConnections");
                    Assert.Contains(Items(form, "listViewConnectionCount"), i => i.Text == "digiblu" && int.Parse(i.SubItems[1].Text) >= 1);

                    Raise(form, "toolStripButtonConnection_CheckedChanged", Get<ToolStripButton>(form, "toolStripButtonConnectionDetails"));
                    Assert.True(Get<ListView>(form, "listViewConnectionDetails").Visible);
                    Assert.Contains(Items(form, "listViewConnectionDetails"), i => i.Text == "Local host");
                    Assert.Empty(dialogs.Seen);

                    // The pattern "1234*" matches serial 12340001. Exactly one dialog must report
                    // that one connection was found.
                    Get<ToolStripTextBox>(form, "toolStripTextBoxDisconnect").Text = "1234*";
                    Raise(form, "toolStripButtonRequestDisconnect_Click");
                    Assert.Contains("1 connection(s) found", Assert.Single(dialogs.Seen));
                }
                // The request has to actually close this device's link, within the limit 10000
                // passed to IsClosedByService.
                Assert.True(device.IsClosedByService(10000));
            }
        }

        [Fact]
        public void EventLogsShowFolderAndHoursAndFilterListAddAndDeleteChangeTheServicesFilters()
        {
            UseService();
            // A new folder name on each run means it cannot exist beforehand. The Directory.Exists
            // check below therefore shows that opening the panel creates it.
            var folder = Path.Combine(Folder, "Log " + Guid.NewGuid().ToString("N"));
            Settings.Default.LogFolder = folder;
            Settings.Default.LogHoursPerLog = 12;
            // Next(1000) adds 0 to 999, giving for example "5555123". This keeps the filter apart
            // from filters left in the service's settings by earlier runs.
            var filter = "5555" + new Random().Next(1000);
            using (var dialogs = new Dialogs(DialogResult.OK))
            using (var form = Open())
            {
                Select(form, "nodeEventLogs");
                Assert.True(Directory.Exists(folder));
                Assert.Equal(folder, Get<LinkLabel>(form, "linkLabelLogFolder").Links[0].LinkData);
                Assert.Equal(12, Get<ComboBox>(form, "comboBoxLogHours").SelectedValue);

                Get<TextBox>(form, "textBoxFilter").Text = filter;
                Raise(form, "buttonFilterAdd_Click");
                // Adding a filter changes the service program's own settings, not the
                // configuration manager's settings.
                Assert.Contains(filter, global::digiCentral.Properties.ApplicationSettings.Default.LogFilter);

                Raise(form, "buttonFilterList_Click");
                var item = Items(form, "listLoggingFilter").Single(i => i.Text == filter);
                // Clearing the selection first makes sure the delete removes only this one filter.
                Get<ListView>(form, "listLoggingFilter").SelectedItems.Clear();
                item.Selected = true;
                Raise(form, "buttonFilterDelete_Click");
                Assert.DoesNotContain(filter, global::digiCentral.Properties.ApplicationSettings.Default.LogFilter);
                Assert.Empty(dialogs.Seen);
            }
        }

        [Fact]
        public void CloseWithUnsavedEditsAsksBeforeDiscarding()
        {
            // Not in a using block, because answering Yes disposes the form itself. The finally
            // block disposes it if an assertion fails first.
            using (var dialogs = new Dialogs(DialogResult.No))
            {
                var form = Open();
                try
                {
                    Get<TextBox>(form, "textBoxPortNumber").Text = "4713";
                    form.Close();
                    // DoEvents lets the close and its question run before the checks. Answering No
                    // keeps the form open.
                    Application.DoEvents();
                    Assert.Single(dialogs.Seen);
                    Assert.False(form.IsDisposed);

                    // Yes discards the unsaved port edit, and the second close goes through.
                    dialogs.Answer = DialogResult.Yes;
                    form.Close();
                    Application.DoEvents();
                    Assert.Equal(2, dialogs.Seen.Count);
                    Assert.True(form.IsDisposed);
                }
                finally
                {
                    form.Dispose();
                }
            }
        }
    }
}
