extern alias XMLManager;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using digiCentral.DataStore;
using digiCentral.DataStore.XML;
using digiCentral.DataStore.XML.Properties;
using Valnenix.digiDevice;
using Xunit;

namespace digiCentral.Tests.XMLManager
{
    /// <summary>
    /// One test's XML store: the XML plug-in's data folders point at a private temp folder (they
    /// are restored on Dispose), and the XML manager's licence state is the one a passed check
    /// leaves (a licence text, and the dongle that holds it). Tests that use it change
    /// process-wide settings, so they belong to [Collection("Service")].
    /// </summary>
    sealed class XMLManagerStore : IDisposable
    {
        public const string DongleSerialNumber = "31000042";

        static readonly string[] folders = { "DevicesFolder", "EmployeesFolder", "FirmwareFolder", "CompanyCardFolder", "SchedulesFolder", "TasksFolder", "VehiclesFolder" };

        public static readonly Type LicenceInfo = typeof(XMLManager::digiCentralXMLManager.Viewer).Assembly.GetType("digiCentralXMLManager.LicenceInfo", true);

        readonly Dictionary<string, string> saved = new Dictionary<string, string>();
        readonly List<Form> forms = new List<Form>();

        public string Root { get; }

        public XMLManagerStore(bool licensed = true)
        {
            Root = Path.Combine(Path.GetTempPath(), "digiCentral.Tests.XMLManager." + Guid.NewGuid().ToString("N"));
            foreach (var name in folders)
            {
                var property = typeof(ApplicationSettings).GetProperty(name);
                saved[name] = (string)property.GetValue(ApplicationSettings.Default, null);
                property.SetValue(ApplicationSettings.Default, Path.Combine(Root, name.Replace("Folder", "")), null);
            }

            if (licensed)
                SetLicence("{\"SerialNumber\":\"" + DongleSerialNumber + "\",\"ApplicationTitle\":\"digiCentral XML\",\"Tokens\":20}", DongleSerialNumber);
        }

        /// <summary>
        /// Sets what LicenceInfo.CheckLicence leaves after a passed check: the accepted dongle and
        /// the licence text (both null: no dongle).
        /// </summary>
        public static void SetLicence(string licenceText, string dongleSerialNumber)
        {
            LicenceDongle dongle = null;
            if (dongleSerialNumber != null)
            {
                dongle = (LicenceDongle)FormatterServices.GetUninitializedObject(typeof(LicenceDongle));
                typeof(LicenceDongle).GetProperty("SerialNumber").SetValue(dongle, dongleSerialNumber, null);
            }
            LicenceInfo.GetField("licenceDongle", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, dongle);
            LicenceInfo.GetProperty("LicenceText").SetValue(null, licenceText, null);
        }

        /// <summary>
        /// A company card key as the XML manager makes them.
        /// </summary>
        public static string Key(int id) => (string)typeof(XMLManager::digiCentralXMLManager.Viewer).Assembly.GetType("ObveRix.Cryptography.Numeric", true).GetMethod("Encrypt", new[] { typeof(int), typeof(int) }).Invoke(null, new object[] { id, 100 });

        /// <summary>
        /// Writes a small store with the plug-in's own classes, as the service leaves it: three
        /// devices, two employees, a company card, a vehicle with that card, a driver and a
        /// vehicle schedule, a task and two queued firmware upgrades.
        /// </summary>
        public void Sample()
        {
            foreach (var serial in new[] { "19000002", "60000001", "19000001" })
                new DeviceXML { SerialNumber = serial, GroupName = serial.StartsWith("6") ? "South" : "North", FirmwareVersion = "V1.0" }.Save();
            new EmployeeXML { CardNumber = "DRV0000000000002", Forename = "Zoe", Surname = "Adams", GroupName = "North" }.Save();
            new EmployeeXML { CardNumber = "DRV0000000000001", Forename = "Al", Surname = "Brown", Name = "Al Brown", GroupName = "North" }.Save();
            new CompanyCardXML { Key = Key(1), Description = "Head office", CardNumber = "CMP0000000000001", CompanyName = "Fabrikam", Authorised = true }.Save();
            new VehicleXML { Registration = "AB12CDE", GroupName = "North", CompanyCard = Key(1) }.Save();
            var schedules = Folder("SchedulesFolder");
            Directory.CreateDirectory(schedules);
            new ScheduleXML { CardNumber = "DRV0000000000001", DownloadSetting = new DownloadSetting { DownloadType = DownloadType.OverviewDownload }, FrequencyType = 1, FrequencyInterval = 7, Filename = Path.Combine(schedules, "DRV0000000000001_2.xml") }.Save();
            new ScheduleXML { Registration = "AB12CDE", DownloadSetting = new DownloadSetting { DownloadType = DownloadType.VU, TREP02 = 0xFF, TREP = new byte[] { 3, 0, 0, 0 } }, FrequencyType = 2, FrequencyInterval = 1, FrequencyRecurrence = 1, Filename = Path.Combine(schedules, "AB12CDE_2.xml") }.Save();
            new TaskXML { ID = 7, SerialNumber = "19000001", Registration = "AB12CDE", DateDue = new DateTime(2026, 1, 5), DownloadSetting = new DownloadSetting { DownloadType = DownloadType.VU, TREP02 = 0xFE }, ErrorCode = new byte[3], Response = "Done" }.Delivered();
            Directory.CreateDirectory(Folder("FirmwareFolder"));
            File.WriteAllText(Path.Combine(Folder("FirmwareFolder"), "Firmware.xml"), "<Firmware><Device serialnumber=\"19000002\" path=\"b.bin\" /><Device serialnumber=\"19000001\" path=\"a.bin\" /></Firmware>");
        }

