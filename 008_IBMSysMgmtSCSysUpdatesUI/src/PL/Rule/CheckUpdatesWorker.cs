using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SystemUpdate.SUAP.Acquisition;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule
{
    /// <summary>
    /// Checks the updates of one machine type on the IBM web site or on the WSUS server on a
    /// background thread, all of them or the listed ones; callers read a
    /// KeyValuePair&lt;bool, string&gt; from RunWorkerCompleted.
    /// </summary>
    public class CheckUpdatesWorker
    {
        private string _machineType;

        public string MachineType
        {
            get { return _machineType; }
            set { _machineType = value; }
        }

        private List<UpdateView> _updateViewList;

        /// <summary>
        /// The updates to check; null checks every update of the machine type.
        /// </summary>
        public List<UpdateView> UpdateViewList
        {
            get { return _updateViewList; }
            set { _updateViewList = value; }
        }

        private BackgroundWorker _backgroundWorker;
        public BackgroundWorker BackgroundWorker
        {
            get { return _backgroundWorker; }
        }
        private ILog log = LogManager.GetLogObject(UIConstants.LogName.CheckUpdatesWorker);

        public CheckUpdatesWorker()
        {
            _backgroundWorker = new BackgroundWorker();
        }

        /// <summary>
        /// Each call adds another DoWork handler, so it is meant to be called once per instance.
        /// </summary>
        public void CheckUpdatesFromIBMWebSite()
        {
            _backgroundWorker.DoWork += new DoWorkEventHandler(CheckUpdatesFromIBMWebSite_DoWork);
            _backgroundWorker.RunWorkerAsync();
        }

        public void CheckUpdatesFromWSUS()
        {
            _backgroundWorker.DoWork += new DoWorkEventHandler(CheckUpdatesFromWSUS_DoWork);
            _backgroundWorker.RunWorkerAsync();
        }

        private void CheckUpdatesFromIBMWebSite_DoWork(object sender, DoWorkEventArgs e)
        {
            string msg = "";
            bool ret;
            try
            {
                if (_updateViewList == null)
                {
                    log.Info("Call DownloadModule.SynRemoteUpdateByMachine with: machinetype = " + _machineType);
                    ret = DownloadModule.SynRemoteUpdateByMachine(_machineType, out msg);
                }
                else
                {
                    List<SelectedUpdatePackage> packages = new List<SelectedUpdatePackage>();
                    foreach (UpdateView view in _updateViewList)
                    {
                        // An update known only locally is asked for under its local package ID.
                        string id = string.IsNullOrEmpty(view.RemoteID) ? view.LocalID : view.RemoteID;
                        packages.Add(new SelectedUpdatePackage(view.Name, view.Arch, id, view.Packagetype, 0));
                    }
                    log.Info("Call DownloadModule.SynRemoteUpdateByNameMachineList with: count = " + packages.Count + ", machinetype = " + _machineType);
                    ret = DownloadModule.SynRemoteUpdateByNameMachineList(packages, _machineType, out msg);
                }

                if (ret)
                {
                    // The module checks on its own threads; it has ended when it is complete or
                    // its result is no longer Success.
                    while (!DownloadModule.DownloadComplete && DownloadModule.Result == DownloadResult.Success)
                    {
                        Thread.Sleep(500);
                    }
                    ret = DownloadModule.Result == DownloadResult.Success;
                    msg = DownloadModule.ErrorMsg;
                }
            }
            catch (Exception ex)
            {
                ret = false;
                msg = ex.Message;
            }
            log.Info("The return value is: " + ret + "; the out msg is: " + msg);
            e.Result = new KeyValuePair<bool, string>(ret, msg);
        }

        private void CheckUpdatesFromWSUS_DoWork(object sender, DoWorkEventArgs e)
        {
            string msg = "";
            bool ret;
            try
            {
                if (_updateViewList == null)
                {
                    log.Info("Call UpdateManagement.SynWSUSupdateByMachine with: machinetype = " + _machineType);
                    ret = UpdateManagement.SynWSUSupdateByMachine(_machineType, out msg);
                }
                else
                {
                    List<UpdateIdentity> identities = new List<UpdateIdentity>();
                    foreach (UpdateView view in _updateViewList)
                    {
                        identities.Add(ToIdentity(view));
                    }
                    log.Info("Call UpdateManagement.SynWSUSupdateByNameMachineList with: count = " + identities.Count + ", machinetype = " + _machineType);
                    ret = UpdateManagement.SynWSUSupdateByNameMachineList(identities, _machineType, out msg);
                }
            }
            catch (Exception ex)
            {
                ret = false;
                msg = ex.Message;
            }
            log.Info("The return value is: " + ret + "; the out msg is: " + msg);
            e.Result = new KeyValuePair<bool, string>(ret, msg);
        }

        /// <summary>
        /// The identity of an update view for the UpdateManagement calls.
        /// </summary>
        internal static UpdateIdentity ToIdentity(UpdateView view)
        {
            UpdateIdentity identity = new UpdateIdentity();
            identity.name = view.Name;
            identity.arch = view.Arch;
            identity.localId = view.LocalID;
            identity.remoteId = view.RemoteID;
            identity.wsusId = "";
            return identity;
        }
    }
}
