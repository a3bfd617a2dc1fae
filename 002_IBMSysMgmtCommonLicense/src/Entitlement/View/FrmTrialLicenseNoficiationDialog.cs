/*
 * Shows a fixed-size dialog about trial license expiry. The constructor builds the designer
 * layout, then replaces the label texts with localized messages and with expiry text from
 * LicenseEntitlement. It then builds the accessibility strings from those finished texts. The OK
 * button closes the form, and the link label starts IEXPLORE.EXE with licenseURL.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using IBM.SysMgmt.Common.License.EntitlementManager;
using Language = IBM.SysMgmt.Common.License.EntitlementManager.Language;
namespace IBM.SysMgmt.Common.License.Entitlement.View
{
    public partial class FrmTrialLicenseNoficiationDialog : Form
    {
        /// <summary>
        /// upgradeLice is passed to GetTrialLicenseExpireInfomation to choose the expiry text, and
        /// is tested again below.
        /// </summary>
        public FrmTrialLicenseNoficiationDialog(bool upgradeLice)
        {
            // Must run first, because it creates every control the following lines write to; the
            // texts set afterwards replace the designer defaults.
            InitializeComponent();
            
            string licenseExpireTips = LicenseEntitlement.GetTrialLicenseExpireInfomation(upgradeLice);
            
            if (upgradeLice)
            {
                // The window caption and the header title come from the same message key, so they
                // always match.
                this.Text = Language.LanguageInit.GetLangInstance().GetMessage("TrialExpireNotification");
                lbTitle.Text = Language.LanguageInit.GetLangInstance().GetMessage("TrialExpireNotification");
                lbActive.Text += "\n";
                lbActive.Text = licenseExpireTips;
                label1.Text = Language.LanguageInit.GetLangInstance().GetMessage("FrmNoLicenseDialog_label1");
                llbWebSite.Text = Language.LanguageInit.GetLangInstance().GetMessage("FrmNoLicenseDialog_llbWebSite");
                btok.Text = Language.LanguageInit.GetLangInstance().GetMessage("FrmNoLicenseDialog_btok");
            }
            else
            {
                this.Text = Language.LanguageInit.GetLangInstance().GetMessage("TrialExpireNotification");
                lbTitle.Text = Language.LanguageInit.GetLangInstance().GetMessage("TrialExpireNotification");
                lbActive.Text += "\n";
                lbActive.Text = licenseExpireTips;
                label1.Text = Language.LanguageInit.GetLangInstance().GetMessage("FrmNoLicenseDialog_label1");
                llbWebSite.Text = Language.LanguageInit.GetLangInstance().GetMessage("FrmNoLicenseDialog_llbWebSite");
                btok.Text = Language.LanguageInit.GetLangInstance().GetMessage("FrmNoLicenseDialog_btok");
            }

            // Runs last so the accessible name and description copy the localized texts rather
            // than the designer placeholders.
            Accessibility();
        }

        #region Event

        private void btok_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void llbWebSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Passes licenseURL as the command-line argument of IEXPLORE.EXE; Process.Start throws
            // if that executable cannot be started.
            System.Diagnostics.Process.Start("IEXPLORE.EXE", licenseURL);
        }
        #endregion Event
        public const string licenseURL = "https://shop.example/ProductDisplay?catalogId=-840&storeId=1&langId=-1&dualCurrId=75&categoryId=4611686018425093834&productId=4611686018426214207";

        #region Method
        private void Accessibility()
        {
            this.AccessibleName = this.Text;
            // The parts are joined with no separator, so assistive tools receive them as one
            // continuous string.
            this.AccessibleDescription = this.lbTitle.Text
                                         + this.lbActive.Text
                                         + this.label1.Text
                                         + licenseURL;
        }

        #endregion
        #region Undesign Attribute
        /// <summary>
        /// Empty, but InitializeComponent subscribes it to Paint, so removing it means removing
        /// that subscription too.
        /// </summary>
        private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Wired to Load in InitializeComponent; all setup happens in the constructor instead.
        /// </summary>
        private void FrmNoLicenseDialog_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
