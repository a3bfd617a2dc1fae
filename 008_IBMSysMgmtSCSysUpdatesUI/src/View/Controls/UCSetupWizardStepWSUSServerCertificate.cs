/*
 * Shows the WSUS server's current signing certificate and lets the user pick a self-signed
 * certificate or a PFX file. InitWsusSettings must run before ValidateInput: it stores the WSUS
 * setting that ValidateInput turns into address, port and SSL through
 * UCSetupWizardStepWSUSServerSetting.GetServer, and it records whether the server already has a
 * certificate. Set records the stored path, and ValidateInput compares the current choice with it
 * to decide whether to create a certificate. After a successful creation it updates the stored
 * path and reloads the certificate shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Setup page of the WSUS server's signing certificate: a self-signed one made by the server,
    /// or a third party's PFX file with its password. The preference keeps only the file path,
    /// so the certificate is put on the server from this page, when its input is validated.
    /// </summary>
    public class UCSetupWizardStepWSUSServerCertificate : UCStepupWizardBase
    {
        /// <summary>
        /// Used only for the line that records each creation result in ValidateInput.
        /// </summary>
        private ILog log = LogManager.GetLogObject(UIConstants.LogName.UpdateCertificatePL);

        private Label labelCurrent;
        private Label labelIssuer;
        private TextBox tbIssuer;
        private Label labelDate;
        private TextBox tbDate;
        private RadioButton rbSelfSigned;
        private RadioButton rbThirdParty;
        private Label labelFile;
        private TextBox tbFile;
        private Button btnBrowse;
        private Label labelPassword;
        private TextBox tbPassword;

        /// <summary>
        /// An empty setting until InitWsusSettings replaces it with the WSUS page's one.
        /// </summary>
        private WSUSSetting wsusSetting = new WSUSSetting();
        /// <summary>
        /// The path known to be on the server, from Set or from the last successful creation; ""
        /// means self-signed.
        /// </summary>
        private string storedPath = "";
        /// <summary>
        /// Result of the last certificate query; while false, ValidateInput creates a certificate
        /// even when the choice has not changed.
        /// </summary>
        private bool serverHasCertificate = false;

        public UCSetupWizardStepWSUSServerCertificate()
        {
            TitleName = "WSUS Server Signing Certificate";
            TitleSpecific = "Choose the certificate that the WSUS server signs the published updates with.";
            InitializeComponent();
            this.btnBrowse.Text = LanguageManager.GetMessage("Common_Button_B&rowse");
            // rbSelfSigned is checked in InitializeComponent before its handler is attached, so
            // this call is what starts the file fields disabled.
            setFileEnabled();
        }

        private void InitializeComponent()
        {
            this.labelCurrent = new Label();
            this.labelIssuer = new Label();
            this.tbIssuer = new TextBox();
            this.labelDate = new Label();
            this.tbDate = new TextBox();
            this.rbSelfSigned = new RadioButton();
            this.rbThirdParty = new RadioButton();
            this.labelFile = new Label();
            this.tbFile = new TextBox();
            this.btnBrowse = new Button();
            this.labelPassword = new Label();
            this.tbPassword = new TextBox();
            this.SuspendLayout();
            // 
            // labelCurrent
            // 
            this.labelCurrent.AutoSize = true;
            this.labelCurrent.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelCurrent.Location = new Point(33, 15);
            this.labelCurrent.Name = "labelCurrent";
            this.labelCurrent.Text = "Current signing certificate of the server";
            // 
            // labelIssuer
            // 
            this.labelIssuer.AutoSize = true;
            this.labelIssuer.Location = new Point(53, 40);
            this.labelIssuer.Name = "labelIssuer";
            this.labelIssuer.Text = "Issued by:";
            // 
            // tbIssuer
            // 
            this.tbIssuer.AccessibleName = "Issued by";
            this.tbIssuer.BorderStyle = BorderStyle.None;
            this.tbIssuer.Location = new Point(160, 40);
            this.tbIssuer.Name = "tbIssuer";
            this.tbIssuer.ReadOnly = true;
            this.tbIssuer.Size = new Size(400, 14);
            this.tbIssuer.TabStop = false;
            // 
            // labelDate
            // 
            this.labelDate.AutoSize = true;
            this.labelDate.Location = new Point(53, 62);
            this.labelDate.Name = "labelDate";
            this.labelDate.Text = "Valid until:";
            // 
            // tbDate
            // 
            this.tbDate.AccessibleName = "Valid until";
            this.tbDate.BorderStyle = BorderStyle.None;
            this.tbDate.Location = new Point(160, 62);
            this.tbDate.Name = "tbDate";
            this.tbDate.ReadOnly = true;
            this.tbDate.Size = new Size(400, 14);
            this.tbDate.TabStop = false;
            // 
            // rbSelfSigned
            // 
            this.rbSelfSigned.AutoSize = true;
            this.rbSelfSigned.Checked = true;
            this.rbSelfSigned.Location = new Point(33, 100);
            this.rbSelfSigned.Name = "rbSelfSigned";
            this.rbSelfSigned.TabIndex = 0;
            this.rbSelfSigned.Text = "Use a self-signed certificate made by the WSUS server";
            this.rbSelfSigned.CheckedChanged += new EventHandler(this.rbSelfSigned_CheckedChanged);
            // 
            // rbThirdParty
            // 
            this.rbThirdParty.AutoSize = true;
            this.rbThirdParty.Location = new Point(33, 128);
            this.rbThirdParty.Name = "rbThirdParty";
            this.rbThirdParty.TabIndex = 1;
            this.rbThirdParty.Text = "Use a certificate file (PFX) from a certificate authority";
            // 
            // labelFile
            // 
            this.labelFile.AutoSize = true;
            this.labelFile.Location = new Point(53, 160);
            this.labelFile.Name = "labelFile";
            this.labelFile.Text = "Certificate file:";
            // 
            // tbFile
            // 
            this.tbFile.AccessibleName = "Certificate file";
            this.tbFile.Location = new Point(53, 180);
            this.tbFile.Name = "tbFile";
            this.tbFile.Size = new Size(400, 21);
            this.tbFile.TabIndex = 2;
            // 
            // btnBrowse
            // 
            this.btnBrowse.AutoSize = true;
            this.btnBrowse.Location = new Point(465, 178);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(85, 25);
            this.btnBrowse.TabIndex = 3;
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new Point(53, 215);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Text = "Password of the file:";
            // 
            // tbPassword
            // 
            this.tbPassword.AccessibleName = "Password of the file";
            this.tbPassword.Location = new Point(53, 235);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new Size(200, 21);
            this.tbPassword.TabIndex = 4;
            // 
            // UCSetupWizardStepWSUSServerCertificate
            // 
            this.AccessibleName = "This is the signing certificate page";
            this.Controls.Add(this.labelCurrent);
            this.Controls.Add(this.labelIssuer);
            this.Controls.Add(this.tbIssuer);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.tbDate);
            this.Controls.Add(this.rbSelfSigned);
            this.Controls.Add(this.rbThirdParty);
            this.Controls.Add(this.labelFile);
            this.Controls.Add(this.tbFile);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.tbPassword);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "UCSetupWizardStepWSUSServerCertificate";
            this.Size = new Size(600, 330);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The stored certificate file; empty or null means self-signed.
        /// </summary>
        public void Set(string path)
        {
            this.storedPath = path == null ? "" : path;
            this.tbFile.Text = this.storedPath;
            // Example: a path of "  " is stored as is and shown in the box, but it trims to "" so
            // self-signed is chosen; Get then returns "", which matches storedPath.Trim() in
            // ValidateInput.
            this.rbThirdParty.Checked = this.storedPath.Trim() != "";
            this.rbSelfSigned.Checked = !this.rbThirdParty.Checked;
        }

        /// <summary>
        /// The certificate file, or "" for a self-signed certificate.
        /// </summary>
        public string Get()
        {
            // The self-signed choice returns "" whatever the box holds; a file path is trimmed.
            return this.rbSelfSigned.Checked ? "" : this.tbFile.Text.Trim();
        }

        /// <summary>
        /// Takes the server of the WSUS page and shows the certificate it has now.
        /// </summary>
        public void InitWsusSettings(WSUSSetting setting)
        {
            this.wsusSetting = setting;
            string ip;
            int port;
            bool ssl;
            UCSetupWizardStepWSUSServerSetting.GetServer(setting, out ip, out port, out ssl);
            string issuer;
            string date;
            this.Cursor = Cursors.WaitCursor;
            // A blocking query to the server; when it returns false, the page shows "None" and a
            // blank date.
            this.serverHasCertificate = UpdateManagement.GetWsusServerCertificateInfo(ip, port, ssl, out issuer, out date);
            this.Cursor = Cursors.Default;
            this.tbIssuer.Text = this.serverHasCertificate ? issuer : "None";
            this.tbDate.Text = this.serverHasCertificate ? date : "";
        }

        /// <summary>
        /// Checks the file of a third-party certificate, then puts the chosen certificate on the
        /// server, unless the server has one and the choice is still the stored one.
        /// </summary>
        public override void ValidateInput()
        {
            string path = Get();
            // Only the third-party choice needs a file; self-signed skips this check.
            if (this.rbThirdParty.Checked && !Validator.isFile(path))
            {
                throw new Exception(UIConstants.MessageName.InvalidFile);
            }
            // Example: with "cert.pfx" stored, the box unchanged and a certificate on the server,
            // nothing is sent. If the server has no certificate, even an unchanged choice creates
            // one.
            if (this.serverHasCertificate && path == this.storedPath.Trim())
            {
                return;
            }

            string ip;
            int port;
            bool ssl;
            UCSetupWizardStepWSUSServerSetting.GetServer(this.wsusSetting, out ip, out port, out ssl);
            string msg;
            bool created;
            this.Cursor = Cursors.WaitCursor;
            // An empty path from Get means self-signed; otherwise the PFX goes with the untrimmed
            // text of the password box.
            if (path == "")
            {
                created = UpdateManagement.CreateSelfWsusServerCertificate(ip, port, ssl, out msg);
            }
            else
            {
                created = UpdateManagement.CreateThirdWsusServerCertificate(ip, port, ssl, path, this.tbPassword.Text, out msg);
            }
            this.Cursor = Cursors.Default;
            // The log line holds the path, address, result and message, but not the password.
            log.Info("Create the signing certificate " + (path == "" ? "(self-signed)" : path) + " on " + ip + ":" + port.ToString()
                + " returns " + created.ToString() + " with message: " + msg);
            if (!created)
            {
                // storedPath is left unchanged on failure, so the next validation tries again.
                throw new Exception(UIConstants.MessageName.NoCertificate);
            }
            this.storedPath = path;
            // Reloading refreshes issuer, date and serverHasCertificate, so another ValidateInput
            // with the same choice returns early at the comparison above.
            InitWsusSettings(this.wsusSetting);
        }

        private void setFileEnabled()
        {
            this.tbFile.Enabled = this.rbThirdParty.Checked;
            this.btnBrowse.Enabled = this.rbThirdParty.Checked;
            this.tbPassword.Enabled = this.rbThirdParty.Checked;
        }

        /// <summary>
        /// Only rbSelfSigned has a handler; both radios share this control, so checking
        /// rbThirdParty unchecks rbSelfSigned and this still runs.
        /// </summary>
        private void rbSelfSigned_CheckedChanged(object sender, EventArgs e)
        {
            setFileEnabled();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // The PFX filter comes first; the second entry shows all files.
            dialog.Filter = "PFX (*.pfx)|*.pfx|*.*|*.*";
            // The dialog starts at the current file only if it passes isFile; a cancelled dialog
            // leaves the box unchanged.
            if (Validator.isFile(this.tbFile.Text))
            {
                dialog.FileName = this.tbFile.Text;
            }
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.tbFile.Text = dialog.FileName;
            }
        }
    }
}
