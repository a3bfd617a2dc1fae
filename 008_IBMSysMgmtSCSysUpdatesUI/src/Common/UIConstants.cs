/*
 * Collects the values shared across the update UI: menu item identifiers, localized status texts,
 * column-visibility bit flags with the current rule, connection mode codes, logger names, message
 * codes and image list positions. Most are constants, but DefaultRepository, ShowColumnItemRule
 * and the LogName strings are mutable statics, so any code can reassign them for the whole
 * process.
 */
using System;
using System.Windows.Forms;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.Common
{
    public class UIConstants
    {
        /// <summary>
        /// Built once, when the type is initialized, from the folder the executable started in, so
        /// a program run from C:\App gets C:\App\Repository; it is a plain static field and can be
        /// reassigned later.
        /// </summary>
        public static string DefaultRepository = Application.StartupPath + "\\Repository";
        public const string TabRuleFileURI = "";
        /// <summary>
        /// Menu item identifiers; as const strings they are compiled into every assembly that uses
        /// them, so changing a value means rebuilding those assemblies too.
        /// </summary>
        public const string RefreshMenuItemID = "reload";
        public const string CheckIBMSiteMenuItemID = "check_all_updates_IBM";
        public const string CheckIBMSelectedSiteMenuItemID = "check_selected_updates_IBM";
        public const string CheckWSUSServerMenuItemID = "check_all_updates_WSUS";
        public const string DownloadMenuItemID = "download_selected_updates_IBM";
        public const string PublishandDownloadMenuItemID = "download_publish_selected_updates";
        public const string ImportMenuItemID = "import_update_Local";
        public const string PublishMenuItemID = "publish_selected_updates_WSUS";
        public const string DeleteMenuItemID = "delete_selected_updates";
        public const string CreateMenuItemID = "create_sequence";
        public const string CheckWSUSMenuItemID = "check_selected_updates_WSUS";
        public const string CheckExpireMenuItemID = "expire_selected_updates_WSUS";
        public const string NoLicenseDownloadUpdateMenuItemID = "download_updates_from_IBM";
        public const string NoLicenseExpireUpdateMenuItemID = "expire_local_updates_to_WSUS";
        /// <summary>
        /// Looked up once, when the type is first initialized, so these keep the text returned at
        /// that moment rather than asking LanguageManager again.
        /// </summary>
        public static readonly string WSUSExpire = LanguageManager.GetMessage("Msg_00364");
        public static readonly string WSUSNotExpired = LanguageManager.GetMessage("Msg_00366");

        /// <summary>
        /// Bit flags: each value is a distinct power of two, so they combine with bitwise OR, e.g.
        /// local plus WSUS is 1 | 4 = 5, and one is tested with (rule &amp; ShowWSUSColumn) != 0.
        /// </summary>
        public const int ShowLocalColumn = 1;
        public const int ShowRemoteColumn = 2;
        public const int ShowWSUSColumn = 4;

        /// <summary>
        /// Current column rule, starting with only the local column (1); it is a mutable static
        /// shared by every reader.
        /// </summary>
        public static int ShowColumnItemRule = ShowLocalColumn;

        /// <summary>
        /// Connection modes are plain codes, not flags: ConnectProxy (3) equals NoConnection |
        /// ConnectDirectly, so they must be compared for equality, never combined.
        /// </summary>
        public const int NoConnection = 1;
        public const int ConnectDirectly = 2;
        public const int ConnectProxy = 3;

        public UIConstants()
        {
        }
        /// <summary>
        /// Logger names handed to LogManager.GetLogObject, as ManageSystemsPL does; each string
        /// equals its field name.
        /// </summary>
        public class LogName
        {
            public static string ShowMachineTypePL = "ShowMachineTypePL";
            public static string FrmIBMSystemUpdates = "FrmIBMSystemUpdates";
            public static string UpdateMainFramePL = "UpdateMainFramePL";
            public static string PersistenceManager = "PersistenceManager";
            public static string UpdateImportPL = "UpdateImportPL";
            public static string UCUpdatesAvailable = "UCUpdatesAvailable";
            public static string CheckUpdatesWorker = "CheckUpdatesWorker";
            public static string UpdateUxspiPL = "UpdateUxspiPL";
            public static string ManageSystemsPL = "ManageSystemsPL";
            public static string PublishManagerPL = "PublishManagerPL";
            public static string PublishUpdatesWorker = "PublishUpdatesWorker";
            public static string ImportUpdatesWorker = "ImportUpdatesWorker";
            public static string PublishLicense = "PublishLicense";
            public static string UpdateDownloadPL = "UpdateDownloadPL";
            public static string DownloadUpdatesWorker = "DownloadUpdatesWorker";
            public static string TestConnectionPL = "TestConnectionPL";
            public static string UpdateCertificatePL = "UpdateCertificatePL";
            public static string UpdatesReportPL = "UpdatesReportPL";
            public static string FrmSetupWizard = "FrmSetupWizard";
        }

        /// <summary>
        /// Message codes held as strings; ValidateInput in the local repository step throws an
        /// Exception whose message is the same text as InvalidFilePath.
        /// </summary>
        public class MessageName
        {
            public const string InvalidFile = "SCCM1005E";
            public const string InvalidPort = "SCCM1004E";
            public const string InvalidFilePath = "SCCM1003E";
            public const string ApplicationExitConfirm = "SCCM1006C";
            public const string InvalidUserName = "SCCM1008E";
            public const string InvalidHostName = "SCCM1007E";
            public const string InvalidPassword = "SCCM1009E";
            public const string ExpireUpdatesInfo = "SCCM1010C";
            public const string NoCertificate = "SCCM1017E";
            public const string InvalidFileType = "SCCM1022E";
            public const string NoLicense = "SCCM1023E";
        }

        /// <summary>
        /// Members take the implicit values 0 to 4 in declaration order, so inserting or reordering
        /// a member shifts every later value.
        /// </summary>
        public enum ImageListIndexs
        {
            
            /// <summary>
            /// Index 0
            /// </summary>
            home,  
            /// <summary>
            /// Index 1
            /// </summary>
            allUpdates,  
            /// <summary>
            /// Index 2
            /// </summary>
            myMachines,  
            /// <summary>
            /// Index 3
            /// </summary>
            hasUpdates,
            /// <summary>
            /// Index 4
            /// </summary>
            dontHaveUpdates 
        } 
    }
}
