/*
 * Deletes a set of updates from the repository for one machine type on a BackgroundWorker thread.
 * A caller sets MachineType and fills UpdateIdentityList, then calls DeleteUpdates. The worker is
 * exposed so the caller can subscribe to its completion event and read the outcome. DoWork hands
 * back a KeyValuePair<bool, string> in e.Result, holding the repository call's success flag and
 * message, or false with "Invalid condition" when nothing was selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using System.Threading;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule
{
    public class DeleteUpdatesWorker
    {
        private string _machineType;

        public string MachineType
        {
            get { return _machineType; }
            set { _machineType = value; }
        }

        private List<UpdateIdentity> _updateIdentityList;

        public List<UpdateIdentity> UpdateIdentityList
        {
            get { return _updateIdentityList; }
            set { _updateIdentityList = value; }
        }
        
        private BackgroundWorker _backgroundWorker;
        public BackgroundWorker BackgroundWorker
        {
            get { return _backgroundWorker; }
        }
        /// <summary>
        /// The logger is created once per instance and shared by every log line in DoWork.
        /// </summary>
        private ILog log = LogManager.GetLogObject(UIConstants.LogName.CheckUpdatesWorker);

        public DeleteUpdatesWorker()
        {
            _backgroundWorker = new BackgroundWorker();
            _updateIdentityList = new List<UpdateIdentity>();
        }

        /// <summary>
        /// Attaches the handler and starts the worker. Any completion handler on BackgroundWorker
        /// should be attached before this call.
        /// </summary>
        public void DeleteUpdates()
        {
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.DoWork += new DoWorkEventHandler(DeleteUpdates_DoWork);
            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it touches no UI objects. It reports back only through
        /// e.Result.
        /// </summary>
        private void DeleteUpdates_DoWork(object sender, DoWorkEventArgs e)
        {
            if (_updateIdentityList != null && _updateIdentityList.Count > 0)
            {
                log.Info("The number of updates needed to be deleted is " + _updateIdentityList.Count.ToString());
                
                // DeleteUpdatesFromRepository
                log.Info("Call UpdateManagement.DeleteUpdatesFromRepository with: machinetype = " + MachineType);
                
                log.Info("Delete update: count=" + _updateIdentityList.Count);
                // DeleteUpdatesFromRepository must assign an out parameter, so this initial text
                // is always replaced before it is logged or returned.
                string msg = "Delete finished, No message returned";
                bool returnvalue = UpdateManagement.DeleteUpdatesFromRepository(_updateIdentityList, _machineType, out msg);
                KeyValuePair<bool, string> result = new KeyValuePair<bool, string>(returnvalue, msg);

                log.Info("The return value is: " + returnvalue);
                log.Info("The out msg is: " + msg);

                e.Result = result;

                // Holds the worker for three seconds after the result is set, which delays the
                // completion event by that long.
                Thread.Sleep(3000);

            }
            else
            {
                log.Info("Call UpdateManagement.DeleteUpdatesFromRepository : No update selected to delete.");
                e.Result = new KeyValuePair<bool, string>(false, "Invalid condition");
            }
        }
    }
}
