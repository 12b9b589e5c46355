/*
 * Exercises the company-card path end to end in one test. A host connection registers a card, a
 * device and another connection are relayed to that host, and a reported error and a keep-alive
 * update the card's stored XML. Before connecting, the test writes a card file and assigns that
 * card to a vehicle, so the service can link a device naming the vehicle to the card. Relay drives
 * one request from a sender through the host and back, checking what the host sees on the way.
 * Every step shares the single host link, so their order matters: the keep-alive at the end is
 * read from the same link the relays used.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using digiCentral.DataStore;
using digiCentral.Tests.Shared;
using Xunit;
using static digiCentral.Tests.Files.TachographFileBuilder;
using Settings = digiCentral.DataStore.XML.Properties.ApplicationSettings;

namespace digiCentral.Tests.Service
{
    /// <summary>
    /// A company-card host registers its card (44); a device's card open, APDU and close (40/4C/4F)
    /// and another server's share (45) are relayed to it; the broadcast (4B) is answered, a host
    /// error (4E) is stored and the keep-alive (AA) marks the card available again.
    /// </summary>
    [Collection("Service")]
    public class CompanyCardTests
    {
        private static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>
        /// The device (or share) sends, the host answers what the service relays (the APDU as sent;
        /// open and close as the service's own), the device gets the answer.
        /// </summary>
        private static byte[] Relay(DeviceLink device, DeviceLink host, byte instruction, byte[] payload, byte[] answer)
        {
            // The request leaves the sender and must arrive at the host before the host answers;
            // reading in this order keeps the two links in step.
            device.Write(instruction, payload);
            var relayed = host.Read();
            Assert.Equal(instruction, relayed.Instruction);
            // Only an APDU (0x4C) reaches the host with its payload unchanged. For open and close
            // the host gets an empty payload whatever the sender sent, as with the close payload
            // 01 below.
            Assert.Equal(instruction == 0x4C ? payload : new byte[0], relayed.Payload);
            // The host answers with 0xA0 and the answer bytes, which the device must receive
            // unchanged.
            host.Write(0xA0, answer);
            var reply = device.Read();
            Assert.Equal(0xA0, reply.Instruction);
            return reply.Payload;
        }

        [Fact]
        public void CardHostServesDevicesAndSharesThroughTheService()
        {
            ServiceDataStore.EnsureLoaded();
            Directory.CreateDirectory(Settings.Default.CompanyCardFolder);
            string card = Path.Combine(Settings.Default.CompanyCardFolder, "KEY1.xml");
            // The card file goes straight into the XML store's company-card folder, with
            // Authorised set to true.
            File.WriteAllText(card, "<CompanyCard><Key>KEY1</Key><Authorised>true</Authorised></CompanyCard>");
            var vehicle = ServiceDataStore.Get<VehicleBase>("Vehicle");
            // The vehicle CC 001 is given the card KEY1; the device later names this vehicle with
            // 0x75.
            vehicle.Open("Unallocated", "CC 001");
            vehicle.CompanyCard = "KEY1";
            vehicle.Save();

            using (var host = new DeviceLink(ServiceHost.Port))
            {
                // The registration payload is the host name, the card key and the reader name,
                // separated by NULs.
                Assert.Equal(0xA0, host.Exchange(0x44, Ascii("HOST1\0KEY1\0reader 1")).Instruction);

                using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    udp.Client.ReceiveTimeout = 5000;
                    // The UDP query is 55 4B, a two-byte length of 4, the key KEY1, and a final
                    // checksum byte.
                    byte[] broadcast = { 0x55, 0x4B, 0x00, 0x04, (byte)'K', (byte)'E', (byte)'Y', (byte)'1', 0 };
                    int sum = 0;
                    foreach (byte b in broadcast)
                        sum += b;
                    // The checksum is the low byte of the sum of all bytes. The last byte is still
                    // 0 during summing, so it adds nothing.
                    broadcast[8] = (byte)sum;
                    udp.Send(broadcast, broadcast.Length, new IPEndPoint(IPAddress.Loopback, ServiceHost.BroadcastPort));
                    IPEndPoint from = null;
                    byte[] answer = udp.Receive(ref from);
                    Assert.Equal(0xA0, answer[1]);
                    // The answer carries the service's TCP port big-endian in bytes 4 and 5.
                    Assert.Equal(ServiceHost.Port, (answer[4] << 8) | answer[5]);
                }

                using (var device = new DeviceLink(ServiceHost.Port))
                {
                    DeviceSessionTests.Authenticate(device, "CC000001");
                    // Naming the vehicle CC 001 links this device's card requests to KEY1.
                    Assert.Equal(0xA0, device.Exchange(0x75, Bytes((byte)1, Ia5("CC 001", 13))).Instruction);
                    Assert.Equal(new byte[] { 0x3B, 0x00 }, Relay(device, host, 0x40, new byte[0], new byte[] { 0x3B, 0x00 }));
                    Assert.Equal(new byte[] { 0x90, 0x00 }, Relay(device, host, 0x4C, new byte[] { 0x00, 0xA4, 0x02, 0x0C, 0x02, 0x05, 0x20 }, new byte[] { 0x90, 0x00 }));
                    // The close payload 01 is not passed on; Relay checks that the host receives
                    // an empty payload.
                    Relay(device, host, 0x4F, new byte[] { 0x01 }, new byte[0]);
                }

                using (var share = new DeviceLink(ServiceHost.Port))
                {
                    // 0x45 names the card directly, with no authentication or vehicle.
                    Assert.Equal(0xA0, share.Exchange(0x45, Ascii("KEY1")).Instruction);
                    Assert.Equal(new byte[] { 0x3B, 0x00 }, Relay(share, host, 0x40, new byte[0], new byte[] { 0x3B, 0x00 }));
                    Relay(share, host, 0x4F, new byte[0], new byte[0]);
                }

                using (var reporter = new DeviceLink(ServiceHost.Port))
                    Assert.Equal(0xA0, reporter.Exchange(0x4E, Ascii("HOST1\0KEY1\0Reader unplugged\0reader 1")).Instruction);
                Assert.Contains("Reader unplugged", File.ReadAllText(card));

                // The keep-alive: the host is asked (AA) when idle for the poll time; its
                // acknowledge marks the card available again.
                var settings = digiCentral.Properties.ApplicationSettings.Default;
                // The old poll value is saved so that finally can restore it; a poll time of 1
                // makes the service query the idle host soon.
                int poll = settings.digiCentralAuthenticationPoll;
                settings.digiCentralAuthenticationPoll = 1;
                try
                {
                    // Every earlier request has been answered, so the next instruction the host
                    // receives must be the keep-alive.
                    Assert.Equal(0xAA, host.Read().Instruction);
                    host.Write(0xA0, new byte[0]);
                    var until = System.DateTime.UtcNow.AddSeconds(5);
                    // The card file is polled every 50 ms for up to five seconds, because the
                    // acknowledge is written back after the host's reply rather than within it.
                    while (File.ReadAllText(card).Contains("Reader unplugged") && System.DateTime.UtcNow < until)
                        System.Threading.Thread.Sleep(50);
                    Assert.DoesNotContain("Reader unplugged", File.ReadAllText(card));
                }
                finally
                {
                    settings.digiCentralAuthenticationPoll = poll;
                }
            }
        }
    }
}
