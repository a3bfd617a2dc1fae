/*
 * Publishes and expires repository updates through PublishManager on a WSUS server and checks what
 * comes back. Each test gets a fresh server on its own port and a repository of machine type 7979
 * holding two individual updates and a UXSP from the test data. PublishUpdates returns before the
 * work ends, so Publish polls IsPublishCompleted and then reads each update's outcome by its
 * index. Results are also read back through the WSUS sync into update views, the server's update
 * list and the exported SDP metadata. ForceDowngrade is static, so the constructor clears it
 * before every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.Publish;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.WSUSManager;
using Microsoft.UpdateServices.Administration;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 007 (IBM.SysMgmt.SC.SysUpdates.Publish): PublishManager publishes and expires repository
    /// updates on the WSUS stand-in (one fresh server per test); 009's WSUS sync reads them back.
    /// </summary>
    public class PublishTests
    {
        private const string MT = "7979";
        private const string Firmware = "ibm_fw_test_1.00_windows_32-64";
        private const string Nic = "brcm_dd_nic_2.1.0_windows_32-64";
        private const string Uxsp = "ibm_utl_uxsp_test_1.00_windows_32-64";
        /// <summary>
        /// Interlocked.Increment gives each test instance its own port, from 18631 upward, even
        /// when constructors run at once.
        /// </summary>
        private static int nextPort = 18630;

        public PublishTests()
        {
            Assert.NotNull(TestEnv.Root);
            TestEnv.UseWsusServer(Interlocked.Increment(ref nextPort));

            // A repository holding the two individual updates and the UXSP of the test data.
            string source = TestEnv.NewFolder("publish-source");
            // Individual updates and the UXSP come from two data folders, merged into one source
            // folder.
            foreach (string file in Directory.GetFiles(TestEnv.Data("updates")).Concat(Directory.GetFiles(TestEnv.Data("updatemanager"))))
            {
                File.Copy(file, Path.Combine(source, Path.GetFileName(file)));
            }
            // A new repository folder per test, so earlier tests' packages are not seen.
            ConfigurationManagement.SetUpdateRepositoryPath(TestEnv.NewFolder("publish-repo"));
            string msg;
            foreach (string id in new[] { Firmware, Nic })
            {
                Assert.True(UpdateManagement.AddLocalUpdateViewPackage(id, PackageType.Individual, MT, source, out msg), msg);
            }
            Assert.True(UpdateManagement.AddLocalUpdateViewPackage(Uxsp, PackageType.UXSP, MT, source, out msg), msg);
            // A previous test may have left ForceDowngrade set.
            PublishManager.ForceDowngrade = false;
        }

        [Fact]
        public void PublishedUpdatesAreFoundByWsusSync()
        {
            string msg;
            UpdateView nic = View(Nic);
            // The sequence id is derived from its name, and its descriptor is named after that id.
            string seqId = UpdateManagement.SequenceNameToID("Test Sequence");
            Assert.True(UpdateManagement.CreateLocalSequenceUpdate("Test Sequence", MT, seqId, seqId + ".xml", new List<UpdateView> { nic }, out msg), msg);

            List<PublishUpdateInfo> done = Publish(false, Firmware, Uxsp, seqId);
            Assert.True(PublishManager.IsPublishSuccess(), PublishManager.GetPublishState());
            Assert.All(done, info => Assert.Equal(UpdatePublishState.published, info.State));

            // The sync reads the server's updates for the machine type back into each view's
            // WSUSUpdateList.
            Assert.True(UpdateManagement.SynWSUSupdateByMachine(MT, out msg), msg);
            foreach (string id in new[] { Firmware, Uxsp, seqId })
            {
                UpdateView view = View(id);
                WsusUpdate wsus = Assert.Single(view.WSUSUpdateList);
                Assert.Equal(id, wsus.ID);
                Assert.Equal(view.Name, wsus.Name);
                Assert.Equal(view.LocalUpdate.Version, wsus.Version);
                Assert.Equal(UpdateArch.both, wsus.Arch);
                Assert.Equal(Expired.NO, wsus.IsExpired);
            }

            string sdp = Metadata(View(Firmware).WSUSUpdateList[0]);
            // Without a forced downgrade the installable runs the invoker with -i, the id and
            // three False flags.
            Assert.Contains("Program=\"Update_Container_Invoker.exe\" Arguments=\"-i " + Firmware + " False False False\"", sdp);
            // The version 1.00 is written in four parts, and without a forced downgrade the rule
            // accepts that version or higher.
            Assert.Contains("Comparison=\"GreaterThanOrEqualTo\" Data=\"1.00.0.0\"", sdp);
            // The rules require Windows 6.0 and a product name containing the machine type.
            Assert.Contains("<bar:WindowsVersion Comparison=\"EqualTo\" MajorVersion=\"6\" MinorVersion=\"0\"/><bar:WmiQuery Namespace=\"root\\CIMV2\" WqlQuery=\"SELECT Name FROM Win32_ComputerSystemProduct WHERE Name LIKE '%7979%'\"/>", sdp);
        }

        [Fact]
        public void UpdateForWindows7IsPublishedForItsVersion()
        {
            // The firmware update again, under another id and for Windows 7 (version 6.1).
            string source = TestEnv.NewFolder("publish-win7"), id = "ibm_fw_win7_1.00_windows_32-64", msg;
            // Writes the firmware files under a new id, with a new name and a Windows7 target in
            // place of Windows2008.
            foreach (string file in Directory.GetFiles(TestEnv.Data("updates"), Firmware + ".*"))
                File.WriteAllText(Path.Combine(source, Path.GetFileName(file).Replace(Firmware, id)), File.ReadAllText(file)
                    .Replace(Firmware, id).Replace("Test Firmware Update", "Test Windows 7 Firmware").Replace("Windows2008", "Windows7"));
            Assert.True(UpdateManagement.AddLocalUpdateViewPackage(id, PackageType.Individual, MT, source, out msg), msg);
            Publish(false, id);
            Assert.True(UpdateManagement.SynWSUSupdateByMachine(MT, out msg), msg);
            // The Windows 7 update gets version 6.1 in its rule, where the firmware above gets
            // 6.0.
            Assert.Contains("<bar:WindowsVersion Comparison=\"EqualTo\" MajorVersion=\"6\" MinorVersion=\"1\"/>", Metadata(Assert.Single(View(id).WSUSUpdateList)));
        }

        [Fact]
        public void ForcedDowngradeIsMarkedInTitleAndRules()
        {
            // A forced downgrade adds [Downgrade] to the title, sets the third invoker flag to
            // True and makes the version rule EqualTo.
            PublishManager.ForceDowngrade = true;
            Publish(false, Firmware);
            Assert.True(PublishManager.IsPublishSuccess(), PublishManager.GetPublishState());

            List<IUpdate> updates;
            string msg;
            Assert.True(WSUSManagement.GetIBMUpdatesByMachineType(MT, out updates, out msg), msg);
            Assert.Equal("[7979]Test Firmware Update - 1.00 - [Downgrade]", Assert.Single(updates).Title);
            Assert.True(UpdateManagement.SynWSUSupdateByMachine(MT, out msg), msg);
            WsusUpdate wsus = Assert.Single(View(Firmware).WSUSUpdateList);
            Assert.Equal("1.00", wsus.Version);
            string sdp = Metadata(wsus);
            Assert.Contains("Arguments=\"-i " + Firmware + " False False True\"", sdp);
            Assert.Contains("Comparison=\"EqualTo\" Data=\"1.00.0.0\"", sdp);
        }

        [Fact]
        public void ExpiredUpdateIsExpiredOnWsusAndPublishedAnew()
        {
            Publish(false, Firmware);
            // Expiring an already published update reports published, and the next sync marks it
            // expired.
            Assert.Equal(UpdatePublishState.published, Publish(true, Firmware)[0].State);
            string msg;
            Assert.True(UpdateManagement.SynWSUSupdateByMachine(MT, out msg), msg);
            Assert.Equal(Expired.YES, Assert.Single(View(Firmware).WSUSUpdateList).IsExpired);

            // Expiring it again has nothing to do; publishing again creates a new update, leaving
            // one published and one expired on the server.
            Assert.Equal(UpdatePublishState.notRequired, Publish(true, Firmware)[0].State);
            Assert.Equal(UpdatePublishState.published, Publish(false, Firmware)[0].State);
            List<IUpdate> updates;
            Assert.True(WSUSManagement.GetIBMUpdatesByMachineType(MT, out updates, out msg), msg);
            Assert.Equal("Published,Expired", string.Join(",", updates.Select(u => u.PublicationState).OrderBy(s => s)));
        }

        [Fact]
        public void AbortLeavesTheUpdatesNotStarted()
        {
            string msg;
            // PublishUpdates returns once the run has started, so the abort flag set right after
            // stops it partway.
            Assert.True(PublishManager.PublishUpdates(Infos(Firmware, Nic, Uxsp), false, out msg), msg);
            PublishManager.SetAbortPublishFlag(true);
            WaitForCompletion();
            // Index 2 is the UXSP, the last of the three queued, and it ends as abort; all three
            // still count as finished.
            Assert.Equal(UpdatePublishState.abort, PublishManager.GetPublishUpdatesInfo(2).State);
            Assert.Equal(3, PublishManager.GetFinishedUpdatesCount());
            Assert.False(PublishManager.IsPublishSuccess());
            Assert.EndsWith(" aborted.", PublishManager.GetPublishState());
        }

        [Fact]
        public void PublishingFailsWithTheReason()
        {
            UpdateView nic = View(Nic);
            List<PublishUpdateInfo> infos = Infos(Nic, Firmware);
            // The second entry names an update that is not in the repository.
            infos[1].UpdateId = "ibm_fw_missing_9.99_windows_32-64";
            // 009's table may keep this folder for later tests: the descriptor is put back.
            string xml = Path.Combine(nic.LocalUpdate.FolderPath, nic.LocalUpdate.XmlFile);
            // Moving the descriptor away makes the NIC fail; finally puts it back even if Publish
            // throws.
            File.Move(xml, xml + ".away");
            List<PublishUpdateInfo> done;
            try
            {
                done = Publish(false, infos);
            }
            finally
            {
                File.Move(xml + ".away", xml);
            }
            Assert.Equal(UpdatePublishState.failed, done[0].State);
            Assert.Equal(UpdatePublishState.failed, done[1].State);
            Assert.False(PublishManager.IsPublishSuccess());
            string state = PublishManager.GetPublishState();
            // The state lists each failure behind its update id, naming the missing descriptor
            // file and the missing update.
            Assert.Contains(Nic + ": ", state);
            Assert.Contains(nic.LocalUpdate.XmlFile, state);
            Assert.Contains("The update ibm_fw_missing_9.99_windows_32-64 of machine type 7979 is not in the local repository.", state);

            string msg;
            // A host name that does not resolve makes PublishUpdates fail at once with a connect
            // message.
            ConfigurationManagement.SetWsusServerHostAddr("wsus.invalid");
            Assert.False(PublishManager.PublishUpdates(Infos(Firmware), false, out msg));
            Assert.Equal("Cannot connect to the WSUS server wsus.invalid.", msg);
            // An empty list is refused as well.
            Assert.False(PublishManager.PublishUpdates(new List<PublishUpdateInfo>(), false, out msg));
        }

        [Fact]
        public void PrerequisitesAreThePackagesNotYetPublished()
        {
            Publish(false, Firmware);
            string msg;
            // The firmware is already published, so only the NIC is left, with an empty message.
            List<PublishUpdateInfo> left = PublishManager.CheckPublishPrerequisite(Infos(Firmware, Nic), MT, out msg);
            Assert.Equal(Nic, Assert.Single(left).UpdateId);
            Assert.Equal("", msg);
            // For machine type 8871 the check finds no SEP package, returns an empty list and says
            // why.
            Assert.Empty(PublishManager.CheckPublishPrerequisite(Infos(Firmware), "8871", out msg));
            Assert.Equal("No SEP package of machine type 8871 is in the repository.", msg);
        }

        private static UpdateView View(string id)
        {
            // Single throws unless exactly one view of the machine type has the id.
            return UpdateManagement.GetUpdateViewListByMachineType(MT).Single(v => v.LocalID == id);
        }

        private static List<PublishUpdateInfo> Infos(params string[] ids)
        {
            return ids.Select(id =>
            {
                UpdateView view = View(id);
                // Every entry starts queued, with the name and architecture taken from its view.
                return new PublishUpdateInfo { MachineType = MT, updateName = view.Name, UpdateId = id, Arch = view.Arch, State = UpdatePublishState.queued };
            }).ToList();
        }

        private static List<PublishUpdateInfo> Publish(bool expire, params string[] ids)
        {
            return Publish(expire, Infos(ids));
        }

        private static List<PublishUpdateInfo> Publish(bool expire, List<PublishUpdateInfo> infos)
        {
            string msg;
            Assert.True(PublishManager.PublishUpdates(infos, expire, out msg), msg);
            WaitForCompletion();
            // Outcomes are read by index, in the order the entries were given.
            return Enumerable.Range(0, infos.Count).Select(PublishManager.GetPublishUpdatesInfo).ToList();
        }

        private static void WaitForCompletion()
        {
            // Polls every 50 ms and fails after 60 seconds.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!PublishManager.IsPublishCompleted())
            {
                Assert.True(DateTime.Now < end, "publishing did not end");
                Thread.Sleep(50);
            }
        }

        /// <summary>The SDP of a WSUS update as the server exports it.</summary>
        private static string Metadata(WsusUpdate wsus)
        {
            // Each export goes to a new folder, so an earlier export is never read.
            string file = Path.Combine(TestEnv.NewFolder("publish-sdp"), "export.sdp");
            File.WriteAllText(file, "");
            string msg;
            Assert.True(WSUSManagement.GetUpdateMetadata(wsus.PackageId, file, out msg), msg);
            return File.ReadAllText(file);
        }
    }
}
