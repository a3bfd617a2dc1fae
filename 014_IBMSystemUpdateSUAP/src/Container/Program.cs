/*
 * Copies an executable found under the working directory into a fixed folder under Program Files,
 * then records its version and installed path as values under a key in the local-machine registry.
 * For the -v and -u modes it then does the same for a container executable named by an XML
 * descriptor. Main picks the source, target, registry key and version from the arguments, copies
 * the files, and writes the "version" and "path" values through RegistryEdit. RegistryEdit holds
 * one open key as shared static state, so each SetTargetPath must come before its SetKeyValue
 * calls and CloseTargetPath after them. StringNormalizor turns version text into a four-part
 * dotted form before it is stored. On both the success path and the exception path, main_exit is
 * set so the log writer thread can finish.
 */
using System;
using System.IO;
using IBM.SystemUpdate.SUAP.Log;
using System.Xml;
using System.Collections.Generic;


namespace IBM.SystemUpdate.SUAP.Container
{
    class Program
    {
        /// <summary>
        /// Returns 0 after the copies and registry writes succeed, and 1 when an option lacks its
        /// values or when any exception is thrown; exceptions are logged as fatal first.
        /// </summary>
        static int Main(string[] args)
        {
            // The log folder sits under the system drive and is created before the log module is
            // pointed at a file inside it.
            if (!Directory.Exists(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\ibm_support\\SUAP"))//install sum root dir
            {
                Directory.CreateDirectory((Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\ibm_support\\SUAP"));
            }

            // The log file name holds the start date and time as month-day-year and
            // hour-minute-second with hyphens, so runs in different seconds get separate files.
            // InitLogModule deletes any file that already has this name.
            LogGlobalConfig.InitLogModule(Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\ibm_support\\SUAP\\suap_uxspi_container_" + DateTime.Now.ToString("MM'-'dd'-'yyyy") + '_' + DateTime.Now.ToString("HH'-'mm'-'ss") + ".log");
            ILog log = LogManager.GetLogObject("uxspi_container");

            try
            {
                // These default target folder and registry key serve the no-argument, -v and -u
                // modes; the -s branch replaces both.
                String sum_local_path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\Program Files\\IBM\\SUAP\\";//installed full path
                String reg_target_path_root = @"SOFTWARE\IBM\SystemUpdate\SUAP\UXSPi";//installed UXSPi-lite version to register
                String source_filename = "";
                String target_index_filename = "";
                String installed_uxspi_version = "";

                bool is_sep = false;
                bool is_insystem_update = false;

                // With no arguments the executable is found by a recursive search, and its version
                // is read from its own file name.
                if (args.Length == 0)
                {
                    source_filename = Path.Combine(Environment.CurrentDirectory, Path.GetFileName(GetUXSPiFullName()));
                    target_index_filename = Path.Combine(sum_local_path, Path.GetFileName(GetUXSPiFullName()));
                    // Gives "" when the file name does not match the eight-character pattern.
                    // VersionNormalize then turns "" into "0.0.0.0".
                    installed_uxspi_version = GetUXSPiVersion(source_filename);
                }
                else if (args[0] == "-v")//need its value
                {
                    // -v needs exactly one value, the version; the executable is located the same
                    // way as with no arguments.
                    if (args.Length < 2)
                    {
                        System.Console.WriteLine("UXSPi_Container arg error, please use: -v [uxlite_version], such as: -v 4.30");
                        log.Info("UXSPi_Container arg error, please use: -v [uxlite_version], such as: -v 4.30");
                        return 1;
                    }

                    source_filename = Path.Combine(Environment.CurrentDirectory, Path.GetFileName(GetUXSPiFullName()));
                    target_index_filename = Path.Combine(sum_local_path, Path.GetFileName(GetUXSPiFullName()));

                    // The version is taken verbatim from the command line, and is_insystem_update
                    // makes the container step below run.
                    installed_uxspi_version = args[1];
                    is_insystem_update = true;
                }
                else if (args[0] == "-u")
                {
                    //need its value
                    if (args.Length < 3)
                    {
                        System.Console.WriteLine("UXSPi_Container arg error, please use: -u [uxlite_name] [uxlite_version], such as: -u uxspi430.exe 4.30");
                        log.Info("UXSPi_Container arg error, please use: -u [uxlite_name] [uxlite_version], such as: -u uxspi430.exe 4.30");
                        return 1;
                    }

                    // -u names the file directly, so it must sit in the working directory itself;
                    // no recursive search is done.
                    source_filename = Path.Combine(Environment.CurrentDirectory, args[1]);
                    target_index_filename = Path.Combine(sum_local_path, args[1]);

                    installed_uxspi_version = args[2];
                    is_insystem_update = true;
                }
                else if (args[0] == "-s")
                {
                    //need its value
                    is_sep = false;
                    if (args.Length < 3)
                    {
                        System.Console.WriteLine("UXSPi_Container arg error, please use: -s [sepid] [sep_version], such as: -s ibm_utl_sep_1.00_windows_x86-64 1.00");
                        log.Info("UXSPi_Container arg error, please use: -s [sepid] [sep_version], such as: -s ibm_utl_sep_1.00_windows_x86-64 1.00");
                        return 1;
                    }

                    // -s sends files to a SEP subfolder and registers under its own key instead of
                    // the defaults.
                    sum_local_path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\Program Files\\IBM\\SUAP\\SEP\\";
                    reg_target_path_root = @"SOFTWARE\IBM\SystemUpdate\SUAP\SEP";//installed UXSPi-lite version to register

                    System.Console.WriteLine("Start copying sep package " + args[1] + " to " + sum_local_path + " folder");
                    log.Info("Start copying sep package " + args[1] + " to " + sum_local_path + " folder");

                    source_filename = Path.Combine(Environment.CurrentDirectory, args[1]);
                    System.Console.WriteLine("\r\nsource:" + source_filename);
                    // For -s the registered path is the id joined to the target folder, whether or
                    // not a file with exactly that name exists; the copy loop below matches by
                    // substring.
                    target_index_filename = Path.Combine(sum_local_path, args[1]);

                    installed_uxspi_version = args[2];
                    is_sep = true;

                }

                // File.Copy needs the target folder to exist, so it is created first when missing.
                if (!Directory.Exists(sum_local_path))
                {
                    log.Info("Directory: " + sum_local_path + " not exist. Start to create.");
                    DirectoryInfo DInfo = new DirectoryInfo(sum_local_path);
                    DInfo.Create();
                    log.Info("Create directory operation succeed.");
                }


                log.Info("Current Directory: " + Environment.CurrentDirectory + ".");
                log.Info("Start to copy file: " + source_filename + " target: " + target_index_filename);

                if (is_sep)
                {
                    string source_filepath = Environment.CurrentDirectory;
                    string source_file_fullpath = "";
                    string target_file_fullpath = "";

                    // Copies every file directly in the working directory (not in subfolders)
                    // whose name contains the id, overwriting existing copies. For example, the id
                    // "pkg_1" copies both "pkg_1.exe" and "pkg_1.xml". If no name matches, nothing
                    // is copied and the registry is still written.
                    DirectoryInfo Dir = new DirectoryInfo(source_filepath);
                    FileInfo[] Files = Dir.GetFiles("*.*");
                    foreach (FileInfo Fi in Files)
                    {
                        string Fi_name;
                        Fi_name = Fi.Name;

                        if (Fi_name.IndexOf(args[1]) > -1)//if the file name contains the inputed string
                        {
                            source_file_fullpath = Path.Combine(source_filepath, Fi_name);
                            target_file_fullpath = Path.Combine(sum_local_path, Fi_name);

                            File.Copy(source_file_fullpath, target_file_fullpath, true);//copy file from source path to target path
                        }
                    }
                }
                else
                {
                    // Overwrites any existing file at the target, so reinstalling the same version
                    // succeeds.
                    File.Copy(source_filename, target_index_filename, true);
                }

                log.Info("Copy files operation succeed.");

                log.Info("Start to write the REG value");
                log.Info("Target Path: local machine\\" + reg_target_path_root);
                RegistryEdit.SetTargetPath(reg_target_path_root);
                log.Info("version: " + StringNormalizor.VersionNormalize(installed_uxspi_version));

                RegistryEdit.SetKeyValue("version", StringNormalizor.VersionNormalize(installed_uxspi_version));
                log.Info("path: " + target_index_filename);
                RegistryEdit.SetKeyValue("path", target_index_filename);
                RegistryEdit.CloseTargetPath();
                log.Info("REG operation succeed.");



                // Only -v and -u set this flag; the no-argument and -s modes skip the container
                // step.
                if (is_insystem_update)
                {
                    // Fetch update_container, copy it to "\Program Files\IBM\SUAP\" and save the info to registry
                    log.Info("begin to deal with update_container.");
                    System.Console.WriteLine("begin to deal with update_container.");

                    string container_local_path = Environment.ExpandEnvironmentVariables("%SystemDrive%") + "\\Program Files\\IBM\\SUAP\\";//installed full path
                    string container_reg_target_path_root = @"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER";//installed UpdateContainer version to register
                    // The container file name comes from the Name attribute in one XML file and
                    // the version from another search with a different pattern, so the two values
                    // can come from different files.
                    string container_filename = Path.Combine(Environment.CurrentDirectory, Path.GetFileName(GetContainerFullName()));
                    string container_target_filename = Path.Combine(container_local_path, Path.GetFileName(GetContainerFullName()));

                    string container_version = GetContainerVersion();

                    log.Info("Start to copy file: " + container_filename + " target: " + container_local_path);
                    System.Console.WriteLine("Start to copy file: " + container_filename + " target: " + container_target_filename);

                    if (!Directory.Exists(container_local_path))
                    {
                        log.Info("update container Directory: " + container_local_path + " not exist. Start to create.");

                        DirectoryInfo DInfo = new DirectoryInfo(container_local_path);
                        DInfo.Create();

                        log.Info("Create update container directory operation succeed.");
                    }

                    // Overwrites an existing container file; the target folder was ensured just
                    // above.
                    File.Copy(container_filename, container_target_filename, true);

                    log.Info("Copy operation succeed.");


                    log.Info("Start to write the container REG value");
                    log.Info("Target Path: local machine\\" + container_reg_target_path_root);
                    // Uses the same open, write, close order as the first registry step, now under
                    // the container key.
                    RegistryEdit.SetTargetPath(container_reg_target_path_root);
                    log.Info("version: " + StringNormalizor.VersionNormalize(container_version));

                    RegistryEdit.SetKeyValue("version", StringNormalizor.VersionNormalize(container_version));
                    log.Info("path: " + container_target_filename);
                    RegistryEdit.SetKeyValue("path", container_target_filename);
                    RegistryEdit.CloseTargetPath();
                    log.Info("container REG operation succeed.");

                    log.Info("finish register update_container successfully.");
                }

                log.Info("UXSPi_Container job finished, about to exit.");
                // Tells the log thread that no more events will come, so it stops after draining
                // the queue.
                LogGlobalConfig.main_exit = true;
                return 0;
            }
            catch (Exception err)
            {
                // Failures in searching, XML loading, copying or registry access all end here;
                // files copied or values written before the failure stay in place.
                log.Fatal("Expection encountered in UXSPi_Container.exe!!");
                log.Fatal(err.ToString(), err);
                LogGlobalConfig.main_exit = true;
                return 1;
            }
        }

        /// <summary>
        /// Writes the same three help lines to the log and to the console.
        /// </summary>
        public static void DisplayHelpInfo(ILog log)
        {
            log.Info("UXSPi_Container Version 0.1 Build 0001");
            log.Info("Parameters Specification:");
            log.Info("-v: specify the installed UXSPi version");

            System.Console.WriteLine("UXSPi_Container Version 0.1 Build 0001");
            System.Console.WriteLine("Parameters Specification:");
            System.Console.WriteLine("-v: specify the installed UXSPi version");
        }

        /// <summary>
        /// Searches the working directory and every subfolder and returns the full path of the
        /// first match in GetFiles order, or "" when nothing matches.
        /// </summary>
        public static string GetUXSPiFullName()
        {
            String[] fn = null;
            fn = Directory.GetFiles(Directory.GetCurrentDirectory(), "uxspi*.exe", SearchOption.AllDirectories);
            if (fn != null && fn.GetLength(0) > 0) return fn[0];
            return "";
        }

        /// <summary>
        /// Works on the file name without its extension. Only an eight-character stem is accepted:
        /// its first five characters are dropped and a dot is put after the next one, so "abcde430"
        /// becomes "430" and then "4.30". Any other length gives "".
        /// </summary>
        public static string GetUXSPiVersion(string filename)
        {
            String v = Path.GetFileNameWithoutExtension(filename);

            if (v.Length == 8)
            {
                v = v.Remove(0, 5);
                v = v.Insert(1, ".");
                return v;
            }
            return "";
        }

        /// <summary>
        /// Finds files whose names end in "container.xml" anywhere below the working directory and
        /// loads the first one. It returns the Name attribute of the first UpdateContainer element
        /// at any depth, or "" when no file matches.
        /// </summary>
        public static String GetContainerFullName()
        {
            string fn = "";

            String[] file_name = null;
            file_name = Directory.GetFiles(Directory.GetCurrentDirectory(), "*container.xml", SearchOption.AllDirectories);
            Console.WriteLine("file name:" + file_name.GetLength(0));
            if (file_name != null && file_name.GetLength(0) > 0)
            {
                fn = file_name[0];
                Console.WriteLine("file name:" + fn);

                // Read the xml and return the name
                XmlDocument xml_doc = new XmlDocument();

                if (!File.Exists(fn)) return "";

                xml_doc.Load(fn);
                XmlNode tNode = xml_doc.SelectSingleNode("//UpdateContainer");
                return tNode.Attributes.GetNamedItem("Name").Value;
            }
            return "";
        }

        /// <summary>
        /// Mirrors GetContainerFullName but reads the Version attribute. Its pattern
        /// "*container*.xml" also matches names with text between "container" and ".xml".
        /// </summary>
        public static String GetContainerVersion()
        {
            string fn = "";

            String[] file_name = null;
            file_name = Directory.GetFiles(Directory.GetCurrentDirectory(), "*container*.xml", SearchOption.AllDirectories);
            if (file_name != null && file_name.GetLength(0) > 0)
            {
                fn = file_name[0];

                // Read the xml and return the version
                XmlDocument xml_doc = new XmlDocument();

                if (!File.Exists(fn)) return "";

                xml_doc.Load(fn);
                XmlNode tNode = xml_doc.SelectSingleNode("//UpdateContainer");
                return tNode.Attributes.GetNamedItem("Version").Value;
            }
            return "";
        }
    }

    /// <summary>
    /// Static helpers that clean whitespace, normalize version strings and cut version or key parts
    /// out of underscore-separated update IDs.
    /// </summary>
    public class StringNormalizor
    {
        //add one function to remve the \t, \r, \n
        public static string RegularStringBySpace(string target)
        {
            // Each tab, CR and LF becomes a space, then the regex collapses any run of spaces to
            // one. For example, "a\t\r\nb" becomes "a   b" and then "a b"; leading and trailing
            // spaces are kept.
            string tmp1 = target.Replace("\t", " ");
            tmp1 = tmp1.Replace("\r", " ");
            tmp1 = tmp1.Replace("\n", " ");
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("( )+");
            tmp1 = reg.Replace(tmp1, " ");
            return tmp1;
        }

        public static string RegularStringByDeletion(string target)
        {
            // Removes these characters without replacing them, so "a\r\nb" becomes "ab" and words
            // on either side join.
            string tmp = target.Replace("\t", "");
            tmp = tmp.Replace("\r", "");
            tmp = tmp.Replace("\n", "");
            return tmp;
        }

        /// <summary>
        /// Logger under the "common" name, used to record each normalization.
        /// </summary>
        private static ILog log = LogManager.GetLogObject("common");

        public static string
        VersionNormalize(string v)
        {
            // An empty version is taken as "0", so it comes out as "0.0.0.0".
            string converted = v.Length == 0 ? "0" : null;

            for (int i = 0; i < v.Length; ++i)
            {
                if (Char.IsLetter(v[i]))
                {
                    char c = Char.ToLower(v[i]);
                    converted += (c - 'a' + 10);
                }
                else
                {
                    converted += v[i];
                }
            }

            converted = converted.Replace('_', '.');
            converted = converted.Replace('-', '.');

            string normalized = null;
            int dot_count = 0;
            int segment_length = 0;
            for (int i = 0; i < converted.Length; ++i)
            {
                if (converted[i] == '.')
                {
                    segment_length = 0;
                    ++dot_count;
                    normalized += '.';
                }
                else
                {
                    ++segment_length;
                    // The character count resets at every dot, so only the characters after the
                    // fifth in each segment are dropped.
                    if (segment_length > 5) continue;

                    normalized += converted[i];
                }
            }

            // Pads to three dots; with dot_count already 3 or more the loop adds nothing.
            for (int i = dot_count; i < 3; ++i) normalized += ".0";

            log.Info("Version normalize: " + v + " -> " + normalized);

            return normalized;
        }

        /// <summary>
        /// Returns the text after the first '-'. Without a '-', it returns what lies between the
        /// first '(' and the last character, taken to be ')'. For example, "1.0-25" gives "25" and
        /// "1.0(25)" gives "25"; no '-' or '(' gives "0", and so does null.
        /// </summary>
        public static string
        BuildNumExtract(string v)
        {
            if (v == null) return "0";

            int index = v.IndexOf('-');
            if (-1 == index)
            {
                index = v.IndexOf('(');
                if (-1 != index)
                {
                    return v.Substring(index + 1, v.Length - index - 2);
                }
                return "0";
            }
            return v.Substring(index + 1);
        }

        public static string VersionExtract(string v)
        {
            if (v == null) return "0.0.0.0";

            int index = v.IndexOf('-');
            if (-1 == index)
            {
                index = v.IndexOf('(');
                if (-1 != index)
                {
                    return v.Substring(0, index);
                }
                return v;
            }

            return v.Substring(0, index);
        }

        /// <summary>
        /// Takes the text between the third and fourth underscores and returns what follows its
        /// first '-'. For example, "a_b_c_d-1.00_e" gives the segment "d-1.00" and then "1.00". The
        /// search starts at position 1, so an underscore at position 0 is not counted. Fewer than
        /// four underscores, or a segment without '-', throws.
        /// </summary>
        public static string UXSPVersionExtract(string v)
        {
            int index = 0;
            int last_index = 0;
            int count = 0;
            while (index != -1 && count < 4)
            {
                last_index = index + 1;
                index = v.IndexOf('_', last_index);
                if (-1 != index)
                {
                    ++count;
                }
            }
            if (4 != count)
            {
                throw new Exception("Could not Get Version from UXSP UpdateID: " + v);
            }

            string tmp = v.Substring(last_index, index - last_index);
            index = tmp.IndexOf('-');
            if (-1 != index)
            {
                return tmp.Substring(index + 1);
            }

            throw new Exception("Could not find version info from " + tmp);
        }

        /// <summary>
        /// When version is given and found in updateID, returns everything before the character
        /// just ahead of it, so "a_b_c_1.00" with "1.00" gives "a_b_c". Otherwise it returns the
        /// text before the third underscore, so "a_b_c_d" gives "a_b_c"; fewer than three
        /// underscores throws.
        /// </summary>
        public static string UpdateKeyExtract(string updateID	/*%SUP_UpdateID%*/,
                             string version/*null*/)
        {
            int index;

            if (version != null)
            {
                index = updateID.IndexOf(version);

                if (-1 != index)
                {
                    return updateID.Substring(0, index - 1);
                }
            }

            index = -1;
            int last_index = 0;
            int count = 0;
            do
            {
                index = updateID.IndexOf('_', last_index);
                last_index = index + 1;
                if (-1 != index)
                {
                    ++count;
                }
            } while (index != -1 && count < 3);

            if (3 != count)
            {
                throw new Exception("Could not Get UpdateKey from UpdateID: " + updateID);
            }

            return updateID.Substring(0, index);
        }
    }

}

namespace IBM.SystemUpdate.SUAP.Log
{
    /// <summary>
    /// Keeps one open registry key in a static field shared by all callers. Only one target is open
    /// at a time, and calls must run SetTargetPath, then SetKeyValue or GetValue, then
    /// CloseTargetPath.
    /// </summary>
    public class RegistryEdit
    {
        private static Microsoft.Win32.RegistryKey reg_key = null;

        public static void SetTargetPath(string path)
        {
            // CreateSubKey opens the key if it exists or creates it, returning it writable;
            // opening a new target does not close the previous key.
            reg_key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(path);
        }

        public static void SetKeyValue(string key, string value)
        {
            // A string value is stored as a registry string, replacing any existing value of that
            // name.
            reg_key.SetValue(key, value);
        }

        public static string GetValue(string key)
        {
            // RegistryKey.GetValue gives null for a missing name, so this returns null rather than
            // throwing.
            return (string)reg_key.GetValue(key);
        }

        public static void CloseTargetPath()
        {
            reg_key.Close();
        }
    }

}
