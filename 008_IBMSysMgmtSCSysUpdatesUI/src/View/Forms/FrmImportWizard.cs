/*
 * Runs a five-page import wizard: welcome, folder choice, selection of the items found there for
 * the given machine types, background import, and a finish page summarizing the results. The
 * constructors set the welcome and finish text and build the pages with initUC. The two-argument
 * form also pre-fills the folder page with a repository path. SelectStep prepares each page on
 * entry and refuses to start the import when nothing is selected. Set turns the per-item import
 * results into the finish page's header and message. The finished flag, together with the current
 * step, decides whether closing the form asks for confirmation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public class FrmImportWizard : FrmWizardForm
    {
        /// <summary>
        /// When true, closing skips the confirmation prompt; set by reaching the finish page, by
        /// OK, or by closing during or after the import.
        /// </summary>
        private bool finished = false;
        private IContainer components = null;
        private List<string> machineType = new List<string>();
        /// <summary>
        /// Stays empty unless the two-argument constructor supplies a path; initUC tests it against
        /// the empty string.
        /// </summary>
        private string localRepository = "";
        private UCWizardFolderBrowser ucFolderBrowser = new UCWizardFolderBrowser();
        private UCWizardListSelect ucListSelect = new UCWizardListSelect();
        private UCWizardResultInfo ucResultInfo = new UCWizardResultInfo();
        private WizardInfoPage welcome = new WizardInfoPage();
        private WizardFinish finish = new WizardFinish();
        private UCWizardImportProgress ucProgress = new UCWizardImportProgress();

        public FrmImportWizard(List<string> machineTypeFather)
        {
            welcome.Title = LanguageManager.GetMessage("Msg_00247");
            welcome.Description = "";
            welcome.setWelcomeText(LanguageManager.GetMessage("Msg_00248"));
            machineType = machineTypeFather;
            finish.TitleName = LanguageManager.GetMessage("Msg_00249");
            // Runs before InitializeComponent, so the pages are added before the form's own layout
            // settings are applied.
            initUC();
            InitializeComponent();
            welcome.SetAccessibleName(welcome.Title, welcome.WelcomeText);
            finish.SetPageDescription();
            this.Text = LanguageManager.GetMessage("Msg_00347");
        }

        public FrmImportWizard(List<string> machineTypeFather, string localRepositoryFather)
        {
            welcome.Title = LanguageManager.GetMessage("Msg_00247");
            welcome.Description = "";
            welcome.setWelcomeText(LanguageManager.GetMessage("Msg_00250"));
            machineType = machineTypeFather;
            // Assigned before initUC so the folder page can be pre-filled there.
            localRepository = localRepositoryFather;
            finish.TitleName = LanguageManager.GetMessage("Msg_00249");
            initUC();
            InitializeComponent();
            welcome.SetAccessibleName(welcome.Title, welcome.WelcomeText);
            finish.SetPageDescription();
            // Accessible name and description take the designer title from InitializeComponent,
            // before Text is replaced with the localized title.
            this.AccessibleName = this.Text;
            this.AccessibleDescription = this.Text;
            this.Text = LanguageManager.GetMessage("Msg_00347");
        }

        private void initUC()
        {
            // When the import ends, b enables Next only; Back and Cancel stay off.
            ucProgress.EnableButtonInTheEnd += new UCWizardImportProgress.EnableButtonDelegate(EnableButtonBackNextCancel);
            AddPage(0, welcome);
            AddPage(1, ucFolderBrowser);
            AddPage(2, ucListSelect);
            AddPage(3, ucProgress);
            AddPage(4, finish);
            //prevent inputting the repository directory twice
            if (localRepository != "")
            {
                ucFolderBrowser.Set(localRepository);
            }
        }

        #region WizardForm

        /// <summary>
        /// Steps 0 and 1 need little setup, step 2 builds the selection list, step 3 starts the
        /// import, and step 4 shows the results. Any exception moves back one step and shows the
        /// message whose ID is the exception text.
        /// </summary>
        public override void SelectStep(int step)
        {
            try
            {
                base.SelectStep(step);

                switch (step)
                {
                    case 1:
                        ButtonNext.Enabled = true;
                        break;
                    case 2:
                        ucListSelectInit();
                        break;
                    case 3:
                        //check whether the list is empty
                        if (ucListSelect.Get().Count == 0)
                        {
                            // Returns to the selection page instead of starting an import with
                            // nothing chosen.
                            base.Back();
                            MessageUtility.Singleton.ShowMessage(MessageUtility.Singleton.GetMessageByID("SCCM1014W"));
                        }
                        else
                        {
                            ucProgressInit();
                            importUpdates();
                        }
                        break;
                    case 4:
                        ucResultInofInit();
                        // Marks completion so that closing from the finish page does not prompt.
                        finished = true;
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                base.Back();
                MessageUtility.Singleton.ShowMessage(MessageUtility.Singleton.GetMessageByID(ex.Message));
            }

        }

        public override void OK()
        {
            finished = true;
            base.OK();
        }
        /// <summary>
        /// Once on step 3 or 4 the import has begun, so closing never asks. Earlier, a Yes answer
        /// to the confirmation lets the close proceed; any other answer cancels it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (currentStep == 3
                || currentStep == 4)
            {
                finished = true;
            }

            if (finished)
            {
                base.OnClosing(e);
            }
            else
            {
                if (DialogResult.Yes == MessageUtility.Singleton.ShowMessage(MessageUtility.Singleton.GetMessageByID("SCCM1013C")))
                {
                    base.OnClosing(e);
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region private
        private void ucListSelectInit()
        {
            // The list is rebuilt from the chosen folder and the machine types. Next is enabled
            // only when at least one item appears.
            ucListSelect.Set(ucFolderBrowser.Get(), machineType);
            if (ucListSelect.LvList.Items == null || ucListSelect.LvList.Items.Count == 0)
            {
                EnableButtonNext(false);
            }
            else
            {
                EnableButtonNext(true);
            }
        }

        private void ucProgressInit()
        {
            //initial UCWizardImportProgress
            if (ucListSelect.Get().Count > 0)
            {
                ucProgress.Set(ucListSelect.Get());
            }
            // The worker is prepared and the buttons are locked before importUpdates starts it.
            ucProgress.initBackgroundWorker();
            EnableButtonBackNextCancel(false);
        }

        private void importUpdates()
        {
            ucProgress.StartImportUpdatesBackground();
        }

        private void ucResultInofInit()
        {
            // Fills the finish page from the import results and blocks going back to a finished
            // import.
            Set(ucProgress.Get());
            ButtonPrevious.Enabled = false;
        }

        /// <summary>
        /// Example: 3 items selected with results true, false, true gives numberSucessful = 2. The
        /// header is Msg_00253 formatted with 2 and 3. The message is the two successful texts, a
        /// blank line, Msg_00256 and then the failed text. A null or empty result falls to the
        /// Msg_00187 / Msg_00257 branch.
        /// </summary>
        public void Set(List<KeyValuePair<bool, string>> result)
        {
            string header = "";
            string message = "";
            string sucessfulList = "";
            string unsucessfulList = "";
            // The count of selected items, not of results; it is kept as a string for formatting
            // and converted back for the plural check.
            string numberExported = ucListSelect.Get().Count.ToString();
            int numberSucessful = 0;

            if (result != null && result.Count > 0)
            {
                for (int i = 0; i < result.Count; i++)
                {
                    if (result[i].Key)
                    {
                        numberSucessful++;
                    }
                }

                //the header information
                if (numberSucessful == 0)
                {
                    // Picks the plural or singular wording: more than one selected item uses
                    // Msg_00251, otherwise Msg_00252.
                    if (Convert.ToInt32(numberExported) > 1)
                    {
                        header = string.Format(LanguageManager.GetMessage("Msg_00251"), numberExported);
                    }
                    else
                    {
                        header = string.Format(LanguageManager.GetMessage("Msg_00252"), numberExported);
                    }
                    finish.setResultHeader(false);
                }
                else
                {
                    if (numberSucessful > 1)
                    {
                        header = string.Format(LanguageManager.GetMessage("Msg_00253"), numberSucessful.ToString(), numberExported);
                    }
                    else
                    {
                        header = string.Format(LanguageManager.GetMessage("Msg_00254"), numberSucessful.ToString(), numberExported);
                    }
                    finish.setResultHeader(true);
                }

                //the single import information
                foreach (KeyValuePair<bool, string> keyValue in result)
                {
                    if (keyValue.Key)
                    {
                        sucessfulList = sucessfulList + keyValue.Value + Environment.NewLine;
                    }
                    else
                    {
                        unsucessfulList = unsucessfulList + keyValue.Value + Environment.NewLine;
                    }
                }
                //the message information
                if (numberSucessful == ucListSelect.Get().Count)
                {
                    message = sucessfulList;
                }
                else if (numberSucessful == 0)
                {
                    message = Environment.NewLine + LanguageManager.GetMessage("Msg_00255") + Environment.NewLine + unsucessfulList;
                }
                else
                {
                    message = sucessfulList + Environment.NewLine + LanguageManager.GetMessage("Msg_00256") + Environment.NewLine + unsucessfulList;
                }
            }
            else
            {
                // Reached when the import produced no results at all; the finish page shows
                // failure.
                header = LanguageManager.GetMessage("Msg_00187");
                message = LanguageManager.GetMessage("Msg_00257");
                finish.setResultHeader(false);
            }
            //set finish page
            finish.Description = header;
            finish.Result = message;
            //set accessible 
            finish.SetResultAccessble(header, message);
        }

        /// <summary>
        /// Same rule as in the other wizard: b drives Next, while Cancel and Back are always
        /// disabled.
        /// </summary>
        private void EnableButtonBackNextCancel(bool b)
        {
            EnableButtonNext(b);
            EnableButtonCancel(false);
            EnableButtonBack(false);
        }
        #endregion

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
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(674, 489);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmImportWizard";
            this.Text = "IBM System Updates – Import Wizard ";
            this.ResumeLayout(false);
        }
   }
}
