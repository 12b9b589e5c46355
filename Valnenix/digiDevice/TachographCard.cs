/*
 * Talks to a tachograph smart card over a ConnectionBase by wrapping APDUs in reader protocol
 * commands, and turns file reads into tagged buffers. Each file read first selects an elementary
 * file, then reads it with READ BINARY in chunks, or with a long read for files of 0x8000 bytes or
 * more. It returns 2 file-id bytes, a tag, a 16-bit length and the data; TransmitWithSignature
 * appends a second such block holding the card's signature. Transmit is the single path to the
 * card: it raises DataReceived for each reply and maps connection failures to exceptions or a
 * blank response. Selection, read, hash, signature and write failures surface as
 * CardReadingException.
 */
using ObveRix.Utilities;
using System;
using System.Linq;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    internal class TachographCard
    {
        #region Events

        /// <summary>
        /// Raised from Transmit with the data of each card reply, before its status is checked by
        /// the caller.
        /// </summary>
        public event DataEventHandler DataReceived;

        protected void OnDataReceived(DataEventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null reference.
            DataEventHandler ev = DataReceived;
            if (ev != null)
                ev(this, e);
        }

        #endregion

        public TachographCard(ConnectionBase connection)
        {
            Connection = connection;
        }

        #region Properties

        public ConnectionBase Connection { get; private set; }

        #endregion

        public byte[] ATR()
        {
            try
            {
                // The timeout from DeviceManager.Settings is sent before every reset, and the
                // reset's reply is returned as the ATR.
                Connection.ExecuteCommand(Protocol.CardRequestTimeout((ushort)DeviceManager.Settings.SmartCardRequestTimeout));
                // Reset the card
                return Connection.ExecuteCommand(Protocol.CardReset());
            }
            catch (DigiDeviceException)
            {
                // A DigiDeviceException from the timeout or reset always ends in an exception.
                // ReaderNotFoundException is thrown if the insertion query fails,
                // UnresponsiveCardException if the query reports 0x01, and CardRemovedException
                // otherwise, including an empty reply.
                byte[] buffer = new byte[0];
                try
                {
                    buffer = Connection.ExecuteCommand(Protocol.IsCardInserted());
                }
                catch
                {
                    throw new ReaderNotFoundException();
                }
                if (buffer.Length > 0 && buffer[0] == 0x01)
                    throw new UnresponsiveCardException();
                else
                    throw new CardRemovedException();
            }
        }

        public byte[] GetICC()
        {
            // Unsigned read of 0x19 (25) bytes under tag 0x00; the result keeps the 5-byte header.
            return TransmitWithResults(new byte[] { 0x00, 0x02 }, 0x19, 0x00);
        }

        public byte[] GetIC()
        {
            // 8 bytes, same layout as GetICC.
            return TransmitWithResults(new byte[] { 0x00, 0x05 }, 0x08, 0x00);
        }

        public bool SelectDFTachograph_G1()
        {
            // A failed selection returns false instead of throwing, unlike SelectEF.
            APDUCommand command = new APDUCommand(Prototypes.SelectDF);
            command.Data = new byte[] { 0xFF, 0x54, 0x41, 0x43, 0x48, 0x4F };
            APDUResponse response = Transmit(command);
            if (response.Status == SmartCard.SC_OK)
                return true;
            else
                return false;
        }

        public bool SelectDFTachograph_G2()
        {
            APDUCommand command = new APDUCommand(Prototypes.SelectDF);
            command.Data = new byte[] { 0xFF, 0x53, 0x4D, 0x52, 0x44, 0x54 };
            APDUResponse response = Transmit(command);
            if (response.Status == SmartCard.SC_OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Only selects; on a non-OK status it throws with the first two id bytes in the message,
        /// so commandData needs at least two bytes.
        /// </summary>
        public void SelectEF(byte[] commandData)
        {
            APDUCommand command = new APDUCommand(Prototypes.SelectEF);
            command.Data = commandData;
            APDUResponse response = Transmit(command);
            if (response.Status != SmartCard.SC_OK)
                throw new CardReadingException(string.Format(Properties.Resources.CardSelectError, commandData[0], commandData[1]));
        }

        public EquipmentType GetTachographCardType()
        {
            // Reads one byte; index 5 is the first byte after the header that TransmitWithResults
            // prepends.
            byte[] buffer = TransmitWithResults(new byte[] { 0x05, 0x01 }, 0x01, 0x00);
            return (EquipmentType)buffer[5];
        }

        public byte[] GetCertificate_G2(byte[] commandData)
        {
            // certificate gathers the output header; responseData gathers the raw certificate
            // bytes read from the card.
            ByteArray certificate = new ByteArray(0);
            ByteArray responseData = new ByteArray(0);
            APDUCommand command = new APDUCommand(Prototypes.SelectEF);
            command.Data = commandData;
            APDUResponse response = Transmit(command);
            if (response.Status != SmartCard.SC_OK)
                throw new CardReadingException(string.Format(Properties.Resources.CardSelectError, commandData[0], commandData[1]));
            certificate.Append(commandData);
            
            command = new APDUCommand(Prototypes.ReadBinary);
            command.Parameter1 = 0x00;
            command.Parameter2 = 0x00;
            // A first 5-byte read is enough to see the 0x7F 0x21 tag and the start of its length
            // field.
            command.ResponseLength = 0x05;
            response = Transmit(command);
            if (response.Status != SmartCard.SC_OK)
                throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
            if (response.Data.Length < 2)
                throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
            // A file not starting with 0x7F 0x21 yields an empty array rather than an exception;
            // DriverCard builds an empty link certificate from it.
            if (!Enumerable.SequenceEqual(ByteArray.Subbyte(response.Data, 0, 2), new byte[] { 0x7F, 0x21 }))
                return new byte[0];
            if (response.Data.Length < 3)
                throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
            // Long-form length: the low 7 bits give the number of length bytes, accepted only as 1
            // or 2 and only when the first read returned them.
            if ((response.Data[2] & 0x80) == 0x80)
            {
                int lengthBytes = response.Data[2] & 0x7F;
                if (lengthBytes < 1 || lengthBytes > 2 || response.Data.Length < 3 + lengthBytes)
                    throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
            }
            responseData.Append(response.Data);

            // length is the full tag-length-value size: 3 bytes plus the value length plus any
            // extra length bytes. Example: 7F 21 81 C8 gives 3 + 200 + 1 = 204; short form 7F 21
            // 50 gives 3 + 80 = 83.
            int length = 3;
            if ((responseData[2] & 0x80) == 0x80)
                length += (int)responseData.ToUInt32(3, responseData[2] & 0x7F) + (responseData[2] & 0x7F);
            else
                length += responseData[2];
            // The total must fit the 16-bit length field written below.
            if (length > 0xFFFF)
                throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
            // Continues from offset 5 in chunks of at most 255 bytes; for 204 bytes, one read of
            // 199 bytes completes the certificate.
            for (int i = 5; i < length; i += 255)
            {
                command = new APDUCommand(Prototypes.ReadBinary);
                command.Parameter1 = (byte)(i / 0x100);
                command.Parameter2 = (byte)(i % 0x100);
                command.ResponseLength = (byte)Math.Min(0xFF, length - i);
                response = Transmit(command);
                if (response.Status != SmartCard.SC_OK)
                    throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
                responseData.Append(response.Data);
            }
            // Header mirrors TransmitWithResults but always uses tag 0x02.
            certificate.Append(new byte[] { 0x02 });
            certificate.Append(ByteArray.FromUInt16((ushort)length));
            certificate.Append(responseData.ToBytes());
            return certificate.ToBytes();
        }

        public byte[] TransmitWithResults(byte[] commandData, int responseLength, byte tag)
        {
            ByteArray responseData = new ByteArray(0);
            APDUCommand command = new APDUCommand(Prototypes.SelectEF);
            command.Data = commandData;
            APDUResponse response = Transmit(command);
            if (response.Status != SmartCard.SC_OK)
                throw new CardReadingException(string.Format(Properties.Resources.CardSelectError, commandData[0], commandData[1]));
            // The header is written before any data, and its length is the requested
            // responseLength, not a count of the bytes actually received.
            responseData.Append(commandData);
            responseData.Append(new byte[] { tag });
            responseData.Append(ByteArray.FromUInt16((ushort)responseLength));

            // i advances inside each branch: by 255 for READ BINARY, or by the length the card
            // reports for the long read.
            for (int i = 0; i < responseLength; )
            {
                // The branch is fixed per call. Files under 0x8000 bytes split the offset into P1
                // (high) and P2 (low); for example 600 bytes are read at offsets 0, 255 and 510,
                // taking 255, 255 and 90 bytes.
                if (responseLength < 0x8000)
                {
                    command = new APDUCommand(Prototypes.ReadBinary);
                    command.Parameter1 = (byte)(i / 0x100);
                    command.Parameter2 = (byte)(i % 0x100);
                    command.ResponseLength = (byte)Math.Min(0xFF, responseLength - i);
                    response = Transmit(command);
                    if (response.Status != SmartCard.SC_OK)
                        throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
                    responseData.Append(response.Data);
                    i += 0xFF;
                }
                else
                {
                    // The long read sends the offset as a 0x54 object, one byte below 0x100 and
                    // two from 0x100 up, and expects a 0x53 object whose length field gives its
                    // data size.
                    command = new APDUCommand(Prototypes.ReadLongBinary);
                    if (i < 0x100)
                        command.Data = new byte[] { 0x54, 0x01, (byte)i };
                    else
                        command.Data = new byte[] { 0x54, 0x02, (byte)(i / 0x100), (byte)(i % 0x100) };
                    command.ResponseLength = 0x00;
                    response = Transmit(command);
                    if (response.Status != SmartCard.SC_OK)
                        throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
                    if (response.Data.Length < 2 || response.Data[0] != 0x53)
                        throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
                    int length;
                    int index;
                    // Long-form length accepts 1 to 4 length bytes, and only when they are present
                    // in the reply.
                    if ((response.Data[1] & 0x80) == 0x80)
                    {
                        int lengthBytes = response.Data[1] & 0x7F;
                        if (lengthBytes < 1 || lengthBytes > 4 || response.Data.Length < 2 + lengthBytes)
                            throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
                        length = (int)ByteArray.ToUInt32(response.Data, 2, (response.Data[1] & 0x7F));
                        index = 2 + response.Data[1] & 0x7F;
                    }
                    else
                    {
                        length = response.Data[1];
                        index = 2;
                    }
                    // A zero or overlong length is rejected, which also stops the loop from
                    // repeating forever with i unchanged.
                    if (length <= 0 || length > response.Data.Length - index)
                        throw new CardReadingException(string.Format(Properties.Resources.CardReadError, commandData[0], commandData[1]));
                    responseData.Append(ByteArray.Subbyte(response.Data, index, length));
                    i += length;
                }
            }
            return responseData.ToBytes();
        }

        public byte[] TransmitWithSignature(byte[] commandData, int responseLength, byte signatureLength, byte tag)
        {
            ByteArray responseData = new ByteArray(0);
            // The data block comes first, read by TransmitWithResults with the same tag.
            responseData.Append(TransmitWithResults(commandData, responseLength, tag));
            APDUCommand command = new APDUCommand(Prototypes.PerformHash);
            APDUResponse response = Transmit(command);
            // If the card answers the hash command with a wrong-length status, it is sent once
            // more with no expected response length.
            if (response.Status == SmartCard.WRONG_LENGTH)
            {
                command.ResponseLength = null;
                response = Transmit(command);
            }
            if (response.Status != SmartCard.SC_OK)
                throw new CardReadingException(string.Format(Properties.Resources.CardPerformHashError, commandData[0], commandData[1]));
            // The signature is requested with the caller's expected length: 128 for G1 reads in
            // DriverCard, or the ECDSA length for G2.
            command = new APDUCommand(Prototypes.GetSignature);
            command.ResponseLength = signatureLength;
            response = Transmit(command);
            if (response.Status != SmartCard.SC_OK)
                throw new CardReadingException(string.Format(Properties.Resources.CardGetSignatureError, commandData[0], commandData[1]));
            responseData.Append(commandData);
            // The signature block uses tag + 1, so data tagged 0x00 gets 0x01 and 0x02 gets 0x03;
            // its length is the number of signature bytes actually returned.
            responseData.Append(new byte[] { (byte)(tag + 0x01) });
            responseData.Append(ByteArray.FromUInt16((ushort)response.Data.Length));
            responseData.Append(response.Data);
            return responseData.ToBytes();
        }

        public void TransmitWrite(byte[] commandData, ushort offset, byte[] data)
        {
            APDUCommand command = new APDUCommand(Prototypes.SelectEF);
            command.Data = commandData;
            APDUResponse response = Transmit(command);
            if (response.Status != SmartCard.SC_OK)
                throw new CardReadingException(string.Format(Properties.Resources.CardSelectError, commandData[0], commandData[1]));
            command = new APDUCommand(Prototypes.UpdateBinary);
            // Offset is split into P1 and P2 like the reads, and all of data goes in one UPDATE
            // BINARY with no chunking; a failure raises CardReadingException with the update error
            // message.
            command.Parameter1 = (byte)(offset / 0x100);
            command.Parameter2 = (byte)(offset % 0x100);
            command.Data = data;
            response = Transmit(command);
            if (response.Status != SmartCard.SC_OK)
                throw new CardReadingException(string.Format(Properties.Resources.CardUpdateBinaryError, commandData[0], commandData[1]));
        }

        private APDUResponse Transmit(APDUCommand command)
        {
            try
            {
                // Every APDU is wrapped by Protocol.CardCommand, and the event fires before the
                // caller checks the status.
                APDUResponse response = new APDUResponse(Connection.ExecuteCommand(Protocol.CardCommand(command.ToBytes())));
                OnDataReceived(new DataEventArgs(response.Data));
                return response;
            }
            catch (DigiDeviceException)
            {
                byte[] buffer = new byte[0];
                try
                {
                    buffer = Connection.ExecuteCommand(Protocol.IsCardInserted());
                }
                catch
                {
                    throw new ReaderNotFoundException();
                }
                // With the card still present, a failure becomes a reply of two zero bytes, which
                // callers meet through their status checks instead of an exception; ATR throws in
                // the same case.
                if (buffer.Length > 0 && buffer[0] == 0x01)
                    return new APDUResponse(new byte[2]);
                else
                    throw new CardRemovedException();
            }
        }
    }
}
