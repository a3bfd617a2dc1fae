/*
 * Drives the download module's request chains for machine type 7979 against local site folders
 * named in UXSPI_SITE, then checks the repository folders and the update views built from them.
 * The constructor gives each test an empty repository, puts the tool executable at the configured
 * path and clears UXSPI_DELAY, because environment variables are shared by the whole process.
 * Requests run in the background, so each test starts one, polls the module's state through Wait
 * or WaitForEnd, and only then asserts. The module's result, error message and counters are read
 * from the DownloadModule type itself, and xUnit does not run tests of the same collection in
 * parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SystemUpdate.SUAP.Acquisition;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 005 (IBM.SystemUpdate.SUAP.Acquisition): downloads and metadata checks of machine type 7979
    /// through the UXSPi stand-in's acquire mode, whose web site is tests/data/updates (two
    /// individual updates), tests/data/updatemanager (an update pack) and tests/data/site (a tool update).
    /// </summary>
    [Collection("ConfigurationManagement")]
    public class AcquisitionTests
    {
        /// <summary>
        /// The three ids are the updates the tests expect the site to offer for this machine type;
        /// their files are checked as &lt;id&gt;.exe or &lt;id&gt;.xml under the repository.
        /// </summary>
        private const string MT = "7979";
        private const string FwId = "ibm_fw_test_1.00_windows_32-64";
        private const string NicId = "brcm_dd_nic_2.1.0_windows_32-64";
        private const string UxspId = "ibm_utl_uxsp_test_1.00_windows_32-64";

        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets its own repository
        /// folder.
        /// </summary>
        private readonly string repo;

        /// <summary>
        /// Each test starts on an empty repository, with the tool where the installer puts it and
        /// the site as the stand-in's setting.
        /// </summary>
        public AcquisitionTests()
        {
            repo = TestEnv.NewFolder("repo");
            ConfigurationManagement.SetUpdateRepositoryPath(repo);
            ConfigurationManagement.SetnetConnectivityChoose(1);
            string msg;
            // The reload must succeed so that the update views for the machine type start from
            // this empty repository; msg carries the reason if it fails.
            Assert.True(UpdateManagement.ReLoadUpdateFromRepository(MT, out msg), msg);
            Directory.CreateDirectory(ConfigurationManagement.GetUXSPiExtractPath);
            // The tool must exist at the configured full name before any request starts;
            // AFailingToolOrAMissingOneIsReported deletes it to test the refused request.
            File.Copy(Path.Combine(TestEnv.Bin, "uxspi430.exe"), ConfigurationManagement.GetUXSPiCLIFullName, true);
            Environment.SetEnvironmentVariable("UXSPI_SITE", string.Join(Path.PathSeparator.ToString(),
                new[] { "updates", "updatemanager", "site" }.Select(TestEnv.Data)));
            // Clears any delay left by an earlier test.
            Environment.SetEnvironmentVariable("UXSPI_DELAY", null);
        }

        [Fact]
        public void SelectedUpdatesAreDownloadedIntoTheRepositoryAndReported()
        {
            // Each download lasts past the module's 2 s poll, so every status change is seen.
            Environment.SetEnvironmentVariable("UXSPI_DELAY", "2500");
            List<SelectedUpdatePackage> selected = new List<SelectedUpdatePackage>
            {
                new SelectedUpdatePackage("Test Firmware Update", UpdateArch.both, FwId, PackageType.Individual, 5),
                new SelectedUpdatePackage("Test NIC Driver", UpdateArch.both, NicId, PackageType.Individual, 5),
            };
            string msg;
            // The call only starts the request chain, and msg explains a refusal; the outcome is
            // read after WaitForEnd.
            Assert.True(DownloadModule.DownloadRemoteUpdateByNameMachineList(selected, MT, out msg), msg);
            WaitForEnd();

            // Assert.True is used instead of Assert.Equal so that a failure shows the module's
            // error message.
            Assert.True(DownloadModule.Result == DownloadResult.Success, DownloadModule.ErrorMsg);
            Assert.Equal("", DownloadModule.ErrorMsg);
            // Downloaded individual updates are expected under <repository>\<machine
            // type>\individual, named <id>.exe.
            string folder = Path.Combine(repo, MT, "individual");
            foreach (string id in new[] { FwId, NicId })
            {
                Assert.True(File.Exists(Path.Combine(folder, id + ".exe")), id);
                Assert.Contains(UpdateManagement.GetUpdateViewListByMachineType(MT), v => v.LocalUpdateExist && v.LocalID == id);
            }
            // Every selected entry must end as Success, and both counters must reach 2, one for
            // each selected update.
            Assert.All(DownloadModule.SelectedUpdateList, s => Assert.Equal(UpdateStatus.Success, s.UpdateDownloadStatus));
            Assert.Equal(2, DownloadModule.CurrentDownloadNum);
            Assert.Equal(2, DownloadModule.TotalDownloadNum);
        }

        [Fact]
        public void CheckingMetadataAddsWebEntriesByNameAndByMachine()
        {
            string msg;
            List<SelectedUpdatePackage> selected = new List<SelectedUpdatePackage>
            {
                new SelectedUpdatePackage("Test NIC Driver", UpdateArch.both, NicId, PackageType.Individual, 5),
            };
            Assert.True(DownloadModule.SynRemoteUpdateByNameMachineList(selected, MT, out msg), msg);
            WaitForEnd();
            // A metadata check by name adds a remote entry only for the named update, and the
            // assert on the next line checks that no payload is left in SynTemp.
            Assert.Equal(new[] { NicId }, RemoteIds());
            Assert.False(File.Exists(Path.Combine(repo, MT, "individual", "SynTemp", NicId + ".exe")));

            // A list with a support package is refused, and the entries before it keep their records.
            selected.Add(new SelectedUpdatePackage("Test SEP", UpdateArch.both, "ibm_utl_sep_test_1.00_windows_32-64", PackageType.Individual, 5));
            // The refusal happens at once, so no wait is needed before reading the remote entries
            // again.
            Assert.False(DownloadModule.SynRemoteUpdateByNameMachineList(selected, MT, out msg));
            Assert.Equal(new[] { NicId }, RemoteIds());

            // A check by machine type adds remote entries for all three ids; the expected list is
            // sorted the same way RemoteIds sorts.
            Assert.True(DownloadModule.SynRemoteUpdateByMachine(MT, out msg), msg);
            WaitForEnd();
            Assert.Equal(new[] { FwId, NicId, UxspId }.OrderBy(s => s), RemoteIds());
            Assert.True(DownloadModule.Result == DownloadResult.Success, DownloadModule.ErrorMsg);
        }

        [Fact]
        public void AllUpdatesOfAMachineAreDownloaded()
        {
            string msg;
            Assert.True(DownloadModule.DownloadRemoteUpdateByMachine(MT, out msg), msg);
            WaitForEnd();
            Assert.True(DownloadModule.Result == DownloadResult.Success, DownloadModule.ErrorMsg);
            Assert.True(File.Exists(Path.Combine(repo, MT, "individual", FwId + ".exe")));
            Assert.True(File.Exists(Path.Combine(repo, MT, "individual", NicId + ".exe")));
            // The update pack is kept under the uxsp folder as its .xml descriptor, not as an
            // .exe.
            Assert.True(File.Exists(Path.Combine(repo, MT, "uxsp", UxspId + ".xml")));
            List<UpdateView> views = UpdateManagement.GetUpdateViewListByMachineType(MT);
            foreach (string id in new[] { FwId, NicId, UxspId })
                Assert.Contains(views, v => v.LocalUpdateExist && v.LocalID == id);
        }

        [Fact]
        public void TheToolIsUpgradedAndTheOldOneKept()
        {
            string install = ConfigurationManagement.GetInstallationPath();
            // Removing earlier 2.00 downloads makes the request fetch the tool again, so
            // GetUpdatePackageList below is expected to hold exactly one package, which Single()
            // requires.
            foreach (string file in Directory.GetFiles(install, "ibm_utl_uxspi_2.00_*"))
                File.Delete(file);
            RequestEndedEventArgs ended = null;
            // The request is set up in this order and then started; RequestEnded stores the event
            // arguments, which Wait polls for.
            DownloadModule.InitDownload();
            DownloadModule.FolderName = ConfigurationManagement.GetInstallationPath();
            DownloadModule.UpdateType = DownloadType.UXSPI;
            DownloadModule.RequestEnded = (s, e) => ended = e;
            DownloadModule.RequestDownload();
            Wait(() => ended != null);
            Assert.True(ended.Success, ended.Message);

            UpdatePackage tool = DownloadModule.GetUpdatePackageList().Single();
            Assert.Equal("ibm_utl_uxspi_2.00_winsrvr_32-64", tool.ID);
            Assert.Equal(UpdateStatus.Success, tool.Status);
            // old.txt marks the current tool folder, so the next asserts can show that the
            // extraction moved it to UXSPI_Old and left no UXSPI_New folder behind.
            File.WriteAllText(Path.Combine(ConfigurationManagement.GetUXSPiExtractPath, "old.txt"), "old");
            Assert.True(DownloadModule.ExtractUXSPi(tool.ID + ".exe"));
            Assert.True(File.Exists(Path.Combine(install, DownloadModule.UXSPI_Old, "old.txt")));
            Assert.True(File.Exists(Path.Combine(ConfigurationManagement.GetUXSPiExtractPath, ConfigurationManagement.GetUXSPiCLIFileName)));
            Assert.False(Directory.Exists(Path.Combine(install, DownloadModule.UXSPI_New)));

            // When the current tool cannot be put aside, the new one cannot take its place.
            string old = Path.Combine(install, DownloadModule.UXSPI_Old);
            // A file with the UXSPI_Old name blocks the folder the current tool would be moved
            // into, so the extraction must return false; the file is deleted afterwards.
            Directory.Delete(old, true);
            File.WriteAllText(old, "");
            Assert.False(DownloadModule.ExtractUXSPi(tool.ID + ".exe"));
            File.Delete(old);
        }

        [Fact]
        public void AnAbortStopsTheToolAndTheRestOfTheDownload()
        {
            // A 5 s delay keeps the first download running long enough to abort it halfway.
            Environment.SetEnvironmentVariable("UXSPI_DELAY", "5000");
            string acResult = Path.Combine(TestEnv.SystemDrive, "IBM_Support", "ac_result.xml");
            List<SelectedUpdatePackage> selected = new List<SelectedUpdatePackage>
            {
                new SelectedUpdatePackage("Test Firmware Update", UpdateArch.both, FwId, PackageType.Individual, 5),
                new SelectedUpdatePackage("Test NIC Driver", UpdateArch.both, NicId, PackageType.Individual, 5),
            };
            string msg;
            Assert.True(DownloadModule.DownloadRemoteUpdateByNameMachineList(selected, MT, out msg), msg);
            // The abort is sent only once the tool process is running and ac_result.xml reports
            // "Acquiring", so it interrupts an active download.
            Wait(() => DownloadModule.GetCurrentUxspiProcess(ConfigurationManagement.GetUXSPiCLIFileName) != null
                && File.Exists(acResult) && File.ReadAllText(acResult).Contains("Acquiring"));
            DownloadModule.AbortRequest();
            // Result reads Aborted as soon as AbortRequest returns, while ErrorMsg is filled in
            // later, which is why the next line waits for it.
            Assert.Equal(DownloadResult.Aborted, DownloadModule.Result);
            Wait(() => DownloadModule.ErrorMsg != "");
            // After the abort no tool process is left, and the second update (the NIC driver) was
            // never downloaded.
            Assert.Null(DownloadModule.GetCurrentUxspiProcess(ConfigurationManagement.GetUXSPiCLIFileName));
            Assert.False(File.Exists(Path.Combine(repo, MT, "individual", NicId + ".exe")));
        }

        [Fact]
        public void AFailingToolOrAMissingOneIsReported()
        {
            // The stand-in ends with 30 when the web site cannot be reached.
            Environment.SetEnvironmentVariable("UXSPI_SITE", TestEnv.NewFolder("none") + "-missing");
            string msg;
            Assert.True(DownloadModule.DownloadRemoteUpdateByMachine(MT, out msg), msg);
            // Result stays Success while the request runs, so any other value marks its end.
            Wait(() => DownloadModule.Result != DownloadResult.Success);
            Assert.Equal(DownloadResult.Fail, DownloadModule.Result);
            // The error text is expected to contain the ErrorMessage.ErrMsg entry for the tool's
            // exit code 30.
            Assert.Contains(ErrorMessage.ErrMsg[30], DownloadModule.ErrorMsg);

            // With the executable gone, the request is refused at once and msg names the missing
            // path.
            File.Delete(ConfigurationManagement.GetUXSPiCLIFullName);
            Assert.False(DownloadModule.DownloadRemoteUpdateByMachine(MT, out msg));
            Assert.Contains(ConfigurationManagement.GetUXSPiCLIFullName, msg);
        }

        /// <summary>Waits until a request chain has ended, and the tool with it.</summary>
        private static void WaitForEnd()
        {
            // Ends either on completion or on any result other than Success, so a failed request
            // does not wait out the full timeout.
            Wait(() => DownloadModule.DownloadComplete || DownloadModule.Result != DownloadResult.Success);
        }

        private static void Wait(Func<bool> done)
        {
            // Polls every 200 ms for up to 120 s; on timeout the test fails with the module's last
            // error message.
            DateTime end = DateTime.Now.AddSeconds(120);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out; " + DownloadModule.ErrorMsg);
                Thread.Sleep(200);
            }
        }

        private static IEnumerable<string> RemoteIds()
        {
            // Distinct and OrderBy make the result comparable with Assert.Equal regardless of
            // duplicate entries or view order.
            return UpdateManagement.GetUpdateViewListByMachineType(MT).Where(v => v.RemoteUpdateExist)
                .Select(v => v.RemoteID).Distinct().OrderBy(s => s).ToList();
        }
    }
}
