using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Valnenix.digiDevice;
using Xunit;

namespace digiCentral.Tests.Device
{
    /// <summary>
    /// The library's NetworkedDevices connects as a TCP client to port 4616 of a device; the port
    /// is fixed in the code, so the test plays the device on a listener at 127.0.0.1:4616.
    /// </summary>
    [Collection("Service")]
    public class NetworkedDeviceTests
    {
        private static byte[] Packet(byte command, params byte[] data)
        {
            var packet = new List<byte> { 0x55, command, (byte)(data.Length >> 8), (byte)data.Length };
            packet.AddRange(data);
            packet.Add((byte)packet.Sum(b => b));
            return packet.ToArray();
        }

        private static byte[] ReadPacket(NetworkStream stream)
        {
            var header = ReadExactly(stream, 4);
            Assert.Equal(0x55, header[0]);
            var rest = ReadExactly(stream, (header[2] << 8 | header[3]) + 1);
            var packet = header.Concat(rest).ToArray();
            Assert.Equal((byte)packet.Take(packet.Length - 1).Sum(b => b), packet[packet.Length - 1]);
            return packet;
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        private static byte[] Exchange(NetworkStream stream, byte[] packet)
        {
            stream.Write(packet, 0, packet.Length);
            return ReadPacket(stream);
        }

        [Fact]
        public void DeviceIsGreetedAndItsSplitFileArchived()
        {
            var folder = Path.Combine(Path.GetTempPath(), "device-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var firmwarePath = Path.Combine(folder, "upgrade.bin");
            var firmware = new byte[1024];
            firmware[0] = 0x0D;
            firmware[8] = 0xAA;
            System.Text.Encoding.ASCII.GetBytes("V1.00a").CopyTo(firmware, 9);
            System.Text.Encoding.ASCII.GetBytes("QU3PWOEIR").CopyTo(firmware, 47);
            System.Text.Encoding.ASCII.GetBytes("44______").CopyTo(firmware, 56);
            File.WriteAllBytes(firmwarePath, firmware);
            var listener = new TcpListener(IPAddress.Loopback, 4616);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            var devices = DeviceManager.NetworkedDevices;
            var connected = new ManualResetEventSlim();
            NetworkedDevice device = null;
            devices.NetworkedDeviceConnected += (s, e) => { device = e.NetworkedDevice; connected.Set(); };
            var progress = new List<FileTransferProgressEventArgs>();
            FileTransferCompleteEventArgs archived = null;
            long archivedLength = -1;
            try
            {
                devices.AddConnection(IPAddress.Loopback);
                var accept = listener.BeginAcceptTcpClient(null, null);
                Assert.True(accept.AsyncWaitHandle.WaitOne(10000), "NetworkedDevices did not connect to port 4616");
                using (var client = listener.EndAcceptTcpClient(accept))
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 10000;

                    // Hi: serial number and firmware version 2.05b build 7; the reply is the
                    // connection time.
                    var hi = Exchange(stream, Packet(0xD1, "44000123".Select(c => (byte)c).Concat(new byte[] { 2, 5, (byte)'b', 0, 7 }).ToArray()));
                    Assert.Equal(0xA0, hi[1]);
                    Assert.Equal(4, hi[3]);
                    Assert.True(connected.Wait(5000));
                    Assert.Equal("44000123", device.SerialNumber);
                    Assert.Equal(DeviceTypes.digidls, device.DeviceType);
                    Assert.Equal("2.05b.7", device.FirmwareVersion.ToString());

                    // Split-file instructions are refused until the device has authenticated with
                    // the answer to the time in the Hi reply (the same Numeric cipher as the service's).
                    Assert.Equal(Packet(0xAF), Exchange(stream, Packet(0x8E, 0, 0, 0, 1)));
                    var answer = Service.ServiceHost.AuthenticationAnswer(hi.Skip(4).ToArray());
                    Assert.Equal(Packet(0xA0), Exchange(stream, Packet(0xD4, answer.Select(c => (byte)c).ToArray())));
                    device.FileProgress += (s, e) => progress.Add(e);
                    device.ArchiveComplete += (s, e) => { archived = e; archivedLength = new FileInfo(e.TempFile).Length; };

                    // Date: the reply carries the time now.
                    var date = Exchange(stream, Packet(0xDA));
                    var seconds = (uint)(date[4] << 24 | date[5] << 16 | date[6] << 8 | date[7]);
                    Assert.InRange(seconds - (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds, -60, 60);

                    // Task check: no firmware upgrade waiting.
                    Assert.Equal(new byte[] { 0x55, 0xA0, 0, 3, 0, 0, 0, 0xF8 }, Exchange(stream, Packet(0x1C)));

                    // A firmware upgrade waiting for the device is announced by the task check;
                    // one whose checksum is wrong is refused when the device asks for it.
                    device.FirmwareUpgrade = firmwarePath;
                    Assert.Equal(Packet(0xA0, 0, 1, 0), Exchange(stream, Packet(0x1C)));
                    var refused = Exchange(stream, Packet(0x8E, 0, 0, 0, 1));
                    Assert.Equal(new byte[] { 0xAE, 0x8E, 0x00 }, refused.Skip(1).Take(1).Concat(refused.Skip(4).Take(2)));
                    Assert.Contains("firmware", System.Text.Encoding.ASCII.GetString(refused, 6, refused.Length - 7));
                    device.FirmwareUpgrade = null;

                    // Framing: an Ask is acknowledged, an unknown instruction group is refused and
                    // a damaged packet is answered with the checksum it should have had.
                    Assert.Equal(Packet(0xA0), Exchange(stream, Packet(0xAA)));
                    Assert.Equal(Packet(0xAF), Exchange(stream, Packet(0x30)));
                    var bad = Packet(0xDA);
                    bad[4]++;
                    Assert.Equal(Packet(0xAC, (byte)(bad[4] - 1)), Exchange(stream, bad));

                    // A 300-byte vehicle unit file in two parts: create, then two writes of one
                    // 256-byte block each.
                    var uid = BitConverter.GetBytes(new Random().Next());
                    var create = new List<byte>(uid) { 0x02, 0x00, 0x01, 0x2C, 0x5F, 0x5E, 0x10, 0x00 };
                    create.AddRange("AB12 CDE".Select(c => (byte)c));
                    create.AddRange(new byte[6]);
                    Assert.Equal(Packet(0xA0, 0, 0, 0), Exchange(stream, Packet(0x8C, create.ToArray())));
                    Assert.Equal(Packet(0xA0), Exchange(stream, Packet(0x8D, uid.Concat(new byte[] { 0, 0, 0 }).Concat(new byte[256]).ToArray())));
                    Assert.Null(archived);
                    Assert.Equal(Packet(0xA0), Exchange(stream, Packet(0x8D, uid.Concat(new byte[] { 0, 1, 0 }).Concat(new byte[256]).ToArray())));

                    // A write to a transfer that was never opened is refused with error 5.
                    Assert.Equal(Packet(0xAE, 0x8D, 0x05), Exchange(stream, Packet(0x8D, new byte[] { 1, 2, 3, 4, 0, 0, 0 }.Concat(new byte[256]).ToArray())));
                }

                Assert.Equal("AB12 CDE", archived.Filename);
                Assert.Equal(Valnenix.digiDevice.Files.Types.VehicleUnit, archived.Type);
                Assert.Equal(new DateTime(2020, 9, 13, 12, 26, 40), (DateTime)archived.DownloadDate);
                // The part contents go through ObveRix.Cryptography.Data, whose tables are
                // placeholders, so only the length of the archived file is checked.
                Assert.Equal(300, archivedLength);
                Assert.False(File.Exists(archived.TempFile));
                Assert.Equal(new[] { 0, 256, 300 }, progress.Select(p => p.Value).ToArray());
                Assert.All(progress, p => Assert.Equal(300, p.Maximum));
            }
            finally
            {
                // The collection DeviceManager.Close closed is closed again by its finalizer.
                DeviceManager.Close();
                typeof(NetworkedDevices).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(devices, null);
                listener.Stop();
                Directory.Delete(folder, true);
            }
        }
    }
}
