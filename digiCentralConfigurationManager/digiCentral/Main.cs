/*
 * Declares the delegate signature for handlers that receive DataEventArgs with their sender.
 */
namespace digiCentral
{
    public delegate void DataEventHandler(object sender, DataEventArgs e);
}
