extern alias ConfigurationManager;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using digiCentral.Tests.Shared;
using Xunit;
using Configuration = ConfigurationManager::digiCentralConfigurationManager.Configuration;
using Settings = ConfigurationManager::digiCentral.Properties.ApplicationSettings;

namespace digiCentral.Tests.ConfigurationManager
{
    /// <summary>
    /// The one start of the configuration manager's own data store (digiCentral.DataStorage of
    /// digiCentralConfigurationManager.exe) for the test run, as Program.OnCreateMainForm starts
    /// it: Load finds the plug-in beside the exe and ends in its licence refusal (~30 s), leaving
    /// the plug-in's types loaded. The shared service fixture runs first, so the plug-in's
    /// settings lie in its temp folder; the configuration manager's settings are pointed at
    /// Root/ConfigurationManager. Tests that use it belong to [Collection("Service")].
    /// </summary>
    public static class ConfigurationManagerStore
    {
        static readonly Lazy<string> folder = new Lazy<string>(Load, LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// The configuration manager's settings folder (PathAppData); reading it runs Load once.
        /// </summary>
        public static string Folder => folder.Value;

        static string Load()
        {
            ServiceDataStore.EnsureLoaded();
            var path = Path.Combine(ServiceDataStore.Root, "ConfigurationManager");
            Settings.PathAppData = path;
            Settings.Default.LogFolder = Path.Combine(path, "Log");

            // Under a shadow-copying runner the exe runs from a folder of its own: the plug-in is
            // put beside it there, as it lies beside it in the output folder.
            var exe = typeof(Configuration).Assembly;
            var plugin = Path.Combine(Path.GetDirectoryName(exe.Location), "digiCentral.DataStore.XML.dll");
            if (!File.Exists(plugin))
                File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(exe.CodeBase).LocalPath), "digiCentral.DataStore.XML.dll"), plugin);

            var dataStorage = exe.GetType("digiCentral.DataStorage", true);
            var e = Record.Exception(() => dataStorage.GetMethod("Load").Invoke(null, null));
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            Assert.IsType<digiCentral.DataStore.XML.LicenceDongleMissingException>(e);
            return path;
        }

        /// <summary>
        /// The Configuration form as OnCreateMainForm makes it after a passed Load, shown.
        /// </summary>
        public static Configuration Open()
        {
            _ = Folder;
            var form = new Configuration();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>
        /// Runs a private event handler of the form as its control would.
        /// </summary>
        public static void Raise(object target, string handler, object sender = null)
        {
            try
            {
                target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { sender, EventArgs.Empty });
            }
            catch (TargetInvocationException error)
            {
                throw error.InnerException;
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Selects a tree node as a click does (AfterSelect runs).
        /// </summary>
        public static void Select(Configuration form, string node)
        {
            var tree = Get<TreeView>(form, "treeView");
            tree.SelectedNode = tree.Nodes.Find(node, true)[0];
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Answers every modal box that opens on this thread while it lives (message boxes, error
    /// boxes, dialogs): records its text and closes it with Answer. On Dispose it puts back the
    /// thread's synchronization context, which WinForms replaces with its own when a form is made
    /// (xunit needs its own to finish the test).
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        readonly SynchronizationContext context = SynchronizationContext.Current;
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public Dialogs(DialogResult answer)
        {
            Answer = answer;
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (form.Modal && form.Visible)
                    {
                        Seen.Add(Describe(form));
                        form.DialogResult = Answer;
                    }
                }
            };
            timer.Start();
        }

        public DialogResult Answer { get; set; }

        /// <summary>
        /// The texts of the boxes answered so far.
        /// </summary>
        public List<string> Seen { get; } = new List<string>();

        static string Describe(Form form)
        {
            // A message box draws its text itself; an error box and a dialog show it in labels.
            var text = form.Text;
            for (var type = form.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    text += " " + field.GetValue(form);
            }
            foreach (Control control in form.Controls)
                if (control is Label)
                    text += " " + control.Text;
            return text;
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
            SynchronizationContext.SetSynchronizationContext(context);
        }
    }
}
