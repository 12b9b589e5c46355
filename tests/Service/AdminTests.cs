/*
 * Drives the service's administration instructions through the configuration manager's internal
 * client, which is reached by reflection through an extern alias, and checks the replies against
 * the settings file and live device connections. Admin connects when it is constructed. Each Send
 * invokes the client's Send and then reads its Received property, and Dispose disconnects, so
 * every test wraps Admin in a using block. Command builds a two-byte big-endian sub-command
 * followed by ASCII text, and List splits NUL-separated ASCII replies. All tests share the running
 * service through the Service collection, so a change such as a blacklist entry is undone before
 * the test ends.
 */
extern alias ConfigurationManager;

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Xunit;

namespace digiCentral.Tests.Service
{
    /// <summary>
    /// The administration instructions (D0, DB, DC, DF) as the configuration manager's own Client
    /// sends them to the running service.
    /// </summary>
    [Collection("Service")]
    public class AdminTests
    {
        /// <summary>
        /// The configuration manager's digiCentral.Client (internal to its exe).
        /// </summary>
        private sealed class Admin : IDisposable
        {
            /// <summary>
            /// The type is looked up by name in the assembly that holds ApplicationSettings.
            /// Passing true makes GetType throw if the class is absent, so a rename fails here
            /// rather than as a null reference later.
            /// </summary>
            private static readonly Type clientType = typeof(ConfigurationManager::digiCentral.Properties.ApplicationSettings).Assembly.GetType("digiCentral.Client", true);
            /// <summary>
            /// CreateInstance with nonPublic set to true accepts a non-public parameterless
            /// constructor. This one client object serves every call this Admin makes.
            /// </summary>
            private readonly object client = Activator.CreateInstance(clientType, true);

            public Admin()
            {
                // Connects to the loopback address on the shared service port, so the instance can
                // send as soon as it exists.
                Call("Connect", IPAddress.Loopback, ServiceHost.Port);
            }

            public byte[] Send(byte instruction, params byte[] data)
            {
                Call("Send", instruction, data);
                // The reply is read from the client's Received property right after the Send call
                // returns; this is the value each test asserts on.
                return (byte[])clientType.GetProperty("Received").GetValue(client, null);
            }

            private void Call(string name, params object[] arguments)
            {
                try
                {
                    // Reflection wraps any exception the client throws in a
                    // TargetInvocationException.
                    clientType.GetMethod(name).Invoke(client, arguments);
                }
                catch (TargetInvocationException error)
                {
                    // Rethrowing the inner exception lets a test see the client's own exception
                    // type instead of the reflection wrapper.
                    throw error.InnerException;
                }
            }

            public void Dispose()
            {
                // Disconnect runs when the using block ends, including after a failed assertion.
                Call("Disconnect");
            }
        }

        private static byte[] Command(ushort subCommand, string text = "")
        {
            // For example, Command(2, "LF*") gives 00 02 4C 46 2A: the high byte of the
            // sub-command, its low byte, then the text in ASCII. An empty text yields just the two
            // bytes.
            return new byte[] { (byte)(subCommand >> 8), (byte)subCommand }.Concat(Encoding.ASCII.GetBytes(text)).ToArray();
        }

