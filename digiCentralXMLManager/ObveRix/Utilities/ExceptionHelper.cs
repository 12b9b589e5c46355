/*
 * Shows an exception in an ExceptionMessageBox owned by the active form. When no form is active,
 * the box has no owner and uses the assembly title as its caption.
 */
using System;
using System.Reflection;
using Valnenix.MessageBox;

namespace ObveRix.Utilities
{
    internal sealed class ExceptionHelper
    {
        public static ExceptionMessageBoxDialogResult ShowException(Exception ex)
        {
            // Unwraps one TargetInvocationException level to show the error raised inside the
            // reflected call. It then turns the wait cursor off directly, so any Hourglass
            // afterwards reads Enabled as false.
            if (ex is TargetInvocationException) { ex = ex.InnerException; }
            System.Windows.Forms.Application.UseWaitCursor = false;
            var messageBox = new ExceptionMessageBox(ex);
            var activeForm = System.Windows.Forms.Form.ActiveForm;
            if (activeForm == null)
            {
                messageBox.Caption = ApplicationInfo.Title;
                return messageBox.Show(null);
            }
            else
            {
                return messageBox.Show(activeForm);
            }
        }
        public static void ShowExceptionInfo(Exception ex)
        {
            var messageBox = new ExceptionMessageBox(ex);
            // Shows the exception the same way with the Information symbol, but keeps it as given
            // and leaves the wait cursor untouched.
            messageBox.Symbol = ExceptionMessageBoxSymbol.Information;
            var activeForm = System.Windows.Forms.Form.ActiveForm;
            if (activeForm == null)
            {
                messageBox.Caption = ApplicationInfo.Title;
                messageBox.Show(null);
            }
            else
            {
                messageBox.Show(activeForm);
            }
        }
    }
}
