/*
 * Implements a license-wizard page that reports the current license state. Init, the
 * UserControlWizard override, sets the wizard's buttons and title on FrmLicenseWizard. It then
 * reads the license type once from LicenseEntitlement and hands it to UIShow. UIShow picks the
 * visible result icon, the result and activation messages, and the license details for that type.
 * Accessibility then concatenates the resulting texts, so it must follow UIShow. The link label
 * opens licenseURL through IEXPLORE.EXE.
 */
using System.Diagnostics;
using IBM.SysMgmt.Common.License.EntitlementManager;
using Language = IBM.SysMgmt.Common.License.EntitlementManager.Language;

namespace IBM.SysMgmt.Common.License.Entitlement.View
{
    /// <summary>
    /// Purchase order information
    /// </summary>
    public partial class PurchaseOrderInfo : UserControlWizard
    {
        /// <summary>
        /// Only builds the controls; their designer placeholder texts stay visible until Init fills
        /// them.
        /// </summary>
        public PurchaseOrderInfo()
        {
            InitializeComponent();
        }
    
        /// <summary>
        /// Initial paged controls
        /// </summary>
        public override void Init()
        {
            // Init writes shared static state on FrmLicenseWizard (button state and title), so it
            // affects the hosting wizard, not just this page.
            FrmLicenseWizard.InitButtonState(true);

            // The title is the tool name, a " - " separator, and the localized page name; for
            // ToolName "T" and message "M", the result is "T - M".
            FrmLicenseWizard.FormTitle = FrmLicenseWizard.ToolName + " - " + Language.LanguageInit.GetLangInstance().GetMessage("PurchaseOrderInfo_License_Entitlement");

            // The type is read once, so every section UIShow fills reflects the same reading.
            LicenseEntitlement.LicenseType type = LicenseEntitlement.GetLicenseType();

            UIShow(type);
            Accessibility();
           
        }

        #region Event

        private void lbPurchaseURL_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Starts IEXPLORE.EXE with licenseURL as its argument; Process.Start throws if the
            // executable cannot be started.
            System.Diagnostics.Process.Start("IEXPLORE.EXE", licenseURL);
        }

        /// <summary>
        /// Empty, but the designer subscribes it to TextChanged, so deleting it requires removing
        /// that subscription.
        /// </summary>
        private void tbLicenseInfo_TextChanged(object sender, System.EventArgs e)
        {
        }

        #endregion Event

        /// <summary>
        /// Holds the same value as FrmTrialLicenseNoficiationDialog.licenseURL; each class keeps
        /// its own copy, so changing the target means editing both.
        /// </summary>
        public const string licenseURL = "https://shop.example/ProductDisplay?catalogId=-840&storeId=1&langId=-1&dualCurrId=75&categoryId=4611686018425093834&productId=4611686018426214207";

        #region Method

