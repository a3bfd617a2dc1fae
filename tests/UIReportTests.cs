/*
 * Tests that open the main window in a separate application domain and work its Action menu. They
 * cover the report wizard that compares the local, site and WSUS updates of the checked machine
 * types, the wizard's pages for empty and failing input, and the licence or trial gate on two menu
 * items. Run passes one argument and an empty result list to the domain through SetData. The job
 * reads the argument with Arg and adds results with Result, and the host copies the list back
 * before the domain is unloaded. RunWizard drives the modal wizard from a timer, and Wait polls a
 * condition for up to 60 seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;
using IBM.SysMgmt.SC.SysUpdates.UI.Persistence;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms.WizardTemplate;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.WSUSManager;
using IBM.SystemUpdate.SUAP.Acquisition;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 008's Action menu jobs of issue 14, both premium features: the updates comparison report
    /// wizard and the remote deployment journal. Each run opens the main window in an application
    /// domain of its own (as in UITests) and uses the menu; the report covers machine type 7979
    /// (tests/data/updates, updatemanager) and 7980, the same updates written for that type.
    /// </summary>
    public class UIReportTests
    {
        /// <summary>
        /// Local IDs of the two updates in the test data. Only the firmware update is added to the
        /// local folder and published to WSUS, so the NIC row of the report has its local columns
        /// empty.
        /// </summary>
        private const string FwId = "ibm_fw_test_1.00_windows_32-64";
        private const string NicId = "brcm_dd_nic_2.1.0_windows_32-64";

        [Fact]
        public void ReportComparesLocalSiteAndWsusOfEachCheckedMachineType()
        {
            // Built in the host domain and passed to Run as argument 0, so the job inside the
            // domain reads it back with Arg(0).
            string file = Path.Combine(TestEnv.NewFolder("report"), "report.csv");
            string[] listed = Run(() =>
            {
                string msg;
                ManagedSystemList list = new ManagedSystemList();
                Directory.CreateDirectory(ConfigurationManagement.GetUXSPiExtractPath);
                // Places the executable at the file name the configuration gives for the
                // command-line tool, overwriting any copy left by an earlier run.
                File.Copy(Path.Combine(TestEnv.Bin, "uxspi430.exe"), ConfigurationManagement.GetUXSPiCLIFullName, true);
                // Next(200) gives 0 to 199, so the port lies in 19700 to 19899; for example, 42
                // gives 19742.
                TestEnv.UseWsusServer(19700 + new Random().Next(200));
                foreach (string mt in new[] { "7979", "7980" })
                {
                    // SiteOf writes a folder for this machine type, with the machine type put into
                    // its XML files and WSUS package.
                    string site = SiteOf(mt);
                    Assert.True(UpdateManagement.ReLoadUpdateFromRepository(mt, out msg), msg);
                    // Single fails the test unless exactly one view in the local folder has the
                    // firmware ID.
                    UpdateView fw = UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(site, mt).Single(v => v.LocalID == FwId);
                    Assert.True(UpdateManagement.AddLocalUpdateViewPackage(FwId, fw.Packagetype, mt, site, out msg), msg);
                    // Set again for each machine type before its sync, so the sync of 7980 reads
                    // the 7980 folder and not the one written for 7979.
                    Environment.SetEnvironmentVariable("UXSPI_SITE", site);
                    Assert.True(DownloadModule.SynRemoteUpdateByMachine(mt, out msg), msg);
                    // The module keeps the state of the last request until this one has started.
                    Wait(() => DownloadModule.DownloadComplete && UpdateManagement.GetUpdateViewListByMachineType(mt).Count(v => v.RemoteUpdateExist) == 2);
                    // Publishes the rewritten package, so the WSUS sync on the next line has an
                    // update for this machine type to find.
                    Assert.True(WSUSManagement.PublishUpdateToWSUS(new DirectoryInfo(site), Path.Combine(site, "fw.sdp"), false, out msg), msg);
                    Assert.True(UpdateManagement.SynWSUSupdateByMachine(mt, out msg), msg);
                    list.AddMachineSystem(mt, "Test Server " + mt);
                }
                // Persisting the list is what makes the wizard show the two machine types.
                PersistenceManager.Singleton.UpdatePersistenceData(list);
                RunWizard(wizard =>
                {
                    // The first Next opens the machine type list. Each row's second and third
                    // subitems are recorded, giving 7979/2 and 7980/2 in the assertion below.
                    Click(wizard.ButtonNext);
                    foreach (ListViewItem item in Find<ListView>(wizard, "lvList").Items)
                        Result(item.SubItems[1].Text + "/" + item.SubItems[2].Text);
                    // Next stays enabled while machine types are checked, but on the file page it
                    // stays disabled until a file name is typed.
                    Assert.True(wizard.ButtonNext.Enabled);
                    Click(wizard.ButtonNext);
                    Assert.False(wizard.ButtonNext.Enabled);
                    Find<TextBox>(wizard, "tbReportFile").Text = Arg(0);
                    Click(wizard.ButtonNext);
                    Click(wizard.ButtonFinish);
                });
            }, file);

            // The checks below run in the host after the domain is unloaded, on the CSV file that
            // Finish wrote.
            Assert.Equal(new[] { "7979/2", "7980/2" }, listed);
            string[] lines = File.ReadAllLines(file);
            Assert.StartsWith("IBM System Updates version, ", lines[0]);
            Assert.StartsWith("Report generated on, " + DateTime.Now.Year + "-", lines[1]);
            foreach (string mt in new[] { "7979", "7980" })
            {
                int at = Array.IndexOf(lines, "Machine type, " + mt + ", Machine name, Test Server " + mt);
                Assert.True(at > 0, mt);
                // Each column header has 10 fields. In the firmware row, fields 1–2 hold the local
                // ID and version, fields 4–5 the site ID and version, and fields 7–9 the WSUS ID,
                // title and version.
                Assert.Equal(10, lines[at + 1].Split(',').Length);
                // A machine type's update rows run from the line after its column header up to the
                // first empty line.
                string[] rows = lines.Skip(at + 2).TakeWhile(l => l != "").ToArray();
                Assert.Equal(2, rows.Length);
                // The title is quoted in the CSV but holds no comma, so a plain Split(',') still
                // keeps the fields in place.
                string[] fw = rows.Single(l => l.StartsWith("\"Test Firmware Update\",")).Split(',');
                Assert.Equal(new[] { FwId, "1.00" }, fw.Skip(1).Take(2));
                Assert.Equal(new[] { FwId, "1.00" }, fw.Skip(4).Take(2));
                // The package ID ends with the machine type because SiteOf replaces 7979 in the
                // package, so each type has its own WSUS entry.
                Assert.Equal(new[] { "0c9b1e62-7d4a-4f1e-8a55-" + mt + "0000b001", "\"Test Firmware Update\"", "1.00" }, fw.Skip(7));
                string[] nic = rows.Single(l => l.StartsWith("\"Test NIC Driver\",")).Split(',');
                // Fields 1–3 are empty because the NIC driver is on the site but not in the local
                // folder.
                Assert.Equal(new[] { "", "", "", NicId, "2.1.0.a" }, nic.Skip(1).Take(5));
            }
        }

        [Fact]
        public void WizardSaysSoWhenNoMachineIsManagedOrTheFileCannotBeWritten()
        {
            // The folder "missing" is not created here, and the expected result is the message
            // that the report could not be saved.
            string file = Path.Combine(TestEnv.Root, "missing", "report.csv");
            string[] results = Run(() =>
            {
                // With no managed machine, the list page shows its label and keeps Next disabled
                // ("False" in the expected result).
                PersistenceManager.Singleton.UpdatePersistenceData(new ManagedSystemList());
                RunWizard(wizard =>
                {
                    Click(wizard.ButtonNext);
                    Result(Find<Label>(wizard, "labelNoMachine").Text + " " + wizard.ButtonNext.Enabled);
                });

                // The second wizard run has one machine type, loaded from the repository so that
                // it has updates to report.
                ManagedSystemList list = new ManagedSystemList();
                list.AddMachineSystem("7979", "Test Server");
                PersistenceManager.Singleton.UpdatePersistenceData(list);
                string msg;
                Assert.True(UpdateManagement.ReLoadUpdateFromRepository("7979", out msg), msg);
                RunWizard(wizard =>
                {
                    Click(wizard.ButtonNext);
                    ListView lv = Find<ListView>(wizard, "lvList");
                    // Unchecking the only row disables Next. Rechecking it lets the wizard go on.
                    lv.Items[0].Checked = false;
                    Result("none checked " + wizard.ButtonNext.Enabled);
                    lv.Items[0].Checked = true;
                    Click(wizard.ButtonNext);
                    Find<TextBox>(wizard, "tbReportFile").Text = Arg(0);
                    Click(wizard.ButtonNext);
                    // The finish page is nested, so it is found by walking every control with
                    // Controls rather than by name.
                    WizardFinish finish = Controls(wizard).OfType<WizardFinish>().Single();
                    Result(finish.Description);
                    // The first line of the finish text is the report path, and Finish stays
                    // enabled after the failure.
                    Result(finish.Result.Split('\n')[0].Trim() + " " + wizard.ButtonFinish.Enabled);
                });
            }, file);

            Assert.Equal(new[]
            {
                "No machine type is managed. Add your machine types under My Machines, then generate the report. False",
                "none checked False",
                "The report could not be saved.",
                file + " True",
            }, results);
        }

        [Fact]
        public void BothMenuJobsNeedALicenceOrTrialAndTheJournalIsRetrieved()
        {
            // The deployment result is placed on the system drive under menu_upd. The retrieve job
            // copies it to DeploymentResults/<machine>/menu_upd next to the binaries.
            string update = Path.Combine(TestEnv.SystemDrive, "IBM_Support", "SUAP", "menu_upd");
            Directory.CreateDirectory(update);
            File.WriteAllText(Path.Combine(update, "up_result.xml"), "<UP/>");
            string retrieved = Path.Combine(TestEnv.Bin, "DeploymentResults", Environment.MachineName, "menu_upd", "up_result.xml");
            // An earlier run's copy is deleted first, so Wait below only succeeds once this
            // retrieval has written the file.
            File.Delete(retrieved);

            string[] states = Run(() =>
            {
                // The menu is opened again after each trial change, and the two items' states are
                // read after it opens.
                TestEnv.UseTrial(false);
                ToolStripMenuItem action = ActionMenu();
                action.PerformClick();
                foreach (string name in new[] { "reportUpdatesToolStripMenuItem", "retrieveRemoteDeploymentResultToolStripMenuItem" })
                    Result(action.DropDownItems[name].Enabled + " " + (action.DropDownItems[name].ToolTipText != ""));
                TestEnv.UseTrial(true);
                action.PerformClick();
                foreach (string name in new[] { "reportUpdatesToolStripMenuItem", "retrieveRemoteDeploymentResultToolStripMenuItem" })
                    Result(action.DropDownItems[name].Enabled.ToString());
                // Retrieval runs in the background, so the job polls until the copy exists at
                // argument 0.
                action.DropDownItems["retrieveRemoteDeploymentResultToolStripMenuItem"].PerformClick();
                Wait(() => File.Exists(Arg(0)));
            }, retrieved);

            Assert.Equal(new[] { "False True", "False True", "True", "True" }, states);
        }

        #region Running the program

        /// <summary>
        /// Opens the main window in a new application domain, with the trial started and a new
        /// repository, runs the job, closes the window (without the exit question) and returns
        /// the job's results.
        /// </summary>
        static string[] Run(CrossAppDomainDelegate job, string arg)
        {
            // The new domain reuses the host's setup, so it loads the same assemblies and
            // configuration.
            AppDomain domain = AppDomain.CreateDomain("ui", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("args", new[] { arg });
            domain.SetData("results", new List<string>());
            // The callback below captures no local variable, so it can run in the other domain.
            // The job, argument and result list reach it through the domain's data instead.
            domain.SetData("job", job);
            try
            {
                domain.DoCallBack(() =>
                {
                    FrmIBMSystemUpdates main = new FrmIBMSystemUpdates();
                    try
                    {
                        main.Show();
                        // Lets the window finish showing before the job uses its menu.
                        Application.DoEvents();
                        // Stored so that ActionMenu can reach the window from inside the job.
                        AppDomain.CurrentDomain.SetData("main", main);
                        // A new repository folder, connectivity choice 1 and a started trial are
                        // set before every job.
                        ConfigurationManagement.SetUpdateRepositoryPath(TestEnv.NewFolder("repo"));
                        ConfigurationManagement.SetnetConnectivityChoose(1);
                        TestEnv.UseTrial(true);
                        ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("job"))();
                    }
                    catch (Exception ex)
                    {
                        // xunit's exceptions do not cross application domains.
                        throw new Exception(ex.ToString());
                    }
                    finally
                    {
                        main.Dispose();
                    }
                });
                // GetData copies the job's list out of the domain. This must happen before the
                // Unload in the finally block.
                return ((List<string>)domain.GetData("results")).ToArray();
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Works only inside a job, where Run has stored the arguments in the current domain.
        /// </summary>
        static string Arg(int index)
        {
            return ((string[])AppDomain.CurrentDomain.GetData("args"))[index];
        }

        /// <summary>
        /// Adds to the list held in the job's domain. The host reads that list after the callback
        /// returns.
        /// </summary>
        static void Result(string text)
        {
            ((List<string>)AppDomain.CurrentDomain.GetData("results")).Add(text);
        }

        static ToolStripMenuItem ActionMenu()
        {
            FrmIBMSystemUpdates main = (FrmIBMSystemUpdates)AppDomain.CurrentDomain.GetData("main");
            // Searches only the top level of the main menu. Single fails unless exactly one item
            // has that name.
            return (ToolStripMenuItem)main.MainMenuStrip.Items.Find("actionToolStripMenuItem", false).Single();
        }

        /// <summary>
        /// Opens the report wizard from the Action menu as the user does, and drives it from a
        /// timer tick inside its modal loop; the wizard is closed in the end in any case.
        /// </summary>
        static void RunWizard(Action<FrmReportUpdatesWizard> drive)
        {
            ToolStripMenuItem action = ActionMenu();
            // The Action menu is opened first so the items' states are set before one is clicked.
            action.PerformClick();
            // Stays set if no tick ever sees the wizard. PerformClick then returns at once and
            // this error is thrown.
            Exception error = new Exception("the wizard did not open");
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                FrmReportUpdatesWizard wizard = Application.OpenForms.OfType<FrmReportUpdatesWizard>().FirstOrDefault();
                // The tick keeps waiting until the wizard is open and visible.
                if (wizard == null || !wizard.Visible)
                    return;
                // Stopped before driving, so drive runs only once even though it pumps messages.
                timer.Stop();
                try
                {
                    error = null;
                    drive(wizard);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    // Closing the wizard ends its modal loop, which lets PerformClick below return
                    // even when drive failed.
                    wizard.Close();
                }
            };
            timer.Start();
            // Blocks while the modal wizard runs, and the timer ticks inside its message loop.
            action.DropDownItems["reportUpdatesToolStripMenuItem"].PerformClick();
            timer.Dispose();
            if (error != null)
                throw new Exception("wizard: " + error);
        }

        static void Click(Button button)
        {
            button.PerformClick();
            // Lets the page change that the click started take effect before the next control is
            // looked up.
            Application.DoEvents();
        }

        /// <summary>The control of that name on the page shown.</summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            // Pages can hold controls with the same name. Only visible ones count, and Single
            // fails unless exactly one is visible.
            return (T)form.Controls.Find(name, true).Single(c => c.Visible);
        }

        static IEnumerable<Control> Controls(Control parent)
        {
            // Depth first, each control before its children.
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in Controls(c))
                    yield return child;
            }
        }

        /// <summary>
        /// A folder standing for the vendor's site with the two updates and their WSUS package,
        /// written for the given machine type (7980 gets its own package GUIDs).
        /// </summary>
        static string SiteOf(string mt)
        {
            string site = TestEnv.NewFolder("site" + mt);
            foreach (string file in Directory.GetFiles(TestEnv.Data("updates")))
            {
                string copy = Path.Combine(site, Path.GetFileName(file));
                // Only XML files are rewritten for the machine type. Other files are copied byte
                // for byte.
                if (file.EndsWith(".xml"))
                    File.WriteAllText(copy, File.ReadAllText(file).Replace("7979", mt));
                else
                    File.Copy(file, copy);
            }
            File.WriteAllText(Path.Combine(site, "fw.sdp"), File.ReadAllText(TestEnv.Data(Path.Combine("updatemanager", "ibm_fw_test.sdp"))).Replace("7979", mt));
            return site;
        }

        static void Wait(Func<bool> done)
        {
            // Polls every 200 ms and fails the test with "timed out" once 60 seconds have passed.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(200);
            }
        }

        #endregion
    }
}
