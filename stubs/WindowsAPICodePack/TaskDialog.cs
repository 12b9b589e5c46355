// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (Windows API Code Pack), which no package
// source serves. The Windows task dialog (comctl32 TaskDialogIndirect) does not exist here, so
// IsPlatformSupported is false and callers use their own fallback prompt. Only the members the
// XML manager's DeleteItemsBox calls are declared.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    internal enum TaskDialogResult
    {
        Yes,
        No,
        Cancel
    }

    internal class TaskDialogButton
    {
        public TaskDialogButton(string name, string text)
        {
            this.Name = name;
            this.Text = text;
        }

        public event EventHandler Click;

        public string Name { get; private set; }

        public string Text { get; private set; }

        public bool Default { get; set; }
    }

    internal class TaskDialog
    {
        /// <summary>
        /// The task dialog needs Windows Vista or later; it is never available here.
        /// </summary>
        public static bool IsPlatformSupported
        {
            get { return false; }
        }

        public TaskDialog()
        {
            this.Controls = new List<TaskDialogButton>();
        }

        public IntPtr OwnerWindowHandle { get; set; }

        public string Caption { get; set; }

        public bool Cancelable { get; set; }

        public string InstructionText { get; set; }

        public string Text { get; set; }

        public List<TaskDialogButton> Controls { get; private set; }

        public TaskDialogResult Show()
        {
            throw new PlatformNotSupportedException();
        }

        public void Close(TaskDialogResult result)
        {
            throw new PlatformNotSupportedException();
        }
    }
}
