/*
 * A two-step wizard that downloads the updates passed in by the caller and then shows the outcome.
 * Step 0 hosts a UCDownloadWizardProgress built from the update list and machine type, and step 1
 * hosts a WizardFinish page. SelectStep starts the background download when step 0 is selected and
 * fills the finish page from the progress control's result pair when step 1 is selected. The
 * progress control raises EnableButtonInTheEnd to set the wizard buttons, and the pair's bool
 * decides whether Finish or Next is the one it sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public partial class FrmDownloadUpdates : FrmWizardForm
    {
        #region fields
        private List<UpdateView> selectedList = null;
        WizardFinish resultPage=new WizardFinish();
        private String machineType="";
        private UCDownloadWizardProgress progress;
        #endregion

        #region constructor
        public FrmDownloadUpdates(List<UpdateView> lst, String machinetype)
        {
            InitializeComponent();
            selectedList = lst;
            machineType = machinetype;
            // Pages are built only after the list and machine type are stored, because the
            // progress control takes both in its constructor.
            initUC();
            this.Text = LanguageManager.GetMessage("Msg_00344");
        }
        #endregion

        #region event handlers
        private void initUC()
        {
            resultPage.TitleName = LanguageManager.GetMessage("Msg_00231");
            progress = new UCDownloadWizardProgress(selectedList, machineType);
            // The progress control calls this handler with a flag that sets which wizard buttons
            // are enabled.
            progress.EnableButtonInTheEnd += new UCDownloadWizardProgress.EnableButtonDelegate(EnableButtonBackNextCancel);
            
            AddPage(0, progress);
            AddPage(1, resultPage);
        }
        public override void SelectStep(int step)
        {
            base.SelectStep(step);
            // Step 0 starts a new download each time it is selected. Step 1 reads the stored
            // result and disables Previous, leaving no way back to the progress page.
            if (step == 0)
            {
                SetProgressPage();
            }
            else if (step == 1)
            {
                SetResultPage(progress.Get());
                ButtonPrevious.Enabled = false;
            }
        }

        public override void Finish()
        {
            base.Finish();
            Close();
        }
        #endregion

        #region private method
        private void SetProgressPage()
        {
            // Buttons are turned off before the worker starts. Then the worker is set up, the
            // control is prepared, and the download is launched, in that order.
            EnableButtonBackNextCancel(false);

            progress.initBackgroundWorker();
            progress.Set();
            progress.StartDownloadUpdatesBackground();
        }

        private void SetResultPage(KeyValuePair<bool, String> result)
        {
            String title = "";
            String description = "";

            if (result.Key)//regarding the first bool as a flag for judging whether success
            {
                title = LanguageManager.GetMessage("Msg_00232");
                // On success, a non-empty Value is added after Msg_00233 on a new line; an empty
                // Value leaves the description empty.
                description = result.Value != "" ? LanguageManager.GetMessage("Msg_00233") + Environment.NewLine + result.Value : result.Value ?? "";
                resultPage.setResultHeader(true);
            }
            else
            {
                title = LanguageManager.GetMessage("Msg_00234");
                // Failure always starts with Msg_00229, followed by the text the progress control
                // returned.
                description = LanguageManager.GetMessage("Msg_00229") + Environment.NewLine + result.Value;
                resultPage.setResultHeader(false);
            }
            resultPage.setTitle(LanguageManager.GetMessage("Msg_00231"));
            // The headline goes to Description and the detail text goes to Result.
            resultPage.Result = description;
            resultPage.Description = title;
            resultPage.SetResultAccessble(title, description);
        }

        private void EnableButtonBackNextCancel(bool b)
        {
            // The outcome is read again on each call. Success gives b to Finish and turns the
            // other buttons off. Failure gives b to Next and turns Back and Cancel off, so Next is
            // the only way on to the result page.
            if (progress.Get().Key)
            {
                EnableButtonFinish(b);
                EnableButtonNext(false);
                EnableButtonCancel(false);
                EnableButtonBack(false);
            }
            else
            {
                EnableButtonNext(b);
                EnableButtonCancel(false);
                EnableButtonBack(false);
            }
        }
        #endregion
    }
}
