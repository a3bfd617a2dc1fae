/*
 * Downloads the selected updates of one machine type on a background worker and shows each
 * update's state while it runs. The owner calls initBackgroundWorker first, to create a worker and
 * hook its progress and completion handlers, then Set to queue the UpdateView items and fill the
 * list, then StartDownloadUpdatesBackground. Each progress report replaces
 * SelectedUpdatePackageList and redraws every row. Completion stores the (succeeded, message) pair
 * that Get returns and raises EnableButtonInTheEnd. Cancel only requests cancellation of a busy
 * worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SystemUpdate.SUAP.Acquisition;
using IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Download wizard page: downloads the selected updates of one machine type from the IBM web
    /// site through a DownloadUpdatesWorker and shows each update's status; Cancel stops it.
    /// </summary>
    public class UCDownloadWizardProgress : UCStepupWizardBase
    {
        public delegate void EnableButtonDelegate(bool enable);
        /// <summary>
        /// Raised with true when the download has ended.
        /// </summary>
        public event EnableButtonDelegate EnableButtonInTheEnd;

        /// <summary>
        /// The packages with their last reported download status.
        /// </summary>
        public List<SelectedUpdatePackage> SelectedUpdatePackageList = new List<SelectedUpdatePackage>();

        private ListView lvDownload;
        private ProgressBar progressBar;
        private Button btnCancel;
        private List<UpdateView> selectedList;
        private string machineType;
        private DownloadUpdatesWorker worker;
        /// <summary>
        /// Starts as (false, "") and is reset to that on every start, so Get reports no success and
        /// an empty message until a completed run supplies its own pair.
        /// </summary>
        private KeyValuePair<bool, string> result = new KeyValuePair<bool, string>(false, "");

        public UCDownloadWizardProgress(List<UpdateView> list, string machinetype)
        {
            selectedList = list;
            machineType = machinetype;
            TitleName = "Download Updates";
            TitleSpecific = LanguageManager.GetMessage("Msg_00224");
            InitializeComponent();
            // The column order (name, size, state) matches the three strings that ShowStates
            // builds for each row.
            this.lvDownload.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateName"), 300);
            this.lvDownload.Columns.Add("Size (bytes)", 110);
            this.lvDownload.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_State"), 140);
            this.btnCancel.Text = LanguageManager.GetMessage("Common_Button_&Cancel");
            this.lvDownload.AccessibleName = TitleName;
            this.lvDownload.AccessibleDescription = TitleSpecific;
        }

        /// <summary>
        /// A worker runs once, so each download gets a new one.
        /// </summary>
        public void initBackgroundWorker()
        {
            // Set, StartDownloadUpdatesBackground and the Cancel handler all use this worker, so
            // this method must run before the first two.
            worker = new DownloadUpdatesWorker();
            worker.MachineType = machineType;
            worker.BackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.BackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        /// <summary>
        /// Queues the selected updates on the worker and lists them as not started.
        /// </summary>
        public void Set()
        {
            // Each view is handed to the worker, which builds its own package entries from it.
            foreach (UpdateView view in selectedList)
            {
                worker.AddSelectedUpdatePackage(view);
            }
            // The worker's list is read only after every view is queued, so the rows shown are the
            // worker's own entries, all in their initial state.
            SelectedUpdatePackageList = worker.SelectedUpdatePackageList;
            ShowStates(SelectedUpdatePackageList);
            this.progressBar.Value = 0;
        }

        public void StartDownloadUpdatesBackground()
        {
            // Clears any result from an earlier run, so a stale outcome cannot be read before this
            // run completes.
            result = new KeyValuePair<bool, string>(false, "");
            this.btnCancel.Enabled = true;
            worker.DownloadSelectedUpdatesFromIBMWebSite();
        }

        /// <summary>
        /// (succeeded, message) of the download; (false, "") until it has ended.
        /// </summary>
        public KeyValuePair<bool, string> Get()
        {
            return result;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The button is disabled first, so a second click cannot request cancellation again.
            this.btnCancel.Enabled = false;
            if (worker != null && worker.BackgroundWorker.IsBusy)
            {
                // CancelAsync only sets CancellationPending; the download stops only where the
                // worker checks that flag, and completion still arrives afterwards.
                worker.BackgroundWorker.CancelAsync();
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressBar.Value throws outside its 0..100 range, so the reported percentage is
            // clamped first: 120 becomes 100 and -5 becomes 0.
            this.progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
            // A report whose UserState is not a package list moves only the bar and leaves the
            // rows as they were.
            List<SelectedUpdatePackage> list = e.UserState as List<SelectedUpdatePackage>;
            if (list != null)
            {
                SelectedUpdatePackageList = list;
                ShowStates(list);
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On an error, or with no result, the (false, "") set at start is kept.
            if (e.Error == null && e.Result != null)
            {
                result = (KeyValuePair<bool, string>)e.Result;
            }
            this.btnCancel.Enabled = false;
            // Raised whether the run succeeded, failed or was cancelled, so the wizard can move on
            // in every case.
            if (EnableButtonInTheEnd != null)
            {
                EnableButtonInTheEnd(true);
            }
        }

        private void ShowStates(List<SelectedUpdatePackage> list)
        {
            // Every row is rebuilt on each report, and BeginUpdate/EndUpdate hold the redraw until
            // all rows are in.
            this.lvDownload.BeginUpdate();
            this.lvDownload.Items.Clear();
            foreach (SelectedUpdatePackage p in list)
            {
                this.lvDownload.Items.Add(new ListViewItem(new string[] { p.Name, p.Size.ToString(), DownloadModule.GetStatusString(p.UpdateDownloadStatus) }));
            }
            this.lvDownload.EndUpdate();
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.lvDownload = new ListView();
            this.progressBar = new ProgressBar();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lvDownload.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvDownload.FullRowSelect = true;
            this.lvDownload.Location = new Point(30, 20);
            this.lvDownload.Name = "lvDownload";
            this.lvDownload.Size = new Size(590, 245);
            this.lvDownload.TabIndex = 0;
            this.lvDownload.View = System.Windows.Forms.View.Details;
            this.progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Location = new Point(30, 280);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(480, 20);
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new Point(530, 278);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 24);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.Controls.Add(this.lvDownload);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnCancel);
            this.Name = "UCDownloadWizardProgress";
            this.Size = new Size(650, 330);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
