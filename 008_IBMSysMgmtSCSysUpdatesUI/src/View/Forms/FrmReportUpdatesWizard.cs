/*
 * Drives a four-step wizard whose pages are registered by index. SelectStep decides whether Next
 * is enabled when a step is shown. The ItemChecked and FileChanged handlers update Next while
 * their step is current. Next from the file step writes the report before moving on. reportPL is
 * shared: it fills the machine type list, and GenerateReport later reads that same list.
 * generateReport fills the finish page before it is shown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    /// <summary>
    /// Four-page wizard that writes the updates comparison report: welcome, the managed machine
    /// types to cover, the report file, and the result.
    /// </summary>
    public class FrmReportUpdatesWizard : FrmWizardForm
    {
        private UpdatesReportPL reportPL = new UpdatesReportPL();
        private WizardInfoPage welcome = new WizardInfoPage();
        private UCReportUpdatesMachineTypes ucMachineTypes = new UCReportUpdatesMachineTypes();
        private UCReportUpdatesFile ucFile = new UCReportUpdatesFile();
        private WizardFinish finish = new WizardFinish();
        private ILog log = LogManager.GetLogObject(UIConstants.LogName.UpdatesReportPL);

        /// <summary>
        /// The menu opens the wizard with null; the argument is not used.
        /// </summary>
        public FrmReportUpdatesWizard(object owner)
        {
            welcome.Title = LanguageManager.GetMessage("Common_Report_WizardTitle");
            welcome.Description = "";
            welcome.setWelcomeText(LanguageManager.GetMessage("Common_Report_WelcomeText"));
            finish.TitleName = LanguageManager.GetMessage("Common_Report_WizardTitle");
            // The handlers test currentStep, so list or file changes made while another page is
            // showing do not touch the Next button.
            ucMachineTypes.LvList.ItemChecked += new ItemCheckedEventHandler(LvList_ItemChecked);
            ucFile.FileChanged += new EventHandler(ucFile_FileChanged);
            // These indices are the step numbers that SelectStep, Next and the handlers compare
            // against.
            AddPage(0, welcome);
            AddPage(1, ucMachineTypes);
            AddPage(2, ucFile);
            AddPage(3, finish);
            InitializeComponent();
            welcome.SetAccessibleName(welcome.Title, welcome.WelcomeText);
            finish.SetPageDescription();
            this.Text = LanguageManager.GetMessage("Common_Report_WizardTitle");
        }

        #region WizardForm

        public override void SelectStep(int step)
        {
            base.SelectStep(step);
            switch (step)
            {
                case 1:
                    // Set is always called. Next turns on only if Set returns true and at least
                    // one row is checked. For example, if Set succeeds with nothing checked, Next
                    // stays off until LvList_ItemChecked sees a checked row.
                    EnableButtonNext(ucMachineTypes.Set(reportPL) && ucMachineTypes.LvList.CheckedItems.Count > 0);
                    break;
                case 2:
                    // An empty path keeps Next disabled.
                    EnableButtonNext(ucFile.Get() != "");
                    break;
                case 3:
                    // The report is written; going back would only write it again.
                    ButtonPrevious.Enabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Leaving the file page writes the report, and the finish page shows the outcome.
        /// </summary>
        public override void Next()
        {
            if (currentStep == 2)
            {
                // The report is written before base.Next, so the finish page already holds the
                // outcome when it appears.
                generateReport(ucFile.Get());
            }
            base.Next();
        }
        #endregion

        #region private
        private void generateReport(string file)
        {
            // By default the outcome is failure and the detail is the path. A failure that throws
            // adds the exception text.
            bool done = false;
            string detail = file;
            FileStream fs = null;
            try
            {
                // FileMode.Create replaces any file that already exists at the path.
                fs = new FileStream(file, FileMode.Create, FileAccess.Write);
                done = reportPL.GenerateReport(fs, ucMachineTypes.LvList);
            }
            catch (Exception ex)
            {
                // The detail becomes the path, a line break, and the exception message.
                detail = file + Environment.NewLine + ex.Message;
            }
            finally
            {
                // GenerateReport closes the stream only when it succeeds.
                if (fs != null)
                {
                    fs.Close();
                }
            }
            // Each attempt is logged with its outcome, and a failure is logged with its detail.
            log.Info("Report updates to " + file + (done ? " done" : " failed: " + detail));

            finish.setResultHeader(done);
            finish.Description = LanguageManager.GetMessage(done ? "Common_Report_Saved" : "Common_Report_Failed");
            // The file step enables Next only for a non-empty path, so detail is non-empty here
            // and the Result setter makes the text box visible.
            finish.Result = detail;
            finish.SetResultAccessble(finish.Description, detail);
        }

        private void LvList_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (currentStep == 1)
            {
                // This reacts only while the machine types page is current, and turns Next off
                // again when the last box is unchecked.
                EnableButtonNext(ucMachineTypes.LvList.CheckedItems.Count > 0);
            }
        }

        private void ucFile_FileChanged(object sender, EventArgs e)
        {
            if (currentStep == 2)
            {
                // This keeps Next in step with the file page's path while that page is current.
                EnableButtonNext(ucFile.Get() != "");
            }
        }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(674, 489);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmReportUpdatesWizard";
            this.ResumeLayout(false);
        }
    }
}
