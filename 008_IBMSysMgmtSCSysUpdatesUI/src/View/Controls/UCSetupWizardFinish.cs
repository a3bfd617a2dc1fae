namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Created by FrmSetupWizard but never added as a page; its WizardFinish page is the one shown.
    /// </summary>
    public class UCSetupWizardFinish : UCStepupWizardBase
    {
    }
}
