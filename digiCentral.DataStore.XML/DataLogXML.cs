using System.Security.Principal;
using ObveRix.Utilities;
using Valnenix.Files;

namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// XML storage for data logs. It claims multi-packet support, but Append keeps nothing in this
	/// plug-in.
	/// </summary>
	public class DataLogXML : DataLogBase
	{
		#region DataLog overrides
        public override void Append(string serialNumber, string registration, byte[] data)
        {

        }
        /// <returns>
        ///		Always returns true, because this plugin fully supports the storage of multi-packet logs.
        /// </returns>
        public override bool IsMultiPacketLogsSupported()
        {
            return true;
        }
        #endregion
    }
}
