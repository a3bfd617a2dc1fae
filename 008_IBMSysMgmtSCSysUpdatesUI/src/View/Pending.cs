// Placeholders of the View types that later issues write (wizard template, setup, publish,
// download and import pages, the update panes, Preferences, Upgrade UXSPi and the report
// wizard). Each declares only the members its callers use; each issue replaces its own and
// empties this file, the last one deletes it.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SystemUpdate.SUAP.Acquisition;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.MachineType;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Update;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    public class UCStepupWizardBase : UserControl
    {
        public delegate void DataChangeEvent();
        public event DataChangeEvent DataChangeNotice;
        public string TitleName { get; set; }
        public string TitleSpecific { get; set; }
        public virtual void ValidateInput() { }
        public virtual void SetPageDescription() { }
        public virtual void SetSelfFocus() { }
    }

    public class UCSetupWizardStepWSUSServerSetting : UCStepupWizardBase
    {
        private WSUSSetting setting = new WSUSSetting();
        public void Set(WSUSSetting s) { setting = s; }
        public WSUSSetting Get() { return setting; }
    }

    public class UCSetupWizardStepWSUSServerCertificate : UCStepupWizardBase
    {
        private string path = "";
        public void Set(string p) { path = p; }
        public string Get() { return path; }
        public void InitWsusSettings(WSUSSetting s) { }
    }

    public class UCSetupWizardStepOutboundConnectivity : UCStepupWizardBase
    {
        private OutBoundConnectivity connectivity = new OutBoundConnectivity();
        public void Set(OutBoundConnectivity c) { connectivity = c; }
        public OutBoundConnectivity Get() { return connectivity; }
    }

    public class UCSetupWizardStepConfirm : UCStepupWizardBase
    {
        public void Set(List<ListViewItem> items) { }
    }

    public class UCSetupWizardFinish : UCStepupWizardBase
    {
    }

    public class UCUpdatesMyMachines : UserControl
    {
        public delegate void refreshEventHandler();
        public event refreshEventHandler refreshTreeView;
        public UCUpdatesMyMachines(FrmIBMSystemUpdates owner) { }
    }

    public class UCUpdatesUnavailable : UserControl
    {
        public delegate List<ActionRule.ActionItem> GetActionListEventHandle();
        public event GetActionListEventHandle getActionList;
        public void init(MachineTypeView mtv) { }
    }

    public class UCUpdatesAvailable : UserControl
    {
        public delegate void RefreshMachineTypeTreeEventHandle();
        public event RefreshMachineTypeTreeEventHandle refreshTreeView;
        public List<ActionRule.ActionItem> GetActionList() { return new List<ActionRule.ActionItem>(); }
        public void init(string displayName, int index) { }
        public void RefreshDynamicTab() { }
        public void CheckUpdatesFromWebSite() { }
        public void ReloadFromLocal() { }
    }
}

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate
{
    public class WizardHeader : UserControl
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public Image Image { get; set; }
    }

    public class WizardInfoPage : Controls.UCStepupWizardBase
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string WelcomeText { get; set; }
        public void setWelcomeText(string text) { WelcomeText = text; }
        public void SetAccessibleName(string name, string description) { }
    }

    public class WizardFinish : WizardInfoPage
    {
        public PictureBox ResultPicture = new PictureBox();
        public string Result { get; set; }
        public void setResultHeader(bool success) { }
        public void setTitle(string title) { }
        public void SetResultAccessble(string name, string description) { }
    }
}

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public class FrmPreferences : Form
    {
    }

    public class FrmUpgradeUXSPI : Form
    {
    }

    public class FrmReportUpdatesWizard : FrmWizardForm
    {
        public FrmReportUpdatesWizard(object owner) { }
    }
}
