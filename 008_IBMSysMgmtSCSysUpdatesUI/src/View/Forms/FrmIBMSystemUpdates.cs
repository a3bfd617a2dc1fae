using System;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using System.Diagnostics;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.MachineType;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;


namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    public class FrmIBMSystemUpdates : Form
    {
        /// <summary>
        /// These names are shared with other executables. CheckSameProcessRun creates this one, and
        /// CheckPostActionRun only opens the other, so changing either string stops them from
        /// seeing each other.
        /// </summary>
        private const string MUTEX_SYSUPDATES_UUID = "{AF7C273C-0968-458c-AF68-CBEBF63A287E}";
        private const string MUTEX_POSTACTION_UUID = "{29381AA5-B4BD-42ed-8282-2D0DEB7A4A29}";

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Home");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("All Updates");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("My Machines");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmIBMSystemUpdates));
            this.menuStripMain = new System.Windows.Forms.MenuStrip();
            this.ToolStripMenuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setupWizardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItemView = new System.Windows.Forms.ToolStripMenuItem();
            this.showUpdatesColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.versionInLocalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.versionOnRemoteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.versionOnWSUSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.retrieveRemoteDeploymentResultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.webToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.treeViewMain = new System.Windows.Forms.TreeView();

            this.imageListForTreeView = new System.Windows.Forms.ImageList(this.components);
            this.panelUserControlContainer = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.menuStripMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStripMain
            // 
            this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemFile,
            this.ToolStripMenuItemEdit,
            this.ToolStripMenuItemView,
            this.actionToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStripMain.Location = new System.Drawing.Point(0, 0);
            this.menuStripMain.Name = "menuStripMain";
            this.menuStripMain.Size = new System.Drawing.Size(984, 25);
            this.menuStripMain.TabIndex = 0;

            // 
            // ToolStripMenuItemFile
            // 
            this.ToolStripMenuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.ToolStripMenuItemFile.Name = "ToolStripMenuItemFile";
            this.ToolStripMenuItemFile.Size = new System.Drawing.Size(39, 21);
            this.ToolStripMenuItemFile.Text = "&File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(96, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // ToolStripMenuItemEdit
            // 
            this.ToolStripMenuItemEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preferencesToolStripMenuItem,
            this.setupWizardToolStripMenuItem});
            this.ToolStripMenuItemEdit.Name = "ToolStripMenuItemEdit";
            this.ToolStripMenuItemEdit.Size = new System.Drawing.Size(42, 21);
            this.ToolStripMenuItemEdit.Text = "&Edit";
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.preferencesToolStripMenuItem.Text = "&Preferences";
            this.preferencesToolStripMenuItem.Click += new System.EventHandler(this.preferencesToolStripMenuItem_Click);
            // 
            // setupWizardToolStripMenuItem
            // 
            this.setupWizardToolStripMenuItem.Name = "setupWizardToolStripMenuItem";
            this.setupWizardToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.setupWizardToolStripMenuItem.Text = "&Setup Wizard";
            this.setupWizardToolStripMenuItem.Click += new System.EventHandler(this.setupWizardToolStripMenuItem_Click);
            // 
            // ToolStripMenuItemView
            // 
            this.ToolStripMenuItemView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showUpdatesColumnToolStripMenuItem});
            this.ToolStripMenuItemView.Name = "ToolStripMenuItemView";
            this.ToolStripMenuItemView.Size = new System.Drawing.Size(47, 21);
            this.ToolStripMenuItemView.Text = "&View";
            // 
            // showUpdatesColumnToolStripMenuItem
            // 
            this.showUpdatesColumnToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.versionInLocalToolStripMenuItem,
            this.versionOnRemoteToolStripMenuItem,
            this.versionOnWSUSToolStripMenuItem});
            this.showUpdatesColumnToolStripMenuItem.Name = "showUpdatesColumnToolStripMenuItem";
            this.showUpdatesColumnToolStripMenuItem.Size = new System.Drawing.Size(208, 22);
            this.showUpdatesColumnToolStripMenuItem.Text = "&Show Updates Column";
            // 
            // versionInLocalToolStripMenuItem
            // 
            this.versionInLocalToolStripMenuItem.Name = "versionInLocalToolStripMenuItem";
            this.versionInLocalToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.versionInLocalToolStripMenuItem.Text = "Version in &Local";
            this.versionInLocalToolStripMenuItem.Click += new System.EventHandler(this.versionInLocalToolStripMenuItem_Click);
            // 
            // versionOnRemoteToolStripMenuItem
            // 
            this.versionOnRemoteToolStripMenuItem.Name = "versionOnRemoteToolStripMenuItem";
            this.versionOnRemoteToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.versionOnRemoteToolStripMenuItem.Text = "Version on IBM &Site";
            this.versionOnRemoteToolStripMenuItem.Click += new System.EventHandler(this.versionOnRemoteToolStripMenuItem_Click);
            // 
            // versionOnWSUSToolStripMenuItem
            // 
            this.versionOnWSUSToolStripMenuItem.Name = "versionOnWSUSToolStripMenuItem";
            this.versionOnWSUSToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this.versionOnWSUSToolStripMenuItem.Text = "Version on &WSUS";
            this.versionOnWSUSToolStripMenuItem.Click += new System.EventHandler(this.versionOnWSUSToolStripMenuItem_Click);
            // 
            // actionToolStripMenuItem
            // 
            this.actionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem,
            this.reportUpdatesToolStripMenuItem,
            this.retrieveRemoteDeploymentResultToolStripMenuItem});
            this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
            this.actionToolStripMenuItem.Size = new System.Drawing.Size(56, 21);
            this.actionToolStripMenuItem.Text = "&Action";
            this.actionToolStripMenuItem.Click += new System.EventHandler(this.actionToolStripMenuItem_Click);
            // 
            // upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem
            // 
            this.upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem.Name = "upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem";
            this.upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem.Size = new System.Drawing.Size(433, 22);
            this.upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem.Text = "&Upgrade UXSPi and Check Latest Machines";
            this.upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem.Click += new System.EventHandler(this.upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem_Click);
            // 
            // reportUpdatesToolStripMenuItem
            // 
            this.reportUpdatesToolStripMenuItem.Name = "reportUpdatesToolStripMenuItem";
            this.reportUpdatesToolStripMenuItem.Size = new System.Drawing.Size(433, 22);
            this.reportUpdatesToolStripMenuItem.Text = "&Generate Updates Comparison Report";
            this.reportUpdatesToolStripMenuItem.Click += new System.EventHandler(this.reportUpdatesToolStripMenuItem_Click);
            // 
            // retrieveRemoteDeploymentResultToolStripMenuItem
            // 
            this.retrieveRemoteDeploymentResultToolStripMenuItem.Name = "retrieveRemoteDeploymentResultToolStripMenuItem";
            this.retrieveRemoteDeploymentResultToolStripMenuItem.Size = new System.Drawing.Size(433, 22);
            this.retrieveRemoteDeploymentResultToolStripMenuItem.Text = "&Remotely View Journal of Update Deployments for Endpoints";
            this.retrieveRemoteDeploymentResultToolStripMenuItem.Click += new System.EventHandler(this.retrieveRemoteDeploymentResultToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.licenseToolStripMenuItem,
            this.webToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(47, 21);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            //
            // licenseToolStripMenuItem
            // 
            this.licenseToolStripMenuItem.Name = "licenseToolStripMenuItem";
            this.licenseToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.licenseToolStripMenuItem.Text = "&License";
            this.licenseToolStripMenuItem.Click += new System.EventHandler(this.licenseToolStripMenuItem_Click);
            // 
            // webToolStripMenuItem
            // 
            this.webToolStripMenuItem.Name = "webToolStripMenuItem";
            this.webToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.webToolStripMenuItem.Text = "&Web Reference";
            this.webToolStripMenuItem.Click += new System.EventHandler(this.webToolStripMenuItem_Click);
            // 
            // treeViewMain
            // 
            this.treeViewMain.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeViewMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewMain.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewMain.HideSelection = false;
            this.treeViewMain.ImageIndex = 0;
            this.treeViewMain.ImageList = this.imageListForTreeView;
            this.treeViewMain.Location = new System.Drawing.Point(0, 0);
            this.treeViewMain.Name = "treeViewMain";
            treeNode5.ImageIndex = 0;
            treeNode5.Name = "Node0Home";
            treeNode5.SelectedImageKey = "Home";
            treeNode5.Text = "Home";
            treeNode6.ImageIndex = 1;
            treeNode6.Name = "AllUpdates";
            treeNode6.SelectedImageKey = "AllUpdates";
            treeNode6.Text = "All Updates";
            treeNode7.ImageIndex = 2;
            treeNode7.Name = "MyMachines";
            treeNode7.SelectedImageKey = "MyMachines";
            treeNode7.Text = "My Machines";
            this.treeViewMain.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode5,
            treeNode6,
            treeNode7});
            this.treeViewMain.SelectedImageIndex = 0;
            this.treeViewMain.Size = new System.Drawing.Size(236, 733);
            this.treeViewMain.TabIndex = 0;
            this.treeViewMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMain_AfterSelect);
            this.treeViewMain.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewMain_NodeMouseClick);
            // 
            // imageListForTreeView
            // 
            this.imageListForTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListForTreeView.ImageStream")));
            this.imageListForTreeView.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListForTreeView.Images.SetKeyName(0, "Home");
            this.imageListForTreeView.Images.SetKeyName(1, "AllUpdates");
            this.imageListForTreeView.Images.SetKeyName(2, "MyMachines");
            this.imageListForTreeView.Images.SetKeyName(3, "Arrow");
            this.imageListForTreeView.Images.SetKeyName(4, "Error");
            this.imageListForTreeView.Images.SetKeyName(5, "Error2");
            // 
            // panelUserControlContainer
            // 
            this.panelUserControlContainer.AutoScroll = true;
            this.panelUserControlContainer.BackColor = System.Drawing.SystemColors.Control;
            this.panelUserControlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelUserControlContainer.Location = new System.Drawing.Point(0, 0);
            this.panelUserControlContainer.Margin = new System.Windows.Forms.Padding(0);
            this.panelUserControlContainer.Name = "panelUserControlContainer";
            this.panelUserControlContainer.Size = new System.Drawing.Size(736, 733);
            this.panelUserControlContainer.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeViewMain);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panelUserControlContainer);
            this.splitContainer1.Size = new System.Drawing.Size(984, 737);
            this.splitContainer1.SplitterDistance = 240;
            this.splitContainer1.TabIndex = 2;
            // 
            // FrmIBMSystemUpdates
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 762);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStripMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStripMain;
            this.Name = "FrmIBMSystemUpdates";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IBM System Updates";
            this.Load += new System.EventHandler(this.FrmIBMSystemUpdates_Load);
            this.Shown += new System.EventHandler(this.FrmIBMSystemUpdates_Shown);
            this.menuStripMain.ResumeLayout(false);
            this.menuStripMain.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStripMain;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemFile;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemEdit;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemView;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem preferencesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setupWizardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showUpdatesColumnToolStripMenuItem;
        private System.Windows.Forms.TreeView treeViewMain;
        private System.Windows.Forms.ImageList imageListForTreeView;
        private System.Windows.Forms.Panel panelUserControlContainer;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ToolStripMenuItem actionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reportUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem webToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem versionInLocalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem versionOnRemoteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem versionOnWSUSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem retrieveRemoteDeploymentResultToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licenseToolStripMenuItem;

        #region UserControl

        #region Definition
        private UCUpdatesAllUpdates ucAllUpdates;
        private UCUpdatesAvailable ucAvailable;
        private UCUpdatesHome ucHome;
        private UCUpdatesMyMachines ucMyMachines;
        private UCUpdatesUnavailable ucUnavailable;

        #endregion

        #endregion

        #region Definition

        private IBM.SysMgmt.Common.Log.ILog myLog;

        #endregion

        #region Constructor

        /// <summary>
        /// The field initializer runs before the constructor body, so this object exists before
        /// logging is set up.
        /// </summary>
        private ShowMachineTypePL smtp = new ShowMachineTypePL();
        public FrmIBMSystemUpdates()
        {
            InitLog();

            CheckConditionForLaunch();

            Configuration.ConfigurationManagement.InitUxliteFile();

            // InitUILanguage must follow this call, because it overwrites the texts of the menu
            // items and tree nodes created here.
            InitializeComponent();

            InitUILanguage();
        }

        private void InitUILanguage()
        {
            IBM.SysMgmt.Common.License.EntitlementManager.Language.LanguageInit.ProductRegistryPath = Language.LanguageHelper.ProductRegistryPath;
            IBM.SysMgmt.Common.License.EntitlementManager.LicenseEntitlement.InitInvokerToolName(Language.LanguageHelper.LanguageManager.GetMessage("Msg_00001"));
            this.Text = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00001");
            //Menu
            this.ToolStripMenuItemFile.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&File");
            this.ToolStripMenuItemEdit.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&Edit");
            this.ToolStripMenuItemView.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&View");
            this.exitToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&Exit");
            this.preferencesToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&Preferences");
            this.setupWizardToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&SetupWizard");
            this.showUpdatesColumnToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&ShowUpdatesColumn");
            this.actionToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&Action");
            this.upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&UpgradeUXSPi");
            this.reportUpdatesToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&GenerateUpdatesComparisonReport");
            this.helpToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&Help");
            this.aboutToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&About");
            this.webToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&WebReference");
            this.versionInLocalToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_VersionIn&Local");
            this.versionOnRemoteToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_VersionOnIBM&Site");
            this.versionOnWSUSToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_VersionOn&WSUS");
            this.retrieveRemoteDeploymentResultToolStripMenuItem.Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&RemotelyViewJournal");
            this.licenseToolStripMenuItem.Text= Language.LanguageHelper.LanguageManager.GetMessage("Common_Menu_&License");
           
            //Tree
            this.treeViewMain.Nodes[0].Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_TreeNode_Home");
            this.treeViewMain.Nodes[1].Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_TreeNode_AllUpdates");
            this.treeViewMain.Nodes[2].Text = Language.LanguageHelper.LanguageManager.GetMessage("Common_TreeNode_MyMachines");
    
        }

        private void InitLog()
        {
            DateTime CT = System.DateTime.Now;
            // Fields are not zero-padded: minute 5 is written as "5", not "05". A backtick
            // separates the time parts because a colon is not allowed in Windows file names. Two
            // launches within the same second produce the same name.
            string logName = CT.Year.ToString() + "-"
                + CT.Month.ToString() + "-"
                + CT.Day.ToString() + "_"
                + CT.Hour.ToString() + "`"
                + CT.Minute.ToString() + "`"
                + CT.Second.ToString() + ".log";

            IBM.SysMgmt.Common.Log.LogGlobalConfig.InitLogModule(System.IO.Path.Combine(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"), logName));
            myLog = IBM.SysMgmt.Common.Log.LogManager.GetLogObject(UIConstants.LogName.FrmIBMSystemUpdates);
        }

        public static void initPreferenceToBackground()
        {
            IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.IPersistence ip = Persistence.PersistenceManager.Singleton.GetPersistenceObject(typeof(IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration.Preference));

            Preference p = null;
            // The default repository directory is created whenever Validator.isFilePath rejects
            // it, before any stored preference is examined.
            if (!IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.Validator.isFilePath(UIConstants.DefaultRepository))
            {
                System.IO.Directory.CreateDirectory(UIConstants.DefaultRepository);
            }

            // A stored preference that is null or reports IsEmpty is treated as absent and
            // replaced by a fresh default set, which is saved at once.
            if (ip != null && !(ip as Preference).IsEmpty())
            {
                p = ip as Preference;

                // A stored preference keeps its values. Only a rejected LocalRepository is reset
                // to the default, and the change is written back.
                if (!IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.Validator.isFilePath(p.LocalRepository))
                {
                    /**
                     * case: 
                     *     Local repository exits in preference but is empty, 
                     *     reset local repository with default repository.
                     *     and save it in the DB.
                     */
                    p.LocalRepository = UIConstants.DefaultRepository;
                    Persistence.PersistenceManager.Singleton.UpdatePersistenceData<Preference>(p);
                }
            }
            else
            {
                p = new Preference();
                p.LicenseInfoList = new System.Collections.Generic.List<Preference.LicenseInfo>();
                p.LocalRepository = UIConstants.DefaultRepository;
                p.OutBoundConnect = new OutBoundConnectivity();
                p.OutBoundConnect.InternetStatus = UIConstants.ConnectDirectly;
                p.OutBoundConnect.bAuthenticate = false;
                p.OutBoundConnect.HostName = "";
                p.OutBoundConnect.SetPassword("");
                p.OutBoundConnect.UserName = "";
                p.UXSPIVersion = "";
                p.WSUSSetting = new WSUSSetting();
                p.WSUSSetting.bLocalUpdateServer = true;
                p.WSUSSetting.bUseSSL = false;
                p.WSUSSetting.Name = "";
                p.WSUSSetting.SigningCertificate = "";
                Persistence.PersistenceManager.Singleton.UpdatePersistenceData<Preference>(p);
            }


            // Pushes each preference value into ConfigurationManagement. Every later reader sees
            // these values, not the stored preference.
            SysUpdates.Configuration.ConfigurationManagement.SetWsusServerLocalLocation(p.WSUSSetting.bLocalUpdateServer);
            SysUpdates.Configuration.ConfigurationManagement.SetWsusServerHostAddr(p.WSUSSetting.Name);
            // A null port becomes 0. Any other text goes through int.Parse, which throws on
            // non-numeric input. When called from the Load handler, that exception lands in its
            // catch, and every step after this one is skipped.
            if (p.WSUSSetting.Port == null)
            {
                SysUpdates.Configuration.ConfigurationManagement.SetWsusServerPort(0);
            }
            else
            {
                SysUpdates.Configuration.ConfigurationManagement.SetWsusServerPort(int.Parse(p.WSUSSetting.Port));
            }
            SysUpdates.Configuration.ConfigurationManagement.SetWsusServerSSL(p.WSUSSetting.bUseSSL);
            SysUpdates.Configuration.ConfigurationManagement.SetWsusServerCertPath(p.WSUSSetting.SigningCertificate);
            SysUpdates.Configuration.ConfigurationManagement.SetnetConnectivityChoose(p.OutBoundConnect.InternetStatus);
            SysUpdates.Configuration.ConfigurationManagement.SetnetConnectivityHostName(p.OutBoundConnect.HostName);
            if (p.OutBoundConnect.Port == null)
            {
                SysUpdates.Configuration.ConfigurationManagement.SetnetConnectivityHostPort(0);
            }
            else
            {
                SysUpdates.Configuration.ConfigurationManagement.SetnetConnectivityHostPort(int.Parse(p.OutBoundConnect.Port));
            }
            SysUpdates.Configuration.ConfigurationManagement.SetnetConnectivityAuth(p.OutBoundConnect.bAuthenticate);
            SysUpdates.Configuration.ConfigurationManagement.SetnetConnectivityAuthUserName(p.OutBoundConnect.UserName);
            SysUpdates.Configuration.ConfigurationManagement.SetnetConnectivityAuthUserPwd(p.OutBoundConnect.GetPassword());
            SysUpdates.Configuration.ConfigurationManagement.SetUpdateRepositoryPath(p.LocalRepository);
        }
        #endregion

        #region Event Handler

        private void FrmIBMSystemUpdates_Load(object sender, EventArgs e)
        {
            try
            {
                // Runs before the user controls exist. It reads and adjusts
                // UIConstants.ShowColumnItemRule, which the controls may use when built.
                InitViewMenuItem();

                ucAllUpdates = new UCUpdatesAllUpdates();
                ucAvailable = new UCUpdatesAvailable();
                ucHome = new UCUpdatesHome();
                ucMyMachines = new UCUpdatesMyMachines(this);
                ucUnavailable = new UCUpdatesUnavailable();

                ucMyMachines.refreshTreeView += new UCUpdatesMyMachines.refreshEventHandler(updateTreeViewNodes);
                ucAvailable.refreshTreeView += new UCUpdatesAvailable.RefreshMachineTypeTreeEventHandle(updateTreeViewNodes);
                // ucAvailable must already be constructed here, since its method is bound as the
                // handler.
                ucUnavailable.getActionList += new UCUpdatesUnavailable.GetActionListEventHandle(ucAvailable.GetActionList);
                ucHome.GoToMyMachinePage += new UCUpdatesHome.GTMyMachineButtonHandler(GoToMyMachinePage);

                // Home is shown before preferences are loaded and before the tree is rebound.
                SelectUC(ucHome);
                initPreferenceToBackground();
                myLog.Info("FrmIBMSystemUpdates Loaded.");
                updateTreeViewNodes();
                treeViewMain.ExpandAll();
                SysUpdates.Configuration.ConfigurationManagement.InitToolLicenseModule();
            }
            catch (Exception ex)
            {
                // Any failure is only logged. The form still opens with whatever steps completed,
                // and later handlers may meet null user controls.
                myLog.Error("FrmIBMSystemUpdates_Load failed with error message : " + ex.Message);
            }
        }

        public void InitViewMenuItem()
        {
            if (IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.Validator.IsAuthorized())
            {
                versionOnWSUSToolStripMenuItem.Enabled = true;
            }
            else
            {
                versionOnWSUSToolStripMenuItem.Enabled = false;
            }

            IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.IPersistence ip = Persistence.PersistenceManager.Singleton.GetPersistenceObject(typeof(IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration.Preference));
            Preference p = null;
            if (ip != null && !(ip as Preference).IsEmpty())
            {
                p = ip as Preference;
                // A rule of 0 means none was saved. The in-memory preference takes the current
                // default, which is not written back here. Otherwise the saved rule replaces the
                // static one.
                if (p.ColumnItemRule == 0)
                {
                    p.ColumnItemRule = UIConstants.ShowColumnItemRule;
                }
                else
                {
                    UIConstants.ShowColumnItemRule = p.ColumnItemRule;
                }
            }

            // Without authorization, only a single column is allowed. Any combination showing more
            // than one column falls back to local only.
            if (GetViewColumnNumber() > 1 && !IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.Validator.IsAuthorized())
            {
                UIConstants.ShowColumnItemRule = UIConstants.ShowLocalColumn;
            }

            if ((UIConstants.ShowColumnItemRule & UIConstants.ShowLocalColumn) != 0)
            {
                versionInLocalToolStripMenuItem.Checked = true;
            }
            if ((UIConstants.ShowColumnItemRule & UIConstants.ShowRemoteColumn) != 0)
            {
                versionOnRemoteToolStripMenuItem.Checked = true;
            }
            // The WSUS item is checked only when authorized, which matches GetViewColumnNumber
            // ignoring the WSUS bit otherwise.
            if ((UIConstants.ShowColumnItemRule & UIConstants.ShowWSUSColumn) != 0 && IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.Validator.IsAuthorized())
            {
                versionOnWSUSToolStripMenuItem.Checked = true;
            }
        }
        public void updateTreeViewNodes()
        {
            // Refreshes ShowMachineTypePL.CurrentMachineTypeViews before DataBind reads it.
            smtp.GetMachineTypesViewListByAddedMachine();

            // DataBind rebuilds the nodes, so the selection is remembered by text and restored by
            // text afterwards.
            string selectedItemText = "";

            if (treeViewMain.SelectedNode != null)
            {
                selectedItemText = treeViewMain.SelectedNode.Text;
            }

            smtp.DataBind(treeViewMain, "AllUpdates", ShowMachineTypePL.CurrentMachineTypeViews);

            // Searches only top-level nodes and their direct children. The first node whose text
            // matches wins. With no match, the selection is left as DataBind left it.
            foreach (TreeNode tnForAllUpdatesNode in treeViewMain.Nodes)
            {
                if (selectedItemText == tnForAllUpdatesNode.Text)
                {
                    // Assigning SelectedNode raises AfterSelect, which swaps the displayed user
                    // control.
                    treeViewMain.SelectedNode = tnForAllUpdatesNode;
                    return;
                }

                foreach (TreeNode tnForMachineTypesNode in tnForAllUpdatesNode.Nodes)
                {
                    if (selectedItemText == tnForMachineTypesNode.Text)
                    {
                        treeViewMain.SelectedNode = tnForMachineTypesNode; return;
                    }
                }
            }
        }
        public void GoToMyMachinePage()
        {
            // IndexOfKey looks up the node Name ("MyMachines" in the designer), not its localized
            // text. It returns -1 when absent, and indexing with -1 throws.
            int index = this.treeViewMain.Nodes.IndexOfKey("MyMachines");
            this.treeViewMain.SelectedNode = this.treeViewMain.Nodes[index];
        }
        private void SelectUC(UserControl uc)
        {
            // Clear removes without disposing. The user controls live in fields and are reused on
            // each switch.
            panelUserControlContainer.Controls.Clear();

            uc.Parent = panelUserControlContainer;
            uc.Dock = DockStyle.Fill;

            panelUserControlContainer.Controls.Add(uc);
        }
        private void treeViewMain_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Top-level nodes are told apart by localized text. The keys here must match the ones
            // InitUILanguage used to set the node texts. Levels below 1 are ignored.
            switch (e.Node.Level)
            {
                case 0:
                    if (e.Node.Text == Language.LanguageHelper.LanguageManager.GetMessage("Common_TreeNode_Home"))
                    {
                        SelectUC(ucHome);
                    }
                    else if (e.Node.Text == Language.LanguageHelper.LanguageManager.GetMessage("Common_TreeNode_AllUpdates"))
                    {
                    }
                    else if (e.Node.Text == Language.LanguageHelper.LanguageManager.GetMessage("Common_TreeNode_MyMachines"))
                    {
                        SelectUC(ucMyMachines);
                    }

                    break;

                case 1:
                    // The child's Index is used as a position in CurrentMachineTypeViews. This
                    // assumes DataBind adds the children in the same order as that list.
                    ucAvailable.init(e.Node.Text, e.Node.Index);

                    if (ShowMachineTypePL.CurrentMachineTypeViews[e.Node.Index].HasUpdates)
                    {
                        SelectUC(ucAvailable);
                    }
                    else if (!ShowMachineTypePL.CurrentMachineTypeViews[e.Node.Index].HasUpdates)
                    {
                        ucUnavailable.init(ShowMachineTypePL.CurrentMachineTypeViews[e.Node.Index]);
                        SelectUC(ucUnavailable);
                    }
                    break;
            }
        }

        public void ActiveUCUpdatesUnavailableAndCheckUpdatesFromWeb(MachineTypeView mtv)
        {
            // Selecting All Updates first and then the child makes AfterSelect run with the child
            // node, which initialises ucAvailable for that machine type before the web check.
            int index = this.treeViewMain.Nodes.IndexOfKey("AllUpdates");

            this.treeViewMain.SelectedNode = this.treeViewMain.Nodes[index];

            TreeNodeCollection tnc = this.treeViewMain.Nodes[index].Nodes;

            int selectNodeIdx = -1;

            for (int i = 0; i < tnc.Count; i++)
            {
                if (tnc[i].Text == mtv.MachineTypeDisplayName)
                {
                    selectNodeIdx = i;
                    break;
                }
            }

            // No child with a matching display name leaves All Updates selected, and no web check
            // is run.
            if (selectNodeIdx > -1)
            {
                this.treeViewMain.SelectedNode = tnc[selectNodeIdx];
                ucAvailable.CheckUpdatesFromWebSite();
            }
        }

        public void ReloadFromLocal(MachineTypeView mtv)
        {
            // When a matching node exists, a reload runs both before and after the reselection.
            // Otherwise it runs once.
            ucAvailable.ReloadFromLocal();

            int index = this.treeViewMain.Nodes.IndexOfKey("AllUpdates");

            this.treeViewMain.SelectedNode = this.treeViewMain.Nodes[index];

            TreeNodeCollection tnc = this.treeViewMain.Nodes[index].Nodes;

            int selectNodeIdx = -1;

            for (int i = 0; i < tnc.Count; i++)
            {
                if (tnc[i].Text == mtv.MachineTypeDisplayName)
                {
                    selectNodeIdx = i;
                    break;
                }
            }

            if (selectNodeIdx > -1)
            {
                this.treeViewMain.SelectedNode = tnc[selectNodeIdx];
                ucAvailable.ReloadFromLocal();
            }
        }
        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrmPreferences frm = new FrmPreferences();
            frm.ShowInTaskbar = false;
            frm.StartPosition = FormStartPosition.CenterParent;
            // A form shown with ShowDialog is not disposed on close, hence the explicit Dispose.
            frm.ShowDialog();
            frm.Dispose();
            return;
        }

        private void setupWizardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrmSetupWizard frm = new FrmSetupWizard();
            // When IsRunning is true, no dialog is shown, but the form is still disposed.
            if (!frm.IsRunning)
            {
                frm.ShowInTaskbar = false;
                frm.StartPosition = FormStartPosition.CenterParent;
                frm.ShowDialog();
            }
            frm.Dispose();
            return;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Every close path goes through this confirmation, including the Exit menu item.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (System.Windows.Forms.DialogResult.Yes == IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.MessageUtility.Singleton.ShowMessage(IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.MessageUtility.Singleton.GetMessageByID("SCCM1006C")))
            {
                myLog.Info("User confirm to exit the application. The application exit normally");
                // The log module's exit flags are set before the base handler runs.
                IBM.SysMgmt.Common.Log.LogGlobalConfig.main_exit = true;
                IBM.SysMgmt.Common.Log.LogGlobalConfig.force_exit = true;
                // Exceptions from the base Closing handling are swallowed, so a confirmed exit is
                // not interrupted.
                try
                {
                    base.OnClosing(e);
                }
                catch
                {

                }
                return;
            }
            else
            {
                // Cancelling keeps the form open.
                e.Cancel = true;
                myLog.Info("User cancelled the exit operation.");
                return;
            }
        }

        private void testToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrmSetupWizard frm = new FrmSetupWizard();
            frm.ShowInTaskbar = false;
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.ShowDialog();
        }

        private void webToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("IEXPLORE.EXE", "http://www.vendor.example/systems/management/director/partners/microsoft/");
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox frm = new AboutBox();
            frm.ShowInTaskbar = false;
            frm.StartPosition = FormStartPosition.CenterScreen;

            frm.ShowDialog();
            return;
        }

        private void publishWizardTestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
        }

        private void treeViewMain_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Makes any mouse button select the clicked node. Clicking the node that is already
            // selected raises no AfterSelect.
            treeViewMain.SelectedNode = e.Node;
        }

        private void upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrmUpgradeUXSPI frm = new FrmUpgradeUXSPI();
            frm.ShowDialog();
        }

        private void reportUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrmReportUpdatesWizard frm = new FrmReportUpdatesWizard(null);
            frm.ShowInTaskbar = false;
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.ShowDialog();
        }

        private void licenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IBM.SysMgmt.Common.License.EntitlementManager.LicenseEntitlement.ShowLicenseInfoDialogue();
        }

        private void retrieveRemoteDeploymentResultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Configuration.AppCmd.RetrieveDeploymentLaunch();
        }

        private void CheckConditionForLaunch()
        {
            string msgBeforeExit = "";
            if (CheckSameProcessRun(out msgBeforeExit))
            {
                MessageBox.Show(msgBeforeExit, Language.LanguageHelper.LanguageManager.GetMessage("Msg_00239"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                myLog.Warn(msgBeforeExit);
                // Kill ends the process immediately. Nothing after this point in the constructor
                // runs, and no finally blocks or closing handlers execute.
                Process proc = Process.GetCurrentProcess();
                proc.Kill();
            }

            if (CheckPostActionRun(out msgBeforeExit))
            {
                MessageBox.Show(msgBeforeExit, Language.LanguageHelper.LanguageManager.GetMessage("Msg_00240"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                myLog.Warn(msgBeforeExit);
                Process proc = Process.GetCurrentProcess();
                proc.Kill();
            }
        }

        /// <summary>
        /// Static so the Mutex object stays referenced for the life of the process. That keeps its
        /// handle open, so the name stays visible to later launches even after ReleaseMutex.
        /// </summary>
        private static Mutex SYSUPDATES_RUN = null;
        private bool CheckSameProcessRun(out string msg)
        {
            bool isProgramStillRunning = false;
            msg = "";

            // The out value is true only when this call created the named mutex. False means
            // another process already holds a handle to it, and the method reports a duplicate.
            SYSUPDATES_RUN = new Mutex(true, MUTEX_SYSUPDATES_UUID, out isProgramStillRunning);
            if (!isProgramStillRunning)
            {
                msg = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00241");
                return true;
            }
            // Ownership is given up at once, but the handle stays open through the static field. A
            // second instance therefore still gets false for creation.
            SYSUPDATES_RUN.ReleaseMutex();

            // A second check by process scan, matched on the executable's original file name
            // rather than on the mutex.
            isProgramStillRunning = GetRunningProcess("IBM.SysMgmt.SC.SysUpdates.UI.exe");

            if (isProgramStillRunning)
            {
                msg = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00242");
            }
            else
            {
                msg = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00243");
                myLog.Info(msg);
            }

            return isProgramStillRunning;
        }

        private static Mutex POSTACTION_RUN = null;
        private bool CheckPostActionRun(out string msg)
        {
            msg = "";
            bool isProgramStillRunning = false ;

            try
            {
                // Succeeds only if some other process has created this mutex. This class never
                // creates it. Any exception, including the one for a missing name, falls through
                // to the process scan.
                POSTACTION_RUN = Mutex.OpenExisting(MUTEX_POSTACTION_UUID);
                msg = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00244");
                return true;
            }
            catch
            {
                // While the setup wizard executable is running, launch is refused even if the
                // mutex is absent.
                isProgramStillRunning = GetRunningProcess("IBM.SysMgmt.SC.SysUpdates.SetupWizard.exe");

                if (isProgramStillRunning)
                {
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00245");
                }
                else
                {
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("Msg_00246");
                    myLog.Info(msg);
                }
            }

            return isProgramStillRunning;
        }


        #endregion


        private void versionInLocalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Checking a column adds its bit when authorized. Without authorization it replaces
            // the whole rule, so exactly one of local or remote is shown.
            if (!this.versionInLocalToolStripMenuItem.Checked)
            {
                if (IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.Validator.IsAuthorized())
                {
                    this.versionInLocalToolStripMenuItem.Checked = true;
                    UIConstants.ShowColumnItemRule |= UIConstants.ShowLocalColumn;
                    ucAvailable.RefreshDynamicTab();
                }
                else
                {
                    this.versionInLocalToolStripMenuItem.Checked = true;
                    this.versionOnRemoteToolStripMenuItem.Checked = false;
                    UIConstants.ShowColumnItemRule = UIConstants.ShowLocalColumn;
                    ucAvailable.RefreshDynamicTab();
                }
            }
            else
            {
                // A column is unchecked only if more than one column is showing, so at least one
                // column always stays visible.
                if (GetViewColumnNumber() > 1)
                {
                    this.versionInLocalToolStripMenuItem.Checked = false;
                    UIConstants.ShowColumnItemRule &= (~UIConstants.ShowLocalColumn);
                    ucAvailable.RefreshDynamicTab();
                }
            }
        }

        private void versionOnRemoteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!this.versionOnRemoteToolStripMenuItem.Checked)
            {
                if (IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.Validator.IsAuthorized())
                {
                    this.versionOnRemoteToolStripMenuItem.Checked = true;
                    UIConstants.ShowColumnItemRule |= UIConstants.ShowRemoteColumn;
                    ucAvailable.RefreshDynamicTab();
                }
                else
                {
                    this.versionInLocalToolStripMenuItem.Checked = false;
                    this.versionOnRemoteToolStripMenuItem.Checked = true;
                    UIConstants.ShowColumnItemRule = UIConstants.ShowRemoteColumn;
                    ucAvailable.RefreshDynamicTab();
                }
                
            }
            else
            {
                if (GetViewColumnNumber() > 1)
                {
                    this.versionOnRemoteToolStripMenuItem.Checked = false;
                    UIConstants.ShowColumnItemRule &= (~UIConstants.ShowRemoteColumn);
                    ucAvailable.RefreshDynamicTab();
                }
            }
        }

        private void versionOnWSUSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // There is no authorization test here. InitViewMenuItem disables this item when not
            // authorized.
            if (!this.versionOnWSUSToolStripMenuItem.Checked)
            {
                this.versionOnWSUSToolStripMenuItem.Checked = true;
                UIConstants.ShowColumnItemRule |= UIConstants.ShowWSUSColumn;
                ucAvailable.RefreshDynamicTab();
            }
            else
            {
                if (GetViewColumnNumber() > 1)
                {
                    this.versionOnWSUSToolStripMenuItem.Checked = false;
                    UIConstants.ShowColumnItemRule &= (~UIConstants.ShowWSUSColumn);
                    ucAvailable.RefreshDynamicTab();
                }
            }
        }

        /// <summary>
        /// Counts shown columns, from 0 to 3. The WSUS bit counts only when authorized.
        /// </summary>
        private int GetViewColumnNumber()
        {
            int count = 0;

            if ((UIConstants.ShowColumnItemRule & UIConstants.ShowLocalColumn) != 0)
            {
                count++;
            }

            if ((UIConstants.ShowColumnItemRule & UIConstants.ShowRemoteColumn) != 0)
            {
                count++;
            }

            if ((UIConstants.ShowColumnItemRule & UIConstants.ShowWSUSColumn) != 0 && IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility.Validator.IsAuthorized())
            {
                count++;
            }

            return count;
        }

        private void FrmIBMSystemUpdates_Shown(object sender, EventArgs e)
        {
            // The license check runs after the window is visible. The premium menu items are
            // enabled from its result.
            SysUpdates.Configuration.ConfigurationManagement.globalLicenseFlag = IBM.SysMgmt.Common.License.EntitlementManager.LicenseEntitlement.CheckProductUseable();
            EnableFeeFunciton();
        }

        /// <summary>
        /// check the flag to open fee function or not.
        /// </summary>
        private void EnableFeeFunciton()
        {
            //usable
            this.reportUpdatesToolStripMenuItem.Enabled =
                SysUpdates.Configuration.ConfigurationManagement.IfEnablePremiumFeature("Generate_Updates_Comparison");
            this.retrieveRemoteDeploymentResultToolStripMenuItem.Enabled =
                SysUpdates.Configuration.ConfigurationManagement.IfEnablePremiumFeature("Retrieve_Updates_Deployment");
        }

        private bool GetRunningProcess(string name)
        {
            try
            {

                Process currProc = Process.GetCurrentProcess();
                Process[] pArray = Process.GetProcesses();

                foreach (Process p in pArray)
                {
                    try
                    {
                        // The current process is skipped so that an instance never finds itself.
                        if (currProc.Id == p.Id) //same process
                        {
                            continue;
                        }
                        // MainModule can throw for processes this one may not inspect. The inner
                        // catch skips just that process and keeps scanning, so such processes
                        // never count as a match.
                        if (p.MainModule.FileVersionInfo.OriginalFilename == name)
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {

            }

            // Also returned when enumerating processes fails as a whole.
            return false;
        }

        /// <summary>
        /// Premium items are re-evaluated each time the Action menu is clicked. A tooltip
        /// explaining the license requirement is set on any item that ends up disabled.
        /// </summary>
        private void actionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //usable
            this.reportUpdatesToolStripMenuItem.Enabled =
                SysUpdates.Configuration.ConfigurationManagement.IfEnablePremiumFeature("Generate_Updates_Comparison");
            if (!this.reportUpdatesToolStripMenuItem.Enabled)
            {
                this.reportUpdatesToolStripMenuItem.ToolTipText = Language.LanguageHelper.LanguageManager.GetMessage("TIP_LICENSE_ACTIVE");
            }
            this.retrieveRemoteDeploymentResultToolStripMenuItem.Enabled =
                SysUpdates.Configuration.ConfigurationManagement.IfEnablePremiumFeature("Retrieve_Updates_Deployment");
            if (!this.retrieveRemoteDeploymentResultToolStripMenuItem.Enabled)
            {
                this.retrieveRemoteDeploymentResultToolStripMenuItem.ToolTipText = Language.LanguageHelper.LanguageManager.GetMessage("TIP_LICENSE_ACTIVE");
            }
        }

        public void hideColumn()
        {
            // Each removal is tested against the current column count. With local, remote and WSUS
            // shown and both conditions true, WSUS goes first (3 to 2 columns), then remote (2 to
            // 1), leaving local only.
            if (SysUpdates.Configuration.ConfigurationManagement.globalLicenseFlag ||
                    SysUpdates.Configuration.ConfigurationManagement.IfEnablePremiumFeature("Check_Remote_Updates"))
            {
                if (GetViewColumnNumber() > 1)
                {
                    this.versionOnWSUSToolStripMenuItem.Checked = false;
                    UIConstants.ShowColumnItemRule &= (~UIConstants.ShowWSUSColumn);
                }
                    
            }
            if (SysUpdates.Configuration.ConfigurationManagement.globalLicenseFlag ||
                    SysUpdates.Configuration.ConfigurationManagement.IfEnablePremiumFeature("Check_WSUS_Updates"))
            {
                if (GetViewColumnNumber() > 1)
                {
                    this.versionOnRemoteToolStripMenuItem.Checked = false;
                    UIConstants.ShowColumnItemRule &= (~UIConstants.ShowRemoteColumn);
                }
                    
            }
            ucAvailable.RefreshDynamicTab();
        }
    }
}