        public static string Folder(string name) => (string)typeof(ApplicationSettings).GetProperty(name).GetValue(ApplicationSettings.Default, null);

        /// <summary>
        /// A new, shown Viewer, closed on Dispose.
        /// </summary>
        public XMLManager::digiCentralXMLManager.Viewer Viewer()
        {
            var viewer = new XMLManager::digiCentralXMLManager.Viewer();
            forms.Add(viewer);
            viewer.Show();
            Application.DoEvents();
            return viewer;
        }

        public void Dispose()
        {
            foreach (var form in forms)
                form.Dispose();
            SetLicence(null, null);
            foreach (var pair in saved)
                typeof(ApplicationSettings).GetProperty(pair.Key).SetValue(ApplicationSettings.Default, pair.Value, null);
            try { Directory.Delete(Root, true); } catch { }
        }

        public static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        public static object Call(object o, string method, params object[] args)
        {
            try
            {
                return o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Single(m => m.Name == method && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a.GetType()), new Assignable())).Invoke(o, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        sealed class Assignable : IEqualityComparer<Type>
        {
            public bool Equals(Type parameter, Type argument) => parameter.IsAssignableFrom(argument);

            public int GetHashCode(Type type) => 0;
        }

        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        public static void Click(Control parent, string button) => Find<Button>(parent, button).PerformClick();

        /// <summary>
        /// Shows the given node as a click on it does.
        /// </summary>
        public static DataGridView Select(Form viewer, string node)
        {
            var tree = Get<TreeView>(viewer, "treeView");
            var treeNode = tree.Nodes["nodeRoot"].Nodes[node];
            tree.SelectedNode = treeNode;
            Call(viewer, "treeView_NodeMouseClick", tree, new TreeNodeMouseClickEventArgs(treeNode, MouseButtons.Left, 1, 0, 0));
            return Get<DataGridView>(viewer, "dataGridDetails");
        }

        public static void Press(Form viewer, string toolStripButton) => Get<ToolStripButton>(viewer, toolStripButton).PerformClick();

        /// <summary>
        /// The grid's columns in display order.
        /// </summary>
        public static string[] Columns(DataGridView grid) => grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).Select(c => c.Name).ToArray();

        public static string[] Cells(DataGridView grid, string column) => grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();

        public static void SelectRows(DataGridView grid, params int[] rows)
        {
            grid.ClearSelection();
            foreach (var row in rows)
                grid.Rows[row].Selected = true;
        }
    }

    /// <summary>
    /// Answers the modal dialogs that the code inside the using block opens on this thread, in
    /// order: each step gets the next modal form shown (a form shown again counts again). A dialog with no step
    /// left is closed and fails the test, so nothing waits for a user.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        readonly Queue<Action<Form>> steps;
        readonly Timer timer = new Timer { Interval = 50 };
        readonly List<string> errors = new List<string>();
        Form current;

        public List<string> Texts { get; } = new List<string>();

        public Dialogs(params Action<Form>[] steps)
        {
            this.steps = new Queue<Action<Form>>(steps);
            timer.Tick += Tick;
            timer.Start();
        }

        void Tick(object sender, EventArgs e)
        {
            var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !f.InvokeRequired);
            if (form == null || form == current)
                return;

            current = form;
            EventHandler hidden = null;
            hidden = (s, a) => { if (!form.Visible) { form.VisibleChanged -= hidden; if (current == form) current = null; } };
            form.VisibleChanged += hidden;
            Texts.Add(form.Text);

            if (steps.Count == 0)
            {
                errors.Add("unexpected dialog: " + form.Name + " " + form.Text);
                form.Close();
                return;
            }

            // Run outside the timer's own handler, so that a dialog the step opens gets its turn.
            var step = steps.Dequeue();
            form.BeginInvoke(new Action(() =>
            {
                try
                {
                    step(form);
                }
                catch (Exception exception)
                {
                    errors.Add(exception.ToString());
                    form.Close();
                }
            }));
        }

        public void Dispose()
        {
            timer.Dispose();
            Assert.Empty(errors);
            Assert.Empty(steps);
        }
    }
}
