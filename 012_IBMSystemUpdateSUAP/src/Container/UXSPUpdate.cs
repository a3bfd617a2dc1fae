/*
 * Runs a UXSP or a sequence package through the UXSPi tool and collects its results. Program sets
 * the name, the tool path, the package type (0 for UXSP, 1 for sequence package) and the string
 * flags, then calls Execute. Execute builds the "up" command line for that type, runs it through
 * CmdLanucher and maps the exit code to UXSP return codes. It records a successful UXSP's version
 * and ID in the registry, then copies co_result.xml and up_result.xml into IBM_Support\SUAP\<name>
 * on the system drive.
 */
using System;

using System.ComponentModel;

using System.IO;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;

using Microsoft.Win32;
using System.Management;

using IBM.SystemUpdate.SUAP.Log;

namespace IBM.SystemUpdate.SUAP.Container
{
    /// <summary>
    /// Holds one update request; Program creates a fresh instance for each run.
    /// </summary>
    class UXSPUpdate
    {
        private string uxsp_name;

        public string UXSPName
        {
            set { uxsp_name = value; }
            get { return uxsp_name; }
        }

        private string uxspi;

        public string UXSPiPath
        {
            get { return uxspi; }
            set { uxspi = value; }
        }

        /// <summary>
        /// Only 0 and 1 produce a command line; any other value leaves args and output empty when
        /// SetCmd is called.
        /// </summary>
        private int pacakage_type;

        public int packageType
        {
            set { pacakage_type = value; }
            get { return pacakage_type; }
        }

        private string forceUndetected = "False";
        public string ForceUndetectedInstall
        {
            get { return forceUndetected; }
            set { forceUndetected = value; }
        }

        private string forceNew = "False";
        public string ForceNewInstall
        {
            get { return forceNew; }
            set { forceNew = value; }
        }

        private string forceDowngrade = "False";
        public string ForceDowngrade
        {
            get { return forceDowngrade; }
            set { forceDowngrade = value; }
        }

