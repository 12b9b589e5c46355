/*
 * Writes schedule files straight into the XML plug-in's schedules folder and then saves a device
 * whose registration or card matches one; that save turns a due schedule into a task for the
 * device. The tests then open the task list for the serial, mark the task delivered and answer it.
 * They reload the schedule and task XML files to check what was written: the schedule's TaskID,
 * its advanced NextRequest and the stored response. The helpers admit each serial before opening
 * it, and the constructor makes sure the shared service store is loaded before any test runs.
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
    /// Tasks made from due schedules when a device holding the vehicle or card is saved, then
    /// read, delivered and answered as the service does.
    /// </summary>
    [Collection("Service")]
    public class TaskTests
    {
        public TaskTests()
        {
            ServiceDataStore.EnsureLoaded();
        }

        /// <summary>
        /// A schedule as the XML manager writes it; by default every second Monday from 6 Jan 2020.
        /// </summary>
        static string WriteSchedule(string target, string name, int type = 2, int interval = 1, int recurrence = 2, int relative = 0, string nextRequest = "2020-01-06")
        {
            Directory.CreateDirectory(Settings.Default.SchedulesFolder);
            // The file name is the target name plus _2; the tests pass the registration or card
            // number as the name.
            var path = Path.Combine(Settings.Default.SchedulesFolder, name + "_2.xml");
            // Every schedule carries the same responses, message and VU download setting. Only the
            // frequency fields and NextRequest, written as midnight, come from the arguments, so a
            // start date in 2020 is already due when the test runs.
            File.WriteAllText(path, "<Schedule>" + target + "<Response1>Done</Response1><Response2>Failed</Response2><Message>Please wait</Message>" +
                "<DownloadSetting><DownloadType>VU</DownloadType><TREP02>254</TREP02><TREP>AwUAAA==</TREP></DownloadSetting>" +
                "<FrequencyType>" + type + "</FrequencyType><FrequencyInterval>" + interval + "</FrequencyInterval><FrequencyRecurrence>" + recurrence +
                "</FrequencyRecurrence><FrequencyRelativeInterval>" + relative + "</FrequencyRelativeInterval><NextRequest>" + nextRequest + "T00:00:00</NextRequest></Schedule>");
            return path;
        }

        static DeviceBase Device(string serialNumber)
        {
            // Admitted first, so that Open does not meet the licence refusal for an unknown
            // serial.
            ServiceDataStore.AdmitDevice(serialNumber);
            var device = ServiceDataStore.Get<DeviceBase>("Device");
            device.Open(serialNumber);
            return device;
        }

        static TasksBase Tasks(string serialNumber)
        {
            var tasks = ServiceDataStore.Get<TasksBase>("Tasks");
            tasks.Open(serialNumber);
            return tasks;
        }

        [Fact]
        public void DueVehicleScheduleBecomesATaskThatFollowsTheVehicleUntilAnswered()
        {
            var schedulePath = WriteSchedule("<Registration>TASK 1</Registration>", "TASK 1");
            var first = Device("18600001");
            first.Registration = "TASK 1";
            first.Save();

            // Saving a device whose registration matches a due schedule makes exactly one task for
            // that serial.
            var task = Assert.Single(Tasks("18600001"));
            // The download setting is carried over from the schedule: the TREP02 text 254 as 0xFE
            // and the TREP base64 text as its four bytes.
            Assert.Equal(new object[] { "Done", "Failed", "Please wait", DownloadType.VU, (byte)0xFE, new byte[] { 3, 5, 0, 0 } },
                new object[] { task.Response1, task.Response2, task.Message, task.DownloadSetting.DownloadType, task.DownloadSetting.TREP02, task.DownloadSetting.TREP });
            var schedule = new XmlDocument();
            schedule.Load(schedulePath);
            // The schedule records the ID of the task it made, which links the two files.
            Assert.Equal(task.ID.ToString(), schedule.DocumentElement["TaskID"].InnerText);
            var next = XmlConvert.ToDateTime(schedule.DocumentElement["NextRequest"].InnerText, XmlDateTimeSerializationMode.Unspecified);
            // The start date is long past, so NextRequest must have moved beyond now in whole
            // steps: a Monday of the fortnightly cycle at most 14 days ahead.
            Assert.True(next > DateTime.Now && next <= DateTime.Now.AddDays(14) && next.DayOfWeek == DayOfWeek.Monday, next.ToString("o"));

            // The vehicle moves to another device before the task is delivered: so does the task,
            // and no second one is made.
            var second = Device("18600002");
            second.Registration = "TASK 1";
            second.Save();
            // The task followed the registration: the old serial's list is empty and the new one
            // holds a single task, so no second task was made for the same date.
            Assert.Empty(Tasks("18600001"));
            task = Assert.Single(Tasks("18600002"));

            task.Delivered();
            // Once delivered, the task drops out of the opened list, but its file stays, because
            // Response below writes to it.
            Assert.Empty(Tasks("18600002"));
            // The answer is addressed by serial and task ID; the error code bytes are stored as
            // base64, so { 0, 0, 1 } reads back as AAAB.
            ServiceDataStore.Get<TasksBase>("Tasks").Response("18600002", task.ID, new DateTime(2026, 2, 3, 4, 5, 6, DateTimeKind.Utc), "All files read", new byte[] { 0, 0, 1 });
            var stored = new XmlDocument();
            stored.Load(Path.Combine(Settings.Default.TasksFolder, "18600002_" + task.ID + ".xml"));
            Assert.Equal(new[] { "All files read", "AAAB" }, new[] { stored.DocumentElement["Response"].InnerText, stored.DocumentElement["ErrorCode"].InnerText });
            // DateDelivered no longer holds the default DateTime once Delivered has run.
            Assert.NotEqual("0001-01-01T00:00:00", stored.DocumentElement["DateDelivered"].InnerText);
        }

        [Fact]
        public void DueDriverScheduleDownloadsTheCardFromItsSlot()
        {
            WriteSchedule("<CardNumber>TASKCARD000001</CardNumber>", "TASKCARD000001");
            var device = Device("18600003");
            device.Slot2CardNumber = "TASKCARD000001";
            device.Save();

            var task = Assert.Single(Tasks("18600003"));
            // With the card in slot 2, the schedule's VU download becomes a Slot2 download, and
            // TREP02 changes with it.
            Assert.Equal(new object[] { DownloadType.Slot2, (byte)0x0A }, new object[] { task.DownloadSetting.DownloadType, task.DownloadSetting.TREP02 });
        }

        [Theory]
        [InlineData(0, 0, 0, 0, "2020-01-06")]
        [InlineData(1, 3, 0, 0, "2020-01-06")]
        [InlineData(4, 15, 2, 0, "2020-01-15")]
        [InlineData(8, 2, 1, 2, "2020-01-14")]
        [InlineData(8, 5, 1, 5, "2020-01-31")]
        public void ScheduleMovesToItsNextDateAndMakesOneTaskPerDate(int type, int interval, int recurrence, int relative, string nextRequest)
        {
            // Registration and serial are built from type and interval, so each case uses its own
            // device and schedule file; for example, type 8 with interval 2 gives FREQ 82 and
            // serial 187082000.
            var registration = "FREQ " + type + interval;
            var serialNumber = "1870" + type + interval + "000";
            var path = WriteSchedule("<Registration>" + registration + "</Registration>", registration, type, interval, recurrence, relative, nextRequest);
            var device = Device(serialNumber);
            device.Registration = registration;
            device.Save();
            // The task is delivered here, so that the second save at the end can show that no new
            // task is made for the same date.
            Assert.Single(Tasks(serialNumber)).Delivered();

            var schedule = new XmlDocument();
            schedule.Load(path);
            var next = XmlConvert.ToDateTime(schedule.DocumentElement["NextRequest"].InnerText, XmlDateTimeSerializationMode.Unspecified);
            // As the cases below use them, type 1 steps interval days, type 4 picks day interval
            // every recurrence months, and type 8 picks weekday interval in week relative.
            var start = DateTime.Parse(nextRequest);
            var now = DateTime.Now;
            switch (type)
            {
                case 0:
                    // Once only: the date stays and the request made for it stops a second task.
                    Assert.Equal(start, next);
                    break;
                case 1:
                    // Steps of interval days from the start: with interval 3 from 6 Jan 2020, the
                    // next date is a whole multiple of 3 days away and within the coming 3 days.
                    Assert.True(next > now && next <= now.AddDays(interval) && (next - start).Days % interval == 0, next.ToString("o"));
                    break;
                case 4:
                    // Day 15 in a month a multiple of 2 months from January: (next.Month - 1 + 12)
                    // % 2 == 0 holds only for odd months.
                    Assert.True(next > now && next.Day == interval && (next.Month - start.Month + 12) % recurrence == 0, next.ToString("o"));
                    break;
                case 8:
                    // The second Tuesday, or the last Friday, of the month.
                    Assert.True(next > now && next <= now.AddMonths(1).AddDays(7) && (int)next.DayOfWeek == interval, next.ToString("o"));
                    // Relative 5 means the last such weekday, so a week later falls in the next
                    // month; otherwise (Day - 1) / 7 gives the week index, for example day 14
                    // gives 1, the second Tuesday for relative 2.
                    Assert.True(relative == 5 ? next.AddDays(7).Month != next.Month : (next.Day - 1) / 7 == relative - 1, next.ToString("o"));
                    break;
            }

            // With the date advanced and the first task delivered, a second save makes no further
            // task.
            device.Save();
            Assert.Empty(Tasks(serialNumber));
        }
    }
}
