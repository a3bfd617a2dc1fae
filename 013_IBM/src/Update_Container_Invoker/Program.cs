/*
 * Console tool that reads the container executable's path from the registry, runs it with the
 * caller's arguments each quoted, waits for it and returns its exit code. A wrong argument count
 * or a missing registry path is instead logged as Fatal to a new file under
 * %SystemDrive%\ibm_support\SUAP and returns UPDATE_CONTAINER_ERROR (40).
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using IBM.SystemUpdate.SUAP.Log;

namespace Update_Container_Invoker
{
    class Program
    {
        static int Main(string[] args)
        {
            int return_code = -1;
            
            Console.WriteLine("container invoker begin\r\n");

            // Accepts exactly 2 arguments or 4 and more: with 3, 3 != 2 and 3 < 4, so it is
            // rejected; with 5 it passes.
            if (args.Length != 2 && args.Length < 4)
            {
                LogGlobalConfig.InitLogModule(Environment.ExpandEnvironmentVariables("%SystemDrive%") +
                    @"\ibm_support\SUAP\suap_undefined_" + DateTime.Now.ToString("MM'-'dd'-'yyyy") + "_" + DateTime.Now.ToString("HH'-'mm'-'ss") + ".log");
                ILog logger = LogManager.GetLogObject("Update_Container_invoker");
                string cmd = "Current cmd: update_container.exe";
                for (int i = 0; i < args.Length; i++)
                {
                    cmd += ' ' + args[i];
                }
                logger.Fatal(cmd + ". NOT ACCEPTEABLE!");
                logger.Fatal("Cmd Should be : update_container.exe -i individual_update, update_container.exe -u uxsp_name or update_container.exe -t test_folder");
                logger.Fatal("Cmd parameter not meet the requires. application exit.");
                // The log daemon is a foreground thread, so without this flag it would never stop
                // and the process would not end; with it, the three queued Fatal lines are written
                // first.
                LogGlobalConfig.main_exit = true;
                return IBM.SystemUpdate.SUAP.Container.UpdateReturnCode.ToolError.UPDATE_CONTAINER_ERROR;
            }

            /// 1. find the update container path.
            /// 2. send the path and parameters to it by running following command:
            ///    path -i/u/t name optional_options
            RegistryEdit.SetTargetPath(@"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER");

            // Null when the value is missing, which leads to the error branch below.
            string container_path = RegistryEdit.GetValue("path");

            RegistryEdit.CloseTargetPath();
            if (container_path != null)
            {
                // args[0] and args[1] exist here, since the check above leaves only 2 or at least
                // 4 arguments.
                Console.WriteLine("container invoker begin: container " + container_path+"arg0: "+args[0]+" arg1: "+args[1]);
                
                if (args.Length >= 4)
                {
                    Console.WriteLine("arg2: " + args[2] + " arg3: " + args[3] + "\r\n");
                }
                
                Process updateContainerProcess = new Process();
                // Each argument is quoted, so a value containing spaces reaches the container
                // whole; a sixth argument onward is not passed on. Backslashes before a quote or at
                // the end are doubled and a quote is escaped, as the command line is split back.
                Func<string, string> quote = arg => "\"" + Regex.Replace(Regex.Replace(arg, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";
                // For instance a"b becomes "a\"b" and C:\dir\ becomes "C:\dir\\", so the closing
                // quote is not read as escaped.
                string updateContainerCmd = quote(args[0]) + " " + quote(args[1]);

                if (args.Length >= 4)
                {
                    updateContainerCmd = updateContainerCmd + " " + quote(args[2]) + " " + quote(args[3]);
                }

                if (args.Length >= 5)
                {
                    updateContainerCmd = updateContainerCmd + " " + quote(args[4]);
                }
                updateContainerProcess.StartInfo.FileName = container_path;
                updateContainerProcess.StartInfo.Arguments = updateContainerCmd;
                updateContainerProcess.StartInfo.CreateNoWindow = true;
                updateContainerProcess.StartInfo.UseShellExecute = false;
                // Standard output is redirected and read to its end before waiting, so a tool that
                // writes a lot of output cannot block on a full pipe.
                updateContainerProcess.StartInfo.RedirectStandardOutput = true;

                Console.WriteLine("Start to execute: " + updateContainerProcess.StartInfo.FileName + " " + updateContainerProcess.StartInfo.Arguments + "\r\n");
                updateContainerProcess.Start();

                Console.WriteLine(" waiting for return\r\n");
                // Output is discarded; only the exit code is used.
                updateContainerProcess.StandardOutput.ReadToEnd();
                updateContainerProcess.WaitForExit();

                // The container's exit code is passed on unchanged as this program's exit code.
                return_code = updateContainerProcess.ExitCode;
                Console.WriteLine("container invoker return code: " + return_code);
            }
            else
            {
                // The log name carries args[1]; with "-u name" the file is
                // suap_name_<date>_<time>.log.
                LogGlobalConfig.InitLogModule(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\ibm_support\SUAP\suap_" + args[1] + "_" + DateTime.Now.ToString("MM'-'dd'-'yyyy") + "_" +
                   DateTime.Now.ToString("HH'-'mm'-'ss") + ".log");

                ILog logger = LogManager.GetLogObject("Update_Container_invoker");
                logger.Fatal("The update container can not be found in register.");
                LogGlobalConfig.main_exit = true;
                Console.WriteLine("container invoker does not find the update container!");
                return IBM.SystemUpdate.SUAP.Container.UpdateReturnCode.ToolError.UPDATE_CONTAINER_ERROR;
            }
            return return_code;
        }
    }
}
