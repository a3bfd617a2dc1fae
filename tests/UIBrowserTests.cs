/*
 * Drives the updates program's main window through Windows Forms, one application domain per run,
 * and compares text snapshots of panes, list rows and action buttons with expected arrays. Run
 * writes the shared files: a managed system list with type 7979, no saved preferences, a new
 * repository, the command-line tool copy and its environment variables. RunInDomain builds the
 * window, points the configuration at a new WSUS port and starts a 200 ms timer that answers every
 * other visible form. That timer steps the import wizard, names a new sequence "Test Sequence"
 * with OK and records any other form's texts before answering Yes. Results return through the
 * domain's "results" list; helpers reach private fields by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Persistence;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.WSUSManager;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 008 updates browser: a machine type of All Updates shows its updates (UCUpdatesAvailable)
    /// or the "no updates" pane (UCUpdatesUnavailable), with the actions of the rules. Each program
    /// run is an application domain of its own (as in UITests), with the managed type 7979, the
    /// UXSPi stand-in's site tests/data/updates and a new WSUS stand-in server.
    /// </summary>
    public class UIBrowserTests
    {
        /// <summary>
        /// File base name of the firmware update in the repository; after the delete action its
        /// .exe must be gone.
        /// </summary>
        private const string FwId = "ibm_fw_test_1.00_windows_32-64";
        /// <summary>
        /// Row titles of the two updates in the test data. SelectRows matches them exactly against
        /// each item's Text.
        /// </summary>
        private const string Fw = "Test Firmware Update";
        private const string Nic = "Test NIC Driver";
        /// <summary>
        /// Written before each run and deleted after it, in the build folder the program starts
        /// from.
        /// </summary>
        private static readonly string MachinesFile = Path.Combine(TestEnv.Bin, "ManagedSystemList.xml");
        /// <summary>
        /// Starts above the range SysUpdatesTests counts up from; the first run here gets port
        /// 18831.
        /// </summary>
        private static int nextPort = 18830;

        [Fact]
        public void UpdatesAreListedWithTheirDetailsAndTheActionsFollowTheSelectionAndTheLicence()
        {
            string[] seen = Run(true, main =>
            {
                // Fresh trial keys with no trial started, so only the actions open without a
                // licence are enabled.
                TestEnv.UseTrial(false);
                Select(main, "7979");
                ListView list = Find<ListView>(main, "listViewUpdates");
                // The names are sorted so the result does not depend on the list's row order.
                Result(Visible(main) + " " + string.Join(",", Column(list, 0).OrderBy(s => s)));

                // View › Show Updates Column adds the site's and the server's version columns.
                Field<ToolStripMenuItem>(main, "versionOnRemoteToolStripMenuItem").PerformClick();
                // The second menu item adds the server's version column.
                Field<ToolStripMenuItem>(main, "versionOnWSUSToolStripMenuItem").PerformClick();
                // Skip(3) drops the first three columns and leaves only the version columns.
                Result(string.Join(",", list.Columns.Cast<ColumnHeader>().Skip(3).Select(c => c.Text)) + " " + string.Join(",", Find<TabControl>(main, "tabControlDetail").TabPages.Cast<TabPage>().Select(p => p.Name)));

                // No licence or trial: the actions of the rules; a selected update fills the detail tabs.
                Result(Actions(main));
                // Selecting one update fills the local list and the readme and change history
                // boxes; "14 36 29" are their item count and text lengths.
                SelectRows(list, Fw);
                Result(Find<ListView>(main, "listViewLocal").Items.Count + " " + Find<TextBox>(main, "textBoxReadme").Text.Length + " " + Find<TextBox>(main, "textBoxChangeHistory").Text.Length);
                Result(Actions(main));

                // Starts a trial through the trial program; the last expected line shows the
                // larger action set this enables.
                TestEnv.UseTrial(true);
                // Two rows are selected, and the action state is taken from the two together.
                SelectRows(list, Fw, Nic);
                Result(Actions(main));
            });
            // Each entry matches one Result call in order. The second action line differs from the
            // first only in publish, delete and expire, which need a selected row.
            Assert.Equal(new[]
            {
                "UCUpdatesAvailable " + Fw + "," + Nic,
                "Version in Local,Version on IBM Site,Version on WSUS tabPageLocal,tabPageRemote,tabPageWSUS,tabPageReadme,tabPageChangeHistory",
                "reload:True download_updates_from_IBM:True import_update_Local:True publish_selected_updates_WSUS:False delete_selected_updates:False create_sequence:False expire_local_updates_to_WSUS:False",
                "14 36 29",
                "reload:True download_updates_from_IBM:True import_update_Local:True publish_selected_updates_WSUS:True delete_selected_updates:True create_sequence:False expire_local_updates_to_WSUS:True",
                "reload:True check_all_updates_IBM:True check_selected_updates_IBM:True check_all_updates_WSUS:True download_selected_updates_IBM:False download_publish_selected_updates:False import_update_Local:True publish_selected_updates_WSUS:True delete_selected_updates:True create_sequence:True check_selected_updates_WSUS:True expire_selected_updates_WSUS:False",
            }, seen);
        }

        [Fact]
        public void SiteAndServerChecksAddTheirVersionsAndTheSequenceAndDeleteActionsChangeTheList()
        {
            string[] seen = Run(true, main =>
            {
                Select(main, "7979");
                // A started trial enables the check, sequence and delete actions this fact clicks.
                TestEnv.UseTrial(true);
                ConfigurationManagement.SetnetConnectivityChoose(2);
                Field<ToolStripMenuItem>(main, "versionOnRemoteToolStripMenuItem").PerformClick();
                Field<ToolStripMenuItem>(main, "versionOnWSUSToolStripMenuItem").PerformClick();
                ListView list = Find<ListView>(main, "listViewUpdates");

                // Reload then the site check: both versions of each row then come from the site's
                // copy of the test data.
                Act(main, "reload");
                Act(main, "check_all_updates_IBM");
                Result(Rows(list));
                // Only the firmware package reaches the server, so after the server check only the
                // firmware row gains a value in the last column.
                PublishFirmware();
                Act(main, "check_all_updates_WSUS");
                Result(Rows(list));

                SelectRows(list, Fw, Nic);
                // The timer types "Test Sequence" into the naming form and answers OK, so the list
                // gains that row.
                Act(main, "create_sequence");
                Result(string.Join(",", Column(list, 0).OrderBy(s => s)));

                SelectRows(list, Fw);
                // The confirmation form is recorded as "message Yes No" and answered Yes.
                Act(main, "delete_selected_updates");
                // The sequence's version is made from the time it was created.
                Result(string.Join(";", Rows(list).Split(';').Take(2)) + " " + File.Exists(Path.Combine(ConfigurationManagement.GetUpdateRepositoryPath(), "7979", "individual", FwId + ".exe")));
            });
            // Each row reads name, then the remaining version columns; Rows drops columns 1 and 2.
            // After the delete the firmware keeps only the server's 1.00.
            Assert.Equal(new[]
            {
                Fw + ",1.00,1.00,;" + Nic + ",2.1.0.a,2.1.0.a,",
                Fw + ",1.00,1.00,1.00;" + Nic + ",2.1.0.a,2.1.0.a,",
                Fw + "," + Nic + ",Test Sequence",
                "message Yes No",
                Fw + ",,,1.00;" + Nic + ",2.1.0.a,2.1.0.a, False",
            }, seen);
        }

        [Fact]
        public void ATypeWithoutUpdatesShowsTheUnavailablePaneThenTheSiteCheckAndTheImportFillTheList()
        {
            // false leaves the repository empty, so type 7979 opens on the unavailable pane.
            string[] seen = Run(false, main =>
            {
                TestEnv.UseTrial(true);
                ConfigurationManagement.SetnetConnectivityChoose(2);
                Field<ToolStripMenuItem>(main, "versionOnRemoteToolStripMenuItem").PerformClick();
                Select(main, "7979");
                // Lists the unavailable pane's action buttons by name.
                Result(Visible(main) + " " + string.Join(",", Field<Control>(main, "ucUnavailable").Controls.Find("panelActions", false).Single().Controls.Cast<Control>().Select(c => c.Name)));
                // The click goes to the unavailable pane's button; Act still waits on the
                // available pane's panel.
                Act(main, "check_all_updates_IBM", "ucUnavailable");
                ListView list = Find<ListView>(main, "listViewUpdates");
                // After the site check the available pane shows, with only site versions filled.
                Result(Visible(main) + " " + Rows(list));

                // Import opens the import wizard (which takes both updates of tests/data/updates),
                // then the list is reloaded.
                Act(main, "import_update_Local");
                // After the import each row shows both versions.
                Result(Rows(list));
            });
            Assert.Equal(new[]
            {
                "UCUpdatesUnavailable check_all_updates_IBM,import_update_Local",
                "UCUpdatesAvailable " + Fw + ",,1.00;" + Nic + ",,2.1.0.a",
                "import 2 of 2 selected updates were imported.",
                Fw + ",1.00,1.00;" + Nic + ",2.1.0.a,2.1.0.a",
            }, seen);
        }

        #region Helpers

        /// <summary>
        /// Runs the program in a new application domain on a new repository (holding the firmware
        /// and NIC driver of 7979 if asked), with the managed type 7979; every message is answered
        /// Yes and the name of a new sequence is "Test Sequence". Returns the run's results.
        /// </summary>
        private static string[] Run(bool withUpdates, Action<FrmIBMSystemUpdates> job)
        {
            // One managed type, 7979, for the tree under AllUpdates.
            File.WriteAllText(MachinesFile, "<ManagedSystemList><ManagedSystems><ManagedSystem MachineType=\"7979\" ProductFamily=\"Test Server\"/></ManagedSystems></ManagedSystemList>");
            // Removes saved preferences so the program starts from the ones RunInDomain writes.
            File.Delete(Path.Combine(TestEnv.Bin, "Preference.xml"));
            string repo = TestEnv.NewFolder("browser-repo");
            if (withUpdates)
            {
                Directory.CreateDirectory(Path.Combine(repo, "7979", "individual"));
                // Copies every file of the test updates folder into 7979/individual.
                foreach (string file in Directory.GetFiles(TestEnv.Data("updates")))
                    File.Copy(file, Path.Combine(repo, "7979", "individual", Path.GetFileName(file)));
            }
            Directory.CreateDirectory(ConfigurationManagement.GetUXSPiExtractPath);
            // Overwrites any earlier copy, so a rerun does not fail on an existing file.
            File.Copy(Path.Combine(TestEnv.Bin, "uxspi430.exe"), ConfigurationManagement.GetUXSPiCLIFullName, true);
            // Environment variables belong to the process, so the new domain and the tool
            // processes it starts see them. Setting one to null removes it.
            Environment.SetEnvironmentVariable("UXSPI_SITE", TestEnv.Data("updates"));
            Environment.SetEnvironmentVariable("UXSPI_DELAY", null);

            AppDomain domain = AppDomain.CreateDomain("ui", null, AppDomain.CurrentDomain.SetupInformation);
            // Each value is marshalled into the new domain. The list is filled there and read back
            // by GetData after the callback.
            domain.SetData("results", new List<string>());
            domain.SetData("repo", repo);
            domain.SetData("port", Interlocked.Increment(ref nextPort));
            domain.SetData("job", job);
            domain.DoCallBack(RunInDomain);
            string[] results = ((List<string>)domain.GetData("results")).ToArray();
            // Unloading drops the forms and static state the run left in that domain.
            AppDomain.Unload(domain);
            File.Delete(MachinesFile);
            return results;
        }

        private static void RunInDomain()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            // The repository and the server, as the setup wizard leaves them: the program loads
            // the repository's updates when it starts.
            PersistenceManager.Singleton.UpdatePersistenceData(new Preference { LocalRepository = (string)domain.GetData("repo"), OutBoundConnect = new OutBoundConnectivity { InternetStatus = 2 }, WSUSSetting = new WSUSSetting() });
            FrmIBMSystemUpdates main = new FrmIBMSystemUpdates();
            main.Show();
            // Lets the window handle its pending messages, including the load that reads the
            // repository.
            Application.DoEvents();
            // Comes after the window is shown, and also creates the server's self-signed
            // certificate.
            TestEnv.UseWsusServer((int)domain.GetData("port"));

            // A Windows Forms timer ticks only while messages are pumped: during DoEvents in the
            // helpers, or inside a modal dialog's own loop. So it can answer dialogs that a button
            // click opens.
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                answer.Tick += delegate
                {
                    // ToList copies the open forms first, because answering a form closes it and
                    // changes OpenForms during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible).ToList())
                    {
                        if (f is FrmImportWizard)
                        {
                            ImportStep((FrmImportWizard)f);
                            continue;
                        }
                        // Searches all nested controls; only the naming form has textBoxName.
                        Control name = f.Controls.Find("textBoxName", true).FirstOrDefault();
                        if (name != null)
                            name.Text = "Test Sequence";
                        else
                            Result("message " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text).Where(t => t.Length > 0)));
                        // Setting DialogResult on a modal form closes it with that answer.
                        f.DialogResult = name != null ? DialogResult.OK : DialogResult.Yes;
                    }
                };
                answer.Start();
                ((Action<FrmIBMSystemUpdates>)domain.GetData("job"))(main);
            }
            // Runs once the job returns and the timer is disposed.
            main.Dispose();
        }

        /// <summary>
        /// One step of the import wizard at each tick: the folder tests/data/updates, every update
        /// of it checked, and Finish once the import has ended.
        /// </summary>
        private static void ImportStep(FrmImportWizard wizard)
        {
            // Step 1 takes the folder, step 2 checks every listed update. The last index of
            // dictionaryStep records the outcome and clicks Finish.
            if (wizard.currentStep == 1)
                wizard.Controls.Find("tbFolder", true).Single().Text = TestEnv.Data("updates");
            if (wizard.currentStep == 2)
                foreach (ListViewItem item in ((UCWizardListSelect)wizard.dictionaryStep[2]).LvList.Items)
                    item.Checked = true;
            if (wizard.currentStep == wizard.dictionaryStep.Count - 1)
            {
                Result("import " + ((WizardFinish)wizard.dictionaryStep[wizard.currentStep]).Description);
                wizard.ButtonFinish.PerformClick();
            }
            else if (wizard.ButtonNext.Enabled)
                wizard.ButtonNext.PerformClick();
        }

        private static void Result(string text)
        {
            ((List<string>)AppDomain.CurrentDomain.GetData("results")).Add(text);
        }

        private static void Select(FrmIBMSystemUpdates main, string type)
        {
            TreeView tree = (TreeView)main.Controls.Find("treeViewMain", true).Single();
            // Single throws unless exactly one child of AllUpdates contains the type in its text.
            tree.SelectedNode = tree.Nodes["AllUpdates"].Nodes.Cast<TreeNode>().Single(n => n.Text.Contains(type));
            Application.DoEvents();
        }

        /// <summary>The name of the pane the main window shows.</summary>
        private static string Visible(FrmIBMSystemUpdates main)
        {
            // Parent != null leaves out detached panes. SingleOrDefault gives null when neither
            // pane shows and throws when both do.
            return main.Controls.Find("UCUpdatesAvailable", true).Concat(main.Controls.Find("UCUpdatesUnavailable", true))
                .Where(c => c.Parent != null && c.Visible).Select(c => c.Name).SingleOrDefault();
        }

        private static T Find<T>(FrmIBMSystemUpdates main, string name) where T : Control
        {
            // Searches only inside the available pane.
            return (T)Field<Control>(main, "ucAvailable").Controls.Find(name, true).Single();
        }

        private static T Field<T>(object owner, string name)
        {
            // GetField returns null for a missing name, so a wrong field name ends in a
            // NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static string Actions(FrmIBMSystemUpdates main)
        {
            // Gives name:Enabled for each button, in the panel's control order.
            return string.Join(" ", Find<Control>(main, "panelActions").Controls.Cast<Control>().Select(c => c.Name + ":" + c.Enabled));
        }

        private static IEnumerable<string> Column(ListView list, int index)
        {
            // An item with too few subitems gives an empty string for that column.
            return list.Items.Cast<ListViewItem>().Select(i => i.SubItems.Count > index ? i.SubItems[index].Text : "");
        }

        /// <summary>Each row's name and version columns, by name.</summary>
        private static string Rows(ListView list)
        {
            // Keeps column 0 and every column after 2, sorted by title. Subitems [name, a, b,
            // 1.00, 1.00, ""] give "name,1.00,1.00,".
            return string.Join(";", list.Items.Cast<ListViewItem>().OrderBy(i => i.Text)
                .Select(i => string.Join(",", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Where((s, n) => n == 0 || n > 2).Select(s => s.Text))));
        }

        private static void SelectRows(ListView list, params string[] names)
        {
            // Every item is set, so rows not named are deselected.
            foreach (ListViewItem item in list.Items)
                item.Selected = names.Contains(item.Text);
            Application.DoEvents();
        }

        /// <summary>Clicks the action's button of the pane and waits until its work has ended.</summary>
        private static void Act(FrmIBMSystemUpdates main, string id, string pane = "ucAvailable")
        {
            Control panel = Field<Control>(main, pane).Controls.Find("panelActions", true).Single();
            Button button = (Button)panel.Controls[id];
            // A disabled button fails the fact at once with its id.
            Assert.True(button.Enabled, id + " is off");
            button.PerformClick();
            DateTime end = DateTime.Now.AddMinutes(2);
            // Always the available pane's panel, whichever pane's button was clicked.
            Control actions = Find<Control>(main, "panelActions");
            do
            {
                Assert.True(DateTime.Now < end, id + " did not end");
                Application.DoEvents();
                Thread.Sleep(50);
            }
            while (!actions.Enabled || IBM.SystemUpdate.SUAP.Acquisition.DownloadModule.GetCurrentUxspiProcess(ConfigurationManagement.GetUXSPiCLIFileName) != null);
            Application.DoEvents();
        }

        private static void PublishFirmware()
        {
            string msg;
            // Needs no certificate step, because UseWsusServer in RunInDomain already made one for
            // this server.
            Assert.True(WSUSManagement.PublishUpdateToWSUS(new DirectoryInfo(TestEnv.Data("updates")), TestEnv.Data(Path.Combine("updatemanager", "ibm_fw_test.sdp")), false, out msg), msg);
        }

        #endregion
    }
}
