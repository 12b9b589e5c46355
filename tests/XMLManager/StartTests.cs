/*
 * Starts the XML manager through its real entry point on its own STA thread, with an empty
 * temporary store and no licence. The test thread then drives the Viewer through Invoke and
 * BeginInvoke, because WinForms controls may only be touched on the thread that created them.
 * Before the start, every settings property is pointed at an in-memory provider and the app-data
 * path at the store root. The finally block puts both back, removes the provider and clears the
 * licence event fields, whether or not the checks passed. WaitFor polls because the UI thread's
 * progress shows only in which forms are open and what they display.
 */
extern alias XMLManager;

using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using digiCentral.DataStore.XML.Properties;
using Xunit;
using static digiCentral.Tests.XMLManager.XMLManagerStore;

namespace digiCentral.Tests.XMLManager
{
    [Collection("Service")]
    public class StartTests
    {
        /// <summary>
        /// The program as users start it here (no dongle): the Viewer opens with its tree and left
        /// toolbar locked, the Licence dialog says no dongle was found, and closing the Viewer ends
        /// the program and keeps its settings.
        /// </summary>
        [Fact]
        public void StartsLockedAndTheLicenceDialogFindsNoDongle()
        {
            // Kept so that the finally block can restore it; below, the program is pointed at the
            // store root instead.
            var pathAppData = ApplicationSettings.PathAppData;
            // Passing true makes GetType throw if the settings type is missing instead of
            // returning null; GetValue(null, null) reads the static Default instance.
            var settings = (ApplicationSettingsBase)typeof(XMLManager::digiCentralXMLManager.Viewer).Assembly.GetType("digiCentralXMLManager.Properties.Settings", true).GetProperty("Default").GetValue(null, null);
            // Each property's own provider, keyed by the property, so that the finally block can
            // give every property back its original provider.
            var providers = settings.Properties.Cast<SettingsProperty>().ToDictionary(p => p, p => p.Provider);
            var memory = new MemorySettingsProvider();
            using (var store = new XMLManagerStore(licensed: false))
            {
                // The settings the program saves at its end stay in memory.
                settings.Providers.Add(memory);
                foreach (var property in providers.Keys)
                    property.Provider = memory;
                ApplicationSettings.PathAppData = store.Root;
                // An exception thrown on the UI thread would not reach the test thread, so it is
                // caught there, stored here and asserted null after Join.
                Exception failure = null;
                var main = typeof(XMLManager::digiCentralXMLManager.Viewer).Assembly.EntryPoint;
                // The empty string[] is wrapped in an object[], so that Main receives it as its
                // single args parameter instead of having it taken as the whole argument list.
                var ui = new Thread(() => { try { main.Invoke(null, new object[] { new string[0] }); } catch (Exception e) { failure = e; } });
                // Stays null until the Viewer is found; the finally block needs it to have a form
                // to marshal ExitThread to.
                Form viewer = null;
                try
                {
                    // WinForms needs a single-threaded apartment, and it can only be set before
                    // Start.
                    ui.SetApartmentState(ApartmentState.STA);
                    ui.Start();

                    // The Viewer has loaded once its root node shows the title.
                    viewer = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is XMLManager::digiCentralXMLManager.Viewer));
                    var tree = Get<TreeView>(viewer, "treeView");
                    // "{0}" is the root node's text before the title is filled in. WaitFor accepts
                    // only reference types, so the bool is mapped to the viewer or to null.
                    WaitFor(() => (bool)viewer.Invoke(new Func<bool>(() => tree.Nodes[0].Text != "{0}")) ? viewer : null);

                    // The asserts run on the UI thread; a failing assert surfaces as an exception
                    // thrown from Invoke on the test thread.
                    viewer.Invoke(new Action(() =>
                    {
                        Assert.False(tree.Enabled);
                        Assert.All(Get<ToolStrip>(viewer, "toolStripLeftJustified").Items.Cast<ToolStripItem>(), item => Assert.False(item.Enabled));
                        Assert.True(Get<ToolStripButton>(viewer, "toolStripButtonLicence").Enabled);
                        Assert.Empty(Get<DataGridView>(viewer, "dataGridDetails").Columns.Cast<DataGridViewColumn>());
                    }));

                    // BeginInvoke lets the test thread go on while the click handler may still be
                    // busy showing the dialog it opens.
                    viewer.BeginInvoke(new Action(() => Press(viewer, "toolStripButtonLicence")));
                    // Name, visibility and assembly together pick the manager's own Licence form
                    // once it is shown, not a form only being built.
                    var licence = WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "Licence" && f.Visible && f.GetType().Assembly == viewer.GetType().Assembly));
                    viewer.Invoke(new Action(() =>
                    {
                        var text = Get<TextBox>(licence, "textBoxLicence");
                        Assert.Equal("No licence dongle was found.", text.Text);
                        // The text box must be the control at the dialog's centre, so the message
                        // is what the user sees there.
                        Assert.Same(text, licence.GetChildAtPoint(new System.Drawing.Point(licence.ClientSize.Width / 2, licence.ClientSize.Height / 2)));
                        // Available is false only for hidden items, so every toolbar item in the
                        // dialog is hidden, not just disabled.
                        Assert.All(Get<ToolStrip>(licence, "toolStrip").Items.Cast<ToolStripItem>(), item => Assert.False(item.Available));
                        licence.Close();
                    }));

