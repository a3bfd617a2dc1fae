/*
 * Builds the list of updates to publish or expire from the rows that
 * PublishManagerPL.publishSequenceInit returns, and lets the user prune that list. The expire
 * flag, fixed at construction, picks the title and hides the three force check boxes. The owner
 * reads lvConfirm and the check boxes directly. Remove deletes each selected row from the
 * PublishManagerPL queue, by the ID in the fourth column, and from the list view, which keeps the
 * queue and the view in step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Publish wizard page listing the updates queued for publishing (or expiring), with the
    /// three force options; Remove takes the selected rows out of the queue.
    /// </summary>
    public class UCPublishWizardConfirm : UCStepupWizardBase
    {
        /// <summary>
        /// Rows of PublishManagerPL.publishSequenceInit: name, version, size, ID.
        /// </summary>
        public ListView lvConfirm;
        /// <summary>
        /// Force the install even where the update is not detected as needed.
        /// </summary>
        public CheckBox cbForceUndetected;
        /// <summary>
        /// Force a new install.
        /// </summary>
        public CheckBox cbForceNew;
        /// <summary>
        /// Allow a downgrade.
        /// </summary>
        public CheckBox cbDowngrade;
        private Button btnRemove;
        private PublishManagerPL publishPL = new PublishManagerPL();
        /// <summary>
        /// Set once in the constructor; it decides both the texts shown and the mode passed to
        /// publishSequenceInit.
        /// </summary>
        private bool expire;

        /// <summary>
        /// Queues the given updates at once.
        /// </summary>
        public UCPublishWizardConfirm(List<UpdateView> list, string machineType, bool expireFlag)
            : this(expireFlag)
        {
            // The chained constructor runs first, so the controls and columns exist and expire is
            // set before any rows are added.
            InitListView(list, machineType);
        }

        /// <summary>
        /// The updates are queued later through InitListView.
        /// </summary>
        public UCPublishWizardConfirm(bool expireFlag)
        {
            expire = expireFlag;
            TitleName = expire ? "Confirm the Updates to Expire" : "Confirm the Updates to Publish";
            TitleSpecific = "Check the list of updates, remove those you do not want, and click Confirm.";
            InitializeComponent();
            this.lvConfirm.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateName"), 250);
            this.lvConfirm.Columns.Add("Version", 80);
            this.lvConfirm.Columns.Add("Size (bytes)", 90);
            // The column order (name, version, size, ID) is relied on elsewhere: btnRemove_Click
            // reads the ID at index 3, and UCPublishWizardProcess.InitListView(ListView) maps
            // these indexes, so a reorder breaks both.
            this.lvConfirm.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateID"), 220);
            // The force options only apply to publishing.
            this.cbForceUndetected.Visible = this.cbForceNew.Visible = this.cbDowngrade.Visible = !expire;
            this.lvConfirm.AccessibleName = TitleName;
            this.lvConfirm.AccessibleDescription = TitleSpecific;
        }

        /// <summary>
        /// Adds the updates to the publishing queue and lists them; call once per wizard.
        /// </summary>
        public void InitListView(List<UpdateView> list, string machineType)
        {
            string msg;
            List<ListViewItem> items = publishPL.publishSequenceInit(list, machineType, expire, out msg);
            // The view's rows are replaced, not appended, on each call.
            this.lvConfirm.Items.Clear();
            this.lvConfirm.Items.AddRange(items.ToArray());
        }

        /// <summary>
        /// True when at least one update is queued.
        /// </summary>
        public bool ValidateCheckList()
        {
            // Once the user has removed every row this returns false, so an empty queue cannot be
            // confirmed.
            return this.lvConfirm.Items.Count > 0;
        }

        public override void SetSelfFocus()
        {
            this.lvConfirm.Focus();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.lvConfirm.SelectedItems)
            {
                // The ID in the fourth column is the key the queue is cut by; the row is then
                // dropped from the view.
                publishPL.RemoveUpdateByID(item.SubItems[3].Text);
                this.lvConfirm.Items.Remove(item);
            }
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.lvConfirm = new ListView();
            this.cbForceUndetected = new CheckBox();
            this.cbForceNew = new CheckBox();
            this.cbDowngrade = new CheckBox();
            this.btnRemove = new Button();
            this.SuspendLayout();
            this.lvConfirm.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvConfirm.FullRowSelect = true;
            this.lvConfirm.HideSelection = false;
            this.lvConfirm.Location = new Point(30, 10);
            this.lvConfirm.Name = "lvConfirm";
            this.lvConfirm.Size = new Size(590, 215);
            this.lvConfirm.TabIndex = 0;
            this.lvConfirm.View = System.Windows.Forms.View.Details;
            this.btnRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnRemove.Location = new Point(530, 230);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(90, 24);
            this.btnRemove.TabIndex = 1;
            this.btnRemove.Text = "&Remove";
            this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
            this.cbForceUndetected.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cbForceUndetected.AutoSize = true;
            this.cbForceUndetected.Location = new Point(30, 240);
            this.cbForceUndetected.Name = "cbForceUndetected";
            this.cbForceUndetected.TabIndex = 2;
            this.cbForceUndetected.Text = "Install even where the update is not detected as needed";
            this.cbForceNew.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cbForceNew.AutoSize = true;
            this.cbForceNew.Location = new Point(30, 265);
            this.cbForceNew.Name = "cbForceNew";
            this.cbForceNew.TabIndex = 3;
            this.cbForceNew.Text = "Force a new install";
            this.cbDowngrade.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cbDowngrade.AutoSize = true;
            this.cbDowngrade.Location = new Point(30, 290);
            this.cbDowngrade.Name = "cbDowngrade";
            this.cbDowngrade.TabIndex = 4;
            this.cbDowngrade.Text = "Allow a downgrade to this version";
            this.Controls.Add(this.lvConfirm);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.cbForceUndetected);
            this.Controls.Add(this.cbForceNew);
            this.Controls.Add(this.cbDowngrade);
            this.Name = "UCPublishWizardConfirm";
            this.Size = new Size(650, 330);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
