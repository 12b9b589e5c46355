namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// XML <see cref="MessagesBase"/>. The XML store keeps no driver messages (its settings name no
	/// folder for them), so a driver never has any waiting.
	/// </summary>
	public class MessagesXML : MessagesBase
	{
		public override void Open(string groupName, string cardNumber)
		{
			Clear();
		}
	}

	/// <summary>
	/// XML <see cref="MessageBase"/>; there is no stored copy to remove.
	/// </summary>
	public class MessageXML : MessageBase
	{
		public override void Delete()
		{
		}
	}
}
