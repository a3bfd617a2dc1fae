/*
 * xUnit tests that drive UpdateManagement, WSUSManagement and ActionRule for machine type 7979
 * against a repository folder that is new for every test. The update table is static and shared,
 * so the constructor points the configuration at the new folder, reloads, and syncs with an unused
 * WSUS port until the table for the type is empty. Most tests copy the descriptor data into an
 * import folder, import chosen ids through the same scan-then-add path the program uses, and then
 * check the files on disk, the table, or the action list. The Collection attribute keeps these
 * tests from running in parallel with others that change the same configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.WSUSManager;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 009 (IBM.SysMgmt.SC.SysUpdates.UpdateManager): the table of updates of machine type 7979,
    /// the repository on disk, sequences, WSUS sync and expiry, and the action rules. The
    /// descriptors are tests/data/updates (two individual updates) and tests/data/updatemanager
    /// (a UXSP of both, and the package a test publishes to the WSUS stand-in).
    /// </summary>
    [Collection("ConfigurationManagement")]
    public class UpdateManagerTests
    {
        private const string MT = "7979";
        private const string FwId = "ibm_fw_test_1.00_windows_32-64";
        private const string NicId = "brcm_dd_nic_2.1.0_windows_32-64";
        private const string UxspId = "ibm_utl_uxsp_test_1.00_windows_32-64";
        /// <summary>
        /// GUID that the published firmware package is looked up under when its state is read back
        /// from the WSUS server.
        /// </summary>
        private const string FwGuid = "0c9b1e62-7d4a-4f1e-8a55-79790000b001";
        /// <summary>
        /// Static so every test gets a port not used before: Interlocked.Increment returns the new
        /// value, so the first call yields 19531, the next 19532, and so on.
        /// </summary>
        private static int nextPort = 19530;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own repository folder.
        /// </summary>
        private readonly string repo;

        /// <summary>Each test starts on a new, empty repository, loaded as the program does.</summary>
        public UpdateManagerTests()
        {
            repo = TestEnv.NewFolder("repo");
            // The path must be set before the reload, which reads the repository named in the
            // configuration.
            ConfigurationManagement.SetUpdateRepositoryPath(repo);
            // Choice 1 is the setting under which the action rules report that no Internet
            // connection is configured; the action test switches to 2 to enable downloads.
            ConfigurationManagement.SetnetConnectivityChoose(1);
            string msg;
            // Reloading from the empty folder rebuilds the local part of the table for the machine
            // type.
            Assert.True(UpdateManagement.ReLoadUpdateFromRepository(MT, out msg), msg);

            // The table is static: a sync with a new, empty WSUS server drops the WSUS copies
            // that earlier tests left.
            UseNewWsusServer();
            Assert.True(UpdateManagement.SynWSUSupdateByMachine(MT, out msg), msg);
            // Count and sequence assertions in the tests rely on starting from this empty table.
            Assert.Empty(UpdateManagement.GetUpdateViewListByMachineType(MT));
        }

        [Fact]
        public void FolderScanFindsTheMachineTypeAndUpdatesWithTheirPayload()
        {
            string folder = ImportFolder();
            Hashtable types = UpdateManagement.CheckMachineTypeListFromLocalFolder(folder);
            Assert.Equal("Test Server", types[MT]);
            // Ids sorts its result, so the expected ids are sorted too for an ordered comparison;
            // the UXSP is listed beside its two members.
            Assert.Equal(new[] { UxspId, FwId, NicId }.OrderBy(s => s), Ids(UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(folder, MT)));
            // A machine type that no descriptor names gives an empty list, not an error.
            Assert.Empty(UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(folder, "8871"));

            // A descriptor that does not parse is skipped, and the others are still listed.
            File.WriteAllText(Path.Combine(folder, "bad_1.xml"), File.ReadAllText(Path.Combine(folder, FwId + ".xml")).Replace(FwId, "bad_1").Replace("Windows2008", "Windows 2012"));
            // The payload is present so that the only reason left to skip bad_1 is its descriptor.
            File.WriteAllText(Path.Combine(folder, "bad_1.exe"), "x");
            Assert.Equal(new[] { UxspId, FwId, NicId }.OrderBy(s => s), Ids(UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(folder, MT)));

            // An update whose payload is missing is not offered.
            File.Delete(Path.Combine(folder, NicId + ".exe"));
            Assert.DoesNotContain(NicId, Ids(UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(folder, MT)));
        }

        [Fact]
        public void ImportedUpdatesLandInTheRepositoryAndReloadRebuildsTheTable()
        {
            // An empty property does not end the reading of the properties after it.
            string folder = ImportFolder(), fwXml = Path.Combine(folder, FwId + ".xml");
            // An empty installDirectory property is put ahead of Name; the lookup by "Test
            // Firmware Update" below only succeeds if Name is still read after it.
            File.WriteAllText(fwXml, File.ReadAllText(fwXml).Replace("<PROPERTY NAME=\"Name\">", "<PROPERTY NAME=\"installDirectory\"></PROPERTY><PROPERTY NAME=\"Name\">"));
            Import(folder, FwId, NicId, UxspId);
            string individual = Path.Combine(repo, MT, "individual"), uxsp = Path.Combine(repo, MT, "uxsp");
            // An individual import copies the descriptor, payload, text and change files into the
            // individual folder.
            foreach (string file in new[] { ".xml", ".exe", ".txt", ".chg" })
                Assert.True(File.Exists(Path.Combine(individual, FwId + file)), file);
            // A UXSP import keeps its own descriptor and text file plus the descriptors and
            // payloads of its members in the uxsp folder.
            foreach (string file in new[] { UxspId + ".xml", UxspId + ".txt", FwId + ".xml", FwId + ".exe", NicId + ".xml", NicId + ".exe" })
                Assert.True(File.Exists(Path.Combine(uxsp, file)), file);

            Assert.Equal(new[] { UxspId, FwId, NicId }.OrderBy(s => s), Ids(UpdateManagement.GetUpdateViewListByMachineType(MT)));
            UpdateView fw = UpdateManagement.GetUpdateViewInfoByNameMachineID("Test Firmware Update", MT, FwId, UpdateArch.both);
            Assert.Equal(PackageType.Individual, fw.Packagetype);
            Assert.Equal("1.00", fw.LocalUpdate.Version);

            // Only the NIC's descriptor in the individual folder is removed; its copy under uxsp
            // stays, so the UXSP still loads after the reload.
            File.Delete(Path.Combine(individual, NicId + ".xml"));
            string msg;
            Assert.True(UpdateManagement.ReLoadUpdateFromRepository(MT, out msg), msg);
            Assert.Equal(new[] { UxspId, FwId }.OrderBy(s => s), Ids(UpdateManagement.GetUpdateViewListByMachineType(MT)));
        }

        [Fact]
        public void ImportFailsWithoutRepositoryOrDescriptor()
        {
            string folder = ImportFolder(), msg;
            Assert.False(UpdateManagement.AddLocalUpdateViewPackage("missing", PackageType.Individual, MT, folder, out msg));
            Assert.Equal("The update package xml file was not found.", msg);
            // The repository folder does not exist, so the import fails and nothing reaches the
            // table.
            ConfigurationManagement.SetUpdateRepositoryPath(Path.Combine(repo, "missing"));
            Assert.False(UpdateManagement.AddLocalUpdateViewPackage(FwId, PackageType.Individual, MT, folder, out msg));
            Assert.Empty(UpdateManagement.GetUpdateViewListByMachineType(MT));
        }

        [Fact]
        public void DeletedUpdateLosesItsFilesAndTableEntry()
        {
            Import(ImportFolder(), FwId, NicId);
            string msg;
            Assert.True(UpdateManagement.DeleteUpdatesFromRepository(new List<UpdateIdentity> { Identity(FwId, "Test Firmware Update") }, MT, out msg), msg);
            string individual = Path.Combine(repo, MT, "individual");
            // Every FW file is gone, while the NIC's descriptor and payload are left untouched.
            Assert.Equal(new[] { NicId + ".exe", NicId + ".xml" }, Directory.GetFiles(individual).Select(Path.GetFileName).OrderBy(s => s));
            Assert.Equal(new[] { NicId }, Ids(UpdateManagement.GetUpdateViewListByMachineType(MT)));
        }

        [Fact]
        public void SequenceOfLocalIndividualUpdatesIsWrittenAndReloaded()
        {
            // The NIC driver is for another system: the sequence is for both, each member stays as it is.
            string folder = ImportFolder(), nicXml = Path.Combine(folder, NicId + ".xml");
            // The NIC descriptor now names a different Windows version from the firmware, so the
            // sequence covers both systems.
            File.WriteAllText(nicXml, File.ReadAllText(nicXml).Replace("Windows2008", "Windows2003"));
            Import(folder, FwId, NicId, UxspId);
            List<UpdateView> views = UpdateManagement.GetUpdateViewListByMachineType(MT);
            List<UpdateView> members = views.Where(v => v.Packagetype == PackageType.Individual).ToList();
            string id = UpdateManagement.SequenceNameToID("Test sequence"), msg;
            // The name's space becomes an underscore, and a suffix follows the prefix.
            Assert.StartsWith("sequence_Test_sequence_", id);
            Assert.True(UpdateManagement.CreateLocalSequenceUpdate("Test sequence", MT, id, id + ".xml", members, out msg), msg);
            Assert.True(File.Exists(Path.Combine(repo, MT, "sequence", id + ".xml")));
            // After the sequence is created, each individual update lists two entries in its
            // OrderedInfoList.
            Assert.All(UpdateManagement.GetUpdateViewListByMachineType(MT).Where(v => v.Packagetype == PackageType.Individual), v => Assert.Equal(2, v.LocalUpdate.OrderedInfoList.Count));

            // A reload proves that the written sequence file is enough to rebuild the sequence
            // entry.
            Assert.True(UpdateManagement.ReLoadUpdateFromRepository(MT, out msg), msg);
            UpdateView seq = UpdateManagement.GetUpdateViewListByMachineType(MT).Single(v => v.Packagetype == PackageType.SeqPackage);
            Assert.Equal(id, seq.LocalID);
            Assert.Equal(new[] { FwId, NicId }.OrderBy(s => s), seq.LocalUpdate.UpdateList.Select(u => u.ID).OrderBy(s => s));
            Assert.Equal(4, seq.LocalUpdate.OrderedInfoList.Count);
            // The sequence can be written back over its own file.
            Assert.True(UpdateManagement.SaveLocalSequenceUpdateInFile(seq, Path.Combine(repo, MT, "sequence", id + ".xml")));
            // With a single sequence in the list, that same object is returned as the latest.
            Assert.Same(seq, UpdateManagement.GetLastestLocalSEP(new List<UpdateView> { seq }));

            // An empty selection is rejected before anything is written.
            Assert.False(UpdateManagement.CreateLocalSequenceUpdate("x", MT, "x", "x.xml", new List<UpdateView>(), out msg));
            Assert.Equal("No update is selected for the sequence package.", msg);
            // views includes the UXSP, so the whole list is rejected.
            Assert.False(UpdateManagement.CreateLocalSequenceUpdate("x", MT, "x", "x.xml", views, out msg));
            Assert.Equal("Only individual updates can be put into a sequence package.", msg);
        }

        [Fact]
        public void WsusCopyJoinsTheLocalUpdateAndExpires()
        {
            Import(ImportFolder(), FwId);
            // Publishing switches to a new WSUS server first, so the constructor's sync does not
            // see this package.
            PublishToWsus();
            string msg;
            List<UpdateIdentity> ids = new List<UpdateIdentity> { Identity(FwId, "Test Firmware Update") };
            Assert.True(UpdateManagement.SynWSUSupdateByNameMachineList(ids, MT, out msg), msg);
            // The sync joins the WSUS copy to the existing local entry instead of adding a second
            // entry.
            WsusUpdate wsus = UpdateManagement.GetUpdateViewInfoByNameMachineID("Test Firmware Update", MT, FwId, UpdateArch.both).WSUSUpdateList.Single();
            Assert.Equal(FwId, wsus.ID);
            Assert.Equal(Expired.NO, wsus.IsExpired);

            UpdateIdentity id = ids[0];
            // The expiry call acts on the WSUS copy named by wsusId, so it must be set here.
            id.wsusId = FwId;
            Assert.True(UpdateManagement.SetWsusUpdateExpiredByNameMachineList(new List<UpdateIdentity> { id }, MT, Expired.YES, out msg), msg);
            int state;
            Assert.True(WSUSManagement.IsUpdatePublished(FwGuid, out state));
            // After expiry, the server reports state 1 for the package.
            Assert.Equal(1, state);

            // A new sync reads the expiry back from the server.
            Assert.True(UpdateManagement.SynWSUSupdateByMachine(MT, out msg), msg);
            wsus = UpdateManagement.GetUpdateViewInfoByNameMachineID("Test Firmware Update", MT, FwId, UpdateArch.both).WSUSUpdateList.Single();
            Assert.Equal(Expired.YES, wsus.IsExpired);
        }

        [Fact]
        public void ActionsFollowTheLicenceTheSelectionAndTheConnection()
        {
            Import(ImportFolder(), FwId, NicId);
            List<UpdateIdentity> fw = new List<UpdateIdentity> { Identity(FwId, "Test Firmware Update") };
            List<UpdateIdentity> both = new List<UpdateIdentity> { fw[0], Identity(NicId, "Test NIC Driver") };

            // The licence module is initialised again before each trial choice so the action list
            // reflects that choice.
            ConfigurationManagement.InitToolLicenseModule();
            TestEnv.UseTrial(false);
            List<ActionRule.ActionItem> actions = ActionRule.GetActionList(MT, fw);
            // With trial off and one local update selected, exactly these seven actions come back,
            // in this order.
            Assert.Equal(new[] { "reload", "download_updates_from_IBM", "import_update_Local", "publish_selected_updates_WSUS", "delete_selected_updates", "create_sequence", "expire_local_updates_to_WSUS" }, actions.Select(a => a.id));
            Assert.Equal("Refresh", actions[0].name);
            Assert.Equal("No Internet connection is configured.", Action(actions, "download_updates_from_IBM").tip);
            Assert.True(Action(actions, "delete_selected_updates").enable);
            // One selected update is not enough for a sequence; two local updates enable it below.
            Assert.Equal("Select at least two updates that are in the local repository.", Action(actions, "create_sequence").tip);
            Assert.True(Action(ActionRule.GetActionList(MT, both), "create_sequence").enable);
            // An identity with an empty localId and only a remoteId is an update that is not in
            // the local repository.
            UpdateIdentity remote = Identity("", "Test BIOS");
            remote.remoteId = "ibm_bios_test";
            Assert.Equal("Every selected update must be in the local repository.", Action(ActionRule.GetActionList(MT, new List<UpdateIdentity> { fw[0], remote }), "delete_selected_updates").tip);
            // An empty selection disables delete.
            Assert.False(Action(ActionRule.GetActionList(MT, new List<UpdateIdentity>()), "delete_selected_updates").enable);

            ConfigurationManagement.SetnetConnectivityChoose(2);
            Assert.True(Action(ActionRule.GetActionList(MT, fw), "download_updates_from_IBM").enable);

            ConfigurationManagement.InitToolLicenseModule();
            TestEnv.UseTrial(true);
            actions = ActionRule.GetActionList(MT, fw);
            // With trial on, the list grows to twelve actions, adding the checks against the IBM
            // web site and the WSUS expiry action.
            Assert.Equal(12, actions.Count);
            Assert.True(Action(actions, "check_all_updates_IBM").enable);
            Assert.Equal("Check all updates on the IBM web site", Action(actions, "check_all_updates_IBM").name);
            Assert.Equal("Select at least one update that is published on the WSUS server and not expired.", Action(actions, "expire_selected_updates_WSUS").tip);
            ConfigurationManagement.SetnetConnectivityChoose(1);
            // Back on connectivity choice 1, checking the IBM web site is disabled again.
            Assert.False(Action(ActionRule.GetActionList(MT, fw), "check_all_updates_IBM").enable);
        }

        [Fact]
        public void SupportedMachineTypesComeFromTheListFile()
        {
            // Reading SupportMachineTypes with the flag set loads the list file and clears the
            // flag, which the last assertion checks.
            ConfigurationManagement.SetUpdateUxLiteFileFlag(true);
            Assert.Equal("Test Server", UpdateManagement.SupportMachineTypes[MT]);
            Assert.False(ConfigurationManagement.GetUpdateUxLiteFileFlag());
        }

        /// <summary>
        /// Copies the individual updates and the UXSP data into one new folder, so tests can change
        /// or delete files without touching the shared data.
        /// </summary>
        private static string ImportFolder()
        {
            string folder = TestEnv.NewFolder("import");
            foreach (string data in new[] { "updates", "updatemanager" })
                foreach (string file in Directory.GetFiles(TestEnv.Data(data)))
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return folder;
        }

        /// <summary>
        /// Imports only the ids given, each with the package type the scan reports, and fails the
        /// test on the first import that is refused.
        /// </summary>
        private static void Import(string folder, params string[] ids)
        {
            foreach (UpdateView view in UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(folder, MT).Where(v => ids.Contains(v.LocalID)))
            {
                string msg;
                Assert.True(UpdateManagement.AddLocalUpdateViewPackage(view.LocalID, view.Packagetype, MT, folder, out msg), msg);
            }
        }

        /// <summary>
        /// Points the WSUS configuration at the next unused port, so the server starts with no
        /// published updates.
        /// </summary>
        private static void UseNewWsusServer()
        {
            TestEnv.UseWsusServer(Interlocked.Increment(ref nextPort));
        }

        private static void PublishToWsus()
        {
            UseNewWsusServer();
            string msg;
            // The update folder holds the payloads; the .sdp file is the package description being
            // published.
            Assert.True(WSUSManagement.PublishUpdateToWSUS(new DirectoryInfo(TestEnv.Data("updates")), TestEnv.Data(Path.Combine("updatemanager", "ibm_fw_test.sdp")), false, out msg), msg);
        }

        /// <summary>
        /// Single fails the test when the id is missing or appears twice.
        /// </summary>
        private static ActionRule.ActionItem Action(List<ActionRule.ActionItem> actions, string id)
        {
            return actions.Single(a => a.id == id);
        }

        /// <summary>
        /// Builds a selection for a local update only; remoteId and wsusId start empty, and tests
        /// set them when they need them.
        /// </summary>
        private static UpdateIdentity Identity(string localId, string name)
        {
            UpdateIdentity id = new UpdateIdentity();
            id.name = name;
            id.arch = UpdateArch.both;
            id.localId = localId;
            id.remoteId = "";
            id.wsusId = "";
            return id;
        }

        /// <summary>
        /// Sorted and copied to a list, so comparisons do not depend on table order.
        /// </summary>
        private static IEnumerable<string> Ids(List<UpdateView> views)
        {
            return views.Select(v => v.LocalID).OrderBy(s => s).ToList();
        }
    }
}
