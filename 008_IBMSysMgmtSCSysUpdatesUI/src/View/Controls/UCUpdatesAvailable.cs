/*
 * Shows one machine type's updates in a list whose version columns and detail tabs follow the View
 * › Show Updates Column flags, beside a panel of action buttons built from the rules for the
 * current selection. init picks the machine type and RefreshDynamicTab rebuilds list and tabs,
 * ending in RefreshSelection, which fills the tabs from the first selected update and then
 * rebuilds the buttons. Buttons open wizards, ask for confirmation or start background workers;
 * after wizards and workers the list is rebuilt and refreshTreeView is raised. All update data
 * comes through UpdateMainFramePL, keyed by a row's Name and the machine type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.MachineType;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Update;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// The updates browser of one machine type: its updates with the versions in the local
    /// repository, on the IBM web site and on WSUS, the details of the selected update, and the
    /// actions that ActionRule allows for the selection.
    /// </summary>
    public class UCUpdatesAvailable : UserControl
    {
        public delegate void RefreshMachineTypeTreeEventHandle();
        /// <summary>
        /// Raised after a reload or a finished worker so the host can rebuild its tree; having no
        /// handler is allowed.
        /// </summary>
        public event RefreshMachineTypeTreeEventHandle refreshTreeView;

        private ILog log = LogManager.GetLogObject(UIConstants.LogName.UCUpdatesAvailable);
        private UpdateMainFramePL updateMainFramePL = new UpdateMainFramePL();
        /// <summary>
        /// Null until init runs; GetActionList, ReloadFromLocal and StartCheckUpdates return early
        /// while it is null, and RefreshDynamicTab then builds no rows.
        /// </summary>
        private MachineTypeView machineTypeView;

        private Label labelTitle;
        private Label labelStatus;
        private FlowLayoutPanel panelActions;
        private SplitContainer splitContainer;
        private ListView listViewUpdates;
        private TabControl tabControlDetail;
        private TabPage tabPageLocal;
        private TabPage tabPageRemote;
        private TabPage tabPageWSUS;
        private TabPage tabPageReadme;
        private TabPage tabPageChangeHistory;
        private ListView listViewLocal;
        private ListView listViewLocalIndividual;
        private Label labelLocalOS;
        private ListView listViewRemote;
        private ListView listViewRemoteIndividual;
        private Label labelRemoteOS;
        private ComboBox comboBoxWSUSVersion;
        private ListView listViewWSUS;
        private TextBox textBoxReadme;
        private TextBox textBoxChangeHistory;
        /// <summary>
        /// One tooltip component shared by every action button.
        /// </summary>
        private ToolTip toolTipActions;

        public UCUpdatesAvailable()
        {
            InitializeComponent();
        }

        #region Designer
        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.labelStatus = new Label();
            this.panelActions = new FlowLayoutPanel();
            this.splitContainer = new SplitContainer();
            this.listViewUpdates = new ListView();
            this.tabControlDetail = new TabControl();
            this.tabPageLocal = new TabPage();
            this.tabPageRemote = new TabPage();
            this.tabPageWSUS = new TabPage();
            this.tabPageReadme = new TabPage();
            this.tabPageChangeHistory = new TabPage();
            this.comboBoxWSUSVersion = new ComboBox();
            this.textBoxReadme = new TextBox();
            this.textBoxChangeHistory = new TextBox();
            this.toolTipActions = new ToolTip();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.tabControlDetail.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Dock = DockStyle.Top;
            this.labelTitle.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(736, 30);
            this.labelTitle.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelStatus
            // 
            this.labelStatus.Dock = DockStyle.Bottom;
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new Size(736, 20);
            // 
            // panelActions
            // 
            this.panelActions.AutoScroll = true;
            this.panelActions.Dock = DockStyle.Right;
            this.panelActions.FlowDirection = FlowDirection.TopDown;
            this.panelActions.Name = "panelActions";
            this.panelActions.Size = new Size(230, 683);
            this.panelActions.WrapContents = false;
            // 
            // listViewUpdates
            // 
            this.listViewUpdates.Dock = DockStyle.Fill;
            this.listViewUpdates.FullRowSelect = true;
            this.listViewUpdates.HideSelection = false;
            this.listViewUpdates.MultiSelect = true;
            this.listViewUpdates.Name = "listViewUpdates";
            this.listViewUpdates.View = System.Windows.Forms.View.Details;
            this.listViewUpdates.SelectedIndexChanged += new EventHandler(this.listViewUpdates_SelectedIndexChanged);
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.listViewUpdates);
            this.splitContainer.Panel2.Controls.Add(this.tabControlDetail);
            this.splitContainer.Size = new Size(506, 683);
            this.splitContainer.SplitterDistance = 330;
            // 
            // tabControlDetail: the pages are created here and shown by RefreshDynamicTab
            // 
            this.tabControlDetail.Dock = DockStyle.Fill;
            this.tabControlDetail.Name = "tabControlDetail";
            this.tabPageLocal.Name = "tabPageLocal";
            this.tabPageLocal.Text = ColumnTitle("Common_Menu_VersionIn&Local");
            this.tabPageRemote.Name = "tabPageRemote";
            this.tabPageRemote.Text = ColumnTitle("Common_Menu_VersionOnIBM&Site");
            this.tabPageWSUS.Name = "tabPageWSUS";
            this.tabPageWSUS.Text = ColumnTitle("Common_Menu_VersionOn&WSUS");
            this.tabPageReadme.Name = "tabPageReadme";
            this.tabPageReadme.Text = "Readme";
            this.tabPageChangeHistory.Name = "tabPageChangeHistory";
            this.tabPageChangeHistory.Text = "Change History";
            this.listViewLocal = InitInfoPage(this.tabPageLocal, out this.listViewLocalIndividual, out this.labelLocalOS);
            this.listViewRemote = InitInfoPage(this.tabPageRemote, out this.listViewRemoteIndividual, out this.labelRemoteOS);
            this.listViewWSUS = NewInfoListView("listViewWSUS");
            this.tabPageWSUS.Controls.Add(this.listViewWSUS);
            this.comboBoxWSUSVersion.Dock = DockStyle.Top;
            this.comboBoxWSUSVersion.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxWSUSVersion.Name = "comboBoxWSUSVersion";
            this.comboBoxWSUSVersion.SelectedIndexChanged += new EventHandler(this.comboBoxWSUSVersion_SelectedIndexChanged);
            this.tabPageWSUS.Controls.Add(this.comboBoxWSUSVersion);
            InitTextPage(this.tabPageReadme, this.textBoxReadme, "textBoxReadme");
            InitTextPage(this.tabPageChangeHistory, this.textBoxChangeHistory, "textBoxChangeHistory");
            // 
            // UCUpdatesAvailable
            // 
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.panelActions);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.labelTitle);
            this.Name = "UCUpdatesAvailable";
            this.Size = new Size(736, 733);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.tabControlDetail.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Two columns with empty headers, 180 and 400 px wide, for the info rows that
        /// UpdateMainFramePL creates.
        /// </summary>
        private static ListView NewInfoListView(string name)
        {
            ListView lv = new ListView();
            lv.Dock = DockStyle.Fill;
            lv.FullRowSelect = true;
            lv.Name = name;
            lv.View = System.Windows.Forms.View.Details;
            lv.Columns.Add("", 180);
            lv.Columns.Add("", 400);
            return lv;
        }

        /// <summary>
        /// A page of general and installation rows, the individual updates of a package below
        /// them and the applicable operating systems at the bottom.
        /// </summary>
        private static ListView InitInfoPage(TabPage page, out ListView individual, out Label os)
        {
            // Names follow the page's name: "tabPageLocal" gives "listViewLocal", then
            // "listViewLocalIndividual" and "listViewLocalOS".
            ListView info = NewInfoListView(page.Name.Replace("tabPage", "listView"));
            individual = new ListView();
            individual.Dock = DockStyle.Bottom;
            individual.Height = 80;
            individual.Name = info.Name + "Individual";
            individual.View = System.Windows.Forms.View.List;
            os = new Label();
            os.Dock = DockStyle.Bottom;
            os.Height = 20;
            os.Name = info.Name + "OS";
            // The control added last is docked first, so the OS label sits at the very bottom, the
            // individual list above it, and the info list fills what remains.
            page.Controls.Add(info);
            page.Controls.Add(individual);
            page.Controls.Add(os);
            return info;
        }

        private static void InitTextPage(TabPage page, TextBox textBox, string name)
        {
            textBox.Dock = DockStyle.Fill;
            textBox.Multiline = true;
            textBox.Name = name;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            page.Controls.Add(textBox);
        }

        private static string ColumnTitle(string msgId)
        {
            // Strips the & mnemonic markers so the text fits a column header, e.g. a message
            // "Version in &Local" becomes "Version in Local".
            return LanguageManager.GetMessage(msgId).Replace("&", "");
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Shows the updates of the machine type at the index of
        /// ShowMachineTypePL.CurrentMachineTypeViews.
        /// </summary>
        public void init(string displayName, int index)
        {
            // index must lie within CurrentMachineTypeViews.
            machineTypeView = ShowMachineTypePL.CurrentMachineTypeViews[index];
            labelTitle.Text = displayName;
            labelStatus.Text = "";
            log.Info("Show the updates of machine type " + machineTypeView.MachineType);
            RefreshDynamicTab();
        }

        /// <summary>
        /// Rebuilds the version columns and the detail tabs after the View › Show Updates Column
        /// choice changed, keeping the selection.
        /// </summary>
        public void RefreshDynamicTab()
        {
            // The rows are rebuilt below, so the selected rows' Names are saved here and
            // reselected afterward; a name with no row after the rebuild is dropped.
            List<string> selected = new List<string>();
            foreach (ListViewItem item in listViewUpdates.SelectedItems)
            {
                selected.Add(item.Name);
            }

            // Each flag is one bit of ShowColumnItemRule; with only the local and WSUS bits set,
            // the list gets the three fixed columns plus a local and a WSUS column, and the tabs
            // are local, WSUS, Readme and Change History.
            bool showLocal = (UIConstants.ShowColumnItemRule & UIConstants.ShowLocalColumn) != 0;
            bool showRemote = (UIConstants.ShowColumnItemRule & UIConstants.ShowRemoteColumn) != 0;
            bool showWSUS = (UIConstants.ShowColumnItemRule & UIConstants.ShowWSUSColumn) != 0;

            listViewUpdates.BeginUpdate();
            listViewUpdates.Items.Clear();
            listViewUpdates.Columns.Clear();
            listViewUpdates.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateName"), 220);
            listViewUpdates.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_Category"), 100);
            listViewUpdates.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_Manufacturer"), 90);
            // Same order as the version sub-items of UpdateMainFramePL.CreateUpdateInfoItem.
            if (showLocal)
            {
                listViewUpdates.Columns.Add(tabPageLocal.Text, 100);
            }
            if (showRemote)
            {
                listViewUpdates.Columns.Add(tabPageRemote.Text, 100);
            }
            if (showWSUS)
            {
                listViewUpdates.Columns.Add(tabPageWSUS.Text, 100);
            }
            if (machineTypeView != null)
            {
                List<UpdateInfo> updates = updateMainFramePL.GetUpdateListByMachineType(machineTypeView.MachineType);
                if (updates != null)
                {
                    foreach (UpdateInfo upInfo in updates)
                    {
                        ListViewItem item = updateMainFramePL.CreateUpdateInfoItem(upInfo);
                        if (item != null)
                        {
                            listViewUpdates.Items.Add(item);
                            item.Selected = selected.Contains(item.Name);
                        }
                    }
                }
            }
            listViewUpdates.EndUpdate();

            // Clear only removes the pages; the fields still hold them, so they are added back in
            // a fixed order.
            tabControlDetail.TabPages.Clear();
            if (showLocal)
            {
                tabControlDetail.TabPages.Add(tabPageLocal);
            }
            if (showRemote)
            {
                tabControlDetail.TabPages.Add(tabPageRemote);
            }
            if (showWSUS)
            {
                tabControlDetail.TabPages.Add(tabPageWSUS);
            }
            // Readme and Change History appear only with the local tab and come after the version
            // tabs.
            if (showLocal)
            {
                tabControlDetail.TabPages.Add(tabPageReadme);
                tabControlDetail.TabPages.Add(tabPageChangeHistory);
            }
            // Fills the tabs and actions for the restored selection, or empties them when nothing
            // is selected.
            RefreshSelection();
        }

        /// <summary>
        /// The actions for the selected updates, enabled and tipped by the action rules.
        /// </summary>
        public List<ActionRule.ActionItem> GetActionList()
        {
            // Never returns null, so RefreshActions can iterate the result directly.
            if (machineTypeView == null)
            {
                return new List<ActionRule.ActionItem>();
            }
            List<ActionRule.ActionItem> actions = updateMainFramePL.GetActionRule(SelectedIndexIds(), machineTypeView.MachineType);
            return actions ?? new List<ActionRule.ActionItem>();
        }

        /// <summary>
        /// Checks every update of the machine type on the IBM web site.
        /// </summary>
        public void CheckUpdatesFromWebSite()
        {
            // A null list of views checks every update of the machine type rather than a
            // selection.
            StartCheckUpdates(false, null, LanguageManager.GetMessage("Common_Menu_VersionOnIBM&Site"));
        }

        /// <summary>
        /// Reloads the machine type from the local repository.
        /// </summary>
        public void ReloadFromLocal()
        {
            if (machineTypeView == null)
            {
                return;
            }
            log.Info("Reload the updates of machine type " + machineTypeView.MachineType + " from the repository");
            // Reload first, then rebuild the list from the reloaded data, then let the tree
            // follow.
            updateMainFramePL.ReLoadUpdateFromRepository(machineTypeView.MachineType);
            RefreshDynamicTab();
            OnRefreshTreeView();
        }
        #endregion

        #region Selection and details
        private List<string> SelectedIndexIds()
        {
            List<string> ids = new List<string>();
            foreach (ListViewItem item in listViewUpdates.SelectedItems)
            {
                ids.Add(item.Name);
            }
            return ids;
        }

        private List<UpdateView> SelectedUpdateViews()
        {
            List<UpdateView> views = new List<UpdateView>();
            foreach (string id in SelectedIndexIds())
            {
                UpdateView view = updateMainFramePL.GetUpdateViewInfoByNameMachineID(id, machineTypeView.MachineType);
                // Ids the PL cannot resolve are skipped, so the result may be shorter than the
                // selection.
                if (view != null)
                {
                    views.Add(view);
                }
            }
            return views;
        }

        private void listViewUpdates_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshSelection();
        }

        /// <summary>
        /// Fills the detail tabs with the first selected update and rebuilds the actions.
        /// </summary>
        private void RefreshSelection()
        {
            // With several rows selected only the first drives the detail tabs, while the actions
            // use all of them.
            string id = listViewUpdates.SelectedItems.Count > 0 ? listViewUpdates.SelectedItems[0].Name : null;

            FillInfo(listViewLocal, id == null ? null : Join(updateMainFramePL.CreateLocalGeneralInfoItem(id), updateMainFramePL.CreateInstallationInfoItem(id)));
            FillInfo(listViewLocalIndividual, id == null ? null : updateMainFramePL.CreateIndividualInfoItem(id));
            labelLocalOS.Text = id == null ? "" : updateMainFramePL.GetAppOperationSystemList(id);
            textBoxReadme.Text = id == null ? "" : updateMainFramePL.GetReadmeFile(id);
            textBoxChangeHistory.Text = id == null ? "" : updateMainFramePL.GetCHGFile(id);

            FillInfo(listViewRemote, id == null ? null : Join(updateMainFramePL.CreateRemoteGeneralInfoItem(id), updateMainFramePL.CreateRemoteInstallationInfoItem(id)));
            FillInfo(listViewRemoteIndividual, id == null ? null : updateMainFramePL.CreateRemoteIndividualInfoItem(id));
            labelRemoteOS.Text = id == null ? "" : updateMainFramePL.GetRemoteAppOperationSystemList(id);

            // Setting SelectedIndex to 0 raises SelectedIndexChanged, which fills the WSUS list
            // for the first version; with no versions the list is cleared here instead.
            comboBoxWSUSVersion.Items.Clear();
            List<string> versions = id == null ? null : updateMainFramePL.GetWSUSVersionList(id);
            if (versions != null && versions.Count > 0)
            {
                comboBoxWSUSVersion.Items.AddRange(versions.ToArray());
                comboBoxWSUSVersion.SelectedIndex = 0;
            }
            else
            {
                listViewWSUS.Items.Clear();
            }

            RefreshActions();
        }

        private void comboBoxWSUSVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listViewUpdates.SelectedItems.Count == 0)
            {
                return;
            }
            string id = listViewUpdates.SelectedItems[0].Name;
            // The index is the position in the list from GetWSUSVersionList, which the PL uses to
            // pick that version's details.
            int index = comboBoxWSUSVersion.SelectedIndex;
            FillInfo(listViewWSUS, Join(updateMainFramePL.CreateWSUSGeneralInfoItem(id, index), updateMainFramePL.CreateWSUSPackageInfoItem(id, index)));
        }

        /// <summary>
        /// Null arrays count as empty, so the result is never null.
        /// </summary>
        private static ListViewItem[] Join(ListViewItem[] first, ListViewItem[] second)
        {
            List<ListViewItem> items = new List<ListViewItem>();
            if (first != null)
            {
                items.AddRange(first);
            }
            if (second != null)
            {
                items.AddRange(second);
            }
            return items.ToArray();
        }

        private static void FillInfo(ListView lv, ListViewItem[] items)
        {
            // A null array leaves the list empty.
            lv.Items.Clear();
            if (items != null)
            {
                lv.Items.AddRange(items);
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// One button per action of the rules, named by the action ID.
        /// </summary>
        private void RefreshActions()
        {
            panelActions.SuspendLayout();
            while (panelActions.Controls.Count > 0)
            {
                // Disposing a control removes it from panelActions.Controls, so the count falls
                // each pass and the old buttons are freed.
                panelActions.Controls[0].Dispose();
            }
            foreach (ActionRule.ActionItem action in GetActionList())
            {
                panelActions.Controls.Add(NewActionButton(action, toolTipActions, new EventHandler(this.actionButton_Click)));
            }
            panelActions.ResumeLayout();
        }

        /// <summary>
        /// A button for an action: disabled when the rules say so, with their reasons as tip.
        /// </summary>
        internal static Button NewActionButton(ActionRule.ActionItem action, ToolTip toolTip, EventHandler click)
        {
            Button button = new Button();
            button.Name = action.id;
            button.Text = action.name;
            // The id is also kept in Tag, where actionButton_Click reads it for its switch.
            button.Tag = action.id;
            button.Enabled = action.enable;
            button.FlatStyle = FlatStyle.System;
            // As high as the label needs when it wraps within the button's width.
            Size label = TextRenderer.MeasureText(button.Text, button.Font, new Size(196, 0), TextFormatFlags.WordBreak);
            button.Size = new Size(210, Math.Max(26, label.Height + 10));
            button.TextAlign = ContentAlignment.MiddleLeft;
            // Each "|" in the tip starts a new line, so "a|b" shows as two lines; a null tip sets
            // an empty one.
            toolTip.SetToolTip(button, action.tip == null ? "" : action.tip.Replace("|", Environment.NewLine));
            button.Click += click;
            return button;
        }

        private void actionButton_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            string id = (string)button.Tag;
            log.Info("Action " + id + " on machine type " + machineTypeView.MachineType);
            string mt = machineTypeView.MachineType;
            // An id not listed below does nothing.
            switch (id)
            {
                case UIConstants.RefreshMenuItemID:
                    ReloadFromLocal();
                    break;
                case UIConstants.CheckIBMSiteMenuItemID:
                    StartCheckUpdates(false, null, button.Text);
                    break;
                case UIConstants.CheckIBMSelectedSiteMenuItemID:
                    StartCheckUpdates(false, SelectedUpdateViews(), button.Text);
                    break;
                case UIConstants.CheckWSUSServerMenuItemID:
                    StartCheckUpdates(true, null, button.Text);
                    break;
                case UIConstants.CheckWSUSMenuItemID:
                    StartCheckUpdates(true, SelectedUpdateViews(), button.Text);
                    break;
                case UIConstants.DownloadMenuItemID:
                // Both ids open the same download wizard.
                case UIConstants.NoLicenseDownloadUpdateMenuItemID:
                    ShowWizardAndReload(new FrmDownloadUpdates(SelectedUpdateViews(), mt));
                    break;
                case UIConstants.PublishandDownloadMenuItemID:
                    ShowWizardAndReload(new FrmDownloadAndPublish(SelectedUpdateViews(), mt));
                    break;
                case UIConstants.ImportMenuItemID:
                    ShowWizardAndReload(new FrmImportWizard(new List<string> { mt }));
                    break;
                case UIConstants.PublishMenuItemID:
                    ShowWizardAndReload(new FrmPublishWizard(SelectedUpdateViews(), mt, false));
                    break;
                case UIConstants.CheckExpireMenuItemID:
                // Both expire ids ask first, then open the publish wizard with true; the plain
                // publish action passes false.
                case UIConstants.NoLicenseExpireUpdateMenuItemID:
                    if (MessageUtility.Singleton.ShowMessage(MessageUtility.Singleton.GetMessageByID(UIConstants.MessageName.ExpireUpdatesInfo)) == DialogResult.Yes)
                    {
                        ShowWizardAndReload(new FrmPublishWizard(SelectedUpdateViews(), mt, true));
                    }
                    break;
                case UIConstants.DeleteMenuItemID:
                    DeleteSelectedUpdates(button.Text);
                    break;
                case UIConstants.CreateMenuItemID:
                    CreateSequence(button.Text);
                    break;
            }
        }

        private void ShowWizardAndReload(Form wizard)
        {
            wizard.ShowInTaskbar = false;
            wizard.StartPosition = FormStartPosition.CenterParent;
            // Modal; the wizard is disposed once it closes and the list reloads whatever its
            // result.
            wizard.ShowDialog();
            wizard.Dispose();
            ReloadFromLocal();
        }

        private void StartCheckUpdates(bool wsus, List<UpdateView> views, string title)
        {
            if (machineTypeView == null)
            {
                return;
            }
            CheckUpdatesWorker worker = new CheckUpdatesWorker();
            worker.MachineType = machineTypeView.MachineType;
            // A null list checks the whole machine type.
            worker.UpdateViewList = views;
            // StartWorker attaches the completion handler before the check call, so it is in place
            // when the worker finishes.
            StartWorker(worker.BackgroundWorker, title);
            if (wsus)
            {
                worker.CheckUpdatesFromWSUS();
            }
            else
            {
                worker.CheckUpdatesFromIBMWebSite();
            }
        }

        private void DeleteSelectedUpdates(string title)
        {
            // Anything but Yes cancels the delete.
            if (MessageUtility.Singleton.ShowMessage(LanguageManager.GetMessage("Msg_00322"), title + "?", "CONFIRM") != DialogResult.Yes)
            {
                return;
            }
            DeleteUpdatesWorker worker = new DeleteUpdatesWorker();
            worker.MachineType = machineTypeView.MachineType;
            foreach (UpdateView view in SelectedUpdateViews())
            {
                // Each selected update is passed to the worker as the identity
                // CheckUpdatesWorker.ToIdentity builds.
                worker.UpdateIdentityList.Add(CheckUpdatesWorker.ToIdentity(view));
            }
            StartWorker(worker.BackgroundWorker, title);
            worker.DeleteUpdates();
        }

        /// <summary>
        /// While a worker runs the actions are off and the status shows its title; at the end the
        /// list and the tree are reloaded and a failure is shown.
        /// </summary>
        private void StartWorker(BackgroundWorker worker, string title)
        {
            // Disabling the panel keeps another action from starting while this worker runs.
            panelActions.Enabled = false;
            labelStatus.Text = title + " ...";
            // Each call receives a new worker, so each worker gets exactly one handler.
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                // Result is a success flag and a message; if the work threw, its error message is
                // used with false. E.g. title "Delete" with (false, "x") shows "Delete: x" in the
                // status and an error box.
                KeyValuePair<bool, string> result = e.Error == null ? (KeyValuePair<bool, string>)e.Result : new KeyValuePair<bool, string>(false, e.Error.Message);
                panelActions.Enabled = true;
                labelStatus.Text = title + ": " + result.Value;
                // Rebuilding turns the buttons back on through RefreshActions and shows what the
                // worker changed.
                RefreshDynamicTab();
                OnRefreshTreeView();
                if (!result.Key)
                {
                    MessageUtility.Singleton.ShowMessage(LanguageManager.GetMessage("Msg_00320"), result.Value, "ERROR");
                }
            };
        }

        /// <summary>
        /// Asks for the name of the new sequence package and makes it of the selected updates.
        /// </summary>
        private void CreateSequence(string title)
        {
            string name = AskName(title);
            // Cancel, or a name that trims to empty, stops here.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // The sequence id is made from the name and its file is the id plus ".xml"; an id "S1"
            // gives "S1.xml".
            string id = UpdateManagement.SequenceNameToID(name);
            string msg;
            bool ret = UpdateManagement.CreateLocalSequenceUpdate(name, machineTypeView.MachineType, id, id + ".xml", SelectedUpdateViews(), out msg);
            log.Info("CreateLocalSequenceUpdate " + id + " returns " + ret + ": " + msg);
            labelStatus.Text = title + ": " + msg;
            // The status shows msg on success too; a failure also gets an error box.
            if (!ret)
            {
                MessageUtility.Singleton.ShowMessage(LanguageManager.GetMessage("Msg_00320"), msg, "ERROR");
            }
            // The list is rebuilt to show the new package; refreshTreeView is not raised here.
            RefreshDynamicTab();
        }

        private string AskName(string title)
        {
            using (Form dialog = new Form())
            {
                TextBox textBoxName = new TextBox();
                Button buttonOK = new Button();
                Button buttonCancel = new Button();
                textBoxName.Name = "textBoxName";
                textBoxName.SetBounds(12, 12, 300, 20);
                buttonOK.Name = "buttonOK";
                buttonOK.Text = LanguageManager.GetMessage("Common_Button_&OK");
                buttonOK.DialogResult = DialogResult.OK;
                buttonOK.SetBounds(156, 44, 75, 25);
                buttonCancel.Text = LanguageManager.GetMessage("Common_Button_&Cancel");
                buttonCancel.DialogResult = DialogResult.Cancel;
                buttonCancel.SetBounds(237, 44, 75, 25);
                dialog.Text = title;
                dialog.ClientSize = new Size(324, 80);
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ShowInTaskbar = false;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.Controls.AddRange(new Control[] { textBoxName, buttonOK, buttonCancel });
                // Enter presses OK and Escape presses Cancel.
                dialog.AcceptButton = buttonOK;
                dialog.CancelButton = buttonCancel;
                // The text is read inside the using block, before the dialog is disposed; Cancel
                // returns null.
                return dialog.ShowDialog() == DialogResult.OK ? textBoxName.Text.Trim() : null;
            }
        }

        private void OnRefreshTreeView()
        {
            // Without subscribers nothing happens.
            if (refreshTreeView != null)
            {
                refreshTreeView();
            }
        }
        #endregion
    }
}
