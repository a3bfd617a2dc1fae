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
    public class UCPublishWizardLicense : UCStepupWizardBase
    {
        public delegate void licenseHandler();
        public event licenseHandler checkLicense;
        public void readLicense() { }
        public bool IsAccepted() { return false; }
    }

    public class UCPublishWizardConfirm : UCStepupWizardBase
    {
        public ListView listView1 = new ListView();
        public CheckBox checkBox1 = new CheckBox();
        public CheckBox checkBox2 = new CheckBox();
        public CheckBox checkBox3 = new CheckBox();
        public UCPublishWizardConfirm(List<UpdateView> list, string machineType, bool expire) { }
        public UCPublishWizardConfirm(bool expire) { }
        public void InitListView(List<UpdateView> list, string machineType) { }
        public bool ValidateCheckList() { return false; }
    }

    public class UCPublishWizardProcess : UCStepupWizardBase
    {
        public delegate void ButtonHandler();
        public event ButtonHandler buttonControl;
        public List<object> PublishResult = new List<object>();
        public UCPublishWizardProcess(bool expire) { }
        public void InitListView() { }
        public void InitListView(ListView lv) { }
        public void InitPublishWorker(bool forceUndetected, bool forceNew, bool forceDowngrade) { }
        public bool getButtonState() { return false; }
    }

    public class UCDownloadWizardProgress : UCStepupWizardBase
    {
        public delegate void EnableButtonDelegate(bool enable);
        public event EnableButtonDelegate EnableButtonInTheEnd;
        public List<SelectedUpdatePackage> SelectedUpdatePackageList = new List<SelectedUpdatePackage>();
        public UCDownloadWizardProgress(List<UpdateView> list, string machineType) { }
        public void initBackgroundWorker() { }
        public void Set() { }
        public void StartDownloadUpdatesBackground() { }
        public KeyValuePair<bool, string> Get() { return new KeyValuePair<bool, string>(false, ""); }
    }

    public class UCWizardFolderBrowser : UCStepupWizardBase
    {
        private string folder = "";
        public void Set(string f) { folder = f; }
        public string Get() { return folder; }
    }

    public class UCWizardListSelect : UCStepupWizardBase
    {
        public ListView LvList = new ListView();
        public void Set(string folder, List<string> machineTypes) { }
        public List<ImportUpdateView> Get() { return new List<ImportUpdateView>(); }
    }

    public class UCWizardImportProgress : UCStepupWizardBase
    {
        public delegate void EnableButtonDelegate(bool enable);
        public event EnableButtonDelegate EnableButtonInTheEnd;
        public void Set(List<ImportUpdateView> list) { }
        public void initBackgroundWorker() { }
        public void StartImportUpdatesBackground() { }
        public List<KeyValuePair<bool, string>> Get() { return new List<KeyValuePair<bool, string>>(); }
    }

    public class UCWizardResultInfo : UCStepupWizardBase
    {
    }
}

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public class FrmReportUpdatesWizard : FrmWizardForm
    {
        public FrmReportUpdatesWizard(object owner) { }
    }
}
