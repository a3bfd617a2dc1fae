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
            string product = @"IBM\TrialTest" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            TestEnv.SetRegistryValue(@"SOFTWARE\" + product, "Installed", "1");
            TestEnv.SetRegistryValue(@"SOFTWARE\" + product + @"\Flag", "Installed", "1");
            string output;
            int rc = TestEnv.Run("IBM.SysMgmt.Trial.exe", product + @"\Flag seed " + product, TestEnv.Root, out output);
            Assert.Equal(0, rc);
            Assert.False(string.IsNullOrEmpty(TestEnv.RegistryValue(@"SOFTWARE\" + product, "TrialActivationKey")), output);
        }

        [Fact]
        public void ContainerParserTestModeListsEachDescriptor()
        {
            string cwd = TestEnv.NewFolder("parse");
            string output;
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
            Assert.Equal(40, TestEnv.Run("update_container.exe", "-i", TestEnv.NewFolder("args"), out output));
        }

        [Fact]
        public void InvokerNeedsTheRegisteredContainerAndReturnsItsCode()
        {
            string output;
            string cwd = TestEnv.NewFolder("invoke");
            lock (typeof(ManagedMachineTests))
            {
                TestEnv.SetRegistryValue(@"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER", "path", "");
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER");
                Assert.Equal(40, TestEnv.Run("Update_Container_Invoker.exe", "-t " + TestEnv.Data("updates"), cwd, out output));

                TestEnv.SetRegistryValue(@"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER", "path", Path.Combine(TestEnv.Bin, "update_container.exe"));
                Assert.Equal(0, TestEnv.Run("Update_Container_Invoker.exe", "-t " + TestEnv.Data("updates"), cwd, out output));
                Assert.True(File.Exists(Path.Combine(cwd, "xml_parse_compare.txt")), output);
            }
        }
    }
}