                    // Closing the dialog checks the licence again: still locked.
                    WaitFor(() => Application.OpenForms.Cast<Form>().Contains(licence) ? null : viewer);
                    viewer.Invoke(new Action(() => Assert.False(tree.Enabled)));

                    viewer.BeginInvoke(new Action(() => viewer.Close()));
                    // Main returns, and the thread ends, once the Viewer closes; up to 20 seconds
                    // are allowed.
                    Assert.True(ui.Join(20000));
                    Assert.Null(failure);
                    // Saved is set only by SetPropertyValues, so a non-null entry shows that the
                    // program saved its settings on exit.
                    Assert.NotNull(memory.Saved["SelectedNode"]);
                }
                finally
                {
                    // A failed check leaves the program running: end it.
                    if (ui.IsAlive && viewer != null)
                    {
                        // ExitThread ends the UI thread's message loop, so that Main returns and
                        // the thread can be joined.
                        viewer.BeginInvoke(new Action(Application.ExitThread));
                        ui.Join(10000);
                    }
                    ApplicationSettings.PathAppData = pathAppData;
                    foreach (var pair in providers)
                        pair.Key.Provider = pair.Value;
                    settings.Providers.Remove(memory.Name);

                    // The ended program's handlers of the licence events go with it.
                    foreach (var name in new[] { "LicenceDongleConnected", "LicenceDongleDisconnected", "LicenceChanged" })
                        LicenceInfo.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                }
            }
        }

        /// <summary>
        /// Keeps the settings the program saves in memory, so that a test writes none to the
        /// user's folders.
        /// </summary>
        sealed class MemorySettingsProvider : SettingsProvider
        {
            /// <summary>
            /// Null until the program first saves; each save replaces the previous collection.
            /// </summary>
            public SettingsPropertyValueCollection Saved { get; private set; }

            public MemorySettingsProvider()
            {
                // Gives the provider the Name by which the finally block removes it from the
                // settings' providers.
                Initialize("MemorySettingsProvider", null);
            }

            public override string ApplicationName { get; set; }

            /// <summary>
            /// Each value starts from its property's default, so the program never sees settings
            /// saved by an earlier run.
            /// </summary>
            public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
            {
                var values = new SettingsPropertyValueCollection();
                foreach (SettingsProperty property in properties)
                    values.Add(new SettingsPropertyValue(property));
                return values;
            }

            public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values) => Saved = values;
        }

        /// <summary>
        /// Polls up to 300 times, 100 ms apart (about 30 seconds). A null result, or an
        /// InvalidOperationException such as one from Invoke before a handle exists, counts as not
        /// ready yet.
        /// </summary>
        static T WaitFor<T>(Func<T> find) where T : class
        {
            for (var i = 0; i < 300; i++)
            {
                T found = null;
                try { found = find(); } catch (InvalidOperationException) { }
                if (found != null)
                    return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }
    }
}
