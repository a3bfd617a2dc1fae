/*
 * Entry point of update_container.exe. It checks the argument count, opens a log file named after
 * the second argument, reads the UXSPi and SEP locations from the registry, and dispatches on the
 * first argument. "-i" runs an IndividualUpdate, "-u" and "-p" run a UXSPUpdate with package type
 * 0 or 1, and "-t" writes a tab-separated report of names and versions parsed from every .xml file
 * in a folder. Around the update modes it copies matching SEP files into the current directory and
 * deletes them afterwards. Every exit path sets LogGlobalConfig.main_exit, and the update modes
 * then copy the log into the per-update folder.
 */
using System;

using IBM.SystemUpdate.SUAP.Log;
using IBM.SystemUpdate.SUAP.Common;

using System.IO;
using System.Threading;

namespace IBM.SystemUpdate.SUAP.Container
{
    class Program
    {
        static int Main(string[] args)
        {
            string log_file = "";
            string emergency_path = "";
            // The SUAP folder has to exist before InitLogModule is given a log path inside it.
            if (!Directory.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\ibm_support\SUAP"))
            {
                Directory.CreateDirectory(Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\ibm_support\SUAP");
            }

            // Accepted counts are 2 (mode and name), 4 (adding the undetected and new flags) and 5
            // or more (adding the downgrade flag). Counts of 0, 1 and 3 fall to the error branch,
            // so args[0] and args[1] always exist for the mode dispatch below.
            if (args.Length == 2 || args.Length >= 4)
            {
                emergency_path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\SUAP\" + args[1];
                // Only the file-name part of args[1] goes into the log name, so a folder path
                // passed with -t still gives a plain name: args[1] of C:\data\set1 gives
                // suap_set1_<month-day-year>_<hour-minute-second>.log. emergency_path keeps the
                // whole of args[1]. For -i, -u and -p it is the same folder the updates copy their
                // result XML into.
                log_file = Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\ibm_support\SUAP\suap_" + Path.GetFileName(args[1]) + "_" + DateTime.Now.ToString("MM'-'dd'-'yyyy") + @"_" + DateTime.Now.ToString("HH'-'mm'-'ss") + ".log";
                emergency_path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\IBM_Support\SUAP\" + args[1];
                LogGlobalConfig.InitLogModule(log_file);
            }
            else
            {
                // Without an accepted argument count the log is named suap_undefined_ plus the
                // timestamp. The full command line is logged before the program exits with
                // UPDATE_CONTAINER_ERROR.
                log_file = Environment.ExpandEnvironmentVariables("%SystemDrive%") + @"\ibm_support\SUAP\suap_undefined_" + DateTime.Now.ToString("MM'-'dd'-'yyyy") + @"_" + DateTime.Now.ToString("HH'-'mm'-'ss") + ".log";
                LogGlobalConfig.InitLogModule(log_file);
                ILog Log_Application = LogManager.GetLogObject("Update_Container");

                string current_log_argument = "Current cmd: update_container.exe";

                for (int i = 0; i < args.Length; i++)
                {
                    current_log_argument = current_log_argument + ' ' + args[i];
                }

                Log_Application.Fatal("args.Length=" + args.Length);
                Log_Application.Fatal(current_log_argument + ". NOT ACCEPTEABLE!");
                Log_Application.Fatal("Cmd Should be : update_container.exe -i individual_update, update_container.exe -u uxsp_name or update_container.exe -t test_folder");
                Log_Application.Fatal("Cmd parameter not meet the requires. application exit.");
                // main_exit is set before each return, so the log daemon ends once the queued
                // lines are written.
                LogGlobalConfig.main_exit = true;
                return UpdateReturnCode.ToolError.UPDATE_CONTAINER_ERROR;
            }
          
            ILog Log = LogManager.GetLogObject("Update_Container");
            try
            {
                bool ifneedsep = true;
                string filename = "";
                string sep_dir ="";
                Log.Info("Start to get UXSPi location from REG.");

                RegistryEdit.SetTargetPath("SOFTWARE\\IBM\\SystemUpdate\\SUAP\\UXSPi");
                // A null or empty UXSPi path is not checked here; it is only logged and handed to
                // the update objects.
                string uxspi_path = RegistryEdit.GetValue("path");
                RegistryEdit.CloseTargetPath();

                RegistryEdit.SetTargetPath("SOFTWARE\\IBM\\SystemUpdate\\SUAP\\SEP");
                string sep_path = RegistryEdit.GetValue("path");
                RegistryEdit.CloseTargetPath();

                // A null or empty SEP path turns off both the copy below and the removal after
                // each update; ifneedsep is the one switch for both.
                if (sep_path == "" || sep_path == null)
                {
                    ifneedsep = false;
                    System.Console.WriteLine("this machine does not need extern SEP\r\n");
                }
                if (ifneedsep)
                {
                    // For a SEP path such as D:\pkgs\sep.exe, sep_dir is D:\pkgs and filename is
                    // sep.exe. Every file there whose name contains sep.exe, such as sep.exe.xml,
                    // is copied into the current directory, overwriting existing copies. That
                    // directory is the one the update commands pass to UXSPi as --local.
                    sep_dir = Path.GetDirectoryName(sep_path);
                    filename = Path.GetFileName(sep_path);
                    System.Console.WriteLine("The sep record in regist: dir: " + sep_dir + " filename: " + filename + "\r\n");
                    //search the sep package in the same folder to find if there are multiple sep packages;
                    DirectoryInfo di = new DirectoryInfo(sep_dir);
                    FileInfo[] files = di.GetFiles("*.*");
                    foreach (FileInfo fi in files)
                    {
                        string name = fi.Name;
                        if (name.IndexOf(filename) > -1)
                        {
                            System.IO.File.Copy(System.IO.Path.Combine(sep_dir, name), System.IO.Path.Combine(System.Environment.CurrentDirectory, name), true);
                        }
                    }
                }
               
                Log.Info("UXSPi path: " + uxspi_path);
                System.Console.WriteLine("UXSPi path: " + uxspi_path);
                // Each update mode takes args[1] as the update name and, when present, args[2],
                // args[3] and args[4] as the undetected, new and downgrade flags. The flags are
                // passed as raw strings, and the update object decides what counts as true.
                if (args[0] == "-i")
                {
                    Log.Info("Start Individaul Update: " + args[1]);
                    System.Console.WriteLine("Start Individaul Update: " + args[1]);
                    IndividualUpdate individual = new IndividualUpdate();
                    individual.IndividualName = args[1];

                    // GetLength(0) equals args.Length for this one-dimensional array. With exactly
                    // two arguments the flags keep their "False" defaults.
                    if (args.GetLength(0) >= 4)
                    {
                        individual.ForceUndetectedInstall = args[2];
                        individual.ForceNewInstall = args[3];
                        Log.Info("Start Individaul Update args[2],arg[3]: " + args[2] + "," + args[3]);
                    }
                    if (args.GetLength(0) >= 5)
                    {
                        individual.ForceDowngrade = args[4];
                        Log.Info("Start Individaul Update args[4]: " + args[4]);
                    }
                  
                    individual.UXSPiPath = uxspi_path;
                    // The code returned here becomes the process exit code once cleanup and the
                    // log copy are done.
                    int exectuion_code = individual.Execute();

                    Log.Info("Individual Update finished, return code is " + exectuion_code);
                    System.Console.WriteLine("Individual Update finished, return code is " + exectuion_code);

                    //remove the sep package**********************
                    if (ifneedsep)
                    {
                        System.Console.WriteLine("Begin to remove the SEP package");
                        // Removal matches on the same substring as the copy, so any file in the
                        // current directory whose name contains the SEP file name is deleted.
                        // File.Delete gets the bare name, which resolves against that same
                        // directory, and a file that cannot be deleted is only logged as a
                        // warning.
                        string search_dir = System.Environment.CurrentDirectory;
                        DirectoryInfo di = new DirectoryInfo(search_dir);
                        FileInfo[] files = di.GetFiles("*.*");
                        foreach (FileInfo fi in files)
                        {
                            string name = fi.Name;
                            if (name.IndexOf(filename) > -1)
                            {
                                try
                                {
                                    System.IO.File.Delete(name);
                                }
                                catch (Exception ex)
                                {
                                    Log.Warn("The file: " + name + " can not be deleted! excepiton:" + ex);
                                }
                            }
                        }
                    }

                    // main_exit tells the log daemon to finish. The two-second sleep gives it time
                    // to write queued lines before the log file is copied to emergency_path.
                    LogGlobalConfig.main_exit = true;
                    System.Threading.Thread.Sleep(2000);
                    if (!Directory.Exists(emergency_path))
                    {
                        Directory.CreateDirectory(emergency_path);
                    }
                    // A failed log copy is swallowed, so it cannot change the update's return
                    // code.
                    try
                    {
                        System.IO.File.Copy(log_file, emergency_path + "\\" + Path.GetFileName(log_file), true);
                    }
                    catch
                    {
                    }
                    return exectuion_code;
                }
                else if (args[0] == "-u")
                {
                    System.Console.WriteLine("Start UXSP Update: " + args[1]);
                    UXSPUpdate uxsp = new UXSPUpdate();
                    uxsp.UXSPName = args[1];
                    
                    if (args.GetLength(0) >= 4)
                    {
                       
                        uxsp.ForceUndetectedInstall = args[2];
                        uxsp.ForceNewInstall = args[3];
                        Log.Info("Start UXSP Update args[2],arg[3]: " + args[2] + "," + args[3]);
                    }

                    if (args.GetLength(0) >= 5)
                    {
                        uxsp.ForceDowngrade = args[4];
                        Log.Info("Start UXSP Update args[4]: " + args[4]);
                    }

                    uxsp.UXSPiPath = uxspi_path;
                    // Package type 0 makes UXSPUpdate build the UXSP command line and record the
                    // update in the registry on success.
                    uxsp.packageType = 0;
                    int exectuion_code = uxsp.Execute();

                    Log.Info("UXSP Update finished, return code is " + exectuion_code);
                    System.Console.WriteLine("UXSP Update finished, return code is " + exectuion_code);

                    Log.Info("Return Code is " + exectuion_code);
                    //remove the sep package**********************
                    if (ifneedsep)
                    {
                        System.Console.WriteLine("Begin to remove the SEP package");
                        sep_dir = System.Environment.CurrentDirectory;
                        DirectoryInfo di = new DirectoryInfo(sep_dir);
                        FileInfo[] files = di.GetFiles("*.*");
                        foreach (FileInfo fi in files)
                        {
                            string name = fi.Name;
                            if (name.IndexOf(filename) > -1)
                            {
                                try
                                {
                                    System.IO.File.Delete(name);
                                }
                                catch (Exception ex)
                                {
                                    Log.Warn("The file: " + name + " can not be deleted! excepiton:" + ex);
                                }
                            }
                        }
                    }
                  
                    LogGlobalConfig.main_exit = true;
                    System.Threading.Thread.Sleep(2000);
                    if (!Directory.Exists(emergency_path))
                    {
                        Directory.CreateDirectory(emergency_path);
                    }
                    try
                    {
                        System.IO.File.Copy(log_file, emergency_path + "\\" + Path.GetFileName(log_file), true);
                    }
                    catch
                    {
                    }
                    return exectuion_code;
                }
                else if (args[0] == "-t")
                {
                    // File.Create followed by Close empties any report left by an earlier run in
                    // the current directory before rows are appended.
                    System.IO.FileStream FSTest1 =
                        System.IO.File.Create("xml_parse_compare.txt");
                    FSTest1.Close();

                    string[] file_paths = System.IO.Directory.GetFiles(args[1]);
                    System.IO.StreamWriter writer = System.IO.File.AppendText("xml_parse_compare.txt");
                    try
                    {
                        string str = "File Name" + '\t';
                        str += "Original Name" + '\t';
                        str += "Parsed Name" + '\t';
                        str += "Original Version" + '\t';
                        str += "Parsed Version" + '\t';

                        writer.WriteLine(str);
                        foreach (string file_path in file_paths)
                        {
                            // The extension test takes the text after the last dot and is
                            // case-sensitive: a.xml matches, while a.XML and a.xml.bak do not.
                            if (file_path.Substring(file_path.LastIndexOf(".") + 1) == "xml")
                            {
                                MateData md = ParseMateDataXML.ParseMateDataFromXML(file_path);
                                str = file_path + '\t';
                                str += md.OriginalName + '\t';
                                str += md.Name + '\t';
                                str += md.OriginalVersion + '\t';
                                // Only the version column is normalized, so each row shows the
                                // original values beside what the parser and
                                // StringNormalizor.VersionNormalize make of them.
                                str += StringNormalizor.VersionNormalize(md.Version) + '\t';
                                writer.WriteLine(str);
                            }
                        }
                        writer.Close();
                        LogGlobalConfig.main_exit = true;
                        return 0;
                    }
                    finally
                    {
                        // On the normal path both writer.Close above and Dispose here run. If
                        // parsing throws, Dispose still closes the report before the outer catch
                        // returns UXSPI_ERROR.
                        if (writer != null)
                            writer.Dispose();
                    }
                }
                else if (args[0] == "-p")
                {
                    Log.Info("Start Sequence Pacakge Update: " + args[1]);
                    System.Console.WriteLine("Start Sequence Pacakge Update: " + args[1]);
                    UXSPUpdate uxsp = new UXSPUpdate();
                    uxsp.UXSPName = args[1];
                    if (args.GetLength(0) >= 4)
                    {

                        uxsp.ForceUndetectedInstall = args[2];
                        uxsp.ForceNewInstall = args[3];
                        Log.Info("Start UXSP Update args[2],arg[3]: " + args[2] + "," + args[3]);
                    }

                    if (args.GetLength(0) >= 5)
                    {
                        uxsp.ForceDowngrade = args[4];
                        Log.Info("Start UXSP Update args[4]: " + args[4]);
                    }

                    // Package type 1 selects the sequence-package command line, which adds -L and
                    // honours the downgrade flag.
                    uxsp.packageType = 1;
                    uxsp.UXSPiPath = uxspi_path;
                    int exectuion_code = uxsp.Execute();

                    Log.Info("Sequence Pacakge Update finished, return code is " + exectuion_code);
                    System.Console.WriteLine("Sequence Pacakge Update finished, return code is " + exectuion_code);

                    //remove the sep package**********************
                    if (ifneedsep)
                    {
                        System.Console.WriteLine("Begin to remove the SEP package");
                        sep_dir = System.Environment.CurrentDirectory;
                        DirectoryInfo di = new DirectoryInfo(sep_dir);
                        FileInfo[] files = di.GetFiles("*.*");
                        foreach (FileInfo fi in files)
                        {
                            string name = fi.Name;
                            if (name.IndexOf(filename) > -1)
                            {
                                try
                                {
                                    System.IO.File.Delete(name);
                                }
                                catch (Exception ex)
                                {
                                    Log.Warn("The file: " + name + " can not be deleted! excepiton:" + ex);
                                }
                            }
                        }
                    }

                    LogGlobalConfig.main_exit = true;
                    System.Threading.Thread.Sleep(2000);
                    if (!Directory.Exists(emergency_path))
                    {
                        Directory.CreateDirectory(emergency_path);
                    }
                    try
                    {
                        System.IO.File.Copy(log_file, emergency_path + "\\" + Path.GetFileName(log_file), true);
                    }
                    catch
                    {
                    }

                    return exectuion_code;
                }
                else
                {
                    // An unknown mode letter returns UPDATE_CONTAINER_ERROR without the SEP
                    // removal or the log copy that the update modes do.
                    Log.Info("Return Code is " + UpdateReturnCode.ToolError.UPDATE_CONTAINER_ERROR);
                    LogGlobalConfig.main_exit = true;
                    return UpdateReturnCode.ToolError.UPDATE_CONTAINER_ERROR;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the registry reads, the SEP copy, the update itself or the test
                // report ends here with UXSPI_ERROR, skipping the SEP removal and the log copy.
                Log.Fatal(ex.ToString(),ex);
                Log.Info("Return Code is " + UpdateReturnCode.ToolError.UXSPI_ERROR);
                LogGlobalConfig.main_exit = true;
                return UpdateReturnCode.ToolError.UXSPI_ERROR;
            }
        }
    }
}
