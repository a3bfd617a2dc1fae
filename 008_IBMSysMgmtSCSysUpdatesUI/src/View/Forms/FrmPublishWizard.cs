using System;
using System.Drawing;
using System.Windows.Forms;
namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public class FrmPublishWizard : FrmWizardForm
    {
        private System.ComponentModel.IContainer components = null;
        private IBM.SysMgmt.SC.SysUpdates.UI.View.Controls.UCPublishWizardLicense ucWizardLicense;
        private IBM.SysMgmt.SC.SysUpdates.UI.View.Controls.UCPublishWizardProcess ucWizardProcess;
        private IBM.SysMgmt.SC.SysUpdates.UI.View.Controls.UCPublishWizardConfirm ucWizardConfirm;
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
            this.SuspendLayout();
            // 
            // FrmPublishWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(674, 492);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmPublishWizard";
            this.Text = "IBM System Updates –  Publish Wizard";
            this.Load += new System.EventHandler(this.onLoad);
            this.ResumeLayout(false);

        }

        #endregion
        #region my define
        WizardTemplate.WizardInfoPage wel = new WizardTemplate.WizardInfoPage();
        WizardTemplate.WizardFinish finish = new WizardTemplate.WizardFinish();
        System.Collections.Generic.List<object> result = new System.Collections.Generic.List<object>();


        private bool wizardFinished = false;
        private bool wizardExpire = false;
        /// <summary>
        ///  Add data to Pakcage List that be published
        /// </summary>
        /// <param name="list">UpdateView List</param>
        /// <param name="expire">True to pubish expired packages, otherwise, false</param>
        public FrmPublishWizard(System.Collections.Generic.List<UpdateManager.UpdateView> list, string machineType, bool expire)
        {
            InitializeComponent();
            Text = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00357");

            wizardExpire = expire;

            ucWizardLicense = new View.Controls.UCPublishWizardLicense();

            ucWizardConfirm = new IBM.SysMgmt.SC.SysUpdates.UI.View.Controls.UCPublishWizardConfirm(list, machineType, wizardExpire);
            ucWizardProcess = new View.Controls.UCPublishWizardProcess(wizardExpire);

            wizardExpire = expire;
            if (!wizardExpire)
            {

                this.Text = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00262");
                wel.Title = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00263");
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(Language.LanguageHelper.LanguageManager.GetMessage("Msg_00264"));
                sb.AppendLine("");
                sb.Append(Language.LanguageHelper.LanguageManager.GetMessage("Msg_00265"));
                // Msg_00266 follows the preceding message on the same line, because that message
                // was added with Append and no line break.
                sb.AppendLine(Language.LanguageHelper.LanguageManager.GetMessage("Msg_00266"));
                wel.Description = "";
                wel.WelcomeText = sb.ToString();
                finish.TitleName = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00267");
                finish.TitleSpecific = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00268");
            }
            else
            {
                this.Text = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00269");
                wel.Title = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00270");
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine(Language.LanguageHelper.LanguageManager.GetMessage("Msg_00271"));
                sb.AppendLine("");
                sb.Append(Language.LanguageHelper.LanguageManager.GetMessage("Msg_00272"));
                sb.AppendLine(Language.LanguageHelper.LanguageManager.GetMessage("Msg_00266"));
                wel.Description = "";
                wel.WelcomeText = sb.ToString();
                finish.TitleName = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00273");
                finish.TitleSpecific = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00274");
            }
            // These indexes are the step numbers used by the switch in SelectStep.
            AddPage(0, wel);
            AddPage(1, ucWizardLicense);
            AddPage(2, ucWizardConfirm);
            AddPage(3, ucWizardProcess);
            AddPage(4, finish);
            wel.SetAccessibleName(wel.Title, wel.WelcomeText);
            finish.SetPageDescription();
        }
        private void initUC()
        {
            AddPage(1, ucWizardProcess);
        }
        private void Set(System.Collections.Generic.List<object> result)
        {
            // Expects exactly [bool success, string detail]. Any other count leaves the finish
            // page unchanged. Wrong element types throw on the casts.
            if (result != null && result.Count == 2)
            {
                bool b = (bool)result[0];
                string s = (string)result[1];

                if (b)
                {
                    if (wizardExpire)
                    {
                        finish.Description = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00275");

                    }
                    else
                    {
                        finish.Description = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00276");

                    }
                }
                else
                {
                    if (wizardExpire)
                    {
                        finish.Description = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00132");
                    }
                    else
                    {
                        finish.Description = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00277");
                    }

                }
                // The header reflects success or failure, and the detail string becomes the result
                // text.
                finish.setResultHeader(b);
                finish.Result = s;
                finish.SetResultAccessble(finish.Description, finish.Result);
            }
        }
        public override void SelectStep(int step)
        {
            try
            {
                base.SelectStep(step);
                switch (step)
                {
                    case 0:
                        ButtonNext.Enabled = true;
                        ButtonPrevious.Enabled = false;
                        break;
                    case 1:
                        ucWizardLicense.readLicense();
                        // Next stays disabled until the license is accepted. setButtonLis keeps it
                        // in step when acceptance changes.
                        ButtonNext.Enabled = ucWizardLicense.IsAccepted();
                        break;
                    case 2:
                        ButtonNext.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Button_Con&firm");
                        break;
                    case 3:
                        // If the confirm page's check fails, the wizard steps straight back to the
                        // confirm page, and the publish worker is not set up.
                        if (!ucWizardConfirm.ValidateCheckList())
                        {
                            Back();

                        }
                        else
                        {
                            ButtonNext.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Button_&Next");
                            // Previous stays disabled for the rest of the run. Next and Cancel
                            // then follow the process page's button state.
                            ButtonPrevious.Enabled = false;
                            ButtonCancel.Enabled = false;
                            ucWizardProcess.InitListView(ucWizardConfirm.lvConfirm);
                            // The three options come from the confirm page's check boxes at the
                            // moment the step is entered.
                            ucWizardProcess.InitPublishWorker(ucWizardConfirm.cbForceUndetected.Checked, ucWizardConfirm.cbForceNew.Checked,ucWizardConfirm.cbDowngrade.Checked);
                            ButtonNext.Enabled = ucWizardProcess.getButtonState();
                            ButtonCancel.Enabled = ucWizardProcess.getButtonState();
                        }
                        break;
                    case 4:
                         Set(ucWizardProcess.PublishResult);
                        ButtonPrevious.Enabled = false;
                        wizardFinished = true;
                        UI.PL.PublishManagerPL.AllPublishPackage.Clear();
                        UI.PL.PublishManagerPL.AllPublishListview.Clear();
                        break;

                }
            }
            catch (Exception ex)
            {
                // Any failure while entering a step moves one step back and shows the exception
                // message, used as a message ID.
                Back();
                Common.Utility.MessageUtility.Singleton.ShowMessage
                    (Common.Utility.MessageUtility.Singleton.GetMessageByID(ex.Message));

            }

        }
        private void setButtonLis()
        {
            ButtonNext.Enabled = ucWizardLicense.IsAccepted();
        }
        private void setButtonState()
        {
            ButtonNext.Enabled = ucWizardProcess.getButtonState();
            // Once the process page reports, Cancel stays disabled, whatever its state.
            ButtonCancel.Enabled = false;
        }
        private void onLoad(object sender, EventArgs e)
        {
            // Both handlers are attached at Load, so events raised before the form loads do not
            // update the buttons.
            ucWizardLicense.checkLicense += new IBM.SysMgmt.SC.SysUpdates.UI.View.Controls.UCPublishWizardLicense.licenseHandler(setButtonLis);
            ucWizardProcess.buttonControl += new IBM.SysMgmt.SC.SysUpdates.UI.View.Controls.UCPublishWizardProcess.ButtonHandler(setButtonState);
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // After the finish step, the form closes without confirmation. The shared publish
            // lists were already cleared there.
            if (wizardFinished)
            {
                base.OnClosing(e);
                return;
            }
            // At the publish step, a disabled Cancel means publishing is still running. Closing is
            // refused silently instead of asking.
            if (currentStep == 3 && !ButtonCancel.Enabled)
            {
                e.Cancel = true;
                return;
            }
            if (DialogResult.Yes == Common.Utility.MessageUtility.Singleton.ShowMessage(Common.Utility.MessageUtility.Singleton.GetMessageByID("SCCM1012C")))
            {

                // Clears the shared static publish lists so that a later wizard starts empty. This
                // is the same clean-up the finish step does.
                UI.PL.PublishManagerPL.AllPublishPackage.Clear();
                UI.PL.PublishManagerPL.AllPublishListview.Clear();
                base.OnClosing(e);
                return;
            }
            e.Cancel = true;
        }
        #endregion
    }
}