        /// <summary>
        /// UI show
        /// </summary>
        /// <param name="license">Show license type</param>
        private void UIShow(LicenseEntitlement.LicenseType license)
        {
            // tips is overwritten through GetLicenseInfo's out parameter in each matching branch.
            // If the type is none of the three values checked below, the icons, result label and
            // details box keep their earlier state.
            string tips = "";
            lbCheckResult.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                    "PurchaseOrderInfo_lbCheckResult");
            lbPurchaseOrderInfo.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                "PurchaseOrderInfo_lbPurchaseOrderInfo");
            lbPurchaseURL.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                "PurchaseOrderInfo_lbPurchaseURL");
            // Commitment license 
            if (license == LicenseEntitlement.LicenseType.OfficialLicense)
            {
                // In both official branches the success icon and the activation message are the
                // same; only the result message differs, using key _2 when IsHighestLicense is
                // false and _3 when it is true.
                if (!LicenseEntitlement.IsHighestLicense())
                {
                    pbValidationResultSucc.Show();
                    pbValidationResultFail.Hide();

                    lbValidationResult.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                        "PurchaseOrderInfo_lbValidationResult_2");
                    LicenseEntitlement.GetLicenseInfo(out tips);
                    tbLicenseInfo.Text = tips;     
                    lbActiveInfo.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                        "PurchaseOrderInfo_lbActiveInfo_2");
                }
                else
                {
                    pbValidationResultSucc.Show();
                    pbValidationResultFail.Hide();

                    lbValidationResult.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                        "PurchaseOrderInfo_lbValidationResult_3");
                    LicenseEntitlement.GetLicenseInfo(out tips);
                    tbLicenseInfo.Text = tips;
                    lbActiveInfo.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                        "PurchaseOrderInfo_lbActiveInfo_2");
                }

            }

            if (license == LicenseEntitlement.LicenseType.TrialLicense)
            {
                // The trial icon sits almost exactly where the success and fail icons sit (284,8
                // against 284,9), so both of those are hidden here. The trial icon starts hidden
                // in the designer.
                pbValidationResultSucc.Hide();
                pictureBoxTrialVersion.Show();
                pbValidationResultFail.Hide();

                lbValidationResult.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                    "PurchaseOrderInfo_Trial_License");
                LicenseEntitlement.GetLicenseInfo(out tips);
                tbLicenseInfo.Text = tips;
                lbActiveInfo.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                    "PurchaseOrderInfo_lbActiveInfo_2");

            }

            // No valid license
            if (license == LicenseEntitlement.LicenseType.NoLicense)
            {
                // With no license, the fail icon is shown, and the activation text uses key _4 in
                // place of the _2 key used by the other types.
                pbValidationResultSucc.Hide();
                pbValidationResultFail.Show();

                lbValidationResult.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                     "PurchaseOrderInfo_lbValidationResult");
                LicenseEntitlement.GetLicenseInfo(out tips);
                tbLicenseInfo.Text = tips;  
                lbActiveInfo.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                     "PurchaseOrderInfo_lbActiveInfo_4");
            }

            // Places the caret at the start with nothing selected, so the read-only details box
            // does not open with its text highlighted.
            tbLicenseInfo.Select(0, 0);
           
        }

        /// <summary>
        /// Boolean variant of UIShow. true gives the success layout, choosing message _2 when
        /// FrmLicenseWizard.UpgradeLicense is set and _3 otherwise. false gives the same failure
        /// layout as NoLicense.
        /// </summary>
        private void UIShow(bool license)
        {
            string tips = "";
            lbCheckResult.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                    "PurchaseOrderInfo_lbCheckResult");
            lbPurchaseOrderInfo.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                "PurchaseOrderInfo_lbPurchaseOrderInfo");
            lbPurchaseURL.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                "PurchaseOrderInfo_lbPurchaseURL");
            // Commitment license 
            if (license == true)
            {
                if (FrmLicenseWizard.UpgradeLicense)
                {
                    pbValidationResultSucc.Show();
                    pbValidationResultFail.Hide();

                    lbValidationResult.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                        "PurchaseOrderInfo_lbValidationResult_2");
                    LicenseEntitlement.GetLicenseInfo(out tips);
                    tbLicenseInfo.Text = tips;
                    lbActiveInfo.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                        "PurchaseOrderInfo_lbActiveInfo_2");
                }
                else
                {
                    pbValidationResultSucc.Show();
                    pbValidationResultFail.Hide();

                    lbValidationResult.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                        "PurchaseOrderInfo_lbValidationResult_3");
                    LicenseEntitlement.GetLicenseInfo(out tips);
                    tbLicenseInfo.Text = tips;
                    lbActiveInfo.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                        "PurchaseOrderInfo_lbActiveInfo_2");
                }

            }
            else
            {
                pbValidationResultSucc.Hide();
                pbValidationResultFail.Show();

                lbValidationResult.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                     "PurchaseOrderInfo_lbValidationResult");
                LicenseEntitlement.GetLicenseInfo(out tips);
                tbLicenseInfo.Text = tips;  
                lbActiveInfo.Text = Language.LanguageInit.GetLangInstance().GetMessage(
                     "PurchaseOrderInfo_lbActiveInfo_4");

            }

            tbLicenseInfo.Select(0, 0);

        }

        private void Accessibility()
        {
            // The accessible name is a fixed English string. The description is built from the
            // localized labels, the license details and the URL, joined with no separators.
            this.AccessibleName = "License validation";
            this.AccessibleDescription = lbCheckResult.Text
                                        + lbValidationResult.Text
                                        + tbLicenseInfo.Text
                                        + lbActiveInfo.Text
                                        + lbPurchaseOrderInfo.Text
                                        + licenseURL;
        }
        #endregion  Method
    }
}
