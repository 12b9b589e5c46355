/*
 * Asks the user, one item at a time, whether to delete it, with the answers Yes, Yes to all, No or
 * Cancel. Where TaskDialog is supported it builds a cancelable task dialog with four buttons;
 * otherwise it falls back to a YesAllNoCancel box. In the task-dialog path the button handlers
 * record lastResult. Once Yes to all has been chosen, every later Show on the same instance
 * returns Yes without asking.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
    internal sealed class DeleteItemsBox : IDisposable
    {
        private YesAllNoCancel messageBox;
        private TaskDialog dialog;
        private IWin32Window owner;
        private TaskDialogButton buttonYes;
        private TaskDialogButton buttonYesToAll;
        private TaskDialogButton buttonNo;
        private TaskDialogButton buttonCancel;
        /// <summary>
        /// Holds the last button clicked in the task dialog; Show reads it only to skip prompts
        /// after Yes to all.
        /// </summary>
        private YesAllNoCancelDialogResult lastResult;

        public DeleteItemsBox(IWin32Window owner, string caption)
        {
            this.owner = owner;
            if (TaskDialog.IsPlatformSupported)
            {
                this.dialog = new TaskDialog();
                // owner must be non-null here, because its Handle becomes the dialog's owner.
                this.dialog.OwnerWindowHandle = owner.Handle;
                this.dialog.Caption = caption;
                this.dialog.Cancelable = true;
                this.AddTaskDialogButtons();
            }
            else
            {
                messageBox = new YesAllNoCancel();
                messageBox.Symbol = YesAllNoCancelSymbol.Question;
                messageBox.Title = caption;
                messageBox.DefaultButton = YesAllNoCancelDefaultButton.Button3;
            }
        }

        /// <summary>
        /// Closes the fallback box when one was created.
        /// </summary>
        public void Dispose()
        {
            if(messageBox != null) { messageBox.Close(); }
        }

        public YesAllNoCancelDialogResult Show(string instruction, string text)
        {
            if (TaskDialog.IsPlatformSupported)
            {
                // Returns Yes rather than YesToAll, so callers see a plain Yes for each remaining
                // item.
                if (lastResult == YesAllNoCancelDialogResult.YesToAll) { return YesAllNoCancelDialogResult.Yes; }
                dialog.InstructionText = instruction;
                dialog.Text = text;
                var result = dialog.Show();
                // Both Yes buttons close the dialog with TaskDialogResult.Yes; any other outcome,
                // such as dismissing the dialog, is reported as Cancel.
                if (result == TaskDialogResult.Yes) { return YesAllNoCancelDialogResult.Yes; }
                else if (result == TaskDialogResult.No) { return YesAllNoCancelDialogResult.No; }
                else { return YesAllNoCancelDialogResult.Cancel; }
            }
            else
            {
                // Instruction and text are joined with one CRLF, and the box's own result is
                // returned unchanged.
                return messageBox.Show(owner, instruction + "\r\n" + text);
            }
        }

        private void AddTaskDialogButtons()
        {
            // Builds a YesAllNoCancel only to reuse its button captions, so both paths show the
            // same labels.
            YesAllNoCancel strings = new YesAllNoCancel();

            buttonYes = new TaskDialogButton("buttonYes", strings.buttonYes.Text);
            buttonYes.Click += new EventHandler(buttonYes_Click);
            dialog.Controls.Add(buttonYes);

            buttonYesToAll = new TaskDialogButton("buttonYesToAll", strings.buttonYesToAll.Text);
            buttonYesToAll.Click += new EventHandler(buttonYesToAll_Click);
            dialog.Controls.Add(buttonYesToAll);

            buttonNo = new TaskDialogButton("buttonNo", strings.buttonNo.Text);
            buttonNo.Click += new EventHandler(buttonNo_Click);
            // No is the default button, so pressing Enter does not answer Yes.
            buttonNo.Default = true;
            dialog.Controls.Add(buttonNo);

            buttonCancel = new TaskDialogButton("buttonCancel", strings.buttonCancel.Text);
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            dialog.Controls.Add(buttonCancel);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.lastResult = YesAllNoCancelDialogResult.Cancel;
            this.dialog.Close(TaskDialogResult.Cancel);
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            this.lastResult = YesAllNoCancelDialogResult.No;
            this.dialog.Close(TaskDialogResult.No);
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            this.lastResult = YesAllNoCancelDialogResult.Yes;
            this.dialog.Close(TaskDialogResult.Yes);
        }

        private void buttonYesToAll_Click(object sender, EventArgs e)
        {
            this.lastResult = YesAllNoCancelDialogResult.YesToAll;
            // Closes the dialog with Yes, so the current item is answered Yes as well.
            this.dialog.Close(TaskDialogResult.Yes);
        }
    }
}
