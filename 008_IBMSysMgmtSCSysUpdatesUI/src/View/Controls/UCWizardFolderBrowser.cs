/*
 * Import-wizard page that holds a folder path, typed into a text box or picked with a folder
 * dialog. Set prefills the box and Get hands back its text, but only after ValidateInput passes,
 * so a bad path stops the caller with an exception. ValidateInput and SetSelfFocus override the
 * wizard base's page hooks, and both the hook and the Browse button check the text with
 * Validator.isFilePath. The thrown Exception carries the InvalidFilePath message name as its
 * message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Import wizard page that takes the folder holding the updates to import.
    /// </summary>
    public class UCWizardFolderBrowser : UCStepupWizardBase
    {
        private Label labelFolder;
        private TextBox tbFolder;
        private Button btnBrowse;

        public UCWizardFolderBrowser()
        {
            TitleName = "Import Folder";
            TitleSpecific = "Choose the folder that holds the updates to import.";
            InitializeComponent();
            this.btnBrowse.Text = LanguageManager.GetMessage("Common_Button_B&rowse");
            // Reads the label text that InitializeComponent sets, so it has to come after that
            // call.
            this.tbFolder.AccessibleName = this.labelFolder.Text;
            this.tbFolder.AccessibleDescription = TitleSpecific;
        }

        public void Set(string folder)
        {
            this.tbFolder.Text = folder;
        }

        /// <summary>
        /// Throws if the folder does not exist, so callers get a folder only after it validates.
        /// </summary>
        public string Get()
        {
            ValidateInput();
            return this.tbFolder.Text;
        }

        public override void ValidateInput()
        {
            // Only an invalid path throws; a valid path returns without any effect.
            if (!Validator.isFilePath(this.tbFolder.Text))
            {
                throw new Exception(UIConstants.MessageName.InvalidFilePath);
            }
        }

        public override void SetSelfFocus()
        {
            this.tbFolder.Focus();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // The dialog starts at the current text only when it is a valid path; otherwise it
            // opens at its default location.
            if (Validator.isFilePath(this.tbFolder.Text))
            {
                dialog.SelectedPath = this.tbFolder.Text;
            }
            // A cancelled dialog leaves the current folder unchanged.
            if (dialog.ShowDialog() == DialogResult.OK && dialog.SelectedPath != "")
            {
                // An OK with an empty selection also leaves the text unchanged.
                this.tbFolder.Text = dialog.SelectedPath;
            }
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.labelFolder = new Label();
            this.tbFolder = new TextBox();
            this.btnBrowse = new Button();
            this.SuspendLayout();
            this.labelFolder.AutoSize = true;
            this.labelFolder.Font = new Font("Arial", 9F);
            this.labelFolder.Location = new Point(33, 40);
            this.labelFolder.Name = "labelFolder";
            this.labelFolder.Text = "Folder:";
            this.tbFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tbFolder.Location = new Point(33, 62);
            this.tbFolder.Name = "tbFolder";
            this.tbFolder.Size = new Size(480, 20);
            this.tbFolder.TabIndex = 0;
            this.btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnBrowse.Location = new Point(525, 60);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(90, 24);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            this.Controls.Add(this.labelFolder);
            this.Controls.Add(this.tbFolder);
            this.Controls.Add(this.btnBrowse);
            this.Name = "UCWizardFolderBrowser";
            this.Size = new Size(650, 330);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
