using System;
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    /// <summary>
    /// The settings control a data store shows in the host's configuration program; it raises
    /// SettingChanged on each user edit.
    /// </summary>
    public class ConfigureControlBase : UserControl
    {
        public event EventHandler SettingChanged;

        protected virtual void OnSettingChanged(EventArgs e)
        {
            SettingChanged?.Invoke(this, e);
        }
    }
}
