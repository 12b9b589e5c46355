using System;
using System.Reflection;
using System.Windows.Forms;
using Valnenix.MessageBox;

namespace ObveRix.Utilities
{
    /// <summary>
    /// Shows errors in ExceptionMessageBox, owned by the active form when there is one.
    /// </summary>
    internal sealed class ExceptionHelper
    {
        public static ExceptionMessageBoxDialogResult ShowException(Exception ex)
        {
            // Reflection-invoked calls wrap the real error, so one level is unwrapped to show it
            // in the dialog.
            if (ex is TargetInvocationException)
            {
                ex = ex.InnerException;
            }
            // Clear the wait cursor so it does not stay over the dialog.
            Application.UseWaitCursor = false;
            // Windows Vista throws an exception if we don't have a Form handle, which might be the case if an exception is thrown
            // prior to the creation of a Form handle, for example when loading our plugin files, we must use a non-parented 
            // MessageBox in this case, so we must do this test: 
            var eb = new ExceptionMessageBox(ex);
            Form frm = Form.ActiveForm;
            if (frm == null)
            {
                // The caption is set only for the unparented box.
                eb.Caption = ApplicationInfo.Title;
                return eb.Show(null);
            }
            return eb.Show(frm);
        }

        /// <summary>
        /// Same flow with the information symbol; TargetInvocationException is not unwrapped and
        /// the result is ignored.
        /// </summary>
        public static void ShowExceptionInfo(Exception ex)
        {
            var eb = new ExceptionMessageBox(ex) { Symbol = ExceptionMessageBoxSymbol.Information };
            Form frm = Form.ActiveForm;
            if (frm == null)
            {
                eb.Caption = ApplicationInfo.Title;
                eb.Show(null);
                return;
            }
            eb.Show(frm);
        }
    }
}
