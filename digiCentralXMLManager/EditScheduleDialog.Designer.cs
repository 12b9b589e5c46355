using System.Drawing;
using System.Windows.Forms;

namespace digiCentralXMLManager
{
    partial class EditScheduleDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.radioActivitiesSince = new RadioButton();
            this.radioActivitiesVULast = new RadioButton();
            this.radioActivitiesRange = new RadioButton();
            this.radioActivitiesLast = new RadioButton();
            this.radioActivitiesAll = new RadioButton();
            this.numericDaysActivities = new NumericUpDown();
            this.datePickerDownloadRangeEnd = new DateTimePicker();
            this.datePickerDownloadRangeStart = new DateTimePicker();
            this.radioOccursMonthly = new RadioButton();
            this.radioOccursDaily = new RadioButton();
            this.radioOccursWeekly = new RadioButton();
            this.radioOccursOnce = new RadioButton();
            this.labelDownloadSettings = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.tableLayoutPanelSchedule = new TableLayoutPanel();
            this.tableLayoutPanelTechnical = new TableLayoutPanel();
            this.checkBoxTREP2 = new CheckBox();
            this.checkBoxTech01 = new CheckBox();
            this.checkBoxTREP3 = new CheckBox();
            this.checkBoxTREP4 = new CheckBox();
            this.checkBoxTREP5 = new CheckBox();
            this.numericTREP2 = new NumericUpDown();
            this.numericTREP3 = new NumericUpDown();
            this.numericTREP4 = new NumericUpDown();
            this.numericTREP5 = new NumericUpDown();
            this.tableLayoutPanelMonthly = new TableLayoutPanel();
            this.numericMonthlyDayInterval = new NumericUpDown();
            this.radioMonthDate = new RadioButton();
            this.radioMonthDay = new RadioButton();
            this.comboBoxMonthRelative = new ComboBox();
            this.comboBoxMonthDate = new ComboBox();
            this.comboBoxMonthDay = new ComboBox();
            this.numericMonthlyDateInterval = new NumericUpDown();
            this.tableLayoutPanelWeekly = new TableLayoutPanel();
            this.numericWeeklyInterval = new NumericUpDown();
            this.comboBoxWeekDay = new ComboBox();
            this.tableLayoutPanelDaily = new TableLayoutPanel();
            this.numericDailyInterval = new NumericUpDown();
            this.tableLayoutPanelVU = new TableLayoutPanel();
            this.labelTREP05 = new Label();
            this.labelTREP04 = new Label();
            this.labelTREP03 = new Label();
            this.labelTREP02 = new Label();
            this.checkBoxTREP02 = new CheckBox();
            this.checkBoxTREP01 = new CheckBox();
            this.labelTREP01 = new Label();
            this.checkBoxTREP03 = new CheckBox();
            this.checkBoxTREP04 = new CheckBox();
            this.checkBoxTREP05 = new CheckBox();
            this.labelRegistration = new Label();
            this.comboBoxRegistration = new ComboBox();
            this.labelEmployee = new Label();
            this.comboBoxEmployee = new ComboBox();
            this.labelDownloadType = new Label();
            this.tableLayoutPanelDownloadType = new TableLayoutPanel();
            this.radioDownloadTypeVU = new RadioButton();
            this.radioDownloadTypeTechnical = new RadioButton();
            this.datePickerStart = new DateTimePicker();
            this.labelOccurs = new Label();
            this.labelFrequencySettings = new Label();
            this.labelStartDate = new Label();
            this.textBoxTarget = new TextBox();
            TableLayoutPanel tableLayoutPanelActivities = new TableLayoutPanel();
            TableLayoutPanel tableLayoutPanelActivitiesLast = new TableLayoutPanel();
            Label labelActivitiesDays = new Label();
            TableLayoutPanel tableLayoutPanelActivitiesRange = new TableLayoutPanel();
            Label labelRangeTo = new Label();
            Label labelRangeFrom = new Label();
            TableLayoutPanel tableLayoutPanelOccurs = new TableLayoutPanel();
            Label labelDailyDays = new Label();
            Label labelDailyRecurs = new Label();
            Label labelWeeklyRecurs = new Label();
            Label labelWeeklyOn = new Label();
            Label labelMonthlyDayMonths = new Label();
            Label labelMonthlyOnDay = new Label();
            Label labelMonthlyThe = new Label();
            Label labelMonthlyDateOfEvery = new Label();
            Label labelMonthlyDateMonths = new Label();
            Label labelMonthlyDayOfEvery = new Label();
            Label labelTechnicalOverview = new Label();
            tableLayoutPanelActivities.SuspendLayout();
            tableLayoutPanelActivitiesLast.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericDaysActivities)).BeginInit();
            tableLayoutPanelActivitiesRange.SuspendLayout();
            tableLayoutPanelOccurs.SuspendLayout();
            this.tableLayoutPanelSchedule.SuspendLayout();
            this.tableLayoutPanelTechnical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericTREP2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericTREP3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericTREP4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericTREP5)).BeginInit();
            this.tableLayoutPanelMonthly.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericMonthlyDayInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMonthlyDateInterval)).BeginInit();
            this.tableLayoutPanelWeekly.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericWeeklyInterval)).BeginInit();
            this.tableLayoutPanelDaily.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericDailyInterval)).BeginInit();
            this.tableLayoutPanelVU.SuspendLayout();
            this.tableLayoutPanelDownloadType.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelActivities
            // 
            tableLayoutPanelActivities.AutoSize = true;
            tableLayoutPanelActivities.ColumnCount = 3;
            tableLayoutPanelActivities.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelActivities.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanelActivities.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanelActivities.Controls.Add(this.radioActivitiesSince, 0, 0);
            tableLayoutPanelActivities.Controls.Add(this.radioActivitiesVULast, 0, 1);
            tableLayoutPanelActivities.Controls.Add(this.radioActivitiesRange, 0, 2);
            tableLayoutPanelActivities.Controls.Add(this.radioActivitiesLast, 0, 3);
            tableLayoutPanelActivities.Controls.Add(this.radioActivitiesAll, 0, 4);
            tableLayoutPanelActivities.Controls.Add(tableLayoutPanelActivitiesLast, 1, 3);
            tableLayoutPanelActivities.Controls.Add(tableLayoutPanelActivitiesRange, 1, 2);
            tableLayoutPanelActivities.Dock = DockStyle.Fill;
            tableLayoutPanelActivities.Location = new Point(40, 40);
            tableLayoutPanelActivities.Margin = new Padding(0);
            tableLayoutPanelActivities.Name = "tableLayoutPanelActivities";
            tableLayoutPanelActivities.RowCount = 5;
            tableLayoutPanelActivities.RowStyles.Add(new RowStyle());
            tableLayoutPanelActivities.RowStyles.Add(new RowStyle());
            tableLayoutPanelActivities.RowStyles.Add(new RowStyle());
            tableLayoutPanelActivities.RowStyles.Add(new RowStyle());
            tableLayoutPanelActivities.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelActivities.Size = new Size(374, 117);
            tableLayoutPanelActivities.TabIndex = 4;
            // 
            // radioActivitiesSince
            // 
            this.radioActivitiesSince.AutoSize = true;
            tableLayoutPanelActivities.SetColumnSpan(this.radioActivitiesSince, 2);
            this.radioActivitiesSince.Enabled = false;
            this.radioActivitiesSince.ImeMode = ImeMode.NoControl;
            this.radioActivitiesSince.Location = new Point(3, 3);
            this.radioActivitiesSince.Name = "radioActivitiesSince";
            this.radioActivitiesSince.Size = new Size(120, 17);
            this.radioActivitiesSince.TabIndex = 0;
            this.radioActivitiesSince.TabStop = true;
            this.radioActivitiesSince.Text = "Since last download";
            this.radioActivitiesSince.UseVisualStyleBackColor = true;
            this.radioActivitiesSince.CheckedChanged += new System.EventHandler(this.radioActivities_CheckedChanged);
            // 
            // radioActivitiesVULast
            // 
            this.radioActivitiesVULast.AutoSize = true;
            tableLayoutPanelActivities.SetColumnSpan(this.radioActivitiesVULast, 3);
            this.radioActivitiesVULast.Enabled = false;
            this.radioActivitiesVULast.ImeMode = ImeMode.NoControl;
            this.radioActivitiesVULast.Location = new Point(3, 26);
            this.radioActivitiesVULast.Name = "radioActivitiesVULast";
            this.radioActivitiesVULast.Size = new Size(265, 17);
            this.radioActivitiesVULast.TabIndex = 1;
            this.radioActivitiesVULast.TabStop = true;
            this.radioActivitiesVULast.Text = "Since last downloading time as recorded by the VU";
            this.radioActivitiesVULast.UseVisualStyleBackColor = true;
            this.radioActivitiesVULast.CheckedChanged += new System.EventHandler(this.radioActivities_CheckedChanged);
            // 
            // radioActivitiesRange
            // 
            this.radioActivitiesRange.AutoSize = true;
            this.radioActivitiesRange.Enabled = false;
            this.radioActivitiesRange.ImeMode = ImeMode.NoControl;
            this.radioActivitiesRange.Location = new Point(3, 49);
            this.radioActivitiesRange.Margin = new Padding(3, 3, 3, 0);
            this.radioActivitiesRange.Name = "radioActivitiesRange";
            this.radioActivitiesRange.Size = new Size(57, 17);
            this.radioActivitiesRange.TabIndex = 2;
            this.radioActivitiesRange.TabStop = true;
            this.radioActivitiesRange.Text = "Range";
            this.radioActivitiesRange.UseVisualStyleBackColor = true;
            this.radioActivitiesRange.CheckedChanged += new System.EventHandler(this.radioActivities_CheckedChanged);
            // 
            // radioActivitiesLast
            // 
            this.radioActivitiesLast.AutoSize = true;
            this.radioActivitiesLast.Enabled = false;
            this.radioActivitiesLast.ImeMode = ImeMode.NoControl;
            this.radioActivitiesLast.Location = new Point(3, 72);
            this.radioActivitiesLast.Margin = new Padding(3, 3, 3, 5);
            this.radioActivitiesLast.Name = "radioActivitiesLast";
            this.radioActivitiesLast.Size = new Size(45, 17);
            this.radioActivitiesLast.TabIndex = 4;
            this.radioActivitiesLast.TabStop = true;
            this.radioActivitiesLast.Text = "Last";
            this.radioActivitiesLast.UseVisualStyleBackColor = true;
            this.radioActivitiesLast.CheckedChanged += new System.EventHandler(this.radioActivities_CheckedChanged);
            // 
            // radioActivitiesAll
            // 
            this.radioActivitiesAll.AutoSize = true;
            tableLayoutPanelActivities.SetColumnSpan(this.radioActivitiesAll, 3);
            this.radioActivitiesAll.Enabled = false;
            this.radioActivitiesAll.ImeMode = ImeMode.NoControl;
            this.radioActivitiesAll.Location = new Point(3, 97);
            this.radioActivitiesAll.Name = "radioActivitiesAll";
            this.radioActivitiesAll.Size = new Size(80, 17);
            this.radioActivitiesAll.TabIndex = 6;
            this.radioActivitiesAll.TabStop = true;
            this.radioActivitiesAll.Text = "All activities";
            this.radioActivitiesAll.UseVisualStyleBackColor = true;
            this.radioActivitiesAll.CheckedChanged += new System.EventHandler(this.radioActivities_CheckedChanged);
            // 
            // tableLayoutPanelActivitiesLast
            // 
            tableLayoutPanelActivitiesLast.ColumnCount = 2;
            tableLayoutPanelActivities.SetColumnSpan(tableLayoutPanelActivitiesLast, 2);
            tableLayoutPanelActivitiesLast.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelActivitiesLast.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelActivitiesLast.Controls.Add(this.numericDaysActivities, 0, 0);
            tableLayoutPanelActivitiesLast.Controls.Add(labelActivitiesDays, 1, 0);
            tableLayoutPanelActivitiesLast.Dock = DockStyle.Fill;
            tableLayoutPanelActivitiesLast.Location = new Point(63, 72);
            tableLayoutPanelActivitiesLast.Margin = new Padding(0, 3, 0, 0);
            tableLayoutPanelActivitiesLast.Name = "tableLayoutPanelActivitiesLast";
            tableLayoutPanelActivitiesLast.RowCount = 1;
            tableLayoutPanelActivitiesLast.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelActivitiesLast.Size = new Size(311, 22);
            tableLayoutPanelActivitiesLast.TabIndex = 5;
            // 
            // numericDaysActivities
            // 
            this.numericDaysActivities.Enabled = false;
            this.numericDaysActivities.Location = new Point(3, 0);
            this.numericDaysActivities.Margin = new Padding(3, 0, 3, 0);
            this.numericDaysActivities.Maximum = new decimal(new int[] { 250, 0, 0, 0 });
            this.numericDaysActivities.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericDaysActivities.Name = "numericDaysActivities";
            this.numericDaysActivities.Size = new Size(64, 20);
            this.numericDaysActivities.TabIndex = 0;
            this.numericDaysActivities.Value = new decimal(new int[] { 90, 0, 0, 0 });
            // 
            // labelActivitiesDays
            // 
            labelActivitiesDays.AutoSize = true;
            labelActivitiesDays.ImeMode = ImeMode.NoControl;
            labelActivitiesDays.Location = new Point(73, 2);
            labelActivitiesDays.Margin = new Padding(3, 2, 3, 0);
            labelActivitiesDays.Name = "label3";
            labelActivitiesDays.Size = new Size(31, 13);
            labelActivitiesDays.TabIndex = 1;
            labelActivitiesDays.Text = "Days";
            // 
            // tableLayoutPanelActivitiesRange
            // 
            tableLayoutPanelActivitiesRange.ColumnCount = 4;
            tableLayoutPanelActivities.SetColumnSpan(tableLayoutPanelActivitiesRange, 2);
            tableLayoutPanelActivitiesRange.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelActivitiesRange.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelActivitiesRange.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelActivitiesRange.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelActivitiesRange.Controls.Add(this.datePickerDownloadRangeEnd, 3, 0);
            tableLayoutPanelActivitiesRange.Controls.Add(labelRangeTo, 2, 0);
            tableLayoutPanelActivitiesRange.Controls.Add(this.datePickerDownloadRangeStart, 1, 0);
            tableLayoutPanelActivitiesRange.Controls.Add(labelRangeFrom, 0, 0);
            tableLayoutPanelActivitiesRange.Dock = DockStyle.Fill;
            tableLayoutPanelActivitiesRange.Location = new Point(63, 46);
            tableLayoutPanelActivitiesRange.Margin = new Padding(0);
            tableLayoutPanelActivitiesRange.Name = "tableLayoutPanelActivitiesRange";
            tableLayoutPanelActivitiesRange.RowCount = 1;
            tableLayoutPanelActivitiesRange.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelActivitiesRange.Size = new Size(311, 23);
            tableLayoutPanelActivitiesRange.TabIndex = 3;
            // 
            // datePickerDownloadRangeEnd
            // 
            this.datePickerDownloadRangeEnd.Enabled = false;
            this.datePickerDownloadRangeEnd.Format = DateTimePickerFormat.Short;
            this.datePickerDownloadRangeEnd.Location = new Point(153, 1);
            this.datePickerDownloadRangeEnd.Margin = new Padding(0, 1, 0, 0);
            this.datePickerDownloadRangeEnd.Name = "datePickerDownloadRangeEnd";
            this.datePickerDownloadRangeEnd.Size = new Size(91, 20);
            this.datePickerDownloadRangeEnd.TabIndex = 3;
            // 
            // labelRangeTo
            // 
            labelRangeTo.AutoSize = true;
            labelRangeTo.Dock = DockStyle.Fill;
            labelRangeTo.ImeMode = ImeMode.NoControl;
            labelRangeTo.Location = new Point(130, 5);
            labelRangeTo.Margin = new Padding(3, 5, 3, 0);
            labelRangeTo.Name = "label2";
            labelRangeTo.Size = new Size(20, 18);
            labelRangeTo.TabIndex = 2;
            labelRangeTo.Text = "To";
            labelRangeTo.TextAlign = ContentAlignment.TopRight;
            // 
            // datePickerDownloadRangeStart
            // 
            this.datePickerDownloadRangeStart.Enabled = false;
            this.datePickerDownloadRangeStart.Format = DateTimePickerFormat.Short;
            this.datePickerDownloadRangeStart.Location = new Point(36, 1);
            this.datePickerDownloadRangeStart.Margin = new Padding(0, 1, 0, 0);
            this.datePickerDownloadRangeStart.Name = "datePickerDownloadRangeStart";
            this.datePickerDownloadRangeStart.Size = new Size(91, 20);
            this.datePickerDownloadRangeStart.TabIndex = 1;
            // 
            // labelRangeFrom
            // 
            labelRangeFrom.AutoSize = true;
            labelRangeFrom.Dock = DockStyle.Fill;
            labelRangeFrom.ImeMode = ImeMode.NoControl;
            labelRangeFrom.Location = new Point(3, 5);
            labelRangeFrom.Margin = new Padding(3, 5, 3, 0);
            labelRangeFrom.Name = "label4";
            labelRangeFrom.Size = new Size(30, 18);
            labelRangeFrom.TabIndex = 0;
            labelRangeFrom.Text = "From";
            // 
            // tableLayoutPanelOccurs
            // 
            tableLayoutPanelOccurs.AutoSize = true;
            tableLayoutPanelOccurs.ColumnCount = 4;
            this.tableLayoutPanelSchedule.SetColumnSpan(tableLayoutPanelOccurs, 2);
            tableLayoutPanelOccurs.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelOccurs.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelOccurs.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelOccurs.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelOccurs.Controls.Add(this.radioOccursMonthly, 3, 0);
            tableLayoutPanelOccurs.Controls.Add(this.radioOccursDaily, 1, 0);
            tableLayoutPanelOccurs.Controls.Add(this.radioOccursWeekly, 2, 0);
            tableLayoutPanelOccurs.Controls.Add(this.radioOccursOnce, 0, 0);
            tableLayoutPanelOccurs.Dock = DockStyle.Fill;
            tableLayoutPanelOccurs.Location = new Point(72, 467);
            tableLayoutPanelOccurs.Margin = new Padding(0);
            tableLayoutPanelOccurs.Name = "tableLayoutPanelOccurs";
            tableLayoutPanelOccurs.RowCount = 1;
            tableLayoutPanelOccurs.RowStyles.Add(new RowStyle());
            tableLayoutPanelOccurs.RowStyles.Add(new RowStyle(SizeType.Absolute, 23F));
            tableLayoutPanelOccurs.Size = new Size(342, 23);
            tableLayoutPanelOccurs.TabIndex = 12;
            // 
            // radioOccursMonthly
            // 
            this.radioOccursMonthly.AutoSize = true;
            this.radioOccursMonthly.ImeMode = ImeMode.NoControl;
            this.radioOccursMonthly.Location = new Point(203, 3);
            this.radioOccursMonthly.Name = "radioOccursMonthly";
            this.radioOccursMonthly.Size = new Size(62, 17);
            this.radioOccursMonthly.TabIndex = 3;
            this.radioOccursMonthly.Text = "Monthly";
            this.radioOccursMonthly.UseVisualStyleBackColor = true;
            this.radioOccursMonthly.CheckedChanged += new System.EventHandler(this.radioOccurs_CheckedChanged);
            // 
            // radioOccursDaily
            // 
            this.radioOccursDaily.AutoSize = true;
            this.radioOccursDaily.Checked = true;
            this.radioOccursDaily.ImeMode = ImeMode.NoControl;
            this.radioOccursDaily.Location = new Point(82, 3);
            this.radioOccursDaily.Name = "radioOccursDaily";
            this.radioOccursDaily.Size = new Size(48, 17);
            this.radioOccursDaily.TabIndex = 1;
            this.radioOccursDaily.TabStop = true;
            this.radioOccursDaily.Text = "Daily";
            this.radioOccursDaily.UseVisualStyleBackColor = true;
            this.radioOccursDaily.CheckedChanged += new System.EventHandler(this.radioOccurs_CheckedChanged);
            // 
            // radioOccursWeekly
            // 
            this.radioOccursWeekly.AutoSize = true;
            this.radioOccursWeekly.ImeMode = ImeMode.NoControl;
            this.radioOccursWeekly.Location = new Point(136, 3);
            this.radioOccursWeekly.Name = "radioOccursWeekly";
            this.radioOccursWeekly.Size = new Size(61, 17);
            this.radioOccursWeekly.TabIndex = 2;
            this.radioOccursWeekly.Text = "Weekly";
            this.radioOccursWeekly.UseVisualStyleBackColor = true;
            this.radioOccursWeekly.CheckedChanged += new System.EventHandler(this.radioOccurs_CheckedChanged);
            // 
            // radioOccursOnce
            // 
            this.radioOccursOnce.AutoSize = true;
            this.radioOccursOnce.ImeMode = ImeMode.NoControl;
            this.radioOccursOnce.Location = new Point(3, 3);
            this.radioOccursOnce.Name = "radioOccursOnce";
            this.radioOccursOnce.Size = new Size(73, 17);
            this.radioOccursOnce.TabIndex = 0;
            this.radioOccursOnce.TabStop = true;
            this.radioOccursOnce.Text = "Once only";
            this.radioOccursOnce.UseVisualStyleBackColor = true;
            this.radioOccursOnce.CheckedChanged += new System.EventHandler(this.radioOccurs_CheckedChanged);
            // 
            // labelDailyDays
            // 
            labelDailyDays.AutoSize = true;
            labelDailyDays.Dock = DockStyle.Fill;
            labelDailyDays.ImeMode = ImeMode.NoControl;
            labelDailyDays.Location = new Point(148, 5);
            labelDailyDays.Margin = new Padding(3, 5, 3, 0);
            labelDailyDays.Name = "Label11";
            labelDailyDays.Size = new Size(263, 21);
            labelDailyDays.TabIndex = 2;
            labelDailyDays.Text = "Days";
            // 
            // labelDailyRecurs
            // 
            labelDailyRecurs.AutoSize = true;
            labelDailyRecurs.ImeMode = ImeMode.NoControl;
            labelDailyRecurs.Location = new Point(3, 5);
            labelDailyRecurs.Margin = new Padding(3, 5, 3, 0);
            labelDailyRecurs.Name = "Label10";
            labelDailyRecurs.Size = new Size(73, 13);
            labelDailyRecurs.TabIndex = 0;
            labelDailyRecurs.Text = "Recurs every:";
            // 
            // labelWeeklyRecurs
            // 
            labelWeeklyRecurs.AutoSize = true;
            labelWeeklyRecurs.ImeMode = ImeMode.NoControl;
            labelWeeklyRecurs.Location = new Point(3, 6);
            labelWeeklyRecurs.Margin = new Padding(3, 6, 3, 0);
            labelWeeklyRecurs.Name = "Label12";
            labelWeeklyRecurs.Size = new Size(73, 13);
            labelWeeklyRecurs.TabIndex = 0;
            labelWeeklyRecurs.Text = "Recurs every:";
            // 
            // labelWeeklyOn
            // 
            labelWeeklyOn.AutoSize = true;
            labelWeeklyOn.ImeMode = ImeMode.NoControl;
            labelWeeklyOn.Location = new Point(148, 6);
            labelWeeklyOn.Margin = new Padding(3, 6, 3, 0);
            labelWeeklyOn.Name = "Label13";
            labelWeeklyOn.Size = new Size(59, 13);
            labelWeeklyOn.TabIndex = 2;
            labelWeeklyOn.Text = "week(s) on";
            // 
            // labelMonthlyDayMonths
            // 
            labelMonthlyDayMonths.AutoSize = true;
            labelMonthlyDayMonths.ImeMode = ImeMode.NoControl;
            labelMonthlyDayMonths.Location = new Point(333, 33);
            labelMonthlyDayMonths.Margin = new Padding(3, 6, 3, 0);
            labelMonthlyDayMonths.Name = "Label19";
            labelMonthlyDayMonths.Size = new Size(47, 13);
            labelMonthlyDayMonths.TabIndex = 12;
            labelMonthlyDayMonths.Text = "month(s)";
            // 
            // labelMonthlyOnDay
            // 
            labelMonthlyOnDay.AutoSize = true;
            this.tableLayoutPanelMonthly.SetColumnSpan(labelMonthlyOnDay, 2);
            labelMonthlyOnDay.ImeMode = ImeMode.NoControl;
            labelMonthlyOnDay.Location = new Point(23, 6);
            labelMonthlyOnDay.Margin = new Padding(3, 6, 3, 0);
            labelMonthlyOnDay.Name = "Label14";
            labelMonthlyOnDay.Size = new Size(41, 13);
            labelMonthlyOnDay.TabIndex = 2;
            labelMonthlyOnDay.Text = "On day";
            // 
            // labelMonthlyThe
            // 
            labelMonthlyThe.AutoSize = true;
            labelMonthlyThe.ImeMode = ImeMode.NoControl;
            labelMonthlyThe.Location = new Point(23, 33);
            labelMonthlyThe.Margin = new Padding(3, 6, 3, 0);
            labelMonthlyThe.Name = "Label15";
            labelMonthlyThe.Size = new Size(26, 13);
            labelMonthlyThe.TabIndex = 7;
            labelMonthlyThe.Text = "The";
            // 
            // labelMonthlyDateOfEvery
            // 
            labelMonthlyDateOfEvery.AutoSize = true;
            labelMonthlyDateOfEvery.ImeMode = ImeMode.NoControl;
            labelMonthlyDateOfEvery.Location = new Point(129, 6);
            labelMonthlyDateOfEvery.Margin = new Padding(3, 6, 3, 0);
            labelMonthlyDateOfEvery.Name = "Label16";
            labelMonthlyDateOfEvery.Size = new Size(45, 13);
            labelMonthlyDateOfEvery.TabIndex = 4;
            labelMonthlyDateOfEvery.Text = "of every";
            // 
            // labelMonthlyDateMonths
            // 
            labelMonthlyDateMonths.AutoSize = true;
            labelMonthlyDateMonths.ImeMode = ImeMode.NoControl;
            labelMonthlyDateMonths.Location = new Point(230, 6);
            labelMonthlyDateMonths.Margin = new Padding(3, 6, 3, 0);
            labelMonthlyDateMonths.Name = "Label17";
            labelMonthlyDateMonths.Size = new Size(47, 13);
            labelMonthlyDateMonths.TabIndex = 6;
            labelMonthlyDateMonths.Text = "month(s)";
            // 
            // labelMonthlyDayOfEvery
            // 
            labelMonthlyDayOfEvery.AutoSize = true;
            labelMonthlyDayOfEvery.ImeMode = ImeMode.NoControl;
            labelMonthlyDayOfEvery.Location = new Point(230, 33);
            labelMonthlyDayOfEvery.Margin = new Padding(3, 6, 3, 0);
            labelMonthlyDayOfEvery.Name = "Label18";
            labelMonthlyDayOfEvery.Size = new Size(45, 13);
            labelMonthlyDayOfEvery.TabIndex = 10;
            labelMonthlyDayOfEvery.Text = "of every";
            // 
            // labelTechnicalOverview
            // 
            labelTechnicalOverview.AutoSize = true;
            this.tableLayoutPanelTechnical.SetColumnSpan(labelTechnicalOverview, 3);
            labelTechnicalOverview.Dock = DockStyle.Fill;
            labelTechnicalOverview.ImeMode = ImeMode.NoControl;
            labelTechnicalOverview.Location = new Point(43, 4);
            labelTechnicalOverview.Margin = new Padding(3, 4, 3, 0);
            labelTechnicalOverview.Name = "label8";
            labelTechnicalOverview.Size = new Size(368, 16);
            labelTechnicalOverview.TabIndex = 2;
            labelTechnicalOverview.Text = "Overview";
            // 
            // labelDownloadSettings
            // 
            this.labelDownloadSettings.AutoSize = true;
            this.tableLayoutPanelSchedule.SetColumnSpan(this.labelDownloadSettings, 3);
            this.labelDownloadSettings.Location = new Point(3, 87);
            this.labelDownloadSettings.Margin = new Padding(3, 6, 3, 0);
            this.labelDownloadSettings.Name = "labelDownloadSettings";
            this.labelDownloadSettings.Size = new Size(97, 13);
            this.labelDownloadSettings.TabIndex = 6;
            this.labelDownloadSettings.Text = "Download settings:";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(267, 788);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(348, 788);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanelSchedule
            // 
            this.tableLayoutPanelSchedule.ColumnCount = 3;
            this.tableLayoutPanelSchedule.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelSchedule.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelSchedule.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelSchedule.Controls.Add(this.tableLayoutPanelTechnical, 0, 6);
            this.tableLayoutPanelSchedule.Controls.Add(this.tableLayoutPanelMonthly, 0, 14);
            this.tableLayoutPanelSchedule.Controls.Add(this.tableLayoutPanelWeekly, 0, 13);
            this.tableLayoutPanelSchedule.Controls.Add(this.tableLayoutPanelDaily, 0, 12);
            this.tableLayoutPanelSchedule.Controls.Add(tableLayoutPanelOccurs, 1, 9);
            this.tableLayoutPanelSchedule.Controls.Add(this.tableLayoutPanelVU, 0, 5);
            this.tableLayoutPanelSchedule.Controls.Add(this.labelRegistration, 0, 0);
            this.tableLayoutPanelSchedule.Controls.Add(this.comboBoxRegistration, 1, 0);
            this.tableLayoutPanelSchedule.Controls.Add(this.labelEmployee, 0, 1);
            this.tableLayoutPanelSchedule.Controls.Add(this.comboBoxEmployee, 1, 1);
            this.tableLayoutPanelSchedule.Controls.Add(this.labelDownloadType, 0, 2);
            this.tableLayoutPanelSchedule.Controls.Add(this.tableLayoutPanelDownloadType, 1, 2);
            this.tableLayoutPanelSchedule.Controls.Add(this.labelDownloadSettings, 0, 4);
            this.tableLayoutPanelSchedule.Controls.Add(this.datePickerStart, 1, 8);
            this.tableLayoutPanelSchedule.Controls.Add(this.labelOccurs, 0, 9);
            this.tableLayoutPanelSchedule.Controls.Add(this.labelFrequencySettings, 0, 11);
            this.tableLayoutPanelSchedule.Controls.Add(this.labelStartDate, 0, 8);
            this.tableLayoutPanelSchedule.Dock = DockStyle.Top;
            this.tableLayoutPanelSchedule.Location = new Point(12, 12);
            this.tableLayoutPanelSchedule.Name = "tableLayoutPanelSchedule";
            this.tableLayoutPanelSchedule.RowCount = 17;
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle(SizeType.Absolute, 6F));
            this.tableLayoutPanelSchedule.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelSchedule.Size = new Size(414, 770);
            this.tableLayoutPanelSchedule.TabIndex = 0;
            this.tableLayoutPanelSchedule.CellPaint += new TableLayoutCellPaintEventHandler(this.tableLayoutPanelSchedule_CellPaint);
            // 
            // tableLayoutPanelTechnical
            // 
            this.tableLayoutPanelTechnical.BackColor = Color.Transparent;
            this.tableLayoutPanelTechnical.ColumnCount = 5;
            this.tableLayoutPanelSchedule.SetColumnSpan(this.tableLayoutPanelTechnical, 3);
            this.tableLayoutPanelTechnical.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanelTechnical.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanelTechnical.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 64F));
            this.tableLayoutPanelTechnical.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            this.tableLayoutPanelTechnical.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelTechnical.Controls.Add(this.checkBoxTREP2, 1, 1);
            this.tableLayoutPanelTechnical.Controls.Add(this.checkBoxTech01, 1, 0);
            this.tableLayoutPanelTechnical.Controls.Add(labelTechnicalOverview, 2, 0);
            this.tableLayoutPanelTechnical.Controls.Add(this.checkBoxTREP3, 1, 2);
            this.tableLayoutPanelTechnical.Controls.Add(this.checkBoxTREP4, 1, 3);
            this.tableLayoutPanelTechnical.Controls.Add(this.checkBoxTREP5, 1, 4);
            this.tableLayoutPanelTechnical.Controls.Add(this.numericTREP2, 3, 1);
            this.tableLayoutPanelTechnical.Controls.Add(this.numericTREP3, 3, 2);
            this.tableLayoutPanelTechnical.Controls.Add(this.numericTREP4, 3, 3);
            this.tableLayoutPanelTechnical.Controls.Add(this.numericTREP5, 3, 4);
            this.tableLayoutPanelTechnical.Dock = DockStyle.Fill;
            this.tableLayoutPanelTechnical.Location = new Point(0, 320);
            this.tableLayoutPanelTechnical.Margin = new Padding(0);
            this.tableLayoutPanelTechnical.Name = "tableLayoutPanelTechnical";
            this.tableLayoutPanelTechnical.RowCount = 6;
            this.tableLayoutPanelTechnical.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelTechnical.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelTechnical.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelTechnical.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelTechnical.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelTechnical.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelTechnical.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanelTechnical.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanelTechnical.Size = new Size(414, 116);
            this.tableLayoutPanelTechnical.TabIndex = 17;
            this.tableLayoutPanelTechnical.Visible = false;
            // 
            // checkBoxTREP2
            // 
            this.checkBoxTREP2.AutoSize = true;
            this.tableLayoutPanelTechnical.SetColumnSpan(this.checkBoxTREP2, 2);
            this.checkBoxTREP2.Dock = DockStyle.Fill;
            this.checkBoxTREP2.ImeMode = ImeMode.NoControl;
            this.checkBoxTREP2.Location = new Point(23, 24);
            this.checkBoxTREP2.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTREP2.Name = "checkBoxTREP2";
            this.checkBoxTREP2.Size = new Size(78, 17);
            this.checkBoxTREP2.TabIndex = 7;
            this.checkBoxTREP2.Text = "TREP";
            this.checkBoxTREP2.TextAlign = ContentAlignment.MiddleCenter;
            this.checkBoxTREP2.UseVisualStyleBackColor = true;
            this.checkBoxTREP2.CheckedChanged += new System.EventHandler(this.checkBoxTREP_CheckedChanged);
            // 
            // checkBoxTech01
            // 
            this.checkBoxTech01.AutoSize = true;
            this.checkBoxTech01.Checked = true;
            this.checkBoxTech01.CheckState = CheckState.Checked;
            this.checkBoxTech01.Dock = DockStyle.Fill;
            this.checkBoxTech01.Enabled = false;
            this.checkBoxTech01.ImeMode = ImeMode.NoControl;
            this.checkBoxTech01.Location = new Point(23, 4);
            this.checkBoxTech01.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTech01.Name = "checkBoxTech01";
            this.checkBoxTech01.Size = new Size(14, 14);
            this.checkBoxTech01.TabIndex = 0;
            this.checkBoxTech01.TextAlign = ContentAlignment.MiddleCenter;
            this.checkBoxTech01.UseVisualStyleBackColor = true;
            // 
            // checkBoxTREP3
            // 
            this.checkBoxTREP3.AutoSize = true;
            this.tableLayoutPanelTechnical.SetColumnSpan(this.checkBoxTREP3, 2);
            this.checkBoxTREP3.Dock = DockStyle.Fill;
            this.checkBoxTREP3.Enabled = false;
            this.checkBoxTREP3.ImeMode = ImeMode.NoControl;
            this.checkBoxTREP3.Location = new Point(23, 47);
            this.checkBoxTREP3.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTREP3.Name = "checkBoxTREP3";
            this.checkBoxTREP3.Size = new Size(78, 17);
            this.checkBoxTREP3.TabIndex = 9;
            this.checkBoxTREP3.Text = "TREP";
            this.checkBoxTREP3.TextAlign = ContentAlignment.MiddleCenter;
            this.checkBoxTREP3.UseVisualStyleBackColor = true;
            this.checkBoxTREP3.CheckedChanged += new System.EventHandler(this.checkBoxTREP_CheckedChanged);
            // 
            // checkBoxTREP4
            // 
            this.checkBoxTREP4.AutoSize = true;
            this.tableLayoutPanelTechnical.SetColumnSpan(this.checkBoxTREP4, 2);
            this.checkBoxTREP4.Dock = DockStyle.Fill;
            this.checkBoxTREP4.Enabled = false;
            this.checkBoxTREP4.ImeMode = ImeMode.NoControl;
            this.checkBoxTREP4.Location = new Point(23, 70);
            this.checkBoxTREP4.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTREP4.Name = "checkBoxTREP4";
            this.checkBoxTREP4.Size = new Size(78, 17);
            this.checkBoxTREP4.TabIndex = 11;
            this.checkBoxTREP4.Text = "TREP";
            this.checkBoxTREP4.TextAlign = ContentAlignment.MiddleCenter;
            this.checkBoxTREP4.UseVisualStyleBackColor = true;
            this.checkBoxTREP4.CheckedChanged += new System.EventHandler(this.checkBoxTREP_CheckedChanged);
            // 
            // checkBoxTREP5
            // 
            this.checkBoxTREP5.AutoSize = true;
            this.tableLayoutPanelTechnical.SetColumnSpan(this.checkBoxTREP5, 2);
            this.checkBoxTREP5.Dock = DockStyle.Fill;
            this.checkBoxTREP5.Enabled = false;
            this.checkBoxTREP5.ImeMode = ImeMode.NoControl;
            this.checkBoxTREP5.Location = new Point(23, 93);
            this.checkBoxTREP5.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTREP5.Name = "checkBoxTREP5";
            this.checkBoxTREP5.Size = new Size(78, 17);
            this.checkBoxTREP5.TabIndex = 13;
            this.checkBoxTREP5.Text = "TREP";
            this.checkBoxTREP5.TextAlign = ContentAlignment.MiddleCenter;
            this.checkBoxTREP5.UseVisualStyleBackColor = true;
            this.checkBoxTREP5.CheckedChanged += new System.EventHandler(this.checkBoxTREP_CheckedChanged);
            // 
            // numericTREP2
            // 
            this.numericTREP2.Enabled = false;
            this.numericTREP2.Hexadecimal = true;
            this.numericTREP2.Location = new Point(107, 22);
            this.numericTREP2.Margin = new Padding(3, 2, 3, 0);
            this.numericTREP2.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericTREP2.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
            this.numericTREP2.Name = "numericTREP2";
            this.numericTREP2.Size = new Size(44, 20);
            this.numericTREP2.TabIndex = 8;
            this.numericTREP2.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // numericTREP3
            // 
            this.numericTREP3.Enabled = false;
            this.numericTREP3.Hexadecimal = true;
            this.numericTREP3.Location = new Point(107, 45);
            this.numericTREP3.Margin = new Padding(3, 2, 3, 0);
            this.numericTREP3.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericTREP3.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
            this.numericTREP3.Name = "numericTREP3";
            this.numericTREP3.Size = new Size(44, 20);
            this.numericTREP3.TabIndex = 10;
            this.numericTREP3.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // numericTREP4
            // 
            this.numericTREP4.Enabled = false;
            this.numericTREP4.Hexadecimal = true;
            this.numericTREP4.Location = new Point(107, 68);
            this.numericTREP4.Margin = new Padding(3, 2, 3, 0);
            this.numericTREP4.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericTREP4.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
            this.numericTREP4.Name = "numericTREP4";
            this.numericTREP4.Size = new Size(44, 20);
            this.numericTREP4.TabIndex = 12;
            this.numericTREP4.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // numericTREP5
            // 
            this.numericTREP5.Enabled = false;
            this.numericTREP5.Hexadecimal = true;
            this.numericTREP5.Location = new Point(107, 91);
            this.numericTREP5.Margin = new Padding(3, 2, 3, 0);
            this.numericTREP5.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericTREP5.Minimum = new decimal(new int[] { 3, 0, 0, 0 });
            this.numericTREP5.Name = "numericTREP5";
            this.numericTREP5.Size = new Size(44, 20);
            this.numericTREP5.TabIndex = 14;
            this.numericTREP5.Value = new decimal(new int[] { 3, 0, 0, 0 });
            // 
            // tableLayoutPanelMonthly
            // 
            this.tableLayoutPanelMonthly.ColumnCount = 9;
            this.tableLayoutPanelSchedule.SetColumnSpan(this.tableLayoutPanelMonthly, 3);
            this.tableLayoutPanelMonthly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMonthly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMonthly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMonthly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMonthly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMonthly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMonthly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMonthly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelMonthly.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 84F));
            this.tableLayoutPanelMonthly.Controls.Add(labelMonthlyDayMonths, 8, 1);
            this.tableLayoutPanelMonthly.Controls.Add(this.numericMonthlyDayInterval, 7, 1);
            this.tableLayoutPanelMonthly.Controls.Add(this.radioMonthDate, 0, 0);
            this.tableLayoutPanelMonthly.Controls.Add(this.radioMonthDay, 0, 1);
            this.tableLayoutPanelMonthly.Controls.Add(labelMonthlyOnDay, 1, 0);
            this.tableLayoutPanelMonthly.Controls.Add(labelMonthlyThe, 1, 1);
            this.tableLayoutPanelMonthly.Controls.Add(this.comboBoxMonthRelative, 2, 1);
            this.tableLayoutPanelMonthly.Controls.Add(this.comboBoxMonthDate, 3, 0);
            this.tableLayoutPanelMonthly.Controls.Add(labelMonthlyDateOfEvery, 4, 0);
            this.tableLayoutPanelMonthly.Controls.Add(this.comboBoxMonthDay, 4, 1);
            this.tableLayoutPanelMonthly.Controls.Add(this.numericMonthlyDateInterval, 5, 0);
            this.tableLayoutPanelMonthly.Controls.Add(labelMonthlyDateMonths, 6, 0);
            this.tableLayoutPanelMonthly.Controls.Add(labelMonthlyDayOfEvery, 6, 1);
            this.tableLayoutPanelMonthly.Dock = DockStyle.Fill;
            this.tableLayoutPanelMonthly.Location = new Point(0, 566);
            this.tableLayoutPanelMonthly.Margin = new Padding(0);
            this.tableLayoutPanelMonthly.Name = "tableLayoutPanelMonthly";
            this.tableLayoutPanelMonthly.RowCount = 2;
            this.tableLayoutPanelMonthly.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMonthly.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelMonthly.Size = new Size(414, 55);
            this.tableLayoutPanelMonthly.TabIndex = 16;
            this.tableLayoutPanelMonthly.Visible = false;
            // 
            // numericMonthlyDayInterval
            // 
            this.numericMonthlyDayInterval.Location = new Point(283, 31);
            this.numericMonthlyDayInterval.Margin = new Padding(3, 4, 3, 3);
            this.numericMonthlyDayInterval.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericMonthlyDayInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericMonthlyDayInterval.Name = "numericMonthlyDayInterval";
            this.numericMonthlyDayInterval.Size = new Size(44, 20);
            this.numericMonthlyDayInterval.TabIndex = 11;
            this.numericMonthlyDayInterval.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // radioMonthDate
            // 
            this.radioMonthDate.AutoSize = true;
            this.radioMonthDate.Checked = true;
            this.radioMonthDate.ImeMode = ImeMode.NoControl;
            this.radioMonthDate.Location = new Point(3, 5);
            this.radioMonthDate.Margin = new Padding(3, 5, 3, 3);
            this.radioMonthDate.Name = "radioMonthDate";
            this.radioMonthDate.Size = new Size(14, 13);
            this.radioMonthDate.TabIndex = 0;
            this.radioMonthDate.TabStop = true;
            this.radioMonthDate.UseVisualStyleBackColor = true;
            this.radioMonthDate.CheckedChanged += new System.EventHandler(this.radioMonth_CheckedChanged);
            // 
            // radioMonthDay
            // 
            this.radioMonthDay.AutoSize = true;
            this.radioMonthDay.ImeMode = ImeMode.NoControl;
            this.radioMonthDay.Location = new Point(3, 32);
            this.radioMonthDay.Margin = new Padding(3, 5, 3, 3);
            this.radioMonthDay.Name = "radioMonthDay";
            this.radioMonthDay.Size = new Size(14, 13);
            this.radioMonthDay.TabIndex = 1;
            this.radioMonthDay.UseVisualStyleBackColor = true;
            this.radioMonthDay.CheckedChanged += new System.EventHandler(this.radioMonth_CheckedChanged);
            // 
            // comboBoxMonthRelative
            // 
            this.tableLayoutPanelMonthly.SetColumnSpan(this.comboBoxMonthRelative, 2);
            this.comboBoxMonthRelative.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxMonthRelative.FormattingEnabled = true;
            this.comboBoxMonthRelative.Location = new Point(55, 30);
            this.comboBoxMonthRelative.Name = "comboBoxMonthRelative";
            this.comboBoxMonthRelative.Size = new Size(68, 21);
            this.comboBoxMonthRelative.TabIndex = 8;
            // 
            // comboBoxMonthDate
            // 
            this.comboBoxMonthDate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxMonthDate.FormattingEnabled = true;
            this.comboBoxMonthDate.Location = new Point(73, 3);
            this.comboBoxMonthDate.MaxDropDownItems = 15;
            this.comboBoxMonthDate.Name = "comboBoxMonthDate";
            this.comboBoxMonthDate.Size = new Size(50, 21);
            this.comboBoxMonthDate.TabIndex = 3;
            // 
            // comboBoxMonthDay
            // 
            this.tableLayoutPanelMonthly.SetColumnSpan(this.comboBoxMonthDay, 2);
            this.comboBoxMonthDay.Dock = DockStyle.Fill;
            this.comboBoxMonthDay.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxMonthDay.FormattingEnabled = true;
            this.comboBoxMonthDay.Location = new Point(129, 30);
            this.comboBoxMonthDay.Name = "comboBoxMonthDay";
            this.comboBoxMonthDay.Size = new Size(95, 21);
            this.comboBoxMonthDay.TabIndex = 9;
            // 
            // numericMonthlyDateInterval
            // 
            this.numericMonthlyDateInterval.Location = new Point(180, 4);
            this.numericMonthlyDateInterval.Margin = new Padding(3, 4, 3, 3);
            this.numericMonthlyDateInterval.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericMonthlyDateInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericMonthlyDateInterval.Name = "numericMonthlyDateInterval";
            this.numericMonthlyDateInterval.Size = new Size(44, 20);
            this.numericMonthlyDateInterval.TabIndex = 5;
            this.numericMonthlyDateInterval.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // tableLayoutPanelWeekly
            // 
            this.tableLayoutPanelWeekly.ColumnCount = 4;
            this.tableLayoutPanelSchedule.SetColumnSpan(this.tableLayoutPanelWeekly, 3);
            this.tableLayoutPanelWeekly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelWeekly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelWeekly.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelWeekly.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelWeekly.Controls.Add(this.numericWeeklyInterval, 0, 0);
            this.tableLayoutPanelWeekly.Controls.Add(labelWeeklyRecurs, 0, 0);
            this.tableLayoutPanelWeekly.Controls.Add(labelWeeklyOn, 2, 0);
            this.tableLayoutPanelWeekly.Controls.Add(this.comboBoxWeekDay, 3, 0);
            this.tableLayoutPanelWeekly.Dock = DockStyle.Fill;
            this.tableLayoutPanelWeekly.Location = new Point(0, 540);
            this.tableLayoutPanelWeekly.Margin = new Padding(0);
            this.tableLayoutPanelWeekly.Name = "tableLayoutPanelWeekly";
            this.tableLayoutPanelWeekly.RowCount = 1;
            this.tableLayoutPanelWeekly.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelWeekly.Size = new Size(414, 26);
            this.tableLayoutPanelWeekly.TabIndex = 15;
            this.tableLayoutPanelWeekly.Visible = false;
            // 
            // numericWeeklyInterval
            // 
            this.numericWeeklyInterval.Location = new Point(82, 4);
            this.numericWeeklyInterval.Margin = new Padding(3, 4, 3, 3);
            this.numericWeeklyInterval.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericWeeklyInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericWeeklyInterval.Name = "numericWeeklyInterval";
            this.numericWeeklyInterval.Size = new Size(60, 20);
            this.numericWeeklyInterval.TabIndex = 1;
            this.numericWeeklyInterval.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // comboBoxWeekDay
            // 
            this.comboBoxWeekDay.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWeekDay.FormattingEnabled = true;
            this.comboBoxWeekDay.Location = new Point(213, 3);
            this.comboBoxWeekDay.Name = "comboBoxWeekDay";
            this.comboBoxWeekDay.Size = new Size(95, 21);
            this.comboBoxWeekDay.TabIndex = 3;
            // 
            // tableLayoutPanelDaily
            // 
            this.tableLayoutPanelDaily.ColumnCount = 3;
            this.tableLayoutPanelSchedule.SetColumnSpan(this.tableLayoutPanelDaily, 3);
            this.tableLayoutPanelDaily.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelDaily.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelDaily.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelDaily.Controls.Add(labelDailyDays, 2, 0);
            this.tableLayoutPanelDaily.Controls.Add(this.numericDailyInterval, 1, 0);
            this.tableLayoutPanelDaily.Controls.Add(labelDailyRecurs, 0, 0);
            this.tableLayoutPanelDaily.Dock = DockStyle.Fill;
            this.tableLayoutPanelDaily.Location = new Point(0, 514);
            this.tableLayoutPanelDaily.Margin = new Padding(0);
            this.tableLayoutPanelDaily.Name = "tableLayoutPanelDaily";
            this.tableLayoutPanelDaily.RowCount = 1;
            this.tableLayoutPanelDaily.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelDaily.Size = new Size(414, 26);
            this.tableLayoutPanelDaily.TabIndex = 14;
            // 
            // numericDailyInterval
            // 
            this.numericDailyInterval.Location = new Point(82, 3);
            this.numericDailyInterval.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericDailyInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericDailyInterval.Name = "numericDailyInterval";
            this.numericDailyInterval.Size = new Size(60, 20);
            this.numericDailyInterval.TabIndex = 1;
            this.numericDailyInterval.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // tableLayoutPanelVU
            // 
            this.tableLayoutPanelVU.BackColor = Color.Transparent;
            this.tableLayoutPanelVU.ColumnCount = 3;
            this.tableLayoutPanelSchedule.SetColumnSpan(this.tableLayoutPanelVU, 3);
            this.tableLayoutPanelVU.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanelVU.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanelVU.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelVU.Controls.Add(this.labelTREP05, 2, 5);
            this.tableLayoutPanelVU.Controls.Add(this.labelTREP04, 2, 4);
            this.tableLayoutPanelVU.Controls.Add(this.labelTREP03, 2, 3);
            this.tableLayoutPanelVU.Controls.Add(this.labelTREP02, 2, 1);
            this.tableLayoutPanelVU.Controls.Add(this.checkBoxTREP02, 1, 1);
            this.tableLayoutPanelVU.Controls.Add(this.checkBoxTREP01, 1, 0);
            this.tableLayoutPanelVU.Controls.Add(this.labelTREP01, 2, 0);
            this.tableLayoutPanelVU.Controls.Add(this.checkBoxTREP03, 1, 3);
            this.tableLayoutPanelVU.Controls.Add(this.checkBoxTREP04, 1, 4);
            this.tableLayoutPanelVU.Controls.Add(this.checkBoxTREP05, 1, 5);
            this.tableLayoutPanelVU.Controls.Add(tableLayoutPanelActivities, 2, 2);
            this.tableLayoutPanelVU.Dock = DockStyle.Fill;
            this.tableLayoutPanelVU.Location = new Point(0, 100);
            this.tableLayoutPanelVU.Margin = new Padding(0);
            this.tableLayoutPanelVU.Name = "tableLayoutPanelVU";
            this.tableLayoutPanelVU.RowCount = 9;
            this.tableLayoutPanelVU.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelVU.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelVU.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelVU.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelVU.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelVU.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelVU.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelVU.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelVU.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelVU.Size = new Size(414, 220);
            this.tableLayoutPanelVU.TabIndex = 8;
            // 
            // labelTREP05
            // 
            this.labelTREP05.AutoSize = true;
            this.labelTREP05.Dock = DockStyle.Fill;
            this.labelTREP05.ImeMode = ImeMode.NoControl;
            this.labelTREP05.Location = new Point(43, 197);
            this.labelTREP05.Name = "labelTREP05";
            this.labelTREP05.Size = new Size(368, 20);
            this.labelTREP05.TabIndex = 10;
            this.labelTREP05.Text = "Technical Data";
            this.labelTREP05.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelTREP04
            // 
            this.labelTREP04.AutoSize = true;
            this.labelTREP04.Dock = DockStyle.Fill;
            this.labelTREP04.ImeMode = ImeMode.NoControl;
            this.labelTREP04.Location = new Point(43, 177);
            this.labelTREP04.Name = "labelTREP04";
            this.labelTREP04.Size = new Size(368, 20);
            this.labelTREP04.TabIndex = 8;
            this.labelTREP04.Text = "Detailed Speed";
            this.labelTREP04.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelTREP03
            // 
            this.labelTREP03.AutoSize = true;
            this.labelTREP03.Dock = DockStyle.Fill;
            this.labelTREP03.ImeMode = ImeMode.NoControl;
            this.labelTREP03.Location = new Point(43, 157);
            this.labelTREP03.Name = "labelTREP03";
            this.labelTREP03.Size = new Size(368, 20);
            this.labelTREP03.TabIndex = 6;
            this.labelTREP03.Text = "Events and Faults";
            this.labelTREP03.TextAlign = ContentAlignment.MiddleLeft;
            this.labelTREP03.UseMnemonic = false;
            // 
            // labelTREP02
            // 
            this.labelTREP02.AutoSize = true;
            this.labelTREP02.Dock = DockStyle.Fill;
            this.labelTREP02.ImeMode = ImeMode.NoControl;
            this.labelTREP02.Location = new Point(43, 20);
            this.labelTREP02.Name = "labelTREP02";
            this.labelTREP02.Size = new Size(368, 20);
            this.labelTREP02.TabIndex = 3;
            this.labelTREP02.Text = "Activities";
            this.labelTREP02.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // checkBoxTREP02
            // 
            this.checkBoxTREP02.AutoSize = true;
            this.checkBoxTREP02.Dock = DockStyle.Fill;
            this.checkBoxTREP02.ImeMode = ImeMode.NoControl;
            this.checkBoxTREP02.Location = new Point(23, 24);
            this.checkBoxTREP02.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTREP02.Name = "checkBoxTREP02";
            this.checkBoxTREP02.Size = new Size(14, 14);
            this.checkBoxTREP02.TabIndex = 2;
            this.checkBoxTREP02.UseVisualStyleBackColor = true;
            this.checkBoxTREP02.CheckedChanged += new System.EventHandler(this.checkBoxTREP02_CheckedChanged);
            // 
            // checkBoxTREP01
            // 
            this.checkBoxTREP01.AutoSize = true;
            this.checkBoxTREP01.Checked = true;
            this.checkBoxTREP01.CheckState = CheckState.Checked;
            this.checkBoxTREP01.Dock = DockStyle.Fill;
            this.checkBoxTREP01.Enabled = false;
            this.checkBoxTREP01.ImeMode = ImeMode.NoControl;
            this.checkBoxTREP01.Location = new Point(23, 4);
            this.checkBoxTREP01.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTREP01.Name = "checkBoxTREP01";
            this.checkBoxTREP01.Size = new Size(14, 14);
            this.checkBoxTREP01.TabIndex = 0;
            this.checkBoxTREP01.UseVisualStyleBackColor = true;
            // 
            // labelTREP01
            // 
            this.labelTREP01.AutoSize = true;
            this.labelTREP01.Dock = DockStyle.Fill;
            this.labelTREP01.ImeMode = ImeMode.NoControl;
            this.labelTREP01.Location = new Point(43, 0);
            this.labelTREP01.Name = "labelTREP01";
            this.labelTREP01.Size = new Size(368, 20);
            this.labelTREP01.TabIndex = 1;
            this.labelTREP01.Text = "Overview";
            this.labelTREP01.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // checkBoxTREP03
            // 
            this.checkBoxTREP03.AutoSize = true;
            this.checkBoxTREP03.Dock = DockStyle.Fill;
            this.checkBoxTREP03.ImeMode = ImeMode.NoControl;
            this.checkBoxTREP03.Location = new Point(23, 161);
            this.checkBoxTREP03.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTREP03.Name = "checkBoxTREP03";
            this.checkBoxTREP03.Size = new Size(14, 14);
            this.checkBoxTREP03.TabIndex = 5;
            this.checkBoxTREP03.UseVisualStyleBackColor = true;
            // 
            // checkBoxTREP04
            // 
            this.checkBoxTREP04.AutoSize = true;
            this.checkBoxTREP04.Dock = DockStyle.Fill;
            this.checkBoxTREP04.ImeMode = ImeMode.NoControl;
            this.checkBoxTREP04.Location = new Point(23, 181);
            this.checkBoxTREP04.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTREP04.Name = "checkBoxTREP04";
            this.checkBoxTREP04.Size = new Size(14, 14);
            this.checkBoxTREP04.TabIndex = 7;
            this.checkBoxTREP04.UseVisualStyleBackColor = true;
            // 
            // checkBoxTREP05
            // 
            this.checkBoxTREP05.AutoSize = true;
            this.checkBoxTREP05.Dock = DockStyle.Fill;
            this.checkBoxTREP05.ImeMode = ImeMode.NoControl;
            this.checkBoxTREP05.Location = new Point(23, 201);
            this.checkBoxTREP05.Margin = new Padding(3, 4, 3, 2);
            this.checkBoxTREP05.Name = "checkBoxTREP05";
            this.checkBoxTREP05.Size = new Size(14, 14);
            this.checkBoxTREP05.TabIndex = 9;
            this.checkBoxTREP05.UseVisualStyleBackColor = true;
            // 
            // labelRegistration
            // 
            this.labelRegistration.AutoSize = true;
            this.labelRegistration.Location = new Point(3, 6);
            this.labelRegistration.Margin = new Padding(3, 6, 3, 0);
            this.labelRegistration.Name = "labelRegistration";
            this.labelRegistration.Size = new Size(66, 13);
            this.labelRegistration.TabIndex = 0;
            this.labelRegistration.Text = "Registration:";
            // 
            // comboBoxRegistration
            // 
            this.comboBoxRegistration.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxRegistration.FormattingEnabled = true;
            this.comboBoxRegistration.Location = new Point(75, 3);
            this.comboBoxRegistration.Name = "comboBoxRegistration";
            this.comboBoxRegistration.Size = new Size(121, 21);
            this.comboBoxRegistration.TabIndex = 1;
            // 
            // labelEmployee
            // 
            this.labelEmployee.AutoSize = true;
            this.labelEmployee.Location = new Point(3, 33);
            this.labelEmployee.Margin = new Padding(3, 6, 3, 0);
            this.labelEmployee.Name = "labelEmployee";
            this.labelEmployee.Size = new Size(56, 13);
            this.labelEmployee.TabIndex = 2;
            this.labelEmployee.Text = "Employee:";
            // 
            // comboBoxEmployee
            // 
            this.tableLayoutPanelSchedule.SetColumnSpan(this.comboBoxEmployee, 2);
            this.comboBoxEmployee.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxEmployee.FormattingEnabled = true;
            this.comboBoxEmployee.Location = new Point(75, 30);
            this.comboBoxEmployee.Name = "comboBoxEmployee";
            this.comboBoxEmployee.Size = new Size(290, 21);
            this.comboBoxEmployee.TabIndex = 3;
            // 
            // labelDownloadType
            // 
            this.labelDownloadType.AutoSize = true;
            this.labelDownloadType.Location = new Point(3, 60);
            this.labelDownloadType.Margin = new Padding(3, 6, 3, 0);
            this.labelDownloadType.Name = "labelDownloadType";
            this.labelDownloadType.Size = new Size(58, 13);
            this.labelDownloadType.TabIndex = 4;
            this.labelDownloadType.Text = "Download:";
            // 
            // tableLayoutPanelDownloadType
            // 
            this.tableLayoutPanelDownloadType.ColumnCount = 2;
            this.tableLayoutPanelSchedule.SetColumnSpan(this.tableLayoutPanelDownloadType, 2);
            this.tableLayoutPanelDownloadType.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanelDownloadType.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanelDownloadType.Controls.Add(this.radioDownloadTypeVU, 0, 0);
            this.tableLayoutPanelDownloadType.Controls.Add(this.radioDownloadTypeTechnical, 1, 0);
            this.tableLayoutPanelDownloadType.Dock = DockStyle.Fill;
            this.tableLayoutPanelDownloadType.Location = new Point(72, 54);
            this.tableLayoutPanelDownloadType.Margin = new Padding(0);
            this.tableLayoutPanelDownloadType.Name = "tableLayoutPanelDownloadType";
            this.tableLayoutPanelDownloadType.RowCount = 1;
            this.tableLayoutPanelDownloadType.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelDownloadType.Size = new Size(342, 22);
            this.tableLayoutPanelDownloadType.TabIndex = 5;
            // 
            // radioDownloadTypeVU
            // 
            this.radioDownloadTypeVU.AutoSize = true;
            this.radioDownloadTypeVU.Checked = true;
            this.radioDownloadTypeVU.Location = new Point(3, 3);
            this.radioDownloadTypeVU.Name = "radioDownloadTypeVU";
            this.radioDownloadTypeVU.Size = new Size(82, 17);
            this.radioDownloadTypeVU.TabIndex = 0;
            this.radioDownloadTypeVU.TabStop = true;
            this.radioDownloadTypeVU.Text = "Vehicle Unit";
            this.radioDownloadTypeVU.UseVisualStyleBackColor = true;
            this.radioDownloadTypeVU.CheckedChanged += new System.EventHandler(this.radioDownloadType_CheckedChanged);
            // 
            // radioDownloadTypeTechnical
            // 
            this.radioDownloadTypeTechnical.AutoSize = true;
            this.radioDownloadTypeTechnical.Location = new Point(91, 3);
            this.radioDownloadTypeTechnical.Name = "radioDownloadTypeTechnical";
            this.radioDownloadTypeTechnical.Size = new Size(60, 17);
            this.radioDownloadTypeTechnical.TabIndex = 1;
            this.radioDownloadTypeTechnical.TabStop = true;
            this.radioDownloadTypeTechnical.Text = "Special";
            this.radioDownloadTypeTechnical.UseVisualStyleBackColor = true;
            this.radioDownloadTypeTechnical.CheckedChanged += new System.EventHandler(this.radioDownloadType_CheckedChanged);
            // 
            // datePickerStart
            // 
            this.datePickerStart.Dock = DockStyle.Fill;
            this.datePickerStart.Format = DateTimePickerFormat.Short;
            this.datePickerStart.Location = new Point(75, 444);
            this.datePickerStart.Name = "datePickerStart";
            this.datePickerStart.Size = new Size(121, 20);
            this.datePickerStart.TabIndex = 10;
            // 
            // labelOccurs
            // 
            this.labelOccurs.AutoSize = true;
            this.labelOccurs.Location = new Point(3, 473);
            this.labelOccurs.Margin = new Padding(3, 6, 3, 0);
            this.labelOccurs.Name = "labelOccurs";
            this.labelOccurs.Size = new Size(44, 13);
            this.labelOccurs.TabIndex = 11;
            this.labelOccurs.Text = "Occurs:";
            // 
            // labelFrequencySettings
            // 
            this.labelFrequencySettings.AutoSize = true;
            this.tableLayoutPanelSchedule.SetColumnSpan(this.labelFrequencySettings, 3);
            this.labelFrequencySettings.Location = new Point(3, 501);
            this.labelFrequencySettings.Margin = new Padding(3, 6, 3, 0);
            this.labelFrequencySettings.Name = "labelFrequencySettings";
            this.labelFrequencySettings.Size = new Size(99, 13);
            this.labelFrequencySettings.TabIndex = 13;
            this.labelFrequencySettings.Text = "Frequency settings:";
            // 
            // labelStartDate
            // 
            this.labelStartDate.AutoSize = true;
            this.labelStartDate.Location = new Point(3, 447);
            this.labelStartDate.Margin = new Padding(3, 6, 3, 0);
            this.labelStartDate.Name = "labelStartDate";
            this.labelStartDate.Size = new Size(56, 13);
            this.labelStartDate.TabIndex = 9;
            this.labelStartDate.Text = "Start date:";
            // 
            // textBoxTarget
            // 
            this.textBoxTarget.Location = new Point(12, 789);
            this.textBoxTarget.Name = "textBoxTarget";
            this.textBoxTarget.ReadOnly = true;
            this.textBoxTarget.Size = new Size(121, 20);
            this.textBoxTarget.TabIndex = 0;
            this.textBoxTarget.Visible = false;
            // 
            // EditScheduleDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(438, 826);
            this.Controls.Add(this.textBoxTarget);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tableLayoutPanelSchedule);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditScheduleDialog";
            this.Padding = new Padding(12);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "EditScheduleDialog";
            tableLayoutPanelActivities.ResumeLayout(false);
            tableLayoutPanelActivities.PerformLayout();
            tableLayoutPanelActivitiesLast.ResumeLayout(false);
            tableLayoutPanelActivitiesLast.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericDaysActivities)).EndInit();
            tableLayoutPanelActivitiesRange.ResumeLayout(false);
            tableLayoutPanelActivitiesRange.PerformLayout();
            tableLayoutPanelOccurs.ResumeLayout(false);
            tableLayoutPanelOccurs.PerformLayout();
            this.tableLayoutPanelSchedule.ResumeLayout(false);
            this.tableLayoutPanelSchedule.PerformLayout();
            this.tableLayoutPanelTechnical.ResumeLayout(false);
            this.tableLayoutPanelTechnical.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericTREP2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericTREP3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericTREP4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericTREP5)).EndInit();
            this.tableLayoutPanelMonthly.ResumeLayout(false);
            this.tableLayoutPanelMonthly.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericMonthlyDayInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericMonthlyDateInterval)).EndInit();
            this.tableLayoutPanelWeekly.ResumeLayout(false);
            this.tableLayoutPanelWeekly.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericWeeklyInterval)).EndInit();
            this.tableLayoutPanelDaily.ResumeLayout(false);
            this.tableLayoutPanelDaily.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericDailyInterval)).EndInit();
            this.tableLayoutPanelVU.ResumeLayout(false);
            this.tableLayoutPanelVU.PerformLayout();
            this.tableLayoutPanelDownloadType.ResumeLayout(false);
            this.tableLayoutPanelDownloadType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Button buttonOK;
        private Button buttonCancel;
        private TableLayoutPanel tableLayoutPanelSchedule;
        private Label labelRegistration;
        private ComboBox comboBoxRegistration;
        private Label labelEmployee;
        private ComboBox comboBoxEmployee;
        private Label labelDownloadType;
        private TableLayoutPanel tableLayoutPanelDownloadType;
        private RadioButton radioDownloadTypeVU;
        private RadioButton radioDownloadTypeTechnical;
        private TableLayoutPanel tableLayoutPanelVU;
        private Label labelTREP05;
        private Label labelTREP04;
        private Label labelTREP03;
        private Label labelTREP02;
        private CheckBox checkBoxTREP02;
        private CheckBox checkBoxTREP01;
        private Label labelTREP01;
        private CheckBox checkBoxTREP03;
        private CheckBox checkBoxTREP04;
        private CheckBox checkBoxTREP05;
        private RadioButton radioActivitiesSince;
        private RadioButton radioActivitiesVULast;
        private RadioButton radioActivitiesRange;
        private RadioButton radioActivitiesLast;
        private RadioButton radioActivitiesAll;
        private NumericUpDown numericDaysActivities;
        private DateTimePicker datePickerDownloadRangeEnd;
        private DateTimePicker datePickerDownloadRangeStart;
        private Label labelStartDate;
        private DateTimePicker datePickerStart;
        private Label labelOccurs;
        private RadioButton radioOccursMonthly;
        private RadioButton radioOccursDaily;
        private RadioButton radioOccursWeekly;
        private RadioButton radioOccursOnce;
        private TableLayoutPanel tableLayoutPanelMonthly;
        private NumericUpDown numericMonthlyDayInterval;
        private RadioButton radioMonthDate;
        private RadioButton radioMonthDay;
        private ComboBox comboBoxMonthRelative;
        private ComboBox comboBoxMonthDate;
        private ComboBox comboBoxMonthDay;
        private NumericUpDown numericMonthlyDateInterval;
        private TableLayoutPanel tableLayoutPanelWeekly;
        private NumericUpDown numericWeeklyInterval;
        private ComboBox comboBoxWeekDay;
        private TableLayoutPanel tableLayoutPanelDaily;
        private NumericUpDown numericDailyInterval;
        private Label labelFrequencySettings;
        private Label labelDownloadSettings;
        private TextBox textBoxTarget;
        private CheckBox checkBoxTREP2;
        private CheckBox checkBoxTech01;
        private CheckBox checkBoxTREP3;
        private CheckBox checkBoxTREP4;
        private CheckBox checkBoxTREP5;
        private NumericUpDown numericTREP2;
        private NumericUpDown numericTREP3;
        private NumericUpDown numericTREP4;
        private NumericUpDown numericTREP5;
        private TableLayoutPanel tableLayoutPanelTechnical;
    }
}
