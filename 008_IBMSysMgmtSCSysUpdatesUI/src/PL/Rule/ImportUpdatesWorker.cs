/*
 * Imports each package through UpdateManagement.AddLocalUpdateViewPackage, passing its ID, package
 * type, display machine type and source folder. The ImportState of each entry is set on the list
 * itself before progress is reported. Fill ImportUpdateList, call ImportUpdates once, then read
 * the pairs from RunWorkerCompleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Update;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule
{
    /// <summary>
    /// Copies the selected packages of a folder into the local repository on a BackgroundWorker,
    /// one package after another. Progress carries the package list with its import states;
    /// the result is one (succeeded, text) pair per package.
    /// </summary>
    public class ImportUpdatesWorker
    {
        private BackgroundWorker _backgroundWorker;
        private List<ImportUpdateView> _importUpdateList;
        private ILog log = LogManager.GetLogObject(UIConstants.LogName.ImportUpdatesWorker);

        public BackgroundWorker BackgroundWorker
        {
            get { return _backgroundWorker; }
        }

        public List<ImportUpdateView> ImportUpdateList
        {
            get { return _importUpdateList; }
            set { _importUpdateList = value; }
        }

        public ImportUpdatesWorker()
        {
            _backgroundWorker = new BackgroundWorker();
            _importUpdateList = new List<ImportUpdateView>();
        }

        public void ImportUpdates()
        {
            // Both flags are set before RunWorkerAsync because CancelAsync and ReportProgress
            // throw InvalidOperationException on a worker that does not support them.
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.WorkerReportsProgress = true;
            // Every call adds another DoWork handler, and a second call while the worker is still
            // busy makes RunWorkerAsync throw.
            _backgroundWorker.DoWork += new DoWorkEventHandler(ImportUpdates_DoWork);
            _backgroundWorker.RunWorkerAsync();
        }

        private void ImportUpdates_DoWork(object sender, DoWorkEventArgs e)
        {
            List<KeyValuePair<bool, string>> result = new List<KeyValuePair<bool, string>>();
            log.Info("The number of updates needed to be imported is " + _importUpdateList.Count.ToString());
            for (int i = 0; i < _importUpdateList.Count; i++)
            {
                ImportUpdateView u = _importUpdateList[i];
                // After a cancel request, each remaining package is marked Aborted and counted as
                // failed with its bare ID. No progress is reported for these packages.
                if (_backgroundWorker.CancellationPending)
                {
                    u.ImportState = ImportUpdateView.ImportUpdateState.Aborted;
                    result.Add(new KeyValuePair<bool, string>(false, u.Update.ID));
                    continue;
                }
                string msg = "";
                bool ok = false;
                try
                {
                    log.Info("Call UpdateManagement.AddLocalUpdateViewPackage with: id = " + u.Update.ID + ", machinetype = " + u.DisplayMachineType + ", folder = " + u.Folder);
                    ok = UpdateManagement.AddLocalUpdateViewPackage(u.Update.ID, u.Update.Packagetype, u.DisplayMachineType, u.Folder, out msg);
                }
                catch (Exception ex)
                {
                    // A thrown exception counts as a failure, with its text as the message.
                    msg = ex.Message;
                }
                log.Info("The return value is: " + ok + ", the out msg is: " + msg);
                u.ImportState = ok ? ImportUpdateView.ImportUpdateState.Success : ImportUpdateView.ImportUpdateState.Failed;
                // The text is the bare ID on success or when no message came back, otherwise the
                // ID and the message: package P failing with message m gives "P: m".
                result.Add(new KeyValuePair<bool, string>(ok, ok || string.IsNullOrEmpty(msg) ? u.Update.ID : u.Update.ID + ": " + msg));
                // The percentage uses integer division, so 3 packages report 33, 66 and 100. An
                // empty list never enters the loop, so this never divides by zero.
                _backgroundWorker.ReportProgress((i + 1) * 100 / _importUpdateList.Count, _importUpdateList);
            }
            e.Result = result;
        }
    }
}
