/*
 * Shows a "no updates" message for one machine type above a column of action buttons. init stores
 * the machine type, disposes the previous buttons and asks the getActionList subscriber for the
 * actions. It keeps only the web-check and import actions, building each button with
 * UCUpdatesAvailable.NewActionButton. A click switches on the button's Tag against those two IDs
 * and hands the work to the main form: a web check, or an import wizard limited to this machine
 * type followed by a reload from the local repository. init must run before any click, since the
 * handler uses the stored machine type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.MachineType;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Pane of a machine type that has no updates yet, with the actions that can bring some:
    /// check the IBM web site or import from a folder.
    /// </summary>
    public class UCUpdatesUnavailable : UserControl
    {
        public delegate List<ActionRule.ActionItem> GetActionListEventHandle();
        public event GetActionListEventHandle getActionList;

        private MachineTypeView machineTypeView;

        private PictureBox picbWarning;
        private Label labelNoUpdates;
        private FlowLayoutPanel panelActions;
        private ToolTip toolTipActions;

        public UCUpdatesUnavailable()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.picbWarning = new PictureBox();
            this.labelNoUpdates = new Label();
            this.panelActions = new FlowLayoutPanel();
            this.toolTipActions = new ToolTip();
            ((System.ComponentModel.ISupportInitialize)this.picbWarning).BeginInit();
            this.SuspendLayout();
            // 
            // picbWarning
            // 
            this.picbWarning.Image = Properties.Resources.statusWarning;
            this.picbWarning.Location = new Point(30, 30);
            this.picbWarning.Name = "picbWarning";
            this.picbWarning.Size = new Size(24, 24);
            this.picbWarning.SizeMode = PictureBoxSizeMode.Zoom;
            // 
            // labelNoUpdates
            // 
            this.labelNoUpdates.Font = new Font("Arial", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelNoUpdates.Location = new Point(64, 32);
            this.labelNoUpdates.Name = "labelNoUpdates";
            this.labelNoUpdates.Size = new Size(600, 40);
            // 
            // panelActions
            // 
            this.panelActions.FlowDirection = FlowDirection.TopDown;
            this.panelActions.Location = new Point(64, 80);
            this.panelActions.Name = "panelActions";
            this.panelActions.Size = new Size(240, 200);
            this.panelActions.WrapContents = false;
            // 
            // UCUpdatesUnavailable
            // 
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.picbWarning);
            this.Controls.Add(this.labelNoUpdates);
            this.Controls.Add(this.panelActions);
            this.Name = "UCUpdatesUnavailable";
            this.Size = new Size(736, 733);
            ((System.ComponentModel.ISupportInitialize)this.picbWarning).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Shows the machine type and the actions of the rules that apply without updates.
        /// </summary>
        public void init(MachineTypeView mtv)
        {
            machineTypeView = mtv;
            labelNoUpdates.Text = "No updates of " + mtv.MachineTypeDisplayName + " are in the local repository.";
            // Disposing a control removes it from its parent's collection, so index 0 is a new
            // button each pass and the loop ends when the panel is empty.
            while (panelActions.Controls.Count > 0)
            {
                panelActions.Controls[0].Dispose();
            }
            // With no subscriber the panel stays empty and only the message shows.
            if (getActionList == null)
            {
                return;
            }
            foreach (ActionRule.ActionItem action in getActionList())
            {
                // All other actions in the list are skipped.
                if (action.id == UIConstants.CheckIBMSiteMenuItemID || action.id == UIConstants.ImportMenuItemID)
                {
                    panelActions.Controls.Add(UCUpdatesAvailable.NewActionButton(action, toolTipActions, new EventHandler(this.actionButton_Click)));
                }
            }
        }

        private void actionButton_Click(object sender, EventArgs e)
        {
            // The cast throws if the pane sits in a form of another type.
            FrmIBMSystemUpdates main = (FrmIBMSystemUpdates)FindForm();
            switch ((string)((Button)sender).Tag)
            {
                case UIConstants.CheckIBMSiteMenuItemID:
                    main.ActiveUCUpdatesUnavailableAndCheckUpdatesFromWeb(machineTypeView);
                    break;
                case UIConstants.ImportMenuItemID:
                    // The wizard is given only this machine type and is disposed when it closes.
                    using (FrmImportWizard wizard = new FrmImportWizard(new List<string> { machineTypeView.MachineType }))
                    {
                        wizard.ShowInTaskbar = false;
                        wizard.StartPosition = FormStartPosition.CenterParent;
                        wizard.ShowDialog();
                    }
                    // Runs after the wizard closes whatever its result, so the pane is reloaded in
                    // every case.
                    main.ReloadFromLocal(machineTypeView);
                    break;
            }
        }
    }
}
