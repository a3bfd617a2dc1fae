/*
 * Runs one individual update through the UXSPi tool and collects its result files. Program sets
 * the name, the tool path and the three string flags, then calls Execute. Execute builds an "up"
 * command line against the current directory and runs it through CmdLanucher. It takes the return
 * code from UXSPiResultChecker for that name, then copies co_result.xml and up_result.xml from the
 * system drive's IBM_Support folder into IBM_Support\SUAP\<name>. Each flag counts as set only
 * when its text equals "true", ignoring case.
 */
using System;

using System.IO;
using System.Management;

using IBM.SystemUpdate.SUAP.Log;

namespace IBM.SystemUpdate.SUAP.Container
{
    class IndividualUpdate
    {
        private string individual_name;
        
        public string IndividualName
        {
            set { individual_name = value; }
            get { return individual_name; }
        }

        private string uxspi;

        public string UXSPiPath
        {
            get { return uxspi; }
            set { uxspi = value; }
        }

        /// <summary>
        /// The "False" defaults leave an option off when Program gets fewer than four arguments and
        /// so never assigns it.
        /// </summary>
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
            set {  forceNew = value; }
        }

        private string forceDowngrade = "False";
        public string ForceDowngrade
        {
            get { return forceDowngrade; }
            set { forceDowngrade = value; }
        }

        public int Execute()
        {
            ILog log = LogManager.GetLogObject("Update_Container");
            string args = "";
            string output;
            CmdLanucher cmd_lanucher = new CmdLanucher();
          

            // With name foo, ForceDowngrade "TRUE" and ForceNewInstall "true", the result is up
            // --local="<current directory>" -u --xml -i foo -L --select=all --new.
            // ForceUndetectedInstall is not read in that case, because --select=all takes the
            // place of --select=undetected.
            args = "up --local=\"" + Environment.CurrentDirectory + "\" -u --xml -i " + individual_name + " -L";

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

            output = " -i " + individual_name;

            cmd_lanucher.SetCmd(uxspi, args, output);

            int execution_code = cmd_lanucher.Execute();

            UXSPiResultChecker uxsp_checker = new UXSPiResultChecker();
            // The code returned to the caller is the checker's verdict for this name; the
            // launcher's own exit code is overwritten here.
            execution_code = uxsp_checker.CheckResult(individual_name);
           
            if (execution_code == UpdateReturnCode.ToolError.UXSPI_ERROR)
            {
                log.Info("UXSPi tool error, no need to copy up_result.xml and co_result.xml");
                return execution_code;
            }

            // A missing co_result.xml ends the run with UXSPI_ERROR whatever the checker said. A
            // missing up_result.xml below is passed over, and the checker's code is returned.
            if (File.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\co_result.xml"))
            {
                // Copy Result
                log.Info("Start to copy co_result.xml");
                Console.WriteLine("Start to copy co_result.xml");
                if (!Directory.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\SUAP\" + individual_name))
                {
                    Directory.CreateDirectory(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\SUAP\" + individual_name);
                }

                // The per-update folder is created on demand and any earlier copy is overwritten,
                // so running the same update again keeps only the latest results.
                File.Copy(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\co_result.xml", Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\SUAP\" + individual_name + @"\co_result.xml", true);

                log.Info("Copy co_result.xml finished.");
                Console.WriteLine("Copy co_result.xml finished.");
            }
            else
            {
                log.Error("Fail to find co_result.xml!!");
                Console.WriteLine("Fail to find co_result.xml!!");
                return UpdateReturnCode.ToolError.UXSPI_ERROR;
            }

            if (File.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\up_result.xml"))
            {
                // Copy Result
                log.Info("Start to copy up_result.xml.");
                Console.WriteLine("Start to copy up_result.xml.");
                if (!Directory.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\SUAP\" + individual_name))
                {
                    Directory.CreateDirectory(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\SUAP\" + individual_name);
                }

                File.Copy(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\up_result.xml", Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\SUAP\" + individual_name + @"\up_result.xml", true);
                log.Info("Copy up_result.xml finished.");
                Console.WriteLine("Copy up_result.xml finished.");
            }
                       
            return execution_code;
        }
        
    }
}
