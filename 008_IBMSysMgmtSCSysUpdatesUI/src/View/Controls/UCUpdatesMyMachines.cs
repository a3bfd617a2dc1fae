/*
 * Lets the user add machine types from a supported list to a managed list and remove managed ones.
 * The managed list comes from the persistence manager, or starts as a new list when none is
 * stored, and ManageSystemsPL binds it to lvManaged. The supported list is rebuilt from the PL's
 * machine list when the pane gets a parent, after each add or remove, and when the check-latest
 * dialog returns types. Each add or remove ends in MachineListChanged, which also raises
 * refreshTreeView so the host can redraw its tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;
using IBM.SysMgmt.SC.SysUpdates.UI.Persistence;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Pane of the My Machines tree node: the managed machine types, and the supported types not
    /// yet managed, which can be added; managed types can be removed. Each change goes into the
    /// managed system list and refreshes the main tree.
    /// </summary>
    public class UCUpdatesMyMachines : UserControl
    {
        public delegate void refreshEventHandler();
        public event refreshEventHandler refreshTreeView;

        /// <summary>
        /// Form that owns the check-latest dialog.
        /// </summary>
        private FrmIBMSystemUpdates owner;
        private ManageSystemsPL manageSystemsPL = new ManageSystemsPL();
        /// <summary>
        /// The list that every add and remove works on, and that the managed list view is bound
        /// from.
        /// </summary>
        private ManagedSystemList systemList;

        private Label labelManaged;
        private ListView lvManaged;
        private ColumnHeader colManagedFamily;
        private ColumnHeader colManagedType;
        private Button btnRemove;
        private Label labelSupported;
        private ListView lvSupported;
        private ColumnHeader colSupportedFamily;
        private ColumnHeader colSupportedType;
        private Button btnAdd;
        private Button btnCheckLatest;

        public UCUpdatesMyMachines(FrmIBMSystemUpdates owner)
        {
            this.owner = owner;
            InitializeComponent();
            InitUILanguage();
            // The "as" cast gives null when nothing is stored or the stored object has another
            // type; both cases fall back to a new list.
            systemList = PersistenceManager.Singleton.GetPersistenceObject(typeof(ManagedSystemList)) as ManagedSystemList;
            if (systemList == null)
            {
                systemList = new ManagedSystemList();
            }
            manageSystemsPL.dataBinding(lvManaged, systemList);
            BindSupportSystems();
        }

        private void InitializeComponent()
        {
            this.labelManaged = new Label();
            this.lvManaged = new ListView();
            this.colManagedFamily = new ColumnHeader();
            this.colManagedType = new ColumnHeader();
            this.btnRemove = new Button();
            this.labelSupported = new Label();
            this.lvSupported = new ListView();
            this.colSupportedFamily = new ColumnHeader();
            this.colSupportedType = new ColumnHeader();
            this.btnAdd = new Button();
            this.btnCheckLatest = new Button();
            this.SuspendLayout();
            // 
            // labelManaged
            // 
            this.labelManaged.AutoSize = true;
            this.labelManaged.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelManaged.Location = new Point(20, 20);
            this.labelManaged.Name = "labelManaged";
            this.labelManaged.Text = "Managed machine types";
            // 
            // lvManaged
            // 
            this.colManagedFamily.Text = "Product family";
            this.colManagedFamily.Width = 300;
            this.colManagedType.Width = 120;
            this.lvManaged.Columns.AddRange(new ColumnHeader[] { this.colManagedFamily, this.colManagedType });
            this.lvManaged.FullRowSelect = true;
            this.lvManaged.HideSelection = false;
            this.lvManaged.Location = new Point(20, 45);
            this.lvManaged.Name = "lvManaged";
            this.lvManaged.Size = new Size(450, 250);
            this.lvManaged.TabIndex = 0;
            this.lvManaged.View = System.Windows.Forms.View.Details;
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new Point(490, 45);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(200, 25);
            this.btnRemove.TabIndex = 1;
            this.btnRemove.Text = "&Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
            // 
            // labelSupported
            // 
            this.labelSupported.AutoSize = true;
            this.labelSupported.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelSupported.Location = new Point(20, 315);
            this.labelSupported.Name = "labelSupported";
            this.labelSupported.Text = "Supported machine types";
            // 
            // lvSupported
            // 
            this.colSupportedFamily.Text = "Product family";
            this.colSupportedFamily.Width = 300;
            this.colSupportedType.Width = 120;
            this.lvSupported.Columns.AddRange(new ColumnHeader[] { this.colSupportedFamily, this.colSupportedType });
            this.lvSupported.FullRowSelect = true;
            this.lvSupported.HideSelection = false;
            this.lvSupported.Location = new Point(20, 340);
            this.lvSupported.Name = "lvSupported";
            this.lvSupported.Size = new Size(450, 250);
            this.lvSupported.Sorting = SortOrder.None;
            this.lvSupported.TabIndex = 2;
            this.lvSupported.View = System.Windows.Forms.View.Details;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new Point(490, 340);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(200, 25);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "&Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // btnCheckLatest
            // 
            this.btnCheckLatest.Location = new Point(490, 375);
            this.btnCheckLatest.Name = "btnCheckLatest";
            this.btnCheckLatest.Size = new Size(200, 25);
            this.btnCheckLatest.TabIndex = 4;
            this.btnCheckLatest.Text = "&Check latest machine types";
            this.btnCheckLatest.UseVisualStyleBackColor = true;
            this.btnCheckLatest.Click += new EventHandler(this.btnCheckLatest_Click);
            // 
            // UCUpdatesMyMachines
            // 
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.labelManaged);
            this.Controls.Add(this.lvManaged);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.labelSupported);
            this.Controls.Add(this.lvSupported);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnCheckLatest);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "UCUpdatesMyMachines";
            this.Size = new Size(736, 733);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void InitUILanguage()
        {
            this.colManagedType.Text = LanguageManager.GetMessage("Common_ColHeader_MachineType");
            this.colSupportedType.Text = LanguageManager.GetMessage("Common_ColHeader_MachineType");
        }

        /// <summary>
        /// The supported types can change while the program runs (Action > Upgrade UXSPi), so they
        /// are listed again each time the pane is shown.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // OnParentChanged also fires when the pane is taken out of its parent, so the list is
            // rebuilt only when it is attached.
            if (this.Parent != null)
            {
                BindSupportSystems();
            }
        }

        private void BindSupportSystems()
        {
            // Clearing first keeps repeated bindings from stacking duplicate rows.
            lvSupported.Items.Clear();
            lvSupported.Items.AddRange(manageSystemsPL.getAllSupportSystems(manageSystemsPL.AllMachineList).ToArray());
        }

        private void MachineListChanged()
        {
            BindSupportSystems();
            if (refreshTreeView != null)
            {
                refreshTreeView();
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (lvSupported.SelectedItems.Count == 0)
            {
                return;
            }
            // machine type -> product family, as getAllSupportSystems put them in the columns
            Hashtable newMachines = new Hashtable();
            // Keyed by machine type, so two selected rows with the same type keep only the last
            // family; a row showing "Family A" with type "1234" gives newMachines["1234"] =
            // "Family A".
            foreach (ListViewItem item in lvSupported.SelectedItems)
            {
                newMachines[item.SubItems[1].Text] = item.Text;
            }
            // Only the rows returned by getNewItems are appended, so managed rows already shown
            // stay in place.
            lvManaged.Items.AddRange(manageSystemsPL.getNewItems(systemList, newMachines).ToArray());
            MachineListChanged();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (lvManaged.SelectedIndices.Count == 0)
            {
                return;
            }
            // removeItems takes the indexes from the last to the first.
            List<int> removeList = new List<int>();
            // Selected indices come in no order the removal can count on. Selecting 1, 4 and 2
            // sorts to 1, 2, 4 and reverses to 4, 2, 1, so removing 4 first leaves 2 and 1
            // pointing at the same entries. Going upward would shift 4 to 3 after 1 was gone.
            foreach (int index in lvManaged.SelectedIndices)
            {
                removeList.Add(index);
            }
            removeList.Sort();
            removeList.Reverse();
            manageSystemsPL.removeItems(systemList, removeList);
            // The removals shift the remaining rows, so the whole managed view is rebound from
            // systemList instead of being edited row by row.
            manageSystemsPL.dataBinding(lvManaged, systemList);
            MachineListChanged();
        }

        private void btnCheckLatest_Click(object sender, EventArgs e)
        {
            FrmCheckLatestMachinetypes frm = new FrmCheckLatestMachinetypes();
            frm.ShowInTaskbar = false;
            frm.StartPosition = FormStartPosition.CenterParent;
            // Blocks until the dialog closes and centres it on the owner form.
            frm.ShowDialog(owner);
            // A non-null list of returned types is the only case that rebuilds the supported list.
            if (frm.ReturnMachineTypes != null)
            {
                BindSupportSystems();
            }
        }
    }
}
