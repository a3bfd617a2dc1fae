/*
 * Defines the outcome categories a wizard can report.
 */
using System.Windows.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public enum WizardResult
    {
        Success,
        Error,
        Warning,
        Information,
        Default
    }
}
