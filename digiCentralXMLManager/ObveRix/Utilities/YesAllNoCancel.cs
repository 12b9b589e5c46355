/*
 * Modal dialog with Yes, Yes to All, No and Cancel that returns its own result enum. The instance
 * remembers the last button pressed: once Yes to All is chosen, every later Show call on the same
 * instance returns Yes without showing the dialog. A series of prompts should therefore share one
 * instance, and a new series needs a new instance. Each button handler sets the custom
 * DialogResult, which also sets the base result to OK and so ends ShowDialog. Setting Prompt
 * shrinks or grows the form to fit the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
    public class YesAllNoCancel : Form
    {
        /// <summary>
        /// Kept across Show calls; only a button click changes it.
        /// </summary>
        private YesAllNoCancelDialogResult lastResult;
        private YesAllNoCancelDefaultButton defaultButton;
        private YesAllNoCancelDialogResult result;

        private System.ComponentModel.IContainer components;
        internal Button buttonCancel;
        internal Button buttonNo;
        internal Button buttonYesToAll;
        internal Button buttonYes;
        private PictureBox pictureIcon;
        private Label labelPrompt;

        public YesAllNoCancel()
        {
            InitializeComponent();

            // member variables
            lastResult = YesAllNoCancelDialogResult.Cancel;

            // default settings
            this.Symbol = YesAllNoCancelSymbol.None;
            // Button4 maps to Cancel, so by default Enter triggers Cancel.
            this.DefaultButton = YesAllNoCancelDefaultButton.Button4;
        }

        public YesAllNoCancelDefaultButton DefaultButton
        {
            get { return defaultButton; }
            // Button1 to Button4 follow the layout order Yes, Yes to All, No, Cancel; any other
            // value leaves AcceptButton unchanged.
            set
            {
                defaultButton = value;
                if (defaultButton == YesAllNoCancelDefaultButton.Button1)
                    this.AcceptButton = buttonYes;
                if (defaultButton == YesAllNoCancelDefaultButton.Button2)
                    this.AcceptButton = buttonYesToAll;
                if (defaultButton == YesAllNoCancelDefaultButton.Button3)
                    this.AcceptButton = buttonNo;
                if (defaultButton == YesAllNoCancelDefaultButton.Button4)
                    this.AcceptButton = buttonCancel;
            }
        }

        /// <summary>
        /// Hides Form.DialogResult. The setter stores the answer and sets the base result to OK,
        /// which closes the modal loop, so callers must read the answer here and not from the base
        /// property.
        /// </summary>
        public YesAllNoCancelDialogResult DialogResult
        {
            get { return result; }
            set
            {
                result = value;
                base.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        public string Prompt
        {
            get { return labelPrompt.Text; }
            set
            {
                labelPrompt.Text = value;
                Size size = TextRenderer.MeasureText(labelPrompt.Text, labelPrompt.Font, labelPrompt.Size, TextFormatFlags.WordBreak);
                // Shrinks the form by the label's spare height, keeping at least the icon's
                // height. For example, a 100-pixel label, 40-pixel text and a 32-pixel icon shrink
                // it by 60. Text taller than the label gives a negative difference and the form
                // grows.
                this.Height -= labelPrompt.Height - Math.Max(size.Height, pictureIcon.Height);
            }
        }

        /// <summary>
        /// Read only when the icon is painted; None matches no case, so nothing is drawn.
        /// </summary>
        public YesAllNoCancelSymbol Symbol { get; set; }

        public string Title
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public YesAllNoCancelDialogResult Show(IWin32Window owner)
        {
            // Reset first, so closing the dialog without pressing a button returns Cancel.
            result = YesAllNoCancelDialogResult.Cancel;

            // lastResult is never reset here, so after Yes to All every later call on this
            // instance returns Yes at once.
            if (lastResult == YesAllNoCancelDialogResult.YesToAll)
                return YesAllNoCancelDialogResult.Yes;

            this.ShowDialog(owner);
            return DialogResult;
        }

        public YesAllNoCancelDialogResult Show(IWin32Window owner, string prompt)
        {
            this.Prompt = prompt;
            return this.Show(owner);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            lastResult = YesAllNoCancelDialogResult.Cancel;
            this.DialogResult = YesAllNoCancelDialogResult.Cancel;
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            lastResult = YesAllNoCancelDialogResult.No;
            this.DialogResult = YesAllNoCancelDialogResult.No;
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            lastResult = YesAllNoCancelDialogResult.Yes;
            this.DialogResult = YesAllNoCancelDialogResult.Yes;
        }

        private void buttonYesToAll_Click(object sender, EventArgs e)
        {
            lastResult = YesAllNoCancelDialogResult.YesToAll;
            // The caller receives plain Yes; only lastResult records that Yes to All was chosen.
            this.DialogResult = YesAllNoCancelDialogResult.Yes;
        }

        /// <summary>
        /// Each symbol is drawn as the matching system icon at the picture box's top-left corner.
        /// </summary>
        private void pictureIcon_Paint(object sender, PaintEventArgs e)
        {
            switch (this.Symbol)
            {
                case YesAllNoCancelSymbol.Warning:
                    e.Graphics.DrawIcon(SystemIcons.Warning, 0, 0);
                    break;

                case YesAllNoCancelSymbol.Information:
                    e.Graphics.DrawIcon(SystemIcons.Information, 0, 0);
                    break;

                case YesAllNoCancelSymbol.Error:
                    e.Graphics.DrawIcon(SystemIcons.Error, 0, 0);
                    break;

                case YesAllNoCancelSymbol.Exclamation:
                    e.Graphics.DrawIcon(SystemIcons.Exclamation, 0, 0);
                    break;

                case YesAllNoCancelSymbol.Asterisk:
                    e.Graphics.DrawIcon(SystemIcons.Asterisk, 0, 0);
                    break;

                case YesAllNoCancelSymbol.Question:
                    e.Graphics.DrawIcon(SystemIcons.Question, 0, 0);
                    break;

                case YesAllNoCancelSymbol.Hand:
                    e.Graphics.DrawIcon(SystemIcons.Hand, 0, 0);
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YesAllNoCancel));
            this.pictureIcon = new PictureBox();
            this.labelPrompt = new Label();
            this.buttonCancel = new Button();
            this.buttonNo = new Button();
            this.buttonYesToAll = new Button();
            this.buttonYes = new Button();
            TableLayoutPanel tableLayoutPanelDialog = new TableLayoutPanel();
            TableLayoutPanel tableLayoutPanelButtons = new TableLayoutPanel();
            tableLayoutPanelDialog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).BeginInit();
            tableLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelDialog
            // 
            resources.ApplyResources(tableLayoutPanelDialog, "tableLayoutPanelDialog");
            tableLayoutPanelDialog.Controls.Add(this.pictureIcon, 0, 0);
            tableLayoutPanelDialog.Controls.Add(this.labelPrompt, 1, 0);
            tableLayoutPanelDialog.Controls.Add(tableLayoutPanelButtons, 1, 1);
            tableLayoutPanelDialog.Name = "tableLayoutPanelDialog";
            // 
            // pictureIcon
            // 
            resources.ApplyResources(this.pictureIcon, "pictureIcon");
            this.pictureIcon.Name = "pictureIcon";
            this.pictureIcon.TabStop = false;
            this.pictureIcon.Paint += new PaintEventHandler(this.pictureIcon_Paint);
            // 
            // labelPrompt
            // 
            resources.ApplyResources(this.labelPrompt, "labelPrompt");
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.UseMnemonic = false;
            // 
            // tableLayoutPanelButtons
            // 
            resources.ApplyResources(tableLayoutPanelButtons, "tableLayoutPanelButtons");
            tableLayoutPanelButtons.Controls.Add(this.buttonCancel, 3, 0);
            tableLayoutPanelButtons.Controls.Add(this.buttonNo, 2, 0);
            tableLayoutPanelButtons.Controls.Add(this.buttonYesToAll, 1, 0);
            tableLayoutPanelButtons.Controls.Add(this.buttonYes, 0, 0);
            tableLayoutPanelButtons.Name = "tableLayoutPanelButtons";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonNo
            // 
            resources.ApplyResources(this.buttonNo, "buttonNo");
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.UseVisualStyleBackColor = true;
            this.buttonNo.Click += new EventHandler(this.buttonNo_Click);
            // 
            // buttonYesToAll
            // 
            resources.ApplyResources(this.buttonYesToAll, "buttonYesToAll");
            this.buttonYesToAll.Name = "buttonYesToAll";
            this.buttonYesToAll.UseVisualStyleBackColor = true;
            this.buttonYesToAll.Click += new EventHandler(this.buttonYesToAll_Click);
            // 
            // buttonYes
            // 
            resources.ApplyResources(this.buttonYes, "buttonYes");
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.UseVisualStyleBackColor = true;
            this.buttonYes.Click += new EventHandler(this.buttonYes_Click);
            // 
            // YesAllNoCancel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(tableLayoutPanelDialog);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "YesAllNoCancel";
            this.ShowInTaskbar = false;
            tableLayoutPanelDialog.ResumeLayout(false);
            tableLayoutPanelDialog.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).EndInit();
            tableLayoutPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
