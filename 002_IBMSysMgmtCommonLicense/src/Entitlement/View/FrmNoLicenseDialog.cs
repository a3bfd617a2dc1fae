namespace IBM.SysMgmt.Common.License.Entitlement.View
{
    /// <summary>
    /// The trial and licence notice, titled with the tool's name.
    /// </summary>
    public class FrmNoLicenseDialog : FrmTrialLicenseNoficiationDialog
    {
        public FrmNoLicenseDialog(string toolName, bool upgradeLice)
            : base(upgradeLice)
        {
            this.Text = toolName;
            this.AccessibleName = toolName;
        }
    }
}
