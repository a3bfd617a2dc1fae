/*
 * Drives an external command-line update tool through a run for one machine type with two phases,
 * first individual updates and then UXSP bundles, each made of a query step and a download step.
 * The public entry points reset the shared static state, validate the request and start the first
 * phase. Each step runs on its own worker thread, which launches the tool, polls a result XML file
 * into updateObjectList and finally invokes whatever handler RequestEnded holds at that moment.
 * The query-ended handlers flag and reorder the packages and start the download. The
 * download-ended handlers register the results with UpdateManagement and call the acquire step
 * again, which starts the next pending phase or sets DownloadComplete. Progress and messages are
 * published through static properties written from the worker threads, and ExtractUXSPi separately
 * unpacks a new tool package in place of the current one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Diagnostics;
using System.Xml;
using System.IO;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.Common.Log;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;


namespace IBM.SystemUpdate.SUAP.Acquisition
{
    #region DownloadModule Class
    /// <summary>
    /// Provide functions to integrate UXSPI to update component repository
    /// and provide supporting class to get download result and progress report.
    /// </summary>
    /// 
    public static class DownloadModule
    {
        /// <summary>
        /// Folder names under the installation path: ExtractUXSPi unpacks a new tool into UXSPI_New
        /// and keeps the replaced tool folder as UXSPI_Old.
        /// </summary>
        public const string UXSPI_New = "UXSPI_New";
        public const string UXSPI_Old = "UXSPI_Old";
        /// <summary>
        /// Set true when the phase chain has nothing left to run, when an abort is seen before a
        /// phase starts, or when the download folder can't be built; InitDownload resets it. A
        /// Process or Validate failure ends the chain without setting it, leaving Result at Fail
        /// instead.
        /// </summary>
        private static bool downloadComplete = false;
        /// <summary>
        /// Only InitDownload writes this field in this class, resetting it to false.
        /// </summary>
        private static bool acquireComplete = false;
        /// <summary>
        /// Most handlers append to it, so it collects the problems of every phase of a run.
        /// InitDownload empties it, and the abort path, a folder failure and a failed machine-wide
        /// query replace it.
        /// </summary>
        private static string errorMsg = "";
        private static string titleMsg = "";
        /// <summary>
        /// Pending-phase flags: a set flag means that phase still has to run. Both acquire steps
        /// test Individual before UXSP, and each ended handler clears the flag of the phase that
        /// just finished, so the chain stops once both are false.
        /// </summary>
        private static bool uxspDownType = false;
        private static bool individualDownType = false;

        #region Private Var
        /// <summary>
        /// Progress counters for readers, set by UpdateStatusChangedMethod on the download thread.
        /// In Individual runs the current value counts selections whose status has left NotStarted;
        /// in UXSP runs both equal the selection count.
        /// </summary>
        private static int currentDownloadNum = 0;
        private static int totalDownloadNum = 0;
        #endregion

        #region Public Var
        public static bool DownloadComplete
        {
            get
            {
                return downloadComplete;
            }

            set
            {
                downloadComplete = value;
            }
        }

        public static bool AcquireComplete
        {
            get
            {
                return acquireComplete;
            }

            set
            {
                acquireComplete = value;
            }
        }

        public static string ErrorMsg
        {
            get
            {
                return errorMsg;
            }

            set
            {
                errorMsg = value;
            }
        }

        public static string TitleMsg
        {
            get
            {
                return titleMsg;
            }

            set
            {
                titleMsg = value;
            }
        }

        public static int CurrentDownloadNum
        {
            get
            {
                return currentDownloadNum;
            }

            internal set
            {
                currentDownloadNum = value;
            }
        }

        public static int TotalDownloadNum
        {
            get
            {
                return totalDownloadNum ;
            }

            internal set
            {
                totalDownloadNum = value;
            }
        }

        /// <summary>
        /// Selections of the current run. The by-name flow replaces it with a reordered copy after
        /// each query. The machine-wide flow starts it as null and appends one entry per queried
        /// package in each phase, so entries of the earlier phase stay in it and are later skipped
        /// through DownloadProcessed.
        /// </summary>
        static List<SelectedUpdatePackage> selectedUpdateList;
        public static List<SelectedUpdatePackage> SelectedUpdateList
        {
            get
            {
                return selectedUpdateList;
            }
            internal set
            {
                selectedUpdateList = value;
            }
        }

         /// <summary>
         /// SEP packages found by the by-name query, kept so that the download-ended handler can
         /// register their local views after a full download. Only the by-name flow fills it.
         /// </summary>
         static List<SelectedUpdatePackage> sepList;
         internal static List<SelectedUpdatePackage> SepList
        {
            get
            {
                return sepList;
            }
            set
            {
                sepList = value;
            }
        }

        #endregion

        #region Download Update Function
        /// <summary>
        /// Downloads the full packages for the given selections without removing any remote
        /// metadata first. Returns true once the first phase has started; the outcome arrives later
        /// through the static properties.
        /// </summary>
        public static bool DownloadRemoteUpdateByNameMachineList(List<SelectedUpdatePackage> updateIdList, string machineType, out string msg)
        {
            logFile.Info("DownloadRemoteUpdateByNameMachineList");
            return GetRemoteUpdateByNameMachineList(updateIdList, machineType, false, false, out msg);
        }

        /// <summary>
        /// Fetches only metadata for the given selections, after removing each selection's existing
        /// remote entry by name, machine type and arch. Like the download variant, it returns as
        /// soon as the run is started.
        /// </summary>
        public static bool SynRemoteUpdateByNameMachineList(List<SelectedUpdatePackage> updateIdList, string machineType, out string msg)
        {
            logFile.Info("SynRemoteupdateByNameMachineList");
            return GetRemoteUpdateByNameMachineList(updateIdList, machineType, true, true, out msg);
        }

        /// <summary>
        /// Common entry for both by-name requests. It returns false without starting anything when
        /// the list is null, validation fails, or any non-UXSP selection has an SEP ID; otherwise
        /// it returns true while the work continues on worker threads.
        /// </summary>
        private static bool GetRemoteUpdateByNameMachineList(List<SelectedUpdatePackage> updatesList, string machineType, bool metaOnly, bool removeRemoteUpdate, out string msg)
        {
            logFile.Info("GetRemoteUpdateByNameMachineList");
            msg = "";
            if (updatesList == null)
            {
                logFile.Warn("GetRemoteUpdateByNameMachineList: Synchronization update list is null");
                return false;
            }
            // Both flags are cleared and then set from the selections, so only phases with at
            // least one matching selection run. An empty list sets neither flag, no phase is
            // started, and the method still returns true.
            individualDownType = false;
            uxspDownType = false;
            // InitDownload clears RequestEnded before ValidateRequest runs, so a validation
            // failure here is reported only through the return value and msg, never through an
            // ended event.
            InitDownload();

            // Must be set before validation, which rejects an empty machine type; InitDownload has
            // just reset the type to Individual, so that check is not skipped.
            MachineType = machineType;
            if (!ValidateRequest(out msg))
            {
                logFile.Warn("GetRemoteUpdateByNameMachineList: DownloadModule.ValidateRequest() retrun false.");
                return false;
            }

            if (updatesList.Count > 0)
            {
                // Classifies the selections. A UXSP selection marks the UXSP phase. Any other
                // selection is tested for an SEP ID, and one SEP makes the whole request fail with
                // a localized message, even when the loop has already set a flag.
                foreach (SelectedUpdatePackage updateID in updatesList)
                {
                    if (updateID.UpdatePackType == PackageType.UXSP)
                    {
                        uxspDownType = true;
                    }
                    else if (UpdateManagement.IsSep(updateID.RemoteUpdateId))
                    {
                        msg = LanguageManager.GetMessage("Msg_00001");
                        logFile.Warn("GetRemoteUpdateByNameMachineList: " + msg);
                        return false;
                    }
                    else
                    {
                        individualDownType = true;
                    }
                }
                // Removal runs for every selection before the first phase starts. msg is
                // overwritten by each call, so it ends up holding the last removal's message.
                foreach (SelectedUpdatePackage updateID in updatesList)
                {
                    if (removeRemoteUpdate)
                    {
                        logFile.Debug("GetRemoteUpdateByNameMachineList:UpdateManagement.RemoveRemoteUpdatePackageByNameMachine()");
                        UpdateManagement.RemoveRemoteUpdatePackageByNameMachine(updateID.Name, machineType, updateID.Arch, out msg);
                    }
                }
            }
            // Both branches start the same acquire step, which picks the phase from the flags
            // itself, Individual first.
            if (individualDownType)
            {
                logFile.Debug("GetRemoteUpdateByNameMachineList: IndividualDownType");
                AcquireUpdateListByNameMachineList(updatesList, machineType, metaOnly);
             

            }
            else if (uxspDownType) 
            {
                logFile.Debug("GetRemoteUpdateByNameMachineList: UxspDownType");
                AcquireUpdateListByNameMachineList(updatesList, machineType, metaOnly);
              
            }
            logFile.Debug("GetRemoteUpdateByNameMachineList: UxspDownType");
            return true;
        }

        /// <summary>
        /// Phase selector of the by-name chain, called by the entry point and again by the ended
        /// handlers. It picks the next pending phase, resolves its folder, stores the run
        /// parameters in the static state and starts the query thread with
        /// AcquireEndedMethodByNameMachineList as the ended handler. With no phase left it sets
        /// DownloadComplete and a final title worded for metadata or for download.
        /// </summary>
        private  static void AcquireUpdateListByNameMachineList(List<SelectedUpdatePackage> updatesList, string machineType, bool metaOnly)
        {
            string downFolder = "";
            string msg = "";

            DownloadType downType;
            string titleMsg = "";
            if (abortWholeDownload) //When driver code downloading is aborted, some packages in the list are not downloaded.
            {
                DownloadComplete = true;
                // msg is still empty at this point, so an abort leaves ErrorMsg empty.
                ErrorMsg = msg;
                return;
            }

            if (individualDownType)
            {
                downType = DownloadType.Individual;
                titleMsg = LanguageManager.GetMessage("Msg_00002");
            }
            else if (uxspDownType)
            {
                downType = DownloadType.UXSP;
                titleMsg = LanguageManager.GetMessage("Msg_00003");
            }
            else
            {
                DownloadComplete = true;
                if (metaOnly)
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00004");

                    return;
                }
                else
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00005");
                    
                    return;
                }
            }

            // If the folder can't be resolved or created, the chain ends here: DownloadComplete is
            // set and ErrorMsg is replaced by the folder message, and the other phase is not
            // tried.
            if (BuildDownloadRepositoryMachineTypePath(machineType, downType, metaOnly, out downFolder, out msg))
            {
                // The package list is replaced by an empty one, so the query thread fills it only
                // with what this phase's query reports.
                InitUpdateObjectList();

                MachineType = machineType;
                UpdateType = downType;
                FolderName = downFolder;
                MetaOnly = metaOnly;
                // The state must be complete before RequestQuery, because the worker thread reads
                // updateType, machineType, folderName and requestEnded as soon as it starts.
                SelectedUpdateList = updatesList;
                SepList = new List<SelectedUpdatePackage>();
                TitleMsg = titleMsg;
                // RequestEnded holds a single delegate, so this assignment replaces the earlier
                // handler. The query thread calls whatever it holds when the query finishes.
                RequestEnded = AcquireEndedMethodByNameMachineList;
                RequestQuery();

                string tmp = "AcquireUpdateListByNameMachineList:machineType={0}, downType={1}, metaOnly={2},downFolder={3},msg={4}";
                string str = string.Format(tmp, machineType, downType, metaOnly, downFolder, msg);
                logFile.Debug(str);
            }
            else
            {
                DownloadComplete = true;
                if (metaOnly)
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00004");
                }
                else
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00005");
                }
                ErrorMsg = msg;
                string tmp = "AcquireUpdateListByNameMachineList DownloadComplete:machineType={0}, downType={1}, metaOnly={2},downFolder={3},msg={4}";
                string str = string.Format(tmp, machineType, downType, metaOnly, downFolder, msg);
                logFile.Debug(str);
            }
            
        }

        /// <summary>
        /// Runs on the query thread when the query ends. On success it flags the queried packages
        /// to download, reorders SelectedUpdateList and starts the download thread with
        /// DownloadEndedMethodByNameMachineList as the next handler. On failure it drops the
        /// current phase: Process and Validate errors set Result to Fail and end the chain, and any
        /// other error type moves on to the next phase.
        /// </summary>
        private static void AcquireEndedMethodByNameMachineList(object sender, RequestEndedEventArgs e)
        {
            logFile.Info("AcquireEndedMethodByNameMachineList");
            if (e.Success)
            {               
                // For a UXSP phase this list also holds the packages whose ID IsSep recognizes.
                List<UpdatePackage> UpdatePackageList = GetUpdatePackageList();

                // A metadata-only run flags every queried package of the phase, whatever was
                // selected, and leaves SelectedUpdateList as it is.
                if (MetaOnly)
                {
                    foreach (UpdatePackage updatePackage in UpdatePackageList)
                    {
                        updatePackage.DownloadFlag = true;
                    }
                }
                else
                {
                    // In a full download, SEP packages are flagged and remembered in SepList, so
                    // their local views can be registered after the download even though they are
                    // not selections.
                    foreach (UpdatePackage up in UpdatePackageList)
                    {
                        if (UpdateManagement.IsSep(up.ID))
                        {
                            SelectedUpdatePackage sepTmp = new SelectedUpdatePackage();
                            sepTmp.RemoteUpdateId = up.ID;
                            up.DownloadFlag = true;
                            SepList.Add(sepTmp);
                        }
                    }

                    // The tables map a selection index to a sort key. A selection of the current
                    // phase found in the query gets its package index j; one not found gets Count
                    // + i, so it sorts after every found one. A selection of the other phase gets
                    // its own index i. Selections of any other package type go into neither table
                    // and drop out of the list.
                    Hashtable tmpInd = new Hashtable();
                    Hashtable tmpUxspi = new Hashtable();

                    // Example, Individual phase: selections [A ind, B uxsp, C ind] and queried
                    // packages [C, X, A]. A gets key 2, C gets key 0, and B gets key 1 in the UXSP
                    // table. The sorted Individual keys 0, 2 give C then A, and B follows, so the
                    // list becomes [C, A, B]. Had A not been found, its key would be 3 + 0 = 3 and
                    // it would still come after C.
                    for (int i = 0; i < SelectedUpdateList.Count; i++)
                    {
                        bool find = false;
                        int j = 0;
                        if (updateType == DownloadType.Individual)
                        {
                            if (SelectedUpdateList[i].UpdatePackType == PackageType.Individual)
                            {
                                for (j = 0; j < UpdatePackageList.Count; j++)
                                {
                                    if (UpdatePackageList[j].ID == SelectedUpdateList[i].RemoteUpdateId)
                                    {
                                        UpdatePackageList[j].DownloadFlag = true;
                                        find = true;
                                        tmpInd.Add(i, j);
                                        break;
                                    }
                                }

                                // An unmatched selection stays in the list, but its name goes into
                                // a localized not-found message appended to ErrorMsg, and no
                                // package is flagged for it.
                                if (!find)
                                {
                                    tmpInd.Add(i, UpdatePackageList.Count + i);
                                    ErrorMsg += (string.Format(LanguageManager.GetMessage("Msg_00006"), SelectedUpdateList[i].Name));
                                    logFile.Warn("The update name: " + SelectedUpdateList[i].Name + " is not found on website\r\n");
                                }
                            }
                            else if (SelectedUpdateList[i].UpdatePackType == PackageType.UXSP)
                            {
                                tmpUxspi.Add(i, i);
                            }
                            else
                            {
                                logFile.Warn("The update name: " + SelectedUpdateList[i].Name + " is not support to download\r\n");
                            }
                        }
                        else
                        {

                            if (SelectedUpdateList[i].UpdatePackType == PackageType.UXSP)
                            {
                                for (j = 0; j < UpdatePackageList.Count; j++)
                                {
                                    if (UpdatePackageList[j].ID == SelectedUpdateList[i].RemoteUpdateId)
                                    {
                                        UpdatePackageList[j].DownloadFlag = true;
                                        find = true;
                                        tmpUxspi.Add(i, j);
                                        break;
                                    }
                                }

                                if (!find)
                                {
                                    tmpUxspi.Add(i, UpdatePackageList.Count + i);
                                    ErrorMsg += (string.Format(LanguageManager.GetMessage("Msg_00006"), SelectedUpdateList[i].Name));
                                    logFile.Warn("The update name: " + SelectedUpdateList[i].Name + " is not found on website\r\n");
                                }
                            }
                            else if (SelectedUpdateList[i].UpdatePackType == PackageType.Individual)
                            {
                                tmpInd.Add(i, i);
                            }
                            else
                            {
                                logFile.Warn("The update name: " + SelectedUpdateList[i].Name + " is not support to download\r\n");
                            }
                        }
                    }

                    // Only the current phase's keys are sorted, so its selections follow the query
                    // order. The other phase's table is walked in hashtable enumeration order.
                    ArrayList tmplist = null;
                    List<SelectedUpdatePackage> ListTmp = new List<SelectedUpdatePackage>();

                    if (updateType == DownloadType.Individual)
                    {
                        tmplist = new ArrayList(tmpInd.Values);
                        tmplist.Sort();
                        // For each sort key, every selected index with that key is appended once,
                        // also when the value occurs more than once in the values list.
                        foreach (int index in tmplist)
                        {
                            foreach (int key in tmpInd.Keys)
                            {
                                int id = (int)tmpInd[key];
                                if (index == id && !ListTmp.Contains(SelectedUpdateList[key]))
                                {
                                    ListTmp.Add(SelectedUpdateList[key]);
                                }
                            }
                        }
                        tmplist = new ArrayList(tmpUxspi.Values);
                        foreach (int index in tmplist)
                        {
                            foreach (int key in tmpUxspi.Keys)
                            {
                                int id = (int)tmpUxspi[key];
                                if (index == id && !ListTmp.Contains(SelectedUpdateList[key]))
                                {
                                    ListTmp.Add(SelectedUpdateList[key]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // In a UXSP phase the individual selections still come first and the UXSP
                        // selections last. The last entry of the list is therefore a UXSP
                        // selection whenever one exists, and that last entry is what the download
                        // handler and the status handler update during a UXSP download.
                        tmplist = new ArrayList(tmpInd.Values);
                        foreach (int index in tmplist)
                        {
                            foreach (int key in tmpInd.Keys)
                            {
                                int id = (int)tmpInd[key];
                                if (index == id && !ListTmp.Contains(SelectedUpdateList[key]))
                                {
                                    ListTmp.Add(SelectedUpdateList[key]);
                                }
                            }
                        }

                        tmplist = new ArrayList(tmpUxspi.Values);
                        tmplist.Sort();
                        foreach (int index in tmplist)
                        {
                            foreach (int key in tmpUxspi.Keys)
                            {
                                int id = (int)tmpUxspi[key];
                                if (index == id && !ListTmp.Contains(SelectedUpdateList[key]))
                                {
                                    ListTmp.Add(SelectedUpdateList[key]);
                                }
                            }
                        }
                    }

                    // The new list holds the same selection objects, so status changes made
                    // through SelectedUpdateList also show through the caller's list, whose order
                    // stays unchanged.
                    SelectedUpdateList = ListTmp;
                }

                // Both handlers must be set before RequestDownload, since the download thread
                // raises status events and the ended event through the stored delegates.
                UpdateStatusChanged = UpdateStatusChangedMethodByNameMachineList;
                RequestEnded = DownloadEndedMethodByNameMachineList;
                RequestDownload();
            }
            else
            {
                // The failed phase's flag is cleared so that a later acquire call goes on to the
                // other phase.
                if (updateType == DownloadType.UXSP)
                {
                    uxspDownType = false;
                }
                else
                {
                    individualDownType = false;
                }
                if (e.Type == RequestEndedEventArgs.ErrorType.Process)
                {
                    Result = DownloadResult.Fail;
                    ErrorMsg += e.Message;
                    logFile.Error(e.Message);
                   
                    return;
                }
                else if (e.Type == RequestEndedEventArgs.ErrorType.Validate)
                {
                    Result = DownloadResult.Fail;
                    ErrorMsg += e.Message;
                    logFile.Error(e.Message);
                    
                    return;
                }
                // Any other error type continues the chain with the next pending phase, or ends it
                // when none is left.
                AcquireUpdateListByNameMachineList(SelectedUpdateList, MachineType, MetaOnly);
                logFile.Info("AcquireUpdateListByNameMachineList second time.");
            }
        }

        /// <summary>
        /// Runs on the download thread when the tool finishes. It clears the finished phase's flag
        /// and registers the fetched packages with UpdateManagement: remote views for metadata-only
        /// runs, local views otherwise. It adds a message for each selection of this phase it
        /// couldn't match, then calls the acquire step to run the next phase. Process and Validate
        /// failures return early and end the chain.
        /// </summary>
        private static void DownloadEndedMethodByNameMachineList(object sender, RequestEndedEventArgs e)
        {
            string msg = "";
            logFile.Info("DownloadEndedMethodByNameMachineList.");
            //Advise:
            //Modify the bool flag to let another part can check it. 
            if (updateType == DownloadType.UXSP)
            {
                uxspDownType = false;
            }
            else
            {
                individualDownType = false;
            }

            if (e.Success)
            {
                if (MetaOnly)
                {
                    // Metadata-only: the views read from the phase folder are narrowed to those
                    // whose RemoteID belongs to a package reported as Success or AlreadyExisted,
                    // and then matched to the selections by Name and Arch.
                    List<UpdateView> updateViewList = UpdateManagement.CheckUpdatesViewFromRemoteFolderByMachineType(FolderName, MachineType);
                    if (updateViewList != null && updateViewList.Count > 0)
                    {
                        List<UpdatePackage> packages = GetDownloadedPackageList();
                        List<UpdateView> viewList = new List<UpdateView>();

                        foreach (UpdateView UV in updateViewList)
                        {
                            foreach (UpdatePackage up in packages)
                            {
                                if (UV.RemoteID == up.ID)
                                {
                                    viewList.Add(UV);
                                }
                            }
                        }

                        for (int i = 0; i < SelectedUpdateList.Count; i++)
                        {
                            if (!SelectedUpdateList[i].DownloadProcessed) //as consider the package in SelectedUpdateList duplicate, so add this judgment.
                            {
                                // DownloadProcessed carries across phases. A selection handled in
                                // the Individual phase is skipped in the UXSP phase, and a
                                // selection of the other phase that matches nothing is left
                                // unprocessed so that its own phase can still handle it.
                                bool Flag = false;
                                foreach (UpdateView UV in viewList)
                                {
                                    if (UV.Name == SelectedUpdateList[i].Name && UV.Arch == SelectedUpdateList[i].Arch)
                                    {
                                        Flag = true;

                                        if (!UpdateManagement.AddRemoteUpdateViewPackage(UV.RemoteUpdate.ID, UV.Packagetype, MachineType, FolderName, out msg))
                                        {
                                            ErrorMsg += msg + "\r\n";
                                        }

                                        SelectedUpdateList[i].DownloadProcessed = true;
                                       
                                        break;
                                    }
                                }
                                if (!Flag) //Some IDs in UpdatePackageList maybe not found
                                {
                                    // Only a selection of the phase that just ran gets the
                                    // not-found message and is marked processed; a selection of
                                    // the other phase waits for its own phase.
                                    if ((SelectedUpdateList[i].UpdatePackType == PackageType.Individual && updateType == DownloadType.Individual) || (SelectedUpdateList[i].UpdatePackType == PackageType.UXSP && updateType == DownloadType.UXSP))
                                    {
                                        if (updateType == DownloadType.UXSP)
                                        {
                                            ErrorMsg +=" "+ (string.Format(LanguageManager.GetMessage("Msg_00007"), SelectedUpdateList[i].Name));
                                        }
                                        else
                                        {
                                            ErrorMsg += (string.Format(LanguageManager.GetMessage("Msg_00008"), SelectedUpdateList[i].Name));
                                        }

                                        logFile.Warn("The update name: " + SelectedUpdateList[i].Name + " is not found on website is not found on website or the update payload file is not supported.\r\n");
                                        SelectedUpdateList[i].DownloadProcessed = true;                                        
                                    }
                                }                                
                            }
                        }
                    }
                    else
                    {
                        ErrorMsg += (LanguageManager.GetMessage("Msg_00009"));
                        logFile.Warn("DownloadEndedMethodByNameMachineList() " + ErrorMsg);                        
                    }
                }
                else
                {
                    if ( updateType == DownloadType.UXSP)
                    {
                        // Aggregate status of a UXSP download: the first Aborted or Error package
                        // in updateObjectList decides it, otherwise it is Success, and it stays
                        // NotStarted when the list is empty. Example: statuses [Success, Error,
                        // Aborted] give Error, because the loop stops at the first failure it
                        // meets.
                        UpdateStatus updateStatus = UpdateStatus.NotStarted;

                        foreach (UpdatePackage up in UpdateObjectList)
                        {
                            if (up.Status == UpdateStatus.Aborted)
                            {
                                updateStatus = UpdateStatus.Aborted;
                                break;
                            }

                            if (up.Status == UpdateStatus.Error)
                            {
                                updateStatus = UpdateStatus.Error;
                                break;
                            }

                            updateStatus = UpdateStatus.Success;                            
                        }

                        // The status goes to the last selection, which the reordering keeps as a
                        // UXSP entry; this needs at least one selection in the list.
                        SelectedUpdateList[SelectedUpdateList.Count - 1].UpdateDownloadStatus = updateStatus;
                    }
                    // Full download: a view read from the phase folder is kept only when its
                    // LocalID equals the ID of a package GetDownloadedPackageList returns. A
                    // returned package with no view adds a localized message naming its ID.
                    List<UpdateView> updateViewList = UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(FolderName, MachineType);
                    if (updateViewList != null && updateViewList.Count > 0)
                    {
                        // For UXSP this list is empty as soon as any package in updateObjectList
                        // has a status other than Success or AlreadyExisted, so a single failure
                        // leaves every UXSP selection unmatched.
                        List<UpdatePackage> packages = GetDownloadedPackageList();
                        List<UpdateView> viewList = new List<UpdateView>();

                        foreach (UpdatePackage up in packages)
                        {
                            bool Flag = false;
                            foreach (UpdateView UV in updateViewList)
                            {
                                if (UV.LocalID == up.ID)
                                {
                                    viewList.Add(UV);
                                    Flag = true;
                                    break;
                                }
                            }
                            if (!Flag)
                            {
                                ErrorMsg += (string.Format(LanguageManager.GetMessage("Msg_00010"), up.ID));
                            }
                        }


                        // SEP views are registered first, one for each SepList entry whose ID
                        // equals a kept view's LocalID. SepList entries are not part of
                        // SelectedUpdateList, so they get no DownloadProcessed mark.
                        for (int i= 0; i<SepList.Count; i++)
                        {
                            foreach (UpdateView UV in viewList)
                            {
                                if (UV.LocalID == SepList[i].RemoteUpdateId)
                                {                                	
                                    if ( !UpdateManagement.AddLocalUpdateViewPackage(UV.LocalID, UV.Packagetype, MachineType, FolderName, out msg))
                                    {
                                    	ErrorMsg +=msg+"\r\n";
                                        logFile.Warn(msg);
                                    }                                  
                                    break;
                                }
                            }                            
                        }

                        for (int i = 0; i < SelectedUpdateList.Count; i++)
                        {
                            if (!SelectedUpdateList[i].DownloadProcessed) //as consider the package in SelectedUpdateList duplicate, so add this judgment.
                            {
                                bool Flag = false;
                                foreach (UpdateView UV in viewList)
                                {
                                    // Matching compares the selection's RemoteUpdateId with the
                                    // view's LocalID; unlike the metadata-only path, name and arch
                                    // are not compared.
                                    if (UV.LocalID == SelectedUpdateList[i].RemoteUpdateId)
                                    {   
                                        Flag = true;
                                        if (!UpdateManagement.AddLocalUpdateViewPackage(UV.LocalID, UV.Packagetype, MachineType, FolderName, out msg))
                                        {
                                            ErrorMsg += msg + "\r\n";
                                            logFile.Warn(msg);
                                        }

                                        SelectedUpdateList[i].DownloadProcessed = true;
                                        
                                        break;
                                    }
                                }
                                if (!Flag) //Some IDs in UpdatePackageList maybe not found
                                {
                                    if ((SelectedUpdateList[i].UpdatePackType == PackageType.Individual && updateType == DownloadType.Individual) || (SelectedUpdateList[i].UpdatePackType == PackageType.UXSP && updateType == DownloadType.UXSP))
                                    {
                                        if (updateType == DownloadType.UXSP)
                                        {
                                            ErrorMsg += " " + (string.Format(LanguageManager.GetMessage("Msg_00007"), SelectedUpdateList[i].Name));
                                        }
                                        else
                                        {
                                            ErrorMsg += (string.Format(LanguageManager.GetMessage("Msg_00008"), SelectedUpdateList[i].Name));
                                        }

                                        logFile.Warn("The update name: " + SelectedUpdateList[i].Name + " is not found on website or the update payload file is not supported.\r\n");
                                        SelectedUpdateList[i].DownloadProcessed = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no local views at all, one phase-specific message is added and no
                        // selection is marked processed.
                        if (updateType == DownloadType.UXSP)
                        {
                            ErrorMsg += (LanguageManager.GetMessage("Msg_00011"));
                        }
                        else
                        {
                            ErrorMsg += (LanguageManager.GetMessage("Msg_00012"));
                        }
                        logFile.Warn(ErrorMsg);
                    }
                }
                

                
            }
            else //Process failed.
            {
                if (e.Type == RequestEndedEventArgs.ErrorType.Process)
                {
                    Result = DownloadResult.Fail;
                    ErrorMsg += e.Message;
                    logFile.Error(e.Message);
                    return;
                }
                else if (e.Type == RequestEndedEventArgs.ErrorType.Validate)
                {
                    Result = DownloadResult.Fail;
                    ErrorMsg += e.Message;
                    logFile.Error(e.Message);
                    return;
                }
            }
  
            // Reached after a success or after a failure of another error type. It starts the next
            // pending phase or, with both flags cleared, sets DownloadComplete.
            AcquireUpdateListByNameMachineList(SelectedUpdateList, MachineType, MetaOnly);
        }

        /// <summary>
        /// Passes the event straight to the shared status handler; each flow installs its own
        /// wrapper as UpdateStatusChanged.
        /// </summary>
        static void UpdateStatusChangedMethodByNameMachineList(object sender, UpdateStatusChangedEventArgs e)
        {

            UpdateStatusChangedMethod(sender, e);
        }

        #endregion

        #region Synchronize Update Function


        /// <summary>
        /// Downloads every package available for the machine type, Individual phase first and then
        /// UXSP. Existing remote metadata for the machine is removed first, in this mode as well as
        /// in the metadata mode.
        /// </summary>
        public static bool DownloadRemoteUpdateByMachine(string machineType, out string msg)
        {
            logFile.Info("DownloadRemoteUpdateByMachine");
            return GetRemoteUpdateByMachine(machineType, false, out msg);
        }

        /// <summary>
        /// Metadata-only variant of the machine-wide run. Both variants return false only when
        /// validation fails, and true once the first phase has started.
        /// </summary>
        public static bool SynRemoteUpdateByMachine(string machineType, out string msg)
        {
            logFile.Info("SynRemoteupdateByMachine");
            return GetRemoteUpdateByMachine(machineType,true, out msg);
        }


        /// <summary>
        /// Both phase flags are set, so the chain runs the Individual phase and then the UXSP phase
        /// unless an abort or a Process or Validate error stops it.
        /// </summary>
        private static bool GetRemoteUpdateByMachine(string machineType, bool metaOnly, out string msg)
        {
            logFile.Info("GetRemoteUpdateByMachine");
            msg = "";
            individualDownType = true;
            uxspDownType = true;
            InitDownload();

            MachineType = machineType;
            if (!ValidateRequest(out msg))
            {
                return false;
            }

            //remove remote metadata first
            UpdateManagement.RemoveRemoteUpdatePackageByMachine(machineType, out msg);           
            // All four branches make the same call with a null list; the acquire step chooses the
            // phase itself.
            if (individualDownType)
            {
                if (metaOnly)
                {
                    AcquireUpdateListByMachine(null, machineType, metaOnly);
                }
                else
                {
                    AcquireUpdateListByMachine(null, machineType, metaOnly);
                }
            }
            else if (uxspDownType)
            {
                if (metaOnly)
                {
                    AcquireUpdateListByMachine(null, machineType, metaOnly);
                }
                else
                {
                    AcquireUpdateListByMachine(null, machineType, metaOnly);
                }
            }
            return true;
        }

        /// <summary>
        /// Phase selector of the machine-wide chain. It works like its by-name counterpart but
        /// passes on the accumulated selection list it receives and leaves SepList alone. A failed
        /// folder build ends the chain with DownloadComplete set and ErrorMsg replaced.
        /// </summary>
        private static void AcquireUpdateListByMachine(List<SelectedUpdatePackage> updatesList,string machineType, bool metaOnly)
        {
            string downFolder = "";
            string msg = "";

            DownloadType downType;
            string titleMsg = "";
            if (abortWholeDownload) //When driver code downloading is aborted, some packages in the list are not downloaded.
            {
                DownloadComplete = true;
                ErrorMsg = msg;
                logFile.Info("Abort downloading at AcquireUpdateListByMachine.");
                return;
            }

            if (individualDownType)
            {
                downType = DownloadType.Individual;
                titleMsg = LanguageManager.GetMessage("Msg_00013");
            }
            else if (uxspDownType)
            {
                downType = DownloadType.UXSP;
                titleMsg = LanguageManager.GetMessage("Msg_00014");
            }
            else
            {
                DownloadComplete = true;
                if (metaOnly)
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00004");

                    return;
                }
                else
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00005");
                    return;
                }
            }

            if (BuildDownloadRepositoryMachineTypePath(machineType, downType, metaOnly, out downFolder, out msg))
            {
                InitUpdateObjectList();

                MachineType = machineType;
                UpdateType = downType;
                FolderName = downFolder;
                MetaOnly = metaOnly;
                TitleMsg = titleMsg;
                // On the first call this is null and the query-ended handler creates the list.
                // Later calls pass the list built so far, so entries accumulate across both
                // phases.
                SelectedUpdateList = updatesList;
                RequestEnded = AcquireEndedMethodByMachine;
                RequestQuery();
            }
            else
            {
                DownloadComplete = true;
                if (metaOnly)
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00004");
                }
                else
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00005");
                }
                ErrorMsg = msg;
            }
        }

        /// <summary>
        /// Query-ended handler of the machine-wide run. On success every queried package of the
        /// phase is flagged; one whose own UpdateType differs from the phase, such as an SEP entry,
        /// is flagged but gets no selection. On failure the phase is dropped, and ErrorMsg is
        /// replaced rather than appended with the tool message plus a phase-specific localized
        /// note.
        /// </summary>
        private static void AcquireEndedMethodByMachine(object sender, RequestEndedEventArgs e)
        {
            logFile.Info("AcquireEndedMethodByMachine");
            if (e.Success)
            {
                // SelectedUpdateList is null on the first pass and is built here. Every queried
                // package of the current type becomes a selection.
                if (SelectedUpdateList == null)
                {
                    SelectedUpdateList = new List<SelectedUpdatePackage>();
                }
                List<UpdatePackage> UpdatePackageList = GetUpdatePackageList();

                foreach (UpdatePackage updatePackage in UpdatePackageList)
                {
                    updatePackage.DownloadFlag = true;
                    SelectedUpdatePackage newpTmp = new SelectedUpdatePackage();
                    newpTmp.RemoteUpdateId = updatePackage.ID;
                    if (UpdateType == DownloadType.Individual && updatePackage.UpdateType == DownloadType.Individual)
                    {
                        newpTmp.UpdatePackType = PackageType.Individual;
                        SelectedUpdateList.Add(newpTmp);
                    }
                    else if (UpdateType == DownloadType.UXSP && updatePackage.UpdateType == DownloadType.UXSP)
                    {
                        newpTmp.UpdatePackType = PackageType.UXSP;
                        SelectedUpdateList.Add(newpTmp);
                    }
                }

                UpdateStatusChanged = UpdateStatusChangedMethodByMachine;
                RequestEnded = DownloadEndedMethodByMachine;
                // Only in the Individual phase do the flags choose the IDs on the tool's command
                // line; the UXSP download asks the tool for the whole machine type.
                RequestDownload();
            }
            else //acquire metadata failed.
            {
                //error
                string addStr = ""; 
                if (updateType == DownloadType.UXSP)
                {
                    uxspDownType = false;
                    addStr = " " + LanguageManager.GetMessage("Msg_00062");
                }
                else
                {
                    individualDownType = false;
                    addStr = " " + LanguageManager.GetMessage("Msg_00063");
                }

                if (e.Type == RequestEndedEventArgs.ErrorType.Process)
                {
                    Result = DownloadResult.Fail;
                    ErrorMsg = e.Message + addStr;
                    logFile.Error(e.Message);
                    return;
                }
                else if (e.Type == RequestEndedEventArgs.ErrorType.Validate)
                {
                    Result = DownloadResult.Fail;
                    ErrorMsg = e.Message + addStr;
                    logFile.Error(e.Message);
                    return;
                }
                // Other error types move on to the next phase with the selections collected so
                // far.
                AcquireUpdateListByMachine(SelectedUpdateList, MachineType, MetaOnly);
            }
        }

        /// <summary>
        /// Download-ended handler of the machine-wide run, with the same outline as the by-name
        /// one. Selections are matched only by ID, and a selection that matches nothing is marked
        /// processed whatever its package type.
        /// </summary>
        private static void DownloadEndedMethodByMachine(object sender, RequestEndedEventArgs e)
        {
            string msg = "";
            logFile.Info("DownloadEndedMethodByMachine");
            //Advise:
            //Modify the bool flag to let another part can check it. 
            if (updateType == DownloadType.UXSP)
            {
                uxspDownType = false;
            }
            else
            {
                individualDownType = false;
            }

            if (e.Success)
            {
                if (MetaOnly)
                {
                    // Metadata-only: every view read from the phase folder takes part, matched by
                    // RemoteID against the selection's RemoteUpdateId.
                    List<UpdateView> updateViewList = UpdateManagement.CheckUpdatesViewFromRemoteFolderByMachineType(FolderName, MachineType);
                    if (updateViewList != null && updateViewList.Count > 0)
                    {
                        List<UpdatePackage> temppackages = GetDownloadedPackageList();
                        List<UpdateView> viewList = new List<UpdateView>();
                        
                        //final verions, the updateViewList is returned
                        //no necessary to do check the updatepackage list
                        viewList = updateViewList; 
                        
                        for (int i = 0; i < SelectedUpdateList.Count; i++)
                        {
                            if (!SelectedUpdateList[i].DownloadProcessed) //as consider the package in SelectedUpdateList duplicate, so add this judgment.
                            {
                                bool Flag = false;
                                foreach (UpdateView UV in viewList)
                                {
                                    if (UV.RemoteID == SelectedUpdateList[i].RemoteUpdateId)
                                    {
                                        Flag = true;
                                        if (!UpdateManagement.AddRemoteUpdateViewPackage(UV.RemoteUpdate.ID, UV.Packagetype, MachineType, FolderName, out msg))
                                        {
                                            ErrorMsg += msg + "\r\n";
                                            logFile.Warn(msg);
                                        }
                                        SelectedUpdateList[i].DownloadProcessed = true;
                                        
                                        break;
                                    }
                                }
                                if (!Flag) //Some IDs in UpdatePackageList maybe not found
                                {
                                    ErrorMsg += (string.Format(LanguageManager.GetMessage("Msg_00015"), SelectedUpdateList[i].RemoteUpdateId));
                                    logFile.Warn("Fail to download update's metadata: " + SelectedUpdateList[i].RemoteUpdateId + " from website\r\n");
                                    SelectedUpdateList[i].DownloadProcessed = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ErrorMsg += (LanguageManager.GetMessage("Msg_00009"));
                        logFile.Warn(ErrorMsg);
                        
                    }
                }
                else
                {
                    // Full download: views are narrowed by downloaded packages as in the by-name
                    // flow, with the same all-or-nothing rule for UXSP; no SEP views are
                    // registered here.
                    List<UpdateView> updateViewList = UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(FolderName, MachineType);
                    if (updateViewList != null && updateViewList.Count > 0)
                    {
                        List<UpdatePackage> packages = GetDownloadedPackageList();
                        List<UpdateView> viewList = new List<UpdateView>();

                        foreach (UpdatePackage up in packages)
                        {
                            bool Flag = false;
                            foreach (UpdateView UV in updateViewList)
                            {
                                if (UV.LocalID == up.ID)
                                {
                                    viewList.Add(UV);
                                    Flag = true;
                                    break;
                                }
                            }
                            if (!Flag)
                            {
                                ErrorMsg += (string.Format(LanguageManager.GetMessage("Msg_00010"), up.ID));
                            }
                        }

                        for (int i = 0; i < SelectedUpdateList.Count; i++)
                        {
                            if (!SelectedUpdateList[i].DownloadProcessed) //as consider the package in SelectedUpdateList duplicate, so add this judgment.
                            {
                                bool Flag = false;
                                foreach (UpdateView UV in viewList)
                                {
                                    if (UV.LocalID == SelectedUpdateList[i].RemoteUpdateId)
                                    {
                                        Flag = true;
                                        if (!UpdateManagement.AddLocalUpdateViewPackage(UV.LocalID, UV.Packagetype, MachineType, FolderName, out msg))
                                        {
                                            ErrorMsg += msg + "\r\n";
                                        }

                                        SelectedUpdateList[i].DownloadProcessed = true;

                                        break;
                                    }
                                }
                                if (!Flag) //Some IDs in UpdatePackageList maybe not found
                                {
                                    if (updateType == DownloadType.UXSP)
                                    {
                                        ErrorMsg += " " + (string.Format(LanguageManager.GetMessage("Msg_00007"), SelectedUpdateList[i].Name));
                                    }
                                    else
                                    {
                                        ErrorMsg += (string.Format(LanguageManager.GetMessage("Msg_00008"), SelectedUpdateList[i].Name));
                                    }

                                    logFile.Warn("Fail to download update: " + SelectedUpdateList[i].RemoteUpdateId + " from website\r\n");
                                    SelectedUpdateList[i].DownloadProcessed = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (updateType == DownloadType.UXSP)
                        {
                            ErrorMsg += (LanguageManager.GetMessage("Msg_00011"));
                        }
                        else
                        {
                            ErrorMsg += (LanguageManager.GetMessage("Msg_00012"));
                        }
                        logFile.Warn("Fail to download updates from IBM website\r\n");
                    }
                }
            }
            else //Process failed.
            {
                if (e.Type == RequestEndedEventArgs.ErrorType.Process)
                {
                    Result = DownloadResult.Fail;
                    ErrorMsg += e.Message;
                    logFile.Error(e.Message);
                    return;
                }
                else if (e.Type == RequestEndedEventArgs.ErrorType.Validate)
                {
                    Result = DownloadResult.Fail;
                    ErrorMsg += e.Message;
                    logFile.Error(e.Message);
                    return;
                }
            }

            // Starts the next pending phase, or ends the chain when both flags are cleared.
            AcquireUpdateListByMachine(SelectedUpdateList,MachineType, MetaOnly);
        }

        static void UpdateStatusChangedMethodByMachine(object sender, UpdateStatusChangedEventArgs e)
        {

            UpdateStatusChangedMethod(sender, e);
        }
        #endregion
        /// <summary>
        /// Shared progress handler, called on the download thread whenever a known package changes
        /// status, and once by DownloadHandler after a failed exit. For full downloads it updates
        /// the matching selection's status, the counters and TitleMsg; for metadata-only runs it
        /// only sets a phase title. TitleMsg is compared with formatted localized text, so the
        /// title moves on only while it still names the package that changed.
        /// </summary>
        static void UpdateStatusChangedMethod(object sender, UpdateStatusChangedEventArgs e)
        {
            UpdatePackage changedPackage = e.ChangedUpdatePackage;

            if (!MetaOnly)
            {
                if (updateType == DownloadType.Individual)
                {
                    // This local counter hides the field, and the property is set from it after
                    // the loop. Example: selection statuses [Success, Acquiring, NotStarted] give
                    // CurrentDownloadNum 2.
                    int currentDownloadNum = 0;
                    bool bTitle = false;
                    for (int i = 0; i < SelectedUpdateList.Count; i++)
                    {
                        // Every selection with that ID receives the status, so duplicate
                        // selections stay in step; bTitle records whether the package is a
                        // selection at all.
                        if (SelectedUpdateList[i].RemoteUpdateId == changedPackage.ID)
                        {
                            SelectedUpdateList[i].UpdateDownloadStatus = changedPackage.Status;
                            bTitle = true;
                        }

                        if (selectedUpdateList[i].UpdateDownloadStatus != UpdateStatus.NotStarted)
                        {
                            currentDownloadNum++;
                        }

                    }
                    CurrentDownloadNum = currentDownloadNum;
                    // An acquiring selection gets a title naming its ID. An acquiring package
                    // outside the selections gets an SEP title when IsSep says so, and a generic
                    // title otherwise.
                    if (changedPackage.Status == UpdateStatus.Acquiring)
                    {
                        if (bTitle)
                        {
                            TitleMsg = string.Format(LanguageManager.GetMessage("Msg_00016"), changedPackage.ID); 
                        }
                        else
                        {
                            //first determine whether it is SEP.
                                if ( UpdateManagement.IsSep(changedPackage.ID))
                                {
                                    TitleMsg = string.Format(LanguageManager.GetMessage("Msg_00017"), changedPackage.ID);
                                }
                                else
                                {
                                    TitleMsg = LanguageManager.GetMessage("Msg_00018");
                                }

                        }
                    }
                    else
                    {
                        // Any other status changes the title only if it is still the acquiring
                        // title of this same package, so the title of another package in progress
                        // is kept. A non-selection that isn't the titled SEP sets the generic
                        // title again.
                        if (bTitle)
                        {
                            if (TitleMsg.Contains(string.Format(LanguageManager.GetMessage("Msg_00016"), changedPackage.ID)))
                            {
                                TitleMsg = LanguageManager.GetMessage("Msg_00019");
                            }
                        }
                        else
                        { 
                            if (TitleMsg.Contains(string.Format(LanguageManager.GetMessage("Msg_00017"), changedPackage.ID)))
                            {
                                TitleMsg = LanguageManager.GetMessage("Msg_00020");
                            }
                            else
                            {
                                TitleMsg = LanguageManager.GetMessage("Msg_00018");
                            }
                            
                        }

                    }
                }
                else if (updateType == DownloadType.UXSP)
                {
                    // UXSP downloads report progress per bundle, not per selection. The title
                    // follows the package being fetched, and the last selection, the UXSP entry
                    // the reordering placed last, is shown as Acquiring while the tool runs.
                    if (changedPackage.Status == UpdateStatus.Acquiring)
                    {
                        if (UpdateManagement.IsSep(changedPackage.ID))
                        {
                            TitleMsg = LanguageManager.GetMessage("Msg_00021");
                        }
                        else
                        {
                            TitleMsg = string.Format(LanguageManager.GetMessage("Msg_00022"), changedPackage.ID);
                        }

                    }
                    else
                    {
                        if (UpdateManagement.IsSep(changedPackage.ID))
                        {
                            TitleMsg = LanguageManager.GetMessage("Msg_00021");
                        }
                        else if (TitleMsg.Contains(string.Format(LanguageManager.GetMessage("Msg_00022"), changedPackage.ID))) //for osimages this condition works. 
                        {
                            TitleMsg = LanguageManager.GetMessage("Msg_00023");
                        }
                    }
                    // CurrentDownloadNum becomes the selection count and indexes the last entry,
                    // so this branch also needs at least one selection. The final status of that
                    // entry is set by the download-ended handler.
                    CurrentDownloadNum = SelectedUpdateList.Count;
                    if (e.Current == 1 && changedPackage.Status == UpdateStatus.Acquiring)
                    {
                        SelectedUpdateList[CurrentDownloadNum - 1].UpdateDownloadStatus = UpdateStatus.Acquiring;
                    }
                    else if (GetCurrentUxspiProcess(ConfigurationManagement.GetUXSPiCLIFileName) != null)
                    {
                        SelectedUpdateList[CurrentDownloadNum - 1].UpdateDownloadStatus = UpdateStatus.Acquiring;
                    }                  
                }
                // In Individual runs TotalDownloadNum is the full selection count, which in the
                // by-name flow includes the selections of the other phase.
                TotalDownloadNum = SelectedUpdateList.Count;
            }
            else
            {
                // Metadata-only: only a phase title is set; selection statuses and counters are
                // left untouched.
                if (updateType == DownloadType.Individual)
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00024");
                }
                else if (updateType == DownloadType.UXSP)
                {
                    TitleMsg = LanguageManager.GetMessage("Msg_00025");
                }
            }
        }
        #region Common Function
        

        /// <summary>
        /// BuildDownload path machineType folder. Create one if it doesn't exist
        /// </summary>
        /// <param name="downFolder"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool BuildDownloadRepositoryMachineTypePath(string machine, DownloadType downloadType, bool metadata, out string downFolder, out string msg)
        {
            // Resolves the phase folder through UpdateManagement and adds a SynTemp subfolder for
            // metadata-only runs, so metadata lands apart from the full packages of the same type.
            // A missing folder is created. If creation throws, the error is logged and the result
            // turns false, which ends the chain in the caller.
            bool ret = true;
            downFolder = "";
            msg = "";
            if (metadata)
            {
                if (downloadType == DownloadType.Individual)
                {
                    ret = UpdateManagement.BuildUpdateRepositoryMachineTypePath(machine, PackageType.Individual, out downFolder, out msg);
                    if (ret)
                    {
                        downFolder = downFolder + "\\SynTemp";
                    }
                }
                else if (downloadType == DownloadType.UXSP)
                {
                    ret = UpdateManagement.BuildUpdateRepositoryMachineTypePath(machine, PackageType.UXSP, out downFolder, out msg);
                    if (ret)
                    {
                        downFolder = downFolder + "\\SynTemp";
                    }
                }

            }
            else
            {   
                if (downloadType == DownloadType.Individual)
                {
                    ret = UpdateManagement.BuildUpdateRepositoryMachineTypePath(machine, PackageType.Individual, out downFolder, out msg);
                }
                else if (downloadType == DownloadType.UXSP)
                {
                    ret = UpdateManagement.BuildUpdateRepositoryMachineTypePath(machine, PackageType.UXSP, out downFolder, out msg);
                }
            }
            if (!ret)
            {
                logFile.Info(msg);
            }
            else if (!Directory.Exists(downFolder))
            {
                logFile.Info("The full Directory: " + downFolder + " does not existed, create it.");
                try
                {
                    Directory.CreateDirectory(downFolder);
                    logFile.Info("success to create the download folder: " + downFolder);
                }  
                catch (System.Exception ex)
                {
                    logFile.Info("Fail to create the download folder: " + downFolder + ", exception: " + ex.Message);
                    ret = false;
                }
            }
            return ret;
        }

        #endregion
        #region Public Var
        /// <summary>
        /// Run parameters of the current phase. The acquire steps set them before a thread starts,
        /// and the worker threads and handlers read them, mostly through the backing fields.
        /// </summary>
        public static DownloadType UpdateType
        {
            get
            {
                return updateType;
            }

            set
            {
                updateType = value;
            }
        }

        public static bool MetaOnly
        {
            get
            {
                return metaOnly;
            }

            set
            {
                metaOnly = value;
            }
        }

        public static string MachineType
        {
            get
            {
                return machineType;
            }

            set
            {
                machineType = value;
            }
        }

        public static string FolderName
        {
            get
            {
                return folderName;
            }

            set
            {
                folderName = value;
            }
        }

        /// <summary>
        /// Read-only access to the package list that RefreshUpdateList fills. InitUpdateObjectList
        /// and InitDownload replace the list object, so a reference taken earlier keeps pointing at
        /// the old list.
        /// </summary>
        public static List<UpdatePackage> UpdateObjectList
        {
            get
            {
                return updateObjectList;
            }
        }

        /// <summary>
        /// A plain delegate property rather than an event, so every assignment replaces the
        /// handler. The worker threads call it with a null sender.
        /// </summary>
        public static EventHandler<RequestEndedEventArgs> RequestEnded
        {
            get
            {
                return requestEnded;
            }

            set
            {
                requestEnded = value;
            }
        }

        public static EventHandler<UpdateStatusChangedEventArgs> UpdateStatusChanged
        {
            get
            {
                return updateStatusChanged;
            }

            set
            {
                updateStatusChanged = value;
            }
        }

        /// <summary>
        /// InitDownload sets it to Success. Handlers set it to Fail on Process or Validate errors,
        /// and AbortRequest sets it to Aborted or Success.
        /// </summary>
        public static DownloadResult Result
        {
            get
            {
                return result;
            }

            set
            {
                result = value;
            }
        }
        #endregion

        #region Private Var

        /// <summary>
        /// Backing fields of the run parameters; InitDownload restores these same initial values.
        /// </summary>
        private static DownloadType updateType = DownloadType.Individual;
        private static bool metaOnly = false;
        private static string machineType = "";
        private static string folderName = "";
        private static List<UpdatePackage> updateObjectList = new List<UpdatePackage>();

        private static EventHandler<RequestEndedEventArgs> requestEnded = null;
        #endregion
/// <summary>
/// used to update download status to update database.
/// </summary>
        private static  EventHandler<UpdateStatusChangedEventArgs> updateStatusChanged = null;
        /// <summary>
        /// Log object of the acquisition category; InitDownload fetches it again for each run.
        /// </summary>
        private static ILog logFile = LogManager.GetLogObject("Acquisition");
        private static DownloadResult result = DownloadResult.Success;
        /// <summary>
        /// Set by AbortRequest and checked by both acquire steps, so after an abort no further
        /// phase starts; only InitDownload clears it.
        /// </summary>
        private static bool abortWholeDownload=false;

        #region Method
        //intional
        public static void InitDownload()
        {
            // Resets the per-run state at the start of each public request: handlers, result,
            // completion flags, messages, counters and the abort flag. TitleMsg,
            // SelectedUpdateList, SepList and the two phase flags are not reset here; the entry
            // points set the flags themselves around this call.
            updateType = DownloadType.Individual;
            metaOnly = false;
            machineType = "";
            folderName = "";
            updateObjectList = new List<UpdatePackage>();
            requestEnded = null;
            updateStatusChanged = null;

            logFile = LogManager.GetLogObject("Acquisition");
            result = DownloadResult.Success;
            downloadComplete = false;
            acquireComplete = false;
            errorMsg = "";
            currentDownloadNum = 0;
            totalDownloadNum = 0;
            abortWholeDownload = false;
        }

        public static void InitUpdateObjectList()
        {
            // Replaces the list rather than clearing it, so a reference held elsewhere keeps the
            // previous phase's packages.
            updateObjectList = new List<UpdatePackage>();
        }

        /// <summary>
        /// query update with parameter defined by public parameter
        /// </summary>
        public static void RequestQuery()
        {
            // The query runs on a new foreground thread, so the caller returns at once, and
            // RequestEnded is later invoked on that thread.
            Thread thr = new Thread(new ThreadStart(QueryHandler));
            thr.Start();
        }

        /// <summary>
        /// download update packages by public parameter
        /// </summary>
        public static void RequestDownload()
        {
            Thread thr = new Thread(new ThreadStart(DownloadHandler));
            thr.Start();
        }

        /// <summary>
        /// abort request
        /// </summary>
        public static void AbortRequest()
        {
            // Looks up the running tool by its configured file name. The abort flag is set even
            // when no process is found, which keeps the next phase from starting. A running
            // process is killed, Result becomes Aborted and the first package still Acquiring is
            // marked Aborted; the worker's polling loop then ends because the process is gone.
            Process UXSPiProcess = GetCurrentUxspiProcess(ConfigurationManagement.GetUXSPiCLIFileName);
            abortWholeDownload = true;
            string msg = "";
            if (UXSPiProcess != null)
            {
                if (!UXSPiProcess.HasExited)
                {                   
                    UXSPiProcess.Kill();
                    result = DownloadResult.Aborted;
                    foreach (UpdatePackage package in updateObjectList)
                    {
                        if (package.Status == UpdateStatus.Acquiring)
                        {
                            package.Status = UpdateStatus.Aborted;
                            msg = "Request was canceled.";
                            logFile.Write(msg, LogLevel.Error);
                            break;
                        }
                    }
                }
                else
                {
                    // The process found had already exited, so Result is set to Success.
                    result = DownloadResult.Success;
                }

            }
            
        }

        /// <summary>
        /// return the Package list based on downlaodType
        /// UXSP: packages with DownloadType of UXSP + package downloaded by SEP
        /// Individual: packages with DownloadType of Individual
        /// </summary>
        /// <returns></returns>
        public static List<UpdatePackage> GetUpdatePackageList()
        {
            return GetUpdatePackageList(updateType);
        }

        /// <summary>
        ///After query completed, Package list Generated.
        ///based on Type parameter passed by the parameter
        /// UXSP - returned all UXSP pakcage as well as SEP
        /// Indiivdual - retured all  Individual pakcages
        /// </summary>
        /// <param name="Type"></param>
        /// <returns></returns>
        public static List<UpdatePackage> GetUpdatePackageList(DownloadType Type)
        {
            // Filters updateObjectList by type. For UXSP, packages whose ID IsSep recognizes are
            // added as well, whatever their own UpdateType.
            List<UpdatePackage> UpdatePackageList = new List<UpdatePackage>();
            foreach (UpdatePackage updatePackage in updateObjectList)
            {
                if (updatePackage.UpdateType == Type)
                {
                    UpdatePackageList.Add(updatePackage);
                }
                if (Type == DownloadType.UXSP)
                {
                    if (UpdateManagement.IsSep(updatePackage.ID))
                    {
                        UpdatePackageList.Add(updatePackage);
                    }
                }

            }
            return UpdatePackageList;
        }

        public static List<UpdatePackage> GetSelectedPackageList()
        {
            // Returns the packages flagged by the query-ended handlers; the Individual download
            // builds its ID list from the same flags.
            List<UpdatePackage> UpdatePackageList = new List<UpdatePackage>();
            foreach (UpdatePackage updatePackage in updateObjectList)
            {
                if (updatePackage.DownloadFlag)
                {
                    UpdatePackageList.Add(updatePackage);
                }
            }
            return UpdatePackageList;
        }

        public static List<UpdatePackage> GetDownloadedPackageList()
        {
            // Lists what counts as fetched for the current phase. Individual runs return every
            // package with status Success or AlreadyExisted, and metadata-only UXSP runs return
            // only those of UXSP type. A full UXSP download is all or nothing: every package in
            // updateObjectList must have one of those statuses, or the result is empty. Example:
            // [Success, AlreadyExisted] returns the UXSP and SEP packages, while [Success, Error]
            // returns none. Other types return an empty list.
            List<UpdatePackage> UpdatePackageList = new List<UpdatePackage>();
            if (updateType == DownloadType.UXSP)
            {
                if (metaOnly)
                {
                    foreach (UpdatePackage updatePackage in updateObjectList)
                    {
                        if (updatePackage.UpdateType == DownloadType.UXSP)
                        {                       
                            if (updatePackage.Status == UpdateStatus.AlreadyExisted
                             || updatePackage.Status == UpdateStatus.Success)
                            {
                                UpdatePackageList.Add(updatePackage);
                            }
                        }                     
                    }
                }
                else
                {
                    foreach (UpdatePackage updatePackage in updateObjectList)
                    {
                        if (updatePackage.Status !=UpdateStatus.AlreadyExisted && updatePackage.Status != UpdateStatus.Success)
                        {
                           
                            return UpdatePackageList;
                        }
                    }

                    UpdatePackageList=GetUpdatePackageList();
                }
            }
            else if (updateType == DownloadType.Individual)
            {
                foreach (UpdatePackage updatePackage in updateObjectList)
                {
                    if (updatePackage.Status == UpdateStatus.AlreadyExisted
                     || updatePackage.Status == UpdateStatus.Success)
                    {
                        UpdatePackageList.Add(updatePackage);
                    }
                }
            }      
            return UpdatePackageList;
        }

        public static List<string> GetDownloadedPackageIDList()
        {
            // IDs of GetDownloadedPackageList, in the same order.
            List<string> IDList = new List<string>();
            List<UpdatePackage> UpdatePackageList = GetDownloadedPackageList();

            foreach (UpdatePackage up in UpdatePackageList)
            {
                IDList.Add(up.ID);
            }
            return IDList;
        }

        public static int GetTotalSize()
        {
            // Sums the sizes of every package in updateObjectList as int, in whatever unit the
            // result file's SIZE field uses.
            int totalSize = 0;
            foreach (UpdatePackage updatePackage in updateObjectList)
            {
                totalSize += updatePackage.Size;
            }
            return totalSize;
        }

        public static int GetUXSPTotalSize()
        {
            // The same sum, leaving out packages whose ID IsSep recognizes.
            int totalSize = 0;
            foreach (UpdatePackage updatePackage in updateObjectList)
            {
                if (!UpdateManagement.IsSep(updatePackage.ID))
                {
                    totalSize += updatePackage.Size;
                }
            }
            return totalSize;
        }

        public static int GetSelectedSize()
        {
            // The same sum over flagged packages only.
            int totalSize = 0;
            foreach (UpdatePackage updatePackage in updateObjectList)
            {
                if (updatePackage.DownloadFlag)
                {
                    totalSize += updatePackage.Size;
                }
            }
            return totalSize;
        }

        public static UpdatePackage GetUpdatePackageByUpdateId(string updateId)
        {
            // Linear search that returns the first package with exactly this ID, or null;
            // RefreshUpdateList uses it to tell new packages from known ones.
            foreach (UpdatePackage updatePackage in updateObjectList)
            {
                if (updatePackage.ID == updateId)
                {
                    return updatePackage;
                }
            }
            return null;
        }

        public static string GetStatusString(UpdateStatus status)
        {
            // Inverse of ParseStatus for five statuses; Error and every other status give Unknown.
            string value = "";
            switch (status)
            {
                case UpdateStatus.RemotelyAvailable:
                    value = "Remotely available";
                    break;
                case UpdateStatus.NotStarted:
                    value = "Not Started";
                    break;
                case UpdateStatus.Acquiring:
                    value = "Acquiring";
                    break;
                case UpdateStatus.AlreadyExisted:
                    value = "Already Downloaded";
                    break;
                case UpdateStatus.Success:
                    value = "Done";
                    break;
                default:
                    value = "Unknown";
                    break;
            }
            return value;
        }

        /// <summary>
        /// extract new uxspi package with "UXSPI_New" folder.
        /// </summary>
        /// <param name="uxspiFileNew"></param>
        /// <returns></returns>
        public static bool ExtractUXSPi(string uxspiFileNew)
        {
            // Installs a new tool package from the installation folder. It runs the package with
            // --extract into UXSPI_New and waits for it, then keeps the current UXSPI folder as
            // UXSPI_Old and moves the extracted folder into its place. It returns false when the
            // package file is missing, the extractor exits with a nonzero code, the final move
            // fails or anything throws. A failed backup move is only written to the console.
            Process UXSPiProcess = null;
            string extractFolder = "";
            try
            {
                extractFolder = Path.Combine(ConfigurationManagement.GetInstallationPath(),DownloadModule.UXSPI_New);
                try
                {
                    if (Directory.Exists(extractFolder))
                    {
                        // Any earlier extraction is removed, and failures are ignored. An extract
                        // folder left in place would make the later move fail.
                        Directory.Delete(extractFolder, true);
                    }
                }
                catch { }
               
                // uxspiFileNew is taken relative to the installation path; a rooted value would be
                // used as it is, since Path.Combine drops the first part.
                string uxspiFullFileNew = Path.Combine(ConfigurationManagement.GetInstallationPath(), uxspiFileNew);
                if (!File.Exists(uxspiFullFileNew))
                {
                    return false;
                }

                ProcessStartInfo startInfo = new ProcessStartInfo(uxspiFullFileNew);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.Arguments = " --extract \"" + extractFolder+"\"";
               

                UXSPiProcess = Process.Start(startInfo);

                // Waits while any process whose name contains uxspi is running, not only the one
                // started here. WaitForExit then makes ExitCode readable.
                do
                {
                    Thread.Sleep(100);
                }
                while (GetCurrentUxspiProcess("uxspi") != null);

                UXSPiProcess.WaitForExit();
                if (UXSPiProcess.ExitCode != 0)
                {
                    return false;
                }

                //delete old uxspi folder
                string uxspiFolder = Path.Combine(ConfigurationManagement.GetInstallationPath(), "UXSPI");
                string oldUxspiFolder = Path.Combine(ConfigurationManagement.GetInstallationPath(), UXSPI_Old);
                if (Directory.Exists(uxspiFolder))
                {
                    try
                    {
                        if (Directory.Exists(oldUxspiFolder))
                        {
                            Directory.Delete(oldUxspiFolder, true);
                        }
                    }
                    catch { }
                    try
                    {
                        // The current tool folder is kept as the old copy before the new one takes
                        // its place. If that move fails, the move of the new folder below also
                        // fails and the method returns false.
                        Directory.Move(uxspiFolder, oldUxspiFolder);
                    }
                    catch (IOException error)
                    {
                        Console.WriteLine(error.GetType().ToString());
                    }
                }

                //Move new uxspi folder
                try
                {
                    // When no extract folder exists, nothing is moved and the method returns true.
                    if (Directory.Exists(extractFolder))
                    {
                        Directory.Move(extractFolder, uxspiFolder);
                    }
                }
                catch
                {
                    return false;
                }
                

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public static Process GetCurrentUxspiProcess(string uxspi)
        {
            // Returns the first running process whose lower-cased name contains the given name
            // without its extension, or null. Only the process name is lower-cased, so the
            // argument must already be lower case to match, and any other process whose name
            // contains the text also matches. Example: uxspi.exe becomes uxspi and matches a
            // process named UXSPI.
            uxspi = Path.GetFileNameWithoutExtension(uxspi);
            Process[] processList = Process.GetProcesses();
            foreach (Process theProcess in processList)
            {
                string processName;
                try
                {
                    processName = theProcess.ProcessName;
                }
                catch (InvalidOperationException)
                {
                    // Under Mono the name is read only now, so a process that has ended since the
                    // list was taken has none.
                    continue;
                }
                if (processName.ToLower().Contains(uxspi))
                {
                    logFile.Info("UXSPI.exe is running");
                    return theProcess;
                }
            }
            return null;
        }

        /// <summary>
        /// This method is used to validate the parmater 
        /// and the token file 
        /// </summary>
        /// <returns></returns>
        public static bool ValidateRequest(out string msg)
        {
            // Checks that a run can start: the tool file exists, a machine type is set unless the
            // type is UXSPI, and no tool process is running. Each failing check overwrites
            // message, so msg and the log show only the last failure. On failure the stored
            // RequestEnded handler, if any, receives a Validate error; when every check passes, an
            // empty message is logged at Info level.
            bool ret = true;
            string message = "";

            LogLevel level = LogLevel.Info;

            // RefreshUpdateList builds the same result file path on the system drive.
            string systemInstallDrive = Environment.GetEnvironmentVariable("SystemDrive") + Path.DirectorySeparatorChar;
            string supportPath = Path.Combine(systemInstallDrive, "IBM_Support");
            string tokenFile = Path.Combine(supportPath, "ac_result.xml");
            string uxspiFile = ConfigurationManagement.GetUXSPiCLIFullName;
            //remove the exist token file
            if (File.Exists(tokenFile))
            {
                // The previous run's result file is deleted first, so RefreshUpdateList finds
                // nothing to read until the tool writes a new one.
                File.Delete(tokenFile);
            }

            //check uxspi.exe
            if (!File.Exists(uxspiFile))
            {
                message = string.Format(LanguageManager.GetMessage("Msg_00026"), uxspiFile);
                level = LogLevel.Error;
                ret = false;
            }

            // The machine type check is skipped only for UXSPI runs, whose command line carries no
            // machine type.
            if (string.IsNullOrEmpty(machineType) && DownloadType.UXSPI != updateType)
            {
                message = LanguageManager.GetMessage("Msg_00027");
                level = LogLevel.Error;
                ret = false;
            }

            //check uxspi whether already running.
            Process UXSPiProcess = GetCurrentUxspiProcess("uxspi");
            if (UXSPiProcess != null)
            {
                message = LanguageManager.GetMessage("Msg_00028");
                level = LogLevel.Error;
                ret = false;
            }

            // The handler is called synchronously on the current thread, before the method
            // returns.
            if (requestEnded != null && !ret)
            {
                RequestEndedEventArgs args = new RequestEndedEventArgs(message, RequestEndedEventArgs.ErrorType.Validate, RequestEndedEventArgs.ErrorLevel.Error);
                requestEnded(null, args);
            }
            msg = message;
            logFile.Write(message, level);
           
            return ret;
        }

        /// <summary>
        /// This method is used to validate the parmater 
        /// and the token file 
        /// </summary>
        /// <returns></returns>
        private static bool ValidateRequest()
        {
            // The same checks, called by the worker threads while a phase handler is stored in
            // RequestEnded. A failure there reaches that handler as a Validate error, which sets
            // Result to Fail and ends the chain.
            bool ret = true;
            string message = "";

            LogLevel level = LogLevel.Info;

            string systemInstallDrive = Environment.GetEnvironmentVariable("SystemDrive") + Path.DirectorySeparatorChar;
            string supportPath = Path.Combine(systemInstallDrive, "IBM_Support");
            string tokenFile = Path.Combine(supportPath, "ac_result.xml");
            string uxspiFile = ConfigurationManagement.GetUXSPiCLIFullName;
            //remove the exist token file
            if (File.Exists(tokenFile))
            {
                File.Delete(tokenFile);
            }

            //check uxspi.exe
            if (!File.Exists(uxspiFile))
            {
                message = string.Format(LanguageManager.GetMessage("Msg_00026"), uxspiFile);
                level = LogLevel.Error;
                ret = false;
            }

            if (string.IsNullOrEmpty(machineType) && DownloadType.UXSPI != updateType)
            {
                message = LanguageManager.GetMessage("Msg_00027");
                level = LogLevel.Error;
                ret = false;
            }

            //check uxspi whether already running.
            Process UXSPiProcess = GetCurrentUxspiProcess("uxspi");
            if (UXSPiProcess != null)
            {
                message = LanguageManager.GetMessage("Msg_00028");
                level = LogLevel.Error;
                ret = false;
            }

            if (requestEnded != null && !ret)
            {
                RequestEndedEventArgs args = new RequestEndedEventArgs(message, RequestEndedEventArgs.ErrorType.Validate, RequestEndedEventArgs.ErrorLevel.Error);
                requestEnded(null, args);
            }


            logFile.Write(message, level);

            return ret;
        }

        /// <summary>
        /// Quote a value as one command line argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Follows the usual Windows argument parsing rules: backslashes before a quote are
            // doubled and the quote is escaped, and trailing backslashes are doubled because the
            // closing quote follows them. Null gives an empty quoted argument. Example: a"b
            // becomes "a\"b" and x\ becomes "x\\".
            string escaped = Regex.Replace(value ?? "", @"(\\*)""", "$1$1\\\"");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        private static string GetUxspiProxyParameters()
        {
            // Builds the proxy part of the tool's command line from the configuration. The default
            // is --no-proxy, and only connectivity choice 3 gives proxy options. An empty host or
            // a port of zero or less logs an error and keeps --no-proxy. With authentication on,
            // an empty user name returns the address and port without credentials. User and
            // password are quoted, and the logged copy masks the password.
            string Parameters = " --no-proxy";
            string PramsLog = "";//parameter which is used in log

            int inetChoosed = ConfigurationManagement.GetnetConnectivityChoose();
            if (inetChoosed == 3)//proxy cfg
            {
                string Host = ConfigurationManagement.GetnetConnectivityHostName();
                int Port = ConfigurationManagement.GetnetConnectivityHostPort();
                if (String.IsNullOrEmpty(Host) || (Port <= 0))
                {
                    logFile.Error("Proxy host or port is invalid, host:" + Host + ", port:" + Port);
                    return Parameters;
                }

                Parameters = " --proxy-address=" + Host + " --proxy-port=" + Port;
                PramsLog = Parameters;
                bool auth = ConfigurationManagement.GetnetConnectivityAuth();
                if (auth)
                {
                    //set user name and password
                    string User = ConfigurationManagement.GetnetConnectivityAuthUserName();
                    string Pwd = ConfigurationManagement.GetnetConnectivityAuthUserPwd();
                    if (String.IsNullOrEmpty(User))
                    {
                        logFile.Error("Proxy username is invalid, host:" + Host + ", port:" + Port + ",username=" + User);
                        return Parameters;
                    }
                    Parameters += " --proxy-user=" + QuoteArgument(User);
                    PramsLog = Parameters;
                   

                    if (!String.IsNullOrEmpty(Pwd))
                    {
                        Parameters += " --proxy-password=" + QuoteArgument(Pwd);
                        PramsLog += " --proxy-password=\"*****\"";
                    }
                }
            }            

            logFile.Info("UXSPI proxy parameter:"+PramsLog);

            return Parameters;
        }

        /// <summary>
        /// Thread to query uxsp package on web with Arguments setted before request;
        /// </summary>
        private static void QueryHandler()
        {
            // Query thread. It validates again, then starts the tool with the phase's query
            // arguments and refreshes updateObjectList from the result file every two seconds,
            // without status events, until no tool process is found. After two more seconds and a
            // final refresh, a nonzero exit code becomes a localized message, taken from
            // ErrorMessage.ErrMsg when the code is listed there, and is sent as a Process error;
            // otherwise the success event is sent. An exception is also reported as a Process
            // error.
            Process UXSPiProcess = null;
            LogLevel Level = LogLevel.Info;
            try
            {
                string uxspiFile = ConfigurationManagement.GetUXSPiCLIFullName;
                if (!ValidateRequest())
                {
                    return;
                }

                ProcessStartInfo startInfo = new ProcessStartInfo(uxspiFile);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                if (updateType == DownloadType.Individual)
                {
                    startInfo.Arguments = " acquire -u --xml --latest -o windows --report -m " + QuoteArgument(machineType);
                }
                else if (updateType == DownloadType.UXSP)
                {
                    startInfo.Arguments = " acquire -u --xml --report -o windows -m " + QuoteArgument(machineType);
                }

                logFile.Info("UXSPI.exe Query Arguments: " + startInfo.Arguments);
                // Proxy options are added after the arguments are logged, so that log line holds
                // no proxy credentials.
                startInfo.Arguments += GetUxspiProxyParameters();
                UXSPiProcess = Process.Start(startInfo);
                // The loop ends when no process with the configured tool name is found, not when
                // the started process exits; the file is then read once more after the tool has
                // gone.
                do
                {
                    RefreshUpdateList(false);
                    Thread.Sleep(2000);
                }
                while (GetCurrentUxspiProcess(ConfigurationManagement.GetUXSPiCLIFileName) != null);

                logFile.Debug("UXSPI process is completed.");
                Thread.Sleep(2000);
                RefreshUpdateList(false);
           
                //get error message if uxspi.exe is interrupted
                if (UXSPiProcess.ExitCode != 0)
                {
                    string value = "";
                    Level = LogLevel.Error;
                    if (ErrorMessage.ErrMsg.ContainsKey(UXSPiProcess.ExitCode))
                    {
                        value = string.Format(LanguageManager.GetMessage("Msg_00029"), ErrorMessage.ErrMsg[UXSPiProcess.ExitCode]);
                    }
                    else
                    {
                        value = string.Format(LanguageManager.GetMessage("Msg_00030"), UXSPiProcess.ExitCode.ToString());
                    }
                    if (requestEnded != null)
                    {
                        RequestEndedEventArgs args = new RequestEndedEventArgs(value, RequestEndedEventArgs.ErrorType.Process, RequestEndedEventArgs.ErrorLevel.Error);
                        requestEnded(null, args);
                    }
                    logFile.Write(value, Level);
                    return;
                }

                if (requestEnded != null)
                {
                    RequestEndedEventArgs args = new RequestEndedEventArgs(LanguageManager.GetMessage("Msg_00031"));
                    requestEnded(null, args);
                }
                logFile.Info("Query finished successfully!");
            }
            catch (Exception ex)
            {
                if (requestEnded != null)
                {
                    RequestEndedEventArgs args = new RequestEndedEventArgs(ex.ToString(),RequestEndedEventArgs.ErrorType.Process, RequestEndedEventArgs.ErrorLevel.Error);
                    requestEnded(null, args);
                }

                Level = LogLevel.Error;
                logFile.Write(ex.Message, Level);
            }
        }

        /// <summary>
        /// Thread to download uxsp package on web with Arguments setted before request
        /// </summary>
        private static void DownloadHandler()
        {
            // Download thread with the same outline as QueryHandler, except that each refresh
            // raises status events and each sleep comes before its refresh. The arguments depend
            // on the phase: Individual lists the flagged package IDs joined by commas, UXSP names
            // the machine type and UXSPI checks for a new tool. Each writes into folderName,
            // adding --meta-only for metadata runs.
            Process UXSPiProcess = null;
            LogLevel Level = LogLevel.Info;
            try
            {
                string uxspiFile = ConfigurationManagement.GetUXSPiCLIFullName;
                if (!ValidateRequest())
                {
                    return;
                }


                ProcessStartInfo startInfo = new ProcessStartInfo(uxspiFile);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                if (updateType == DownloadType.Individual)
                {

                    string ids = "";

                    foreach (UpdatePackage up in updateObjectList)
                    {
                        logFile.Info("u.DownloadFlag: " + up.DownloadFlag.ToString());
                        if (up.DownloadFlag)
                        {
                            if (!string.IsNullOrEmpty(ids))
                            {
                                ids += ",";
                            }
                            ids += up.ID;
                        }
                    }
                    // With no flagged package the tool is not started, and the Process error sent
                    // instead ends the chain in the ended handler.
                    if (string.IsNullOrEmpty(ids))
                    {
                        if (requestEnded != null)
                        {
                            RequestEndedEventArgs args = new RequestEndedEventArgs(LanguageManager.GetMessage("Msg_00032"), RequestEndedEventArgs.ErrorType.Process, RequestEndedEventArgs.ErrorLevel.Error);
                            requestEnded(null, args);
                        }
                        logFile.Write(LanguageManager.GetMessage("Msg_00032"), Level);
                        return;
                    }

                   
                    startInfo.Arguments = " acquire -u " + ((metaOnly) ? "--meta-only" : "") + " --xml -o windows -l \"" + folderName + "\" -i " + ids;                    
                }
                else if (updateType == DownloadType.UXSP)
                {

                    // For UXSP the flags select nothing on the command line; the tool fetches by
                    // machine type.
                    startInfo.Arguments = " acquire -u " + ((metaOnly) ? "--meta-only" : "") + " --xml -o windows -l \"" + folderName + "\" -m " + QuoteArgument(machineType);

                }
                else if (updateType == DownloadType.UXSPI)
                {
                    startInfo.Arguments = " acquire -u " + ((metaOnly) ? "--meta-only" : "") + " --xml --check-update -l \"" + folderName + "\"";
                }

                logFile.Info("UXSPI.exe Download Arguments: "+startInfo.Arguments);
                startInfo.Arguments += GetUxspiProxyParameters();
                UXSPiProcess = Process.Start(startInfo);
                do
                {
                    Thread.Sleep(2000);
                    RefreshUpdateList(true);
                }
                while (GetCurrentUxspiProcess(ConfigurationManagement.GetUXSPiCLIFileName) != null);

                logFile.Debug("UXSPI process is completed.");
                Thread.Sleep(2000);
                RefreshUpdateList(true);

                //get error message if uxspi.exe is interrupted
                if (UXSPiProcess.ExitCode != 0)
                {
                    string value = "";
                    Level = LogLevel.Error;
                    if (ErrorMessage.ErrMsg.ContainsKey(UXSPiProcess.ExitCode))
                    {
                        value = string.Format(LanguageManager.GetMessage("Msg_00029"), ErrorMessage.ErrMsg[UXSPiProcess.ExitCode]);
                    }
                    else
                    {
                        value = LanguageManager.GetMessage("Msg_00033");
                    }

                    // After a failed exit, the first selection still Acquiring is marked Aborted,
                    // and a status event carries a new UpdatePackage holding only that ID and
                    // status, so the status handler sees it before the ended event arrives.
                    if (selectedUpdateList != null)
                    {
                        foreach (SelectedUpdatePackage up in selectedUpdateList)
                        {
                            if (up.UpdateDownloadStatus == UpdateStatus.Acquiring)
                            {
                                up.UpdateDownloadStatus = UpdateStatus.Aborted;
                                if (updateStatusChanged != null)
                                {
                                    UpdatePackage upp = new UpdatePackage();
                                    upp.ID = up.RemoteUpdateId;
                                    upp.Status = up.UpdateDownloadStatus;
                                   UpdateStatusChangedEventArgs args = new UpdateStatusChangedEventArgs(upp, 0, 0);
                                    updateStatusChanged(null, args);
                                }
                                break;
                            }
                        }
                    }

                    if (requestEnded != null)
                    {
                        RequestEndedEventArgs args = new RequestEndedEventArgs(value, RequestEndedEventArgs.ErrorType.Process, RequestEndedEventArgs.ErrorLevel.Error);
                        requestEnded(null, args);
                    }
                    logFile.Write(value, Level);
                    return;
                }

                if (requestEnded != null)
                {
                    RequestEndedEventArgs args = new RequestEndedEventArgs(LanguageManager.GetMessage("Msg_00031"));
                    requestEnded(null, args);
                }
            }
            catch (Exception ex)
            {
                if (requestEnded != null)
                {
                    RequestEndedEventArgs args = new RequestEndedEventArgs(ex.ToString(), RequestEndedEventArgs.ErrorType.Process, RequestEndedEventArgs.ErrorLevel.Error);
                    requestEnded(null, args);
                }
                Level = LogLevel.Error;
                logFile.Write(ex.Message, Level);
            }
        }

        /// <summary>
        /// Refresh updateObjectList
        /// </summary>
        /// <param name="triggerEvent"></param>
        public static void RefreshUpdateList(bool triggerEvent)
        {
            // Reads the result file and merges it into updateObjectList. A missing file, no TOTAL
            // node or no PACKAGE node leaves the list as it is. New package IDs are appended
            // without events. A known package whose status changed is updated and, when
            // triggerEvent is true, reported to the status handler with the summed TOTAL values as
            // the completed count. Packages with the tool's own ID prefix are skipped unless the
            // phase is UXSPI.
            string systemInstallDrive = Environment.GetEnvironmentVariable("SystemDrive") + Path.DirectorySeparatorChar;
            string supportPath = Path.Combine(systemInstallDrive, "IBM_Support");
            string tokenFile = Path.Combine(supportPath, "ac_result.xml");


            XmlDocument xmlDoc = new XmlDocument();
            if (!File.Exists(tokenFile))
            {
                return;
            }
            try
            {
                // Load
                xmlDoc.Load(tokenFile);

                // compute current downlaod progress;
                int completed = 0;
                int currentSequence = 0;
                XmlNodeList packageLstTotal = xmlDoc.SelectNodes("//TOTAL");

                if (packageLstTotal == null || packageLstTotal.Count == 0)
                {
                    return;
                }

                // Every TOTAL node counts: nodes holding 3 and 4 give 7. Text that isn't a number
                // throws, and the catch ends this pass.
                foreach (XmlNode total in packageLstTotal)
                {
                    completed += Convert.ToInt32(total.InnerText);
                }


                XmlNodeList PackageList = xmlDoc.SelectNodes("//PACKAGE");

                if (PackageList == null)
                {
                    return;
                }
                if (PackageList.Count == 0)
                {
                    return;
                }

                foreach (XmlNode PackageItem in PackageList)
                {
                    // If a PACKAGE lacks any of the four child elements, SelectSingleNode returns
                    // null and the read throws, so the remaining packages are skipped in this pass
                    // and read again on the next poll.
                    string UpdateID = PackageItem.SelectSingleNode("UPDATEID").InnerText;
                    string Category = PackageItem.SelectSingleNode("COMPONENT").InnerText;
                    string Size = PackageItem.SelectSingleNode("SIZE").InnerText;
                    string Status = PackageItem.SelectSingleNode("STATUS").InnerText;
                    if (DownloadType.UXSPI != updateType)
                    {
                        if ((UpdateID.ToLower()).Contains("ibm_utl_uxspi_"))
                        {
                            continue;//don't download uxspi, because it will cause lots  of error.
                        }
                    }

                    // Status text goes through ParseStatus, so unknown text becomes
                    // UpdateStatus.Default; ParseType takes the package type from the ID prefix.
                    int _Size = Convert.ToInt32(Size);
                    UpdateStatus _Status = ParseStatus(Status);
                    DownloadType downloadType = ParseType(UpdateID);
                    UpdatePackage UP = GetUpdatePackageByUpdateId(UpdateID);
                    if (UP == null)
                    {
                        UP = new UpdatePackage();
                        UP.ID = UpdateID;
                        UP.Category = Category;
                        UP.Size = _Size;
                        UP.Status = _Status;
                        UP.UpdateType = downloadType;
                        updateObjectList.Add(UP);
                    }
                    else
                    {
                        if (UP.Status != _Status)
                        {
                            UP.Status = _Status;
                            if (triggerEvent && updateStatusChanged != null)
                            {
                                UpdateStatusChangedEventArgs args = new UpdateStatusChangedEventArgs(UP, currentSequence, completed);
                                updateStatusChanged(null, args);
                            }
                        }                   
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                // A read or parse error is only logged as a warning; packages merged before the
                // error stay in the list.
                logFile.Warn(ex.Message);
            }
        }

        /// <summary>
        /// Parse DownloadType
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private static DownloadType ParseType(string id)
        {
            // The UXSP test can't match a tool ID, since the two prefixes differ right after their
            // shared part, so the order of the tests doesn't matter; every other ID is Individual.
            if (id.StartsWith("ibm_utl_uxsp_"))
            {
                return DownloadType.UXSP;
            }
            //ibm_utl_uxspi_9.21_windows_32-64
            else if (id.StartsWith("ibm_utl_uxspi_"))
            {
                return DownloadType.UXSPI;
            }
            return DownloadType.Individual;
        }

        /// <summary>
        /// Parse UpdateStatus
        /// </summary>
        /// <param name="statusString"></param>
        /// <returns></returns>
        private static UpdateStatus ParseStatus(string statusString)
        {
            // Maps the status text written by the tool. The match is exact and case-sensitive, and
            // any other text gives Default.
            UpdateStatus value = UpdateStatus.Default;
            switch (statusString)
            {
                case "Remotely available":
                    value = UpdateStatus.RemotelyAvailable;
                    break;
                case "Not Started":
                    value = UpdateStatus.NotStarted;
                    break;
                case "Acquiring":
                    value = UpdateStatus.Acquiring;
                    break;
                case "Already Downloaded":
                    value = UpdateStatus.AlreadyExisted;
                    break;
                case "Done":
                    value = UpdateStatus.Success;
                    break;
                case "Error":
                    value = UpdateStatus.Error;
                    break;
                default:
                    value = UpdateStatus.Default;
                    break;
            }
            return value;
        }
        #endregion
    }
    #endregion
}
