/*
 * Shows caller-built rows of setting and value in a two-column, headerless ListView. Set replaces
 * the whole list on each call, so the page holds only the rows from the latest call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Setup page that lists the chosen settings, one row of setting and value each, before they
    /// are saved.
    /// </summary>
    public class UCSetupWizardStepConfirm : UCStepupWizardBase
    {
        private ListView listViewSettings;
        private ColumnHeader columnSetting;
        private ColumnHeader columnValue;

        public UCSetupWizardStepConfirm()
        {
            TitleName = "Confirm the Settings";
            TitleSpecific = "Check the settings below. Click Confirm to save them.";
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.listViewSettings = new ListView();
            this.columnSetting = new ColumnHeader();
            this.columnValue = new ColumnHeader();
            this.SuspendLayout();
            // 
            // listViewSettings
            // 
            this.listViewSettings.AccessibleName = "Settings to save";
            this.listViewSettings.Columns.AddRange(new ColumnHeader[] { this.columnSetting, this.columnValue });
            this.listViewSettings.Dock = DockStyle.Fill;
            this.listViewSettings.FullRowSelect = true;
            this.listViewSettings.HeaderStyle = ColumnHeaderStyle.None;
            this.listViewSettings.Name = "listViewSettings";
            this.listViewSettings.TabIndex = 0;
            this.listViewSettings.View = System.Windows.Forms.View.Details;
            this.columnSetting.Width = 160;
            this.columnValue.Width = 520;
            // 
            // UCSetupWizardStepConfirm
            // 
            this.Controls.Add(this.listViewSettings);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "UCSetupWizardStepConfirm";
            this.Padding = new Padding(33, 15, 33, 15);
            this.Size = new Size(600, 330);
            this.ResumeLayout(false);
        }

        public void Set(List<ListViewItem> items)
        {
            this.listViewSettings.Items.Clear();
            // Items go in as given and in list order; a ListViewItem that already belongs to
            // another ListView makes AddRange throw.
            this.listViewSettings.Items.AddRange(items.ToArray());
        }
    }
}
