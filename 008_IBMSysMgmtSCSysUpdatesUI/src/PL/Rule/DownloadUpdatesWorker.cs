/*
 * Runs a download of user-chosen updates on a BackgroundWorker, polls the shared DownloadModule,
 * and reports progress back to the UI. Callers set MachineType and add packages with
 * AddSelectedUpdatePackage, then call DownloadSelectedUpdatesFromIBMWebSite, which wires the
 * DoWork handler and starts the worker. The DoWork handler hands the list to DownloadModule. Every
 * two seconds it then reads the module's updated list and counters and passes them out through
 * ReportProgress, with the list as the user state. The outcome ends up in e.Result as a
 * KeyValuePair whose Key is success and whose Value is the message text.
 */
using System;
using System.Collections.Generic;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.Language;
using IBM.SystemUpdate.SUAP.Acquisition;
using IBM.SysMgmt.Common.Log;
using System.ComponentModel;
using System.Threading;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule
{
    public class DownloadUpdatesWorker
    {
        /// <summary>
        /// Passed to DownloadModule as the machine type for the whole batch, and not checked here.
        /// </summary>
        private string _machineType ;
        private BackgroundWorker _backgroundWorker;

        public BackgroundWorker BackgroundWorker
        {
            get { return _backgroundWorker; }
        }
        /// <summary>
        /// Starts empty in the constructor. During a download it is replaced by
        /// DownloadModule.SelectedUpdateList, so after that the getter returns the module's list
        /// rather than the one built here.
        /// </summary>
        private List<SelectedUpdatePackage> selectedUpdatePackageList;

        public List<SelectedUpdatePackage> SelectedUpdatePackageList
        {
            get { return selectedUpdatePackageList; }
        }
        public string MachineType
        {
            set { _machineType = value; }
            get { return _machineType; }
        }

        /// <summary>
        /// Skips a view whose RemoteID already matches a queued package, so adding the same update
        /// twice leaves one entry. The check is a linear scan over the list.
        /// </summary>
        public void AddSelectedUpdatePackage(UpdateView updateView)
        {
            for (int i = 0; i < selectedUpdatePackageList.Count; i++)
            {
                if (updateView.RemoteID == selectedUpdatePackageList[i].RemoteUpdateId)
                {
                    return;
                }
            }
            SelectedUpdatePackage updatePackage = new SelectedUpdatePackage();
            updatePackage.Name = updateView.Name;
            updatePackage.Arch = updateView.Arch;
            updatePackage.RemoteUpdateId = updateView.RemoteID;
            updatePackage.UpdatePackType = updateView.Packagetype;
            // Size stays at its default when the view has no RemoteUpdate. Otherwise SizeByte is
            // cast to int.
            if (updateView.RemoteUpdate != null)
            {
                updatePackage.Size = (int)updateView.RemoteUpdate.SizeByte;
            }
            selectedUpdatePackageList.Add(updatePackage);
        }

        public DownloadUpdatesWorker()
        {
            _backgroundWorker = new System.ComponentModel.BackgroundWorker();
            selectedUpdatePackageList = new List<SelectedUpdatePackage>();
        }

        public void DownloadSelectedUpdatesFromIBMWebSite()
        {
            // Cancellation and progress must be enabled before RunWorkerAsync, or CancelAsync and
            // ReportProgress on this worker throw InvalidOperationException.
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(DownloadSelectedUpdatesFromIBMWebSite_DoWork);
            _backgroundWorker.WorkerReportsProgress = true;
           _backgroundWorker.RunWorkerAsync(); 
        }
        /// <summary>
        /// Download the updates selected by the uer from IBM web site
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadSelectedUpdatesFromIBMWebSite_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            ILog logger = LogManager.GetLogObject(UIConstants.LogName.DownloadUpdatesWorker);
            try 
            
            {
                // Starts as failure with an empty message. Every later path overwrites it,
                // including the catch, which puts the exception message in Value.
                e.Result = new KeyValuePair<bool, string>(false, "");
                if (selectedUpdatePackageList != null && selectedUpdatePackageList.Count > 0)
                {
                    logger.Info("The number of updates needed to be downloaded from the IBM web site is " + selectedUpdatePackageList.Count.ToString());
                    logger.Info("Call DownloadModule.DownloadRemoteUpdateByNameMachineList with: machinetype = " + MachineType);
                    bool success = false;
                    string strResult = "";
                    string strAbort = "";
                    KeyValuePair<bool, string> kvp;
                    
                    // A false return ends the work at once with the module's out message, before
                    // any polling or progress report.
                    success = DownloadModule.DownloadRemoteUpdateByNameMachineList(selectedUpdatePackageList, this._machineType, out strResult);
                    if (!success)
                    {
                        kvp = new KeyValuePair<bool, string>(false, strResult);
                        e.Result = kvp;
                        return;
                    }
                    else
                    {
                        // Polls until the module reports completion or any result other than
                        // Success (its reset state), which covers abort and failure.
                        while (!DownloadModule.DownloadComplete && DownloadModule.Result == DownloadResult.Success)
                        {
                            // Refreshed on each pass so that progress and cancel handling act on
                            // the module's current statuses.
                            selectedUpdatePackageList = DownloadModule.SelectedUpdateList;
                            if (_backgroundWorker.CancellationPending)
                            {
                                // On cancel, packages that neither finished nor already existed
                                // are marked Aborted. Then 100 percent is reported so the UI shows
                                // the final state before the module is asked to stop.
                                for (int i = 0; i < selectedUpdatePackageList.Count; i++)
                                {
                                    if (selectedUpdatePackageList[i].UpdateDownloadStatus != UpdateStatus.Success && selectedUpdatePackageList[i].UpdateDownloadStatus != UpdateStatus.AlreadyExisted)
                                    {
                                        selectedUpdatePackageList[i].UpdateDownloadStatus = UpdateStatus.Aborted; //when doing download, some update is not downloaded, status should be download cancellation
                                    }
                                }
                                _backgroundWorker.ReportProgress(100, selectedUpdatePackageList);
                                // Cancellation is requested of the module, and the loop keeps
                                // polling until the module leaves the Success state or
                                // completes.
                                DownloadModule.AbortRequest();
                                // A non-empty strAbort later forces the outcome to failure and is
                                // put in front of the module's ErrorMsg in the result message.
                                strAbort = LanguageHelper.LanguageManager.GetMessage("Msg_00389");
                            }
                            else
                            {
                                _backgroundWorker.ReportProgress(getProgress(), selectedUpdatePackageList);
                            }
                            // The two-second poll interval is also the longest wait before a
                            // cancel request is noticed.
                            System.Threading.Thread.Sleep(2000);
                        }
                        // Open the download result view even though user clicked Cancel button
                        if (DownloadModule.DownloadComplete)
                        {
                            // After completion the final list is reported at 100 percent. If the
                            // loop ended because the module's result left Success instead, no
                            // final report is made here.
                            logger.Info("Download complete.");
                            selectedUpdatePackageList = DownloadModule.SelectedUpdateList;
                            _backgroundWorker.ReportProgress(100, selectedUpdatePackageList);
                        }
                    }

                    // A non-empty abort message or any result other than Success turns the outcome into
                    // failure, even if the download completed.
                    if ((strAbort != "") || DownloadModule.Result != DownloadResult.Success)
                    {
                        kvp = new KeyValuePair<bool, string>(false, strAbort + DownloadModule.ErrorMsg);
                        logger.Debug("The return value is: false");
                    }
                    else
                    {
                        // On success the message joins the out text from the start call with any
                        // ErrorMsg the module still holds.
                        kvp = new KeyValuePair<bool, string>(true, strResult + DownloadModule.ErrorMsg);
                        logger.Info("The return value is: true");
                    }
                    e.Result = kvp;
                    logger.Info("The out msg is: " + kvp.Value.ToString());
                }
                else
                {
                    // A null or empty list gives failure with a fixed message and never touches
                    // DownloadModule.
                    logger.Info("DownloadModule.DownloadRemoteUpdateByNameMachineList : No update selected to check");
                    e.Result = new KeyValuePair<bool, string>(false, "Invalid condition");
                    return;
                }
            }
            catch (Exception ex)
            {
                e.Result = new KeyValuePair<bool, string>(false, ex.Message);
            }
            
        }

        /// <summary>
        /// Gives the percent of downloads done using integer division, which rounds down: 3 of 8
        /// gives 300 / 8 = 37. A zero total returns 0 instead of dividing by zero.
        /// </summary>
        private int getProgress()
        {
            if ( DownloadModule.TotalDownloadNum == 0)
            {
                return 0;
            }
            return ( DownloadModule.CurrentDownloadNum * 100 / DownloadModule.TotalDownloadNum );
        }
    }
   
}
