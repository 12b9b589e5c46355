using System.Windows.Forms;

namespace digiCentral.DataStore
{
    /// <summary>
    /// A queued command for a device; ID and Command come from the datastore and replies arrive
    /// through Response.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        /// <summary>
        /// Implemented by derived class to determine if the commands of the 
        /// specified device are to be sent.
        /// </summary>
        /// <param name="serialNumber">serial number of the digiCeptor device</param>
        /// <returns>true if the commands are to be sent, false otherwise</returns>
        /// <remarks>If false is returned the commands will not be sent and not 
        /// deleted from the datastore.</remarks>
        public abstract bool Open( string serialNumber );
        /// <summary>
        /// Implemented by derived class to receive responses to commands
        /// </summary>
        /// <param name="serialNumber">serial number of the digiCeptor device</param>
        /// <param name="response">command response</param>
        public abstract void Response( string serialNumber, byte[] response );

        /// <summary>
        /// Identifies the stored command so it can be matched and removed after sending.
        /// </summary>
        public int ID { get; set; }
        public byte[] Command { get; set; }
    }
}
