namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Result page that FrmImportWizard creates but does not show; its WizardFinish page shows
    /// the import result.
    /// </summary>
    public class UCWizardResultInfo : UCStepupWizardBase
    {
    }
}
