/*
 * Runs a publish of update packages on a BackgroundWorker and feeds progress back to the UI.
 * PublishUpdates sets PublishManager's static force options, attaches the work handler and starts
 * it with PublishManagerPL.AllPublishPackage. The handler starts the publish, then polls
 * PublishManager every two seconds, reporting a percentage together with a snapshot of each
 * package's info. When it finishes, it leaves a two-item result list. Callers attach their
 * ProgressChanged and RunWorkerCompleted handlers through the BackgroundWorker property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IBM.SysMgmt.SC.SysUpdates.Publish;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.PL;


namespace IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule
{
    public class PublishUpdatesWorker
    {
        private BackgroundWorker _backgroundWorker;
        private bool _expireFlag;

        public bool ExpireFlag
        {
            get { return _expireFlag; }
            set { _expireFlag = value; }
        }

        public BackgroundWorker BackgroundWorker
        {
            get { return _backgroundWorker; }
        }

        public PublishUpdatesWorker()
        {
            _backgroundWorker = new BackgroundWorker();
        }

        /// <summary>
        /// The force flags are static on PublishManager, so they stay in effect for any later
        /// publish until set again.
        /// </summary>
        public void PublishUpdates(bool bForceUndetected, bool bForceNew, bool bDownGrade)
        {
            PublishManager.ForceUndetectedInstall = bForceUndetected;
            PublishManager.ForceNewInstall = bForceNew;
            PublishManager.ForceDowngrade = bDownGrade;

            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.DoWork += new DoWorkEventHandler(PublishUpdates_DoWork);
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.RunWorkerAsync(PublishManagerPL.AllPublishPackage);
        }

        private void PublishUpdates_DoWork(object sender, DoWorkEventArgs e)
        {
            //logging
            ILog log = LogManager.GetLogObject(UIConstants.LogName.PublishUpdatesWorker);
            log.Info("Function<PublishUpdates_DoWork>: ");
            List<PublishUpdateInfo> publishUpdateArray = e.Argument as List<PublishUpdateInfo>;
            log.Info("publish updates list count is " + publishUpdateArray.Count);

            bool res = false;
            string strMsg;
            // A false return means the publish did not start. strMsg then becomes the result
            // message, and the polling loop is skipped.
            res = PublishManager.PublishUpdates(publishUpdateArray, ExpireFlag, out strMsg);

            //report publish progress
            while (!PublishManager.IsPublishCompleted() && res != false)
            {
                // Each pass builds a fresh snapshot by querying the info at each index of the
                // submitted list, so the UI gets current states in submission order.
                List<PublishUpdateInfo> tmpPublishUpdateArray = new List<PublishUpdateInfo>();
                //get publish packages
                for (int i = 0; i < publishUpdateArray.Count; i++)
                {
                    PublishUpdateInfo publishUpdateInfo = PublishManager.GetPublishUpdatesInfo(i);
                    tmpPublishUpdateArray.Add(publishUpdateInfo);
                }

                //report publish update info at progress changed event time
                if (_backgroundWorker.CancellationPending)
                {
                    // While cancellation is pending, the reported percentage is 100 whatever the
                    // finished count.
                    _backgroundWorker.ReportProgress(100, tmpPublishUpdateArray);
                }
                else
                {
                    _backgroundWorker.ReportProgress(CountUpdates(), tmpPublishUpdateArray);
                }

                System.Threading.Thread.Sleep(2000);
            }
            if (PublishManager.IsPublishCompleted())
            {
                if (res)
                {
                    log.Info("Publish completed");
                    List<PublishUpdateInfo> tmpPublishUpdateArray = new List<PublishUpdateInfo>();
                    //get publish packages
                    for (int i = 0; i < publishUpdateArray.Count; i++)
                    {
                        PublishUpdateInfo publishUpdateInfo = PublishManager.GetPublishUpdatesInfo(i);
                        tmpPublishUpdateArray.Add(publishUpdateInfo);
                        log.Info("Get Completed publish info state: index " + i + " state is " + publishUpdateInfo.State + "\n");
                    }
                    // One last report at 100 percent carries the final states, sent only when the
                    // start succeeded and the publish has completed.
                    _backgroundWorker.ReportProgress(100, tmpPublishUpdateArray);
                    System.Threading.Thread.Sleep(1000);
                }

            }

            bool bRet = false;
            string message = "";
            List<object> retList = new List<object>();

            if (!res)
            {
                bRet = res;
                message = strMsg;
            }
            else
            {
                // After a successful start, the outcome and message come from PublishManager's
                // overall state rather than from the start call.
                bRet = PublishManager.IsPublishSuccess();
                message = PublishManager.GetPublishState();
                log.Info("Check if publish successful: " + bRet);
            }
            // Result layout: index 0 holds the success bool and index 1 the message string;
            // completion handlers read them in that order.
            retList.Add(bRet);
            retList.Add(message);

            log.Info("return message is " + message);
            e.Result = retList;

        }

        /// <summary>
        /// Returns finished over total as a whole percent, truncated: 3 of 8 gives 37.5, then 37.
        /// It returns 0 when there are no updates, which avoids dividing by zero.
        /// </summary>
        private int CountUpdates()
        {
            //calculation progress percentage 
            if (PublishManager.GetPublishUpdatesCount() == 0)
            {
                return 0;
            }
            return (int)((double)PublishManager.GetFinishedUpdatesCount() / PublishManager.GetPublishUpdatesCount() * 100);
        }
    }
}
