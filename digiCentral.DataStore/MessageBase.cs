/*
 * Abstract message record whose Delete behaviour is left to implementations.
 */
namespace digiCentral.DataStore
{
    public abstract class MessageBase : IMessage
    {
        public abstract void Delete();

        public string CardNumber { get; set; }
        public string GroupName { get; set; }
        public string Text { get; set; }
    }
}
