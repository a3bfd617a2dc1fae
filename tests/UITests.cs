/*
 * Tests run the updates program for real and check what it shows and what it saves. One test
 * starts the program's own entry point on an STA thread inside a separate application domain. A
 * timer then walks its window one tick at a time, and the log of what each tick saw comes back
 * through domain data. Another test writes preferences and managed machines in one domain and
 * reads them back in a fresh one. A third checks machine-type views against a repository. The
 * first two tests delete or rewrite the shared XML files first, so each starts from a known state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;
using IBM.SysMgmt.SC.SysUpdates.UI.Persistence;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 008 (IBM.SysMgmt.SC.SysUpdates.UI): the main program. It runs in an application domain of
    /// its own whose base folder is the test bin folder, where it keeps Preference.xml and
    /// ManagedSystemList.xml; unloading the domain runs the finalizer that writes them.
    /// </summary>
    public class UITests
    {
        /// <summary>
        /// The assertions read these files only after the domain has unloaded, so they see what the
        /// program wrote on its way out.
        /// </summary>
        static readonly string PreferenceFile = Path.Combine(TestEnv.Bin, "Preference.xml");
        static readonly string MachinesFile = Path.Combine(TestEnv.Bin, "ManagedSystemList.xml");

        /// <summary>
        /// Builds a new ResourceManager over the UI assembly's resource set of this name on each
        /// call, so expected texts come from the program's own strings instead of copies; GetString
        /// returns null for an unknown id.
        /// </summary>
        static string Text(string id)
        {
            return new ResourceManager("IBM.SysMgmt.SC.SysUpdates.UI.Languages.1033", typeof(FrmIBMSystemUpdates).Assembly).GetString(id);
        }

        /// <summary>Runs a job in a new application domain and unloads it, which saves the settings.</summary>
        static AppDomain RunInNewDomain(CrossAppDomainDelegate job, Action<AppDomain> read = null)
        {
            // Reusing the current setup gives the new domain the same base folder. It loads the
            // program's assemblies again with static fields of its own, so no state leaks between
            // jobs or into the test domain.
            AppDomain domain = AppDomain.CreateDomain("ui", null, AppDomain.CurrentDomain.SetupInformation);
            // DoCallBack runs the job inside the new domain and returns when it does, which is why
            // the jobs pass results back through SetData rather than through captured test
            // variables.
            domain.DoCallBack(job);
            // read must run before the unload, because an unloaded domain can no longer be asked
            // for its data.
            if (read != null)
                read(domain);
            AppDomain.Unload(domain);
            return domain;
        }

        /// <summary>
        /// Reaches a private designer field by name through reflection; a wrong name leaves
        /// GetField null and throws NullReferenceException, and a wrong T throws
        /// InvalidCastException.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void MainWindowStartsWithItsTreeMenusAndDialogsAndExitEnds()
        {
            // With no preference file the program starts from its defaults, so the column clicks
            // at step 0 begin from a known state.
            File.Delete(PreferenceFile);
            // Two managed machines exist before start; the expectation lists them under the second
            // tree node as family followed by machine type in brackets, in file order.
            File.WriteAllText(MachinesFile, "<ManagedSystemList><ManagedSystems>"
                + "<ManagedSystem MachineType=\"7979\" ProductFamily=\"x3650\"/><ManagedSystem MachineType=\"8837\" ProductFamily=\"x3850 M2\"/>"
                + "</ManagedSystems></ManagedSystemList>");
            string browserLog = Path.Combine(TestEnv.NewFolder("browser"), "urls.txt");
            Environment.SetEnvironmentVariable("BROWSER_LOG", browserLog);
            // The stubs folder goes first on PATH so that a browser program there is found before
            // any other, and BROWSER_LOG names the file the test reads after the web menu click.
            string stubs = Path.GetFullPath(Path.Combine(TestEnv.Bin, "..", "..", "..", "stubs", "browser"));
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            // Set by the read callback in this domain; it stays null if the job never posted a
            // log, which the first assertion catches.
            string[] seen = null;
            RunInNewDomain(() =>
            {
                List<string> log = new List<string>();
                FrmIBMSystemUpdates main = null;
                int step = 0;
                // A Windows Forms timer raises Tick on the thread whose message loop runs it, here
                // the UI thread, so each tick can touch the program's forms between its own
                // messages.
                Timer timer = new Timer { Interval = 300 };
                // The first open form that is not the main window, meaning the dialog raised by
                // the previous step, or null if none is open.
                Func<Form> dialog = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != main);
                timer.Tick += (s, e) =>
                {
                    try
                    {
                        // Until the main window exists and is visible, ticks return without
                        // advancing step, and main is reset so the lookup repeats on the next
                        // tick.
                        if (main == null)
                        {
                            main = Application.OpenForms.OfType<FrmIBMSystemUpdates>().FirstOrDefault();
                            if (main == null || !main.Visible)
                            {
                                main = null;
                                return;
                            }
                        }
                        Form open = dialog();
                        MenuStrip menu = main.MainMenuStrip;
                        // step advances once per tick after the window is up; each case checks
                        // what the previous tick's queued click opened, then queues the next
                        // click.
                        switch (step++)
                        {
                            case 0:
                                TreeView tree = Field<TreeView>(main, "treeViewMain");
                                foreach (TreeNode node in tree.Nodes)
                                    log.Add("node " + node.Text + ":" + string.Join(",", node.Nodes.Cast<TreeNode>().Select(n => n.Text)));
                                log.Add("pane " + Field<Panel>(main, "panelUserControlContainer").Controls[0].GetType().Name);
                                log.Add("title " + main.Text);
                                // The menu item's Enabled state is logged beside the premium flag
                                // so the expectation can accept either configuration, provided the
                                // two agree.
                                log.Add("premium " + Field<ToolStripMenuItem>(main, "reportUpdatesToolStripMenuItem").Enabled + " " + ConfigurationManagement.IfEnablePremiumFeature("Generate_Updates_Comparison"));
                                // Show the IBM site column, then try to hide both: the last one stays.
                                Field<ToolStripMenuItem>(main, "versionOnRemoteToolStripMenuItem").PerformClick();
                                Field<ToolStripMenuItem>(main, "versionInLocalToolStripMenuItem").PerformClick();
                                Field<ToolStripMenuItem>(main, "versionOnRemoteToolStripMenuItem").PerformClick();
                                log.Add("columns " + UIConstants.ShowColumnItemRule + " " + Field<ToolStripMenuItem>(main, "versionOnRemoteToolStripMenuItem").Checked);
                                // BeginInvoke queues the click, so the dialog it opens is shown
                                // after this tick returns rather than inside it, and the next tick
                                // can find it and close it.
                                main.BeginInvoke(new Action(Field<ToolStripMenuItem>(main, "aboutToolStripMenuItem").PerformClick));
                                break;
                            case 1:
                            // step has already moved on, so step == 2 means case 1: it closes the
                            // About box and queues the license item. Case 2 closes the license
                            // wizard, clicks the web item directly and queues Exit.
                            case 2:
                                log.Add("dialog " + (open == null ? "none" : open.GetType().Name + " " + open.Text));
                                if (open != null)
                                    open.Close();
                                if (step == 2)
                                    main.BeginInvoke(new Action(Field<ToolStripMenuItem>(main, "licenseToolStripMenuItem").PerformClick));
                                else
                                {
                                    Field<ToolStripMenuItem>(main, "webToolStripMenuItem").PerformClick();
                                    main.BeginInvoke(new Action(Field<ToolStripMenuItem>(main, "exitToolStripMenuItem").PerformClick));
                                }
                                break;
                            case 3:
                                // The exit confirmation; Yes ends the program.
                                log.Add("confirm " + (open == null ? "none" : open.Text + " " + string.Join("|", Controls(open).Select(c => c.Text))));
                                // The Yes button is matched after removing mnemonic ampersands,
                                // searching every nested control of the confirmation; with no
                                // dialog or no match nothing is clicked.
                                Button yes = open == null ? null : Controls(open).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Yes");
                                if (yes != null)
                                    yes.PerformClick();
                                break;
                            default:
                                // Here Application.Run keeps waiting after the window closed
                                // from within the confirmation's loop; the test goes on.
                                log.Add("closed " + main.IsDisposed + " " + IBM.SysMgmt.Common.Log.LogGlobalConfig.force_exit);
                                timer.Stop();
                                // A non-null log in the domain data is the signal that ends the
                                // polling loop below.
                                AppDomain.CurrentDomain.SetData("log", log.ToArray());
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure is logged and posted the same way, so the test ends at once
                        // with a mismatched sequence instead of waiting out the full minute.
                        log.Add("error " + ex);
                        timer.Stop();
                        AppDomain.CurrentDomain.SetData("log", log.ToArray());
                    }
                };
                // Windows Forms needs a single-threaded apartment, and the entry point blocks in
                // its message loop, so it gets a thread of its own; as a background thread it does
                // not keep the process alive.
                System.Threading.Thread ui = new System.Threading.Thread(() =>
                {
                    timer.Start();
                    // The timer is started on this thread before the entry point runs, so its
                    // ticks are delivered by the program's own message loop.
                    typeof(FrmIBMSystemUpdates).Assembly.EntryPoint.Invoke(null, null);
                });
                ui.IsBackground = true;
                ui.SetApartmentState(System.Threading.ApartmentState.STA);
                ui.Start();
                // Polls up to 600 times at 100 ms, about a minute; the job returns either way, and
                // a missing log leaves seen null.
                for (int i = 0; i < 600 && AppDomain.CurrentDomain.GetData("log") == null; i++)
                    System.Threading.Thread.Sleep(100);
            }, domain => seen = (string[])domain.GetData("log"));

            Assert.NotNull(seen);
            // Two entries tolerate configuration: the premium line may be all true or all false,
            // and the license line need only start with the form name, since its title is taken as
            // seen.
            Assert.Equal(new[]
            {
                "node " + Text("Common_TreeNode_Home") + ":",
                "node " + Text("Common_TreeNode_AllUpdates") + ":x3650 [7979],x3850 M2 [8837]",
                "node " + Text("Common_TreeNode_MyMachines") + ":",
                "pane UCUpdatesHome",
                "title " + Text("Msg_00001"),
                seen[5] == "premium True True" ? "premium True True" : "premium False False",
                "columns " + UIConstants.ShowRemoteColumn + " True",
                "dialog AboutBox " + Text("Common_Menu_&About").Replace("&", ""),
                seen[8].StartsWith("dialog FrmLicenseWizard ") ? seen[8] : "dialog FrmLicenseWizard",
                "confirm " + Text("Msg_00322") + " Yes|No",
                "closed True True",
            }, seen);
            // The web menu item is expected to have written its address to the browser log.
            Assert.Contains("http://www.vendor.example/", File.ReadAllText(browserLog));

            // The column choice and the managed machine types are saved when the program ends.
            Assert.Contains("<ColumnItemRule>" + UIConstants.ShowRemoteColumn + "</ColumnItemRule>", File.ReadAllText(PreferenceFile));
            Assert.Contains("ProductFamily=\"x3850 M2\"", File.ReadAllText(MachinesFile));
        }

        /// <summary>
        /// Walks the control tree depth first, yielding each child before its descendants, so
        /// buttons inside panels are found too.
        /// </summary>
        static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Controls(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void PreferenceAndManagedSystemsRoundTripThroughTheFiles()
        {
            // Both files are removed so the first domain starts as on a first run.
            File.Delete(PreferenceFile);
            File.Delete(MachinesFile);
            RunInNewDomain(() =>
            {
                // On first use no file exists: null, then the default object.
                Assert.Null(PersistenceManager.Singleton.GetPersistenceObject(typeof(Preference)));
                // Only Preference falls back to a default object on a second request;
                // ManagedSystemList, asked once, is still null.
                Assert.True(((Preference)PersistenceManager.Singleton.GetPersistenceObject(typeof(Preference))).IsEmpty());
                Assert.Null(PersistenceManager.Singleton.GetPersistenceObject(typeof(ManagedSystemList)));

                Preference p = new Preference();
                p.LocalRepository = "/repo";
                p.OutBoundConnect = new OutBoundConnectivity { InternetStatus = 3, HostName = "proxy", Port = "3128" };
                // The password is set through SetPassword and read back with GetPassword in the
                // second domain, so the round trip covers however it is stored.
                p.OutBoundConnect.SetPassword("secret");
                p.WSUSSetting = new WSUSSetting { Name = "127.0.0.1", Port = "8530" };
                PersistenceManager.Singleton.UpdatePersistenceData(p);
                // The static column rule is set after UpdatePersistenceData and still reaches the
                // file, as the second domain reads it back as the preference's ColumnItemRule.
                UIConstants.ShowColumnItemRule = UIConstants.ShowLocalColumn | UIConstants.ShowWSUSColumn;

                ManagedSystemList list = new ManagedSystemList();
                list.AddMachineSystem("7979", "x3650");
                list.AddMachineSystem("8837", "x3850 M2");
                // Removing index 0 drops the first machine added, so only 8837 should come back.
                list.RemoveMachineSystem(0);
                PersistenceManager.Singleton.UpdatePersistenceData(list);
            });
            // Fresh statics here mean everything read back comes from the files written when the
            // first domain unloaded.
            RunInNewDomain(() =>
            {
                Preference p = (Preference)PersistenceManager.Singleton.GetPersistenceObject(typeof(Preference));
                Assert.False(p.IsEmpty());
                Assert.Equal("/repo", p.LocalRepository);
                Assert.Equal("proxy:3128 secret", p.OutBoundConnect.HostName + ":" + p.OutBoundConnect.Port + " " + p.OutBoundConnect.GetPassword());
                Assert.Equal("127.0.0.1", p.WSUSSetting.Name);
                Assert.Equal(UIConstants.ShowLocalColumn | UIConstants.ShowWSUSColumn, p.ColumnItemRule);
                ManagedSystemList list = (ManagedSystemList)PersistenceManager.Singleton.GetPersistenceObject(typeof(ManagedSystemList));
                Assert.Equal("8837 x3850 M2", string.Join(";", list.ManagedSystemArray.Select(m => m.MachineType + " " + m.ProductFamily)));
            });
        }

        [Fact]
        public void MachineTypesAreMarkedByWhetherTheRepositoryHoldsUpdates()
        {
            // In a domain of its own, so that the repository's table of this process stays as it is.
            RunInNewDomain(() =>
            {
                string source = TestEnv.NewFolder("ui-source");
                // Packages from two data folders are merged into one source folder, and the
                // repository is pointed at a new folder, so 7979's UXSP is the only import.
                foreach (string file in Directory.GetFiles(TestEnv.Data("updates")).Concat(Directory.GetFiles(TestEnv.Data("updatemanager"))))
                    File.Copy(file, Path.Combine(source, Path.GetFileName(file)));
                ConfigurationManagement.SetUpdateRepositoryPath(TestEnv.NewFolder("ui-repo"));
                string msg;
                Assert.True(UpdateManagement.AddLocalUpdateViewPackage("ibm_utl_uxsp_test_1.00_windows_32-64", PackageType.UXSP, "7979", source, out msg), msg);

                Hashtable types = new Hashtable { { "7979", "x3650" }, { "8837", "x3850 M2" } };
                // Views are keyed by machine type so each entry of the table can be checked; 7979
                // received a package and 8837 none.
                var views = new ShowMachineTypePL().MakeMachineTypesViewList(types).ToDictionary(v => v.MachineType);
                Assert.True(views["7979"].HasUpdates);
                Assert.False(views["8837"].HasUpdates);
            });
        }
    }
}
