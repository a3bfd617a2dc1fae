using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using IBM.SystemUpdate.SUAP.Acquisition;
using Microsoft.Win32;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 008 My Machines pane, Action > Upgrade UXSPi and Check Latest Machines, and the check of the
    /// latest tool, driven through the main window. Each program run is an application domain of
    /// its own (as in UITests); unloading it writes ManagedSystemList.xml, which the next run reads.
    /// The shipped tool descriptor (1.00) lists 7979, 8871, 7100 and 7200; the stand-in's site
    /// (tests/data/site) offers 2.00, listing 7979 only.
    /// </summary>
    public class UIMachinesTests
    {
        private const string ToolKey = @"SOFTWARE\IBM\Systems Management Integrations\IBM System Updates";
        private static readonly string[] ToolValues = { "UXSPiFile", "UXSPiXml", "UXSPiVersion" };
        private static readonly string MachinesFile = Path.Combine(TestEnv.Bin, "ManagedSystemList.xml");

        [Fact]
        public void MachineTypesAreAddedAndRemovedAndTheRestIsThereAtTheNextStart()
        {
            File.Delete(MachinesFile);
            string[] seen = Run(() =>
            {
                FrmIBMSystemUpdates main = Start();
                TreeView tree = Find<TreeView>(main, "treeViewMain");
                tree.SelectedNode = tree.Nodes["MyMachines"];
                ListView supported = Find<ListView>(main, "lvSupported");
                ListView managed = Find<ListView>(main, "lvManaged");
                Result(string.Join(",", Types(supported).OrderBy(t => t)));

                Select(supported, "7979", "8871");
                Find<Button>(main, "btnAdd").PerformClick();
                Result(string.Join(",", Children(tree).OrderBy(t => t)) + " " + string.Join(",", Types(supported).OrderBy(t => t)));

                Select(managed, "7979");
                Find<Button>(main, "btnRemove").PerformClick();
                Result(string.Join(",", Types(managed)) + " " + string.Join(",", Children(tree)) + " " + string.Join(",", Types(supported).OrderBy(t => t)));
                main.Dispose();
            });
            Assert.Equal(new[] { "7100,7200,7979,8871", "7979,8871 7100,7200", "8871 8871 7100,7200,7979" }, seen);

            // The next start reads what the program wrote when it ended.
            Assert.Contains("\"8871\"", File.ReadAllText(MachinesFile));
            seen = Run(() =>
            {
                FrmIBMSystemUpdates main = Start();
                Result(string.Join(",", Children(Find<TreeView>(main, "treeViewMain"))));
                main.Dispose();
            });
            Assert.Equal(new[] { "8871" }, seen);
            File.Delete(MachinesFile);
        }

        [Fact]
        public void TheToolIsUpgradedThenFoundTheLatest()
        {
            File.Delete(MachinesFile);
            string[] seen = Run(() =>
            {
                using (new SavedTool())
                {
                    string install = ConfigurationManagement.GetInstallationPath();
                    File.WriteAllText(Path.Combine(ConfigurationManagement.GetUXSPiExtractPath, "old.txt"), "old");
                    FrmIBMSystemUpdates main = Start();
                    TreeView tree = Find<TreeView>(main, "treeViewMain");
                    ToolStripItem upgrade = main.MainMenuStrip.Items.OfType<ToolStripMenuItem>()
                        .Select(m => m.DropDownItems["upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem"]).Single(i => i != null);
                    WhileModal(upgrade.PerformClick,
                        () => Open<FrmUpgradeUXSPI>(f =>
                        {
                            Result(Find<Label>(f, "labelVersion").Text + " " + string.Join(",", Types(Find<ListView>(f, "lvMachineTypes")).OrderBy(t => t)));
                            Find<Button>(f, "btnUpgrade").PerformClick();
                        }),
                        Ended,
                        () => Open<FrmUpgradeUXSPI>(f =>
                        {
                            Result(Find<Label>(f, "labelVersion").Text + " " + string.Join(",", Types(Find<ListView>(f, "lvMachineTypes"))));
                            Find<Button>(f, "btnOk").PerformClick();
                        }));
                    Result(File.Exists(Path.Combine(install, DownloadModule.UXSPI_Old, "old.txt")) + " " + File.Exists(ConfigurationManagement.GetUXSPiCLIFullName));
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ToolKey))
                        Result((string)key.GetValue("UXSPiVersion"));

                    // The My Machines pane shown again lists the new supported types; checking the
                    // same version again from it finds the tool the latest.
                    tree.SelectedNode = tree.Nodes["MyMachines"];
                    Result(string.Join(",", Types(Find<ListView>(main, "lvSupported"))));
                    WhileModal(Find<Button>(main, "btnCheckLatest").PerformClick, Ended);
                    main.Dispose();
                }
            });
            Assert.Equal(new[] { "1.00 7100,7200,7979,8871", Message("Msg_00377"), "2.00 7979", "True True", "2.00", "7979", Message("Msg_00378") }, seen);
            File.Delete(MachinesFile);
        }

        [Fact]
        public void AFailingToolRunShowsItsMessageAndTheDialogCloses()
        {
            File.Delete(MachinesFile);
            string[] seen = Run(() =>
            {
                using (new SavedTool())
                {
                    // The stand-in ends with 30 when the web site cannot be reached.
                    Environment.SetEnvironmentVariable("UXSPI_SITE", TestEnv.NewFolder("none") + "-missing");
                    FrmIBMSystemUpdates main = Start();
                    TreeView tree = Find<TreeView>(main, "treeViewMain");
                    tree.SelectedNode = tree.Nodes["MyMachines"];
                    WhileModal(Find<Button>(main, "btnCheckLatest").PerformClick, Ended);
                    Result(ConfigurationManagement.GetUXSPIVersion());
                    main.Dispose();
                }
            });
            Assert.Equal(2, seen.Length);
            Assert.StartsWith(Message("Msg_00383").Split('{')[0], seen[0]);
            Assert.Contains(ErrorMessage.ErrMsg[30], seen[0]);
            Assert.Equal("1.00", seen[1]);
            File.Delete(MachinesFile);
        }

        #region Helpers

        /// <summary>Runs a program run in a new application domain, unloads it and returns its results.</summary>
        private static string[] Run(CrossAppDomainDelegate job)
        {
            AppDomain domain = AppDomain.CreateDomain("ui", null, AppDomain.CurrentDomain.SetupInformation);
            domain.SetData("results", new List<string>());
            domain.DoCallBack(job);
            string[] results = ((List<string>)domain.GetData("results")).ToArray();
            AppDomain.Unload(domain);
            return results;
        }

        private static void Result(string text)
        {
            ((List<string>)AppDomain.CurrentDomain.GetData("results")).Add(text);
        }

        private static FrmIBMSystemUpdates Start()
        {
            FrmIBMSystemUpdates main = new FrmIBMSystemUpdates();
            main.Show();
            Application.DoEvents();
            return main;
        }

        private static string Message(string id)
        {
            return new ResourceManager("IBM.SysMgmt.SC.SysUpdates.UI.Languages.1033", typeof(FrmIBMSystemUpdates).Assembly).GetString(id);
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        private static List<string> Children(TreeView tree)
        {
            return tree.Nodes["AllUpdates"].Nodes.Cast<TreeNode>().Select(n => n.Name).ToList();
        }

        private static List<string> Types(ListView lv)
        {
            return lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToList();
        }

        private static void Select(ListView lv, params string[] types)
        {
            foreach (ListViewItem item in lv.Items)
                item.Selected = types.Contains(item.SubItems[1].Text);
        }

        /// <summary>Calls act on the open dialog of type T, if it is the active one, through BeginInvoke.</summary>
        private static bool Open<T>(Action<T> act) where T : Form
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault();
            if (form == null || Application.OpenForms.OfType<FrmCheckLatestMachinetypes>().Any(f => !(f is T)))
                return false;
            form.BeginInvoke(new Action(() => act(form)));
            return true;
        }

        /// <summary>
        /// False while the open check dialog still waits; once it offers OK (the run has ended),
        /// its message is a result and the dialog is closed with OK.
        /// </summary>
        private static bool Ended()
        {
            FrmCheckLatestMachinetypes form = Application.OpenForms.OfType<FrmCheckLatestMachinetypes>().FirstOrDefault();
            if (form == null)
                return false;
            Button ok = Find<Button>(form, "btnOk");
            if (!ok.Enabled || ok.Text != Message("Common_Button_&OK"))
                return false;
            Result(Find<TextBox>(form, "labelMessage").Text);
            form.BeginInvoke(new Action(ok.PerformClick));
            return true;
        }

        /// <summary>
        /// Runs open, which shows a modal dialog, while a timer runs the steps one after the other,
        /// each until it returns true. After a minute, or when a step throws, every dialog is
        /// disposed so that the test ends.
        /// </summary>
        private static void WhileModal(Action open, params Func<bool>[] steps)
        {
            int next = 0;
            string failure = null;
            DateTime end = DateTime.Now.AddMinutes(1);
            using (Timer timer = new Timer { Interval = 250 })
            {
                timer.Tick += delegate
                {
                    try
                    {
                        if (next < steps.Length && steps[next]())
                            next++;
                    }
                    catch (Exception e)
                    {
                        failure = e.ToString();
                    }
                    if (failure == null && next < steps.Length && DateTime.Now > end)
                        failure = "step " + next + " did not end";
                    if (failure != null)
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is FrmIBMSystemUpdates)).ToList())
                            f.Dispose();
                };
                timer.Start();
                open();
            }
            if (failure != null || next < steps.Length)
                Result(failure ?? "the dialog closed early");
        }

        /// <summary>
        /// The shipped tool where the installer puts it and the stand-in's site; afterwards the
        /// shipped tool (1.00) is the recorded one again and the upgrade's files are gone.
        /// </summary>
        private sealed class SavedTool : IDisposable
        {
            private readonly object[] values = new object[ToolValues.Length];

            public SavedTool()
            {
                Directory.CreateDirectory(ConfigurationManagement.GetUXSPiExtractPath);
                File.Copy(Path.Combine(TestEnv.Bin, "uxspi430.exe"), ConfigurationManagement.GetUXSPiCLIFullName, true);
                Environment.SetEnvironmentVariable("UXSPI_SITE", TestEnv.Data("site"));
                Environment.SetEnvironmentVariable("UXSPI_DELAY", null);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ToolKey))
                    for (int i = 0; i < values.Length; i++)
                        values[i] = key.GetValue(ToolValues[i]);
                RemoveUpgrade();
            }

            private static void RemoveUpgrade()
            {
                string install = ConfigurationManagement.GetInstallationPath();
                foreach (string file in Directory.GetFiles(install, "ibm_utl_uxspi_2.00_*"))
                    File.Delete(file);
                if (Directory.Exists(Path.Combine(install, DownloadModule.UXSPI_Old)))
                    Directory.Delete(Path.Combine(install, DownloadModule.UXSPI_Old), true);
                File.Delete(Path.Combine(ConfigurationManagement.GetUXSPiExtractPath, "old.txt"));
            }

            public void Dispose()
            {
                RemoveUpgrade();
                ConfigurationManagement.UpdateUXSPiInfor("ibm_utl_uxspi_1.00_winsrvr_32-64.exe", "ibm_utl_uxspi_1.00_winsrvr_32-64.xml", "1.00");
                ConfigurationManagement.SetUpdateUxLiteFileFlag(true);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ToolKey))
                    for (int i = 0; i < values.Length; i++)
                        if (values[i] == null)
                            key.DeleteValue(ToolValues[i], false);
                        else
                            key.SetValue(ToolValues[i], values[i]);
            }
        }

        #endregion
    }
}
