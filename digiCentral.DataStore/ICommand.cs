/*
 * Contract for a command: a numeric ID plus raw command bytes.
 */
namespace digiCentral.DataStore
{
    public interface ICommand
    {
        int ID { get; set; }
        byte[] Command { get; set; }
    }
}
