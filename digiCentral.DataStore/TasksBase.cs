using System;
using System.Windows.Forms;

namespace digiCentral.DataStore
{
    /// <summary>
    /// Pending tasks for one device, loaded by Open and updated from device replies.
    /// </summary>
    public abstract class TasksBase : System.Collections.Generic.List<TaskBase>
    {
        /// <summary>
        /// Implemented by derived class to open specified device
        /// </summary>
        /// <param name="serialNumber">device serial number</param>
        public abstract void Open( string serialNumber );

        /// <summary>
        /// Implemented by derived class to receive a response to sent task
        /// </summary>
        /// <param name="serialNumber">device serial number</param>
        /// <param name="id">task id</param>
        /// <param name="dateCompleted">date successfully completed</param>
        /// <param name="response">response text</param>
        public abstract void Response( string serialNumber, int id, DateTime dateCompleted, string response, byte[] errorCode );
    }
}
