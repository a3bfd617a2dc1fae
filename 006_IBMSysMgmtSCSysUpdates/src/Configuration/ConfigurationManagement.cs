/*
 * Holds the program's configuration in static fields and acts on it. InternetConnection keeps
 * proxy settings and checks them by requesting an outside web address through that proxy.
 * RepositoryManagement deletes, lists, copies and moves files under the update repository folder
 * and reports the free space of its drive. CmdLanucher runs one external program and waits for it
 * to end, and AppCmd uses it on new threads to start the UXSPi package and the deployment
 * retrieval tool, whose paths come from ConfigurationManagement. ConfigurationManagement sets up
 * the licence module, reads and records the UXSPi tool in the registry, parses its descriptor and
 * holds the user's settings, with the repository path kept in RepositoryManagement. The file and
 * network methods catch exceptions and return a bool plus a message, mostly localized through
 * LanguageHelper.
 */
using System;

using IBM.SysMgmt.SC.SysUpdates.Language;

using System.IO;
using IBM.SysMgmt.Common.Log;
using System.Net;
using System.Collections;
using System.Xml;
using Microsoft.Win32;
using IBM.SysMgmt.Common.License.EntitlementManager;

namespace IBM.SysMgmt.SC.SysUpdates.Configuration
{
    /// <summary>
    /// The settings are static and shared by every caller, so a change made by one part of the
    /// program is seen by all of them; TestConnection reads them at the moment it runs.
    /// </summary>
    public static class InternetConnection
    {
        private const string IBM_SYSTEMUPDATE_CONFIGURATIONMANAGER = "IBM.SysMgmt.SC.SysUpdates.Configuration";
        private static ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_CONFIGURATIONMANAGER);
        /// <summary>
        /// Address requested through the proxy; any answer from a server there shows that the proxy
        /// forwards traffic.
        /// </summary>
        private const string TESTIP = "http://www.vendor.example/";

        private static string hostName = "";
        private static int port = 0;
        private static bool authenticate = false;
        private static string authUserName = "";
        private static string authUserPassword = "";

        public static string HostName
        {
            get { return InternetConnection.hostName; }
            set { InternetConnection.hostName = value; }
        }

        public static int Port
        {
            get { return InternetConnection.port; }
            set { InternetConnection.port = value; }
        }

        public static bool Authenticate
        {
            get { return InternetConnection.authenticate; }
            set { InternetConnection.authenticate = value; }
        }

        public static string AuthUserName
        {
            get { return InternetConnection.authUserName; }
            set { InternetConnection.authUserName = value; }
        }

        public static string AuthUserPassword
        {
            get { return InternetConnection.authUserPassword; }
            set { InternetConnection.authUserPassword = value; }
        }

