/*
 * Tests open each job wizard as a real form on the test thread and step through its pages by
 * clicking its buttons. They check each page, then the repository, the download tool's results or
 * the update server. The constructor points the configuration at a fresh repository, places the
 * tool copy and selects a server on a new port, and Dispose clears the site and server entries
 * again. Workers report through a SynchronizationContext that holds posted callbacks in a queue.
 * Open installs it, and WaitFor drains it together with the form messages until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.WSUSManager;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate;
using IBM.SystemUpdate.SUAP.Acquisition;
using Microsoft.UpdateServices.Administration;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 008 job wizards (import, download, publish / expire, download and publish), driven by their
    /// buttons in-process under xvfb: repository, UXSPi stand-in site (tests/data/updates) and a
    /// fresh WSUS stand-in server per test.
    /// </summary>
    public class UIWizardTests : IDisposable
    {
        private const string MT = "7979";
        /// <summary>
        /// Firmware and Nic are the two packages the import test expects to find in the updates
        /// data folder.
        /// </summary>
        private const string Firmware = "ibm_fw_test_1.00_windows_32-64";
        private const string Nic = "brcm_dd_nic_2.1.0_windows_32-64";
        /// <summary>
        /// Static and advanced with Interlocked, so every constructor and every Dispose gets a port
        /// not used before in this run.
        /// </summary>
        private static int nextPort = 18730;
        private readonly string repo;

        public UIWizardTests()
        {
            Assert.NotNull(TestEnv.Root);
            // Each test gets a new repository, and reloading the machine type from it must succeed
            // before any wizard opens.
            repo = TestEnv.NewFolder("ui-repo");
            ConfigurationManagement.SetUpdateRepositoryPath(repo);
            ConfigurationManagement.SetnetConnectivityChoose(1);
            string msg;
            Assert.True(UpdateManagement.ReLoadUpdateFromRepository(MT, out msg), msg);
            TestEnv.UseWsusServer(Interlocked.Increment(ref nextPort));
            Directory.CreateDirectory(ConfigurationManagement.GetUXSPiExtractPath);
            // Overwrite is on because an earlier test may already have copied the tool to this
            // path.
            File.Copy(Path.Combine(TestEnv.Bin, "uxspi430.exe"), ConfigurationManagement.GetUXSPiCLIFullName, true);
            Environment.SetEnvironmentVariable("UXSPI_SITE", TestEnv.Data("updates"));
            // Environment variables persist across tests in the process, so the delay set by the
            // cancel test is cleared here.
            Environment.SetEnvironmentVariable("UXSPI_DELAY", null);
        }

        /// <summary>
        /// The site's and the server's entries stay in 009's table across repositories: they are
        /// dropped (an empty server is checked) for the tests that follow.
        /// </summary>
        public void Dispose()
        {
            string msg;
            // Results are not asserted here, so cleanup goes on even when a test left nothing to
            // remove.
            UpdateManagement.RemoveRemoteUpdatePackageByMachine(MT, out msg);
            ConfigurationManagement.SetWsusServerPort(Interlocked.Increment(ref nextPort));
            UpdateManagement.SynWSUSupdateByMachine(MT, out msg);
        }

        [Fact]
        public void ImportWizardCopiesTheCheckedUpdatesIntoTheRepository()
        {
            // using disposes the wizard even when an assertion fails partway through.
            using (FrmImportWizard wizard = new FrmImportWizard(new List<string> { MT }))
            {
                Open(wizard);
                Next(wizard);
                Find<TextBox>(wizard, "tbFolder").Text = TestEnv.Data("updates");
                Next(wizard);
                // dictionaryStep maps step numbers to page controls; step 2 lists the updates
                // found, compared after sorting so their order does not matter.
                UCWizardListSelect list = (UCWizardListSelect)wizard.dictionaryStep[2];
                Assert.Equal(new[] { Nic, Firmware }.OrderBy(s => s), list.LvList.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(s => s));
                Assert.All(list.LvList.Items.Cast<ListViewItem>(), i => Assert.Equal("File", i.ImageKey));
                foreach (ListViewItem item in list.LvList.Items)
                    item.Checked = true;
                Next(wizard);
                // The import runs on a worker; Next turns on only when it ends, and WaitFor pumps
                // the queue the worker reports through.
                WaitFor(() => wizard.ButtonNext.Enabled);
                Next(wizard);
                WizardFinish finish = (WizardFinish)wizard.dictionaryStep[4];
                Assert.Equal("2 of 2 selected updates were imported.", finish.Description);
                wizard.ButtonFinish.PerformClick();
                Assert.False(wizard.Visible);
            }
            // The browser's rows: both updates now have a local version.
            var rows = new UpdateMainFramePL().GetUpdateListByMachineType(MT);
            // The rows come from the browser's own presenter, so this checks what the user would
            // see, sorted since row order is not checked.
            Assert.Equal(new[] { "1.00", "2.1.0.a" }, rows.Select(r => r.Versioninlocal).OrderBy(v => v));
            Assert.True(File.Exists(Path.Combine(repo, MT, "individual", Firmware + ".exe")));
        }

        [Fact]
        public void ImportWizardStopsOnAFolderWithoutUpdates()
        {
            using (FrmImportWizard wizard = new FrmImportWizard(new List<string> { MT }))
            {
                Open(wizard);
                Next(wizard);
                string empty = TestEnv.NewFolder("ui-empty");
                Find<TextBox>(wizard, "tbFolder").Text = empty;
                Next(wizard);
                // Next on an empty folder leaves the wizard on step 2 with Next off, and the note
                // names the machine type and folder.
                Assert.Equal(2, wizard.currentStep);
                Assert.False(wizard.ButtonNext.Enabled);
                Assert.Equal("No update of machine type 7979 was found in " + empty + ".", Find<Label>(wizard, "labelNote").Text);
            }
        }

        [Fact]
        public void DownloadWizardDownloadsTheSelectedUpdate()
        {
            // RemoteView checks the site first so the wizard gets a view that exists remotely; the
            // download starts when the wizard opens, with no Next click.
            using (FrmDownloadUpdates wizard = new FrmDownloadUpdates(new List<UpdateView> { RemoteView(Firmware) }, MT))
            {
                Open(wizard);
                WaitFor(() => wizard.ButtonFinish.Enabled || wizard.ButtonNext.Enabled);
                UCDownloadWizardProgress progress = (UCDownloadWizardProgress)wizard.dictionaryStep[0];
                // Get returns a success flag with a message, which serves as the failure text when
                // the flag is false.
                Assert.True(progress.Get().Key, progress.Get().Value);
                ListViewItem row = Assert.Single(Find<ListView>(wizard, "lvDownload").Items.Cast<ListViewItem>());
                // Column 2 of the single row holds the download status.
                Assert.Equal("Done", row.SubItems[2].Text);
                wizard.ButtonFinish.PerformClick();
            }
            Assert.True(File.Exists(Path.Combine(repo, MT, "individual", Firmware + ".exe")));
            // Only the selected update is fetched; the site's other package stays absent.
            Assert.False(File.Exists(Path.Combine(repo, MT, "individual", Nic + ".exe")));
        }

        [Fact]
        public void CancelledDownloadEndsOnTheFailurePage()
        {
            UpdateView view = RemoteView(Firmware);
            // Set only after RemoteView has checked the site, so it applies to the download alone;
            // the next constructor clears it.
            Environment.SetEnvironmentVariable("UXSPI_DELAY", "5000");
            using (FrmDownloadUpdates wizard = new FrmDownloadUpdates(new List<UpdateView> { view }, MT))
            {
                Open(wizard);
                UCDownloadWizardProgress progress = (UCDownloadWizardProgress)wizard.dictionaryStep[0];
                Button cancel = (Button)progress.Controls.Find("btnCancel", false)[0];
                Assert.True(cancel.Enabled);
                cancel.PerformClick();
                // After Cancel, Next turns on and Finish stays off, leading to the failure page at
                // step 1.
                WaitFor(() => wizard.ButtonNext.Enabled);
                Assert.False(wizard.ButtonFinish.Enabled);
                Next(wizard);
                Assert.False(progress.Get().Key);
                Assert.Contains("The download was cancelled.", ((WizardFinish)wizard.dictionaryStep[1]).Result);
                wizard.ButtonFinish.PerformClick();
            }
            // The tool is stopped before it has copied the update.
            WaitFor(() => DownloadModule.ErrorMsg != "" && ToolEnded());
            Assert.False(File.Exists(Path.Combine(repo, MT, "individual", Firmware + ".exe")));
        }

        [Fact]
        public void PublishWizardPublishesAfterTheTermsAndExpireWizardExpires()
        {
            // Both packages are imported directly so LocalView finds their local entries.
            ImportIntoRepository(Firmware, Nic);
            List<UpdateView> views = new[] { Firmware, Nic }.Select(LocalView).ToList();
            // false here runs the publish path; the second wizard below passes true and ends with
            // the update expired.
            using (FrmPublishWizard wizard = new FrmPublishWizard(views, MT, false))
            {
                Open(wizard);
                Next(wizard);
                // On the terms page, Next follows the accept radio button, checked in both
                // directions.
                Assert.False(wizard.ButtonNext.Enabled);
                Assert.Contains("Terms for publishing updates", Find<TextBox>(wizard, "tbLicense").Text);
                Find<RadioButton>(wizard, "rbAccept").PerformClick();
                Assert.True(wizard.ButtonNext.Enabled);
                Find<RadioButton>(wizard, "rbDecline").PerformClick();
                Assert.False(wizard.ButtonNext.Enabled);
                Find<RadioButton>(wizard, "rbAccept").PerformClick();
                Next(wizard);
                Assert.Equal(2, Find<ListView>(wizard, "lvConfirm").Items.Count);
                RunPublishPages(wizard);
                Assert.Equal("The updates were published successfully.", ((WizardFinish)wizard.dictionaryStep[4]).Description);
            }
            List<IUpdate> updates;
            string msg;
            Assert.True(WSUSManagement.GetIBMUpdatesByMachineType(MT, out updates, out msg), msg);
            Assert.Equal(2, updates.Count);
            // Both versions appear in the server column once publishing ends.
            Assert.Equal(new[] { "1.00", "2.1.0.a" }, WsusColumn());

            using (FrmPublishWizard wizard = new FrmPublishWizard(new List<UpdateView> { LocalView(Firmware) }, MT, true))
            {
                Open(wizard);
                Next(wizard);
                Find<RadioButton>(wizard, "rbAccept").PerformClick();
                Next(wizard);
                RunPublishPages(wizard);
            }
            string[] column = WsusColumn();
            // The expired update's version carries the expire suffix, while the other stays as
            // published.
            Assert.Equal("1.00_" + UIConstants.WSUSExpire, column[0]);
            Assert.Equal("2.1.0.a", column[1]);
        }

        [Fact]
        public void DownloadAndPublishWizardPublishesTheDownloadedUpdate()
        {
            using (FrmDownloadAndPublish wizard = new FrmDownloadAndPublish(new List<UpdateView> { RemoteView(Nic) }, MT))
            {
                Open(wizard);
                // This wizard opens on its terms page, so Next stays off until the terms are
                // accepted.
                Assert.False(wizard.ButtonNext.Enabled);
                Find<RadioButton>(wizard, "rbAccept").PerformClick();
                Next(wizard);
                WaitFor(() => wizard.ButtonNext.Enabled);
                Next(wizard);
                // SubItems[3] of the only confirm row carries the update id.
                Assert.Equal(Nic, Assert.Single(Find<ListView>(wizard, "lvConfirm").Items.Cast<ListViewItem>()).SubItems[3].Text);
                RunPublishPages(wizard);
                Assert.Equal("The updates were downloaded. The updates were published.", ((WizardFinish)wizard.dictionaryStep[4]).Description);
                wizard.ButtonFinish.PerformClick();
            }
            List<IUpdate> updates;
            string msg;
            Assert.True(WSUSManagement.GetIBMUpdatesByMachineType(MT, out updates, out msg), msg);
            // Only the one downloaded update reaches the server.
            Assert.Single(updates);
        }

        /// <summary>Confirm page to finish page: publishing runs and every row ends published.</summary>
        private static void RunPublishPages(FrmWizardForm wizard)
        {
            // One Next from the confirm page starts publishing, and Next returns when it ends;
            // every row must show published before moving on.
            Next(wizard);
            WaitFor(() => wizard.ButtonNext.Enabled);
            Assert.All(Find<ListView>(wizard, "lvProcess").Items.Cast<ListViewItem>(), i => Assert.Equal("published", i.ImageKey));
            Next(wizard);
            Assert.Equal(4, wizard.currentStep);
            Assert.True(wizard.ButtonFinish.Enabled);
            // The shared publish list is expected to be empty once publishing ends.
            Assert.Empty(PublishManagerPL.AllPublishPackage);
            // Only FrmPublishWizard is finished here; the download-and-publish test reads its
            // description first, then clicks Finish itself.
            if (wizard is FrmPublishWizard)
                wizard.ButtonFinish.PerformClick();
        }

        /// <summary>The browser's WSUS version column after checking WSUS, ordered.</summary>
        private static string[] WsusColumn()
        {
            string msg;
            // The server is checked first so the rows carry its versions.
            Assert.True(UpdateManagement.SynWSUSupdateByMachine(MT, out msg), msg);
            UpdateMainFramePL pl = new UpdateMainFramePL();
            int rule = UIConstants.ShowColumnItemRule;
            // The rule is set to 4 for this listing and restored in finally, so a failing
            // assertion does not leave it changed for later tests.
            UIConstants.ShowColumnItemRule = 4;
            try
            {
                return pl.GetUpdateListByMachineType(MT).Select(i => pl.CreateUpdateInfoItem(i).SubItems[3].Text).OrderBy(v => v).ToArray();
            }
            finally
            {
                UIConstants.ShowColumnItemRule = rule;
            }
        }

        private void ImportIntoRepository(params string[] ids)
        {
            string msg;
            foreach (string id in ids)
                Assert.True(UpdateManagement.AddLocalUpdateViewPackage(id, PackageType.Individual, MT, TestEnv.Data("updates"), out msg), msg);
        }

        private static UpdateView LocalView(string id)
        {
            // Single throws unless exactly one view has a local copy with this id.
            return UpdateManagement.GetUpdateViewListByMachineType(MT).Single(v => v.LocalUpdateExist && v.LocalID == id);
        }

        /// <summary>The update as the site lists it, after checking the site for the machine type.</summary>
        private static UpdateView RemoteView(string id)
        {
            string msg;
            Assert.True(DownloadModule.SynRemoteUpdateByMachine(MT, out msg), msg);
            // The check only starts the tool, so the wait ends on completion or on any non-success
            // result, and also on the tool's exit so the next run can start.
            WaitFor(() => (DownloadModule.DownloadComplete || DownloadModule.Result != DownloadResult.Success) && ToolEnded());
            Assert.True(DownloadModule.Result == DownloadResult.Success, DownloadModule.ErrorMsg);
            return UpdateManagement.GetUpdateViewListByMachineType(MT).Single(v => v.RemoteUpdateExist && v.RemoteID == id);
        }

        /// <summary>
        /// One queue for the whole class, installed by Open on the test thread before each form is
        /// shown.
        /// </summary>
        private static readonly QueueContext Events = new QueueContext();

        /// <summary>A context that keeps what is posted to it until the test thread runs it.</summary>
        private class QueueContext : SynchronizationContext
        {
            /// <summary>
            /// A concurrent queue, since workers post from their own threads while the test thread
            /// drains it.
            /// </summary>
            private readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                // Post only stores the callback; it runs later on the test thread, in posting
                // order, when Run is called.
                posted.Enqueue(() => d(state));
            }

            public void Run()
            {
                Action action;
                // Drains until empty, including callbacks posted while earlier ones run.
                while (posted.TryDequeue(out action))
                    action();
            }
        }

        /// <summary>The module allows one run of the tool at a time.</summary>
        private static bool ToolEnded()
        {
            // A null result from the process lookup counts as the tool having ended.
            return DownloadModule.GetCurrentUxspiProcess(ConfigurationManagement.GetUXSPiCLIFileName) == null;
        }

        private static void Open(Form wizard)
        {
            // The workers report to this thread's context, which WaitFor runs, whatever message
            // loop an earlier test left on this thread.
            SynchronizationContext.SetSynchronizationContext(Events);
            wizard.Show();
            // DoEvents processes the messages from showing the form before the test looks at it.
            Application.DoEvents();
        }

        private static void Next(FrmWizardForm wizard)
        {
            // A disabled Next fails with the current step number, instead of a click that would do
            // nothing.
            Assert.True(wizard.ButtonNext.Enabled, "Next is off on step " + wizard.currentStep);
            wizard.ButtonNext.PerformClick();
            Application.DoEvents();
        }

        private static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all descendants and takes the first control of type T; First throws when
            // none match.
            return root.Controls.Find(name, true).OfType<T>().First();
        }

        /// <summary>Runs the form's events until the condition holds (the workers report through them).</summary>
        private static void WaitFor(Func<bool> done)
        {
            // The condition is tested before the first pass; each pass drains posted callbacks,
            // then window messages, then sleeps 50 ms, until two minutes have passed.
            DateTime end = DateTime.Now.AddSeconds(120);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Events.Run();
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }
    }
}
