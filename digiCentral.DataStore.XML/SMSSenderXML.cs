namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// XML <see cref="SMSSenderBase"/>. With no SMS queue in the XML store, no device is
	/// authorised to send for it.
	/// </summary>
	public class SMSSenderXML : SMSSenderBase
	{
		public override void Open(string serialNumber)
		{
			SerialNumber = serialNumber;
			Authorised = false;
		}
	}
}
