/*
 * Exercises the XML data-store plug-in's record types as the service reaches them: each test asks
 * ServiceDataStore.Get for a fresh record object by name, drives it through Open, Save and the
 * other calls the service makes, then checks what was kept. Some tests read back through a second
 * record object; others seed or inspect the XML files directly in the folders the plug-in's
 * settings name. Read pulls child element texts out of a stored file for those checks.
 */
using System;
using System.IO;
using System.Xml;
using digiCentral.DataStore;
using digiCentral.DataStore.XML;
using digiCentral.Tests.Shared;
using Xunit;
using Settings = digiCentral.DataStore.XML.Properties.ApplicationSettings;

namespace digiCentral.Tests.DataStoreXML
{
    /// <summary>
    /// The records the service keeps through the plug-in: employees, vehicles, company cards,
    /// queued commands, firmware upgrades, messages and SMS.
    /// </summary>
    [Collection("Service")]
    public class RecordTests
    {
        /// <summary>
        /// xunit builds a new instance for each test, so this runs before every test; the Service
        /// collection keeps these tests from running in parallel with the other tests of that
        /// collection.
        /// </summary>
        public RecordTests()
        {
            ServiceDataStore.EnsureLoaded();
        }

        [Fact]
        public void EmployeeIsCreatedFromTheCardThenKeptInItsGroup()
        {
            var employee = ServiceDataStore.Get<EmployeeBase>("Employee");
            // The record is made from the group, card number and licence number given here; Save
            // then keeps it.
            employee.Open("Fleet E", "EMPCARD0000001", "LIC-EMP-1");
            Assert.Equal("LIC-EMP-1", employee.DrivingLicenceNumber);
            employee.Surname = "Doe";
            employee.Save();

            var again = ServiceDataStore.Get<EmployeeBase>("Employee");
            // Opening the same card under another group and with no licence number returns the
            // stored record: the group stays "Fleet E" and the licence is still there.
            again.Open("Other", "EMPCARD0000001");
            Assert.Equal("Fleet E", again.GroupName);
            Assert.Equal("Doe", again.Surname);
            Assert.Equal("LIC-EMP-1", again.DrivingLicenceNumber);
            // The read-back FirstUse is turned to UTC before comparing, since a stored time may
            // come back in another kind.
            Assert.Equal(employee.FirstUse, again.FirstUse.ToUniversalTime());
        }

        [Fact]
        public void VehicleIsCreatedThenKeepsItsGroupAndCompanyCard()
        {
            var vehicle = ServiceDataStore.Get<VehicleBase>("Vehicle");
            vehicle.Open("Fleet V", "VEH 1");
            vehicle.LastUpload = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            vehicle.CompanyCard = "card-key-1";
            vehicle.Save();

            var again = ServiceDataStore.Get<VehicleBase>("Vehicle");
            again.Open("Other", "VEH 1");
            // Opened under "Other", the vehicle still reports "Fleet V", its company card and the
            // upload time set above.
            Assert.Equal(new object[] { "VEH 1", "Fleet V", "card-key-1", vehicle.LastUpload }, new object[] { again.Registration, again.GroupName, again.CompanyCard, again.LastUpload.ToUniversalTime() });

            // Before the device names its vehicle there is no record to keep.
            var none = ServiceDataStore.Get<VehicleBase>("Vehicle");
            // A null registration gives a record that Save does not write; the file a blank
            // registration would name, ".xml", must not appear.
            none.Open("Fleet V", null);
            none.Save();
            Assert.Null(none.CompanyCard);
            Assert.False(File.Exists(Path.Combine(Settings.Default.VehiclesFolder, ".xml")));
        }

        [Fact]
        public void CompanyCardKeepsErrorsHostAndIdentityOfAuthorisedCardsOnly()
        {
            Directory.CreateDirectory(Settings.Default.CompanyCardFolder);
            var path = Path.Combine(Settings.Default.CompanyCardFolder, "key-auth.xml");
            // The card is seeded as already authorised, with a first use and a host, so the calls
            // below only update it.
            File.WriteAllText(path, "<CompanyCard><Key>key-auth</Key><FirstUse>2025-05-06T07:08:09Z</FirstUse><Authorised>true</Authorised><HostInfo>host-1</HostInfo></CompanyCard>");

            ServiceDataStore.Get<CompanyCardBase>("CompanyCard").Error("1", "key-auth", "E7", "host-2");
            Assert.Equal(new[] { "E7", "host-2" }, Read(path, "ErrorMessage", "HostInfo"));
            ServiceDataStore.Get<CompanyCardBase>("CompanyCard").Available("1", "key-auth");
            ServiceDataStore.Get<CompanyCardBase>("CompanyCard").Identification("Fleet", "key-auth", "CC0000000000001", new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc), "Test Haulage");
            // Available clears the error to an empty string but keeps host-2; Identification adds
            // the card number and company name.
            Assert.Equal(new[] { "", "host-2", "CC0000000000001", "Test Haulage" }, Read(path, "ErrorMessage", "HostInfo", "CardNumber", "CompanyName"));
            var card = ServiceDataStore.Get<CompanyCardBase>("CompanyCard");
            card.Open("1", "key-auth", null);
            // FirstUse comes from the seeded file, 2025-05-06 07:08:09 UTC, and is not reset by
            // the updates.
            Assert.Equal(new DateTime(2025, 5, 6, 7, 8, 9, DateTimeKind.Utc), card.FirstUse.ToUniversalTime());

