using System.Drawing;
using System.Windows.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Report wizard page that lists the managed machine types with their update counts; the
    /// checked rows are the ones the report covers.
    /// </summary>
    public class UCReportUpdatesMachineTypes : UCStepupWizardBase
    {
        private ListView lvList;
        private Label labelNoMachine;

        public UCReportUpdatesMachineTypes()
        {
            TitleName = LanguageManager.GetMessage("Common_Report_MachineTypesTitle");
            TitleSpecific = LanguageManager.GetMessage("Common_Report_MachineTypesDescription");
            InitializeComponent();
        }

        /// <summary>
        /// Columns as UpdatesReportPL.DataBind fills them: product family, machine type, count.
        /// </summary>
        public ListView LvList
        {
            get { return lvList; }
        }

        /// <summary>
        /// Binds the managed machine types, all checked. With no managed machine the list stays
        /// empty and the page says so. Returns whether any row was added.
        /// </summary>
        public bool Set(UpdatesReportPL reportPL)
        {
            lvList.Items.Clear();
            bool hasMachines = reportPL.HasMachines();
            if (hasMachines)
            {
                reportPL.DataBind(lvList);
                foreach (ListViewItem item in lvList.Items)
                {
                    item.Checked = true;
                }
            }
            labelNoMachine.Visible = !hasMachines;
            lvList.Visible = hasMachines;
            return lvList.Items.Count > 0;
        }

        public override void SetSelfFocus()
        {
            lvList.Focus();
        }

        private void InitializeComponent()
        {
            this.lvList = new ListView();
            this.labelNoMachine = new Label();
            this.SuspendLayout();
            // 
            // lvList
            // 
            this.lvList.CheckBoxes = true;
            this.lvList.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_MachineName"), 250);
            this.lvList.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_MachineType"), 150);
            this.lvList.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateCount"), 150);
            this.lvList.Dock = DockStyle.Fill;
            this.lvList.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lvList.FullRowSelect = true;
            this.lvList.Name = "lvList";
            this.lvList.TabIndex = 0;
            this.lvList.UseCompatibleStateImageBehavior = false;
            this.lvList.View = System.Windows.Forms.View.Details;
            // 
            // labelNoMachine
            // 
            this.labelNoMachine.Dock = DockStyle.Fill;
            this.labelNoMachine.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelNoMachine.Name = "labelNoMachine";
            this.labelNoMachine.Text = LanguageManager.GetMessage("Common_Report_NoMachine");
            this.labelNoMachine.Visible = false;
            // 
            // UCReportUpdatesMachineTypes
            // 
            this.Controls.Add(this.lvList);
            this.Controls.Add(this.labelNoMachine);
            this.Name = "UCReportUpdatesMachineTypes";
            this.Padding = new Padding(30, 10, 30, 10);
            this.ResumeLayout(false);
        }
    }
}
