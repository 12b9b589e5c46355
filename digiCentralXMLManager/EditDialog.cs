/*
 * Edits one Device, Employee, Vehicle or CompanyCard in a dialog that shows only the table rows
 * used by that type. OnLoad takes the entry from BindingSource at Index, or builds a new
 * authorised company card when Index is -1. It then hides every row except the buttons, shows the
 * key row and fills in the rows for that type. buttonOK_Click copies the edited values back onto
 * the same object and calls its Save. Index and BindingSource must be set before the dialog loads,
 * because OnLoad reads both only once.
 */
using ObveRix.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace digiCentralXMLManager
{
    /// <summary>
    /// Edits the Device, Employee, Vehicle or Company Card at Index of the bound list; with no
    /// Index it creates a company card with the next key. OK writes the values back and saves the
    /// entry through its own Save, and the result is OK only once it is saved.
    /// </summary>
    public class EditDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private Label labelKey;
        private TextBox textBoxKey;
        private Label labelGroupName;
        private ComboBox comboBoxGroupName;
        private Label labelName;
        private TextBox textBoxName;
        private Label labelForename;
        private TextBox textBoxForename;
        private Label labelSurname;
        private TextBox textBoxSurname;
        private Label labelDrivingLicenceNumber;
        private TextBox textBoxDrivingLicenceNumber;
        private Label labelCompanyCard;
        private ComboBox comboBoxCompanyCard;
        private Label labelDescription;
        private TextBox textBoxDescription;
        private FlowLayoutPanel flowLayoutPanelButtons;
        private Button buttonOK;
        private Button buttonCancel;

        // The entry being edited
        private object item;

        /// <summary>
        /// -1 means a new company card is created; any other value is a position in BindingSource.
        /// </summary>
        public int Index { get; set; } = -1;

        /// <summary>
        /// When Index is -1, DataSource must be a CompanyCards collection, because OnLoad casts it
        /// to get the next key.
        /// </summary>
        public BindingSource BindingSource { get; set; }

        public EditDialog()
        {
            InitializeComponent();

            Icon = Properties.Resources.App;
            FontHelper.UseStandardFont(Controls);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // A new entry is only offered for company cards; it is authorised, as the service
            // uses only authorised cards
            if (Index == -1)
                item = new CompanyCard { Key = ((CompanyCards)BindingSource.DataSource).CreateKey(), Authorised = true };
            else
                item = BindingSource[Index];

            // Show the rows of this kind of entry only
            foreach (Control control in tableLayoutPanel.Controls)
                if (control != flowLayoutPanelButtons) control.Visible = false;
            // The key row is shown for every type, and the designer makes it read-only, so a key
            // is never edited here.
            ShowRow(labelKey, textBoxKey);

            if (item is Device)
            {
                Device device = (Device)item;
                Text = "Device";
                labelKey.Text = "Serial number:";
                textBoxKey.Text = device.SerialNumber;
                ShowGroupNames(device.GroupName);
            }
            else if (item is Employee)
            {
                Employee employee = (Employee)item;
                Text = "Employee";
                labelKey.Text = "Card number:";
                textBoxKey.Text = employee.CardNumber;
                ShowGroupNames(employee.GroupName);
                // ShowRow returns the field, so each row is shown and filled in one statement.
                ShowRow(labelName, textBoxName).Text = employee.Name;
                ShowRow(labelForename, textBoxForename).Text = employee.Forename;
                ShowRow(labelSurname, textBoxSurname).Text = employee.Surname;
                ShowRow(labelDrivingLicenceNumber, textBoxDrivingLicenceNumber).Text = employee.DrivingLicenceNumber;
            }
            else if (item is Vehicle)
            {
                Vehicle vehicle = (Vehicle)item;
                Text = "Vehicle";
                labelKey.Text = "Registration:";
                textBoxKey.Text = vehicle.Registration;
                ShowGroupNames(vehicle.GroupName);

                // The first choice is no company card
                List<CompanyCard> companyCards = new List<CompanyCard> { new CompanyCard { Key = string.Empty } };
                // The cards come from a new CompanyCards, not from BindingSource, and follow the
                // empty no-card entry.
                companyCards.AddRange(new CompanyCards());

                // A card the vehicle names but the store lacks stays its choice
                if (!string.IsNullOrEmpty(vehicle.CompanyCard) && !companyCards.Exists(card => card.Key == vehicle.CompanyCard))
                    companyCards.Add(new CompanyCard { Key = vehicle.CompanyCard });

                // The list binds by Key, so the SelectedValue assignment below picks a card by its
                // key, and the empty key stands for no card.
                comboBoxCompanyCard.DataSource = companyCards;
                comboBoxCompanyCard.DisplayMember = "DisplayText";
                comboBoxCompanyCard.ValueMember = "Key";
                ShowRow(labelCompanyCard, comboBoxCompanyCard);
                // A null card maps to the empty key, so the first entry is selected; a key the
                // store lacks was added above, so it still finds a match.
                comboBoxCompanyCard.SelectedValue = vehicle.CompanyCard ?? string.Empty;
            }
            else if (item is CompanyCard)
            {
                CompanyCard companyCard = (CompanyCard)item;
                Text = "Company card";
                labelKey.Text = "Key:";
                textBoxKey.Text = companyCard.Key;
                ShowRow(labelDescription, textBoxDescription).Text = companyCard.Description;
            }
        }

        /// <summary>
        /// Makes a label and its field visible and returns the field, so the caller can set its
        /// Text.
        /// </summary>
        private Control ShowRow(Label label, Control control)
        {
            label.Visible = true;
            control.Visible = true;
            return control;
        }

        /// <summary>
        /// Offers the group names in use by devices, and any other name typed in.
        /// </summary>
        private void ShowGroupNames(string groupName)
        {
            // Group names always come from all devices, whatever the entry's type; empty names are
            // skipped, and the designer sorts the list.
            foreach (string name in new Devices().GroupNames)
                if (!string.IsNullOrEmpty(name)) comboBoxGroupName.Items.Add(name);

            // Text is set rather than SelectedItem, so a group name that is not in the list still
            // shows and can be kept or typed over.
            ShowRow(labelGroupName, comboBoxGroupName).Text = groupName;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (item is Device)
                {
                    Device device = (Device)item;
                    // The typed text is saved as it is, so a name that is not in the list is
                    // accepted.
                    device.GroupName = comboBoxGroupName.Text;
                    device.Save();
                }
                else if (item is Employee)
                {
                    Employee employee = (Employee)item;
                    employee.GroupName = comboBoxGroupName.Text;
                    employee.Name = textBoxName.Text;
                    employee.Forename = textBoxForename.Text;
                    employee.Surname = textBoxSurname.Text;
                    employee.DrivingLicenceNumber = textBoxDrivingLicenceNumber.Text;
                    employee.Save();
                }
                else if (item is Vehicle)
                {
                    Vehicle vehicle = (Vehicle)item;
                    vehicle.GroupName = comboBoxGroupName.Text;
                    // The no-card entry saves an empty string, not null.
                    vehicle.CompanyCard = (string)comboBoxCompanyCard.SelectedValue;
                    vehicle.Save();
                }
                else if (item is CompanyCard)
                {
                    CompanyCard companyCard = (CompanyCard)item;
                    companyCard.Description = textBoxDescription.Text;
                    // For a new card this is its first save, with the key from CreateKey and the
                    // Authorised flag set in OnLoad.
                    companyCard.Save();
                }

                // Reached only when Save returned without throwing; setting it closes the modal
                // dialog.
                DialogResult = DialogResult.OK;
            }
            catch (Exception exception)
            {
                // The dialog stays open, so the values can be corrected or cancelled
                ExceptionHelper.ShowException(exception);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labelKey = new System.Windows.Forms.Label();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.labelGroupName = new System.Windows.Forms.Label();
            this.comboBoxGroupName = new System.Windows.Forms.ComboBox();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelForename = new System.Windows.Forms.Label();
            this.textBoxForename = new System.Windows.Forms.TextBox();
            this.labelSurname = new System.Windows.Forms.Label();
            this.textBoxSurname = new System.Windows.Forms.TextBox();
            this.labelDrivingLicenceNumber = new System.Windows.Forms.Label();
            this.textBoxDrivingLicenceNumber = new System.Windows.Forms.TextBox();
            this.labelCompanyCard = new System.Windows.Forms.Label();
            this.comboBoxCompanyCard = new System.Windows.Forms.ComboBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel.SuspendLayout();
            this.flowLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 240F));
            this.tableLayoutPanel.Controls.Add(this.labelKey, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.textBoxKey, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.labelGroupName, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.comboBoxGroupName, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.labelName, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.textBoxName, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.labelForename, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.textBoxForename, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.labelSurname, 0, 4);
            this.tableLayoutPanel.Controls.Add(this.textBoxSurname, 1, 4);
            this.tableLayoutPanel.Controls.Add(this.labelDrivingLicenceNumber, 0, 5);
            this.tableLayoutPanel.Controls.Add(this.textBoxDrivingLicenceNumber, 1, 5);
            this.tableLayoutPanel.Controls.Add(this.labelCompanyCard, 0, 6);
            this.tableLayoutPanel.Controls.Add(this.comboBoxCompanyCard, 1, 6);
            this.tableLayoutPanel.Controls.Add(this.labelDescription, 0, 7);
            this.tableLayoutPanel.Controls.Add(this.textBoxDescription, 1, 7);
            this.tableLayoutPanel.Controls.Add(this.flowLayoutPanelButtons, 0, 8);
            this.tableLayoutPanel.SetColumnSpan(this.flowLayoutPanelButtons, 2);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(6);
            this.tableLayoutPanel.RowCount = 9;
            for (int i = 0; i < 9; i++) this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // labels
            // 
            this.labelKey.Name = "labelKey";
            this.labelGroupName.Name = "labelGroupName";
            this.labelGroupName.Text = "Group:";
            this.labelName.Name = "labelName";
            this.labelName.Text = "Name:";
            this.labelForename.Name = "labelForename";
            this.labelForename.Text = "Forename:";
            this.labelSurname.Name = "labelSurname";
            this.labelSurname.Text = "Surname:";
            this.labelDrivingLicenceNumber.Name = "labelDrivingLicenceNumber";
            this.labelDrivingLicenceNumber.Text = "Driving licence number:";
            this.labelCompanyCard.Name = "labelCompanyCard";
            this.labelCompanyCard.Text = "Company card:";
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Text = "Description:";
            foreach (Label label in new Label[] { this.labelKey, this.labelGroupName, this.labelName, this.labelForename, this.labelSurname, this.labelDrivingLicenceNumber, this.labelCompanyCard, this.labelDescription })
            {
                label.Anchor = System.Windows.Forms.AnchorStyles.Left;
                label.AutoSize = true;
            }
            // 
            // fields
            // 
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.ReadOnly = true;
            this.comboBoxGroupName.Name = "comboBoxGroupName";
            this.comboBoxGroupName.Sorted = true;
            this.textBoxName.Name = "textBoxName";
            this.textBoxForename.Name = "textBoxForename";
            this.textBoxSurname.Name = "textBoxSurname";
            this.textBoxDrivingLicenceNumber.Name = "textBoxDrivingLicenceNumber";
            this.comboBoxCompanyCard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCompanyCard.Name = "comboBoxCompanyCard";
            this.textBoxDescription.Name = "textBoxDescription";
            foreach (Control field in new Control[] { this.textBoxKey, this.comboBoxGroupName, this.textBoxName, this.textBoxForename, this.textBoxSurname, this.textBoxDrivingLicenceNumber, this.comboBoxCompanyCard, this.textBoxDescription })
            {
                field.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            // 
            // flowLayoutPanelButtons
            // 
            this.flowLayoutPanelButtons.AutoSize = true;
            this.flowLayoutPanelButtons.Controls.Add(this.buttonCancel);
            this.flowLayoutPanelButtons.Controls.Add(this.buttonOK);
            this.flowLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            // 
            // buttonOK
            // 
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // EditDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.flowLayoutPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