            // A stored but unauthorised card keeps its error when it comes back.
            var unauthorised = Path.Combine(Settings.Default.CompanyCardFolder, "key-unauth.xml");
            // Authorised is false here, so Available must leave E8 in place.
            File.WriteAllText(unauthorised, "<CompanyCard><Key>key-unauth</Key><Authorised>false</Authorised><ErrorMessage>E8</ErrorMessage></CompanyCard>");
            ServiceDataStore.Get<CompanyCardBase>("CompanyCard").Available("1", "key-unauth");
            Assert.Equal(new[] { "E8" }, Read(unauthorised, "ErrorMessage"));

            // Error on a key with no stored card creates no file for it.
            ServiceDataStore.Get<CompanyCardBase>("CompanyCard").Error("1", "key-unknown", "E7", "host-2");
            Assert.False(File.Exists(Path.Combine(Settings.Default.CompanyCardFolder, "key-unknown.xml")));
        }

        [Fact]
        public void QueuedCommandsAreOfferedInTurnAndKeepTheirReplies()
        {
            Directory.CreateDirectory(Settings.Default.CommandFolder);
            var path = Path.Combine(Settings.Default.CommandFolder, "18300001.xml");
            // Command 1 already has a reply and is skipped; 2 has no reply attribute and comes
            // first; 3 has an empty reply and still counts as unanswered.
            File.WriteAllText(path, "<Commands><Command id=\"1\" command=\"01\" reply=\"FF\"/><Command id=\"2\" command=\"0A0B\"/><Command id=\"3\" command=\"0C\" reply=\"\"/></Commands>");

            var command = ServiceDataStore.Get<CommandBase>("Command");
            Assert.True(command.Open("18300001"));
            // The hex text "0A0B" comes back as the bytes 0x0A, 0x0B.
            Assert.Equal(new object[] { 2, new byte[] { 0x0A, 0x0B } }, new object[] { command.ID, command.Command });
            command.Response("18300001", new byte[] { 0x12, 0x34 });

            var next = ServiceDataStore.Get<CommandBase>("Command");
            Assert.True(next.Open("18300001"));
            Assert.Equal(3, next.ID);
            next.Response("18300001", new byte[] { 0x56 });
            // Once 2 and 3 are answered, no command is left to offer.
            Assert.False(ServiceDataStore.Get<CommandBase>("Command").Open("18300001"));

            var document = new XmlDocument();
            document.Load(path);
            // Replies are stored as upper-case hex: 0x12, 0x34 becomes "1234".
            Assert.Equal("1234", document.SelectSingleNode("//Command[@id='2']/@reply").Value);
            Assert.Equal("56", document.SelectSingleNode("//Command[@id='3']/@reply").Value);
        }

        [Fact]
        public void FirmwareIsOfferedToItsDeviceUntilDelivered()
        {
            Directory.CreateDirectory(Settings.Default.FirmwareFolder);
            var path = Path.Combine(Settings.Default.FirmwareFolder, "Firmware.xml");
            File.WriteAllText(path, "<Firmware><Device serialnumber=\"18400002\" path=\"/fw/other.bin\"/><Device serialnumber=\"18400001\" path=\"/fw/new.bin\"/></Firmware>");

            var firmware = ServiceDataStore.Get<FirmwareBase>("Firmware");
            // The device entry is chosen by serial number, not position, so the second entry's
            // path is returned.
            Assert.True(firmware.Open("18400001", null));
            Assert.Equal("/fw/new.bin", firmware.Filename);

            // The service marks an upgrade delivered when it is offered and again when it is sent.
            firmware.Delivered("18400001");
            firmware.Delivered("18400001");
            // After delivery this device has no upgrade left, while the other device's entry is
            // still offered.
            Assert.False(ServiceDataStore.Get<FirmwareBase>("Firmware").Open("18400001", null));
            Assert.True(ServiceDataStore.Get<FirmwareBase>("Firmware").Open("18400002", null));
        }

        [Fact]
        public void NoMessagesOrSmsAreHeldForTheService()
        {
            var messages = ServiceDataStore.Get<MessagesBase>("Messages");
            messages.Open("Fleet", "EMPCARD0000001");
            var sender = ServiceDataStore.Get<SMSSenderBase>("SMSSender");
            sender.Open("18500001");
            var sms = ServiceDataStore.Get<SMSMessagesBase>("SMSMessages");
            sms.Open("18500001");
            // Sent with an empty text must not add anything to the SMS list.
            sms.Sent("18500001", 1, "");

            Assert.Empty(messages);
            Assert.False(sender.Authorised);
            Assert.Empty(sms);
        }

        private static string[] Read(string path, params string[] names)
        {
            var document = new XmlDocument();
            document.Load(path);
            // Looks up direct children of the root element by name, in the order given; a missing
            // element yields null rather than throwing.
            return Array.ConvertAll(names, name => document.DocumentElement[name]?.InnerText);
        }
    }
}
