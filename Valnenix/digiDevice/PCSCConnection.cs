using System;
using ObveRix.Utilities;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// A connection to a PC/SC smart card reader (CardReaderType.PCSC) through winscard.dll. It
    /// answers the card packets a digicard answers, so TachographCard reads through it the same
    /// way: Card.Reset gives the ATR, Card.Command transmits an APDU and gives the response,
    /// Card.IsCardInserted gives 0x01 or 0x00, and Card.RequestTimeout is accepted and ignored.
    /// Any other packet is not recognised.
    /// </summary>
    internal class PCSCConnection : ConnectionBase
    {
        private SmartCard smartCard;

        public PCSCConnection(string path)
            : base(path)
        {
        }

        /// <summary>
        /// Gets the request timeout, in seconds, of the library settings for smart cards.
        /// </summary>
        public override int DefaultRequestTimeout
        {
            get { return DeviceManager.Settings.SmartCardRequestTimeout; }
        }

        /// <summary>
        /// Takes the reader; the card is connected by the first reset or insert check.
        /// </summary>
        public override bool Connect()
        {
            lock (commandLock)
            {
                if (smartCard == null)
                    smartCard = new SmartCard(ConnectionPath);
                return true;
            }
        }

        public override void Disconnect()
        {
            lock (commandLock)
            {
                if (smartCard != null)
                {
                    // A card already removed may fail the disconnect, which changes nothing.
                    try
                    {
                        smartCard.Disconnect();
                    }
                    catch (SmartCardException)
                    {
                    }
                    smartCard = null;
                }
                base.Disconnect();
            }
        }

        public override byte[] ExecuteCommand(byte[] data)
        {
            lock (commandLock)
            {
                if (smartCard == null)
                    throw new ConnectionClosedException();

                LastCommandTime = DateTime.Now;
                OnDataSent(new DataEventArgs(data));
                byte[] payload = ByteArray.Subbyte(data, Protocol.PacketBytePosition.Data, ByteArray.ToUInt16(data, Protocol.PacketBytePosition.Length));
                byte[] reply;
                switch (data[Protocol.PacketBytePosition.Instruction])
                {
                    case Protocol.Instructions.Card.RequestTimeout:
                        reply = new byte[0];
                        break;
                    case Protocol.Instructions.Card.Reset:
                        // Connecting again powers the card down and up, which resets it.
                        smartCard.Disconnect();
                        smartCard.Connect();
                        reply = smartCard.Status();
                        break;
                    case Protocol.Instructions.Card.Command:
                        reply = smartCard.Transmit(payload);
                        break;
                    case Protocol.Instructions.Card.IsCardInserted:
                        reply = new byte[] { (byte)(smartCard.IsCardInserted() ? 0x01 : 0x00) };
                        break;
                    default:
                        throw new CommandNotRecognisedException();
                }
                OnDataReceived(new DataEventArgs(reply));
                return reply;
            }
        }
    }
}
