/*
 * Subscribes one callback to the change event of each supported input control found anywhere under
 * a container. A dialog can then react to an edit in any of those controls through a single
 * action.
 */
using System;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
    internal sealed class SettingsDialogHelper
    {
        /// <summary>
        /// Calling this twice on the same controls attaches the action twice. ComboBox uses
        /// SelectionChangeCommitted, which fires only on user selection, so filling combo boxes in
        /// code does not trigger the action, unlike the other events.
        /// </summary>
        public static void HandleControlChanged(Control.ControlCollection cc, Action<object, EventArgs> action)
        {
            foreach (Control c in cc)
            {
                // New wrappers are made for each control so one action can serve both EventHandler
                // and ItemCheckedEventHandler events.
                EventHandler genericHandler = (o, e) => action(o, e);
                ItemCheckedEventHandler itemCheckedHandler = (o, e) => action(o, e);
                // A control with child controls is only recursed into and is never wired itself,
                // even if it is one of the types below.
                if (c.Controls.Count > 0)
                {
                    HandleControlChanged(c.Controls, action);
                }
                else if (c is TextBox)
                {
                    ((TextBox)c).TextChanged += genericHandler;
                }
                else if (c is CheckBox)
                {
                    ((CheckBox)c).CheckedChanged += genericHandler;
                }
                else if (c is ComboBox)
                {
                    ((ComboBox)c).SelectionChangeCommitted += genericHandler;
                }
                else if (c is NumericUpDown)
                {
                    ((NumericUpDown)c).ValueChanged += genericHandler;
                }
                else if (c is RadioButton)
                {
                    ((RadioButton)c).CheckedChanged += genericHandler;
                }
                else if (c is ListView)
                {
                    ((ListView)c).ItemChecked += itemCheckedHandler;
                }
            }
        }
    }
}