        /// <summary>
        /// Returns true when a request sent through the configured proxy reaches a server; on every
        /// path msg receives a localized text describing the outcome.
        /// </summary>
        public static bool TestConnection(out string msg)
        {
            bool result = false;
            string proxy_server = InternetConnection.HostName;
            int port = InternetConnection.Port;
            msg = string.Empty;

            // Without a proxy host no request is made, and the method returns false with the
            // CONFIGURATION_INTERNET_CONN_0 text and writes no log line.
            if (string.IsNullOrEmpty(proxy_server))
            {
                msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_INTERNET_CONN_0");
                return result;
            }

            string userName = InternetConnection.AuthUserName;
            string password = InternetConnection.AuthUserPassword;
            bool authenticate = InternetConnection.Authenticate;

            try
            {
                WebRequest request = WebRequest.Create(TESTIP);
                WebProxy proxy = new WebProxy(proxy_server, port);
                // The credentials go to the proxy, not to the target server, and only when the
                // flag is on and a user name is given; an empty password is still sent.
                if (authenticate && !string.IsNullOrEmpty(userName))
                {
                    proxy.Credentials = new NetworkCredential(userName, password);
                }
                request.Proxy = proxy;
                // This is 25 000 ms, so a silent proxy makes the call fail after 25 seconds with
                // WebExceptionStatus.Timeout; that status carries no response, so the else branch
                // below reports it as a failure.
                request.Timeout = 25000;
                // GetResponse throws a WebException for error statuses such as 404, so only a
                // successful status arrives here; the response is closed at once because reaching
                // the server is all that is checked.
                request.GetResponse().Close();
                msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_INTERNET_CONN_1");
                result = true;
            }
            catch (WebException ex)
            {
                // ConnectFailure means the endpoint, here the proxy, could not be contacted at
                // all, so there is no response to examine.
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_INTERNET_CONN_2", ex.Message);
                    result = false;
                }
                else
                {
                    // Any other web error that still carries a response with a known length counts
                    // as success, since the request got through the proxy and a server answered,
                    // for example with an HTTP error status; the proxy refusing the credentials
                    // does not.
                    HttpWebResponse response = ex.Response as HttpWebResponse;
                    // For example, a 404 with Content-Length 120 counts as success, a 407 from the
                    // proxy counts as failure, and an answer without a Content-Length header,
                    // where ContentLength is -1, counts as failure.
                    if (response == null || response.ContentLength < 0 || response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_INTERNET_CONN_2", ex.Message);
                        result = false;
                    }
                    else
                    {
                        msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_INTERNET_CONN_1");
                        result = true;
                    }
                    // The error response holds the connection open, so it is closed here whichever
                    // outcome was chosen.
                    if (response != null)
                        response.Close();
                }
            }
            catch (Exception ex)
            {
                // Any other exception, for example one raised while building the proxy from the
                // host name and port, is a failure, and its text goes into the message.
                msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_INTERNET_CONN_2", ex.Message);
                result = false;
            }
            log.Error("TestConnection: " + msg);
            return result;
        }
    }

    public static class RepositoryManagement
    {
        private const string IBM_SYSTEMUPDATE_CONFIGURATIONMANAGER = "IBM.SysMgmt.SC.SysUpdates.Configuration";
        private static ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_CONFIGURATIONMANAGER);
        /// <summary>
        /// Null until a path is set; the file operations take their paths as arguments, so within
        /// this class only ChangePosition and GetRepositorySpace read this field.
        /// </summary>
        static string repositoryPath;
        /// <summary>
        /// Last free-space text that was computed; it is kept so that a later lookup on a missing
        /// folder returns the previous value.
        /// </summary>
        static string freeSpace;
        public static string RespsitoryPath
        {
            get { return RepositoryManagement.repositoryPath; }
            set { RepositoryManagement.repositoryPath = value; }
        }

        public static string FreeSpace
        {
            internal set { RepositoryManagement.freeSpace = value; }
            // Each read recomputes the value through GetRepositorySpace, which stores it itself,
            // so the assignment here only repeats that store.
            get { return RepositoryManagement.freeSpace = GetRepositorySpace(); }
        }

        /// <summary>
        /// A missing file is treated as already deleted: the result is true and msg says why. A
        /// path naming a folder is not a file, so it takes the same branch. Only an exception, such
        /// as a file in use or denied access, gives false.
        /// </summary>
        public static bool DeleteUpdate(string updatePath, out string msg)
        {
            bool result = false;
            msg = string.Empty;
            try
            {
                if (File.Exists(updatePath))
                {
                    File.Delete(updatePath);
                    result = true;
                }
                else
                {
                    msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_0", updatePath);
                    log.Info(msg);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_1", new string[] { updatePath, ex.Message });
                log.Error(msg);
            }
            return result;
        }

        /// <summary>
        /// Unlike DeleteUpdate, a missing folder gives false with the CONFIGURATION_REPOSITORY_2
        /// text; otherwise both the result and the message come from DeleteDir.
        /// </summary>
        public static bool DeleteFolder(string folderPath, out string msg)
        {
            bool result = false;
            msg = string.Empty;
            try
            {
                if (Directory.Exists(folderPath))
                {
                    result = DeleteDir(folderPath, out msg);
                }
                else
                {
                    msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_2", folderPath);
                }
            }
            catch (Exception ex)
            {
                msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_3", new string[] { folderPath, ex.Message });
                log.Error(msg);
            }
            return result;
        }

        /// <summary>
        /// On success fileList holds the full paths of the files and subfolders directly inside the
        /// folder, not deeper ones, and an empty folder gives an empty array; on failure fileList
        /// stays null.
        /// </summary>
        public static bool ViewUpdates(string folderPath, out string[] fileList, out string msg)
        {
            bool result = false;
            msg = string.Empty;
            fileList = null;

            try
            {
                if (Directory.Exists(folderPath))
                {
                    fileList = Directory.GetFileSystemEntries(folderPath);
                    result = true;
                }
                else
                {
                    msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_2", folderPath);
                }
            }
            catch (Exception ex)
            {
                msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_4", new string[] { folderPath, ex.Message });
                log.Error(msg, ex);
            }
            return result;
        }

        /// <param name="copyFiles">0: do not copy, 1: copy, 2: move; any other value fails</param>
        public static bool ChangePosition(string newPosition, int copyFiles, out string msg)
        {
            // The new folder must already exist. Copy and move read from the current
            // RespsitoryPath, so when that is null or missing the helpers return false with an
            // empty msg and the stored path stays unchanged; an unknown copyFiles value such as 3
            // also gives false with an empty msg.
            bool result = false;
            msg = string.Empty;
            string curPosition = RespsitoryPath;
            try
            {
                if (Directory.Exists(newPosition))
                {
                    result = true;
                    // After a successful copy or move the stored path follows to the new location.
                    if (copyFiles == 0)
                    {
                        RespsitoryPath = newPosition;
                    }
                    else if (copyFiles == 1)
                    {
                        result = CopyDir(curPosition, newPosition, out msg);
                    }
                    else if (copyFiles == 2)
                    {
                        result = MoveDir(curPosition, newPosition, out msg);
                    }
                    else
                    {
                        result = false;
                    }
                    // With copyFiles 0 the path was already set above, so this assignment stores
                    // the same value again.
                    if (result)
                        RespsitoryPath = newPosition;
                }
                else
                {
                    msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_2", newPosition);
                }
            }
            catch (Exception ex)
            {
                // On an exception msg carries the raw exception text, not a localized message.
                msg = ex.Message;
                log.Error(msg);
            }
            return result;
        }

        /// <summary>
        /// Empties the tree depth-first: first the files of this folder, then each subfolder by
        /// recursion, then the folder itself, which Directory.Delete without the recursive flag
        /// removes only once it is empty.
        /// </summary>
        private static bool DeleteDir(string dirName, out string msg)
        {
            bool result = false;
            msg = string.Empty;
            try
            {
                // A folder that no longer exists gives false with an empty msg.
                if (Directory.Exists(dirName))
                {
                    DirectoryInfo dir = new DirectoryInfo(dirName);
                    // The "*.*" pattern matches every file, with or without an extension.
                    FileInfo[] dirFile = dir.GetFiles("*.*");
                    if (dirFile.Length > 0)
                    {
                        for (int n = 0; n < dirFile.Length; n++)
                        {
                            File.Delete(dirFile[n].FullName);
                        }
                    }
                    DirectoryInfo[] dirList = dir.GetDirectories();
                    if (dirList.Length > 0)
                    {
                        for (int x = 0; x < dirList.Length; x++)
                        {
                            string nextDirName = dirList[x].FullName;
                            // The first subfolder that fails stops the walk and its msg is passed
                            // up; whatever was deleted before that point stays deleted.
                            if (!DeleteDir(nextDirName, out msg))
                            {
                                return false;
                            }
                        }
                    }
                    Directory.Delete(dirName);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_5", ex.Message);
                log.Error(msg);
            }
            return result;
        }

        /// <summary>
        /// Copies a tree into targetFolder, creating folders as needed and overwriting files with
        /// the same name; files already in the target that are absent from the source are left
        /// alone. A missing source gives false with an empty msg.
        /// </summary>
        private static bool CopyDir(string sourceFolder, string targetFolder, out string msg)
        {
            bool result = false;
            msg = string.Empty;

            try
            {
                if (Directory.Exists(sourceFolder))
                {
                    if (!Directory.Exists(targetFolder))
                    {
                        // CreateDirectory also creates any missing parent folders of the target.
                        Directory.CreateDirectory(targetFolder);
                    }
                    DirectoryInfo sourceDir = new DirectoryInfo(sourceFolder);
                    FileInfo[] dirFile = sourceDir.GetFiles("*.*");
                    if (dirFile.Length > 0)
                    {
                        for (int n = 0; n < dirFile.Length; n++)
                        {
                            // The parts are joined with '/', which Windows file APIs accept as a
                            // path separator.
                            File.Copy(sourceFolder + "/" + dirFile[n].Name, targetFolder + "/" + dirFile[n].Name, true);
                        }
                    }
                    DirectoryInfo[] dirList = sourceDir.GetDirectories();
                    if (dirList.Length > 0)
                    {
                        for (int x = 0; x < dirList.Length; x++)
                        {
                            string nextDirName = dirList[x].FullName;
                            string nextTargetFolder = targetFolder + "/" + dirList[x].Name;
                            // A failure in a subtree stops the copy and leaves the files copied so
                            // far in the target.
                            if (!CopyDir(nextDirName, nextTargetFolder, out msg))
                            {
                                return false;
                            }
                        }
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_6", ex.Message);
                log.Error(msg);
            }
            return result;
        }

        /// <summary>
        /// Follows the same walk as CopyDir but uses File.Move, which throws when the target file
        /// already exists, so moving into a folder that holds a file of the same name ends with the
        /// CONFIGURATION_REPOSITORY_7 message and the earlier files already moved.
        /// </summary>
        private static bool MoveDir(string sourceFolder, string targetFolder, out string msg)
        {
            bool result = false;
            msg = string.Empty;
            try
            {
                if (Directory.Exists(sourceFolder))
                {
                    if (!Directory.Exists(targetFolder))
                    {
                        Directory.CreateDirectory(targetFolder);
                    }
                    DirectoryInfo sourceDir = new DirectoryInfo(sourceFolder);
                    FileInfo[] dirFile = sourceDir.GetFiles("*.*");
                    if (dirFile.Length > 0)
                    {
                        for (int n = 0; n < dirFile.Length; n++)
                        {
                            File.Move(sourceFolder + "/" + dirFile[n].Name, targetFolder + "/" + dirFile[n].Name);
                        }
                    }
                    DirectoryInfo[] dirList = sourceDir.GetDirectories();
                    if (dirList.Length > 0)
                    {
                        for (int x = 0; x < dirList.Length; x++)
                        {
                            string nextDirName = dirList[x].FullName;
                            string nextTargetFolder = targetFolder + "/" + dirList[x].Name;
                            if (!MoveDir(nextDirName, nextTargetFolder, out msg))
                            {
                                return false;
                            }
                        }
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                msg = LanguageHelper.LanguageManager.GetMessage("CONFIGURATION_REPOSITORY_7", ex.Message);
                log.Error(msg);
            }
            return result;
        }

        /// <summary>
        /// Returns the stored text unchanged when the repository folder does not exist, which is
        /// null if no lookup has succeeded yet.
        /// </summary>
        private static string GetRepositorySpace()
        {
            string curRepPosition = RespsitoryPath;
            if (Directory.Exists(curRepPosition))
            {
                // TotalFreeSpace counts all free space on the drive, without regard to the current
                // user's disk quota; 1073741824 is 2^30 bytes.
                DriveInfo defDir = new DriveInfo(curRepPosition);
                // Whole gigabytes, then the hundredths of the rest, joined with a dot; 1.5 GB free
                // gives "1.50GB", and 1 GB plus 5 MB gives "1.00GB".
                freeSpace = Convert.ToString(defDir.TotalFreeSpace / (1073741824)) + "." + (defDir.TotalFreeSpace % 1073741824 * 100 / 1073741824).ToString("00") + "GB";
            }
            return freeSpace;
        }
    }

    /// <summary>
    /// Wraps one Process: SetCmd fills in its start settings and the logger, then Execute runs it
    /// to the end and closes it.
    /// </summary>
    public class CmdLanucher
    {
        private System.Diagnostics.Process proc;
        private bool cmd_finished;
        /// <summary>
        /// Set only by SetCmd, and Execute writes to it before its try block, so SetCmd must be
        /// called first.
        /// </summary>
        private ILog log;

        public CmdLanucher()
        {
            proc = new System.Diagnostics.Process();
            cmd_finished = false;
        }

        public void SetCmd(string exe_file, string arguments, ILog log_obj, bool createNoWindow)
        {
            proc.StartInfo.FileName = exe_file;
            proc.StartInfo.Arguments = arguments;
            proc.StartInfo.CreateNoWindow = createNoWindow;
            // UseShellExecute must be false for standard output to be redirected.
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            this.log = log_obj;
        }

        public int Execute()
        {
            int return_code = -1;

            log.Info("CmdLaunch: Start to execute: " + proc.StartInfo.FileName + ", arguments: " + proc.StartInfo.Arguments);

            try
            {
                proc.Start();
                // Draining the output before WaitForExit keeps a tool that writes a lot from
                // blocking on a full pipe while this side waits; the text itself is thrown away.
                proc.StandardOutput.ReadToEnd();

                proc.WaitForExit();

                cmd_finished = true;

                log.Info("Finish execute: " + proc.StartInfo.FileName);

                // Execute returns -1 when starting or waiting throws; a tool can also exit with -1
                // itself, so both cases give the same value.
                return_code = proc.ExitCode;
            }
            catch (Exception ex)
            {
                log.Info("CmdLaunch: Fail to execute: " + proc.StartInfo.FileName + ", arguments: " + proc.StartInfo.Arguments + "error:" + ex.Message);
            }
            finally
            {
                // Close runs on both paths and frees the process resources.
                proc.Close();
            }
            return return_code;
        }
    }

    /// <summary>
    /// Starts each tool on its own new thread so the caller returns at once; that thread blocks in
    /// Execute until the tool exits and then logs that it finished.
    /// </summary>
    public static class AppCmd
    {
        private const string IBM_SYSTEMUPDATE_CONFIGURATIONCMD = "IBM.SysMgmt.SC.SysUpdates.Configuration";
        private static ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_CONFIGURATIONCMD);

        private static void UXSPILaunchSetting()
        {
            // The file name follows uxspiFile, so an upgrade recorded by InitUxliteFile or
            // UpdateUXSPiInfor is launched instead of the shipped package.
            string exeFullName = ConfigurationManagement.GetUXSPiEXEFullName;
            CmdLanucher cl = new CmdLanucher();
            cl.SetCmd(exeFullName, "", log, false);
            cl.Execute();
        }

        public static void UXSPILaunch()
        {
            log.Info("UXSPILaunch function: start to lauch uxspi function");
            // New threads are foreground threads by default, so a tool that is still running keeps
            // the process alive until it ends.
            System.Threading.Thread t1 = new System.Threading.Thread(new System.Threading.ThreadStart(UXSPILaunchSetting));
            t1.Start();
        }

        private static void RetrieveDeploymentLaunchSetting() 
        {
            string exeFullName = ConfigurationManagement.GetRetrieveDeploymentFullName;
            CmdLanucher cl = new CmdLanucher();
            cl.SetCmd(exeFullName, "", log, false);
            cl.Execute();
        }

        public static void RetrieveDeploymentLaunch() 
        {
            log.Info("RetrieveDeploymentLaunch function: start to lauch retrieve deployment function");
            System.Threading.Thread t1 = new System.Threading.Thread(new System.Threading.ThreadStart(RetrieveDeploymentLaunchSetting));
            t1.Start();
        }
    }

    /// <summary>
    /// The settings the user interface pushes in (WSUS server, outbound connection, repository) and
    /// the other parts read back, the install folder and the tool paths built on it, and the
    /// UXSPi tool's descriptor that lists the supported machine types.
    /// </summary>
    public static class ConfigurationManagement
    {
        private const string IBM_SYSTEMUPDATE_CONFIGURATIONMANAGER = "IBM.SysMgmt.SC.SysUpdates.Configuration";
        private static ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_CONFIGURATIONMANAGER);

        // The UXSPi tool that ships with the program; UpdateUXSPiInfor records a newer one under
        // HKLM\SOFTWARE\<ProductRegistryPath>.
        private const string UXSPI_FILE = "ibm_utl_uxspi_1.00_winsrvr_32-64.exe";
        private const string UXSPI_XML = "ibm_utl_uxspi_1.00_winsrvr_32-64.xml";
        private const string UXSPI_VERSION = "1.00";
        private const string UXSPI_FILE_VALUE = "UXSPiFile";
        private const string UXSPI_XML_VALUE = "UXSPiXml";
        private const string UXSPI_VERSION_VALUE = "UXSPiVersion";

        /// <summary>
        /// These start as the shipped tool's values; InitUxliteFile and UpdateUXSPiInfor replace
        /// them.
        /// </summary>
        private static string uxspiFile = UXSPI_FILE;
        private static string uxliteFile = UXSPI_XML;
        private static string uxspiVersion = UXSPI_VERSION;
        /// <summary>
        /// Changed only through SetUpdateUxLiteFileFlag; nothing in this class sets it to true.
        /// </summary>
        private static bool uxliteFileFlag = false;

        /// <summary>
        /// The WSUS values live only in these fields; the setters below store whatever they are
        /// given.
        /// </summary>
        private static bool wsusServerLocalLocation = true;
        private static string wsusServerHostAddr = "";
        private static int wsusServerPort = 0;
        private static bool wsusServerSSL = false;
        private static string wsusServerCertPath = "";

        // 1: no connection, 2: direct, 3: through the proxy below
        private static int netConnectivityChoose = 1;
        private static string netConnectivityHostName = "";
        private static int netConnectivityHostPort = 0;
        private static bool netConnectivityAuth = false;
        private static string netConnectivityAuthUserName = "";
        private static string netConnectivityAuthUserPwd = "";

        #region Licence

        // The trial's registry keys under HKLM\SOFTWARE and its flag seed: the installer starts the
        // trial with the same ones (IBM.SysMgmt.Trial.exe <flag key> <flag seed> <product key>).
        private const string TrialProductRegistryPath = @"IBM\Systems Management Integrations\IBM System Updates";
        private const string TrialFlagRegistryPath = @"IBM\Systems Management Integrations\IBM System Updates\Trial";
        private const string TrialFlagName = "trial";
        /// <summary>
        /// The application runs at level 1.0, and each name in PremiumFeatures is registered at the
        /// premium level 2.0.
        /// </summary>
        private const double APP_FEATURE_LEVEL = 1.0;
        private const double PREMIUM_FEATURE_LEVEL = 2.0;
        private static readonly string[] PremiumFeatures = { "Check_Remote_Updates", "Check_WSUS_Updates", "Generate_Updates_Comparison", "Retrieve_Updates_Deployment" };

        /// <summary>Whether the product may be used, as the last licence check found.</summary>
        public static bool globalLicenseFlag = false;

        /// <summary>True when a licence or the running trial enables the premium feature.</summary>
        public static bool IfEnablePremiumFeature(string featureId)
        {
            return LicenseEntitlement.ChechEnablePremiumFeature(featureId);
        }

        /// <summary>Sets up the licence module: trial keys, application and premium feature levels.</summary>
        public static void InitToolLicenseModule()
        {
            // The registry paths and flag name are set before the trial is initialized, and
            // InitLicense runs last, after the application level and the four premium features are
            // registered.
            LicenseEntitlement.SetRegPathProduct(TrialProductRegistryPath);
            LicenseEntitlement.SetRegPathFlag(TrialFlagRegistryPath);
            LicenseEntitlement.SetFlagName(TrialFlagName);
            LicenseEntitlement.InitTrialLicense();
            LicenseEntitlement.SetAppFeatureLevel(APP_FEATURE_LEVEL);
            foreach (string feature in PremiumFeatures)
            {
                LicenseEntitlement.InitFeeFeature(feature, PREMIUM_FEATURE_LEVEL);
            }
            LicenseEntitlement.InitLicense();
        }

        #endregion

        #region Install folder and tools

        /// <summary>The folder of the program's executable.</summary>
        public static string GetInstallationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static string GetUXSPiExtractPath
        {
            // Subfolder that holds the UXSPi command-line tool, separate from the package file
            // that GetUXSPiEXEFullName names in the install folder itself.
            get { return Path.Combine(GetInstallationPath(), "UXSPI"); }
        }

        /// <summary>Lower case: the running tool is found by a lower-cased process name.</summary>
        public static string GetUXSPiCLIFileName
        {
            get { return "uxspi.exe"; }
        }

        public static string GetUXSPiCLIFullName
        {
            get { return Path.Combine(GetUXSPiExtractPath, GetUXSPiCLIFileName); }
        }

        public static string GetUXSPiEXEFullName
        {
            get { return Path.Combine(GetInstallationPath(), uxspiFile); }
        }

        public static string GetRetrieveDeploymentFullName
        {
            get { return Path.Combine(GetInstallationPath(), "RetrieveDeployment.exe"); }
        }

        /// <summary>"" when the SEP tool is not installed.</summary>
        public static string GetSeptoolFullName
        {
            get
            {
                string septool = Path.Combine(GetInstallationPath(), "SEPTool", "septool.exe");
                return File.Exists(septool) ? septool : "";
            }
        }

        #endregion

        #region UXSPi tool and supported machine types

        /// <summary>Takes the UXSPi tool recorded by an earlier upgrade, if its descriptor is in place.</summary>
        public static void InitUxliteFile()
        {
            try
            {
                // OpenSubKey returns null when the key does not exist, and then the shipped values
                // stay in place.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + LanguageHelper.ProductRegistryPath))
                {
                    string xml = key == null ? null : key.GetValue(UXSPI_XML_VALUE) as string;
                    // The recorded tool is used only when its descriptor name is set and that file
                    // exists in the install folder; a missing exe or version value falls back to
                    // the shipped constants.
                    if (!string.IsNullOrEmpty(xml) && File.Exists(Path.Combine(GetInstallationPath(), xml)))
                    {
                        uxliteFile = xml;
                        uxspiFile = (string)key.GetValue(UXSPI_FILE_VALUE, UXSPI_FILE);
                        uxspiVersion = (string)key.GetValue(UXSPI_VERSION_VALUE, UXSPI_VERSION);
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry errors are logged and not passed on to the caller.
                log.Error("InitUxliteFile: " + ex.Message);
            }
            log.Info("InitUxliteFile: UXSPi " + uxspiVersion + ", " + uxliteFile);
        }

        public static string GetUpdateUxLiteFile()
        {
            return uxliteFile;
        }

        public static string GetUXSPIVersion()
        {
            return uxspiVersion;
        }

        /// <summary>Records a newer UXSPi tool (file names relative to the install folder).</summary>
        public static void UpdateUXSPiInfor(string exe, string xml, string version)
        {
            // The fields change before the registry write, so if CreateSubKey or SetValue throws,
            // the new tool is still used for this run and the exception reaches the caller.
            uxspiFile = exe;
            uxliteFile = xml;
            uxspiVersion = version;
            // CreateSubKey opens the key or creates it; writing under HKLM needs administrator
            // rights.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + LanguageHelper.ProductRegistryPath))
            {
                key.SetValue(UXSPI_FILE_VALUE, exe);
                key.SetValue(UXSPI_XML_VALUE, xml);
                key.SetValue(UXSPI_VERSION_VALUE, version);
            }
        }

        /// <summary>True once the supported machine type list changed and was not read again.</summary>
        public static bool GetUpdateUxLiteFileFlag()
        {
            return uxliteFileFlag;
        }

        public static void SetUpdateUxLiteFileFlag(bool flag)
        {
            uxliteFileFlag = flag;
        }

        /// <summary>
        /// Machine type -> product name, from the descriptor's applicableMachineTypes entries
        /// "Name [MT]"; empty when the file cannot be read.
        /// </summary>
        public static Hashtable GetSUAPSupportList(string xmlFullName)
        {
            Hashtable list = new Hashtable();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(xmlFullName);
                // The XPath selects the VALUE elements in the VALUE.ARRAY of the PROPERTY.ARRAY
                // whose NAME attribute is applicableMachineTypes.
                foreach (XmlNode node in doc.SelectNodes("//PROPERTY.ARRAY[@NAME='applicableMachineTypes']/VALUE.ARRAY/VALUE"))
                {
                    string entry = node.InnerText;
                    // LastIndexOf takes the final bracket pair, and both sides are trimmed: "Model
                    // A [ 1234 ]" gives key "1234" and name "Model A". An entry without a pair, or
                    // with ']' before '[', is skipped.
                    int lIndex = entry.LastIndexOf('[');
                    int rIndex = entry.LastIndexOf(']');
                    if (lIndex >= 0 && rIndex > lIndex)
                    {
                        string machineType = entry.Substring(lIndex + 1, rIndex - lIndex - 1).Trim();
                        // When a machine type appears twice, the name from its first entry is
                        // kept.
                        if (!list.ContainsKey(machineType))
                        {
                            list.Add(machineType, entry.Substring(0, lIndex).Trim());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("GetSUAPSupportList: cannot read " + xmlFullName + ": " + ex.Message);
            }
            return list;
        }

        /// <summary>1 when version1 is newer, -1 when older, 0 when equal; numeric parts compare as numbers.</summary>
        public static int CompareVersion(string version1, string version2)
        {
            // Null counts as an empty string, and a shorter version is padded with "0" parts, so
            // "1.0" equals "1".
            string[] a = (version1 ?? "").Split('.');
            string[] b = (version2 ?? "").Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                string x = i < a.Length ? a[i].Trim() : "0";
                string y = i < b.Length ? b[i].Trim() : "0";
                long nx, ny;
                // Parts are compared as numbers when both parse, so "1.10" is newer than "1.9";
                // otherwise they are compared as ordinal text ignoring case, so "1.0a" against
                // "1.0B" gives -1, as does CompareVersion(null, "1").
                int result = long.TryParse(x, out nx) && long.TryParse(y, out ny) ? nx.CompareTo(ny) : string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                {
                    return result > 0 ? 1 : -1;
                }
            }
            return 0;
        }

        #endregion

        #region Settings

        public static string GetUpdateRepositoryPath()
        {
            // The repository path lives in RepositoryManagement, so these two methods and
            // ChangePosition all change the same value.
            return RepositoryManagement.RespsitoryPath;
        }

        public static void SetUpdateRepositoryPath(string path)
        {
            RepositoryManagement.RespsitoryPath = path;
        }

        public static bool GetWsusServerLocalLocation() { return wsusServerLocalLocation; }
        public static void SetWsusServerLocalLocation(bool local) { wsusServerLocalLocation = local; }
        public static string GetWsusServerHostAddr() { return wsusServerHostAddr; }
        public static void SetWsusServerHostAddr(string addr) { wsusServerHostAddr = addr; }
        /// <summary>0 means no port is set.</summary>
        public static int GetWsusServerPort() { return wsusServerPort; }
        public static void SetWsusServerPort(int port) { wsusServerPort = port; }
        public static bool GetWsusServerSSL() { return wsusServerSSL; }
        public static void SetWsusServerSSL(bool ssl) { wsusServerSSL = ssl; }
        public static void SetWsusServerCertPath(string path) { wsusServerCertPath = path; }

        public static int GetnetConnectivityChoose() { return netConnectivityChoose; }
        public static void SetnetConnectivityChoose(int choose) { netConnectivityChoose = choose; }
        public static string GetnetConnectivityHostName() { return netConnectivityHostName; }
        public static void SetnetConnectivityHostName(string host) { netConnectivityHostName = host; }
        public static int GetnetConnectivityHostPort() { return netConnectivityHostPort; }
        public static void SetnetConnectivityHostPort(int port) { netConnectivityHostPort = port; }
        public static bool GetnetConnectivityAuth() { return netConnectivityAuth; }
        public static void SetnetConnectivityAuth(bool auth) { netConnectivityAuth = auth; }
        public static string GetnetConnectivityAuthUserName() { return netConnectivityAuthUserName; }
        public static void SetnetConnectivityAuthUserName(string userName) { netConnectivityAuthUserName = userName; }
        public static string GetnetConnectivityAuthUserPwd() { return netConnectivityAuthUserPwd; }
        public static void SetnetConnectivityAuthUserPwd(string password) { netConnectivityAuthUserPwd = password; }

        #endregion
    }
}
