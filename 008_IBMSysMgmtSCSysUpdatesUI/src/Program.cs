/*
 * Starts the updates UI. It exits with a warning unless the process runs as a Windows
 * administrator, asks whether to continue when the startup drive has under 30 MB free, and then
 * runs FrmIBMSystemUpdates as the main form.
 */
using System;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using System.Security.Principal;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Utility;
using System.IO;

namespace IBM.SysMgmt.SC.SysUpdates.UI
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            //Check if the user is administrator
            if (!IsAdminRuning())
            {
                MessageBox.Show("Administrator privilege is required to run this program.\n\nClick \"OK\" to exit.",
                "Privilege required", 
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning, 
                MessageBoxDefaultButton.Button1);
                // Returns before any Application setup, so no form is created for
                // non-administrators.
                return;
            }
         
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            //Check available space
            string path = Application.StartupPath;
            DriveInfo drive = new DriveInfo(path);
            // Bytes are integer-divided into whole mebibytes: 31,457,279 bytes gives 29 and warns,
            // while 31,457,280 gives 30 and does not.
            if ((drive.AvailableFreeSpace / 1024 / 1024) < 30)
            {
                string msg = LanguageManager.GetMessage(
                    "Msg_00363", new string[] { drive.RootDirectory.FullName });
                // Answering No ends the program; Yes continues despite the low space.
                if(MessageBox.Show(msg,
                    LanguageManager.GetMessage("Msg_00106"),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.No)
                {
                    return;
                }
            }
            Application.Run(new FrmIBMSystemUpdates());

        }

        private static bool IsAdminRuning()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            // Checks the token of the running process, so under UAC an administrator account
            // without elevation gets false.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
