/*
 * Runs the managed-machine programs as child processes through TestEnv.Run. It checks their exit
 * codes, the values they write under the SUAP registry key, and the inventory and result files
 * under ibm_support on the system drive. Install registers the tool and the container through
 * UXSPi_Container.exe, UpdateFolder stages descriptors, payloads and an inventory, and Invoke runs
 * the invoker in that folder. Tests that rewrite the shared CONTAINER or UXSPi path take a lock on
 * the class type so they cannot interleave.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>The programs of the managed machine: 011, 012, 013 and 014, each run under mono.</summary>
    public class ManagedMachineTests
    {
        [Fact]
        public void TrialStartWritesTheActivationKey()
        {
            // A random suffix keeps each run's product key unused.
            string product = @"IBM\TrialTest" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            TestEnv.SetRegistryValue(@"SOFTWARE\" + product, "Installed", "1");
            TestEnv.SetRegistryValue(@"SOFTWARE\" + product + @"\Flag", "Installed", "1");
            string output;
            // The trial program takes the flag key, the seed and the product key, in that order.
            int rc = TestEnv.Run("IBM.SysMgmt.Trial.exe", product + @"\Flag seed " + product, TestEnv.Root, out output);
            Assert.Equal(0, rc);
            Assert.False(string.IsNullOrEmpty(TestEnv.RegistryValue(@"SOFTWARE\" + product, "TrialActivationKey")), output);
        }

        [Fact]
        public void ContainerParserTestModeListsEachDescriptor()
        {
            string cwd = TestEnv.NewFolder("parse");
            string output;
            // Test mode parses every descriptor in the data folder and writes one line per
            // descriptor to xml_parse_compare.txt in the working folder; the data holds three.
            int rc = TestEnv.Run("update_container.exe", "-t " + TestEnv.Data("updates"), cwd, out output);
            Assert.Equal(0, rc);
            string[] lines = File.ReadAllLines(Path.Combine(cwd, "xml_parse_compare.txt"));
            Assert.Equal(3, lines.Length);
            Assert.Contains(lines, l => l.Contains("Test Firmware Update") && l.Contains("1.00"));
            Assert.Contains(lines, l => l.Contains("Test NIC Driver") && l.Contains("2.1.0"));
        }

        [Fact]
        public void ContainerRejectsAWrongArgumentCount()
        {
            string output;
            // -i without its update id is a wrong argument count, for which the container exits
            // with 40.
            Assert.Equal(40, TestEnv.Run("update_container.exe", "-i", TestEnv.NewFolder("args"), out output));
        }

        [Fact]
        public void InvokerNeedsTheRegisteredContainerAndReturnsItsCode()
        {
            string output;
            string cwd = TestEnv.NewFolder("invoke");
            // The container path is shared registry state, and the checker theory rewrites the
            // UXSPi path under the same lock.
            lock (typeof(ManagedMachineTests))
            {
                // Writing the value first makes the key exist, so DeleteSubKeyTree, which throws
                // on a missing key, always succeeds.
                TestEnv.SetRegistryValue(@"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER", "path", "");
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER");
                // With no container registered, the invoker exits with 40.
                Assert.Equal(40, TestEnv.Run("Update_Container_Invoker.exe", "-t " + TestEnv.Data("updates"), cwd, out output));

                TestEnv.SetRegistryValue(@"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER", "path", Path.Combine(TestEnv.Bin, "update_container.exe"));
                // With the real container registered, the invoker hands on its arguments and exit
                // code, and the container's parse file lands in the invoker's working folder.
                Assert.Equal(0, TestEnv.Run("Update_Container_Invoker.exe", "-t " + TestEnv.Data("updates"), cwd, out output));
                Assert.True(File.Exists(Path.Combine(cwd, "xml_parse_compare.txt")), output);

                // A container that writes more than a pipe holds and gets each argument whole.
                string container = Path.Combine(cwd, "container.sh");
                // The script writes each argument it received on its own line, then 200000 bytes
                // to standard output, and exits with 12.
                File.WriteAllText(container, "#!/bin/sh\nprintf '%s\\n' \"$@\" > args.txt\nhead -c 200000 /dev/zero\nexit 12\n");
                Process.Start(new ProcessStartInfo("chmod", "+x \"" + container + "\"") { UseShellExecute = false }).WaitForExit();
                TestEnv.SetRegistryValue(@"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER", "path", container);
                // The quoted "a b" must reach the container as one argument, and exit code 12 must
                // come back unchanged.
                Assert.Equal(12, TestEnv.Run("Update_Container_Invoker.exe", "-i \"a b\" true false", cwd, out output));
                Assert.Equal(new[] { "-i", "a b", "true", "false" }, File.ReadAllLines(Path.Combine(cwd, "args.txt")));
            }
        }

        /// <summary>
        /// Root of every key the installer and the invoker write.
        /// </summary>
        const string Suap = @"SOFTWARE\IBM\SystemUpdate\SUAP";
        /// <summary>
        /// The part of each id before its version is the name used for its subkey under Updates and
        /// in the inventory, e.g. ibm_fw_test.
        /// </summary>
        const string FwId = "ibm_fw_test_1.00_windows_32-64", NicId = "brcm_dd_nic_2.1.0_windows_32-64";

        static string Support(string name)
        {
            // The support folder holds the inventory file and, under SUAP, one results folder per
            // update id.
            return Path.Combine(TestEnv.SystemDrive, "ibm_support", name);
        }

        /// <summary>Installs the UXSPi stand-in and the update container with 014 -v, as the README does.</summary>
        static void Install(string version = "4.30")
        {
            // A fresh folder holding the tool, the container and its descriptor; -v gives the tool
            // version, 4.30 by default.
            string cwd = TestEnv.NewFolder("install");
            foreach (string file in new[] { "uxspi430.exe", "update_container.exe", "update_container.xml" })
                File.Copy(Path.Combine(TestEnv.Bin, file), Path.Combine(cwd, file));
            string output;
            Assert.Equal(0, TestEnv.Run("UXSPi_Container.exe", "-v " + version, cwd, out output));
        }

        /// <summary>A working folder holding the given updates' descriptors and payloads, and the "installed" inventory.</summary>
        static string UpdateFolder(string inventory, params string[] ids)
        {
            // Each id contributes its .xml descriptor and .exe payload.
            string cwd = TestEnv.NewFolder("updates");
            foreach (string id in ids)
                foreach (string ext in new[] { ".xml", ".exe" })
                    File.Copy(TestEnv.Data(Path.Combine("updates", id + ext)), Path.Combine(cwd, id + ext));
            // Inventory lines are name=version; the file is overwritten, so each test starts from
            // its own inventory.
            File.WriteAllText(Support("uxspi_inventory.txt"), inventory);
            return cwd;
        }

        static int Invoke(string args, string cwd)
        {
            string output;
            return TestEnv.Run("Update_Container_Invoker.exe", args, cwd, out output);
        }

        [Fact]
        public void InstallerCopiesAndRegistersTheToolAndTheContainer()
        {
            string cwd = TestEnv.NewFolder("install"), output;
            File.Copy(Path.Combine(TestEnv.Bin, "uxspi430.exe"), Path.Combine(cwd, "uxspi.exe"));
            Assert.Equal(0, TestEnv.Run("UXSPi_Container.exe", "", cwd, out output));
            Assert.Equal("0.0.0.0", TestEnv.RegistryValue(Suap + @"\UXSPi", "version"));

            File.Move(Path.Combine(cwd, "uxspi.exe"), Path.Combine(cwd, "uxspi430.exe"));
            Assert.Equal(0, TestEnv.Run("UXSPi_Container.exe", "", cwd, out output));
            Assert.Equal("4.30.0.0", TestEnv.RegistryValue(Suap + @"\UXSPi", "version"));
            Assert.True(File.Exists(Path.Combine(TestEnv.SystemDrive, "Program Files", "IBM", "SUAP", "uxspi430.exe")));

            File.Copy(Path.Combine(TestEnv.Bin, "update_container.exe"), Path.Combine(cwd, "update_container.exe"));
            File.Copy(Path.Combine(TestEnv.Bin, "update_container.xml"), Path.Combine(cwd, "update_container.xml"));
            // -u names the tool file and a version, 4.31; with the container files present, the
            // container is also installed and recorded at 1.02.0.0.
            Assert.Equal(0, TestEnv.Run("UXSPi_Container.exe", "-u uxspi430.exe 4.31", cwd, out output));
            Assert.Equal("4.31.0.0", TestEnv.RegistryValue(Suap + @"\UXSPi", "version"));
            Assert.Equal("1.02.0.0", TestEnv.RegistryValue(Suap + @"\CONTAINER", "version"));
            Assert.EndsWith(@"SUAP\update_container.exe", TestEnv.RegistryValue(Suap + @"\CONTAINER", "path"));
            Assert.True(File.Exists(Path.Combine(TestEnv.SystemDrive, "Program Files", "IBM", "SUAP", "update_container.exe")));

            // Installing again with -v 4.32 replaces the recorded version.
            Install("4.32");
            Assert.Equal("4.32.0.0", TestEnv.RegistryValue(Suap + @"\UXSPi", "version"));
        }

        [Fact]
        public void IndividualUpdateNewerThanTheInventoryIsInstalled()
        {
            Install();
            // The inventory has 0.90 and the descriptor 1.00, so the update is newer and
            // applicable.
            string cwd = UpdateFolder("ibm_fw_test=0.90\n", FwId);
            Assert.Equal(0, Invoke("-i " + FwId, cwd));
            Assert.Equal("true", TestEnv.RegistryValue(Suap + @"\Updates\ibm_fw_test", "Applicable"));
            Assert.Equal("1.00.0.0", TestEnv.RegistryValue(Suap + @"\Updates\ibm_fw_test", "Version"));
            // After a successful install the inventory holds the new version.
            Assert.Contains("ibm_fw_test=1.00", File.ReadAllText(Support("uxspi_inventory.txt")));
            string results = Support(Path.Combine("SUAP", FwId));
            Assert.True(File.Exists(Path.Combine(results, "co_result.xml")) && File.Exists(Path.Combine(results, "up_result.xml")));
            // result.txt records the command line the tool received, with -L following the update
            // id.
            Assert.Contains("-i " + FwId + " -L", File.ReadAllText(Path.Combine(results, "result.txt")));
            // Each run leaves a log named suap_<id>_ plus a suffix in the results folder.
            Assert.NotEmpty(Directory.GetFiles(results, "suap_" + FwId + "_*.log"));
        }

        [Fact]
        public void InstalledIndividualUpdateIsNotSelectedUnlessForced()
        {
            Install();
            string cwd = UpdateFolder("ibm_fw_test=1.00\n", FwId);
            // With the same version already installed, the update is not selected and the invoker
            // exits with 12.
            Assert.Equal(12, Invoke("-i " + FwId, cwd));
            Assert.Equal("false", TestEnv.RegistryValue(Suap + @"\Updates\ibm_fw_test", "Applicable"));

            // The third flag set to true forces the install: the tool is called with --select=all
            // and the update becomes applicable.
            Assert.Equal(0, Invoke("-i " + FwId + " false false true", cwd));
            Assert.Contains("--select=all", File.ReadAllText(Support(Path.Combine("SUAP", FwId, "result.txt"))));
            Assert.Equal("true", TestEnv.RegistryValue(Suap + @"\Updates\ibm_fw_test", "Applicable"));
        }

        [Fact]
        public void IndividualUpdateWithoutItsDescriptorIsAUxspiError()
        {
            Install();
            // The folder holds only the NIC files, so the requested firmware descriptor is absent
            // and the run ends with 30.
            Assert.Equal(30, Invoke("-i " + FwId, UpdateFolder("", NicId)));
        }

        [Fact]
        public void BundleUpdateInstallsTheFolderAndRecordsTheBundle()
        {
            Install();
            // The UXSP key records 1.10 and the full id from this bundle name.
            string bundle = "ibm_utl_uxsp_t1a999-1.10_windows_32-64";
            string cwd = UpdateFolder("ibm_fw_test=0.90\n", FwId, NicId);
            // A bundle run installs every update in the folder, so both entries reach the
            // inventory.
            Assert.Equal(0, Invoke("-u " + bundle + " true false", cwd));
            Assert.Equal("1.10", TestEnv.RegistryValue(Suap + @"\Updates\UXSP", "Version"));
            Assert.Equal(bundle, TestEnv.RegistryValue(Suap + @"\Updates\UXSP", "UpdateID"));
            Assert.Equal("true", TestEnv.RegistryValue(Suap + @"\Updates\brcm_dd_nic", "Applicable"));
            string inventory = File.ReadAllText(Support("uxspi_inventory.txt"));
            Assert.Contains("ibm_fw_test=1.00", inventory);
            Assert.Contains("brcm_dd_nic=2.1.0", inventory);
            Assert.True(File.Exists(Support(Path.Combine("SUAP", bundle, "up_result.xml"))));
        }

        [Fact]
        public void SequencePackageReturns24WhenAnInstallFails()
        {
            Install();
            string cwd = UpdateFolder("ibm_fw_test=1.00\n", FwId, NicId);
            // The firmware is already at 1.00, so the tool is called with --select=undetected and
            // only the NIC is installed.
            Assert.Equal(0, Invoke("-p sequence_pkg_1 true false", cwd));
            Assert.Contains("-L --select=undetected", File.ReadAllText(Support(Path.Combine("SUAP", "sequence_pkg_1", "result.txt"))));
            Assert.Contains("brcm_dd_nic=2.1.0", File.ReadAllText(Support("uxspi_inventory.txt")));

            // Without the firmware payload, one install fails, and the forced sequence run returns
            // 24.
            File.Delete(Path.Combine(cwd, FwId + ".exe"));
            Assert.Equal(24, Invoke("-p sequence_pkg_1 false false true", cwd));
        }

        [Fact]
        public void SupportPackageRegisteredBy014IsStagedForTheRun()
        {
            Install();
            string sep = UpdateFolder("", NicId);
            string output;
            // -s registers the NIC package from its own folder as the support package, at version
            // 2.1.0.0.
            Assert.Equal(0, TestEnv.Run("UXSPi_Container.exe", "-s " + NicId + " 2.1.0", sep, out output));
            Assert.Equal("2.1.0.0", TestEnv.RegistryValue(Suap + @"\SEP", "version"));
            try
            {
                // The run folder holds only the firmware, yet the NIC installs from the registered
                // package, and its descriptor is not left in the run folder.
                string cwd = UpdateFolder("", FwId);
                Assert.Equal(0, Invoke("-i " + NicId + " true false", cwd));
                Assert.Equal("true", TestEnv.RegistryValue(Suap + @"\Updates\brcm_dd_nic", "Applicable"));
                Assert.False(File.Exists(Path.Combine(cwd, NicId + ".xml")));
            }
            finally
            {
                // Removed so later tests see no support package; false keeps a missing key from
                // throwing.
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(Suap + @"\SEP", false);
            }
        }

        /// <summary>
        /// The checker's codes for result files as UXSPi leaves them: a script registered as the
        /// tool puts the given co_result.xml and up_result.xml in place.
        /// </summary>
        [Theory]
        [InlineData("1", "<RCODE>171</RCODE>", 11)]
        [InlineData("1", "<STATUS>Install did not succeed\n  Pre-reqs were not met</STATUS><RCODE>1</RCODE>", 13)]
        [InlineData("1", "<STATUS>Install did not succeed</STATUS><RCODE>60</RCODE>", 14)]
        [InlineData("1", null, 30)]
        [InlineData("1", "<STATUS>Successfully Installed</STATUS><RCODE>x</RCODE>", 30)]
        [InlineData("1", "<RCODE>0</RCODE></PACKAGE><PACKAGE><UPDATEID>t_1.0</UPDATEID><RCODE>0</RCODE>", 30)]
        public void CheckerTurnsResultFilesIntoCodes(string selected, string upPackage, int code)
        {
            // The run's results go to SUAP\t_1.0 under the support folder, which is cleared so the
            // log check sees only this run.
            string cwd = TestEnv.NewFolder("checker"), results = Support(Path.Combine("SUAP", "t_1.0"));
            if (Directory.Exists(results))
                Directory.Delete(results, true);
            // The comparison file lists t_1.0 with the given SELECTED value.
            File.WriteAllText(Path.Combine(cwd, "co_result.xml"), "<COMPARISON><CONTENT><PACKAGE><NAME>T</NAME><UPDATEID>t_1.0</UPDATEID>" +
                "<NEWVERSION>1.0</NEWVERSION><SELECTED>" + selected + "</SELECTED></PACKAGE></CONTENT></COMPARISON>");
            // The registered tool is a shell script that only copies the prepared files into the
            // support folder, where the checker reads them.
            string copies = "cp co_result.xml \"" + Support("") + "\"\n";
            // With a null package the script copies no up_result.xml, which the data maps to 30.
            if (upPackage != null)
            {
                File.WriteAllText(Path.Combine(cwd, "up_result.xml"), "<UPDATE><CONTENT><PACKAGE><UPDATEID>t_1.0</UPDATEID>" + upPackage + "</PACKAGE></CONTENT></UPDATE>");
                copies += "cp up_result.xml \"" + Support("") + "\"\n";
            }
            string tool = Path.Combine(cwd, "uxspi.sh");
            File.WriteAllText(tool, "#!/bin/sh\n" + copies + "exit 0\n");
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + tool + "\"") { UseShellExecute = false }).WaitForExit();
            lock (typeof(ManagedMachineTests))
            {
                TestEnv.SetRegistryValue(Suap + @"\UXSPi", "path", tool);
                string output;
                // Per the data: RCODE 171 gives 11; a failed install with unmet pre-reqs gives 13;
                // RCODE 60 gives 14; a missing result, a non-numeric RCODE or two packages with
                // the same id give 30.
                Assert.Equal(code, TestEnv.Run("update_container.exe", "-i t_1.0", cwd, out output));
                Assert.NotEmpty(Directory.GetFiles(results, "suap_t_1.0_*.log"));
            }
        }
    }
}
