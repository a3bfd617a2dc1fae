/*
 * Shows a small wizard-style dialog that starts a UXSPI request through UpdateUxspiPL when it
 * loads, then shows that request's status notices. While the request's Result is Processing, a
 * wait icon is visible and the single button acts as Cancel; otherwise it acts as OK and closes
 * the form. On a Success notice the form loads a machine type table from ShowMachineTypePL, and
 * callers can read it through ReturnMachineTypes. The finished flag links a confirmed Cancel click
 * to OnClosing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public class FrmCheckLatestMachinetypes : Form
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel tableLayoutPanel5;
        private TextBox labelMessage;
        private PictureBox picbWaitIcon;
        private Button btnOk;
        private WizardHeader wizardHeader1;
        /// <summary>
        /// Stays null unless a notice arrives while Result is Success, so callers must handle null
        /// after a failed or cancelled request.
        /// </summary>
        private Hashtable returnMachineTypes;
        private UpdateUxspiPL uxspi;
        private ShowMachineTypePL smtp;
        /// <summary>
        /// Set to false only by a confirmed cancel; OnClosing and the OK path set it back to true.
        /// </summary>
        private bool finished = true;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmCheckLatestMachinetypes));
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.tableLayoutPanel5 = new TableLayoutPanel();
            this.picbWaitIcon = new PictureBox();
            this.labelMessage = new TextBox();
            this.wizardHeader1 = new WizardHeader();
            this.btnOk = new Button();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            ((ISupportInitialize)this.picbWaitIcon).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel5, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.wizardHeader1, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.btnOk, 1, 2);
            this.tableLayoutPanel3.Dock = DockStyle.Fill;
            this.tableLayoutPanel3.Location = new Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 4;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 84F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 18F));
            this.tableLayoutPanel3.Size = new Size(506, 265);
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 2;
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 56F));
            this.tableLayoutPanel5.Controls.Add(this.picbWaitIcon, 1, 1);
            this.tableLayoutPanel5.Controls.Add(this.labelMessage, 0, 1);
            this.tableLayoutPanel5.Dock = DockStyle.Fill;
            this.tableLayoutPanel5.Location = new Point(33, 87);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 3;
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 9.302325F));
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 81.39535F));
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 9.302325F));
            this.tableLayoutPanel5.Size = new Size(440, 122);
            this.tableLayoutPanel5.TabIndex = 5;
            // 
            // picbWaitIcon
            // 
            this.picbWaitIcon.Anchor = AnchorStyles.None;
            this.picbWaitIcon.Image = IBM.SysMgmt.SC.SysUpdates.UI.Properties.Resources.progress_anim2;
            this.picbWaitIcon.Location = new Point(393, 41);
            this.picbWaitIcon.Name = "picbWaitIcon";
            this.picbWaitIcon.Size = new Size(38, 38);
            this.picbWaitIcon.SizeMode = PictureBoxSizeMode.AutoSize;
            this.picbWaitIcon.TabIndex = 4;
            this.picbWaitIcon.TabStop = false;
            this.picbWaitIcon.Visible = false;
            // 
            // labelMessage
            // 
            this.labelMessage.AccessibleDescription = "Message";
            this.labelMessage.AccessibleName = "Message";
            this.labelMessage.BackColor = SystemColors.Control;
            this.labelMessage.BorderStyle = BorderStyle.None;
            this.labelMessage.Dock = DockStyle.Fill;
            this.labelMessage.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelMessage.Location = new Point(3, 14);
            this.labelMessage.Multiline = true;
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.ReadOnly = true;
            this.labelMessage.Size = new Size(378, 93);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "To get the latest UXSPI tool or latest supported server list from the IBM web site.";
            // 
            // wizardHeader1
            // 
            this.wizardHeader1.BackColor = SystemColors.Control;
            this.wizardHeader1.CausesValidation = false;
            this.tableLayoutPanel3.SetColumnSpan(this.wizardHeader1, 3);
            this.wizardHeader1.Description = "label1";
            this.wizardHeader1.Dock = DockStyle.Fill;
            this.wizardHeader1.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.wizardHeader1.Image = ((Image)(resources.GetObject("wizardHeader1.Image")));
            this.wizardHeader1.Location = new Point(3, 3);
            this.wizardHeader1.Name = "wizardHeader1";
            this.wizardHeader1.Size = new Size(500, 78);
            this.wizardHeader1.TabIndex = 6;
            this.wizardHeader1.Title = "Title";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.None;
            this.btnOk.AutoSize = true;
            this.btnOk.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new Point(215, 217);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // FrmCheckLatestMachinetypes
            // 
            this.AccessibleDescription = "Get the latest UXSPI tool or latest supported server list from the IBM web site";
            this.AccessibleName = "Get the latest UXSPI tool or latest supported server list from the IBM web site";
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(506, 265);
            this.Controls.Add(this.tableLayoutPanel3);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCheckLatestMachinetypes";
            this.ShowIcon = false;
            this.Text = "Checking latest machine types from the IBM web site.";
            this.Load += new EventHandler(this.FrmCheckLatestMachinetypes_Load);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            ((ISupportInitialize)this.picbWaitIcon).EndInit();
            this.ResumeLayout(false);
        }

        public FrmCheckLatestMachinetypes()
        {
            InitializeComponent();
            wizardHeader1.Title = LanguageManager.GetMessage("Msg_00193");
            wizardHeader1.Description = LanguageManager.GetMessage("Msg_00194");
            InitUILanguage();
        }

        private void InitUILanguage()
        {
            this.Text = LanguageManager.GetMessage("Msg_00336");
            btnOk.Text = LanguageManager.GetMessage("Common_Button_&OK");
        }

        public Hashtable ReturnMachineTypes
        {
            get { return returnMachineTypes; }
        }

        private void FrmCheckLatestMachinetypes_Load(object sender, EventArgs e)
        {
            smtp = new ShowMachineTypePL();
            uxspi = new UpdateUxspiPL(this);
            // The handler is subscribed before AcquireUxspi so that any notice raised during that
            // call still reaches changeUpgradeMessage.
            uxspi.ChangeResultNotice += new UpdateUxspiPL.ChangeResultDelegate(changeUpgradeMessage);
            uxspi.AcquireUxspi();
            // A request that failed at once has already reported its end inside AcquireUxspi.
            if (UpdateUxspiPL.UpgradeUxspiResultEnum.Processing == uxspi.Result)
            {
                picbWaitIcon.Visible = true;
                btnOk.Text = LanguageManager.GetMessage("Common_Button_&Cancel");
            }
        }

        /// <summary>
        /// Runs for each status notice and reads uxspi.Result after setting the text. For example,
        /// Processing shows the icon and sets the caption to Cancel, while Success hides the icon,
        /// loads the table and sets the caption to OK.
        /// </summary>
        private void changeUpgradeMessage(string e)
        {
            this.labelMessage.Text = e;
            // The progress icon should be hidden after the processing has completed
            this.picbWaitIcon.Visible = UpdateUxspiPL.UpgradeUxspiResultEnum.Processing == this.uxspi.Result;
            if (UpdateUxspiPL.UpgradeUxspiResultEnum.Success == this.uxspi.Result)
            {
                this.returnMachineTypes = smtp.GetSupportMachineTypes();
            }
            // Re-enables the button that a confirmed cancel disabled, so the user can close the
            // form once the abort has been reported.
            this.btnOk.Enabled = true;
            if (UpdateUxspiPL.UpgradeUxspiResultEnum.Processing == this.uxspi.Result)
            {
                this.btnOk.Text = LanguageManager.GetMessage("Common_Button_&Cancel");
            }
            else
            {
                this.btnOk.Text = LanguageManager.GetMessage("Common_Button_&OK");
            }
         }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The button's role comes from comparing its caption with the localized Cancel text,
            // so both captions must use the same message keys.
            if (LanguageManager.GetMessage("Common_Button_&Cancel") == this.btnOk.Text)
            {
                if (DialogResult.Yes == MessageBox.Show(LanguageManager.GetMessage("Msg_00195"),
                    LanguageManager.GetMessage("Msg_00106"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning))
                {
                    this.btnOk.Enabled = false;
                    this.uxspi.AbortRequest();
                    // The next close attempt is swallowed once without a prompt.
                    this.finished = false;
                }
            }
            else
            {
                this.finished = true;
                this.Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!this.finished)
            {
                this.finished = true;
                e.Cancel = true;
                base.OnClosing(e);
                return;
            }
            // While the request is still Processing, this close attempt is always cancelled,
            // whether or not the user chooses to abort. The form can close only after a later
            // notice moves Result out of Processing.
            if (UpdateUxspiPL.UpgradeUxspiResultEnum.Processing == this.uxspi.Result)
            {
                if (DialogResult.Yes == MessageBox.Show(LanguageManager.GetMessage("Msg_00196"),
                    LanguageManager.GetMessage("Msg_00106"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning))
                {
                    this.uxspi.AbortRequest();
                }

                e.Cancel = true;
                base.OnClosing(e);
            }
            else
            {
                // A normal close, so ReturnMachineTypes now holds whatever the last Success notice
                // loaded.
                base.OnClosing(e);
            }
        }
	}
}
