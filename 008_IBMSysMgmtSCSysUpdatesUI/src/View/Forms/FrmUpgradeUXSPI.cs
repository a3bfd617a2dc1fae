/*
 * Shows the UXSPi version and its supported machine types, both taken from UpdateUxspiPL. Upgrade
 * opens FrmCheckLatestMachinetypes modally, then rebinds both so that any change made there
 * appears.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Forms
{
    /// <summary>
    /// Action > Upgrade UXSPi and Check Latest Machines: the UXSPi version in use and the machine
    /// types it supports; Upgrade gets the latest tool through FrmCheckLatestMachinetypes and then
    /// shows both again.
    /// </summary>
    public class FrmUpgradeUXSPI : Form
    {
        private UpdateUxspiPL uxspi;
        private Label labelVersionName;
        private Label labelVersion;
        private Label labelMachineTypes;
        private ListView lvMachineTypes;
        private ColumnHeader colName;
        private ColumnHeader colType;
        private Button btnUpgrade;
        private Button btnOk;

        public FrmUpgradeUXSPI()
        {
            InitializeComponent();
            InitUILanguage();
            // The PL is created after the controls exist and before BindUxspi, which relies on it.
            uxspi = new UpdateUxspiPL(this);
            BindUxspi();
        }

        private void InitializeComponent()
        {
            this.labelVersionName = new Label();
            this.labelVersion = new Label();
            this.labelMachineTypes = new Label();
            this.lvMachineTypes = new ListView();
            this.colName = new ColumnHeader();
            this.colType = new ColumnHeader();
            this.btnUpgrade = new Button();
            this.btnOk = new Button();
            this.SuspendLayout();
            // 
            // labelVersionName
            // 
            this.labelVersionName.AutoSize = true;
            this.labelVersionName.Location = new Point(20, 20);
            this.labelVersionName.Name = "labelVersionName";
            this.labelVersionName.Text = "Current UXSPi version:";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(200, 20);
            this.labelVersion.Name = "labelVersion";
            // 
            // labelMachineTypes
            // 
            this.labelMachineTypes.AutoSize = true;
            this.labelMachineTypes.Location = new Point(20, 50);
            this.labelMachineTypes.Name = "labelMachineTypes";
            this.labelMachineTypes.Text = "Supported machine types:";
            // 
            // lvMachineTypes
            // 
            this.colName.Width = 300;
            this.colType.Width = 120;
            this.lvMachineTypes.Columns.AddRange(new ColumnHeader[] { this.colName, this.colType });
            this.lvMachineTypes.FullRowSelect = true;
            this.lvMachineTypes.Location = new Point(20, 75);
            this.lvMachineTypes.Name = "lvMachineTypes";
            this.lvMachineTypes.Size = new Size(460, 250);
            this.lvMachineTypes.TabIndex = 0;
            this.lvMachineTypes.View = System.Windows.Forms.View.Details;
            // 
            // btnUpgrade
            // 
            this.btnUpgrade.AutoSize = true;
            this.btnUpgrade.Location = new Point(20, 340);
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.Size = new Size(300, 25);
            this.btnUpgrade.TabIndex = 1;
            this.btnUpgrade.Text = "&Upgrade UXSPi and check latest machine types";
            this.btnUpgrade.UseVisualStyleBackColor = true;
            this.btnUpgrade.Click += new EventHandler(this.btnUpgrade_Click);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new Point(405, 340);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 25);
            this.btnOk.TabIndex = 2;
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // FrmUpgradeUXSPI
            // 
            this.AcceptButton = this.btnOk;
            this.ClientSize = new Size(500, 380);
            this.Controls.Add(this.labelVersionName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelMachineTypes);
            this.Controls.Add(this.lvMachineTypes);
            this.Controls.Add(this.btnUpgrade);
            this.Controls.Add(this.btnOk);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmUpgradeUXSPI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void InitUILanguage()
        {
            this.Text = LanguageManager.GetMessage("Msg_00193");
            this.colName.Text = LanguageManager.GetMessage("Common_ColHeader_MachineName");
            this.colType.Text = LanguageManager.GetMessage("Common_ColHeader_MachineType");
            this.btnOk.Text = LanguageManager.GetMessage("Common_Button_&OK");
        }

        private void BindUxspi()
        {
            labelVersion.Text = uxspi.GetUXSPIVersion();
            // DataBind fills the two-column list of machine names and types.
            uxspi.DataBind(lvMachineTypes);
        }

        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            FrmCheckLatestMachinetypes frm = new FrmCheckLatestMachinetypes();
            frm.ShowInTaskbar = false;
            frm.StartPosition = FormStartPosition.CenterParent;
            // ShowDialog blocks until the upgrade dialog closes, so the rebind below runs
            // afterwards, whatever result that dialog returns.
            frm.ShowDialog(this);
            BindUxspi();
        }
    }
}
