using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    /// <summary>
    /// Seven-page setup wizard: welcome, WSUS server, certificate, outbound connectivity, local
    /// repository, confirm and finish. Its pages are prefilled from the stored Preference when one
    /// exists.
    /// </summary>
    public class FrmSetupWizard : FrmWizardForm
    {
        private System.ComponentModel.IContainer components = null;
        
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSetupWizard));
            this.SuspendLayout();
            // 
            // FrmSetupWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(674, 489);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSetupWizard";
            this.ShowIcon = true;
            this.Text = "IBM System Updates Setup Wizard";
            this.ResumeLayout(false);

        }

        #endregion
        public bool IsRunning
        {
            get { return isrunning; }

        }
        #region my define
        private bool wizardFinished = false;
        private bool isrunning = false;
        private Common.Entity.Configuration.Preference prefer = null;

        View.Controls.UCSetupWizardFinish ucWizardFinish = new View.Controls.UCSetupWizardFinish();
        View.Controls.UCSetupWizardStepLocalRepositorySimple ucWizardStepLocalRepository = new View.Controls.UCSetupWizardStepLocalRepositorySimple();
        View.Controls.UCSetupWizardStepOutboundConnectivity ucWizardStepOutboundConnectivity = new View.Controls.UCSetupWizardStepOutboundConnectivity();
        View.Controls.UCSetupWizardStepWSUSServerSetting ucWizardStepWSUSServerSetting = new View.Controls.UCSetupWizardStepWSUSServerSetting();
        View.Controls.UCSetupWizardStepWSUSServerCertificate ucWizardStepWSUSServerCertificate = new View.Controls.UCSetupWizardStepWSUSServerCertificate();
        View.Controls.UCSetupWizardStepConfirm ucWizardConfirm = new View.Controls.UCSetupWizardStepConfirm();
        WizardTemplate.WizardInfoPage welcome = new WizardTemplate.WizardInfoPage();
        WizardTemplate.WizardFinish setupFinish = new WizardTemplate.WizardFinish();
        public FrmSetupWizard()
        {
            ucWizardStepOutboundConnectivity.DataChangeNotice += new View.Controls.UCStepupWizardBase.DataChangeEvent(DataChangeDo);
            welcome.Title = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00283");
            welcome.WelcomeText = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00284");
            welcome.SetAccessibleName(welcome.Title, welcome.WelcomeText);
            setupFinish.TitleName = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00285");
            setupFinish.TitleSpecific = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00286");
			setupFinish.ResultPicture.Image = UI.Properties.Resources.st22_info_24;
            setupFinish.Description = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00287");
            setupFinish.SetAccessibleName(setupFinish.TitleName, setupFinish.TitleSpecific);
            InitializeComponent();

            // The pages are prefilled only from a stored, non-empty Preference; otherwise they
            // keep their own defaults.
            initByLocalXml();
            addPages();
            Text = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00334");
            this.AccessibleName = Text;
        }
        private void initByLocalXml()
        {
            Common.Entity.IPersistence pre_temp = Persistence.PersistenceManager.Singleton.GetPersistenceObject(typeof(Common.Entity.Configuration.Preference));
            if (pre_temp != null && !(pre_temp as Common.Entity.Configuration.Preference).IsEmpty())
            {
                initUC(pre_temp as Common.Entity.Configuration.Preference);
            }
        }
        private void initUC(Common.Entity.Configuration.Preference pre)
        {
            prefer = pre;
            ucWizardStepLocalRepository.Set(pre.LocalRepository);
            ucWizardStepOutboundConnectivity.Set(pre.OutBoundConnect);
            ucWizardStepWSUSServerSetting.Set(pre.WSUSSetting);
            // The certificate is read from pre.WSUSSetting, so a stored Preference must carry a
            // non-null WSUSSetting.
            ucWizardStepWSUSServerCertificate.Set(pre.WSUSSetting.SigningCertificate);
        }
        private void addPages()
        {
            AddPage(0, welcome);
            AddPage(1, ucWizardStepWSUSServerSetting);
            AddPage(2, ucWizardStepWSUSServerCertificate);
            AddPage(3, ucWizardStepOutboundConnectivity);
            AddPage(4, ucWizardStepLocalRepository);
            AddPage(5, ucWizardConfirm);
            AddPage(6, setupFinish);
        }
        private void saveSetupConfig()
        {
            saveSetupConfig(ucWizardStepWSUSServerSetting, ucWizardStepWSUSServerCertificate, ucWizardStepOutboundConnectivity, ucWizardStepLocalRepository);
        }

        /// <summary>
        /// Saves the four settings pages into the Preference and the configuration; FrmPreferences
        /// saves its pages the same way.
        /// </summary>
        internal static void saveSetupConfig(View.Controls.UCSetupWizardStepWSUSServerSetting ucWizardStepWSUSServerSetting,
            View.Controls.UCSetupWizardStepWSUSServerCertificate ucWizardStepWSUSServerCertificate,
            View.Controls.UCSetupWizardStepOutboundConnectivity ucWizardStepOutboundConnectivity,
            View.Controls.UCSetupWizardStepLocalRepositorySimple ucWizardStepLocalRepository)
        {
            Common.Entity.Configuration.Preference pre = null;
            Common.Entity.IPersistence pre_temp = Persistence.PersistenceManager.Singleton.GetPersistenceObject(typeof(Common.Entity.Configuration.Preference));
            // A stored Preference is reused so that its fields outside these four pages keep their
            // values. A new one is used only when none is stored or it is empty.
            if (pre_temp == null || (pre_temp as Common.Entity.Configuration.Preference).IsEmpty())
            {
                pre = new Common.Entity.Configuration.Preference();
            }
            else
            {
                pre = (pre_temp as Common.Entity.Configuration.Preference);
            }
            pre.WSUSSetting = ucWizardStepWSUSServerSetting.Get();
            // This must follow the previous line, which replaces the WSUSSetting object; in the
            // other order the certificate would be lost.
            pre.WSUSSetting.SigningCertificate = ucWizardStepWSUSServerCertificate.Get();
            pre.OutBoundConnect = ucWizardStepOutboundConnectivity.Get();
            pre.LocalRepository = ucWizardStepLocalRepository.Get();


            Configuration.ConfigurationManagement.SetWsusServerLocalLocation(pre.WSUSSetting.bLocalUpdateServer);
            Configuration.ConfigurationManagement.SetWsusServerHostAddr(pre.WSUSSetting.Name);
            // A null port is written as 0. Non-numeric text makes Int32.Parse throw, so the
            // configuration setters already called stay applied and the Preference below is not
            // persisted.
            if (pre.WSUSSetting.Port == null)
            {
                Configuration.ConfigurationManagement.SetWsusServerPort(0);
            }
            else
            {
                Configuration.ConfigurationManagement.SetWsusServerPort(Int32.Parse(pre.WSUSSetting.Port));
            }
            Configuration.ConfigurationManagement.SetWsusServerSSL(pre.WSUSSetting.bUseSSL);
            Configuration.ConfigurationManagement.SetWsusServerCertPath(pre.WSUSSetting.SigningCertificate);

            Configuration.ConfigurationManagement.SetnetConnectivityChoose(pre.OutBoundConnect.InternetStatus);
            Configuration.ConfigurationManagement.SetnetConnectivityHostName(pre.OutBoundConnect.HostName);
            if (pre.OutBoundConnect.Port == null)
            {
                Configuration.ConfigurationManagement.SetnetConnectivityHostPort(0);
            }
            else
            {
                Configuration.ConfigurationManagement.SetnetConnectivityHostPort(Int32.Parse(pre.OutBoundConnect.Port));
            }
            Configuration.ConfigurationManagement.SetnetConnectivityAuth(pre.OutBoundConnect.bAuthenticate);
            Configuration.ConfigurationManagement.SetnetConnectivityAuthUserName(pre.OutBoundConnect.UserName);
            Configuration.ConfigurationManagement.SetnetConnectivityAuthUserPwd(pre.OutBoundConnect.GetPassword());
            Configuration.ConfigurationManagement.SetUpdateRepositoryPath(pre.LocalRepository);
            // The Preference is persisted only after every configuration setter has succeeded.
            Persistence.PersistenceManager.Singleton.UpdatePersistenceData(pre);
        }

        /// <summary>
        /// Builds the four confirm-page rows, each as a label and a value: WSUS server,
        /// certificate, connectivity and repository.
        /// </summary>
        private List<ListViewItem> setConfirm()
        {
            List<ListViewItem> temp = new List<ListViewItem>();
            string first = "";
            if (ucWizardStepWSUSServerSetting.Get().bLocalUpdateServer)
            {
                first = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00288");
            }
            else
            {
                first = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00289");
                // Host and port are shown only when SSL is on; a remote server without SSL shows
                // only the Msg_00289 text.
                if (ucWizardStepWSUSServerSetting.Get().bUseSSL)
                {
                    first += string.Format(Language.LanguageHelper.LanguageManager.GetMessage("Msg_00290"), ucWizardStepWSUSServerSetting.Get().Name,
                       ucWizardStepWSUSServerSetting.Get().Port);

                }
            }
            ListViewItem general1 = new ListViewItem(new string[] { Language.LanguageHelper.LanguageManager.GetMessage("Msg_00291"), first });
            temp.Add(general1);

            string second = ucWizardStepWSUSServerCertificate.Get();
            // A blank or whitespace-only certificate path is shown as a self-signed certificate.
            if (second.Trim() == "")
            {
                second = "Self-signed certificate";
            }
            ListViewItem general2 = new ListViewItem(new string[] { Language.LanguageHelper.LanguageManager.GetMessage("Msg_00292"), second });
            temp.Add(general2);


            string third = "";
            if (ucWizardStepOutboundConnectivity.Get().InternetStatus == Common.UIConstants.ConnectProxy)
            {
                third = string.Format(Language.LanguageHelper.LanguageManager.GetMessage("Msg_00293"), ucWizardStepOutboundConnectivity.Get().HostName,
                    ucWizardStepOutboundConnectivity.Get().Port);
            }
            else if (ucWizardStepOutboundConnectivity.Get().InternetStatus == Common.UIConstants.NoConnection)
            {
                third = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00294");
            }
            else
            {
                third = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00295");
            }
            ListViewItem general3 = new ListViewItem(new string[] { Language.LanguageHelper.LanguageManager.GetMessage("Msg_00296"), third });
            temp.Add(general3);

            ListViewItem general4 = new ListViewItem(new string[] { Language.LanguageHelper.LanguageManager.GetMessage("Msg_00297"), ucWizardStepLocalRepository.Get() });
            temp.Add(general4);

            return temp;
        }


        /// <summary>
        /// The branches go by page index from the end: with seven pages, 5 is confirm and 4 is
        /// local repository. The repository page takes the confirm-building branch, not the
        /// ValidateInput one.
        /// </summary>
        public override void Next()
        {
            try
            {

                if (currentStep == (dictionaryStep.Count - 2))
                {
                    // The settings are saved before moving on. If saving throws, the wizard stays
                    // on the confirm page and wizardFinished stays false.
                    saveSetupConfig();
                    base.Next();
                    // Once saved, going back is blocked, and the button label set on the confirm
                    // page is reset.
                    ButtonPrevious.Enabled = false;
                    ButtonNext.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Button_&Next");
                    // Lets OnClosing close the form without the cancel prompt.
                    wizardFinished = true;
                }
                else if (currentStep == (dictionaryStep.Count - 3))
                {
                    ucWizardConfirm.Set(setConfirm());
                    base.Next();
                    // Only the confirm page labels the button Confirm; Back restores the Next
                    // label.
                    ButtonNext.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Button_C&onfirm");
                }
                else if (currentStep == 0)
                {


                    base.Next();
                }
                else
                {
                    // ValidateInput reports bad input by throwing, which skips base.Next and
                    // leaves the wizard on the page.
                    dictionaryStep[currentStep].ValidateInput();

                    if (currentStep == 1)
                    {
                        // Leaving the WSUS server page passes its current settings to the
                        // certificate page before that page is shown.
                        ucWizardStepWSUSServerCertificate.InitWsusSettings(ucWizardStepWSUSServerSetting.Get());
                    }


                    base.Next();


                }

            }
            catch (Exception ex)
            {
                // The exception message is used as a message ID for the text shown to the user.
                Common.Utility.MessageUtility.Singleton.ShowMessage
                    (Common.Utility.MessageUtility.Singleton.GetMessageByID(ex.Message));

            }

        }
        public override void Back()
        {
            base.Back();
            // Reset on every Back, because the Confirm label is only valid on the confirm page.
            ButtonNext.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Button_&Next");
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Before setup completes, closing asks SCCM1015C. Only Yes closes; any other answer
            // cancels the close.
            if (wizardFinished)
            {
                base.OnClosing(e);
                return;
            }
            else
            {
                if (DialogResult.Yes == Common.Utility.MessageUtility.Singleton.ShowMessage(Common.Utility.MessageUtility.Singleton.GetMessageByID("SCCM1015C")))


                {
                    base.OnClosing(e);
                    return;
                }
                e.Cancel = true;
            }
        }

        #endregion
        private void DataChangeDo()
        {
        }
    }
}
