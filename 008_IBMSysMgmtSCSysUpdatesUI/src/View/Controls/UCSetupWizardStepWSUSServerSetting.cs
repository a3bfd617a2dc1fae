/*
 * Lets the setup wizard choose between the WSUS server on this machine and a remote one given by
 * host, port and SSL flag. Set copies a saved WSUSSetting into the controls, and Get reads them
 * back into a new one. ValidateInput checks host and port only for a remote server. GetServer
 * turns a setting into the address, port and SSL flag used to reach the server. The Test
 * Connection button validates the page, runs GetServer on Get's result and shows what
 * TestConnectionPL reports; the host, port and SSL controls are enabled only while the remote
 * choice is checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Setup page of the WSUS server: the one on this machine, or a remote one by host name, port
    /// and SSL. Test Connection asks the server through TestConnectionPL.
    /// </summary>
    public class UCSetupWizardStepWSUSServerSetting : UCStepupWizardBase
    {
        /// <summary>
        /// The address and port the WSUS code uses for the server on this machine.
        /// </summary>
        public const string LocalServerName = "localhost";
        /// <summary>
        /// Port used for the local server, and also for a remote one whose Port is null.
        /// </summary>
        public const int LocalServerPort = 80;

        private RadioButton rbLocal;
        private RadioButton rbRemote;
        private Label labelHost;
        private TextBox tbHost;
        private Label labelPort;
        private TextBox tbPort;
        private CheckBox cbSSL;
        private Button btnTestConnection;
        /// <summary>
        /// Kept from Set and handed back by Get unchanged, since the page has no control for it;
        /// empty until Set supplies a value.
        /// </summary>
        private string signingCertificate = "";

        public UCSetupWizardStepWSUSServerSetting()
        {
            TitleName = "WSUS Server";
            TitleSpecific = "Choose the WSUS server that the updates are published to.";
            // The controls exist only after InitializeComponent, so it must run before the button
            // text is set.
            InitializeComponent();
            this.btnTestConnection.Text = LanguageManager.GetMessage("Common_Button_TestConnection");
            // rbLocal is made checked before its CheckedChanged handler is attached, so that
            // handler never ran; this call disables host, port and SSL for the initial local
            // choice.
            setRemoteEnabled();
        }

        private void InitializeComponent()
        {
            this.rbLocal = new RadioButton();
            this.rbRemote = new RadioButton();
            this.labelHost = new Label();
            this.tbHost = new TextBox();
            this.labelPort = new Label();
            this.tbPort = new TextBox();
            this.cbSSL = new CheckBox();
            this.btnTestConnection = new Button();
            this.SuspendLayout();
            // 
            // rbLocal
            // 
            this.rbLocal.AutoSize = true;
            this.rbLocal.Checked = true;
            this.rbLocal.Location = new Point(33, 30);
            this.rbLocal.Name = "rbLocal";
            this.rbLocal.TabIndex = 0;
            this.rbLocal.Text = "Use the WSUS server on this machine";
            this.rbLocal.CheckedChanged += new EventHandler(this.rbLocal_CheckedChanged);
            // 
            // rbRemote
            // 
            this.rbRemote.AutoSize = true;
            this.rbRemote.Location = new Point(33, 60);
            this.rbRemote.Name = "rbRemote";
            this.rbRemote.TabIndex = 1;
            this.rbRemote.Text = "Use a remote WSUS server";
            // 
            // labelHost
            // 
            this.labelHost.AutoSize = true;
            this.labelHost.Location = new Point(53, 95);
            this.labelHost.Name = "labelHost";
            this.labelHost.Text = "Host name or IP address:";
            // 
            // tbHost
            // 
            this.tbHost.AccessibleName = "Host name or IP address";
            this.tbHost.Location = new Point(53, 115);
            this.tbHost.Name = "tbHost";
            this.tbHost.Size = new Size(300, 21);
            this.tbHost.TabIndex = 2;
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new Point(370, 95);
            this.labelPort.Name = "labelPort";
            this.labelPort.Text = "Port:";
            // 
            // tbPort
            // 
            this.tbPort.AccessibleName = "Port";
            this.tbPort.Location = new Point(370, 115);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new Size(80, 21);
            this.tbPort.TabIndex = 3;
            // 
            // cbSSL
            // 
            this.cbSSL.AutoSize = true;
            this.cbSSL.Location = new Point(53, 150);
            this.cbSSL.Name = "cbSSL";
            this.cbSSL.TabIndex = 4;
            this.cbSSL.Text = "Use SSL to connect to the server";
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.AutoSize = true;
            this.btnTestConnection.Location = new Point(33, 195);
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Size = new Size(120, 25);
            this.btnTestConnection.TabIndex = 5;
            this.btnTestConnection.UseVisualStyleBackColor = true;
            this.btnTestConnection.Click += new EventHandler(this.btnTestConnection_Click);
            // 
            // UCSetupWizardStepWSUSServerSetting
            // 
            this.AccessibleName = "This is the WSUS server page";
            this.Controls.Add(this.rbLocal);
            this.Controls.Add(this.rbRemote);
            this.Controls.Add(this.labelHost);
            this.Controls.Add(this.tbHost);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.tbPort);
            this.Controls.Add(this.cbSSL);
            this.Controls.Add(this.btnTestConnection);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "UCSetupWizardStepWSUSServerSetting";
            this.Size = new Size(600, 330);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void Set(WSUSSetting setting)
        {
            // A null setting leaves every control as it was.
            if (setting == null)
            {
                return;
            }
            this.rbLocal.Checked = setting.bLocalUpdateServer;
            this.rbRemote.Checked = !setting.bLocalUpdateServer;
            // CheckedChanged fires only when the value changes, so the fields are enabled here as
            // well, for a setting whose choice equals the current one.
            setRemoteEnabled();
            this.tbHost.Text = setting.Name;
            this.tbPort.Text = setting.Port;
            this.cbSSL.Checked = setting.bUseSSL;
            this.signingCertificate = setting.SigningCertificate;
        }

        /// <summary>
        /// The page's values as they stand; it never throws. Port is null unless the box holds a
        /// valid port number, since the callers parse it.
        /// </summary>
        public WSUSSetting Get()
        {
            WSUSSetting setting = new WSUSSetting();
            setting.bLocalUpdateServer = this.rbLocal.Checked;
            setting.Name = this.tbHost.Text.Trim();
            setting.Port = Validator.isInt16Number(this.tbPort.Text.Trim()) ? this.tbPort.Text.Trim() : null;
            setting.bUseSSL = this.cbSSL.Checked;
            setting.SigningCertificate = this.signingCertificate;
            return setting;
        }

        public override void ValidateInput()
        {
            // The local server needs no host or port, so nothing is checked.
            if (this.rbLocal.Checked)
            {
                return;
            }
            // The host is checked first, so when both are wrong only the host message id is
            // thrown; ValidateInputShowingMessage looks the id up and shows its text.
            if (!Validator.isHostName(this.tbHost.Text.Trim()))
            {
                throw new Exception(UIConstants.MessageName.InvalidHostName);
            }
            if (!Validator.isInt16Number(this.tbPort.Text.Trim()))
            {
                throw new Exception(UIConstants.MessageName.InvalidPort);
            }
        }

        /// <summary>
        /// The server address, port and SSL flag that the WSUS code is to be called with.
        /// </summary>
        public static void GetServer(WSUSSetting setting, out string ip, out int port, out bool ssl)
        {
            // Example: a local setting gives "localhost", 80 and false whatever Name, Port and SSL
            // hold; a remote one with Name "wsus", Port "8530" and SSL on gives "wsus", 8530 and
            // true, and with Port null it gives port 80.
            ip = setting.bLocalUpdateServer ? LocalServerName : setting.Name;
            port = setting.bLocalUpdateServer || setting.Port == null ? LocalServerPort : Int32.Parse(setting.Port);
            ssl = !setting.bLocalUpdateServer && setting.bUseSSL;
        }

        private void setRemoteEnabled()
        {
            this.tbHost.Enabled = this.rbRemote.Checked;
            this.tbPort.Enabled = this.rbRemote.Checked;
            this.cbSSL.Enabled = this.rbRemote.Checked;
        }

        private void rbLocal_CheckedChanged(object sender, EventArgs e)
        {
            setRemoteEnabled();
        }

        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            // Invalid input shows its message and stops here, so GetServer only parses a port that
            // passed the check.
            if (!ValidateInputShowingMessage())
            {
                return;
            }
            string ip;
            int port;
            bool ssl;
            GetServer(Get(), out ip, out port, out ssl);
            TestConnectionPL pl = new TestConnectionPL();
            int state;
            string msg;
            // The test runs on the UI thread, so the wait cursor stays until the call returns.
            this.Cursor = Cursors.WaitCursor;
            bool result = pl.TestWSUSServerConnectivity(ip, port, ssl, out state, out msg);
            this.Cursor = Cursors.Default;
            pl.ShowPopupDialog(result, msg);
        }
    }
}
