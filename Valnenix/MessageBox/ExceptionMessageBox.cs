/*
 * Builds and shows a modal WinForms dialog for an exception: an icon, the message, a read-only
 * details box that can be folded out, and a right-aligned row of result buttons. The constructors
 * only store the exception, the button set and the symbol. Each Show call creates fresh controls,
 * and they are disposed with the form when it closes, so one instance can be shown more than once.
 * Show turns the button set into WinForms DialogResult values, runs the form, and maps the
 * WinForms result back to ExceptionMessageBoxDialogResult.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Valnenix.MessageBox
{
    /// <summary>
    /// A dialog showing an exception's message, its details and inner exceptions on request, and
    /// the buttons asked for.
    /// </summary>
    public class ExceptionMessageBox
    {
        /// <summary>
        /// May be null; Show then displays an empty message and an empty details box.
        /// </summary>
        private readonly Exception exception;

        private readonly ExceptionMessageBoxButtons buttons;

        /// <summary>
        /// Defaults to a single OK button and, through the next constructor, the Error symbol.
        /// </summary>
        public ExceptionMessageBox(Exception exception)
            : this(exception, ExceptionMessageBoxButtons.OK)
        {
        }

        public ExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons)
            : this(exception, buttons, ExceptionMessageBoxSymbol.Error)
        {
        }

        public ExceptionMessageBox(Exception exception, ExceptionMessageBoxButtons buttons, ExceptionMessageBoxSymbol symbol)
        {
            this.exception = exception;
            this.buttons = buttons;
            this.Symbol = symbol;
        }

        /// <summary>
        /// The title of the dialog; when unset, the owner's title or the product name.
        /// </summary>
        public string Caption { get; set; }

        public ExceptionMessageBoxSymbol Symbol { get; set; }

        public ExceptionMessageBoxDialogResult Show()
        {
            return this.Show(null);
        }

        /// <summary>
        /// Shows the dialog modally over owner (or unowned when null) and returns the button
        /// pressed; closing the window counts as Cancel, or OK when there is no Cancel button.
        /// </summary>
        public ExceptionMessageBoxDialogResult Show(IWin32Window owner)
        {
            string caption = this.Caption;
            // Only null falls back, so an empty Caption gives an untitled window. An owner that is
            // an IWin32Window but not a Control also gets the product name.
            if (caption == null)
            {
                caption = owner is Control ? ((Control)owner).Text : Application.ProductName;
            }
            using (Form form = new Form())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                // Only an unowned dialog gets its own taskbar entry and centres on the screen; an
                // owned one centres over its owner.
                form.ShowInTaskbar = owner == null;
                form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                // 150 is the collapsed height. The details box starts at y 150, so it lies just
                // below the visible area until the details button expands the form.
                form.ClientSize = new Size(460, 150);

                PictureBox picture = new PictureBox();
                // Any symbol other than Information shows the error icon.
                picture.Image = (this.Symbol == ExceptionMessageBoxSymbol.Information ? SystemIcons.Information : SystemIcons.Error).ToBitmap();
                picture.SizeMode = PictureBoxSizeMode.AutoSize;
                picture.Location = new Point(12, 12);
                form.Controls.Add(picture);

                Label message = new Label();
                message.Text = this.exception == null ? string.Empty : this.exception.Message;
                message.Location = new Point(60, 12);
                message.Size = new Size(388, 90);
                form.Controls.Add(message);

                TextBox details = new TextBox();
                details.Multiline = true;
                details.ReadOnly = true;
                details.ScrollBars = ScrollBars.Both;
                details.WordWrap = false;
                details.Text = GetDetails(this.exception);
                details.Location = new Point(12, 150);
                details.Size = new Size(436, 200);
                details.Visible = false;
                form.Controls.Add(details);

                FlowLayoutPanel panel = new FlowLayoutPanel();
                panel.FlowDirection = FlowDirection.RightToLeft;
                panel.Location = new Point(12, 108);
                panel.Size = new Size(436, 32);
                form.Controls.Add(panel);

                // Every button set not listed below, OK included, falls to the default case and
                // gets one OK button.
                DialogResult[] results;
                switch (this.buttons)
                {
                    case ExceptionMessageBoxButtons.RetryCancel:
                        results = new DialogResult[] { DialogResult.Retry, DialogResult.Cancel };
                        break;
                    case ExceptionMessageBoxButtons.AbortIgnore:
                        results = new DialogResult[] { DialogResult.Abort, DialogResult.Ignore };
                        break;
                    case ExceptionMessageBoxButtons.AbortRetryIgnore:
                        results = new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                        break;
                    default:
                        results = new DialogResult[] { DialogResult.OK };
                        break;
                }
                // A right-to-left panel places the first added control at the right edge. Adding
                // from the last result down to the first therefore keeps array order from left to
                // right, and the details button, added last, ends up at the far left. For
                // AbortRetryIgnore the row reads Details, Abort, Retry, Ignore.
                for (int i = results.Length - 1; i >= 0; i--)
                {
                    Button button = new Button();
                    button.Text = results[i].ToString();
                    button.DialogResult = results[i];
                    panel.Controls.Add(button);
                    // Enter presses the first result in the array, for example Retry in
                    // RetryCancel.
                    if (i == 0)
                    {
                        form.AcceptButton = button;
                    }
                    // Escape goes to the Cancel button, or to the only button when there is just
                    // OK. The two Abort sets have no Escape button.
                    if (results[i] == DialogResult.Cancel || results.Length == 1)
                    {
                        form.CancelButton = button;
                    }
                }
                // This button has no DialogResult, so clicking it resizes the form instead of
                // closing it.
                Button detailsButton = new Button();
                detailsButton.Text = "Details >>";
                detailsButton.Click += delegate
                {
                    details.Visible = !details.Visible;
                    detailsButton.Text = details.Visible ? "Details <<" : "Details >>";
                    // The expanded height of 362 is the box top of 150, plus its height of 200,
                    // plus a 12 pixel margin.
                    form.ClientSize = new Size(460, details.Visible ? 362 : 150);
                };
                panel.Controls.Add(detailsButton);

                DialogResult result = owner == null ? form.ShowDialog() : form.ShowDialog(owner);
                switch (result)
                {
                    case DialogResult.Abort:
                        return ExceptionMessageBoxDialogResult.Abort;
                    case DialogResult.Retry:
                        return ExceptionMessageBoxDialogResult.Retry;
                    case DialogResult.Ignore:
                        return ExceptionMessageBoxDialogResult.Ignore;
                    case DialogResult.OK:
                        return ExceptionMessageBoxDialogResult.OK;
                    default:
                        // Cancel lands here, whether it comes from the Cancel button or from
                        // closing the window. With a single button the result is still OK.
                        return results.Length == 1 ? ExceptionMessageBoxDialogResult.OK : ExceptionMessageBoxDialogResult.Cancel;
                }
            }
        }

        /// <summary>
        /// The exception and each inner exception in turn: type, message and stack trace.
        /// </summary>
        private static string GetDetails(Exception exception)
        {
            StringBuilder text = new StringBuilder();
            // Follows only the InnerException chain, one exception per level. For a null exception
            // the loop never runs and the result is empty.
            for (Exception ex = exception; ex != null; ex = ex.InnerException)
            {
                // The builder is empty only before the first entry, so the header appears only
                // between entries.
                if (text.Length > 0)
                {
                    text.AppendLine().AppendLine("Inner exception:");
                }
                text.AppendLine(ex.GetType().FullName + ": " + ex.Message);
                // StackTrace is null for an exception that was never thrown.
                if (ex.StackTrace != null)
                {
                    text.AppendLine(ex.StackTrace);
                }
            }
            return text.ToString();
        }
    }
}
