/*
 * Drives a five-page wizard that takes the updates chosen for one machine type through license
 * acceptance, background download, publish options, publishing and a combined result page. initUC
 * builds the pages in that order and wires events from the child controls back to the form's
 * buttons. SelectStep then prepares each page as the wizard enters it. The packages the download
 * page reports are mapped back to UpdateView entries for the confirm page, whose three check boxes
 * configure the publish worker. On the last page both outcomes are merged into one header and
 * message, and the shared PublishManagerPL collections are cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SystemUpdate.SUAP.Acquisition;
namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public class FrmDownloadAndPublish : FrmWizardForm
    {

        /// <summary>
        /// Updates passed in by the caller; only the download page consumes them.
        /// </summary>
        private List<UpdateView> selectedList;
        /// <summary>
        /// Rebuilt from scratch each time step 2 is entered, so it never carries entries over from
        /// an earlier visit.
        /// </summary>
        private List<UpdateView> downloadToPublishList;
        private UCDownloadWizardProgress ucDownloadProgress;
        private UCPublishWizardLicense ucPublishLicense;
        private UCPublishWizardProcess ucPublishProcess;
        private UCPublishWizardConfirm ucPublishConfirm;
        private IContainer components = null;
        private string machineType = "";
        private WizardFinish resultPage = new WizardFinish();

        public FrmDownloadAndPublish(List<UpdateView> lst, string machinetype)
        {
            InitializeComponent();
            selectedList = lst;
            machineType = machinetype;
            // Must run after selectedList and machineType are assigned, because the download
            // page's constructor takes both.
            initUC();
            this.Text = LanguageManager.GetMessage("Msg_00343");
        }

        private void initUC()
        {
            resultPage.TitleName = LanguageManager.GetMessage("Msg_00223");
            ucDownloadProgress = new UCDownloadWizardProgress(selectedList, machineType);
            ucDownloadProgress.TitleSpecific = LanguageManager.GetMessage("Msg_00224");
            ucPublishLicense = new UCPublishWizardLicense();
            ucPublishConfirm = new UCPublishWizardConfirm(false);
            ucPublishProcess = new UCPublishWizardProcess(false);

            // These indexes are the step numbers that SelectStep switches on; reordering pages
            // means changing the cases too.
            AddPage(0, ucPublishLicense);
            AddPage(1, ucDownloadProgress);
            AddPage(2, ucPublishConfirm);
            AddPage(3, ucPublishProcess);
            AddPage(4, resultPage);

            // License, download-finished and publish-state events all route back here so the
            // form's buttons follow the child controls.
            ucPublishLicense.checkLicense += new UCPublishWizardLicense.licenseHandler(setButtonNextStatus);
            ucDownloadProgress.EnableButtonInTheEnd += new UCDownloadWizardProgress.EnableButtonDelegate(AutoDownloadToPublish);
            ucPublishProcess.buttonControl += new UCPublishWizardProcess.ButtonHandler(setButtonState);
        }

        #region WizardForm
        /// <summary>
        /// Calls the base step change first and then configures the new page. If anything throws,
        /// the wizard steps back and shows the message whose ID is the exception's message text.
        /// </summary>
        public override void SelectStep(int step)
        {
            try
            {
                base.SelectStep(step);
                switch (step)
                {
                    case 0:
                        // The license is loaded before IsAccepted is read, so Next reflects the
                        // current acceptance state.
                        ucPublishLicense.readLicense();
                        ButtonNext.Enabled = ucPublishLicense.IsAccepted();
                        ButtonPrevious.Enabled = false;
                        break;
                    case 1:
                        SetDownloadProgressPage();
                        break;
                    case 2:
                        //Publish Confirm
                        ButtonPrevious.Enabled = false;
                        ButtonCancel.Enabled = true;
                        SetPublishConfirmPage();
                        break;
                    case 3:
                        //Publish Process                        
                        //Init the Status listview
                        ButtonPrevious.Enabled = false;
                        ButtonCancel.Enabled = false;
                        ucPublishProcess.InitListView();
                        // Argument order is force-undetected, force-new, then downgrade, taken
                        // straight from the confirm page's check boxes.
                        ucPublishProcess.InitPublishWorker(ucPublishConfirm.cbForceUndetected.Checked, ucPublishConfirm.cbForceNew.Checked, ucPublishConfirm.cbDowngrade.Checked);
                        // Next and Cancel both follow the worker's state at this moment; later
                        // changes arrive through setButtonState.
                        ButtonNext.Enabled = ucPublishProcess.getButtonState();
                        ButtonCancel.Enabled = ucPublishProcess.getButtonState();
                        break;
                    case 4:
                        SetResultPage(GetDownloadResult(), GetPublishResult());
                        ButtonPrevious.Enabled = false;
                        // Cleared only after the result page has been built from the publish
                        // results.
                        PublishManagerPL.AllPublishPackage.Clear();
                        PublishManagerPL.AllPublishListview.Clear();
                        break;
                }
            }
            catch (Exception ex)
            {
                base.Back();
                MessageUtility.Singleton.ShowMessage(MessageUtility.Singleton.GetMessageByID(ex.Message));
            }
        }

        /// <summary>
        /// Raised by the download page when it finishes; b enables only Next, while Back and Cancel
        /// remain disabled.
        /// </summary>
        private void AutoDownloadToPublish(bool b)
        {
            EnableButtonBackNextCancel(b);
        }

        private void SetDownloadProgressPage()
        {
            // Buttons are locked before the worker is prepared and started, so the user cannot
            // leave the page mid-download.
            EnableButtonBackNextCancel(false);
            ucDownloadProgress.initBackgroundWorker();
            ucDownloadProgress.Set();
            ucDownloadProgress.StartDownloadUpdatesBackground();
        }

        private KeyValuePair<bool, string> GetDownloadResult()
        {
            return ucDownloadProgress.Get();
        }

        /// <summary>
        /// PublishResult is read as [bool success, string text]; a different shape makes the casts
        /// throw, which SelectStep catches.
        /// </summary>
        private KeyValuePair<bool, string> GetPublishResult()
        {
            List<object> objs = ucPublishProcess.PublishResult;
            bool b = (bool)objs[0];
            string s = (string)objs[1];
            return new KeyValuePair<bool, string>(b, s);
        }

        private void SetPublishConfirmPage()
        {
            downloadToPublishList = new List<UpdateView>();
            List<SelectedUpdatePackage> selectedDownloadList = ucDownloadProgress.SelectedUpdatePackageList;
            UpdateView packageUpdateView;
            foreach (SelectedUpdatePackage currSelectedelement in selectedDownloadList)
            {
                // Each downloaded package is looked up by name, machine type, remote update ID and
                // architecture. Entries with no match are skipped, so the confirm list can be
                // shorter than the download list.
                packageUpdateView = UpdateManagement.GetUpdateViewInfoByNameMachineID(
                    currSelectedelement.Name, machineType, currSelectedelement.RemoteUpdateId, currSelectedelement.Arch);

                if (packageUpdateView != null)
                {
                    downloadToPublishList.Add(packageUpdateView);
                }
            }
            ucPublishConfirm.InitListView(downloadToPublishList, machineType);
        }

        /// <summary>
        /// Example: download succeeded and publish failed gives header Msg_00225 + Msg_00228. The
        /// message is then the download text, a newline, Msg_00230, a newline and the publish text.
        /// The page header counts as success only when both outcomes succeeded.
        /// </summary>
        private void SetResultPage(KeyValuePair<bool, string> downloadResult, KeyValuePair<bool, string> publishResult)
        {
            string header = "", message = "";
            {
                header += downloadResult.Key ? LanguageManager.GetMessage("Msg_00225") : LanguageManager.GetMessage("Msg_00226");
                header += publishResult.Key ? LanguageManager.GetMessage("Msg_00227") : LanguageManager.GetMessage("Msg_00228");
            }
            {
                // On success a null text becomes empty; on failure the localized label precedes
                // the text on its own line.
                message += downloadResult.Key ? (downloadResult.Value ?? "") : (LanguageManager.GetMessage("Msg_00229") + Environment.NewLine + downloadResult.Value);
                message += Environment.NewLine;
                message += publishResult.Key ? (publishResult.Value ?? "") : (LanguageManager.GetMessage("Msg_00230") + Environment.NewLine + publishResult.Value);
            }

            //init resultpage
            resultPage.setResultHeader(downloadResult.Key && publishResult.Key);
            resultPage.Description = header;
            resultPage.Result = message;
            //set accessble
            resultPage.SetResultAccessble(header, message);
        }

        /// <summary>
        /// Only Next is variable here; Back and Cancel are always turned off.
        /// </summary>
        private void EnableButtonBackNextCancel(bool b)
        {
            EnableButtonNext(b);
            EnableButtonCancel(false);
            EnableButtonBack(false);
        }

        #region UCPublishWizardLicense License status
        private void setButtonNextStatus()
        {
            ButtonNext.Enabled = ucPublishLicense.IsAccepted();
        }
        #endregion

        #region UCPublishWizardProcess Publish status
        /// <summary>
        /// Cancel is closed on every publish-state change, whatever the Next state.
        /// </summary>
        private void setButtonState()
        {
            //Update the Next button
            ButtonNext.Enabled = ucPublishProcess.getButtonState();
            //Close the Cancel button
            ButtonCancel.Enabled = false;
        }
        #endregion
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ControlBox is false, so the form offers no title-bar close button; the Text set here is
        /// replaced by the localized title in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(674, 489);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDownloadAndPublish";
            this.Text = "IBM System Updates – Download And Publish Wizard ";
            this.ResumeLayout(false);
        }
   
   }
}
