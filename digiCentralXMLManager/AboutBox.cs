using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace digiCentralXMLManager
{
    internal partial class AboutBox : Form
    {
        /// <summary>
        /// Fixed amount the form grows or shrinks by on every toggle, so two clicks return the form
        /// to its starting height.
        /// </summary>
        private int assemblyHeight;
        private System.Text.StringBuilder assemblyInfo;
        private bool showingMore;
        private bool moreHover;

        public AboutBox()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.App;

            this.Text = string.Format(this.Text, ObveRix.Utilities.ApplicationInfo.Title);
            ObveRix.Utilities.FontHelper.UseStandardFont(this.Controls);

            // Read before the form is shrunk, so the stored value is the list's full designer
            // height.
            assemblyHeight = this.listAssembly.Height;
            this.listAssembly.Visible = false;
            this.buttonCopy.Visible = false;
            // The dialog opens collapsed, which matches showingMore starting as false.
            this.Height -= this.assemblyHeight;

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Rebuilt on each load, so the clipboard text describes only what this load found.
            assemblyInfo = new System.Text.StringBuilder();

            this.labelProductName.Text = ObveRix.Utilities.ApplicationInfo.CompanyName + " " + ObveRix.Utilities.ApplicationInfo.Title;
            // The label's designer text is used as a composite format string that receives major,
            // minor, build and revision in that order.
            this.labelVersion.Text = string.Format(this.labelVersion.Text, ObveRix.Utilities.ApplicationInfo.Version.Major, ObveRix.Utilities.ApplicationInfo.Version.Minor, ObveRix.Utilities.ApplicationInfo.Version.Build, ObveRix.Utilities.ApplicationInfo.Version.Revision);
            this.labelCopyright.Text = ObveRix.Utilities.ApplicationInfo.Copyright;
            this.labelResourceLanguage.Text = string.Format(this.labelResourceLanguage.Text, digiCentralXMLManager.Properties.Resources.Language);

            // Clipboard text layout: three header lines and a blank line, then per assembly a
            // "name, version" line, a location line and a blank line.
            this.assemblyInfo.AppendLine(labelProductName.Text);
            this.assemblyInfo.AppendLine(labelVersion.Text);
            this.assemblyInfo.AppendLine(labelCopyright.Text);
            this.assemblyInfo.AppendLine();

            this.listAssembly.Items.Clear();
            // Items arrive in the stack's pop order; the sorter set below reorders only the list
            // view, so the clipboard text keeps discovery order.
            foreach(Info info in GetUsedAssemblyList(Assembly.GetExecutingAssembly()))
            {
                this.listAssembly.Items.Add(info.Name).SubItems.AddRange(new[] { info.Version, info.Location });
                this.assemblyInfo.AppendLine(string.Format("{0}, {1}", info.Name, info.Version));
                this.assemblyInfo.AppendLine(info.Location);
                this.assemblyInfo.AppendLine();
            }
            this.listAssembly.ListViewItemSorter = new ListViewAssemblyComparer();

            // A width of -1 sizes each column to its widest item.
            foreach (ColumnHeader column in this.listAssembly.Columns)
                column.Width = -1;
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);

            this.ActiveControl = null;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void buttonCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(this.assemblyInfo.ToString());
        }

        private void buttonCopy_MouseDown(object sender, MouseEventArgs e)
        {
            buttonCopy.Image = Properties.Resources.copy_down;
        }

        private void buttonCopy_MouseEnter(object sender, EventArgs e)
        {
            buttonCopy.Image = Properties.Resources.copy_hover;
        }

        private void buttonCopy_MouseLeave(object sender, EventArgs e)
        {
            buttonCopy.Image = Properties.Resources.copy_btn;
        }

        /// <summary>
        /// Client coordinates start at 0,0, so this tests whether the pointer is still over the
        /// button; dragging off while pressed shows the normal image, and back on shows the pressed
        /// one again.
        /// </summary>
        private void buttonCopy_MouseMove(object sender, MouseEventArgs e)
        {
            if (new Rectangle(0, 0, buttonCopy.Width, buttonCopy.Height).Contains(e.Location))
                if (e.Button == MouseButtons.Left)
                    buttonCopy.Image = Properties.Resources.copy_down;
                else
                    buttonCopy.Image = Properties.Resources.copy_hover;
            else
                buttonCopy.Image = Properties.Resources.copy_btn;
        }

        /// <summary>
        /// Resets to the normal image even when the pointer is still over the button; MouseMove or
        /// MouseEnter brings back the hover image.
        /// </summary>
        private void buttonCopy_MouseUp(object sender, MouseEventArgs e)
        {
            buttonCopy.Image = Properties.Resources.copy_btn;
        }

        private void buttonMore_Click(object sender, EventArgs e)
        {
            this.showingMore = !this.showingMore;

            if (this.showingMore)
                this.Height += this.assemblyHeight;
            else
                this.Height -= this.assemblyHeight;

            this.listAssembly.Visible = this.showingMore;
            this.buttonCopy.Visible = this.showingMore;

            this.buttonMore.Image = GetImage();
        }

        private void buttonMore_MouseEnter(object sender, EventArgs e)
        {
            this.moreHover = true;
            this.buttonMore.Image = GetImage();
        }

        private void buttonMore_MouseLeave(object sender, EventArgs e)
        {
            this.moreHover = false;
            this.buttonMore.Image = GetImage();
        }

        /// <summary>
        /// Depth-first walk with an explicit stack. The Hashtable keyed by simple name means each
        /// name is listed once, and the first one popped wins. Only assemblies whose name starts
        /// with the application's assembly name or company name have their references followed; the
        /// rest are listed but not expanded.
        /// </summary>
        private ArrayList GetUsedAssemblyList(Assembly root)
        {
            Hashtable added = new Hashtable();
            ArrayList returnValue = new ArrayList();

            Stack stack = new Stack();
            stack.Push(new Info(root, 0));

            while (stack.Count > 0)
            {
                Info info = (Info)stack.Pop();
                if (!added.Contains(info.Name))
                {
                    added.Add(info.Name, info.Name);
                    returnValue.Add(info);

                    // The non-short-circuit | evaluates both tests, and either prefix is enough to
                    // expand this assembly.
                    if (info.Name.StartsWith(ObveRix.Utilities.ApplicationInfo.AssemblyName) | info.Name.StartsWith(ObveRix.Utilities.ApplicationInfo.CompanyName))
                    {
                        foreach (AssemblyName referencedAssemblyName in info.Assembly.GetReferencedAssemblies())
                        {
                            Assembly referencedAssembly = null;
                            try
                            {
                                // Loads metadata only into the reflection-only context; any
                                // reference that cannot be loaded this way is skipped and not
                                // listed.
                                referencedAssembly = Assembly.ReflectionOnlyLoad(referencedAssemblyName.FullName);
                            }
                            catch
                            {
                                // don't see any way around using an exception here to determine if an assembly is the CLR or not
                                continue;
                            }
                            if (referencedAssembly != null)
                                stack.Push(new Info(referencedAssembly, info.Level + 1));
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// showingMore chooses the "less" or "more" pair and moreHover the hover variant, so an
        /// expanded dialog under the pointer shows less_hover.
        /// </summary>
        private Bitmap GetImage()
        {
            if (this.showingMore)
                if (this.moreHover)
                    return Properties.Resources.less_hover;
                else
                    return Properties.Resources.less;
            else
                if (this.moreHover)
                return Properties.Resources.more_hover;
            else
                return Properties.Resources.more;
        }

        /// <summary>
        /// Snapshot of one assembly's display data; Level is the depth from the root, with the root
        /// at 0 and its direct references at 1.
        /// </summary>
        private struct Info
        {
            public readonly Assembly Assembly;
            public readonly string Name;
            public readonly string Version;
            public readonly string Location;
            public readonly int Level;

            public Info(Assembly assembly, int level)
            {
                this.Level = level;
                this.Assembly = assembly;
                this.Location = assembly.Location;
                AssemblyName assemblyName = assembly.GetName();
                this.Name = assemblyName.Name;
                this.Version = string.Format("{0}.{1:00}.{2}.{3}", assemblyName.Version.Major, assemblyName.Version.Minor, assemblyName.Version.Build, assemblyName.Version.Revision);
            }
        }

    }
}
