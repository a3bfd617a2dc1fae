/*
 * Shows one wizard page at a time in a fixed-size licence dialog. The constructor and
 * AddWizardPage store the dialog in a static field, and the static members act on whichever dialog
 * was stored last. Pages can therefore read the tool name and upgrade flag, and change the title
 * or Close button, without holding the form. Closing that dialog clears the field, after which
 * FormTitle reads null and its setter and InitButtonState do nothing.
 */
using System;
using System.Windows.Forms;
using Language = IBM.SysMgmt.Common.License.EntitlementManager.Language;

namespace IBM.SysMgmt.Common.License.Entitlement.View
{
    /// <summary>
    /// Licence dialog that hosts wizard pages. The pages reach the open dialog through the static
    /// members.
    /// </summary>
    public class FrmLicenseWizard : Form
    {
        private static FrmLicenseWizard current;

        public static string ToolName { get; private set; }

        public static bool UpgradeLicense { get; private set; }

        public static string FormTitle
        {
            get { return current == null ? null : current.Text; }
            set { if (current != null) current.Text = value; }
        }

        public static void InitButtonState(bool enabled)
        {
            if (current != null)
                current.btClose.Enabled = enabled;
        }

        private Panel pnPage;
        private Button btClose;

        public FrmLicenseWizard(string toolName, bool upgradeLicense)
        {
            ToolName = toolName;
            UpgradeLicense = upgradeLicense;
            current = this;
            InitializeComponent();
            this.Text = toolName;
            btClose.Text = Language.LanguageInit.GetLangInstance().GetMessage("FrmLicenseWizard_btClose");
        }

        public void AddWizardPage(UserControlWizard page)
        {
            current = this;
            // Clearing first keeps a single page hosted, and Init runs only after the page is
            // docked into the panel.
            pnPage.Controls.Clear();
            page.Dock = DockStyle.Fill;
            pnPage.Controls.Add(page);
            page.Init();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cleared only when no newer dialog has taken the field since this one was stored.
            if (current == this)
                current = null;
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            this.pnPage = new Panel();
            this.btClose = new Button();
            this.SuspendLayout();
            this.pnPage.Location = new System.Drawing.Point(0, 0);
            this.pnPage.Size = new System.Drawing.Size(686, 248);
            this.pnPage.Name = "pnPage";
            this.btClose.Location = new System.Drawing.Point(590, 258);
            this.btClose.Size = new System.Drawing.Size(85, 26);
            this.btClose.Name = "btClose";
            this.btClose.Text = "Close";
            this.btClose.DialogResult = DialogResult.OK;
            this.btClose.Click += new EventHandler(this.btClose_Click);
            this.AcceptButton = this.btClose;
            this.ClientSize = new System.Drawing.Size(686, 294);
            this.Controls.Add(this.pnPage);
            this.Controls.Add(this.btClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "FrmLicenseWizard";
            this.ResumeLayout(false);
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
