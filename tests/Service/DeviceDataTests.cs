/*
 * Runs one full driver session against the running service, then checks through the data store
 * what the session left behind. Before connecting, the test writes a due schedule for the vehicle
 * SVC 75 and a pending command for the device, then admits the serial, so the session has a task
 * and a command to deliver. Each exchange must be acknowledged with 0xA0 or return the expected
 * payload. After the connection closes, the device, vehicle, employee, answered task and command
 * file are read back. A second test shows that an SMS gateway not admitted to the store is
 * refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using digiCentral.DataStore;
using digiCentral.Tests.Shared;
using Xunit;
using static digiCentral.Tests.Files.TachographFileBuilder;
using Settings = digiCentral.DataStore.XML.Properties.ApplicationSettings;

namespace digiCentral.Tests.Service
{
    /// <summary>
    /// A driver session with vehicle details (71/75/7D/7E), clocking (05), tasks
    /// (1C/10/1A/15/1F), a pending command (16/12), and the SMS gateway hello (33).
    /// </summary>
    [Collection("Service")]
    public class DeviceDataTests
    {
        private const string Serial = "TK000001";

        /// <summary>IA5 text padded with NULs.</summary>
        private static byte[] Nul(string text, int length)
        {
            // For example, Nul("234150", 6) returns the six bytes unchanged, while Nul("Operator",
            // 15) adds seven NULs. Text longer than length is not cut.
            return Encoding.ASCII.GetBytes(text.PadRight(length, '\0'));
        }

        [Fact]
        public void DriverSessionStoresVehicleDetailsClockingAndAnswersTasksAndCommands()
        {
            ServiceDataStore.EnsureLoaded();
            Directory.CreateDirectory(Settings.Default.SchedulesFolder);
            // The schedule's NextRequest has already passed, so naming SVC 75 later makes the
            // service create a task from it. Its Response1 and Message reappear in the task reply.
            File.WriteAllText(Path.Combine(Settings.Default.SchedulesFolder, "SVC 75_1.xml"),
                "<Schedule><Registration>SVC 75</Registration><Response1>Done</Response1><Response2>Failed</Response2><Message>Please wait</Message>" +
                "<DownloadSetting><DownloadType>VU</DownloadType><TREP02>254</TREP02><TREP>AwUAAA==</TREP></DownloadSetting>" +
                "<FrequencyType>0</FrequencyType><FrequencyInterval>0</FrequencyInterval><NextRequest>2020-01-06T00:00:00</NextRequest></Schedule>");
            Directory.CreateDirectory(Settings.Default.CommandFolder);
            string commands = Path.Combine(Settings.Default.CommandFolder, Serial + ".xml");
            // Command id 3, with an empty reply, is what 0x16 hands out; its reply attribute is
            // filled once the device answers with 0x12.
            File.WriteAllText(commands, "<Commands><Command id=\"3\" command=\"0A0B\" reply=\"\"/></Commands>");
            ServiceDataStore.AdmitDevice(Serial);

            using (var device = new DeviceLink(ServiceHost.Port))
            {
                // Hello with the driver's licence and card, then the answer to its challenge.
                var hello = device.Exchange(0xD3, Bytes(Encoding.ASCII.GetBytes(Serial), 0x02, 0x05, (byte)'a', Ia5("DLTK0001", 16), Ia5("DTK00000000001", 14)));
                // The challenge returned by the hello is answered with the string ServiceHost
                // computes from it.
                Assert.Equal(0xA0, device.Exchange(0xD4, Encoding.ASCII.GetBytes(ServiceHost.AuthenticationAnswer(hello.Payload))).Instruction);

                Assert.Equal(0xA0, device.Exchange(0x75, Bytes((byte)1, Ia5("SVC 75", 13))).Instruction);
                Assert.Equal(0xA0, device.Exchange(0x71, Bytes(Day)).Instruction);
                Assert.Equal(0xA0, device.Exchange(0x7D, Bytes(Ia5("DTK00000000001", 14), Name("Driverson"), Name("Dora"))).Instruction);
                // The 0x7E fields are a leading byte, network code, operator name, SIM number and
                // IMEI, each NUL-padded to a fixed width.
                Assert.Equal(0xA0, device.Exchange(0x7E, Bytes((byte)1, Nul("234150", 6), Nul("Operator", 15), Nul("8944000000000000001", 20), Nul("356000000000001", 16))).Instruction);
                // Clock out with recorded and adjusted durations.
                Assert.Equal(0xA0, device.Exchange(0x05, Bytes((byte)ClockStates.Out, Day.AddHours(8), Zeros(16))).Instruction);

                // A task (made from the due schedule when the vehicle was set) and the command wait.
                Assert.Equal(new byte[] { 1, 0, 1 }, device.Exchange(0x1C, new byte[0]).Payload);
                var task = device.Exchange(0x10, new byte[] { 0 }).Payload;
                // The task reply is a 128-byte fixed part followed by the message and its NUL
                // terminator: 128 + 11 + 1 = 140 bytes.
                Assert.Equal(128 + "Please wait".Length + 1, task.Length);
                // The schedule's Response1, Done, sits at offset 0x0D of the fixed part.
                Assert.Equal("Done", Encoding.ASCII.GetString(task, 0x0D, 4));
                Assert.Equal("Please wait\0", Encoding.ASCII.GetString(task, 128, task.Length - 128));
                // Asking for task index 1 returns an empty payload, as only one task exists.
                Assert.Empty(device.Exchange(0x10, new byte[] { 1 }).Payload);
                Assert.Equal(new byte[] { 0 }, device.Exchange(0x1A, new byte[0]).Payload);
                // The answer copies bytes 1 to 4 of the task reply to name the task, then sends a
                // date, a response text padded to 18 bytes, and three more bytes.
                Assert.Equal(0xA0, device.Exchange(0x15, Bytes(task.Skip(1).Take(4).ToArray(), Day, Nul("All read", 18), Bytes(0, 0, 1))).Instruction);

                // The command text 0A0B from the file comes back as the raw bytes 0A 0B.
                Assert.Equal(new byte[] { 0x0A, 0x0B }, device.Exchange(0x16, new byte[0]).Payload);
                // The device's reply 90 00 must be stored in the command file as reply="9000",
                // which is checked after the session.
                Assert.Equal(0xA0, device.Exchange(0x12, new byte[] { 0x90, 0x00 }).Instruction);
                Assert.Equal(0xA0, device.Exchange(0x1F, new byte[0]).Instruction);
            }

            var stored = ServiceDataStore.Get<DeviceBase>("Device");
            stored.Open(Serial);
            // NetworkInfo joins the network code and operator name from 0x7E with " - ".
            Assert.Equal(new[] { "SVC 75", "DTK00000000001", "234150 - Operator", "8944000000000000001", "356000000000001" },
                new[] { stored.Registration, stored.Slot1CardNumber, stored.NetworkInfo, stored.SIMNumber, stored.IMEINumber });
            var vehicle = ServiceDataStore.Get<VehicleBase>("Vehicle");
            vehicle.Open("Unallocated", "SVC 75");
            Assert.Equal(Day, vehicle.LastVUAccessed);
            var employee = ServiceDataStore.Get<EmployeeBase>("Employee");
            employee.Open("Unallocated", "DTK00000000001");
            Assert.Equal("Driverson", employee.Surname);
            var answered = new XmlDocument();
            // Single requires exactly one answered task file for this serial.
            answered.Load(Directory.GetFiles(Settings.Default.TasksFolder, Serial + "_*.xml").Single());
            Assert.Equal("All read", answered.DocumentElement["Response"].InnerText);
            Assert.Contains("reply=\"9000\"", File.ReadAllText(commands));
        }

        [Fact]
        public void SmsGatewayUnknownToTheStoreIsRefused()
        {
            using (var gateway = new DeviceLink(ServiceHost.Port))
            {
                // SM000001 is never admitted, so the reply is 0xAE with the refused instruction as
                // its first payload byte.
                var reply = gateway.Exchange(0x33, Encoding.ASCII.GetBytes("SM000001"));
                Assert.Equal(0xAE, reply.Instruction);
                Assert.Equal(0x33, reply.Payload[0]);
            }
        }
    }
}
