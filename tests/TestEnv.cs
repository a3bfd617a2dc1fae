using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using IBM.SysMgmt.Common.License.EntitlementManager;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.WSUSManager;
using Xunit;

// The parts keep process-wide state (log file, settings, registry), so test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// One environment for the whole test run, as an installer would leave it: a fresh Mono
    /// registry folder and a folder that stands for the system drive. Programs run as separate
    /// processes under mono with the same settings.
    /// </summary>
    static class TestEnv
    {
        public static readonly string Root;
        public static readonly string RegistryPath;
        public static readonly string SystemDrive;

        static TestEnv()
        {
            Root = Path.Combine(Path.GetTempPath(), "ibmsu-tests-" + Process.GetCurrentProcess().Id);
            RegistryPath = Path.Combine(Root, "registry");
            SystemDrive = Path.Combine(Root, "drive");
            Directory.CreateDirectory(RegistryPath);
            Directory.CreateDirectory(SystemDrive);
            // The code names the support folder as ibm_support and as IBM_Support, one folder on
            // Windows: here one is a link to the other.
            Directory.CreateDirectory(Path.Combine(SystemDrive, "ibm_support"));
            if (Path.DirectorySeparatorChar == '/')
                Process.Start(new ProcessStartInfo("ln", "-s ibm_support \"" + Path.Combine(SystemDrive, "IBM_Support") + "\"") { UseShellExecute = false }).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryPath);
            Environment.SetEnvironmentVariable("SystemDrive", SystemDrive);
            Environment.SetEnvironmentVariable("WSUS_STANDIN_DIR", Path.Combine(Root, "wsus"));
        }

        /// <summary>The folder the tests and the programs they start are built into.</summary>
        public static string Bin
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string Data(string name)
        {
            return Path.Combine(Bin, "data", name);
        }

        /// <summary>A new empty folder below the run's root.</summary>
        public static string NewFolder(string name)
        {
            string path = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Reads a value another process wrote under HKLM from the Mono registry folder itself,
        /// since this process keeps the keys it has opened in memory. Key names ignore case.
        /// </summary>
        public static string RegistryValue(string keyPath, string name)
        {
            string dir = Path.Combine(RegistryPath, "LocalMachine");
            foreach (string part in keyPath.Split('\\'))
            {
                string next = null;
                if (Directory.Exists(dir))
                    foreach (string d in Directory.GetDirectories(dir))
                        if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
                            next = d;
                if (next == null)
                    return null;
                dir = next;
            }
            string file = Path.Combine(dir, "values.xml");
            if (!File.Exists(file))
                return null;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(file);
            System.Xml.XmlNode node = doc.SelectSingleNode("//value[@name='" + name + "']");
            return node == null ? null : node.InnerText;
        }

        /// <summary>Writes HKLM values as an installer would, and closes the key so they reach the disk.</summary>
        public static void SetRegistryValue(string keyPath, string name, string value)
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue(name, value);
                key.Flush();
            }
        }

        /// <summary>
        /// Points the licence module, after the program set it up, at fresh trial keys, and has
        /// 011 start the trial there when asked, as the installer does.
        /// </summary>
        public static void UseTrial(bool started)
        {
            string product = @"IBM\TrialTest" + Guid.NewGuid().ToString("N").Substring(0, 6), output;
            if (started)
            {
                SetRegistryValue(@"SOFTWARE\" + product, "Installed", "1");
                SetRegistryValue(@"SOFTWARE\" + product + @"\Flag", "Installed", "1");
                Assert.Equal(0, Run("IBM.SysMgmt.Trial.exe", product + @"\Flag seed " + product, Root, out output));
            }
            LicenseEntitlement.SetRegPathProduct(product);
            LicenseEntitlement.SetRegPathFlag(product + @"\Flag");
            LicenseEntitlement.SetFlagName("seed");
            LicenseEntitlement.InitTrialLicense();
        }

        /// <summary>
        /// Points the WSUS settings at a new stand-in server on this machine (one per port), which
        /// gets its signing certificate as the setup wizard makes it.
        /// </summary>
        public static void UseWsusServer(int port)
        {
            ConfigurationManagement.SetWsusServerLocalLocation(false);
            ConfigurationManagement.SetWsusServerHostAddr("127.0.0.1");
            ConfigurationManagement.SetWsusServerPort(port);
            ConfigurationManagement.SetWsusServerSSL(false);
            string msg;
            Assert.True(WSUSManagement.CreateWSUSCertificate("127.0.0.1", port, false, true, null, null, out msg), msg);
        }

        /// <summary>Runs a program of the build under mono and returns its exit code.</summary>
        public static int Run(string exe, string args, string cwd, out string output, int timeoutMs = 120000)
        {
            // Mono splits the argument string as a POSIX shell does, where a backslash escapes.
            ProcessStartInfo info = new ProcessStartInfo("mono", "--debug \"" + Path.Combine(Bin, exe) + "\" " + args.Replace("\\", "\\\\"));
            info.WorkingDirectory = cwd;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = RegistryPath;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["SystemDrive"] = SystemDrive;
            StringBuilder text = new StringBuilder();
            using (Process p = new Process())
            {
                p.StartInfo = info;
                p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (text) text.AppendLine(e.Data); };
                p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (text) text.AppendLine(e.Data); };
                p.Start();
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                if (!p.WaitForExit(timeoutMs))
                {
                    p.Kill();
                    throw new TimeoutException(exe + " " + args + " did not end");
                }
                p.WaitForExit();
                output = text.ToString();
                return p.ExitCode;
            }
        }
    }
}
