/*
 * Holds the connection choice in three radio buttons and the proxy fields. Set loads an
 * OutBoundConnectivity into the controls, Get reads them back, and ValidateInput checks the proxy
 * fields only when the proxy option is chosen. Every radio button, text box and the authenticate
 * box route through Setting_Changed, which first updates which fields are enabled and then calls
 * OnDataChange. The test button validates, reads the values with Get and passes them to
 * TestConnectionPL, whose result it shows in a popup.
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
    /// Setup page of the connection to the IBM web site: none, direct, or through a proxy server
    /// (host, port and an optional user and password). Test asks the web site through the proxy.
    /// Every change raises DataChangeNotice.
    /// </summary>
    public class UCSetupWizardStepOutboundConnectivity : UCStepupWizardBase
    {
        private RadioButton rbNoConnection;
        private RadioButton rbDirect;
        private RadioButton rbProxy;
        private Label labelHost;
        private TextBox tbHost;
        private Label labelPort;
        private TextBox tbPort;
        private CheckBox cbAuthenticate;
        private Label labelUserName;
        private TextBox tbUserName;
        private Label labelPassword;
        private TextBox tbPassword;
        private Button btnTestConnection;

        public UCSetupWizardStepOutboundConnectivity()
        {
            TitleName = "Internet Connection";
            TitleSpecific = "Choose how the program connects to the IBM web site to check for and download updates.";
            InitializeComponent();
            this.btnTestConnection.Text = LanguageManager.GetMessage("Common_Button_TestConnection");
            // rbDirect is checked in InitializeComponent before its handler is attached, so no
            // change event runs; this call is what starts the proxy fields disabled.
            setProxyEnabled();
        }

        private void InitializeComponent()
        {
            this.rbNoConnection = new RadioButton();
            this.rbDirect = new RadioButton();
            this.rbProxy = new RadioButton();
            this.labelHost = new Label();
            this.tbHost = new TextBox();
            this.labelPort = new Label();
            this.tbPort = new TextBox();
            this.cbAuthenticate = new CheckBox();
            this.labelUserName = new Label();
            this.tbUserName = new TextBox();
            this.labelPassword = new Label();
            this.tbPassword = new TextBox();
            this.btnTestConnection = new Button();
            this.SuspendLayout();
            // 
            // rbNoConnection
            // 
            this.rbNoConnection.AutoSize = true;
            this.rbNoConnection.Location = new Point(33, 15);
            this.rbNoConnection.Name = "rbNoConnection";
            this.rbNoConnection.TabIndex = 0;
            this.rbNoConnection.Text = "Do not connect to the Internet";
            this.rbNoConnection.CheckedChanged += new EventHandler(this.Setting_Changed);
            // 
            // rbDirect
            // 
            this.rbDirect.AutoSize = true;
            this.rbDirect.Checked = true;
            this.rbDirect.Location = new Point(33, 40);
            this.rbDirect.Name = "rbDirect";
            this.rbDirect.TabIndex = 1;
            this.rbDirect.Text = "Connect to the Internet directly";
            this.rbDirect.CheckedChanged += new EventHandler(this.Setting_Changed);
            // 
            // rbProxy
            // 
            this.rbProxy.AutoSize = true;
            this.rbProxy.Location = new Point(33, 65);
            this.rbProxy.Name = "rbProxy";
            this.rbProxy.TabIndex = 2;
            this.rbProxy.Text = "Connect through a proxy server";
            this.rbProxy.CheckedChanged += new EventHandler(this.Setting_Changed);
            // 
            // labelHost
            // 
            this.labelHost.AutoSize = true;
            this.labelHost.Location = new Point(53, 95);
            this.labelHost.Name = "labelHost";
            this.labelHost.Text = "Proxy host name or IP address:";
            // 
            // tbHost
            // 
            this.tbHost.AccessibleName = "Proxy host name or IP address";
            this.tbHost.Location = new Point(53, 115);
            this.tbHost.Name = "tbHost";
            this.tbHost.Size = new Size(300, 21);
            this.tbHost.TabIndex = 3;
            this.tbHost.TextChanged += new EventHandler(this.Setting_Changed);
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
            this.tbPort.AccessibleName = "Proxy port";
            this.tbPort.Location = new Point(370, 115);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new Size(80, 21);
            this.tbPort.TabIndex = 4;
            this.tbPort.TextChanged += new EventHandler(this.Setting_Changed);
            // 
            // cbAuthenticate
            // 
            this.cbAuthenticate.AutoSize = true;
            this.cbAuthenticate.Location = new Point(53, 148);
            this.cbAuthenticate.Name = "cbAuthenticate";
            this.cbAuthenticate.TabIndex = 5;
            this.cbAuthenticate.Text = "The proxy server needs a user name and password";
            this.cbAuthenticate.CheckedChanged += new EventHandler(this.Setting_Changed);
            // 
            // labelUserName
            // 
            this.labelUserName.AutoSize = true;
            this.labelUserName.Location = new Point(73, 178);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Text = "User name:";
            // 
            // tbUserName
            // 
            this.tbUserName.AccessibleName = "User name";
            this.tbUserName.Location = new Point(180, 175);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new Size(200, 21);
            this.tbUserName.TabIndex = 6;
            this.tbUserName.TextChanged += new EventHandler(this.Setting_Changed);
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new Point(73, 208);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Text = "Password:";
            // 
            // tbPassword
            // 
            this.tbPassword.AccessibleName = "Password";
            this.tbPassword.Location = new Point(180, 205);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new Size(200, 21);
            this.tbPassword.TabIndex = 7;
            this.tbPassword.TextChanged += new EventHandler(this.Setting_Changed);
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.AutoSize = true;
            this.btnTestConnection.Location = new Point(33, 245);
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Size = new Size(120, 25);
            this.btnTestConnection.TabIndex = 8;
            this.btnTestConnection.UseVisualStyleBackColor = true;
            this.btnTestConnection.Click += new EventHandler(this.btnTestConnection_Click);
            // 
            // UCSetupWizardStepOutboundConnectivity
            // 
            this.AccessibleName = "This is the Internet connection page";
            this.Controls.Add(this.rbNoConnection);
            this.Controls.Add(this.rbDirect);
            this.Controls.Add(this.rbProxy);
            this.Controls.Add(this.labelHost);
            this.Controls.Add(this.tbHost);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.tbPort);
            this.Controls.Add(this.cbAuthenticate);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.btnTestConnection);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "UCSetupWizardStepOutboundConnectivity";
            this.Size = new Size(600, 330);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void Set(OutBoundConnectivity connectivity)
        {
            // A null argument leaves every control as it was.
            if (connectivity == null)
            {
                return;
            }
            this.rbNoConnection.Checked = connectivity.InternetStatus == UIConstants.NoConnection;
            this.rbProxy.Checked = connectivity.InternetStatus == UIConstants.ConnectProxy;
            // Any InternetStatus other than the two constants, ConnectDirectly included, shows as
            // direct, so exactly one radio ends up checked. Each assignment that changes a control
            // raises Setting_Changed, so loading can call OnDataChange several times.
            this.rbDirect.Checked = !this.rbNoConnection.Checked && !this.rbProxy.Checked;
            this.tbHost.Text = connectivity.HostName;
            this.tbPort.Text = connectivity.Port;
            this.cbAuthenticate.Checked = connectivity.bAuthenticate;
            this.tbUserName.Text = connectivity.UserName;
            this.tbPassword.Text = connectivity.GetPassword();
        }

        /// <summary>
        /// The page's values as they stand; it never throws. Port is null unless the box holds a
        /// valid port number, since the callers parse it.
        /// </summary>
        public OutBoundConnectivity Get()
        {
            OutBoundConnectivity connectivity = new OutBoundConnectivity();
            if (this.rbNoConnection.Checked)
            {
                connectivity.InternetStatus = UIConstants.NoConnection;
            }
            else if (this.rbProxy.Checked)
            {
                connectivity.InternetStatus = UIConstants.ConnectProxy;
            }
            else
            {
                connectivity.InternetStatus = UIConstants.ConnectDirectly;
            }
            connectivity.HostName = this.tbHost.Text.Trim();
            // The trimmed text is kept only if it passes isInt16Number: " 8080 " becomes "8080",
            // and text that fails the check becomes null rather than the raw text.
            connectivity.Port = Validator.isInt16Number(this.tbPort.Text.Trim()) ? this.tbPort.Text.Trim() : null;
            connectivity.bAuthenticate = this.cbAuthenticate.Checked;
            connectivity.UserName = this.tbUserName.Text.Trim();
            // The password is not trimmed, unlike host and user name, so leading or trailing
            // spaces are kept.
            connectivity.SetPassword(this.tbPassword.Text);
            return connectivity;
        }

        /// <summary>
        /// Checks host, then port, then user name and password only when authentication is checked;
        /// the first failure throws an Exception whose message is a UIConstants.MessageName value.
        /// With no connection or a direct one, nothing is checked.
        /// </summary>
        public override void ValidateInput()
        {
            if (!this.rbProxy.Checked)
            {
                return;
            }
            if (!Validator.isHostName(this.tbHost.Text.Trim()))
            {
                throw new Exception(UIConstants.MessageName.InvalidHostName);
            }
            if (!Validator.isInt16Number(this.tbPort.Text.Trim()))
            {
                throw new Exception(UIConstants.MessageName.InvalidPort);
            }
            if (this.cbAuthenticate.Checked)
            {
                // User name and password are checked untrimmed, while Get trims the user name.
                if (!Validator.isUserName(this.tbUserName.Text))
                {
                    throw new Exception(UIConstants.MessageName.InvalidUserName);
                }
                if (!Validator.isPassword(this.tbPassword.Text))
                {
                    throw new Exception(UIConstants.MessageName.InvalidPassword);
                }
            }
        }

        private void setProxyEnabled()
        {
            bool proxy = this.rbProxy.Checked;
            this.tbHost.Enabled = proxy;
            this.tbPort.Enabled = proxy;
            this.cbAuthenticate.Enabled = proxy;
            // User name and password are editable only when both proxy and authentication are
            // checked.
            this.tbUserName.Enabled = proxy && this.cbAuthenticate.Checked;
            this.tbPassword.Enabled = proxy && this.cbAuthenticate.Checked;
            this.btnTestConnection.Enabled = proxy;
        }

        private void Setting_Changed(object sender, EventArgs e)
        {
            setProxyEnabled();
            OnDataChange();
        }

        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            // Validation comes first because the button is only enabled in proxy mode, where
            // ValidateInput has checked the port, so Int32.Parse below gets the non-null Port that
            // Get keeps for valid numbers.
            if (!ValidateInputShowingMessage())
            {
                return;
            }
            OutBoundConnectivity connectivity = Get();
            TestConnectionPL pl = new TestConnectionPL();
            string msg;
            // The test call blocks the UI thread; the wait cursor marks that span.
            this.Cursor = Cursors.WaitCursor;
            bool result = pl.TestOutboundConnectivity(connectivity.HostName, Int32.Parse(connectivity.Port), connectivity.bAuthenticate,
                connectivity.UserName, connectivity.GetPassword(), out msg);
            this.Cursor = Cursors.Default;
            pl.ShowPopupDialog(result, msg);
        }
    }
}
