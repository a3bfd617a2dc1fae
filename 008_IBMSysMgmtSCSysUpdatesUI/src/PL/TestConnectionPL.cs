using System;

using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL
{
    /// <summary>
    /// Wraps the update manager's connection tests so that any exception becomes a false result
    /// with a message, and callers never see a throw.
    /// </summary>
    public class TestConnectionPL
    {
        private ILog log = LogManager.GetLogObject(UIConstants.LogName.TestConnectionPL);

        public TestConnectionPL()
        {
        }

        /// <summary>
        /// Test outbound connectivity
        /// </summary>
        /// <param name="host">the host ip</param>
        /// <param name="port">the host port</param>
        /// <param name="auth">specify authentication is required</param>
        /// <param name="userName">used with authentication</param>
        /// <param name="pwd">used with authentication</param>
        /// <param name="msg">the exception message</param>
        /// <returns>succeed or not</returns>
        public bool TestOutboundConnectivity(string host, int port, bool auth, string userName, string pwd, out string msg)
        {
            try
            {
                // Logs host, port and user name but masks the password; keep it masked if this
                // line changes.
                log.Info("TestOutboundConnectivity with host = " + host + " , port = " + port.ToString() 
                    + " , auth = " + auth.ToString() + " , userName = " + userName + " , password = *****");

                bool result = UpdateManagement.TestOutboundConnection(host, port, auth, userName, pwd, out msg);

                log.Info("TestOutboundConnectivity return " + result.ToString() + " with message : " + msg);

                return result;
            }
            catch (Exception ex)
            {
                // On failure the exception text is handed back in msg so the popup can show it.
                log.Error("TestOutboundConnectivity failed with error message: " + ex.Message);
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Test WSUS server connectivity
        /// </summary>
        /// <param name="ip">the WSUS server IP</param>
        /// <param name="port">the port</param>
        /// <param name="ssl">SSL is used or not</param>
        /// <param name="state">result is 0, 1 or 2 means can not reach the WSUS server, can reach or no permission</param>
        /// <param name="msg">the exception message</param>
        /// <returns>succeed or not</returns>
        public bool TestWSUSServerConnectivity(string ip, int port, bool ssl, out int state, out string msg)
        {
            try
            {
                log.Info("TestWSUSServerConnectivity with ip = " + ip + " , port = " + port.ToString()
                    + " , ssl = " + ssl.ToString());

                // The state out value comes straight from the update manager here; only the catch
                // below sets it itself.
                bool result = UpdateManagement.TestWSUSServerConnection(ip, port, ssl, out state, out msg);

                log.Info("TestWSUSServerConnectivity return " + result.ToString() 
                    + " with state = " + state.ToString() + " and message : " + msg);

                return result;
            }
            catch (Exception exp)
            {
                log.Error("TestWSUSServerConnectivity failed with error message: " + exp.Message);
                msg = exp.Message;
                // Out parameters must be assigned before returning, so a thrown test reports state
                // 0, which the parameter doc lists as cannot reach.
                state = 0;
                return false;
            }
        }
        /// <summary>
        /// Shows the result of a connection test. A true flag shows the success text; false shows
        /// the failure text with msg filled in as its argument.
        /// </summary>
        public void ShowPopupDialog(bool flag, string msg)
        {
            if (flag)
            {
                MessageBox.Show(LanguageManager.GetMessage("Msg_00385"), LanguageManager.GetMessage("Common_Button_TestConnection"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                MessageBox.Show(LanguageManager.GetMessage("Msg_00386", new string[] { msg }), LanguageManager.GetMessage("Common_Button_TestConnection"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
