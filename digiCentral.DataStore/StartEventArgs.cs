/*
 * Carries the log folder, fixed at construction, to ApplicationBase.OnStart.
 */
using System;

namespace digiCentral.DataStore
{
    public class StartEventArgs : EventArgs
    {
        public readonly string LogFolder;

        public StartEventArgs( string LogFolder )
        {
            this.LogFolder = LogFolder;
        }
    }
}
