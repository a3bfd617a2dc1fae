/*
 * Hosts the setup wizard's pages as tabs and loads the saved Preference into them. The pages array
 * is shared state: it sets the tab order, the order of validation on OK, and the index of the
 * certificate tab. The certificate page depends on the WSUS setting page, so the WSUS page's
 * current values are pushed to it both when its tab is opened and before it is validated. Nothing
 * is saved until every page passes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using IBM.SysMgmt.SC.SysUpdates.UI.Persistence;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    /// <summary>
    /// The setup wizard's four settings pages on tabs of one dialog. OK validates every page, in
    /// the wizard's order, and saves them as the wizard does.
    /// </summary>
    public class FrmPreferences : Form
    {
        private TabControl tabControlPreferences;
        private Button btnOK;
        private Button btnCancel;

        private UCSetupWizardStepWSUSServerSetting ucWSUSServerSetting = new UCSetupWizardStepWSUSServerSetting();
        private UCSetupWizardStepWSUSServerCertificate ucWSUSServerCertificate = new UCSetupWizardStepWSUSServerCertificate();
        private UCSetupWizardStepOutboundConnectivity ucOutboundConnectivity = new UCSetupWizardStepOutboundConnectivity();
        private UCSetupWizardStepLocalRepositorySimple ucLocalRepository = new UCSetupWizardStepLocalRepositorySimple();
        /// <summary>
        /// The certificate page comes after the WSUS setting page, so the WSUS page is validated
        /// first and its values are then handed on.
        /// </summary>
        private UCStepupWizardBase[] pages;

        public FrmPreferences()
        {
            // This has to come before InitializeComponent, which loops over pages to build the
            // tabs and would fail on a null array.
            pages = new UCStepupWizardBase[] { ucWSUSServerSetting, ucWSUSServerCertificate, ucOutboundConnectivity, ucLocalRepository };
            InitializeComponent();
            InitUILanguage();
            // This runs after the pages exist, so each Set fills controls that have already been
            // built.
            initByLocalXml();
        }

        private void InitializeComponent()
        {
            this.tabControlPreferences = new TabControl();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.tabControlPreferences.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlPreferences: one tab per settings page, named after its title
            // 
            this.tabControlPreferences.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControlPreferences.Location = new Point(12, 12);
            this.tabControlPreferences.Name = "tabControlPreferences";
            this.tabControlPreferences.Size = new Size(626, 370);
            this.tabControlPreferences.TabIndex = 0;
            foreach (UCStepupWizardBase page in pages)
            {
                TabPage tab = new TabPage(page.TitleName);
                tab.AccessibleDescription = page.TitleSpecific;
                page.Dock = DockStyle.Fill;
                tab.Controls.Add(page);
                this.tabControlPreferences.TabPages.Add(tab);
            }
            this.tabControlPreferences.SelectedIndexChanged += new EventHandler(this.tabControlPreferences_SelectedIndexChanged);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnOK.Location = new Point(482, 392);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.TabIndex = 1;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new Point(563, 392);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // FrmPreferences
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(650, 429);
            this.Controls.Add(this.tabControlPreferences);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmPreferences";
            this.ShowIcon = false;
            this.tabControlPreferences.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void InitUILanguage()
        {
            this.Text = LanguageManager.GetMessage("Common_Menu_&Preferences").Replace("&", "");
            this.AccessibleName = this.Text;
            this.btnOK.Text = LanguageManager.GetMessage("Common_Button_&OK");
            this.btnCancel.Text = LanguageManager.GetMessage("Common_Button_&Cancel");
        }

        private void initByLocalXml()
        {
            Common.Entity.IPersistence pre_temp = PersistenceManager.Singleton.GetPersistenceObject(typeof(Preference));
            // With no stored object, or an empty Preference, the pages keep their default values.
            if (pre_temp != null && !(pre_temp as Preference).IsEmpty())
            {
                Preference pre = pre_temp as Preference;
                ucLocalRepository.Set(pre.LocalRepository);
                ucOutboundConnectivity.Set(pre.OutBoundConnect);
                ucWSUSServerSetting.Set(pre.WSUSSetting);
                // The certificate page gets the signing certificate stored inside the WSUS
                // settings, not a separate setting.
                ucWSUSServerCertificate.Set(pre.WSUSSetting.SigningCertificate);
            }
        }

        /// <summary>
        /// The certificate tab shows the certificate of the server chosen on the WSUS tab.
        /// </summary>
        private void tabControlPreferences_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The certificate tab is found by its position in pages, so this still matches if the
            // array is reordered.
            if (this.tabControlPreferences.SelectedIndex == Array.IndexOf(pages, ucWSUSServerCertificate))
            {
                ucWSUSServerCertificate.InitWsusSettings(ucWSUSServerSetting.Get());
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                try
                {
                    if (pages[i] == ucWSUSServerCertificate)
                    {
                        // The user may have changed the server without opening this tab again, so
                        // the certificate page is refreshed just before it is checked.
                        ucWSUSServerCertificate.InitWsusSettings(ucWSUSServerSetting.Get());
                    }
                    pages[i].ValidateInput();
                }
                catch (Exception ex)
                {
                    // The first failing page's tab is brought forward, the exception message is
                    // used as a message ID, and the method returns without saving, so the dialog
                    // stays open.
                    this.tabControlPreferences.SelectedIndex = i;
                    MessageUtility.Singleton.ShowMessage(MessageUtility.Singleton.GetMessageByID(ex.Message));
                    return;
                }
            }
            // Settings are saved only after the loop has found no failure.
            FrmSetupWizard.saveSetupConfig(ucWSUSServerSetting, ucWSUSServerCertificate, ucOutboundConnectivity, ucLocalRepository);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
