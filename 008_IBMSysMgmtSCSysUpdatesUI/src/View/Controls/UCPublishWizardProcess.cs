/*
 * Publishes or expires the queued updates on a PublishUpdatesWorker and tracks them in a
 * five-column list: name, ID, version, size and state. The list is filled first through one of the
 * InitListView overloads, then InitPublishWorker creates and starts a new worker. Progress reports
 * carry PublishUpdateInfo items that are matched to rows by update ID, and each match sets the
 * row's state text and icon. Completion stores PublishResult, sets finished and raises
 * buttonControl. Abort sets the abort flag on PublishManagerPL and requests cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Publish;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;
using IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule;
using IBM.SysMgmt.SC.SysUpdates.UI.Properties;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UI.View.Controls
{
    /// <summary>
    /// Publish wizard page that publishes (or expires) the queued updates through a
    /// PublishUpdatesWorker and shows each update's publish state; Abort stops after the update
    /// being published.
    /// </summary>
    public class UCPublishWizardProcess : UCStepupWizardBase
    {
        public delegate void ButtonHandler();
        /// <summary>
        /// Raised when publishing has ended.
        /// </summary>
        public event ButtonHandler buttonControl;

        /// <summary>
        /// [bool succeeded, string message] once publishing has ended.
        /// </summary>
        public List<object> PublishResult = new List<object> { false, "" };

        private ListView lvProcess;
        private ImageList imageList;
        private ProgressBar progressBar;
        private Button btnAbort;
        private PublishManagerPL publishPL = new PublishManagerPL();
        private PublishUpdatesWorker worker;
        private bool expire;
        /// <summary>
        /// Set only by worker_RunWorkerCompleted and cleared on every start; getButtonState returns
        /// it.
        /// </summary>
        private bool finished = false;

        public UCPublishWizardProcess(bool expireFlag)
        {
            expire = expireFlag;
            TitleName = expire ? "Expiring Updates" : "Publishing Updates";
            TitleSpecific = expire ? "The updates are being expired on the WSUS server." : "The updates are being published to the WSUS server.";
            InitializeComponent();
            this.lvProcess.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateName"), 200);
            this.lvProcess.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_UpdateID"), 190);
            this.lvProcess.Columns.Add("Version", 70);
            this.lvProcess.Columns.Add("Size (bytes)", 80);
            // worker_ProgressChanged matches rows by the ID at index 1 and writes the state at
            // index 4, so these positions must not move.
            this.lvProcess.Columns.Add(LanguageManager.GetMessage("Common_ColHeader_State"), 80);
            // Rows carry the name of their UpdatePublishState as image key.
            this.imageList.Images.Add(UpdatePublishState.queued.ToString(), Resources.statusInformation);
            this.imageList.Images.Add(UpdatePublishState.publishing.ToString(), Resources.loading);
            this.imageList.Images.Add(UpdatePublishState.published.ToString(), Resources.success);
            this.imageList.Images.Add(UpdatePublishState.failed.ToString(), Resources.fail);
            this.imageList.Images.Add(UpdatePublishState.abort.ToString(), Resources.error);
            this.imageList.Images.Add(UpdatePublishState.notRequired.ToString(), Resources.information);
            this.lvProcess.AccessibleName = TitleName;
            this.lvProcess.AccessibleDescription = TitleSpecific;
        }

        /// <summary>
        /// Lists the rows of the publishing queue, as new rows of their texts (Mono does not draw
        /// the sub-items of a cloned row).
        /// </summary>
        public void InitListView()
        {
            this.lvProcess.Items.Clear();
            // Reads the static queue on PublishManagerPL, which holds the rows and image keys to
            // show.
            foreach (ListViewItem item in PublishManagerPL.AllPublishListview)
            {
                string[] texts = new string[item.SubItems.Count];
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i] = item.SubItems[i].Text;
                }
                ListViewItem row = new ListViewItem(texts);
                row.ImageKey = item.ImageKey;
                this.lvProcess.Items.Add(row);
            }
        }

        /// <summary>
        /// Lists the confirmed rows (name, version, size, ID) in this page's column order.
        /// </summary>
        public void InitListView(ListView confirmed)
        {
            this.lvProcess.Items.Clear();
            foreach (ListViewItem row in confirmed.Items)
            {
                // Confirm-page columns 0 name, 1 version, 2 size and 3 ID are reordered to this
                // page's columns: a row ("A", "1.0", "200", "X") becomes ("A", "X", "1.0", "200",
                // "queued").
                ListViewItem item = new ListViewItem(new string[] { row.SubItems[0].Text, row.SubItems[3].Text,
                    row.SubItems[1].Text, row.SubItems[2].Text, UpdatePublishState.queued.ToString() });
                item.ImageKey = UpdatePublishState.queued.ToString();
                this.lvProcess.Items.Add(item);
            }
        }

        /// <summary>
        /// Starts publishing the queue with the three force options.
        /// </summary>
        public void InitPublishWorker(bool forceUndetected, bool forceNew, bool forceDowngrade)
        {
            // Reset so a repeated run starts with an empty bar and is not reported as finished.
            finished = false;
            this.progressBar.Value = 0;
            this.btnAbort.Enabled = true;
            // A new worker is made for each run, and the handlers are attached to it before
            // PublishUpdates starts it.
            worker = new PublishUpdatesWorker();
            worker.ExpireFlag = expire;
            worker.BackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.BackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.PublishUpdates(forceUndetected, forceNew, forceDowngrade);
        }

        /// <summary>
        /// True once publishing has ended, when the wizard may go on.
        /// </summary>
        public bool getButtonState()
        {
            return finished;
        }

        private void btnAbort_Click(object sender, EventArgs e)
        {
            this.btnAbort.Enabled = false;
            // The abort flag is set even when the worker is no longer busy; CancelAsync only sets
            // CancellationPending on the worker.
            publishPL.setPublishAbort(true);
            if (worker != null && worker.BackgroundWorker.IsBusy)
            {
                worker.BackgroundWorker.CancelAsync();
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Clamped because ProgressBar.Value throws outside 0..100.
            this.progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
            List<PublishUpdateInfo> infos = e.UserState as List<PublishUpdateInfo>;
            if (infos == null)
            {
                return;
            }
            foreach (PublishUpdateInfo info in infos)
            {
                // Every info is compared against every row; all rows sharing the ID are updated,
                // and an info with no matching row, or a null info, changes nothing.
                foreach (ListViewItem item in this.lvProcess.Items)
                {
                    if (info != null && item.SubItems[1].Text == info.UpdateId)
                    {
                        item.SubItems[4].Text = info.State.ToString();
                        item.ImageKey = info.State.ToString();
                    }
                }
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // There are three cases: a list result is taken as is; an error gives [false, error
            // message]; otherwise, for example with a null result, whatever PublishResult held
            // before is kept.
            if (e.Error == null && e.Result is List<object>)
            {
                PublishResult = (List<object>)e.Result;
            }
            else if (e.Error != null)
            {
                PublishResult = new List<object> { false, e.Error.Message };
            }
            finished = true;
            this.btnAbort.Enabled = false;
            // The bar is filled at the end whatever the outcome, including an error or an abort.
            this.progressBar.Value = 100;
            if (buttonControl != null)
            {
                // Raised on success, error and abort alike, after finished is true, so the handler
                // sees getButtonState return true.
                buttonControl();
            }
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.lvProcess = new ListView();
            this.imageList = new ImageList();
            this.progressBar = new ProgressBar();
            this.btnAbort = new Button();
            this.SuspendLayout();
            this.imageList.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new Size(16, 16);
            this.lvProcess.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvProcess.FullRowSelect = true;
            this.lvProcess.Location = new Point(30, 20);
            this.lvProcess.Name = "lvProcess";
            this.lvProcess.Size = new Size(590, 245);
            this.lvProcess.SmallImageList = this.imageList;
            this.lvProcess.TabIndex = 0;
            this.lvProcess.View = System.Windows.Forms.View.Details;
            this.progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Location = new Point(30, 280);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(480, 20);
            this.btnAbort.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnAbort.Enabled = false;
            this.btnAbort.Location = new Point(530, 278);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new Size(90, 24);
            this.btnAbort.TabIndex = 1;
            this.btnAbort.Text = "&Abort";
            this.btnAbort.Click += new EventHandler(this.btnAbort_Click);
            this.Controls.Add(this.lvProcess);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnAbort);
            this.Name = "UCPublishWizardProcess";
            this.Size = new Size(650, 330);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
