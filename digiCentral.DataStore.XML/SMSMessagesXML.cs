namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// XML <see cref="SMSMessagesBase"/>. The XML store keeps no SMS queue (its settings name no
	/// folder for one), so no message is ever pending and results have nothing to update.
	/// </summary>
	public class SMSMessagesXML : SMSMessagesBase
	{
		public override void Open(string serialNumber)
		{
			Clear();
		}

		public override void Sent(string serialNumber, int id, string error)
		{
		}
	}

	/// <summary>
	/// XML <see cref="SMSMessageBase"/>.
	/// </summary>
	public class SMSMessageXML : SMSMessageBase
	{
	}
}
