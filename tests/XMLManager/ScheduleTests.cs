/*
 * Creates and edits schedules through the Viewer's schedule dialogs and checks the saved
 * ScheduleXML files, which Load reads straight from the schedules folder. The single test takes a
 * vehicle schedule from New, with a date range and a weekly recurrence, through an edit, changes
 * the vehicles' default schedule, and then creates a driver schedule that takes the drivers'
 * default settings.
 */
extern alias XMLManager;

using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using digiCentral.DataStore;
using digiCentral.DataStore.XML;
using Xunit;
using static digiCentral.Tests.XMLManager.XMLManagerStore;

namespace digiCentral.Tests.XMLManager
{
    [Collection("Service")]
    public class ScheduleTests
    {
        /// <summary>
        /// Deserializes a saved schedule file by name with XmlSerializer, so the asserts see what
        /// was written to disk rather than the grid's copy.
        /// </summary>
        static ScheduleXML Load(string name)
        {
            using (var stream = File.OpenRead(Path.Combine(Folder("SchedulesFolder"), name)))
                return (ScheduleXML)new XmlSerializer(typeof(ScheduleXML)).Deserialize(stream);
        }

        /// <summary>
        /// A vehicle schedule is created for a date range on a weekday, edited without losing its
        /// range, the vehicles' default schedule is changed in place, and a driver schedule is
        /// created from the drivers' default.
        /// </summary>
        [Fact]
        public void ScheduleIsCreatedEditedAndGivenADefault()
        {
            using (var store = new XMLManagerStore())
            {
                store.Sample();
                var viewer = store.Viewer();
                var grid = Select(viewer, "nodeScheduledVU");
                // Start and end of the download range; the edit below must keep both.
                var from = new DateTime(2026, 3, 2);
                var to = new DateTime(2026, 3, 20);

                using (new Dialogs(f =>
                {
                    // The dialog opens with the sample's vehicle AB12CDE already chosen.
                    Assert.Equal("AB12CDE", Find<ComboBox>(f, "comboBoxRegistration").SelectedValue);
                    Find<RadioButton>(f, "radioDownloadTypeVU").Checked = true;
                    Find<CheckBox>(f, "checkBoxTREP02").Checked = true;
                    Find<RadioButton>(f, "radioActivitiesRange").Checked = true;
                    Find<DateTimePicker>(f, "datePickerDownloadRangeStart").Value = from;
                    Find<DateTimePicker>(f, "datePickerDownloadRangeEnd").Value = to;
                    Find<CheckBox>(f, "checkBoxTREP05").Checked = true;
                    Find<RadioButton>(f, "radioOccursWeekly").Checked = true;
                    // The weekday box's index is taken as the DayOfWeek value, so Tuesday is index
                    // 2.
                    Find<ComboBox>(f, "comboBoxWeekDay").SelectedIndex = (int)DayOfWeek.Tuesday;
                    Find<NumericUpDown>(f, "numericWeeklyInterval").Value = 3;
                    Click(f, "buttonOK");
                }))
                    Press(viewer, "toolStripButtonNew");

                // AB12CDE_2.xml was taken, so the new schedule is the next number.
                var schedule = Load("AB12CDE_3.xml");
                Assert.Equal(DownloadType.VU, schedule.DownloadSetting.DownloadType);
                Assert.Equal(0xFC, schedule.DownloadSetting.TREP02);
                Assert.Equal(new byte[] { 3, 5, 0, 0 }, schedule.DownloadSetting.TREP);
                // Weekly occurrence saves frequency type 2, the weekday as the interval and the
                // week count 3 as the recurrence; the next request must fall on that weekday.
                Assert.Equal(new[] { 2, (int)DayOfWeek.Tuesday, 3 }, new[] { schedule.FrequencyType, schedule.FrequencyInterval, schedule.FrequencyRecurrence });
                Assert.Equal(DayOfWeek.Tuesday, schedule.NextRequest.DayOfWeek);
                // The vehicle grid now shows two schedules: the one already in the sample and the
                // new one.
                Assert.Equal(2, grid.Rows.Count);

                // The row is found by its bound ScheduleXML's file name, so grid order is not
                // relied on.
                var row = grid.Rows.Cast<DataGridViewRow>().Single(r => ((ScheduleXML)r.DataBoundItem).Filename.EndsWith("AB12CDE_3.xml")).Index;
                using (new Dialogs(f =>
                {
                    // The edit dialog must load the saved range start; only the date part is
                    // compared.
                    Assert.Equal(from, Find<DateTimePicker>(f, "datePickerDownloadRangeStart").Value.Date);
                    Find<NumericUpDown>(f, "numericWeeklyInterval").Value = 4;
                    Click(f, "buttonOK");
                }))
                    Call(viewer, "dataGridDetails_CellDoubleClick", grid, new DataGridViewCellEventArgs(0, row));
                schedule = Load("AB12CDE_3.xml");
                // Saving with a new interval of 4 leaves the range unchanged.
                Assert.Equal(new[] { from, to }, new[] { schedule.DownloadSetting.DownloadStartDate, schedule.DownloadSetting.DownloadEndDate });
                Assert.Equal(4, schedule.FrequencyRecurrence);

                using (new Dialogs(f =>
                {
                    // The default-schedule dialog hides the run-once option.
                    Assert.False(Find<RadioButton>(f, "radioOccursOnce").Visible);
                    Find<NumericUpDown>(f, "numericWeeklyInterval").Value = 5;
                    Click(f, "buttonOK");
                }))
                    Press(viewer, "toolStripButtonDefaultSchedule");
                // The vehicles' default lives in Vehicle.xml in the schedules folder and is
                // rewritten there.
                Assert.Equal(5, Load("Vehicle.xml").FrequencyRecurrence);
                Press(viewer, "toolStripButtonRefresh");
                // After a refresh the grid still has two rows, so changing the default added no
                // schedule row.
                Assert.Equal(2, grid.Rows.Count);

                grid = Select(viewer, "nodeScheduledDC");
                using (new Dialogs(f =>
                {
                    // Only the employee is chosen; the rest of the new schedule comes from the
                    // drivers' default.
                    Find<ComboBox>(f, "comboBoxEmployee").SelectedValue = "DRV0000000000002";
                    Click(f, "buttonOK");
                }))
                    Press(viewer, "toolStripButtonNew");
                schedule = Load("DRV0000000000002_2.xml");
                // The defaults give an overview download with frequency type and interval both 1.
                Assert.Equal(DownloadType.OverviewDownload, schedule.DownloadSetting.DownloadType);
                Assert.Equal(new[] { 1, 1 }, new[] { schedule.FrequencyType, schedule.FrequencyInterval });
                // Names are sorted ordinally before comparing, so grid order does not matter; the
                // comma-form name sorts first because "d" is below "l".
                Assert.Equal(new[] { "Adams, Zoe", "Al Brown" }, Cells(grid, "EmployeeName").OrderBy(n => n, StringComparer.Ordinal));
            }
        }
    }
}
