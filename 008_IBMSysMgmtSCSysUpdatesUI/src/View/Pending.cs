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

