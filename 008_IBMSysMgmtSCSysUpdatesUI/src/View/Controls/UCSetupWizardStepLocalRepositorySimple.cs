/*
 * Wizard step where the user picks the local repository folder and sees the free space of its
 * drive. Set fills the path box and refreshes the free-space text; browsing or leaving the box
 * refreshes it too. Get runs ValidateInput before returning the path, so a caller receives either
 * a path accepted by Validator.isFilePath or an exception.
 */
using System;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;


namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    public partial class UCSetupWizardStepLocalRepositorySimple : UCStepupWizardBase
    {
        public UCSetupWizardStepLocalRepositorySimple()
        {
            TitleName = LanguageManager.GetMessage("Msg_00141");
            TitleSpecific = LanguageManager.GetMessage("Msg_00149");
            InitializeComponent();
            // These lines read controls created by InitializeComponent, so they must stay after
            // it.
            this.labelFreeSpace.AccessibleName = this.label1.Text;
            this.labelUsedSpace.AccessibleName = this.label2.Text;
            this.tbCurrentPosition.AccessibleName = this.label6.Text;

            this.labelFreeSpace.AccessibleDescription = this.label1.Text;
            this.labelUsedSpace.AccessibleDescription = this.label2.Text;
            this.tbCurrentPosition.AccessibleDescription = this.label6.Text;
            
            InitUILanguage();
            FrmIBMSystemUpdates.initPreferenceToBackground();
        }

        /// <summary>
        /// 显示UI所部分的“语言”
        /// </summary>
        private void InitUILanguage()
        {
            this.label6.Text = LanguageManager.GetMessage("Msg_00012");

            this.label1.Text = LanguageManager.GetMessage("Msg_00013");

            this.label2.Text = LanguageManager.GetMessage("Msg_00014");

            this.btnChangePosition.Text = LanguageManager.GetMessage("Common_Button_B&rowse");
        }

        /// <summary>
        /// “改变放物理位置”按钮的单击事件处理函数，弹出文件夹浏览对话框
        /// </summary>
        private void btnChangePosition_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog openFileDialog = new FolderBrowserDialog();

            // The dialog starts at the typed folder only when it passes isFilePath; otherwise it
            // opens at its default.
            if (Validator.isFilePath(this.tbCurrentPosition.Text))
            {
                openFileDialog.SelectedPath = this.tbCurrentPosition.Text;
            }
            openFileDialog.ShowDialog();

            // The path is read whatever button closed the dialog; an empty path, as after
            // cancelling with no starting folder, returns without touching the box.
            string result = openFileDialog.SelectedPath;
            openFileDialog.Dispose();
            
            if (result == "")
            {
                return;
            }
            this.tbCurrentPosition.Text = result;
            btnChangePosition.Enabled = false;
            setFreeAndUsedSpaceLabel(result);
            btnChangePosition.Enabled = true;
            
        }

        public string Get()
        {
            ValidateInput();

            return this.tbCurrentPosition.Text;
        }

        public void Set(string local)
        {
            this.tbCurrentPosition.Text = local;
            
            setFreeAndUsedSpaceLabel(local);
        }

        private void setFreeAndUsedSpaceLabel(string path)
        {
            // Only the free-space box is filled; the used-space box and its label are hidden in
            // the designer layout.
            this.labelFreeSpace.Text = DriverInfoManager.GetDriverFreeSpace(path);
        }

        public override void ValidateInput()
        {
            if (!Validator.isFilePath(this.tbCurrentPosition.Text))
            {
                // The exception message is the code string, the same text as
                // UIConstants.MessageName.InvalidFilePath.
                throw new Exception("SCCM1003E");
            }
        }

        /// <summary>
        /// Refreshes the free space for whatever was typed once focus leaves the box, so manual
        /// edits update it as browsing does.
        /// </summary>
        private void tbCurrentPosition_Leave(object sender, EventArgs e)
        {
            btnChangePosition.Enabled = false;
            setFreeAndUsedSpaceLabel(this.tbCurrentPosition.Text);
            btnChangePosition.Enabled = true;
        }
    }
}
