/*
 * Runs one external command with no window and its standard output redirected, and copies that
 * output line by line into result.txt under a folder beneath %SystemDrive%\IBM_Support\SUAP.
 * SetCmd must run before Execute: it fills the Process start info and, through ParseLogDirectory,
 * the log_path field that Execute writes to. While the command runs, a timer calls
 * RecordExecuteTime every 30 minutes to log the elapsed time. The cmd_finished flag, set after the
 * process exits, makes the next callback dispose that timer. Execute logs a message chosen by the
 * exit code and returns that code unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using IBM.SystemUpdate.SUAP.Log;
using IBM.SystemUpdate.SUAP.Common;

namespace IBM.SystemUpdate.SUAP.Container
{
    /// <summary>
    /// This class is used to lanuch and manage UXSPi cli process
    /// </summary>
    class CmdLanucher
    {
        /// <summary>
        /// Created in the constructor and configured by SetCmd; Execute starts it and disposes it
        /// before returning.
        /// </summary>
        private Process proc = null;
        private string log_path = null;
        private Timer time_recorder = null;
        /// <summary>
        /// Set only after WaitForExit returns, and read on the timer thread to decide when to
        /// dispose the timer.
        /// </summary>
        private Boolean cmd_finished = false;
        /// <summary>
        /// Multiplied by 30 to give the minutes each timer tick reports: the first tick logs 30,
        /// the second 60, and so on.
        /// </summary>
        private int recall_number = 1;
        public CmdLanucher()
        {
            proc = new Process();
        }

        /// <summary>
        /// Passing arguments to this class
        /// </summary>
        /// <param name="exe_file"></param>
        /// <param name="arguments"></param>
        /// <param name="logPath"></param>
        public void SetCmd(string exe_file, string arguments, string logPath)
        {
            proc.StartInfo.FileName = exe_file;
            proc.StartInfo.Arguments = arguments;
            // The return value is ignored; what matters is the log_path field this call sets,
            // which Execute writes to.
            this.ParseLogDirectory(logPath);
            proc.StartInfo.CreateNoWindow = true;
            // UseShellExecute must be false for Process.Start to accept RedirectStandardOutput.
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
        }

        /// <summary>
        /// Execute the command
        /// </summary>
        /// <returns></returns>
        public int Execute()
        {
            int result = -1;

            PrerequisiteChecker.UXSPiInstanceCheck();
            ILog logger = LogManager.GetLogObject("Update_Container");
            // Result files from an earlier run are removed before the command starts, so
            // UXSPiResultChecker, which reads these same paths, sees only files from this run.
            if(File.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\co_result.xml"))
            {
                File.Delete(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\co_result.xml");
            }
            if (File.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\up_result.xml"))
            {
                File.Delete(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\up_result.xml");
            }
            logger.Info("Start to execute: " + proc.StartInfo.FileName + " " + proc.StartInfo.Arguments);
            Console.WriteLine("Start to execute: " + proc.StartInfo.FileName + " " + proc.StartInfo.Arguments);
            proc.Start();
            TimerCallback DelegateFunction = new TimerCallback(RecordExecuteTime);
            // The logger is passed as the timer state. The first tick also waits a full period, so
            // a command that ends sooner never triggers a callback.
            time_recorder = new Timer(DelegateFunction, logger, 1000 * 60 * 30, 1000 * 60 * 30);//'30 mins'to record the string "UXSPi executing.." to log
            logger.Info("result.txt will be put at " + log_path);
            Console.WriteLine("result.txt will be put at " + log_path);
            //Write UXSPi command output to file
            DirectoryInfo dir = new DirectoryInfo(log_path);
            // Create does nothing when the folder already exists, and File.Create truncates an
            // earlier result.txt, so each run starts with an empty file that AppendText then
            // fills.
            dir.Create();
            FileStream fs = File.Create(log_path + "\\result.txt");
            fs.Close();
            using (StreamWriter sw = File.AppendText(log_path + "\\result.txt"))
            {
                using (StreamReader sr = proc.StandardOutput)
                {
                    // Output is read to the end of the stream before WaitForExit, so the child
                    // cannot stall on a full output pipe while this thread waits for it. ReadLine
                    // returns null only after the process closes its output.
                    String input = sr.ReadLine();
                    while (input != null)
                    {
                        sw.WriteLine(input);
                        input = sr.ReadLine();
                    }
                    sw.Close();
                    sr.Close();
                }
            }
            logger.Info("result.txt has been created.");
            Console.WriteLine("result.txt has been created.");
            proc.WaitForExit();
            cmd_finished = true;
            result = proc.ExitCode;
            // The exit code is only logged here. Any code that matches no case goes to the default
            // warning.
            switch (proc.ExitCode)
            {
                case UpdateReturnCode.UXSPIInstallRcode.UXSPI_SUCCESS:
                    logger.Info("UXSPi executed successfully.");
                    Console.WriteLine("UXSPi executed successfully.");
                    break;
                case UpdateReturnCode.UXSPIInstallRcode.UXSPI_NOT_APPLICABLE_TO_SYS_CONFIG:
                    logger.Info("This update is not applicable to the current system configuration.");
                    Console.WriteLine("This update is not applicable to the current system configuration.");
                    break;
                case UpdateReturnCode.UXSPIInstallRcode.UXSPI_PREREQUISITE_NOT_MEET:
                    logger.Info("Update was unable to install because all the prerequisites were not met.");
                    Console.WriteLine("Update was unable to install because all the prerequisites were not met.");
                    break;
                case 60:
                    logger.Info("Generic Update Failure");
                    Console.WriteLine("Generic Update Failure");
                    break;
                default:
                    logger.Warn("UXSPi probably has some problem, its return code is " + proc.ExitCode);
                    Console.WriteLine("UXSPi probably has some problem, its return code is " + proc.ExitCode);
                    break;
            }
            proc.Dispose();
            logger.Info("Command execution finished.");
            Console.WriteLine("Command execution finished.");
            return result;

        }

        /// <summary>
        /// Every 30 minutes, recall the method to print string "UXSPi is executing..." to log
        /// </summary>
        /// <param name="logger"></param>
        private void RecordExecuteTime(object logger)
        {
            if (cmd_finished)
            {
                // Disposing the timer here stops later ticks, but this tick's message below is
                // still written.
                time_recorder.Dispose();
            }
            ILog m_logger = (ILog)logger;
            m_logger.Warn(String.Format("UXSPi has executed for {0} mins.", recall_number * 30));
            recall_number++;
        }

        /// <summary>
        /// Get the log file path according to reboot_file.txt in uxspi
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        private string ParseLogDirectory (string arguments)
        {
            // Only the first flag found is used, in the order -i, -p, -u. Contains needs a space
            // on both sides, so a flag at the very start of the string is not found. Example: " -u
            // abc def" splits into "", "-u", "abc", "def" and gives
            // %SystemDrive%\IBM_Support\SUAP\abc.
            if (arguments.Contains(" -i "))
            {
                string[] options = arguments.Split(' ');
                string updateIdPath = null;
                for (int index = 0; index < options.Length; index++)
                {
                    if (options[index] == "-i")
                    {
                        // The index moves from the flag to the token after it. Two spaces after
                        // the flag make that token empty, and the path then ends in a backslash.
                        if ((++index) < options.Length)
                        {
                            updateIdPath = options[index];
                            break;
                        }
                    }
                }
                log_path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + updateIdPath;
                return log_path;    
            }
            else if (arguments.Contains(" -p "))
            {
                string[] options = arguments.Split(' ');
                string pkgPath = null;
                for (int index = 0; index < options.Length; index++)
                {
                    if (options[index] == "-p")
                    {
                        if ((++index) < options.Length)
                        {
                            pkgPath = options[index];
                            break;
                        }
                    }
                }
                log_path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + pkgPath;
                return log_path;
            }
            else if (arguments.Contains(" -u "))
            {
                string[] options = arguments.Split(' ');
                string updatePath = null;
                for (int index = 0; index < options.Length; index++)
                {
                    if (options[index] == "-u")
                    {
                        if ((++index) < options.Length)
                        {
                            updatePath = options[index];
                            break;
                        }
                    }
                }
                log_path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP\\" + updatePath;
                return log_path;
            }
            // With none of the three flags present, the output goes straight into the SUAP folder.
            log_path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\IBM_Support\\SUAP";
            return log_path;
        }

    }

}
