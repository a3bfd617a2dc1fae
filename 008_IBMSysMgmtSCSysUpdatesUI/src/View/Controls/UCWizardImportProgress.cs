/*
 * Lists the updates to import and follows their import state while an ImportUpdatesWorker runs
 * them. The calls go in order: Set fills one row per update, initBackgroundWorker creates a worker
 * over that same list and hooks its progress and completion events, and
 * StartImportUpdatesBackground clears the result and starts the import. Progress events move the
 * bar and copy each update's ImportStateString into the State column, matching rows to list items
 * by index. Completion stores the worker's result, fills the bar and raises
 * EnableButtonInTheEnd(true). Get returns that result, or an empty list if the worker failed or
 * returned nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Update;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Import wizard page that imports the selected updates through an ImportUpdatesWorker and
    /// shows each update's import state.
    /// </summary>
    public class UCWizardImportProgress : UCStepupWizardBase
    {
        public delegate void EnableButtonDelegate(bool enable);
        /// <summary>
        /// Raised with true when the import has ended.
        /// </summary>
        public event EnableButtonDelegate EnableButtonInTheEnd;

        private ListView lvProgress;
        private ProgressBar progressBar;
        /// <summary>
        /// Shared with the worker as the same list object, and read again by ShowStates on every
        /// event.
        /// </summary>
        private List<ImportUpdateView> importList = new List<ImportUpdateView>();
        /// <summary>
        /// Pairs of (succeeded, update); empty until a run completes with a result.
        /// </summary>
        private List<KeyValuePair<bool, string>> result = new List<KeyValuePair<bool, string>>();
        private ImportUpdatesWorker worker;

        public UCWizardImportProgress()
        {
            TitleName = "Importing Updates";
            TitleSpecific = "The selected updates are being copied into the local repository.";
            InitializeComponent();
            this.lvProgress.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateID"), 300);
            this.lvProgress.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_MachineType"), 100);
            this.lvProgress.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_State"), 150);
            this.lvProgress.AccessibleName = TitleName;
            this.lvProgress.AccessibleDescription = TitleSpecific;
        }

        public void Set(List<ImportUpdateView> list)
        {
            importList = list;
            this.lvProgress.Items.Clear();
            foreach (ImportUpdateView u in importList)
            {
                // The three strings fill the ID, machine type and state columns added in the
                // constructor, in that order.
                ListViewItem item = new ListViewItem(new string[] { u.Update.ID, u.DisplayMachineType, u.ImportStateString });
                this.lvProgress.Items.Add(item);
            }
            // Resets the bar so a new list does not start from a previous run's percentage.
            this.progressBar.Value = 0;
        }

        /// <summary>
        /// A worker runs once, so each import gets a new one.
        /// </summary>
        public void initBackgroundWorker()
        {
            worker = new ImportUpdatesWorker();
            // The worker gets the list object itself, so ShowStates reads whatever states that
            // list holds during the run.
            worker.ImportUpdateList = importList;
            worker.BackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.BackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        public void StartImportUpdatesBackground()
        {
            // Needs initBackgroundWorker first, or worker is null and this call throws. The fresh
            // list keeps a previous run's result from being returned while this one is running.
            result = new List<KeyValuePair<bool, string>>();
            worker.ImportUpdates();
        }

        /// <summary>
        /// One (succeeded, update) pair per selected update once the import has ended.
        /// </summary>
        public List<KeyValuePair<bool, string>> Get()
        {
            return result;
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressBar.Value throws outside 0 to 100 (its default range), so the reported
            // percentage must stay in that range.
            this.progressBar.Value = e.ProgressPercentage;
            ShowStates();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An error or a null result leaves result as the empty list made at start.
            if (e.Error == null && e.Result != null)
            {
                result = (List<KeyValuePair<bool, string>>)e.Result;
            }
            // Set to 100 even after an error, so the bar always ends full.
            this.progressBar.Value = 100;
            ShowStates();
            if (EnableButtonInTheEnd != null)
            {
                EnableButtonInTheEnd(true);
            }
        }

        private void ShowStates()
        {
            // Bounded by both counts, so a list longer than the rows cannot index past them; with
            // 3 rows and 5 updates only the first 3 rows change.
            for (int i = 0; i < importList.Count && i < this.lvProgress.Items.Count; i++)
            {
                // Index 2 is the State column.
                this.lvProgress.Items[i].SubItems[2].Text = importList[i].ImportStateString;
            }
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.lvProgress = new ListView();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            this.lvProgress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvProgress.FullRowSelect = true;
            this.lvProgress.Location = new Point(30, 20);
            this.lvProgress.Name = "lvProgress";
            this.lvProgress.Size = new Size(590, 250);
            this.lvProgress.TabIndex = 0;
            this.lvProgress.View = System.Windows.Forms.View.Details;
            this.progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Location = new Point(30, 285);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(590, 20);
            this.Controls.Add(this.lvProgress);
            this.Controls.Add(this.progressBar);
            this.Name = "UCWizardImportProgress";
            this.Size = new Size(650, 330);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
