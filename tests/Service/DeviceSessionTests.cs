/*
 * Tests the device handshake with the running service and supplies helpers that other service
 * tests use to open an authenticated session. Authenticate admits the serial in the store, sends
 * 0xD1 with Hi's payload, answers the four-byte challenge with 0xD4, and returns the challenge.
 * The challenge is a TimeReal that ToDateTime decodes. The tests cover a wrong answer, the
 * instructions available after authentication, the 0xD3 hello that carries driver details, and a
 * hello with no serial.
 */
using System;
using System.Linq;
using System.Text;
using digiCentral.Tests.Shared;
using Xunit;

namespace digiCentral.Tests.Service
{
    /// <summary>
    /// A device's session with the running service: D1 Hi and the D4 challenge, then the device
    /// instructions behind it.
    /// </summary>
    [Collection("Service")]
    public class DeviceSessionTests
    {
        internal static byte[] Hi(string serialNumber)
        {
            // serial number (8 IA5) and firmware version (major, minor, release, build)
            return Encoding.ASCII.GetBytes(serialNumber).Concat(new byte[] { 0x02, 0x05, (byte)'a', 0x00, 0x01 }).ToArray();
        }

        /// <summary>
        /// D1 and D4 as a device answers the challenge; returns the challenge (TimeReal of the
        /// connection).
        /// </summary>
        internal static byte[] Authenticate(DeviceLink device, string serialNumber)
        {
            // The serial is admitted before the hello so the store knows the device.
            ServiceDataStore.AdmitDevice(serialNumber);
            var hi = device.Exchange(0xD1, Hi(serialNumber));
            Assert.Equal(0xA0, hi.Instruction);
            // The challenge must be exactly four bytes, the size ToDateTime reads.
            Assert.Equal(4, hi.Payload.Length);
            var answer = device.Exchange(0xD4, Encoding.ASCII.GetBytes(ServiceHost.AuthenticationAnswer(hi.Payload)));
            Assert.Equal(0xA0, answer.Instruction);
            return hi.Payload;
        }

        internal static DateTime ToDateTime(byte[] timeReal, int index = 0)
        {
            // The four bytes are big-endian seconds since 1970 in UTC; for example, 00 00 0E 10
            // gives 3600, one hour after the epoch. The cast to uint keeps values whose top bit is
            // set positive.
            uint seconds = (uint)((timeReal[index] << 24) | (timeReal[index + 1] << 16) | (timeReal[index + 2] << 8) | timeReal[index + 3]);
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
        }

        [Fact]
        public void WrongAnswerToTheChallengeIsRefusedAndClosed()
        {
            ServiceDataStore.AdmitDevice("DS000001");
            using (var device = new DeviceLink(ServiceHost.Port))
            {
                Assert.Equal(0xA0, device.Exchange(0xD1, Hi("DS000001")).Instruction);
                // a well-formed answer to another challenge
                var reply = device.Exchange(0xD4, Encoding.ASCII.GetBytes(ServiceHost.AuthenticationAnswer(new byte[] { 0, 0x12, 0x34, 0x56 })));
                Assert.Equal(0xAE, reply.Instruction);
                Assert.Equal(0xD4, reply.Payload[0]);
                // After refusing the answer, the service must close the connection.
                Assert.True(device.IsClosedByService());
            }
        }

        [Fact]
        public void AuthenticatedDeviceAsksDateLogsDataChoosesEncryptionAndAsksForUpgrade()
        {
            using (var device = new DeviceLink(ServiceHost.Port))
            {
                var challenge = Authenticate(device, "DS000002");
                // The challenge holds the connection time, so it must be within a minute of now.
                Assert.True(Math.Abs((ToDateTime(challenge) - DateTime.UtcNow).TotalSeconds) < 60);

                var date = device.Exchange(0xDA, new byte[0]);
                Assert.Equal(0xA0, date.Instruction);
                Assert.True(Math.Abs((ToDateTime(date.Payload) - DateTime.UtcNow).TotalSeconds) < 60);

                var dataLog = device.Exchange(0xD7, new byte[] { 0x01, 0x02, 0x03 });
                Assert.Equal(0xA0, dataLog.Instruction);

                // A new device uses a secure connection: AES-CTR is preferred to the stream cipher.
                Assert.Equal(new byte[] { 0x02 }, device.Exchange(0xDE, new byte[] { 0x00, 0x01, 0x02 }).Payload);

                // No firmware is waiting for this device.
                var upgrade = device.Exchange(0xD9, Encoding.ASCII.GetBytes("DS000002").Concat(new byte[] { 0x02, 0x05, (byte)'a' }).ToArray());
                Assert.Equal(0xA0, upgrade.Instruction);
                // With no firmware waiting, the reply repeats the challenge in its first four
                // bytes and has 0 in the fifth.
                Assert.Equal(challenge, upgrade.Payload.Take(4).ToArray());
                Assert.Equal(0x00, upgrade.Payload[4]);
            }
        }

        [Fact]
        public void HelloWithDriverDetailsReportsMessagesUploadClockingAndTasks()
        {
            using (var device = new DeviceLink(ServiceHost.Port))
            {
                ServiceDataStore.AdmitDevice("DS000003");
                var hello = Encoding.ASCII.GetBytes("DS000003").Concat(new byte[] { 0x02, 0x05, (byte)'a' })
                    .Concat(Encoding.ASCII.GetBytes("DL123456789ABCDE"))
                    .Concat(Encoding.ASCII.GetBytes("D1234567890123"))
                    .Concat(Encoding.ASCII.GetBytes("\u0001Smith".PadRight(36)))       // tachograph names: code page, text
                    .Concat(Encoding.ASCII.GetBytes("\u0001John".PadRight(36))).ToArray();
                var reply = device.Exchange(0xD3, hello);
                Assert.Equal(0xA0, reply.Instruction);
                // The hello reply has nine bytes. Bytes 0 to 3 are not checked here, and byte 4
                // must be 1.
                Assert.Equal(9, reply.Payload.Length);
                Assert.Equal(0x01, reply.Payload[4]);
                Assert.Equal(0x00, reply.Payload[5]);   // no messages for the driver
                Assert.Equal(0x01, reply.Payload[6]);   // card upload due (no interval set)
                Assert.Equal(0x00, reply.Payload[7]);   // clocking not enabled
                Assert.Equal(0x00, reply.Payload[8]);   // no task pending

                var employee = ServiceDataStore.Get<digiCentral.DataStore.EmployeeBase>("Employee");
                // The employee is found by card number and licence. The stored names have the
                // code-page byte and the space padding removed.
                employee.Open("Unallocated", "D1234567890123", "DL123456789ABCDE");
                Assert.Equal("Smith", employee.Surname);
                Assert.Equal("John", employee.Forename);
            }
        }

        [Fact]
        public void HelloWithoutSerialNumberIsRefusedAsHello()
        {
            using (var device = new DeviceLink(ServiceHost.Port))
            {
                // Eight zero bytes carry no serial number; the refusal echoes 0xD3.
                var reply = device.Exchange(0xD3, new byte[8]);
                Assert.Equal(0xAE, reply.Instruction);
                Assert.Equal(0xD3, reply.Payload[0]);
            }
        }
    }
}