        /// <summary>
        /// Expects UXSPName, UXSPiPath and packageType to be set first. The flags default to
        /// "False", and each counts as set only when it equals "true", ignoring case.
        /// </summary>
        public int Execute()
        {
            ILog log = LogManager.GetLogObject("Update_Container");
            string args = "";
            string output = "";
            CmdLanucher cmd_lanucher = new CmdLanucher();


            if (pacakage_type == 0)// UXSP
            {
                // For a UXSP the downgrade flag is not read and -L is not added. With
                // ForceUndetectedInstall "true" and ForceNewInstall "false", the line is up
                // --local="<current directory>" -u --xml --select=undetected, with output " -u
                // <name>".
                args = "up --local=\"" + Environment.CurrentDirectory + "\" -u --xml";

                if (forceUndetected.ToLower() == "true")
                {
                    args = args + " --select=undetected";
                }

                if (forceNew.ToLower() == "true")
                {
                    args = args + " --new";
                }

                output = " -u " + uxsp_name;
            }
            else if (pacakage_type == 1)// sequence packageg
            {
                args = "up --local=\"" + Environment.CurrentDirectory + "\" -u --xml -L";

                // For a sequence package ForceDowngrade takes precedence: "true" gives
                // --select=all and ForceUndetectedInstall is not read. Otherwise the undetected
                // flag can add --select=undetected.
                if (forceDowngrade.ToLower() == "true")
                {
                    args = args + " --select=all";
                }
                else
                {
                    if (forceUndetected.ToLower() == "true")
                    {
                        args = args + " --select=undetected";
                    }
                }

                if (forceNew.ToLower() == "true")
                {
                    args = args + " --new";
                }

                // The output argument carries the mode letter and the name: " -p <name>" here and
                // " -u <name>" for a UXSP. It is passed to CmdLanucher as the third SetCmd
                // argument.
                output = " -p " + uxsp_name;
            }

            cmd_lanucher.SetCmd(uxspi, args, output);
          
            int execution_code =cmd_lanucher.Execute();

            // Every launcher code other than UXSPI_SUCCESS collapses to UXSP.FAILURE, while
            // UXSPI_SUCCESS passes through unchanged. This value is what Execute returns, unless
            // co_result.xml is missing.
            if (execution_code != UpdateReturnCode.UXSPIInstallRcode.UXSPI_SUCCESS)
            {
                execution_code = UpdateReturnCode.UXSP.FAILURE;
            }

            UXSPiResultChecker uxsp_checker = new UXSPiResultChecker();

            uxsp_checker.CheckResult(uxsp_name);

            if (pacakage_type == 0)// UXSP
            {
                log.Info("Create REG path: SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\UXSP");
                log.Info("Set REG value: Version->" + StringNormalizor.UXSPVersionExtract(uxsp_name));
                log.Info("Set REG value: UpdateID->" + uxsp_name);
                log.Info("REG operation finished.");
            }

            // The registry key is written only for a UXSP whose code equals UXSP.SUCCESS; sequence
            // packages and failed runs leave the stored version and ID as they were. The stored
            // version is the value StringNormalizor.UXSPVersionExtract takes from the name.
            if (execution_code == UpdateReturnCode.UXSP.SUCCESS && pacakage_type == 0)
            {
                // for uxsp
                RegistryEdit.SetTargetPath("SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\UXSP");

                RegistryEdit.SetKeyValue("Version", StringNormalizor.UXSPVersionExtract(uxsp_name));
                RegistryEdit.SetKeyValue("UpdateID", uxsp_name);

                RegistryEdit.CloseTargetPath();
            }

            // A missing co_result.xml returns UXSPI_ERROR even after a successful run and registry
            // write. A missing up_result.xml below only logs a warning, and the mapped code is
            // returned.
            if(File.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%")+"\\IBM_Support\\co_result.xml"))
            {
                // Copy Result
                if (pacakage_type == 0)// UXSP
                {
                    log.Info("Start to copy file: " + Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\co_result.xml -> " + Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\UXSP\\co_result.xml");
                    if (!Directory.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name))
                    {
                        Directory.CreateDirectory(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name);
                    }

                    // The target folder is created on demand and copies overwrite earlier results
                    // for the same name; both package types use the same folder layout.
                    File.Copy(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\co_result.xml", Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name + "\\co_result.xml", true);
                }
                else if (pacakage_type == 1)// seqence package
                {
                    log.Info("Start to copy co_result.xml");
                    if (!Directory.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name))
                    {
                        Directory.CreateDirectory(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name);
                    }

                    File.Copy(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\co_result.xml", Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name + "\\co_result.xml", true);
                }

                log.Info("File copy finished successfully.");
            }
            else
            {
                log.Error("Fail to find co_result.xml!!");
                return UpdateReturnCode.ToolError.UXSPI_ERROR;
            }

            if (File.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\up_result.xml"))
            {
                // Copy Result
                if (pacakage_type == 0)// UXSP
                {
                    log.Info("Start to copy file: " + Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\up_result.xml -> " + Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\UXSP\\up_result.xml");
                    if (!Directory.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name))
                    {
                        Directory.CreateDirectory(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name);
                    }
                    File.Copy(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\up_result.xml", Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name + "\\up_result.xml", true);
                }
                if (pacakage_type == 1)// seqence package
                {
                    log.Info("Start to copy up_result.xml.");
                    if (!Directory.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name))
                    {
                        Directory.CreateDirectory(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name);
                    }

                    File.Copy(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\up_result.xml", Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + uxsp_name + "\\up_result.xml", true);
                }
                log.Info("File copy finished successfully.");
            }
            else
            {
                log.Warn("UXSP Failed to find up_result.xml!!");
            }

            return execution_code;
        }
      
    }
}
