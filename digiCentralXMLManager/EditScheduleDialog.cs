/*
 * A modal form that edits one vehicle or driver schedule, or the default schedule, and writes the
 * result back through ScheduleXML.Save. The caller must first set BindingSource, whose data source
 * type picks vehicle or driver mode, and Index, where -1 means a new schedule; then it calls
 * ShowDialog. ShowScheduleDialog or ShowDefaultScheduleDialog adjusts which controls are visible
 * and calls ShowSchedule to copy the schedule into the controls. After OK, SaveSchedule encodes
 * the controls back into the schedule, computes NextRequest and saves it. The CheckedChanged
 * handlers show, hide and enable the dependent panels, then call OnShown so the form height fits
 * what is visible.
 */
using digiCentral.DataStore;
using digiCentral.DataStore.XML;
using ObveRix.Utilities;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace digiCentralXMLManager
{
    public partial class EditScheduleDialog : Form
    {
        /// <summary>
        /// Stays -1 to add a new schedule; any other value is the position in BindingSource of the
        /// schedule to edit, and it must be set before ShowDialog.
        /// </summary>
        public int Index { get; set; } = -1;
        /// <summary>
        /// Set only by ShowDefaultScheduleDialog, before ShowSchedule runs. It hides the once-only
        /// option and keeps the date-range activity option disabled.
        /// </summary>
        private bool isDefault;
        /// <summary>
        /// isVehicle and isDriver are set only by the BindingSource setter. Every show and save
        /// method tests isVehicle first, and returns Cancel when neither is set.
        /// </summary>
        private bool isVehicle;
        private bool isDriver;
        /// <summary>
        /// Captured after the controls are built and the font is replaced; OnShown computes every
        /// later height from this value.
        /// </summary>
        private int initialHeight;
        private BindingSource bindingSource;

        public EditScheduleDialog()
        {
            // Must run first, since all the lines below use designer-created controls.
            InitializeComponent();

            // Fill weekday lists.
            foreach (string day in System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.DayNames)
            {
                // DayNames starts with Sunday, so index 0 is Sunday, matching the DayOfWeek
                // numbering that SaveSchedule uses in its weekday arithmetic.
                comboBoxWeekDay.Items.Add(day);
                comboBoxMonthDay.Items.Add(day);
            }

            // Fill month date list
            for (int i = 1; i <= 28; i++) comboBoxMonthDate.Items.Add(i);

            // Fill relative frequency list
            for(int i = 1; i <= 5; i++)
                comboBoxMonthRelative.Items.Add(Properties.Resources.ResourceManager.GetString(string.Format("ScheduleFrequencyRelative{0}", i)));

            // Select items
            comboBoxWeekDay.SelectedIndex = 0;
            // Index 0 stands for day 1 in comboBoxMonthDate and for relative value 1 in
            // comboBoxMonthRelative, because the save code adds 1 to both indexes.
            comboBoxMonthDay.SelectedIndex = 0;
            comboBoxMonthDate.SelectedIndex = 0;
            comboBoxMonthRelative.SelectedIndex = 0;

            // Overwrite font with standard font on all controls
            FontHelper.UseStandardFont(Controls);

            // Get the initial height, because it might be changed later.
            initialHeight = Height;
        }

        /// <summary>
        /// Also called directly by the handlers after visibility changes. Hidden auto-sized rows
        /// collapse, so the last, percent-sized row takes up the unused space; subtracting its
        /// height sizes the form to its visible content.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Shrink the dialog by the height of the last row.
            Height = initialHeight - tableLayoutPanelSchedule.GetRowHeights()[tableLayoutPanelSchedule.RowCount - 1];
            // Repaints so the separator lines drawn in tableLayoutPanelSchedule_CellPaint follow
            // the new row positions.
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        public BindingSource BindingSource
        {
            get { return bindingSource; }
            // The setter reads value.DataSource at once, so a null value fails here. A data source
            // of any other type leaves both mode flags false.
            set
            {
                bindingSource = value;

                if (bindingSource.DataSource is VehicleSchedules) isVehicle = true;
                else if (bindingSource.DataSource is DriverSchedules) isDriver = true;
            }
        }

        /// <summary>
        /// Hides Form.ShowDialog with new, so this overload runs only when called through an
        /// EditScheduleDialog reference; it edits a single schedule.
        /// </summary>
        public new DialogResult ShowDialog() => ShowDialog(false);

        public DialogResult ShowDialog(bool alterDefaultSchedules)
        {
            // Configure the dialog for default schedules
            if (alterDefaultSchedules) return ShowDefaultScheduleDialog();

            return ShowScheduleDialog();
        }

        private DialogResult ShowScheduleDialog()
        {
            ScheduleXML schedule;
            // Add mode: the data source's default schedule supplies the starting values, and the
            // target is chosen from a bound combo box.
            if (Index == -1)
            {
                Text = Properties.Resources.ScheduleAdd;

                if (isVehicle)
                {
                    var vehicleSchedules = (VehicleSchedules)BindingSource.DataSource;
                    // For vehicles the combo value is the Registration; the driver branch uses
                    // CardNumber. SaveSchedule later reads back the chosen value as a string.
                    schedule = vehicleSchedules.DefaultSchedule();
                    comboBoxRegistration.DataSource = vehicleSchedules.Vehicles;
                    comboBoxRegistration.DisplayMember = "Registration";
                    comboBoxRegistration.ValueMember = "Registration";
                    labelEmployee.Visible = false;
                    comboBoxEmployee.Visible = false;
                }
                else if (isDriver)
                {
                    var driverSchedules = (DriverSchedules)BindingSource.DataSource;
                    schedule = driverSchedules.DefaultSchedule();
                    comboBoxEmployee.DataSource = driverSchedules.Employees;
                    comboBoxEmployee.DisplayMember = "Name";
                    comboBoxEmployee.ValueMember = "CardNumber";
                    labelRegistration.Visible = false;
                    comboBoxRegistration.Visible = false;

                    // Hide download type since this is automatically set to Activities
                    labelDownloadType.Visible = false;
                    tableLayoutPanelDownloadType.Visible = false;
                }
                else
                    return DialogResult.Cancel;
            }
            else
            {
                // Edit mode: the item is cast directly, so the binding source items must be
                // ScheduleXML.
                schedule = (ScheduleXML)BindingSource[Index];

                if (isVehicle)
                {
                    Text = string.Format(Properties.Resources.ScheduleEdit, schedule.Registration);

                    // Add and display text box for target
                    tableLayoutPanelSchedule.Controls.Remove(comboBoxRegistration);
                    // The read-only text box takes the combo box's cell, so an existing schedule's
                    // target can be seen but not changed.
                    tableLayoutPanelSchedule.Controls.Add(textBoxTarget, 1, 0);
                    textBoxTarget.Text = schedule.Registration;
                    labelEmployee.Visible = false;
                    comboBoxEmployee.Visible = false;
                }
                else if (isDriver)
                {
                    Text = string.Format(Properties.Resources.ScheduleEdit, schedule.CardNumber);

                    tableLayoutPanelSchedule.Controls.Remove(comboBoxEmployee);
                    tableLayoutPanelSchedule.Controls.Add(textBoxTarget, 1, 1);
                    tableLayoutPanelSchedule.SetColumnSpan(textBoxTarget, 2);
                    textBoxTarget.Text = schedule.CardNumber;
                    labelRegistration.Visible = false;
                    comboBoxRegistration.Visible = false;

                    // Hide download type since this is automatically set to Activities
                    labelDownloadType.Visible = false;
                    tableLayoutPanelDownloadType.Visible = false;
                }
                else
                    return DialogResult.Cancel;
                
                textBoxTarget.Visible = true;
                // Only edit mode sets the start date; in add mode the picker keeps its default
                // value.
                datePickerStart.Value = schedule.NextRequest;
            }

            // Get the schedule values
            ShowSchedule(schedule);

            // Let the user configure the schedule
            if (base.ShowDialog() == DialogResult.Cancel) return DialogResult.Cancel;

            // Add the schedule if new
            // Generate unique filenamefor new schedule
            if (Index == -1)
            {
                // Assure that folder exists
                string folder = digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.SchedulesFolder;
                // Created before probing with File.Exists, so the new schedule can be saved into
                // it.
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

                string prefix = "";
                if (isVehicle)
                {
                    schedule.Registration = (string)comboBoxRegistration.SelectedValue;
                    prefix = schedule.Registration;
                }

                else if (isDriver)
                {
                    schedule.CardNumber = (string)comboBoxEmployee.SelectedValue;
                    prefix = schedule.CardNumber;
                }

                // number is incremented before first use, so the first candidate is prefix_2.xml;
                // if _2 and _3 exist, the file becomes prefix_4.xml.
                int number = 1;
                string filename;
                do
                {
                    number++;
                    filename = Path.Combine(folder, prefix + "_" + number + ".xml");
                } while (File.Exists(filename));

                // Set before SaveSchedule so that s.Save writes to this new path.
                schedule.Filename = filename;
            }


            // Save the schedule
            SaveSchedule(schedule);

            return DialogResult.OK;
        }

        /// <summary>
        /// Edits the shared default schedule, so target, download type and start date are hidden;
        /// the chosen values are saved onto the default schedule object.
        /// </summary>
        private DialogResult ShowDefaultScheduleDialog()
        {
            // Modify dialog text
            Text = Properties.Resources.ScheduleDefault;
            
            // Hide registration and download type. It makes no sense when schedules are defaults.
            labelRegistration.Visible = false;
            comboBoxRegistration.Visible = false;
            labelEmployee.Visible = false;
            comboBoxEmployee.Visible=false;
            labelDownloadType.Visible = false;
            tableLayoutPanelDownloadType.Visible = false;
            labelStartDate.Visible = false;
            datePickerStart.Visible = false;

            // Hide line under download type.
            tableLayoutPanelSchedule.RowStyles[3].Height = 0;
            // Must be set before ShowSchedule, which reads it to hide the once-only option.
            isDefault = true;


            // Get the default schedule
            ScheduleXML schedule;
            if(isVehicle) schedule = ((VehicleSchedules)BindingSource.DataSource).DefaultSchedule();
            else if(isDriver) schedule = ((DriverSchedules)BindingSource.DataSource).DefaultSchedule();
            else return DialogResult.Cancel;

            // Get the schedule values
            ShowSchedule(schedule);

            // Let the user configure the schedule
            if (base.ShowDialog() == DialogResult.Cancel) return DialogResult.Cancel;

            // Save the default schedule
            SaveSchedule(schedule);

            return DialogResult.OK;
        }

        /// <summary>
        /// Copies a schedule into the controls. The download type radios are set first because
        /// their CheckedChanged handler switches which settings panel is visible.
        /// </summary>
        private void ShowSchedule(ScheduleXML s)
        {
            // Set download type (Toggeling check changed event triggers change of tables visibility)
            radioDownloadTypeVU.Checked = s.DownloadSetting.DownloadType == DownloadType.VU;
            // Setting both radios leaves exactly one checked whenever the type is VU or Technical.
            // For any other type, neither is checked and both settings panels end up hidden.
            radioDownloadTypeTechnical.Checked = s.DownloadSetting.DownloadType == DownloadType.Technical;


            // Set TREP variables
            if (s.DownloadSetting.DownloadType == DownloadType.VU)
            {
                // In VU mode TREP holds the codes of the selected data types, and each checkbox is
                // checked if its code appears anywhere in the array.
                checkBoxTREP03.Checked = Array.IndexOf(s.DownloadSetting.TREP, (byte)0x03) != -1;
                checkBoxTREP04.Checked = Array.IndexOf(s.DownloadSetting.TREP, (byte)0x04) != -1;
                checkBoxTREP05.Checked = Array.IndexOf(s.DownloadSetting.TREP, (byte)0x05) != -1;

                // Activities
                checkBoxTREP02.Checked = true;
                // Checking checkBoxTREP02 first runs its handler, which enables the options and
                // selects Since; the switch then selects the stored option. Codes 0xFF, 0xFE, 0xFD
                // and 0xFC pick All, Since, VU-last and Range, and 0x00 means no activities. Any
                // other value is a day count, for example 90 selects Last with 90 days; the day
                // control accepts 1 to 250.
                switch (s.DownloadSetting.TREP02)
                {
                    case 0xFF:
                        radioActivitiesAll.Checked = true;
                        break;
                    case 0xFE:
                        radioActivitiesSince.Checked = true;
                        break;
                    case 0xFD:
                        radioActivitiesVULast.Checked = true;
                        break;
                    case 0xFC:
                        radioActivitiesRange.Checked = true;
                        datePickerDownloadRangeStart.Value = s.DownloadSetting.DownloadStartDate;
                        datePickerDownloadRangeEnd.Value = s.DownloadSetting.DownloadEndDate;
                        break;
                    case 0x00:
                        // Unchecking runs checkBoxTREP02_CheckedChanged, which clears and disables
                        // every activity option.
                        checkBoxTREP02.Checked = false;
                        break;
                    default:
                        radioActivitiesLast.Checked = true;
                        numericDaysActivities.Value = s.DownloadSetting.TREP02;
                        break;
                }
            }

            // Set technical TREP values
            if (s.DownloadSetting.DownloadType == DownloadType.Technical)
            {
                // Slots 0 to 3 map to checkboxes TREP2 to TREP5, and a zero byte means unused.
                // Checking a box runs the cascade handler, which enables the next box. The numeric
                // controls accept 3 to 255 and display the value in hex.
                if (s.DownloadSetting.TREP[0] != 0x00) { checkBoxTREP2.Checked = true; numericTREP2.Value = s.DownloadSetting.TREP[0]; }
                if (s.DownloadSetting.TREP[1] != 0x00) { checkBoxTREP3.Checked = true; numericTREP3.Value = s.DownloadSetting.TREP[1]; }
                if (s.DownloadSetting.TREP[2] != 0x00) { checkBoxTREP4.Checked = true; numericTREP4.Value = s.DownloadSetting.TREP[2]; }
                if (s.DownloadSetting.TREP[3] != 0x00) { checkBoxTREP5.Checked = true; numericTREP5.Value = s.DownloadSetting.TREP[3]; }
            }


			// Frequency
            // Hide the once-only option for default schedules
            radioOccursOnce.Visible = !isDefault;

            // Codes: 0 once, 1 daily, 2 weekly, 4 monthly on a date, 8 monthly on a relative
            // weekday. Any other code keeps the designer's Daily default. FrequencyInterval means
            // days for daily, a weekday index for weekly and relative monthly, and a day of the
            // month for date monthly.
            switch (s.FrequencyType)
            {
                case 0:
                    radioOccursOnce.Checked = true;
                    break;
                case 1:
                    radioOccursDaily.Checked = true;
                    numericDailyInterval.Value = s.FrequencyInterval;
                    break;
                case 2:
                    radioOccursWeekly.Checked = true;
                    numericWeeklyInterval.Value = s.FrequencyRecurrence;
                    comboBoxWeekDay.SelectedIndex = s.FrequencyInterval;
                    break;
                case 4:
                    radioOccursMonthly.Checked = true;
                    radioMonthDate.Checked = true;
                    // The list holds days 1 to 28 at indexes 0 to 27, so a stored day 15 selects
                    // index 14.
                    comboBoxMonthDate.SelectedIndex = s.FrequencyInterval - 1;
                    numericMonthlyDateInterval.Value = s.FrequencyRecurrence;
                    break;
                case 8:
                    radioOccursMonthly.Checked = true;
                    radioMonthDay.Checked = true;
                    comboBoxMonthDay.SelectedIndex = s.FrequencyInterval;
                    numericMonthlyDayInterval.Value = s.FrequencyRecurrence;
                    comboBoxMonthRelative.SelectedIndex = s.FrequencyRelativeInterval - 1;
                    break;
            }
        }

        /// <summary>
        /// Encodes the controls into the schedule, computes the next request date from the start
        /// date and frequency, and saves it. The download setting is read, changed, and then
        /// assigned back to s.DownloadSetting.
        /// </summary>
        private void SaveSchedule(ScheduleXML s)
        {
            var downloadSetting = s.DownloadSetting;

            // Set VU TREP variables
            if (isVehicle)
            {
                // Download type
                if (radioDownloadTypeVU.Checked)
                {
                    // The TREP02 encoding here is the reverse of the switch in ShowSchedule. Any
                    // other checked option falls through to the day count.
                    downloadSetting.DownloadType = DownloadType.VU;

                    // Activity
                    if (!checkBoxTREP02.Checked) downloadSetting.TREP02 = 0x00;
                    else if (radioActivitiesAll.Checked) downloadSetting.TREP02 = 0xFF;
                    else if (radioActivitiesSince.Checked) downloadSetting.TREP02 = 0xFE;
                    else if (radioActivitiesVULast.Checked) downloadSetting.TREP02 = 0xFD;
                    else if (radioActivitiesRange.Checked)
                    {
                        downloadSetting.TREP02 = 0xFC;
                        downloadSetting.DownloadStartDate = datePickerDownloadRangeStart.Value.Date;
                        downloadSetting.DownloadEndDate = datePickerDownloadRangeEnd.Value.Date;
                    }
                    else downloadSetting.TREP02 = (byte)numericDaysActivities.Value;

                    // Other TREPs
                    int i = 0;
                    // Always four bytes, with the selected codes packed from index 0; for example,
                    // checking 03 and 05 gives {03, 05, 00, 00}.
                    byte[] TREP = new byte[4];
                    if (checkBoxTREP03.Checked) { TREP[i] = 0x03; i++; }
                    if (checkBoxTREP04.Checked) { TREP[i] = 0x04; i++; }
                    if (checkBoxTREP05.Checked) { TREP[i] = 0x05; i++; }
                    downloadSetting.TREP = TREP;
                }
                // Technical
                else if (radioDownloadTypeTechnical.Checked)
                {
                    // TREP02 is cleared for technical downloads. The cascade handler allows a box
                    // to be checked only when the one before it is checked, so the checked boxes
                    // form a prefix and their values fill the slots in order, for example {v2, v3,
                    // 0, 0}. ShowSchedule relies on this slot order when it reads them back.
                    downloadSetting.DownloadType = DownloadType.Technical;
                    downloadSetting.TREP02 = 0x00;
                    int i = 0;
                    byte[] TREP = new byte[4];
                    if (checkBoxTREP2.Checked) { TREP[i] = (byte)numericTREP2.Value; i++; }
                    if (checkBoxTREP3.Checked) { TREP[i] = (byte)numericTREP3.Value; i++; }
                    if (checkBoxTREP4.Checked) { TREP[i] = (byte)numericTREP4.Value; i++; }
                    if (checkBoxTREP5.Checked) { TREP[i] = (byte)numericTREP5.Value; i++; }
                    downloadSetting.TREP = TREP;

                }
            }
            // The driver file or overview only needs a special VU download type
            else if (isDriver)
            {
                // Drivers get a fixed download type, and their TREP values are left as they were.
                downloadSetting.DownloadType = DownloadType.OverviewDownload;
            }
            // Save settings
            s.DownloadSetting = downloadSetting;

            // Frequency
            if (radioOccursOnce.Checked)
            {
                s.FrequencyType = 0;
                // Once-only and daily schedules start exactly on the chosen date.
                s.NextRequest = datePickerStart.Value;
            }
            else if (radioOccursDaily.Checked)
            {
                s.FrequencyType = 1;
                s.FrequencyInterval = (int)numericDailyInterval.Value;
                s.NextRequest = datePickerStart.Value;
            }
            else if (radioOccursWeekly.Checked)
            {
                s.FrequencyType = 2;
                s.FrequencyInterval = comboBoxWeekDay.SelectedIndex;
                s.FrequencyRecurrence = (int)numericWeeklyInterval.Value;
                // Moves forward 0 to 6 days to the chosen weekday. For example, a Wednesday start
                // (3) with Monday (1) chosen gives (7-3+1)%7 = 5, the next Monday; the same
                // weekday gives 0.
                s.NextRequest = datePickerStart.Value.AddDays((((7 - (int)datePickerStart.Value.DayOfWeek) + s.FrequencyInterval) % 7));
            }
            else if (radioMonthDate.Checked)
            {
                s.FrequencyType = 4;
                s.FrequencyInterval = comboBoxMonthDate.SelectedIndex + 1;
                s.FrequencyRecurrence = (int)numericMonthlyDateInterval.Value;
                // Moves to the chosen day within the start month. For example, a start on the 20th
                // with day 5 gives AddDays(-15), the 5th, and the check below moves it to the 5th
                // of the next month. Days are limited to 28, so every month has them.
                s.NextRequest = datePickerStart.Value.AddDays(s.FrequencyInterval - datePickerStart.Value.Day);

                // If target day has passed, jump to next month.
                if (s.FrequencyInterval < datePickerStart.Value.Day) s.NextRequest = s.NextRequest.AddMonths(1);
            }
            else if (radioMonthDay.Checked)
            {
                // FrequencyRelativeInterval 1 to 4 means the nth weekday of the month, and 5 means
                // the last one.
                s.FrequencyType = 8;
                s.FrequencyInterval = comboBoxMonthDay.SelectedIndex;
                s.FrequencyRecurrence = (int)numericMonthlyDayInterval.Value;
                s.FrequencyRelativeInterval = comboBoxMonthRelative.SelectedIndex + 1;
                s.NextRequest = datePickerStart.Value;

                // Computes the occurrence in NextRequest's month; if it falls before the start
                // date, the loop moves to the next month and computes it again.
                while (true)
                {
                    // Last occurance of weekday.
                    if (s.FrequencyRelativeInterval == 5)
                    {
                        // Adding a month and then subtracting the new day of month lands on the
                        // last day of the original month; the extra -6 lands on its 7th-last day.
                        // For example, March 10 becomes April 10, then March 25. The weekday step
                        // then adds 0 to 6 days, which gives the last matching weekday of March.
                        // AddMonths clamping, as in Jan 31 to Feb 28, still lands on Jan 25.
                        s.NextRequest = s.NextRequest.AddMonths(1);
                        s.NextRequest = s.NextRequest.AddDays(-6 - s.NextRequest.Day);
                        s.NextRequest = s.NextRequest.AddDays(((7 - (int)s.NextRequest.DayOfWeek) + s.FrequencyInterval) % 7);
                    }
                    // Other occurances.
                    else
                    {
                        // Goes to day 1, forward to the first matching weekday, then adds n-1
                        // weeks. For example, the 2nd Tuesday in a month starting on Friday:
                        // (7-5+2)%7 = 4 gives the 5th, plus 7 gives the 12th.
                        s.NextRequest = s.NextRequest.AddDays(1 - s.NextRequest.Day);
                        s.NextRequest = s.NextRequest.AddDays(((7 - (int)s.NextRequest.DayOfWeek) + s.FrequencyInterval) % 7);
                        s.NextRequest = s.NextRequest.AddDays((s.FrequencyRelativeInterval - 1) * 7);
                    }

                    // Broke loop if found date, else jump to next month.
                    if (s.NextRequest >= datePickerStart.Value) break;
                    // The next pass starts over from the new month, so the result is that month's
                    // nth or last weekday.
                    s.NextRequest = s.NextRequest.AddMonths(1);
                }

            }
            // Strip time part from start date
            s.NextRequest = s.NextRequest.Date;

            // Save the changes to xml-file
            s.Save();
        }
        /// <summary>
        /// Also raised while ShowSchedule sets the radios, so the panel visibility and the form
        /// height follow the loaded schedule.
        /// </summary>
        private void radioDownloadType_CheckedChanged(object sender, EventArgs e)
        {
            // Hide/show the tables where VU and Technical downloads are configured.
            tableLayoutPanelVU.Visible = radioDownloadTypeVU.Checked;
            tableLayoutPanelTechnical.Visible = radioDownloadTypeTechnical.Checked;
            labelDownloadSettings.Visible = radioDownloadTypeVU.Checked || radioDownloadTypeTechnical.Checked;

            // Hide/show lines underneath download type and start date.
            tableLayoutPanelSchedule.RowStyles[3].Height = labelDownloadSettings.Visible ? 5 : 0;
            // Rows 3 and 7 are the separators around the download settings; a height of 0 also
            // stops their lines from being drawn.
            tableLayoutPanelSchedule.RowStyles[7].Height = labelDownloadSettings.Visible ? 5 : 0;

            // Update height of schedule dialog
            OnShown(new EventArgs());
        }

        /// <summary>
        /// Checking selects Since by default. Unchecking clears every option, so SaveSchedule
        /// stores 0x00 for activities.
        /// </summary>
        private void checkBoxTREP02_CheckedChanged(object sender, EventArgs e)
        {
            // When activities is clicked, select "Since last downloaded"
            if (checkBoxTREP02.Checked) radioActivitiesSince.Checked = true;

            // Uncheck other TREP02 options
            else
            {
                radioActivitiesSince.Checked = false;
                radioActivitiesVULast.Checked = false;
                radioActivitiesRange.Checked = false;
                radioActivitiesLast.Checked = false;
                radioActivitiesAll.Checked = false;
            }

            // Enable/Disable TREP02 options
            radioActivitiesSince.Enabled = checkBoxTREP02.Checked;
            radioActivitiesVULast.Enabled = checkBoxTREP02.Checked;
            // The date range can never be chosen for default schedules, only when editing a
            // specific schedule.
            radioActivitiesRange.Enabled = checkBoxTREP02.Checked && !isDefault;
            radioActivitiesLast.Enabled = checkBoxTREP02.Checked;
            radioActivitiesAll.Enabled = checkBoxTREP02.Checked;
        }

        /// <summary>
        /// Keeps the four technical boxes as a chain: a checked box enables the next one, and an
        /// unchecked box clears and disables everything after it. For example, unchecking TREP2
        /// clears TREP3, TREP4 and TREP5 in turn. The explicit recursive call keeps the chain going
        /// even when the next box was already unchecked and so raised no event.
        /// </summary>
        private void checkBoxTREP_CheckedChanged(object sender, EventArgs e)
        {
            if (sender == checkBoxTREP2)
            {
                // Enabling / Disabling certain checkboxes and numeric updown
                if (checkBoxTREP2.Checked)
                {
                    numericTREP2.Enabled = true;
                    checkBoxTREP3.Enabled = true;
                }
                else
                {
                    numericTREP2.Enabled = false;
                    checkBoxTREP3.Checked = false;
                    checkBoxTREP3.Enabled = false;
                }

                // Loop event 
                checkBoxTREP_CheckedChanged(checkBoxTREP3, new EventArgs());

                return;
            }

            if (sender == checkBoxTREP3)
            {
                // Enabling / Disabling certain checkboxes and numeric updown
                if (checkBoxTREP3.Checked)
                {
                    numericTREP3.Enabled = true;
                    checkBoxTREP4.Enabled = true;
                }
                else
                {
                    numericTREP3.Enabled = false;
                    checkBoxTREP4.Checked = false;
                    checkBoxTREP4.Enabled = false;
                }

                // Loop event 
                checkBoxTREP_CheckedChanged(checkBoxTREP4, new EventArgs());

                return;
            }

            if (sender == checkBoxTREP4)
            {
                // Enabling / Disabling certain checkboxes and numeric updown
                if (checkBoxTREP4.Checked)
                {
                    numericTREP4.Enabled = true;
                    checkBoxTREP5.Enabled = true;
                }
                else
                {
                    numericTREP4.Enabled = false;
                    checkBoxTREP5.Checked = false;
                    checkBoxTREP5.Enabled = false;
                }

                // Loop event 
                checkBoxTREP_CheckedChanged(checkBoxTREP5, new EventArgs());

                return;
            }

            if (sender == checkBoxTREP5)
                numericTREP5.Enabled = checkBoxTREP5.Checked;
        }

        /// <summary>
        /// Shared by all five activity radios. The dates and the day count are editable only while
        /// their own option is selected.
        /// </summary>
        private void radioActivities_CheckedChanged(object sender, EventArgs e)
        {
            // Enable the date selection for date range
            datePickerDownloadRangeStart.Enabled = radioActivitiesRange.Checked;
            datePickerDownloadRangeEnd.Enabled = radioActivitiesRange.Checked;

            // Enable the number of days selection
            numericDaysActivities.Enabled = radioActivitiesLast.Checked;
        }

        /// <summary>
        /// Hiding panels collapses their auto-sized rows, and OnShown then shrinks or grows the
        /// form to match.
        /// </summary>
        private void radioOccurs_CheckedChanged(object sender, EventArgs e)
        {
            // Show/Hide input settings for frequency
            labelFrequencySettings.Visible = !radioOccursOnce.Checked;
            tableLayoutPanelDaily.Visible = radioOccursDaily.Checked;
            tableLayoutPanelWeekly.Visible = radioOccursWeekly.Checked;
            tableLayoutPanelMonthly.Visible = radioOccursMonthly.Checked;

            // Update height of schedule dialog
            OnShown(new EventArgs());
        }

        /// <summary>
        /// Only the selected monthly variant's inputs stay editable, and SaveSchedule reads only
        /// those.
        /// </summary>
        private void radioMonth_CheckedChanged(object sender, EventArgs e)
        {
            comboBoxMonthDate.Enabled = radioMonthDate.Checked;
            numericMonthlyDateInterval.Enabled = radioMonthDate.Checked;
            comboBoxMonthRelative.Enabled = radioMonthDay.Checked;
            comboBoxMonthDay.Enabled = radioMonthDay.Checked;
            numericMonthlyDayInterval.Enabled = radioMonthDay.Checked;

            // Update height of schedule dialog
            OnShown(new EventArgs());
        }

        /// <summary>
        /// Draws a separator across every cell of rows 3, 7 and 10, at half the row height. Rows
        /// set to a height of 0 are skipped, and column 0 starts 3 pixels in.
        /// </summary>
        private void tableLayoutPanelSchedule_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            // Draw line on rows 3, 7 and 10.
            switch (e.Row)
            {
                case 3:
                case 7:
                case 10:
                    if (tableLayoutPanelSchedule.RowStyles[e.Row].Height == 0) return;

                    var r = e.CellBounds;

                    int offsetLeft = 0, offsetRight = 0;
                    if (e.Column == 0) offsetLeft = 3;
                    e.Graphics.DrawLine(SystemPens.ControlDark, r.Left + offsetLeft, r.Top + r.Size.Height / 2, r.Right + offsetRight, r.Top + r.Size.Height / 2);
                    break;
            }
        }
    }
}
