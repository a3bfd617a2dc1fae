using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;
using IBM.SysMgmt.SC.SysUpdates.UI.Persistence;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Forms;
using IBM.SystemUpdate.SUAP.Acquisition;
using Microsoft.Win32;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    /// <summary>
    /// 008 My Machines pane, Action > Upgrade UXSPi and Check Latest Machines, and the check of the
    /// latest tool, driven through the main window. The shipped tool descriptor (1.00) lists 7979,
    /// 8871, 7100 and 7200; the stand-in's site (tests/data/site) offers 2.00, listing 7979 only.
    /// </summary>
    [Collection("ConfigurationManagement")]
    public class UIMachinesTests
    {
        private const string ToolKey = @"SOFTWARE\IBM\Systems Management Integrations\IBM System Updates";
        private static readonly string[] ToolValues = { "UXSPiFile", "UXSPiXml", "UXSPiVersion" };

        [Fact]
        public void MachineTypesAreAddedAndRemovedAndTheRestIsThereAtTheNextStart()
        {
            using (MainWindow main = new MainWindow())
            {
                TreeView tree = main.Find<TreeView>("treeViewMain");
                tree.SelectedNode = tree.Nodes["MyMachines"];
                ListView supported = main.Find<ListView>("lvSupported");
                ListView managed = main.Find<ListView>("lvManaged");
                Assert.Equal(new[] { "7100", "7200", "7979", "8871" }, Types(supported).OrderBy(t => t));

                Select(supported, "7979", "8871");
                main.Find<Button>("btnAdd").PerformClick();
                Assert.Equal(new[] { "7979", "8871" }, Children(tree).OrderBy(t => t));
                Assert.Equal(new[] { "7100", "7200" }, Types(supported).OrderBy(t => t));

                Select(managed, "7979");
                main.Find<Button>("btnRemove").PerformClick();
                Assert.Equal(new[] { "8871" }, Types(managed));
                Assert.Equal(new[] { "8871" }, Children(tree));
                Assert.Contains("7979", Types(supported));

                main.Restart();
                Assert.Contains("\"8871\"", File.ReadAllText(Path.Combine(TestEnv.Bin, "ManagedSystemList.xml")));
                Assert.Equal(new[] { "8871" }, Children(main.Find<TreeView>("treeViewMain")));
            }
        }

        [Fact]
        public void TheToolIsUpgradedThenFoundTheLatest()
        {
            string install = ConfigurationManagement.GetInstallationPath();
            using (new SavedTool())
            using (MainWindow main = new MainWindow())
            {
                File.WriteAllText(Path.Combine(ConfigurationManagement.GetUXSPiExtractPath, "old.txt"), "old");
                TreeView tree = main.Find<TreeView>("treeViewMain");
                tree.SelectedNode = tree.Nodes["MyMachines"];
                ToolStripItem upgrade = main.Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>()
                    .Select(m => m.DropDownItems["upgradeUXSPIAndCheckTheLatestMachineTypesToolStripMenuItem"]).Single(i => i != null);
                string version = null, result = null;
                List<string> types = null, typesAfter = null;
                WhileModal(upgrade.PerformClick,
                    () => Open<FrmUpgradeUXSPI>(f =>
                    {
                        version = Find<Label>(f, "labelVersion").Text;
                        types = Types(Find<ListView>(f, "lvMachineTypes"));
                        Find<Button>(f, "btnUpgrade").PerformClick();
                    }),
                    () => (result = Ended()) != null,
                    () => Open<FrmUpgradeUXSPI>(f =>
                    {
                        version += " " + Find<Label>(f, "labelVersion").Text;
                        typesAfter = Types(Find<ListView>(f, "lvMachineTypes"));
                        Find<Button>(f, "btnOk").PerformClick();
                    }));
                Assert.Equal(Message("Msg_00377"), result);
                Assert.Equal("1.00 2.00", version);
                Assert.Equal(new[] { "7100", "7200", "7979", "8871" }, types.OrderBy(t => t));
                Assert.Equal(new[] { "7979" }, typesAfter);
                Assert.True(File.Exists(Path.Combine(install, DownloadModule.UXSPI_Old, "old.txt")));
                Assert.True(File.Exists(ConfigurationManagement.GetUXSPiCLIFullName));
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ToolKey))
                    Assert.Equal("2.00", key.GetValue("UXSPiVersion"));

                // The My Machines pane shown again lists the new supported types; checking the
                // same version again from it finds the tool the latest.
                tree.SelectedNode = tree.Nodes["Node0Home"];
                tree.SelectedNode = tree.Nodes["MyMachines"];
                Assert.Equal(new[] { "7979" }, Types(main.Find<ListView>("lvSupported")));
                WhileModal(main.Find<Button>("btnCheckLatest").PerformClick, () => (result = Ended()) != null);
                Assert.Equal(Message("Msg_00378"), result);
            }
        }

        [Fact]
        public void AFailingToolRunShowsItsMessageAndTheDialogCloses()
        {
            using (new SavedTool())
            using (MainWindow main = new MainWindow())
            {
                // The stand-in ends with 30 when the web site cannot be reached.
                Environment.SetEnvironmentVariable("UXSPI_SITE", TestEnv.NewFolder("none") + "-missing");
                TreeView tree = main.Find<TreeView>("treeViewMain");
                tree.SelectedNode = tree.Nodes["MyMachines"];
                string result = null;
                WhileModal(main.Find<Button>("btnCheckLatest").PerformClick, () => (result = Ended()) != null);
                Assert.Contains(ErrorMessage.ErrMsg[30], result);
                Assert.StartsWith(Message("Msg_00383").Split('{')[0], result);
                Assert.Equal("1.00", ConfigurationManagement.GetUXSPIVersion());
            }
        }

        #region Helpers

        private static string Message(string id)
        {
            Type helper = typeof(FrmIBMSystemUpdates).Assembly.GetType("IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper");
            object manager = helper.GetField("LanguageManager").GetValue(null);
            return (string)manager.GetType().GetMethod("GetMessage", new[] { typeof(string) }).Invoke(manager, new object[] { id });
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
        /// Null while the open check dialog still waits; once it offers OK (the run has ended),
        /// its message, and the dialog is closed with OK.
        /// </summary>
        private static string Ended()
        {
            FrmCheckLatestMachinetypes form = Application.OpenForms.OfType<FrmCheckLatestMachinetypes>().FirstOrDefault();
            if (form == null)
                return null;
            Button ok = Find<Button>(form, "btnOk");
            if (!ok.Enabled || ok.Text != Message("Common_Button_&OK"))
                return null;
            form.BeginInvoke(new Action(ok.PerformClick));
            return Find<TextBox>(form, "labelMessage").Text;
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
            Assert.True(failure == null && next == steps.Length, failure ?? "the dialog closed early");
        }

        /// <summary>
        /// The main window as the program starts it, and its exit: the persistence manager's
        /// finalizer writes the lists, and the single-instance mutex goes with the process. The
        /// lists beside the program are put back as they were.
        /// </summary>
        private sealed class MainWindow : IDisposable
        {
            private static readonly string[] Files = { "ManagedSystemList.xml", "Preference.xml" };
            private readonly string[] saved;
            public FrmIBMSystemUpdates Form;

            public MainWindow()
            {
                saved = Files.Select(f => Path.Combine(TestEnv.Bin, f)).Select(f => File.Exists(f) ? File.ReadAllText(f) : null).ToArray();
                PersistenceManager.Singleton.UpdatePersistenceData(new ManagedSystemList());
                Start();
            }

            private void Start()
            {
                Form = new FrmIBMSystemUpdates();
                Form.Show();
                Application.DoEvents();
            }

            private void Exit()
            {
                Form.Dispose();
                typeof(PersistenceManager).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(PersistenceManager.Singleton, null);
                FieldInfo mutex = typeof(FrmIBMSystemUpdates).GetField("SYSUPDATES_RUN", BindingFlags.NonPublic | BindingFlags.Static);
                ((IDisposable)mutex.GetValue(null)).Dispose();
                mutex.SetValue(null, null);
            }

            public void Restart()
            {
                Exit();
                Start();
            }

            public T Find<T>(string name) where T : Control
            {
                return UIMachinesTests.Find<T>(Form, name);
            }

            public void Dispose()
            {
                Exit();
                for (int i = 0; i < Files.Length; i++)
                    if (saved[i] == null)
                        File.Delete(Path.Combine(TestEnv.Bin, Files[i]));
                    else
                        File.WriteAllText(Path.Combine(TestEnv.Bin, Files[i]), saved[i]);
            }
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
