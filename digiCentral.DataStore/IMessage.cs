/*
 * Text message contract addressed by group name and card number.
 */
namespace digiCentral.DataStore
{
    public interface IMessage
    {
        string CardNumber { get; set; }
        string GroupName { get; set; }
        string Text { get; set; }
    }
}
