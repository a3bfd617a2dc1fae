using System.Windows.Forms;

namespace IBM.SysMgmt.Common.License.Entitlement.View
{
    /// <summary>
    /// A page of FrmLicenseWizard; the wizard calls Init once the page is hosted.
    /// </summary>
    public class UserControlWizard : UserControl
    {
        public virtual void Init()
        {
        }
    }
}
