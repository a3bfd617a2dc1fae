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
        public ListView listView1;
        /// <summary>
        /// Force the install even where the update is not detected as needed.
        /// </summary>
        public CheckBox checkBox1;
        /// <summary>
        /// Force a new install.
        /// </summary>
        public CheckBox checkBox2;
        /// <summary>
        /// Allow a downgrade.
        /// </summary>
        public CheckBox checkBox3;
        private Button btnRemove;
        private PublishManagerPL publishPL = new PublishManagerPL();
        private bool expire;

        /// <summary>
        /// Queues the given updates at once.
        /// </summary>
        public UCPublishWizardConfirm(List<UpdateView> list, string machineType, bool expireFlag)
            : this(expireFlag)
        {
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
            this.listView1.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateName"), 250);
            this.listView1.Columns.Add("Version", 80);
            this.listView1.Columns.Add("Size (bytes)", 90);
            this.listView1.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateID"), 220);
            // The force options only apply to publishing.
            this.checkBox1.Visible = this.checkBox2.Visible = this.checkBox3.Visible = !expire;
            this.listView1.AccessibleName = TitleName;
            this.listView1.AccessibleDescription = TitleSpecific;
        }

        /// <summary>
        /// Adds the updates to the publishing queue and lists them; call once per wizard.
        /// </summary>
        public void InitListView(List<UpdateView> list, string machineType)
        {
            string msg;
            List<ListViewItem> items = publishPL.publishSequenceInit(list, machineType, expire, out msg);
            this.listView1.Items.Clear();
            this.listView1.Items.AddRange(items.ToArray());
        }

        /// <summary>
        /// True when at least one update is queued.
        /// </summary>
        public bool ValidateCheckList()
        {
            return this.listView1.Items.Count > 0;
        }

        public override void SetSelfFocus()
        {
            this.listView1.Focus();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in this.listView1.SelectedItems)
            {
                publishPL.RemoveUpdateByID(item.SubItems[3].Text);
                this.listView1.Items.Remove(item);
            }
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.listView1 = new ListView();
            this.checkBox1 = new CheckBox();
            this.checkBox2 = new CheckBox();
            this.checkBox3 = new CheckBox();
            this.btnRemove = new Button();
            this.SuspendLayout();
            this.listView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(30, 10);
            this.listView1.Name = "listView1";
            this.listView1.Size = new Size(590, 215);
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.btnRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnRemove.Location = new Point(530, 230);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(90, 24);
            this.btnRemove.TabIndex = 1;
            this.btnRemove.Text = "&Remove";
            this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
            this.checkBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new Point(30, 240);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.TabIndex = 2;
            this.checkBox1.Text = "Install even where the update is not detected as needed";
            this.checkBox2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new Point(30, 265);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.TabIndex = 3;
            this.checkBox2.Text = "Force a new install";
            this.checkBox3.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new Point(30, 290);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.TabIndex = 4;
            this.checkBox3.Text = "Allow a downgrade to this version";
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.checkBox3);
            this.Name = "UCPublishWizardConfirm";
            this.Size = new Size(650, 330);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