        private static string[] List(byte[] reply)
        {
            // RemoveEmptyEntries drops the trailing terminator and any doubled NULs, so an empty
            // reply gives an empty array.
            return Encoding.ASCII.GetString(reply).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string SettingsFile()
        {
            // The filter and blacklist tests read this file to show that a change was persisted,
            // not only held in memory.
            return File.ReadAllText(Path.Combine(digiCentral.Properties.ApplicationSettings.PathAppData, "application.config"));
        }

        [Fact]
        public void AssemblyListHoldsServiceAndPlugInInWholeTriples()
        {
            using (var admin = new Admin())
            {
                // This reply is UTF-16 and is split without removing empty entries, unlike List.
                // Entries come as triples of name, version and path, so the count must be a
                // multiple of three.
                string[] list = Encoding.Unicode.GetString(admin.Send(0xD0)).Split('\0');
                Assert.Equal(0, list.Length % 3);
                Assert.Contains("digiCentral", list);
                Assert.Contains("digiCentral.DataStore.XML", list);
                // Within a triple, the name is followed by its version and then its path, which
                // the next two asserts read by offset.
                int index = Array.IndexOf(list, "digiCentral");
                Assert.Equal("1.00.0.0", list[index + 1]);
                Assert.EndsWith("digiCentral.exe", list[index + 2]);
            }
        }

        [Fact]
        public void ConnectionsAreListedCountedAndDisconnectedBySerialPattern()
        {
            using (var device = new DeviceLink(ServiceHost.Port))
            using (var admin = new Admin())
            {
                // Authenticating a device first gives the connection list at least two entries:
                // this device and the admin connection itself.
                DeviceSessionTests.Authenticate(device, "DC000001");

                byte[] list = admin.Send(0xDC, Command(0));
                int entries = 0;
                // The loop steps by each entry's own length. Byte i+9 holds the address length and
                // the address starts at i+10, so an IPv4 entry takes 14 bytes and the next entry
                // starts at i+14.
                for (int i = 0; i < list.Length; i += 10 + list[i + 9])
                {
                    // Both connections come from loopback, so every listed address must be
                    // 127.0.0.1.
                    Assert.Equal(new byte[] { 127, 0, 0, 1 }, list.Skip(i + 10).Take(list[i + 9]).ToArray());
                    entries++;
                }
                Assert.True(entries >= 2);

                string counts = Encoding.ASCII.GetString(admin.Send(0xDC, Command(1)));
                // The count reply is read as ASCII and must contain DC, the prefix of the serial
                // authenticated above, followed by the bytes 00 00 01.
                Assert.Contains("DC\0\0\x01", counts);

                // Sub-command 2 returns a TimeReal of seconds since 1970, which must fall within
                // the last hour.
                var started = DeviceSessionTests.ToDateTime(admin.Send(0xDC, Command(2)));
                Assert.True(started <= DateTime.UtcNow && started > DateTime.UtcNow.AddHours(-1));

                // The pattern DC00000? covers the serial authenticated above. After the reply 00
                // 00 00 01, that device's link must see the service close it within three seconds.
                Assert.Equal(new byte[] { 0, 0, 0, 1 }, admin.Send(0xDC, Command(3, "DC00000?")));
                Assert.True(device.IsClosedByService(3000));
            }
        }

        [Fact]
        public void LogFiltersAreAddedListedAndRemovedInTheSettingsFile()
        {
            using (var admin = new Admin())
            {
                // Sub-command 2 adds a filter, 0 lists the filters and 1 removes one, as the
                // asserts after each step show.
                admin.Send(0xDF, Command(2, "LF*"));
                Assert.Contains("LF*", List(admin.Send(0xDF, Command(0))));
                Assert.Contains("<string>LF*</string>", SettingsFile());

                admin.Send(0xDF, Command(1, "LF*"));
                Assert.DoesNotContain("LF*", List(admin.Send(0xDF, Command(0))));
                // Checking the file after removal shows the change was written back, not just
                // dropped from the list.
                Assert.DoesNotContain("LF*", SettingsFile());
            }
        }

        [Fact]
        public void BlacklistedAddressIsRefusedUntilItsMaskIsRemoved()
        {
            using (var admin = new Admin())
            {
                // A /32 mask on loopback refuses every connection the tests themselves make. The
                // removal therefore sits in finally; without it, every later test in the
                // collection would be refused.
                admin.Send(0xDB, Command(2, "127.0.0.1/32"));
                try
                {
                    Assert.Contains("127.0.0.1/32", List(admin.Send(0xDB, Command(0))));
                    Assert.Contains("127.0.0.1/32", SettingsFile());
                    // A new connection from the blacklisted address is closed by the service
                    // without any exchange.
                    using (var refused = new DeviceLink(ServiceHost.Port))
                        Assert.True(refused.IsClosedByService());
                }
                finally
                {
                    admin.Send(0xDB, Command(1, "127.0.0.1/32"));
                }
                Assert.DoesNotContain("127.0.0.1/32", List(admin.Send(0xDB, Command(0))));
                // After removal, a fresh connection gets a 0xA0 reply to 0xDA, which shows the
                // block was lifted.
                using (var device = new DeviceLink(ServiceHost.Port))
                    Assert.Equal(0xA0, device.Exchange(0xDA, new byte[0]).Instruction);
            }
        }
    }
}
