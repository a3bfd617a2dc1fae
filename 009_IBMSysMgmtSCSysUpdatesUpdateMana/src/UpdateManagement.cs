/*
 * Keeps an in-memory catalog of system updates for each machine type. The catalog merges three
 * sources: packages copied into a local repository folder, packages found in a web download
 * folder, and updates published on a WSUS server. Within one machine type, entries are grouped
 * into SameNameUpdates records matched by update name and architecture. Each group holds a list of
 * local copies, at most one remote copy and a version-sorted list of WSUS copies. Only the private
 * Add, Delete, Get and Set hashtable helpers change these groups, and UpdateView objects for
 * callers are built from them. Package metadata comes from XML files through ParseUpdateXML, files
 * are copied into per-machine-type repository subfolders, SEP packages are ranked by running an
 * external tool, and only the PackagesRecord.xml writers take lockObj.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.WSUSManager;
using IBM.SysMgmt.Common.Log;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /// <summary>
    /// Every member is static, so the whole process shares one catalog; there is no instance to
    /// create or dispose, and clearing state goes through the DeleteUpdatesToHashtable overloads or
    /// the reload methods.
    /// </summary>
    public static class UpdateManagement
    {
        #region const
        /// <summary>
        /// Name of the single root element of PackagesRecord.xml. When a loaded record file has no
        /// element with this name, the writers below discard the file and recreate it with an empty
        /// root.
        /// </summary>
        private const string RootNodeName = "SystemUpdatePackages";

        /// <summary>
        /// Element and attribute names shared by the XPath readers and the XML writers in this
        /// class. A reader and its matching writer must use the same constant, so renaming one of
        /// these changes the on-disk format and makes older files unreadable.
        /// </summary>
        private const string UXSPNode = "UXSP";
        private const string IDAtt = "ID";
        private const string VersionAtt = "Version";
        private const string BuildNumAtt = "BuildNum";
        private const string ReleaseTimeAtt = "ReleaseTime";
        private const string CopyTimeAtt = "CopyTime";
        private const string NameNode = "Name";
        private const string DescriptionNode = "Description";
        private const string MachineTypesNode = "MachineTypes";
        private const string MachineTypeNode = "MachineType";
        private const string TypeAtt = "Type";
        private const string ExpiredAtt = "Expired";
        private const string IsSelectedAtt = "IsSelected";
        private const string FolderNameAtt = "FolderName";
        private const string IsExistedAtt = "IsExisted";
        private const string OSTypesNode = "OSTypes";
        private const string OSTypeNode = "OSType";

        //individual
        private const string PackagesNode = "Packages";
        /// <summary>
        /// Element names for the member packages written by ConvertPackageListToXML and read back
        /// by GetPackageListFromNode.
        /// </summary>
        private const string PackageNode = "Package";

        /// <summary>
        /// Element name used both when appending an individual package to the record file and in
        /// the XPath query that finds it again for deletion.
        /// </summary>
        private const string IndividualNode = "Individual";

        //sequence
        private const string OrderedListNode = "OrderedList";
        /// <summary>
        /// Element names for ordered entries; each Ordered element has exactly three children,
        /// written and read in the order machine type, operating system, OS architecture.
        /// </summary>
        private const string OrderedNode = "Ordered";
        private const string OrderedMachineTypeNode = "OrderedMachineType";
        private const string OrderedOperatingSystemNode = "OrderedOperatingSystem";
        private const string OrderedOSArchitectureNode = "OrderedOSArchitecture";

        /// <summary>
        /// Relative path, so the record file is resolved against the process's current working
        /// directory, not the installation folder; changing the working directory moves the file
        /// the writers use.
        /// </summary>
        private const string FileMgmName = @".\PackagesRecord.xml";
        /// <summary>
        /// Suffix appended to package IDs to build their metadata file names and used as the file
        /// filter when scanning folders.
        /// </summary>
        private const string XMLSuffix = ".xml";

        /// <summary>
        /// Logger category shared by the static log field and the local loggers that several
        /// methods fetch again.
        /// </summary>
        private const string IBM_SYSTEMUPDATE_UPDATEMANAGER = "IBM.SysMgmt.SC.SysUpdates.UpdateManager";
        #endregion

        #region static member
        /// <summary>
        /// Public counter reset to 0 by ReLoadUpdateFromRepository and then increased by the number
        /// of views found in each repository subfolder it scans.
        /// </summary>
        public static int listcount = 0;
        /// <summary>
        /// Main catalog: key is the machine type string, value is a List&lt;SameNameUpdates&gt;
        /// holding at most one group per name and architecture pair, as AddUpdatesToHashtable
        /// guarantees.
        /// </summary>
        private static Hashtable machineUpdatesHash = new Hashtable();
        /// <summary>
        /// Cache of supported machine types mapped to their descriptions, filled lazily by the
        /// SupportMachineTypes getter.
        /// </summary>
        private static Hashtable supportMachineTypes = new Hashtable();
        /// <summary>
        /// Machine types that have had at least one update added, mapped to the description taken
        /// from SupportMachineTypes; AddMachineType fills it.
        /// </summary>
        private static Hashtable currentMachineTypes = new Hashtable();

        /// <summary>
        /// Reset to an empty list when the record file turns out to have no root element.
        /// </summary>
        private static List<UpdateBase> updateList = new List<UpdateBase>();

        private static string RegPath = "";
        private static string InstallPath = "";

        /// <summary>
        /// Lock object for reading and writing PackagesRecord.xml. Monitor locks are reentrant, so
        /// a writer that already holds it can call CreateManagementFile, which takes it again on
        /// the same thread.
        /// </summary>
        private static Object lockObj = new Object();

        private static ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
        #endregion

        #region property

        /// <summary>
        /// Get the supported machine types.
        /// </summary>
        public static Hashtable SupportMachineTypes
        {
            // Reloads the table when it is missing, empty, or the configuration flag says the lite
            // file changed, then clears the flag so later reads reuse the cache. For example, the
            // first read loads from the file; later reads return the same table until the
            // configuration sets the flag again.
            get
            {
                // Full path of the lite file, built from the installation path and the configured
                // file name on every read, even when the cache is reused.
                string UxLiteFullName = Path.Combine(ConfigurationManagement.GetInstallationPath(), ConfigurationManagement.GetUpdateUxLiteFile());
                if (supportMachineTypes == null || supportMachineTypes.Count == 0 || ConfigurationManagement.GetUpdateUxLiteFileFlag())
                {
                    supportMachineTypes = new Hashtable();
                    supportMachineTypes = ConfigurationManagement.GetSUAPSupportList(UxLiteFullName);
                    // Clearing the flag right after the reload keeps the next read from parsing
                    // the file again.
                    ConfigurationManagement.SetUpdateUxLiteFileFlag(false);
                }

                return supportMachineTypes;
            }
        }

        /// <summary>
        /// Get the all current updates web site machine types
        /// </summary>
        public static Hashtable CurrentMachineTypes
        {
            get
            {
                // Returns the live table, so callers see machine types added later by
                // AddMachineType without calling again.
                return currentMachineTypes;
            }
        }

        #endregion 

        #region interface definition

        /// <summary>
        /// Gets all categories of updates for a machineType from local folder.
        /// </summary>
        ///
        /// <returns>The categories of updates organized based on type and/or operating system.</returns>
        public static Hashtable CheckMachineTypeListFromLocalFolder(string folderName)
        {
            // Thin wrapper that scans the folder's XML files with the LOCAL location and keeps
            // only supported machine types.
            return CheckMachineTypeListFromFolder(folderName, Locations.LOCAL);
        }

        /// <summary>
        /// Gets all categories of updates for a machineType from local folder.
        /// </summary>
        ///
        /// <param name="machineType">The type of machine to check for updates on. The machine type should be in upper-case (i.e. 'IBM Director', 'BIOS', 'Install', 'Configuration', etc… for 'DIRECTOR', 'BIOS', 'INSTALL', 'CONFIGURATION', etc...) The values are all taken from the UpdateIDs database for UUM</param>
        /// <param name="folderName">The relative path of the folder wanted to Check Updates.</param>
        public static List<UpdateView> CheckUpdatesViewFromLocalFolderByMachineType(string folderName, string machineType)
        {
            // Scans the folder, drops views whose local package is not marked as existing, and
            // keeps a SEP package only when the external tool reports it newer than the extracted
            // UXSPi metadata. Any other package is kept as found. An empty or unmatched folder
            // gives an empty list, never null.
            log.Info("Check Updates From Folder " + folderName + " by " + machineType + " Machine Type");

            List<UpdateView> updatesList = new List<UpdateView>();
            // The shared scanner also handles remote folders; the local filtering below is what
            // makes this method different.
            List<UpdateView> updatesListAll = CheckUpdatesViewFromFolderByMachineType(folderName, machineType, Locations.LOCAL);

            if (updatesListAll != null && updatesListAll.Count > 0)
            {
                foreach (UpdateView view in updatesListAll)
                {
                    // IsExisted is set by the parser for each file; packages whose files are
                    // marked missing never reach the result.
                    if (view.LocalUpdate.IsExisted == true)
                    {
                        if (true == IsSep(view.LocalUpdate.ID))
                        {
                            // LocalSepCompareToUXSPI returns 1 only when the tool reports the SEP
                            // as newer. A result of 0 (same) or -1 (older or tool failure) drops
                            // the SEP from the list.
                            if (LocalSepCompareToUXSPI(view) == 1)
                            {
                                updatesList.Add(view);
                            }
                            // Skips the generic add below so a SEP that passed the check is not
                            // added a second time.
                            continue;
                        }
                        updatesList.Add(view);
                    }
                }
            }
            
            return updatesList;
        }

        /// <summary>
        /// Gets all categories of updates for a machineType from web repository folder.
        /// This function should be called after downloading the updates from web.
        /// </summary>
        ///
        /// <param name="folderName">The path of the folder wanted to Check Updates.</param>
        /// <param name="machineType">The machine type.</param>
        public static List<UpdateView> CheckUpdatesViewFromRemoteFolderByMachineType(string folderName, string machineType)
        {
            // Fetches the logger for the same category as the static field; both write to the same
            // log.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            log.Info("Check Updates From Folder " + folderName + " by " + machineType + " Machine Type");

            // No existence or SEP filtering is applied to remote results, unlike the local
            // variant.
            return CheckUpdatesViewFromFolderByMachineType(folderName, machineType, Locations.WEB);
        }

       
        /// <summary>
        /// Get Update View Info
        /// </summary>
        ///
        /// <param name="name">: update name</param>
        /// <param name="machineType">: machine type</param>
        /// <param name="localID">: local update id</param>
        /// <returns>(UpdateView)update view</returns>
        public static UpdateView GetUpdateViewInfoByNameMachineID(string name, string machineType, string localID, UpdateArch arch)
        {
            // Builds one view for an update from the catalog: the local copy matching localID, the
            // single remote copy, and every WSUS copy of the same name and architecture. Returns
            // null when none of the three exists.
            log.Info("GetUpdateViewInfoByNameMachineID: name: " + name + "machineType: " + machineType + "localID: " + localID + "arch: " + arch);

            UpdateView updateView = null;

            Update localUpdate = null;
            Update remoteUpdate = null;
            List<WsusUpdate> wsusUpdateList = null;

            object obj = null;

            try
            {
                // The LOCAL lookup matches localID against the IDs in the group's local list.
                if (GetUpdatesFromHashtable(name, machineType, arch, Locations.LOCAL, localID, out obj))
                {
                    UpdateBase localObj = (UpdateBase)obj;
                    // The catalog stores UpdateBase objects; Update wraps one with its stored
                    // machine type and folder so the view knows where its files are.
                    localUpdate = new Update(localObj, localObj.MachineType, localObj.FolderPath, Locations.LOCAL);
                }

                // For WEB the lookup ignores the ID and returns the group's single remote entry,
                // so an empty string is enough here.
                if (GetUpdatesFromHashtable(name, machineType, arch, Locations.WEB, "", out obj))
                {
                    UpdateBase remoteObj = (UpdateBase)obj;
                    remoteUpdate = new Update(remoteObj, remoteObj.MachineType, remoteObj.FolderPath, Locations.WEB);
                }

                List<object> objList;
                // With an empty ID the list lookup returns every WSUS entry of the group, already
                // sorted newest version first by AddWsusUpdateToSortList.
                if (GetUpdatesListFromHashtable(name, machineType, arch, Locations.WSUS, "", out objList))
                {
                    wsusUpdateList = new List<WsusUpdate>();
                    foreach (object wsusobj in objList)
                    {
                        wsusUpdateList.Add((WsusUpdate)wsusobj);
                    }
                }
                // A view is built only when at least one source is present; otherwise the method
                // returns null.
                if (localUpdate != null || remoteUpdate != null || wsusUpdateList != null)
                {
                    updateView = new UpdateView(localUpdate, remoteUpdate, wsusUpdateList);
                }

                return updateView;
            }
            catch (Exception ex)
            {
                // On an exception, whatever was gathered before the failure is still returned as a
                // partial view, or null when nothing was gathered.
                log.Error("GetUpdateViewInfoByNameMachineID", ex);

                if (localUpdate != null || remoteUpdate != null || wsusUpdateList != null)
                {
                    updateView = new UpdateView(localUpdate, remoteUpdate, wsusUpdateList);
                }

                return updateView;
            }
        }

        /// <summary>
        /// Builds the views for one machine type. Every local copy in a group gets its own view,
        /// and each of these views shares the group's remote update and WSUS list. A group with no
        /// local copy gives one view with a null local part, and a group with nothing left gives no
        /// view. For example, a group with two local copies and one remote copy yields two views
        /// that both point at the same remote update.
        /// </summary>
        public static List<UpdateView> GetUpdateViewListByMachineType(string machineType)
        {
            log.Info("GetUpdateViewListByMachineType: machineType: " + machineType);

            List<UpdateView> updateViewList = new List<UpdateView>();

            // An unknown machine type returns an empty list, never null.
            if (machineUpdatesHash.ContainsKey(machineType))
            {
                List<SameNameUpdates> machineTypeUpdates = (List<SameNameUpdates>)machineUpdatesHash[machineType];

                if (machineTypeUpdates != null && machineTypeUpdates.Count > 0)
                {
                    for (int i = 0; i < machineTypeUpdates.Count; i++)
                    {
                        List<Update> localUpdates = new List<Update>();
                        Update remoteUpdate = null;
                        List<WsusUpdate> wsusUpdateList = null;
                        UpdateView updateView = null;

                        SameNameUpdates updates = machineTypeUpdates[i];
                       
                        #region local, web

                        // localUpdateList is null after all local copies were deleted, which the
                        // null check below covers.
                        List<UpdateBase> localUpdateList = updates.localUpdateList;
                        if (localUpdateList != null && localUpdateList.Count > 0)
                        {
                            for (int j = 0; j < localUpdateList.Count; j++)
                            {
                                UpdateBase updateObj = localUpdateList[j];
                                // Each stored UpdateBase is wrapped with its own machine type and
                                // folder, so copies from different repository folders keep their
                                // paths.
                                Update localUpdate = new Update(updateObj, updateObj.MachineType, updateObj.FolderPath, Locations.LOCAL);
                                localUpdates.Add(localUpdate);
                            }                          
                        }
                                             
                        UpdateBase remoteUpdateObj = updates.remoteUpdate;
                        if (remoteUpdateObj != null)
                        {
                            remoteUpdate = new Update(remoteUpdateObj, remoteUpdateObj.MachineType, remoteUpdateObj.FolderPath, Locations.WEB);
                        }

                        #endregion

                        #region wsus
       
                        // The same list object stored in the group is handed to the views, so
                        // later inserts or removals in the catalog are visible through views built
                        // earlier.
                        wsusUpdateList = updates.wsusUpdateList;                      

                        #endregion

                        // Groups left empty by the delete helpers remain in the machine type's
                        // list; this check keeps them out of the result.
                        if (localUpdates.Count > 0 || remoteUpdate != null || wsusUpdateList != null)
                        {
                            if (localUpdates.Count > 0)
                            {
                                for (int num = 0; num < localUpdates.Count; num++)
                                {
                                    updateView = new UpdateView(localUpdates[num], remoteUpdate, wsusUpdateList);                                
                                    updateViewList.Add(updateView);                                
                                }
                            }
                            else 
                            {
                                updateView = new UpdateView(null, remoteUpdate, wsusUpdateList);                               
                                updateViewList.Add(updateView);                           
                            }
                        }
                    }
                }

            }
           
            return updateViewList;
        }

        /// <summary>
        /// Concatenates the views of every machine type in the catalog. The order follows Hashtable
        /// key enumeration, which is not sorted, so callers must not rely on it.
        /// </summary>
        public static List<UpdateView> GetAllUpdateViewInfo()
        {
            List<UpdateView> updateViewListAll = new List<UpdateView>();

            List<UpdateView> updateViewList = null;

            foreach (string machineType in machineUpdatesHash.Keys)
            {
                updateViewList = GetUpdateViewListByMachineType(machineType);
                if (updateViewList != null && updateViewList.Count > 0)
                {
                    for (int i = 0; i < updateViewList.Count; i++)
                    {
                        updateViewListAll.Add(updateViewList[i]);
                    }
                }
            }

            return updateViewListAll;
        }

        #region Add UpdateView to pack list

        /// <summary>
        /// Add a update(contains local update, remote update and web services update) to the package list
        /// </summary>
        public static bool AddUpdateViewPackage(UpdateView updateView, out string msg)
        {
            // Adds each part that the view holds: the local package is copied into the repository,
            // the remote one is registered in place, and each WSUS entry is re-added. The return
            // value and msg come only from the last part attempted, and a view with no parts
            // returns false.
            bool ret = false;
            msg = "";
            if (updateView.LocalUpdateExist)
            {
                ret = AddUpdatePackage(updateView.LocalUpdate.ID,updateView.Packagetype, updateView.MachineType, updateView.LocalUpdate.FolderPath, Locations.LOCAL, out msg);
            }
            if (updateView.RemoteUpdateExist)
            {
                ret = AddUpdatePackage(updateView.RemoteUpdate.ID, updateView.Packagetype, updateView.MachineType, updateView.RemoteUpdate.FolderPath, Locations.WEB, out msg);
            }
            if (updateView.WSUSUpdateExist)
            {
                foreach (WsusUpdate wsusupdate in updateView.WSUSUpdateList)
                {
                    // Re-adding an existing WSUS entry is harmless because AddUpdatesToHashtable
                    // skips an entry whose ID is already in the group.
                    ret = AddWSUSUpdatePackage(updateView.MachineType, wsusupdate);
                }
            }
            return ret;
        }

        /// <summary>
        /// Add a update to the local package list 
        /// </summary>
        ///
        /// <param name="packageID">The package ID of update package that need be added to the local package list.</param>
        /// <param name="machineType">machine type of update.</param>
        ///
        /// <returns>true when add package to the local list successfully, otherwise false.</returns>
        public static bool AddLocalUpdateViewPackage( string packageID,PackageType packType, string machineType, string folderPath, out string msg)
        {
            // Registers a package from a local folder by copying its files into the machine type's
            // repository folder first; see AddUpdatePackage for the details.
            log.Info("Add update " + packageID + " with the " + machineType + " machine type from " + folderPath + " local folder.");
            msg = "";            
            return AddUpdatePackage(packageID,packType,machineType, folderPath, Locations.LOCAL, out msg);            
        }

        /// <summary>
        /// Delete a update 
        /// </summary>
        /// <param name="updateView"></param>
        /// 
        /// <returns>true when delete package to the local list successfully, otherwise false.</returns>
        public static bool DeleteUpdateViewPackage(UpdateView updateView)
        {
            // Removes each part the view holds from the catalog, but leaves files on disk. The
            // return value reflects only the last removal performed, and false means the view held
            // nothing.
            bool ret = false;
            if (updateView.LocalUpdateExist)
            {
                ret= DeleteUpdatesToHashtable(updateView.Name, updateView.MachineType, updateView.Arch, Locations.LOCAL, updateView.LocalID);
            }
            if (updateView.RemoteUpdateExist)
            {
                // The WEB removal clears the remote entry only when its ID equals the view's
                // remote ID.
                ret = DeleteUpdatesToHashtable(updateView.Name, updateView.MachineType, updateView.Arch, Locations.WEB, updateView.RemoteUpdate.ID);

            }
            if (updateView.WSUSUpdateExist)
            {
                // This overload drops the group's whole WSUS list, not just one entry.
                ret = DeleteUpdatesToHashtable(updateView.Name, updateView.MachineType, updateView.Arch, Locations.WSUS);
            }
            return ret;
        }

        /// <summary>
        /// Delete a update by name, local ID
        /// </summary>
        /// 
        /// <param name="name"></param>
        /// <param name="machineType"></param>
        /// <param name="arch"></param>
        /// <param name="localId"></param>
        /// <returns></returns>
        public static bool DeleteUpdateViewPackage(string name, string machineType, UpdateArch arch, string localId)
        {
            // Removes the local copy with localId and the whole remote and WSUS parts. Only the
            // WSUS call decides the result, and that call also returns true when the group had no
            // WSUS part.
            bool ret = false;
            ret = DeleteUpdatesToHashtable(name, machineType, arch, Locations.LOCAL, localId);
            ret = DeleteUpdatesToHashtable(name, machineType, arch, Locations.WEB);
            ret = DeleteUpdatesToHashtable(name, machineType, arch, Locations.WSUS);
            return ret;
        }


        #endregion

        #region Update expired property

        /// <summary>
        /// Sets local update's expired flag for a given updateview.
        /// </summary>
        ///
        /// <param name="updateView">update view</param>
        /// <returns>true if successful otherwise it returns false.</returns>
        public static bool SetLocalUpdateViewExpired(UpdateView updateView, Expired changedExpired)
        {
            // Returns false for a null view or when the view has no local part; an XmlException
            // from the lower layers also gives false.
            bool ret = false;

            try
            {
                if (updateView == null)
                {
                    return false;
                }

                if (updateView.LocalUpdateExist)
                {
                    // The view's LocalID picks which of the group's local copies is changed.
                    ret = SetLocalUpdateExpired(updateView.Name, updateView.MachineType, updateView.Arch, updateView.LocalID, changedExpired);
                }      
            }
            catch (XmlException)
            {
                return false;
            }

            return ret;
        }


        /// <summary>
        /// Sets local update's expired flag for a given updateName, machineType and update ID
        /// </summary>
        ///
        /// <param name="name">The name of update</param>
        /// <param name="machineType">The machine type wanted to set its local update expired flag.</param>
        /// <param name="id">The value of id for packageList.</param>
        public static bool SetLocalUpdateExpired(string name, string machineType,UpdateArch arch, string id, Expired changedExpired)
        {
            // Changes the expired flag of one local entry in the catalog only; no file is
            // rewritten here. Empty or null name or machine type, or an arch of None, returns
            // false before any lookup.
            bool ret = false;

            try
            {
                if (name == null || name.Length == 0 ||
                    machineType == null || machineType.Length == 0 ||
                    arch == UpdateArch.None)
                {
                    return false;
                }

                object obj = null;
                // The lookup returns the instance stored in the group's list, so setting IsExpired
                // on it already changes the catalog. The following write-back stores the same
                // object again and reports whether an entry with this ID was found.
                if (GetUpdatesFromHashtable(name, machineType, arch, Locations.LOCAL, id, out obj))
                {
                    ((UpdateBase)obj).IsExpired = changedExpired;

                    ret = SetUpdatesPropertyInHashtable(name, machineType, arch, Locations.LOCAL, obj, id);
                }
            }
            catch (XmlException)
            {
                return false;
            }

            return ret;
        }

        #endregion

        #region Sequence

        #region sequence private

        /// <summary>
        /// Format the name string to ID format.
        /// Filter the char is not letter and number.
        /// Add the "sequence" to the start.
        /// Add the date to the end.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string SequenceNameToID(string name)
        {
            // Builds an ID by keeping letters and digits and turning every other character into an
            // underscore, then adds the "sequence_" prefix and a local-time suffix. For example,
            // "My Seq-1" becomes "sequence_My_Seq_1_" followed by the yyyy_MM_dd_HH_mm_ss stamp,
            // and an empty name gives "sequence__" plus the stamp. char.IsLetter also accepts
            // non-ASCII letters, so those are kept unchanged.
            string id = "";
            if (name != "")
            {
                for (int i = 0; i < name.Length; i++)
                {
                    char cha = name[i];
                    if (char.IsLetter(cha))
                    {
                        id = id + cha;
                    }
                    else if (char.IsDigit(cha))
                    {
                        id = id + cha;
                    }
                    else
                    {
                        id = id + "_";
                    }
                }

            }

            DateTime dt = DateTime.Now;
            // The seconds-resolution stamp is what makes two IDs built from the same name differ,
            // unless both are built within the same second.
            id = "sequence" + "_" + id + "_" + dt.ToString("yyyy_MM_dd_HH_mm_ss");
            return id;
        }

        /// <summary>
        /// Create sequence update locally
        /// </summary>
        /// <param name="name"></param>
        /// <param name="machineType"></param>
        /// <param name="id"></param>
        /// <param name="path"></param>
        /// <param name="individualList"></param>
        /// <returns></returns>
        public static bool CreateLocalSequenceUpdate(string name, string machineType, string id, string path, List<UpdateView> individualList,out string msg)
        {
            // Creates a sequence from existing local individual updates and writes it to an XML
            // file. Every view must have a local update of type Individual, and the first view
            // that does not meet this stops the whole call with a localized message. No partial
            // sequence is created.
            bool ret = false;

            SeqPackageInfo seqPackage;
            msg = "";

            // A null or empty selection is rejected first, with its own message.
            if (individualList == null || individualList.Count == 0)
            {
                msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_SEQ_1");
                log.Info(msg);
                return false;
            }

            foreach (UpdateView view in individualList)
            {
                if (view.LocalUpdateExist == true && view.LocalUpdate != null)
                {
                    if (view.LocalUpdate.Packagetype == PackageType.Individual)
                    {
                        continue;
                    }

                    ///Only individual updates can be packaged into a sequence.
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_SEQ_2");
                    // Reached when the local package is a UXSP or another sequence; sequences
                    // cannot nest.
                    log.Info(msg);
                    return false;
                }
                else
                {
                    // Reached when a view has no local copy, for example a remote-only or
                    // WSUS-only update.
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_SEQ_3");
                    log.Info(msg);
                    return false;
                }
            }

            // Creates the repository folder, copies the member files there and registers the
            // sequence in the catalog; seqPackage is filled even when registration fails.
            ret = CreateSequenceUpdate(name, machineType, id, path, Locations.LOCAL, individualList, out seqPackage);

            if (ret)
            {
                // CreateSequenceUpdate stores the path argument as XMLFileName and the repository
                // sequence folder as FolderPath, so the file is written inside the repository. The
                // result of writing it does not change ret.
                string file_path = seqPackage.FolderPath + "\\" + seqPackage.XMLFileName;
                SeqSerializer(seqPackage, file_path);     
            }

            return ret;
        }        

        /// <summary>
        /// Save the changes of local sequence update in file.
        /// </summary>
        /// <param name="seqPackage"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool SaveLocalSequenceUpdateInFile(UpdateView seqPackage, string path)
        {
            // Writes the catalog's stored copy of the sequence, not the view's data, to path. This
            // means changes made through the hashtable helpers are what gets saved. It returns
            // false when the view has no local part or the sequence is not found.
            bool ret = false;
            object objGetFromHash = null;
            if (seqPackage.LocalUpdateExist)
            {
                if (GetUpdatesFromHashtable(seqPackage.Name, seqPackage.MachineType, seqPackage.Arch, Locations.LOCAL, seqPackage.LocalID, out objGetFromHash))
                {
                    // Assumes the stored local object for this view is a SeqPackageInfo; any other
                    // package type makes the cast throw.
                    ret = SeqSerializer((SeqPackageInfo)objGetFromHash, path);
                }
            }
            
            return ret;
        }

        #endregion

        #endregion

        #region Sep
        /// <summary>
        /// Gets local sep tool's result compare with the UXSPi's metadata.
        /// </summary>
        ///
        /// <param name="sep">The sep wanted to compare.</param>
        ///
        /// <returns>Return -1 when the sepPackage is wrong or older than uxspi;
        /// Return 0 when sep=uxspi;
        /// Return 1 when sep newer than uxspi.
        /// </returns>
        public static int LocalSepCompareToUXSPI(UpdateView sep)
        {
            // Returns -1 without running the tool when the view has no local copy.
            int ret = -1;
            if (sep.LocalUpdateExist == true)
            {
                ret = SepCompareToUXSPI(sep.LocalUpdate);
            }
            return ret;
        }

        public static UpdateView GetLastestLocalSEP(List<UpdateView> sepList)
        {
            // Ranks only by local copies; see GetLastestSep for how the list is reduced.
            return GetLastestSep(sepList, Locations.LOCAL);
        }

        public static bool IsSep(string sepID)
        {
            bool ret = false;
            // A case-sensitive substring test for either SEP marker anywhere in the ID, not only
            // at its start. A null ID throws.
            if (sepID.IndexOf("ibm_utl_sep") > -1 || sepID.IndexOf("ibm_utl_tsep") > -1)
            {
                ret = true;
            }
            return ret;
        }
        public static bool IsSep(Update sep)
        {
            return IsSep(sep.ID);
        }
        public static bool IsSep(UpdateView sep)
        {
            // Takes the ID from the first part present, in the order local, remote, first WSUS
            // entry. A view with none of these tests the empty string, which is never a SEP.
            string id = "";
            if (sep.LocalUpdateExist)
            {
                id = sep.LocalUpdate.ID;
            }
            else if (sep.RemoteUpdateExist)
            {
                id = sep.RemoteUpdate.ID;
            }
            else if (sep.WSUSUpdateExist)
            {
                id = sep.WSUSUpdateList[0].ID;
            }
            return IsSep(id);
        }


        #endregion
  
        #region FlashModule
        
        /// <summary>
        /// Judge the update is flash module or not.
        /// </summary>
        /// <param name="fmID">flash module's ID</param>
        /// <returns></returns>
        public static bool IsFlashModule(string fmID)
        {
            bool ret = false;
            // Same substring approach as IsSep. The shorter marker also matches any ID that merely
            // contains it, such as one with "_utl_fmx" in it.
            if (fmID.IndexOf("_utl_flashmodule") > -1 || fmID.IndexOf("_utl_fm") > -1) 
            {
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Judge the package is flash module or not.
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public static bool IsFlashModule(Update fm)
        {
            return IsFlashModule(fm.ID);
        }

        /// <summary>
        /// Judge the UpdatePackage is flash module or not.
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public static bool IsFlashModule(UpdateView fm)
        {
            // Same part priority as IsSep: local, then remote, then the first WSUS entry.
            string ID = "";
            if (fm.LocalUpdateExist)
            {
                ID = fm.LocalUpdate.ID;
            }
            else if (fm.RemoteUpdateExist)
            {
                ID = fm.RemoteUpdate.ID;
            }
            else if (fm.WSUSUpdateExist)
            {
                ID = fm.WSUSUpdateList[0].ID;
            }
            return IsFlashModule(ID);
        }

        /// <summary>
        /// Judge the payload is UXZ or not
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public static bool IsUXZ(string payload)
        {
            bool ret = false;
            // Only the suffix is tested, without a dot and ignoring case, so both "pkg.UXZ" and
            // "pkguxz" count as UXZ.
            if (payload.EndsWith("uxz", StringComparison.CurrentCultureIgnoreCase))
            {
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// Judge the update is format UXZ or not.
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public static bool IsUXZ(Update fm)
        {
            return IsUXZ(fm.Payload);
        }

        /// <summary>
        /// Judge the updatePackage is format UXZ or not.
        /// </summary>
        /// <param name="fm"></param>
        /// <returns></returns>
        public static bool IsUXZ(UpdateView fm)
        {
            string payload = "";
            if (fm.LocalUpdateExist)
            {
                payload = fm.LocalUpdate.Payload;
            }
            else if (fm.RemoteUpdateExist)
            {
                payload = fm.RemoteUpdate.Payload;
            }
            else if (fm.WSUSUpdateExist)
            {
                // WSUS entries carry no payload name, so the binary file extension stands in for
                // it here.
                payload = fm.WSUSUpdateList[0].BinaryFileExtension;
            }
            return IsUXZ(payload);
        }

        /// <summary>
        /// Get the update package's file extension name by its payload info.
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public static string GetFileExtension(string payload)
        {
            // Case-sensitive suffix match on three extensions, in this order; anything else,
            // including "A.EXE", gives an empty string.
            string ret = "";
            if (payload.EndsWith(".exe"))
            {
                ret = ".exe";
            }
            else if (payload.EndsWith(".zip"))
            {
                ret = ".zip";
            }
            else if (payload.EndsWith(".uxz"))
            {
                ret = ".uxz";
            }
            return ret;
        }
        #endregion
  
        #region Remote

        /// <summary>
        /// Gets all machine types from web folder.
        /// </summary>
        ///
        /// <returns>The categories of updates organized based on type and/or operating system.</returns>
        public static Hashtable CheckMachineTypeListFromRemoteFolder(string folderName)
        {
            // Same scan as the local variant but with the WEB location passed to the parser.
            return CheckMachineTypeListFromFolder(folderName, Locations.WEB);
        }

        /// <summary>
        /// Registers a package found in a web folder without copying it. The catalog entry points
        /// at folderPath as given.
        /// </summary>
        public static bool AddRemoteUpdateViewPackage(string packageID, PackageType packType, string machineType, string folderPath, out string msg)
        {
            log.Info("Add update " + packageID + " with the " + machineType + " machine type from " + folderPath + " local folder.");
            
            msg = "";

            return AddUpdatePackage(packageID, packType,machineType, folderPath, Locations.WEB, out msg);
        }

        public static bool RemoveRemoteUpdatePackageByNameMachine(string name, string machineType, UpdateArch arch, out string msg)
        {
            // Clears the group's remote entry whatever its ID; msg is always empty.
            msg = "";

            ///Remove Remote Update from updates list  
            return DeleteUpdatesToHashtable(name, machineType, arch, Locations.WEB);
        }

        public static bool RemoveRemoteUpdatePackageByMachine(string machineType, out string msg)
        {
            msg = "";            

            // Clears the remote entry of every group of the machine type; the result is true as
            // soon as the machine type has any group.
            return DeleteUpdatesToHashtable(machineType, Locations.WEB);
        }

        /// <summary>
        /// Sets wsus update's expired flag for a given updateName.
        /// </summary>
        ///
        /// <param name="updateView">The ibm update view wanted to set its expired flag.</param>
        /// <returns>true if successful otherwise it returns false.</returns>
        public static bool SetWsusUpdateExpired(UpdateView updateView, Expired changedExpired)
        {
            // Expires each WSUS entry of the view on the server and in the catalog. The result
            // comes from the last entry, and any exception is logged and turns into false.
            bool ret = false;
            try
            {
                if (updateView == null)
                {
                    return ret;
                }

                if (updateView.WSUSUpdateExist)
                {
                    for (int i = 0; i < updateView.WSUSUpdateList.Count; i++)
                    {
                        ret = SetWsusUpdateExpired(updateView.Name, updateView.MachineType, updateView.Arch, updateView.WSUSUpdateList[i].ID, changedExpired);
                    }
                }         
            }
            catch (Exception)
            {
                log.Info("SetWsusUpdateExpired: Fail to set the wsus update's expire flag");
            }
            return ret;
        }


        /// <summary>
        /// Sets wsus update's expired flag for a given updateName.
        /// </summary>
        ///
        /// <param name="name">The name of ibm update wanted to set its expired flag.</param>
        /// <returns>true if successful otherwise it returns false.</returns>
        public static bool SetWsusUpdateExpired(string name, string machineType, UpdateArch arch, string id, Expired changedExpired)
        {
            // Returns false for empty strings or an arch of None. The server must accept the
            // expire request before the local flag changes, so a refused request leaves the
            // catalog unchanged.
            bool ret = false;

            try
            {
                if (name == "" || machineType == "" || arch == UpdateArch.None || id == "")
                {
                    return ret;
                }

                object obj = null;
                string msg = "";

                if (GetUpdatesFromHashtable(name, machineType, arch, Locations.WSUS, id, out obj))
                {
                    // The PackageId is the WSUS update GUID assigned in CreateWsusUpdate, which is
                    // what the server call expects.
                    if (WSUSManagement.PublishExpireUpdateToWSUS(((WsusUpdate)obj).PackageId, out msg))
                    {
                        ((WsusUpdate)obj).IsExpired = changedExpired;

                        if (SetUpdatesPropertyInHashtable(name, machineType, arch, Locations.WSUS, obj, id))
                        {
                            ret = true;
                        }
                    }
                }
            }
            catch (XmlException)
            {
                log.Info("SetWsusUpdateExpired: Fail to set the wsus update's expire property");
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Sets the list of wsus update's expired flag for a given updateName.
        /// </summary>
        ///
        /// <param name="updateIdList">The identities of ibm updates wanted to set their expired flag.</param>
        /// <returns>true if successful otherwise it returns false.</returns>
        public static bool SetWsusUpdateExpiredByNameMachineList(List<UpdateIdentity> updateIdList, string machineType, Expired changedExpired, out string retMsg)
        {
            // Expires a batch of WSUS entries. ret becomes true once any entry is updated and
            // never goes back to false, so one success among many failures still returns true.
            // Each refused expire appends "Fail to expire update: name, reason" to retMsg, while
            // entries missing from the catalog add nothing to it.
            bool ret = false;

            retMsg = "";

            try
            {
                // A null list or an empty machine type returns false with an empty retMsg.
                if (updateIdList == null || machineType == "")
                {
                    return ret;
                }

                object obj = null;

                string msg = "";

                foreach (UpdateIdentity updateID in updateIdList)
                {
                    if (GetUpdatesFromHashtable(updateID.name, machineType, updateID.arch, Locations.WSUS, updateID.wsusId, out obj))
                    {
                        if (WSUSManagement.PublishExpireUpdateToWSUS(((WsusUpdate)obj).PackageId, out msg))
                        {
                            ((WsusUpdate)obj).IsExpired = changedExpired;

                            if (SetUpdatesPropertyInHashtable(updateID.name, machineType, updateID.arch, Locations.WSUS, obj, updateID.wsusId))
                            {
                                ret = true;
                            }
                        }
                        else
                        {
                            // msg is reused: the server's reason from the out parameter is wrapped
                            // with the update name before it is appended to retMsg.
                            msg = "Fail to expire update: " + updateID.name + ", " + msg;
                            retMsg = retMsg + msg;
                        }
                    }

                }
            }
            catch (Exception)
            {
                log.Info("SetWsusUpdateExpiredByNameMachineList: Fail to set the wsus update's expire property");
                return ret;
            }

            return ret;
        }


        public static bool SetWsusUpdateExpiredByMachine(string machineType, Expired changedExpired)
        {
            // Walks the machine type's views and, for each WSUS entry found, asks the server to
            // expire it before storing the flag. Views repeat a group once per local copy, so the
            // same group can be processed more than once.
            bool ret = false;

            try
            {
                if (machineType == "")
                {
                    return ret;
                }

                object obj = null;

                string msg = "";

                List<UpdateView> updateViewList = GetUpdateViewListByMachineType(machineType);
                if (updateViewList != null && updateViewList.Count > 0)
                {
                    foreach (UpdateView updateView in updateViewList)
                    {
                        if (GetUpdatesFromHashtable(updateView.Name, machineType, updateView.Arch, Locations.WSUS, "", out obj))
                        {
                            if (WSUSManagement.PublishExpireUpdateToWSUS(((WsusUpdate)obj).PackageId, out msg))
                            {
                                ((WsusUpdate)obj).IsExpired = changedExpired;
                                if (SetUpdatesPropertyInHashtable(updateView.Name, machineType, updateView.Arch, Locations.WSUS, obj, ""))
                                {
                                    ret = true;
                                }
                            }
                        }

                    }
                }
            }
            catch (XmlException)
            {
                log.Info("SetWsusUpdateExpiredByMachine: Fail to set the wsus update's expire property");
                return ret;
            }

            return ret;
        }

        #endregion

        #region WSUS

        /// <summary>
        /// Synchronize the updateView property with WSUS
        /// </summary>
        /// <param name="updateView"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool SynWSUSupdate(UpdateView updateView, out string msg)
        {
            // Refreshes the WSUS part of the view's group from the server. A null view returns
            // false with an empty msg.
            bool ret = false;

            msg = "";

            try
            {
                if (updateView == null)
                {
                    return ret;
                }

                ret = SynWSUSupdateByNameMachine(updateView.Name, updateView.MachineType, updateView.Arch, out msg);                
            }
            catch (XmlException)
            {
            }

            return ret;
        }
        /// <summary>
        /// Synchronize an update's properties with local database and wsus.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="machineType"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool SynWSUSupdateByNameMachine(string name, string machineType, UpdateArch arch, out string msg)
        {
            // Asks the server for updates matching the name and machine type. On failure the
            // cached WSUS part is left as it is. On success the cached part is dropped and only
            // the first returned update whose architecture matches arch is added back. If none
            // matches, the group has no WSUS part afterwards and the result is false.
            bool ret = false;
            List<Microsoft.UpdateServices.Administration.IUpdate> WSUSUpdates = null;
            msg = "";

            if (WSUSManagement.GetIBMUpdatesByNameMachineType(name, machineType, out WSUSUpdates, out msg) == false)
            {
                return false;
            }
            else
            {
                // Removing before re-adding means entries the server no longer reports disappear
                // from the catalog.
                DeleteUpdatesToHashtable(name, machineType, arch, Locations.WSUS);
                if (WSUSUpdates != null && WSUSUpdates.Count > 0)
                {
                    int i = 0;
                    for (i = 0; i < WSUSUpdates.Count; i++)
                    {
                        // GetWsusUpdateArch downloads and parses metadata for each candidate, so
                        // each loop step may involve a server round trip and a temporary file.
                        if (GetWsusUpdateArch(WSUSUpdates[i].Id.UpdateId.ToString(), WSUSUpdates[i].Description) != arch)
                        {
                            continue;
                        }

                        WsusUpdate wsusUpdate = CreateWsusUpdate(WSUSUpdates[i]);
                        ret = AddWSUSUpdatePackage(machineType, wsusUpdate);
                        // Stops after the first match, so at most one WSUS entry is rebuilt by
                        // this method even if the server returned several.
                        break;
                    }
                    // The loop index reaching Count means no update matched the architecture.
                    if (i == WSUSUpdates.Count)
                    {
                        ret = false;
                    }
                }
            }

            return ret;
        }

        public static bool SynWSUSupdateByNameMachineList(List<UpdateIdentity> updateIdList, string machineType, out string msg)
        {
            // Refreshes WSUS entries for a set of identities within one machine type. When the
            // query fails, a null list gives false; an empty list clears the named groups' WSUS
            // parts and gives true; any other list gives false with the catalog unchanged.
            bool ret = true;

            msg = "";
            List<Microsoft.UpdateServices.Administration.IUpdate> WSUSUpdateList = new List<Microsoft.UpdateServices.Administration.IUpdate>();


            if (WSUSManagement.GetIBMUpdatesByMachineType(machineType, out WSUSUpdateList, out msg) == false)
            {
                if (WSUSUpdateList == null)
                {
                    return false;
                }
                if (WSUSUpdateList.Count == 0)
                {
                    RemoveWSUSUpdatePackageByNameMachineList(updateIdList, machineType);
                    return true;
                }
                return false;
            }
            else
            {
                // After a successful query, every named group loses its WSUS part first. Then each
                // server update whose name and architecture equal one of the identities is added
                // back. The result comes from the last add, and stays true when nothing matched.
                RemoveWSUSUpdatePackageByNameMachineList(updateIdList, machineType);
                if (WSUSUpdateList != null && WSUSUpdateList.Count > 0)
                {
                    foreach (Microsoft.UpdateServices.Administration.IUpdate update in WSUSUpdateList)
                    {
                        // Each server update is converted, including its metadata download, before
                        // it is compared with the identities.
                        WsusUpdate wsusUpdate = CreateWsusUpdate(update);
                        for (int i = 0; i < updateIdList.Count; i++)
                        {
                            if (wsusUpdate.Name == updateIdList[i].name && wsusUpdate.Arch == updateIdList[i].arch)
                            {
                                ret = AddWSUSUpdatePackage(machineType, wsusUpdate);
                            }
                        }                       
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same pattern for a whole machine type: a successful query rebuilds every group's WSUS
        /// part from the server list. A failed query with an empty list clears the WSUS parts and
        /// returns true; a failed query with a null list returns false; a failed query with a
        /// non-empty list changes nothing and returns the initial true.
        /// </summary>
        public static bool SynWSUSupdateByMachine(string machineType, out string msg)
        {
            bool ret = true;

            msg = "";
            List<Microsoft.UpdateServices.Administration.IUpdate> WSUSUpdateList = new List<Microsoft.UpdateServices.Administration.IUpdate>();


            if (WSUSManagement.GetIBMUpdatesByMachineType(machineType, out WSUSUpdateList, out msg) == false)
            {
                if (WSUSUpdateList == null)
                {
                    return false;
                }
                if (WSUSUpdateList.Count == 0)
                {
                    RemoveWSUSUpdatePackageByMachine(machineType);
                    return true;
                }
            }
            else
            {
                RemoveWSUSUpdatePackageByMachine(machineType);
                if (WSUSUpdateList != null && WSUSUpdateList.Count > 0)
                {
                    foreach (Microsoft.UpdateServices.Administration.IUpdate update in WSUSUpdateList)
                    {
                        WsusUpdate wsusUpdate = CreateWsusUpdate(update);
                        // Each add goes through AddUpdatesToHashtable, which groups by WSUS name
                        // and architecture and keeps each group's list sorted by version.
                        ret = AddWSUSUpdatePackage(machineType, wsusUpdate);
                    }
                }
            }

            return ret;
        }      

        #region WSUS server cert and connection

        /// <summary>
        /// Test outbound connection with WSUS
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="ssl"></param>
        /// <param name="state">Outbound state.
        /// 0: WSUS server is not installed or is not started now.
        /// 1: WSUS is installed and is started now but wrong ip address or port or ssl is used.</param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool TestWSUSServerConnection(string ip, int port, bool ssl, out int state, out string msg)
        {
            // Pure pass-through to WSUSManagement. The initial assignments only satisfy the out
            // rules, because the callee sets both values.
            state = 0;
            msg = "";

            return WSUSManagement.TestConnectionWithWSUS(ip, port, ssl, out state, out msg);
        }

        /// <summary>
        /// Create self-signed certificate for local WSUS server
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="ssl"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool CreateSelfWsusServerCertificate(string ip, int port, bool ssl, out string msg)
        {
            // Creates a self-signed certificate only when the connection test succeeds and reports
            // a non-zero state. State 0 means the server is not installed or not running, so
            // nothing is created and false is returned.
            bool ret = false;
            int state = 0;
            msg = "";

            if (WSUSManagement.TestConnectionWithWSUS(ip, port, ssl, out state, out msg))
            {
                if (state == 0)
                {
                    ret = false;
                }
                else
                {
                    // The true flag selects the self-signed path, so no certificate file or
                    // password is passed.
                    ret = WSUSManagement.CreateWSUSCertificate(ip, port, ssl, true, null, null, out msg);
                }
            }
            return ret;
        }
        /// <summary>
        /// Create other WSUS certificate from thrid party
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="ssl"></param>
        /// <param name="path"></param>
        /// <param name="password"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool CreateThirdWsusServerCertificate(string ip, int port, bool ssl, string path, string password, out string msg)
        {
            // Same gating as the self-signed variant, but the certificate comes from the file at
            // path, protected by password.
            bool ret = false;
            int state = 0;
            msg = "";

            if (WSUSManagement.TestConnectionWithWSUS(ip, port, ssl, out state, out msg))
            {
                if (state == 0)
                {
                    ret = false;
                }
                else
                {
                    ret = WSUSManagement.CreateWSUSCertificate(ip, port, ssl, false, path, password, out msg);
                }
            }
            return ret;
        }

        /// <summary>
        /// Get the WSUS server certificate inforamtion
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="ssl"></param>
        /// <param name="issuer"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static bool GetWsusServerCertificateInfo(string ip, int port, bool ssl, out string issuer, out string date)
        {
            // Returns the issuer and date only when the server answers with a non-zero state and
            // the certificate lookup succeeds; otherwise both stay empty and the result is false.
            bool ret = false;
            int state = 0;
            string msg = "";
            issuer = "";
            date = "";

            if (WSUSManagement.TestConnectionWithWSUS(ip, port, ssl, out state, out msg))
            {
                if (state == 0)
                {
                    ret = false;
                }
                else if (WSUSCertificate.GetWSUSCertInfo(ip, port, ssl))
                {
                    // The lookup publishes its result through static properties, so these reads
                    // must directly follow a successful GetWSUSCertInfo call.
                    issuer = WSUSCertificate.CertInfoIssuer;
                    date = WSUSCertificate.CertInfoDate;
                    ret = true;
                }
            }
            return ret;
        }



        public static bool TestOutboundConnection(string host, int port, bool auth, string userName, string pwd, out string msg)
        {
            // Configures the shared static InternetConnection before testing. These settings stay
            // in place after the call and affect later users of InternetConnection.
            InternetConnection.HostName = host;
            InternetConnection.Port = port;
            InternetConnection.Authenticate = auth;
            // Credentials are written only when authentication is on; with auth false, any user
            // name and password stored by an earlier call stay in InternetConnection.
            if (auth == true)
            {
                InternetConnection.AuthUserName = userName;
                InternetConnection.AuthUserPassword = pwd;
            }

            return InternetConnection.TestConnection(out msg);
        }

        /// <summary>
        /// Check the system connection whether you can connect internet.
        /// We suppose the connection is OK, when you can connect LAN WSUS server with or without proxy server 
        /// or you can connect the internet.
        /// </summary>
        /// <returns></returns>
        public static bool CheckOutboundConnection()
        {
            // Maps the configured connectivity choice to a yes or no answer: 2 and 3 give true, 1
            // gives false, and any other value also gives false. No network test is made here.
            bool ret = false;

            int choose = ConfigurationManagement.GetnetConnectivityChoose();
            if (choose == 2)
            {
                ret = true;
            }
            else if (choose == 3)
            {
                ret = true;
            }
            else if (choose == 1)
            {
                ret = false;
            }
            return ret;
        }

        public static bool CheckWsusServerConnection(out int state, out string msg)
        {
            // Always reports state 0 and success without contacting any server.
            state = 0;//wsus is not installed or not started. 1, information is wrong.
            msg = "";
            return true;
        }

        #endregion

        #endregion

   
        #region update repository

        /// <summary>
        /// Delete updates form repository include the memory and file.
        /// </summary>
        /// <param name="updateIdList">Updates's identity, including the name local id and arch</param>
        /// <param name="machineType"></param>
        /// <param name="msg">Return all fails message for every failed updates;</param>
        /// <returns></returns>
        public static bool DeleteUpdatesFromRepository(List<UpdateIdentity> updateIdList, string machineType, out string msg)
        {
            // Removes each identity from the catalog and, for its local copy, from disk. For a
            // local copy, the catalog entry goes first, then its XML file, then sibling files
            // named after the local ID with .exe, .zip, .chg and .txt suffixes. The remote entry
            // matching remoteId and the WSUS entry matching wsusId are removed from the catalog
            // only. Failures are reported through msg. The final WSUS step sets ret to true on
            // both branches, so the return value is true for any non-empty list and false for an
            // empty one.
            bool ret = false;

            string fileName = "";
            string filePath = "";
            string file = "";

            object obj = null;

            UpdateBase localUpdate = null;

            string strMsg = "";

            msg = "";

            foreach (UpdateIdentity info in updateIdList)
            {
                // The local object is needed before its removal, because its XML file name and
                // folder are read from it.
                if (GetUpdatesFromHashtable(info.name, machineType, info.arch, Locations.LOCAL, info.localId, out obj))
                {
                    localUpdate = (UpdateBase)obj;

                    fileName = localUpdate.XMLFileName;
                    filePath = localUpdate.FolderPath;
                    file = filePath + "\\" + fileName;

                    #region hashtable

                    if (DeleteUpdatesToHashtable(info.name, machineType, info.arch, Locations.LOCAL, info.localId))
                    {
                        #region delete according to the Packages.xml file
                        string tmpMsg = "";
                        // The sibling payload files are deleted only after the XML file was
                        // deleted, and their results are ignored because most packages have only
                        // some of these files.
                        if (RepositoryManagement.DeleteUpdate(file, out tmpMsg))
                        {
                            string tPath = "";
                            file = filePath + "\\" + info.localId + ".exe";
                            RepositoryManagement.DeleteUpdate(file, out tPath);//delete Payload

                            file = filePath + "\\" + info.localId + ".zip";
                            RepositoryManagement.DeleteUpdate(file, out tPath);//Delete Payload

                            file = filePath + "\\" + info.localId + ".chg";
                            RepositoryManagement.DeleteUpdate(file, out tPath);//delete Payload

                            file = filePath + "\\" + info.localId + ".txt";
                            RepositoryManagement.DeleteUpdate(file, out tPath);//delete Payload

                            ret = true;
                        }

                        // Any message from the XML file deletion is kept in msg, even when that
                        // deletion succeeded.
                        msg = msg + tmpMsg;

                        #endregion
                    }
                    else
                    {
                        ret = false;
                        msg = msg + "Remove Remote Updates:\"" + info.name + "\" failed;";
                    }

                    #endregion
                }

                // The WEB removal needs remoteId to match the stored remote ID; a group with no
                // remote part counts as success.
                if(DeleteUpdatesToHashtable(info.name, machineType, info.arch, Locations.WEB, info.remoteId))
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                    msg = msg + "Remove Remote Updates:\"" + info.name + "\" failed;";
                }

                if (DeleteUpdatesToHashtable(info.name, machineType, info.arch, Locations.WSUS, info.wsusId))
                {
                    ret = true;
                }
                else
                {
                    ret = true;
                }
            }
            return ret;
        }

        #endregion
 
        #endregion

        #region Get xml node

        /// <summary>
        /// Reads a UXSP element into a UXSPInfo by walking the navigator through its children in a
        /// fixed order: Name, Description, MachineTypes, OSTypes. A missing child leaves the
        /// navigator where it was, so the next Value read takes text from the wrong element.
        /// Enum.Parse throws when the element name is not a PackageType member, and any other
        /// package type returns null.
        /// </summary>
        private static UXSPInfo GetUXSPByNode(XPathNavigator nodeNavigator)
        {
            PackageType packtype = (PackageType)Enum.Parse(typeof(PackageType), nodeNavigator.Name);

            if (packtype == PackageType.UXSP)
            {
                UXSPInfo updateInfo = new UXSPInfo();
                
                updateInfo.ID = nodeNavigator.GetAttribute(IDAtt, string.Empty);
                updateInfo.Version = nodeNavigator.GetAttribute(VersionAtt, string.Empty);

                // MoveToChild moves from the package element onto its Name child, so later sibling
                // moves happen at the child level.
                nodeNavigator.MoveToChild(NameNode, string.Empty);
                updateInfo.Name = nodeNavigator.Value;

                nodeNavigator.MoveToNext(DescriptionNode, string.Empty);
                updateInfo.Description = nodeNavigator.Value;

                nodeNavigator.MoveToNext(MachineTypesNode, string.Empty);

                ///Move to OSTypes Node
                nodeNavigator.MoveToNext(OSTypesNode, string.Empty);
                // GetOSTypeListFromNode returns with the navigator back on OSTypes, which is why a
                // single MoveToParent after it reaches the package element.
                updateInfo.OSTypeList = GetOSTypeListFromNode(nodeNavigator);

                // Get back to the package node
                nodeNavigator.MoveToParent();

                return updateInfo;
            }

            return null;
        }

        /// <summary>
        /// Same child order as the UXSP reader, with Version, BuildNum and ReleaseTime taken as
        /// attributes. The caller's navigator ends back on the package element; GetAttribute
        /// returns an empty string for a missing attribute, which ConvertStringToDateTime turns
        /// into default(DateTime).
        /// </summary>
        private static IndividualInfo GetIndividualByNode(XPathNavigator nodeNavigator)
        {
            PackageType packtype = (PackageType)Enum.Parse(typeof(PackageType), nodeNavigator.Name);

            if (packtype == PackageType.Individual)
            {
                IndividualInfo updateInfo = new IndividualInfo();

                updateInfo.ID = nodeNavigator.GetAttribute(IDAtt, string.Empty);

                updateInfo.Version = nodeNavigator.GetAttribute(VersionAtt, string.Empty);

                updateInfo.BuildNumber = nodeNavigator.GetAttribute(BuildNumAtt, string.Empty);
              
                string dateTime = nodeNavigator.GetAttribute(ReleaseTimeAtt, string.Empty);
                // Release time uses the hand-written parser below, which matches the format
                // ConvertDateTimeToString writes.
                updateInfo.ReleaseTime = ConvertStringToDateTime(dateTime);

                nodeNavigator.MoveToChild(NameNode, string.Empty);
                updateInfo.Name = nodeNavigator.Value;

                nodeNavigator.MoveToNext(DescriptionNode, string.Empty);
                updateInfo.Description = nodeNavigator.Value;

                nodeNavigator.MoveToNext(MachineTypesNode, string.Empty);

                // Get back to the package node
                nodeNavigator.MoveToParent();

                return updateInfo;
            }

            return null;
        }

        /// <summary>
        /// Parses "yyyy-mm-dd" or "yyyy-mm-ddThh:mm:ss" by cutting at each '-', 'T' and ':' in
        /// turn. For "…-03-15T08:05:09", the day is "15", the hour "08", the minute "05", and the
        /// second runs to the end, "09". An empty string, a missing separator (Substring then
        /// receives a negative length), a fractional second such as "09.5", or a trailing zone
        /// letter all end in default(DateTime).
        /// </summary>
        private static DateTime ConvertStringToDateTime( string dateTime)
        {
            try
            {
                if (dateTime.Length > 0)
                {
                    int curPos = dateTime.IndexOf("-");
                    string year = dateTime.Substring(0, curPos);

                    curPos++;
                    int secondPos = dateTime.IndexOf("-", curPos);
                    string month = dateTime.Substring(curPos, secondPos - curPos);

                    curPos = secondPos;
                    curPos++;
                    secondPos = dateTime.IndexOf("T", curPos);
                    // No 'T' after the day means a date-only value, so the day runs to the end of
                    // the string and the time is midnight.
                    if (secondPos == (-1))
                    {
                        //yyyy-mm-dd
                        string day = dateTime.Substring(curPos, dateTime.Length - curPos);
                        return new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
                    }
                    else
                    {
                        //yyyy-mm-ddThh:mm:ss
                        string day = dateTime.Substring(curPos, secondPos - curPos);

                        curPos = secondPos;
                        curPos++;
                        secondPos = dateTime.IndexOf(":", curPos);
                        string hour = dateTime.Substring(curPos, secondPos - curPos);

                        curPos = secondPos;
                        curPos++;
                        secondPos = dateTime.IndexOf(":", curPos);
                        string minute = dateTime.Substring(curPos, secondPos - curPos);

                        curPos = secondPos;
                        curPos++;
                        string second = dateTime.Substring(curPos, dateTime.Length - curPos);

                        return new DateTime(int.Parse(year), int.Parse(month), int.Parse(day), int.Parse(hour), int.Parse(minute), int.Parse(second));
                    }
                }
                else
                { return new DateTime(); }
            }
            catch (FormatException)
            {
                DateTime err = new DateTime();
                return err;
            }
             catch (ArgumentOutOfRangeException)
            {
                DateTime err = new DateTime();
                return err;
            }

        }

        /// <summary>
        /// Writes the inverse of ConvertStringToDateTime as zero-padded "yyyy-MM-ddTHH:mm:ss" in
        /// 24-hour time. For example, 8:05:09 becomes "08:05:09". Milliseconds and DateTimeKind are
        /// dropped, so a round trip loses sub-second precision.
        /// </summary>
        private static string ConvertDateTimeToString(DateTime datetime)
        {
            string year = string.Format("{0:D4}", datetime.Year);
            string month = string.Format("{0:D2}", datetime.Month);
            string day = string.Format("{0:D2}", datetime.Day);
            string date = year + "-" + month + "-" + day;

            string hour = string.Format("{0:D2}", datetime.Hour);
            string minute = string.Format("{0:D2}", datetime.Minute);
            string second = string.Format("{0:D2}", datetime.Second);
            string time = hour + ":" + minute + ":" + second;

            string dateTime = date + "T" + time;

            return dateTime;
        }

        /// <summary>
        /// Reads each MachineType child's attributes. Expired must be an Expired member name or
        /// number, and IsSelected and IsExisted must be "True" or "False" in any case. Otherwise
        /// Enum.Parse or Boolean.Parse throws, and this method does not catch it. After the loop
        /// the navigator goes back up to the MachineTypes element.
        /// </summary>
        private static List<MachineTypeInfo> GetMachineTypeListFromNode(XPathNavigator machinesNode)
        {
            List<MachineTypeInfo> machineTypeList = new List<MachineTypeInfo>();

            // GEt individual machine type nodes
            machinesNode.MoveToFirstChild();
            do
            {
                MachineTypeInfo machineInfo = new MachineTypeInfo();

                machineInfo.Type = machinesNode.GetAttribute(TypeAtt, string.Empty);

                string expired = machinesNode.GetAttribute(ExpiredAtt, string.Empty);
                // ConvertMachineTypeListToXML writes this attribute with the enum's ToString, so
                // its names parse back here.
                machineInfo.IsExpired = (Expired)Enum.Parse(typeof(Expired), expired);

                string isSelected = machinesNode.GetAttribute(IsSelectedAtt, string.Empty);
                machineInfo.IsSeleted = Boolean.Parse(isSelected);

                machineInfo.FolderName = machinesNode.GetAttribute(FolderNameAtt, string.Empty);

                string isExisted = machinesNode.GetAttribute(IsExistedAtt, string.Empty);
                machineInfo.IsExisted = Boolean.Parse(isExisted);

                machineTypeList.Add(machineInfo);
            }
            while (machinesNode.MoveToNext());

            // Get back to the package node
            machinesNode.MoveToParent();

            return machineTypeList;
        }

        /// <summary>
        /// Each OSType element's text is parsed with Enum.Parse, which accepts either a member name
        /// or a numeric string. This matters because ConvertOSListToXML writes the integer value.
        /// The navigator returns to the OSTypes element afterwards.
        /// </summary>
        private static List<OperatingSystemType> GetOSTypeListFromNode(XPathNavigator osTypesNode)
        {
            List<OperatingSystemType> osInfoList = new List<OperatingSystemType>();
            // GEt individual os type nodes
            osTypesNode.MoveToFirstChild();
            do
            {
                OperatingSystemType osInfo= OperatingSystemType.None;

                string osType = osTypesNode.Value;

                osInfo=(OperatingSystemType)Enum.Parse(typeof(OperatingSystemType), osType);

                osInfoList.Add(osInfo);
            }
            while (osTypesNode.MoveToNext());

            // Get back to the package node
            osTypesNode.MoveToParent();
            return osInfoList;
        }

        /// <summary>
        /// Reads each Package child's ID and Version attributes, then its Name and Description. The
        /// MoveToParent inside the loop climbs from Description back to the Package element so that
        /// MoveToNext reaches the following Package.
        /// </summary>
        private static List<IndividualInfo> GetPackageListFromNode(XPathNavigator packagesNode)
        {
            List<IndividualInfo> packageList = new List<IndividualInfo>();

            // GEt individual package nodes
            packagesNode.MoveToFirstChild();
            do
            {
                IndividualInfo package = new IndividualInfo();

                package.ID = packagesNode.GetAttribute(IDAtt, string.Empty);

                package.Version = packagesNode.GetAttribute(VersionAtt, string.Empty);

                // As in the package readers, Name must come before Description, because
                // Description is found by moving forward from Name.
                packagesNode.MoveToChild(NameNode, string.Empty);
                package.Name = packagesNode.Value;

                packagesNode.MoveToNext(DescriptionNode, string.Empty);
                package.Description = packagesNode.Value;

                packageList.Add(package);

                // Get back to the package node
                packagesNode.MoveToParent();
            }
            while (packagesNode.MoveToNext());

            // Get back to the package node
            packagesNode.MoveToParent();

            return packageList;
        }

        /// <summary>
        /// Reads each Ordered element's three children in their written order. OS type and
        /// architecture are stored as integers, which Enum.Parse accepts. Unlike the other readers,
        /// this one does not climb back at the end, so the caller's navigator is left on the last
        /// Ordered element.
        /// </summary>
        private static List<OrderedInfo> GetOrderedInfoListFromNode(XPathNavigator orderedListNode)
        {
            List<OrderedInfo> orderedList = new List<OrderedInfo>();
            // GEt individual ordered nodes
            orderedListNode.MoveToFirstChild();
            do
            {
                OrderedInfo orderedInfo = new OrderedInfo();

                orderedListNode.MoveToChild(OrderedMachineTypeNode, string.Empty);
                orderedInfo.MachineType = orderedListNode.Value;

                orderedListNode.MoveToNext(OrderedOperatingSystemNode, string.Empty);
                orderedInfo.OSType =(OperatingSystemType)Enum.Parse(typeof(OperatingSystemType), orderedListNode.Value);

                orderedListNode.MoveToNext(OrderedOSArchitectureNode, string.Empty);
                orderedInfo.OSArc =(OSArchitecture)Enum.Parse(typeof(OSArchitecture), orderedListNode.Value);

                // Get back to the package node
                orderedListNode.MoveToParent();

                orderedList.Add(orderedInfo);
           }
            while (orderedListNode.MoveToNext());

            return orderedList;
        }

        #endregion

        #region Write node

        /// <summary>
        /// write the update information to XML.
        /// </summary>
        /// <param name="package">package information that will be aded in the xml.</param>
        private static void AddUpdateInfoIntoXML(UpdateBase package)
        {
            // Appends one package element to PackagesRecord.xml under lockObj. When the file does
            // not exist, this call only creates an empty record file and the package passed in is
            // not written. Sequence packages add nothing to the file.
            if (File.Exists(FileMgmName))
            {
                bool lockWasTaken = false;
                try
                {
                    // This Monitor.Enter overload sets lockWasTaken only once the lock is held, so
                    // the finally block never calls Exit for a lock it does not own.
                    Monitor.Enter(lockObj, ref lockWasTaken);

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(FileMgmName);

                    XmlNode rootNode = xmlDoc.SelectSingleNode("//" + RootNodeName);
                    // A record file without the root element is saved, deleted and recreated
                    // empty, and the in-memory updateList is reset. The document is then reloaded
                    // from the new file so the append below has a root to attach to.
                    if (rootNode == null)
                    {
                        xmlDoc.Save(FileMgmName);
                        File.Delete(FileMgmName);
                        CreateManagementFile();
                        updateList = new List<UpdateBase>();
                        xmlDoc.Load(FileMgmName);
                        rootNode = xmlDoc.SelectSingleNode("//" + RootNodeName);
                    }

                    switch (package.Packagetype)
                    {
                        case PackageType.Individual:
                            IndividualInfo packageInd = package as IndividualInfo;

                            XmlElement individualNode = xmlDoc.CreateElement(IndividualNode);
                            individualNode.SetAttribute(IDAtt, packageInd.ID);
                            individualNode.SetAttribute(VersionAtt, packageInd.Version);
                            individualNode.SetAttribute(BuildNumAtt, packageInd.BuildNumber);
                            // Written with ConvertDateTimeToString so that GetIndividualByNode can
                            // parse it back with ConvertStringToDateTime.
                            individualNode.SetAttribute(ReleaseTimeAtt, ConvertDateTimeToString(packageInd.ReleaseTime));

                            XmlElement nameNode1 = xmlDoc.CreateElement(NameNode);
                            nameNode1.InnerText = packageInd.Name;
                            individualNode.AppendChild(nameNode1);

                            XmlElement descNode1 = xmlDoc.CreateElement(DescriptionNode);
                            descNode1.InnerText = packageInd.Description;
                            individualNode.AppendChild(descNode1);

                            rootNode.AppendChild(individualNode);
                            break;

                        case PackageType.UXSP:
                            UXSPInfo packageUXSP = package as UXSPInfo;
                            XmlElement uxspNode = xmlDoc.CreateElement(UXSPNode);
                            uxspNode.SetAttribute(IDAtt, packageUXSP.ID);
                            uxspNode.SetAttribute(VersionAtt, packageUXSP.Version);

                            XmlElement nameNode2 = xmlDoc.CreateElement(NameNode);
                            nameNode2.InnerText = packageUXSP.Name;
                            uxspNode.AppendChild(nameNode2);

                            XmlElement descNode2 = xmlDoc.CreateElement(DescriptionNode);
                            descNode2.InnerText = packageUXSP.Description;
                            uxspNode.AppendChild(descNode2);

                            // A UXSP element gets an OSTypes child, not a MachineTypes child; the
                            // local variable name says "machine" but the element holds OS types.
                            XmlElement machineNode2 = ConvertOSListToXML(packageUXSP.OSTypeList, xmlDoc);
                            uxspNode.AppendChild(machineNode2);

                            rootNode.AppendChild(uxspNode);
                            break;

                        case PackageType.SeqPackage:

                            break;
                    }

                    // Save the xml file
                    xmlDoc.Save(FileMgmName);

                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(lockObj);
                    }
                }
            }
            else
            {
                CreateManagementFile();
            }
        }

        /// <summary>
        /// Delete a update form tage "SystemUpdatePackages" of PackagesRecord.xml
        /// </summary>
        /// <param name="updateID"></param>
        /// <param name="packtype"></param>
        private static void DeleteUpdateInfoFromXML(string updateID,PackageType packtype)
        {
            // Removes a package element by ID from PackagesRecord.xml under lockObj. A file
            // without a root is recreated empty and nothing is removed. A missing file is only
            // recreated. Sequence packages are not stored in this file, so their case does
            // nothing.
            if (File.Exists(FileMgmName))
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(lockObj, ref lockWasTaken);

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(FileMgmName);

                    XmlNode rootNode = xmlDoc.SelectSingleNode("//" + RootNodeName);
                    if (rootNode == null)
                    {
                        xmlDoc.Save(FileMgmName);
                        File.Delete(FileMgmName);
                        CreateManagementFile();
                        updateList = new List<UpdateBase>();
                        xmlDoc.Load(FileMgmName);
                        rootNode = xmlDoc.SelectSingleNode("//" + RootNodeName);
                    }
                    else
                    {
                        switch (packtype)
                        {
                            case PackageType.Individual:
                                // The "//" query searches the whole document. RemoveChild on the
                                // root then requires the found element to be a direct child of the
                                // root, as AddUpdateInfoIntoXML creates them.
                                XmlNode individualNode = rootNode.SelectSingleNode("//" + IndividualNode + "[@ID='" + updateID + "']");
                                rootNode.RemoveChild(individualNode);
                                break;

                            case PackageType.UXSP:
                                XmlNode uxspNode = rootNode.SelectSingleNode("//" + UXSPNode + "[@ID='" + updateID + "']");
                                rootNode.RemoveChild(uxspNode);
                                break;
                            case PackageType.SeqPackage:

                                break;
                        }

                        // Save the xml file
                        xmlDoc.Save(FileMgmName);
                    }
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(lockObj);
                    }
                }
            }
            else
            {
                CreateManagementFile();
            }
        }


        /// <summary>
        /// Stores enum and bool values through ToString, so they read back through Enum.Parse and
        /// Boolean.Parse ("True" or "False") in GetMachineTypeListFromNode.
        /// </summary>
        private static XmlElement ConvertMachineTypeListToXML(List<MachineTypeInfo> machineTypeList, XmlDocument doc)
        {
            XmlElement fatherNode = doc.CreateElement(MachineTypesNode);

            foreach (MachineTypeInfo info in machineTypeList)
            {
                XmlElement machineNode = doc.CreateElement(MachineTypeNode);
                machineNode.SetAttribute(TypeAtt, info.Type);
                machineNode.SetAttribute(ExpiredAtt, info.IsExpired.ToString());
                machineNode.SetAttribute(IsSelectedAtt, info.IsSeleted.ToString());
                machineNode.SetAttribute(FolderNameAtt, info.FolderName);
                machineNode.SetAttribute(IsExistedAtt, info.IsExisted.ToString());

                fatherNode.AppendChild(machineNode);
            }
            return fatherNode;
        }

        /// <summary>
        /// Builds an OrderedList element; OS type and architecture are written as integers, not
        /// names, which GetOrderedInfoListFromNode parses back as numeric strings.
        /// </summary>
        private static XmlElement ConvertOrderedListToXML(List<OrderedInfo> orderedList, XmlDocument doc)
        {
            XmlElement fatherNode = doc.CreateElement(OrderedListNode);

            foreach (OrderedInfo info in orderedList)
            { 
                 XmlElement orderNode = doc.CreateElement(OrderedNode);

                 XmlElement orderMachine = doc.CreateElement(OrderedMachineTypeNode);
                 orderMachine.InnerText = info.MachineType;
                 orderNode.AppendChild(orderMachine);

                 XmlElement orderOSType = doc.CreateElement(OrderedOperatingSystemNode);
                 orderOSType.InnerText =((int)info.OSType).ToString();
                 orderNode.AppendChild(orderOSType);

                 XmlElement orderOSArc = doc.CreateElement(OrderedOSArchitectureNode);
                 orderOSArc.InnerText =((int)info.OSArc).ToString();
                 orderNode.AppendChild(orderOSArc);

                 fatherNode.AppendChild(orderNode);
            }
            return fatherNode;        
        }
        /// <summary>
        /// Each OS type is written as its integer value, which GetOSTypeListFromNode reads back as
        /// a numeric string.
        /// </summary>
        private static XmlElement ConvertOSListToXML(List<OperatingSystemType> osList, XmlDocument doc)
        {
            XmlElement fatherNode = doc.CreateElement(OSTypesNode);

            foreach (OperatingSystemType info in osList)
            {

                XmlElement osNode = doc.CreateElement(OSTypeNode);
               

                osNode.InnerText = ((int)info).ToString();
                              
                fatherNode.AppendChild(osNode);
            }
            return fatherNode;
        }
        /// <summary>
        /// Writes ID and Version as attributes and Name then Description as children;
        /// GetPackageListFromNode reads them in that same order.
        /// </summary>
        private static XmlElement ConvertPackageListToXML(List<IndividualInfo> packageIndList, XmlDocument doc)
        {
            XmlElement fatherNode = doc.CreateElement(PackagesNode);

            foreach (IndividualInfo info in packageIndList)
            {
                XmlElement packageNode = doc.CreateElement(PackageNode);
                packageNode.SetAttribute(IDAtt, info.ID);
                packageNode.SetAttribute(VersionAtt, info.Version);

                XmlElement nameNode = doc.CreateElement(NameNode);
                nameNode.InnerText = info.Name;
                packageNode.AppendChild(nameNode);

                XmlElement descNode = doc.CreateElement(DescriptionNode);
                descNode.InnerText = info.Description;
                packageNode.AppendChild(descNode);

                fatherNode.AppendChild(packageNode);
            }
            return fatherNode;
        }

        #endregion

        #region Sep

        /// <summary>
        /// Exec the sep tool, and get the sep command line result.
        /// </summary>
        /// <param name="sepPath1"></param>
        /// <param name="sepPath2"></param>
        /// <param name="machineType"></param>
        /// <param name="arch"></param>
        /// <returns></returns>
        private static int SepToolCompareResult(string sepPath1, string sepPath2, string machineType, string arch)
        {
            ///exec the sep command line to compare the  sep package with the local extract sepPath;
            Process process = new Process();
            // Runs the configured SEP tool's "comparelocal" command on two paths and returns the
            // process exit code. The result is -1 when no tool path is configured or the process
            // cannot be started. The paths are quoted in the argument string, but the machine type
            // and arch are not, so values containing spaces would be split into separate
            // arguments.
            string septoolPath = ConfigurationManagement.GetSeptoolFullName;
            int ret = -1;
            try
            {
                if (septoolPath != "")
                {
                    // The tool receives the first path after -l and the second after -s; the
                    // operating system is fixed to windows.
                    string arg = "comparelocal -l \"" + sepPath1 + "\"" + " -s \"" + sepPath2 + "\"" + " -m " + machineType + " -o windows " + " -a " + arch;
                    process.StartInfo.FileName = septoolPath;
                    process.StartInfo.Arguments = arg;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.Start();
                    // Standard output is redirected, so it is read to the end before WaitForExit;
                    // waiting first could block forever once the pipe buffer fills.
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    ret = process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Fail to invoke the sep tool: " + ex.Message);
            }
            finally
            {
                // The Process object is disposed on every path, including failed starts.
                process.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// Gets sep's result compare with the UXSPi's metadata.
        /// </summary>
        ///
        /// <param name="sep">The sep wanted to compare.</param>
        ///
        /// <returns>Return -1 when the sepPackage is wrong or older than uxspi;
        /// Return 0 when sep=uxspi;
        /// Return 1 when sep newer than uxspi.
        /// </returns>
        private static int SepCompareToUXSPI(Update sep)
        {
            // Compares a SEP's metadata with the extracted UXSPi metadata. Only the SEP's XML file
            // is copied into a fresh "temp/<ID>" folder, relative to the current directory, and
            // that folder is passed to the tool. Exit code 20 or 22 gives 0, 21 gives 1, and 23,
            // any other code, or a failed run gives -1. File.Copy errors are not caught here and
            // reach the caller.
            string sepID = sep.ID;
            string sepPath = sep.FolderPath;
            string machineType = sep.MachineType;
            string arch = "x86";
            int Result = -1;

            string uxspiPath = ConfigurationManagement.GetUXSPiExtractPath;
            int CatIsianResult = -1;//0: catalog is consistent; -1: tool exec faild; 1, need be catalog;

            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);

            // Any "64" in the ID selects x64. For example, an ID with "x64" in it does, and so
            // would any ID whose digits contain 64.
            if (sepID.LastIndexOf("64") > -1)
            {
                arch = "x64";
            }

            
            DirectoryInfo sepDir = null;
            string sepTemp = "temp/" + sepID;
            try
            {
                // A folder left by an earlier run is deleted first, so stale files cannot take
                // part in this comparison.
                if (Directory.Exists(sepTemp))
                {
                    Directory.Delete(sepTemp, true);
                }
                // If the folder cannot be prepared, the method returns -1 without running the
                // tool.
                sepDir = Directory.CreateDirectory(sepTemp);

            }
            catch (Exception ex)
            {
                log.Error("Failed to create the director: " + sepTemp, ex);
                return -1;
            }

            File.Copy(sepPath + "/" + sepID + XMLSuffix, sepDir.FullName + "/" + sepID + XMLSuffix, true);
            sepPath = sepTemp;
            
            ///exec the sep command line to compare the  sep package with the local extract sepPath;
            Result = SepToolCompareResult(sepPath, uxspiPath, machineType, arch);
            log.Info("sep tool compare result, return code: " + Result.ToString());
            // -1 from SepToolCompareResult means the tool did not run, so the result stays -1.
            if (Result != -1)
            {
                if (Result == 20)
                {
                    CatIsianResult = 0;
                }
                else if (Result == 22)
                {
                    CatIsianResult = 0;
                }
                else if (Result == 21)
                {
                    ///return 21 means we need catIsian.
                    CatIsianResult = 1;
                }
                else if (Result == 23)
                {
                    ///return 23 means we need not catIsian.
                    CatIsianResult = (-1);
                }
                else
                {
                    ///return other code means some error, we need not catIsian
                    CatIsianResult = (-1);
                }
            }

            // The temporary copy is removed before returning, on every path that got this far.
            sepDir.Delete(true);
            return CatIsianResult;
        }

        #endregion

        /// <summary>
        /// Gets diff for two sep's metadata.
        /// </summary>
        ///
        /// <param name="sep1">The sep wanted to compare.</param>
        /// <param name="sep2">The sep wanted to compare.</param>
        ///
        /// <returns>Return -1 when the sepPackage is wrong;
        /// Return 0 when sep1 = sep2;
        /// Return 1 when sep1 newer than sep2;
        /// Return 2 when sep1 old then sep2.
        /// </returns>
        private static int SepCompareToSep(Update sep1, Update sep2)
        {
            // Ranks two SEPs with the same tool. Different machine types, or different
            // architectures as derived from "64" in the IDs, give -1 without running it. Exit
            // codes map as 20 to 0 (same), 21 to 1 (first newer), 22 to 2 (first older), and
            // anything else to -1. Each SEP's XML is copied into its own "temp/<ID>" folder first.
            string sepID1 = sep1.ID;
            string sepID2 = sep2.ID;
            string sepPath1 = sep1.FolderPath;
            string sepPath2 = sep2.FolderPath;
            string machineType1 = sep1.MachineType;
            string machineType2 = sep2.MachineType;
            string arch1 = "x86";
            string arch2 = "x86";
            int Result = -1;
            int CatIsianResult = -1;//0: catalog is consistent; -1: tool exec faild; 1, need be catalog;

            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);

            if (machineType1 != machineType2)
            {
                return -1;
            }

            if (sepID1.LastIndexOf("64") > -1)
            {
                arch1 = "x64";
            }
            if (sepID2.LastIndexOf("64") > -1)
            {
                arch2 = "x64";
            }

            if (arch1 != arch2)
            {
                return -1;
            }

            // Both folders are prepared before any copy; a failure on either returns -1.
            DirectoryInfo sepDir1 = null, sepDir2 = null;
            string sepTemp1 = "temp/" + sepID1;
            string sepTemp2 = "temp/" + sepID2;
            try
            {
                if (Directory.Exists(sepTemp1))
                {
                    Directory.Delete(sepTemp1, true);
                }
                sepDir1 = Directory.CreateDirectory(sepTemp1);

                if (Directory.Exists(sepTemp2))
                {
                    Directory.Delete(sepTemp2, true);
                }
                sepDir2 = Directory.CreateDirectory(sepTemp2);


            }
            catch (Exception ex)
            {
                log.Error("Failed to create the director ", ex);
                return -1;
            }

            File.Copy(sepPath1 + "/" + sepID1 + XMLSuffix, sepDir1.FullName + "/" + sepID1 + XMLSuffix, true);
            File.Copy(sepPath2 + "/" + sepID2 + XMLSuffix, sepDir2.FullName + "/" + sepID2 + XMLSuffix, true);

            sepPath1 = sepTemp1;
            sepPath2 = sepTemp2;

            //exec the sep command line to compare the  sep package with the local extract sepPath;
            Result = SepToolCompareResult(sepPath1, sepPath2, machineType1, arch1);
            log.Info("sep tool compare result, return code: " + Result.ToString());
            if (Result != -1)
            {
                if (Result == 20)
                {
                    ///return 20 means same as the old one;
                    CatIsianResult = 0;
                }
                else if (Result == 21)
                {
                    ///return 21 means bigger  as the old one;
                    CatIsianResult = 1;
                }
                else if (Result == 22)
                {
                    ///return 22 means small than  the old one;
                    CatIsianResult = 2;
                }
                else if (Result == 23)
                {
                    CatIsianResult = (-1);
                }
                else
                {
                    ///return other code means some error, we need not catIsian
                    CatIsianResult = (-1);
                }
            }

            sepDir1.Delete(true);
            sepDir2.Delete(true);
            return CatIsianResult;
        }

        /// <summary>
        /// Get the lastest sep from the sep list.
        /// </summary>
        /// <param name="sepList"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        private static UpdateView GetLastestSep(List<UpdateView> sepList, Locations location)
        {
            // Reduces the list pairwise, keeping the running winner. A result of 1 or 0 keeps the
            // current winner, 2 replaces it with the next SEP, and -1 also keeps the current one.
            // For example, with A, B, C: A against B gives 2, so B wins; B against C gives 1, so B
            // stays and is returned. An empty list gives null. A single item is returned without
            // any check.
            UpdateView currentSep = null;
            UpdateView nextSep = null;
            UpdateView lastestSep = null;
            int index = 1;
            int result = 0;

            if (sepList.Count == 1)
            {
                lastestSep = sepList[0];
            }
            else if (sepList.Count > 1)
            {
                lastestSep = currentSep = sepList[0];
                do
                {
                    // Every item after the first must have a copy at the requested location; the
                    // first item that lacks one makes the whole call return null.
                    if (location == Locations.LOCAL && sepList[index].LocalUpdateExist)
                    {
                        nextSep = sepList[index];
                        result = SepCompareToSep(currentSep.LocalUpdate, nextSep.LocalUpdate);
                    }
                    else if (location == Locations.WEB && sepList[index].RemoteUpdateExist)
                    {
                        nextSep = sepList[index];
                        result = SepCompareToSep(currentSep.RemoteUpdate, nextSep.RemoteUpdate);
                    }
                    else
                    {
                        return null;
                    }

                    if (result == 1 || result == 0)
                    {
                        lastestSep = currentSep;
                    }
                    else if (result == 2)
                    {
                        lastestSep = nextSep;
                    }
                    currentSep = lastestSep;
                    index++;
                }
                while (index < sepList.Count);
            }

            return lastestSep;
        }

        #region Sequence

        /// <summary>
        /// Create the sequence update
        /// </summary>
        /// <param name="name"></param>
        /// <param name="machineType"></param>
        /// <param name="id"></param>
        /// <param name="file"></param>
        /// <param name="individualList">refer individual object list</param>
        /// <returns></returns>
        private static bool CreateSequenceUpdate(string name, string machineType, string id, string file,Locations location, List<UpdateView> individualList, out SeqPackageInfo seq)
        {
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);

            log.Info("Create sequence update " + id + " for machine type " + machineType);

            bool ret = true;
            string tmpPath = "";
            string seqPath = "";
            seq = new SeqPackageInfo();

            string msg = "";

            DateTime ver = DateTime.Now;//"1.hh.mm.ss"
            string tmpVer = "1." + ver.ToString("HH.mm.ss");

            // The repository sequence folder must exist or be creatable; otherwise nothing is
            // registered and false is returned.
            ret = BuildUpdateRepositoryMachineTypePath(machineType, PackageType.SeqPackage, out tmpPath, out msg);
            if (!ret)
            {
                return false;
            }
            
            seqPath = file;
            seq.ID = id;
            seq.Version = tmpVer;
            seq.Name = name;
            seq.Description = "This sequence contains " + individualList.Count + " updates.";
            seq.MachineType = machineType;
            seq.FolderPath = tmpPath;
            seq.XMLFileName = seqPath;
            seq.ChangeFile = "";
            seq.ReadMeFile = "";
            
            // A freshly created sequence is marked as present, not expired and not selected, like
            // packages added through AddUpdatePackage.
            seq.IsExisted = true;
            seq.IsExpired = Expired.NO;
            seq.IsSelected = false;

            if (seq != null)
            {
                List<IndividualInfo> indList = new List<IndividualInfo>();
                object objGetFromHash = null;
                UpdateView objInIndividualList = null;
                for (int i = 0; i < individualList.Count; i++)
                {
                    objInIndividualList = individualList[i];
                    // Members are looked up in the catalog by the view's local ID. Views not found
                    // there are skipped, so the sequence can hold fewer packages than were
                    // selected.
                    if (GetUpdatesFromHashtable(objInIndividualList.Name, objInIndividualList.MachineType, objInIndividualList.Arch, location, objInIndividualList.LocalUpdate.ID,out objGetFromHash))
                    {
                        indList.Add((IndividualInfo)objGetFromHash);
                        // Member files are copied from each view's own folder into the sequence
                        // folder. A failed copy does not change ret and does not remove the member
                        // from the list.
                        CopyUpdateToRepository((IndividualInfo)objGetFromHash, objInIndividualList.LocalUpdate.FolderPath, tmpPath,out msg);
                    }
                }
                seq.PackageList = indList;

                ///create the order list, the seq have all the machine type that individualList have.
                seq.OrderedInfoList = GetOrderedListBySeqIndividualList(seq.PackageList);

                // The machine type is recorded as current only when the sequence was added to the
                // catalog.
                if (AddUpdatesToHashtable(seq.Name, seq.MachineType, seq.Arch, location, seq, seq.ID))
                {
                    AddMachineType(machineType);
                }
                else
                {
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Serialize the sequence to the path.
        /// </summary>
        /// <param name="seq"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool SeqSerializer(SeqPackageInfo seq, string path)
        {
            // Empties or creates the target file first, so the writer starts from zero bytes and
            // no tail of a longer earlier version remains. The actual content is then written by
            // WriteSeqXML. An empty path or a failure to open the file gives false.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            if (path != string.Empty)
            {
                FileStream fs = null;
                try
                {
                    if (File.Exists(path) == false)
                    {
                       fs = new FileStream(path, System.IO.FileMode.Create);
                        
                    }
                    else
                    {
                        // An existing file is opened with ReadWrite sharing and truncated with
                        // SetLength(0) instead of being deleted.
                        fs = new FileStream(path, System.IO.FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                        fs.SetLength(0);
                    }
                    fs.Close();
                }
                catch (Exception ex)
                {
                    log.Info("serializer the sequence:" + seq.ID.ToString() + ", get filestream failed.", ex);
                    return false;
                }

                if (ParseUpdateXML.WriteSeqXML(seq, path))
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Deserialize the sequence from the file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static internal SeqPackageInfo DeSeqSerializer(string fileName)
        {
            // Reads a sequence from its XML file. An empty file name returns a new, empty
            // SeqPackageInfo rather than null; a parse failure or an exception gives null.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            SeqPackageInfo seq = new SeqPackageInfo();
            if (fileName != "")
            {
                try
                {
                    if (!ParseUpdateXML.ParseSeqXML(fileName, out seq))
                    {
                        seq = null;
                    }
                }
                catch (Exception ex)
                {
                    log.Info("Deserializer the sequence file, get filestream failed.", ex);
                    return null;
                }
            }
            return seq;
        }

        /// <summary>
        /// Get individual list by seq individual list
        /// </summary>
        /// <param name="individualList"></param>
        /// <returns></returns>
        static internal List<OrderedInfo> GetOrderedListBySeqIndividualList(List<Update> individualList)
        {
            // Merges the ordered entries of all packages into one list without duplicates; two
            // entries are the same when machine type, OS architecture and OS type all match.
            // Entries keep first-seen order. For example, A with [(M,x32,W)] and B with
            // [(M,x32,W),(M,x64,W)] give [(M,x32,W),(M,x64,W)]. While the merged list is still
            // empty, a package's whole list is copied in unchecked, so duplicates inside that
            // first list are kept.
            List<OrderedInfo> listOri = new List<OrderedInfo>();
            List<OrderedInfo> listOrdered = new List<OrderedInfo>();
            for (int i = 0; i < individualList.Count; i++)
            {
                Update indPackage = individualList[i];
                listOri = indPackage.OrderedInfoList;
                if (listOrdered == null || listOrdered.Count == 0)
                {
                    // A copy is made so that later additions do not change the first package's own
                    // OrderedInfoList; the List<T> constructor throws if that list is null.
                    listOrdered = new List<OrderedInfo>(listOri);
                    continue;
                }
                else
                {
                    foreach (OrderedInfo ordered in listOri)
                    {
                        int index;
                        for (index = 0; index < listOrdered.Count; index++)
                        {
                            if (listOrdered[index].MachineType == ordered.MachineType 
                                && listOrdered[index].OSArc == ordered.OSArc
                                && listOrdered[index].OSType == ordered.OSType)
                            {
                                break;
                            }
                        }
                        if (index == listOrdered.Count)
                        {
                            listOrdered.Add(ordered);
                        }
                    }
                }
            }
            return listOrdered;
        }
        /// <summary>
        /// Same merge as above for IndividualInfo items.
        /// </summary>
        static internal List<OrderedInfo> GetOrderedListBySeqIndividualList(List<IndividualInfo> individualList)
        {
            List<OrderedInfo> listOri = new List<OrderedInfo>();
            List<OrderedInfo> listOrdered = new List<OrderedInfo>();
            for (int i = 0; i < individualList.Count; i++)
            {
                IndividualInfo indPackage = individualList[i];
                listOri = indPackage.OrderedInfoList;
                if (listOrdered == null || listOrdered.Count == 0)
                {
                    listOrdered = new List<OrderedInfo>(listOri);
                    continue;
                }
                else
                {
                    foreach (OrderedInfo ordered in listOri)
                    {
                        int index;
                        for (index = 0; index < listOrdered.Count; index++)
                        {
                            if (listOrdered[index].MachineType == ordered.MachineType
                                && listOrdered[index].OSArc == ordered.OSArc
                                && listOrdered[index].OSType == ordered.OSType)
                            {
                                break;
                            }
                        }
                        if (index == listOrdered.Count)
                        {
                            listOrdered.Add(ordered);
                        }
                    }
                }
            }
            return listOrdered;
        }
    
        /// <summary>
        /// Get the individual list from sequence update.
        /// </summary>
        /// <param name="seqPackage"></param>
        /// <returns></returns>
        static internal List<Update> GetPackageListBySeqPackageID(Update seqPackage)
        {
            // Loads the sequence's XML file from its folder and turns each member into an
            // individual Update at the sequence's location. Each member keeps its own folder path,
            // so its files are found where the sequence file records them. A missing or
            // non-sequence file gives an empty list.
            List<Update> packageList = new List<Update>();
            List<IndividualInfo> individualList = null;
            string seqPath = seqPackage.FolderPath + "\\" + seqPackage.XmlFile;
            SeqPackageInfo seqInfo = GetSequenceInfoFromXML(seqPath);
            if (seqInfo != null)
            {
                individualList = seqInfo.PackageList;
                if (individualList != null)
                {
                    foreach (IndividualInfo package in individualList)
                    {
                        Update update = new Update(PackageType.Individual, seqPackage.Location);
                        update.ID = package.ID;
                        update.Name = package.Name;
                        update.Version = package.Version;
                        update.Category = package.Category;
                        update.Description = package.Description;
                        update.OriginalVersion = package.OriginalVersion;
                        update.Packagetype = package.Packagetype;
                        update.XmlFile = package.XMLFileName;
                        update.FolderPath = package.FolderPath;
                        update.MachineType = package.MachineType;
                        update.SizeByte = package.Size;
                        update.Payload = package.Payload;
                        update.PreReq = package.PreReq;
                        update.CoReq = package.CoReq;
                        update.Supersede = package.Supersede;
                        update.MinFlashModule = package.MinFlashModule;
                        packageList.Add(update);
                    }
                }

            }
            return packageList;
        }

        /// <summary>
        /// Gets a single sequence package object from a sequence xml file path.
        /// </summary>
        static internal SeqPackageInfo GetSequenceInfoFromXML(string strSeqFullPath)
        {
            // Returns null unless the file exists and ParseUpdateXML classifies it as a sequence
            // package, so UXSP and individual files in the same folder are skipped.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            log.Info("Check Updates From file " + strSeqFullPath);

            SeqPackageInfo seqInfo = null;
            if (File.Exists(strSeqFullPath) && ParseUpdateXML.JudgeIsUXSPOrIndividual(strSeqFullPath) == PackageType.SeqPackage)
            {
                seqInfo = DeSeqSerializer(strSeqFullPath);
            }

            return seqInfo;
        }

        /// <summary>
        /// Gets all sequence packages from a folder.
        /// </summary>
        static internal List<SeqPackageInfo> GetSequenceListInfoFromXML(string folderName)
        {
            // Scans only the top level of the folder for "*.xml" files and keeps those that parse
            // as sequences. A folder that does not exist makes DirectoryInfo.GetFiles throw
            // DirectoryNotFoundException.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            log.Info("Check Updates From Folder " + folderName);

            List<SeqPackageInfo> sequenceList = new List<SeqPackageInfo>();

            DirectoryInfo di = new DirectoryInfo(folderName);
            FileInfo[] fiList = di.GetFiles("*" + XMLSuffix);

            SeqPackageInfo seqInfo;
            foreach (FileInfo fi in fiList)
            {
                seqInfo = GetSequenceInfoFromXML(fi.FullName);
                if (seqInfo != null)
                {
                    sequenceList.Add(seqInfo);
                }
            }

            return sequenceList;

        }

        /// <summary>
        /// Get sequence package list that is in the sequence xml file.
        /// </summary>
        /// <param name="seqID"></param>
        /// <param name="folderPath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static internal List<IndividualInfo> GetPackageListBySeqID(string seqID, string folderPath, string fileName)
        {
            // The result is the parsed sequence's PackageList itself, which may be null if the
            // parser left it unset; a missing file gives an empty list.
            List<IndividualInfo> packageList = new List<IndividualInfo>();
            string file = folderPath + "\\" + fileName;
            if (File.Exists(file))
            {
                SeqPackageInfo seqInfo = GetSequenceInfoFromXML(file);
                if (seqInfo != null)
                {
                    packageList = seqInfo.PackageList;
                }
            }
            return packageList;
        }

        /// <summary>
        /// Get the ordered list by the seq info
        /// first get the info by file then get the ordered list.
        /// </summary>
        /// <param name="seqUpdate"></param>
        /// <returns></returns>
        static internal List<OrderedInfo> GetOrderedListBySequence(Update seqUpdate)
        {
            // Reads the ordered list from the sequence already stored in the catalog, not from its
            // file, so it reflects changes made in memory. The stored object must be a
            // SeqPackageInfo.
            List<OrderedInfo> orderedList = new List<OrderedInfo>();

            object obj = null;
            if (GetUpdatesFromHashtable(seqUpdate.Name, seqUpdate.MachineType, seqUpdate.Arch, seqUpdate.Location, seqUpdate.ID, out obj))
            {
                orderedList = ((SeqPackageInfo)obj).OrderedInfoList;
            }

            return orderedList;
        }

        /// <summary>
        /// Get ordered list by seq id, seq xml file path and file name.
        /// </summary>
        /// <param name="seqID"></param>
        /// <param name="folderPath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        static internal List<OrderedInfo> GetOrderedListBySeqID(string seqID, string folderPath, string fileName)
        {
            // Reads the sequence file and merges its members' ordered entries with the same
            // duplicate rule as GetOrderedListBySeqIndividualList. A missing or unreadable file
            // gives an empty list.
            List<IndividualInfo> packageList = new List<IndividualInfo>();
            List<OrderedInfo> listOri = new List<OrderedInfo>();
            List<OrderedInfo> listOrdered = new List<OrderedInfo>();
            string file = folderPath + "\\" + fileName;
            if (File.Exists(file))
            {
                SeqPackageInfo seqInfo = GetSequenceInfoFromXML(file);
                if (seqInfo != null)
                {
                    packageList = seqInfo.PackageList;
                }
                foreach (IndividualInfo package in packageList)
                {
                    if (listOrdered == null || listOrdered.Count == 0)
                    {
                        listOrdered = new List<OrderedInfo>(package.OrderedInfoList);
                        continue;
                    }
                    else
                    {
                        foreach (OrderedInfo ordered in package.OrderedInfoList)
                        {
                            int index;
                            for (index = 0; index < listOrdered.Count; index++)
                            {
                                if (listOrdered[index].MachineType == ordered.MachineType
                                    && listOrdered[index].OSArc == ordered.OSArc
                                    && listOrdered[index].OSType == ordered.OSType)
                                {
                                    break;
                                }
                            }
                            if (index == listOrdered.Count)
                            {
                                listOrdered.Add(ordered);
                            }
                        }
                    }
                }
            }
            return listOrdered;
        }

        /// <summary>
        /// Get the architect of the updateView depend on the current machineType.
        /// </summary>
        ///<param name="MachineType"></param>
        ///<param name="orderedList"></param>
        /// <returns></returns>
        static internal UpdateArch GetUpdateArch(string MachineType, List<OrderedInfo> orderedList)
        {
            // Reduces the ordered entries for one machine type to an architecture. Only x32
            // entries give x32bit, only x64 entries give x64bit, both give both, and none gives
            // None. For example, entries (M,x32) and (N,x64) with MachineType M give x32bit,
            // because entries for other machine types are ignored.
            UpdateArch retArch = UpdateArch.None;
            UpdateArch retArch32 = UpdateArch.None;
            UpdateArch retArch64 = UpdateArch.None;

            if (orderedList != null && orderedList.Count > 0)
            {
                foreach (OrderedInfo orderedInfo in orderedList)
                {
                    if (orderedInfo.MachineType == MachineType)
                    {
                        if (orderedInfo.OSArc == OSArchitecture.x32bit && retArch32 == UpdateArch.None)
                        {
                            retArch32 = UpdateArch.x32bit;
                        }
                        else if (orderedInfo.OSArc == OSArchitecture.x64bit && retArch64 == UpdateArch.None)
                        {
                            retArch64 = UpdateArch.x64bit;
                        }
                    }
                }
            }
            /// If only x32bit, return x32bit, else only x64bit, return x64bit, else return both.
            if (retArch32 == UpdateArch.x32bit && retArch64 == UpdateArch.None)
            {
                retArch = UpdateArch.x32bit;
            }
            else if (retArch32 == UpdateArch.None && retArch64 == UpdateArch.x64bit)
            {
                retArch = UpdateArch.x64bit;
            }
            else if (retArch32 == UpdateArch.x32bit && retArch64 == UpdateArch.x64bit)
            {
                retArch = UpdateArch.both;
            }
            return retArch;
        }

        #endregion

        #region UXSP

        /// <summary>
        /// Get UXSP package list that is in the UXSP xml file.
        /// </summary>
        /// <param name="uxsp"></param>
        /// <returns></returns>
        static internal List<Update> GetPackageListByUXSPID(Update uxsp)
        {
            // Turns the UXSP's member list into individual Updates. Every member gets the UXSP's
            // own folder as its path, unlike the sequence variant, which keeps each member's
            // recorded folder.
            List<Update> packageList = new List<Update>();
            List<IndividualInfo> indList= GetPackageListByUXSPID(uxsp.ID, uxsp.FolderPath);
            foreach (IndividualInfo package in indList)
            {
                Update update = new Update(PackageType.Individual,uxsp.Location);
                update.ID = package.ID;
                update.Name = package.Name;
                update.Version = package.Version;
                update.Category = package.Category;
                update.Description = package.Description;
                update.XmlFile = package.XMLFileName;
                update.SizeByte = package.Size;
                update.FolderPath = uxsp.FolderPath;
                update.Payload = package.Payload;
                update.PreReq = package.PreReq;
                update.CoReq = package.CoReq;
                update.Supersede = package.Supersede;
                update.MinFlashModule = package.MinFlashModule;               

                packageList.Add(update);
            }
            return packageList;
        }

        /// <summary>
        /// Get UXSP package list that is in the UXSP xml file.
        /// </summary>
        /// <param name="uxspID"></param>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        static internal List<IndividualInfo> GetPackageListByUXSPID(string uxspID,string folderPath)
        {
            // The UXSP file is always "<ID>.xml" in the given folder; a missing file gives an
            // empty list.
            List<IndividualInfo> packageList = new List<IndividualInfo>();
            string path = folderPath + "\\" + uxspID + XMLSuffix;
            if (File.Exists(path))
            {
                packageList = ParseUpdateXML.GetPackageListFromUXSPXML(path);           
            }
            return packageList;
        }

        #endregion

        #region Individual
        /// <summary>
        /// Get ordered list from individual xml.
        /// </summary>
        /// <param name="individualID"></param>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        static internal List<OrderedInfo> GetOrderedListByIndividualID(string individualID, string folderPath)
        {
            // Same file naming rule as for UXSPs, "<ID>.xml" in the folder; a missing file gives
            // an empty list.
            List<OrderedInfo> orderedList = new List<OrderedInfo>();
            string path = folderPath + "\\" + individualID + XMLSuffix;
            if (File.Exists(path))
            {
                orderedList = ParseUpdateXML.GetOrderedListFromIndividualXML(path);
            }
            return orderedList;
        }
 

        #endregion

        #region create file

        /// <summary>
        /// Writes a new record file holding only the empty root element, overwriting any existing
        /// file. Callers that already hold lockObj can call it because Monitor locks are reentrant.
        /// </summary>
        private static void CreateManagementFile()
        {
            // Create the "SystemUpdatePackages" root node
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(lockObj, ref lockWasTaken);

                XmlDocument xmlDoc = new XmlDocument();
                XmlElement RootNode = xmlDoc.CreateElement(RootNodeName);
                xmlDoc.AppendChild(RootNode);

                // Save the xml file
                xmlDoc.Save(FileMgmName);
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(lockObj);
                }
            }
        }

        #endregion

        #region WSUS

        /// <summary>
        /// WSUSUpdate Name.
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        static internal string GetWsusUpdateName(string title)
        {
            // Removes the " - [Downgrade]" marker, then takes the text between the first ']' and
            // the last " - ". For example, "[X] Foo - 1.2" gives " Foo", with the leading space
            // kept. A title with no ']' gives an empty name, as does one whose first ']' is at
            // index 0, because the check needs startIndex above zero.
            title = title.Replace(" - [Downgrade]", "");
            string Name = "";
            string start = "]";
            string end = " - ";
            int startIndex = 0;
            int endIndex = 0;

            startIndex = title.IndexOf(start);
            if (startIndex == -1)
            {
                return "";
            }

            endIndex = title.LastIndexOf(end);
            if (startIndex > 0 && endIndex > startIndex)
            {
                Name = title.Substring(startIndex + start.Length, endIndex - startIndex - start.Length);
            }
            return Name;
        }

        /// <summary>
        /// Get WSUSUpdate ID.
        /// </summary>
        /// <param name="descprition"></param>
        /// <returns></returns>
        static internal string GetWsusUpdateID(string descprition)
        {
            // Returns the text between "UpdateID: [" and the next ']'. For example, "text
            // UpdateID: [pkg_1] more" gives "pkg_1". A description that starts with the marker
            // gives an empty ID, because the check requires startIndex above zero.
            string ID = "";
            string start = "UpdateID: [";
            string end = "]";
            int startIndex = 0;
            int endIndex = 0;

            startIndex = descprition.IndexOf(start);
            if (startIndex == -1)
            {
                return ID;
            }

            endIndex = descprition.IndexOf(end, startIndex);
            if (startIndex > 0 && endIndex > startIndex)
            {
                ID = descprition.Substring(startIndex + start.Length, endIndex - startIndex - start.Length);
            }
            return ID;
        }

        /// <summary>
        /// Get WSUSUpdate MachineType.
        /// </summary>
        /// <param name="MT"></param>
        /// <returns></returns>
        static internal string GetWsusUpdateMachineType(string MT)
        {
            // Returns its input unchanged; CreateWsusUpdate passes the update's first product
            // title.
            return MT;
        }

        /// <summary>
        /// Get WSUSUpdate Version.
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        static internal string GetWsusUpdateVersion(string title)
        {
            // Removes the downgrade marker, then returns everything after the last " - ". For
            // example, "[X] Foo - 1.2 - [Downgrade]" gives "1.2". A title with no " - ", or with "
            // - " only at index 0, gives an empty version.
            title = title.Replace(" - [Downgrade]", "");
            string Ver = "";
            string start = " - ";
            int startIndex = 0;
            startIndex = title.LastIndexOf(start);
            if (startIndex == -1)
            {
                return "";
            }
            if (startIndex > 0)
            {
                Ver = title.Substring(startIndex + start.Length);
            }
            return Ver;
        }

        /// <summary>
        /// Get WSUSUpdate Expired.
        /// </summary>
        /// <param name="publishState"></param>
        /// <returns></returns>
        static internal Expired GetWsusUpdateExpired(Microsoft.UpdateServices.Administration.PublicationState publishState)
        {
            // Only the WSUS Expired publication state maps to YES; every other state maps to NO.
            Expired result = Expired.NO;
            if (publishState == Microsoft.UpdateServices.Administration.PublicationState.Expired)
            {
                result = Expired.YES;
            }
            else
            {
                result = Expired.NO;
            }
            return result;
        }

        /// <summary>
        /// Get WSUSUpdate package type.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static internal PackageType GetWsusUpdatePackageType(string id)
        {
            // Checks the ID case-insensitively: containing "uxsp" gives UXSP, then containing
            // "sequence" gives SeqPackage, and anything else, including an empty ID, gives
            // Individual. An ID containing both words is treated as UXSP because that check comes
            // first.
            PackageType Ret = PackageType.NONE;
            string tipe1 = UXSPNode;
            string tipe2 = "sequence";
            if (id.ToLower().Contains(tipe1.ToLower()))
            {
                Ret = PackageType.UXSP;
            }
            else if (id.ToLower().Contains(tipe2.ToLower()))
            {
                Ret = PackageType.SeqPackage;
            }
            else
            {
                Ret = PackageType.Individual;
            }
            return Ret;
        }

        /// <summary>
        /// Get WSUSUpdate Manufacturer.
        /// </summary>
        /// <param name="Description"></param>
        /// <returns></returns>
        static internal string GetWsusUpdateManufacturer(string Description)
        {
            // Always returns an empty string; the description argument is not read.
            return "";
        }

        /// <summary>
        /// Get WSUSUpdate Arch.
        /// </summary>
        /// <param name="Guid">update guid</param>
        /// <param name="description">use to get package id</param>
        /// <returns></returns>
        static internal UpdateArch GetWsusUpdateArch(string Guid, string description)
        {
            // Works out which processor architectures a WSUS update installs on. UXSP packages are
            // reported as both without contacting the server. For other types, the update's
            // metadata is downloaded into "temp/<GUID>.sdp" and its IsInstallable rule text is
            // searched, ignoring case, for the marker in processorPath (32-bit) and
            // processorPath64 (64-bit). If neither marker is found, or the temp file cannot be
            // created (for example when the temp folder does not exist), the result is None.
            UpdateArch arch = UpdateArch.None;

            string sdpPath = "temp/" + Guid + ".sdp";
            string sdpString = "";
            string metadataString = "";
            string processorPath = "Processor Architecture=\"0\"";
            string processorPath64 = "Processor Architecture=\"9\"";

            UpdateArch arch32 = UpdateArch.None;
            UpdateArch arch64 = UpdateArch.None;

            string id = GetWsusUpdateID(description);
            PackageType packType = GetWsusUpdatePackageType(id);
            if (packType == PackageType.UXSP)
            {
                arch = UpdateArch.both;
                return arch;
            }

            try
            {
                // An empty file is created first, so the metadata download has a target; failure
                // to create it returns None at once.
                FileStream fs = File.Create(sdpPath);
                fs.Close();
            }
            catch (Exception)
            {
                return arch;
            }
            if (WSUSManagement.GetUpdateMetadata(Guid, sdpPath, out sdpString))
            {
                Microsoft.UpdateServices.Administration.SoftwareDistributionPackage pack = new Microsoft.UpdateServices.Administration.SoftwareDistributionPackage(sdpPath);

                metadataString = pack.IsInstallable;
                if (metadataString.ToLower().Contains(processorPath.ToLower()))
                {
                    arch32 = UpdateArch.x32bit;
                }

                if (metadataString.ToLower().Contains(processorPath64.ToLower()))
                {
                    arch64 = UpdateArch.x64bit;
                }

                if (arch32 == UpdateArch.x32bit && arch64 == UpdateArch.None)
                {
                    arch = arch32;
                }
                else if (arch32 == UpdateArch.None && arch64 == UpdateArch.x64bit)
                {
                    arch = arch64;
                }
                else if (arch32 == UpdateArch.x32bit && arch64 == UpdateArch.x64bit)
                {
                    arch = UpdateArch.both;
                }
            }

            // The temporary metadata file is removed whether or not the download succeeded.
            if (File.Exists(sdpPath))
            {
                File.Delete(sdpPath);
            }

            return arch;
        }

        /// <summary>
        /// Create WSUSUpdate information (title, ID, Name, MachineType, Version, PackageId, ExpireTime, Packagetype).
        /// </summary>
        /// <param name="update"></param>
        /// <returns></returns>
        static internal WsusUpdate CreateWsusUpdate(Microsoft.UpdateServices.Administration.IUpdate update)
        {
            // Builds the catalog form of a WSUS update from the administration API object. A null
            // input, or any exception while reading it (for example an empty ProductTitles
            // collection or a failed metadata read), gives null and logs a warning.
            WsusUpdate wsusUpdate = new WsusUpdate();
            try
            {
                if (update != null)
                {
                    wsusUpdate.Title = update.Title;
                    // ID must be set before Packagetype, because the package type is derived from
                    // the ID parsed out of the description.
                    wsusUpdate.ID = GetWsusUpdateID(update.Description);
                    wsusUpdate.Name = GetWsusUpdateName(update.Title);
                    // The machine type is taken from the first product title, which
                    // GetWsusUpdateMachineType returns unchanged.
                    wsusUpdate.MachineType = GetWsusUpdateMachineType(update.ProductTitles[0]);
                    wsusUpdate.Version = GetWsusUpdateVersion(update.Title);
                    wsusUpdate.PackageId = update.Id.UpdateId.ToString();
                    wsusUpdate.IsExpired = GetWsusUpdateExpired(update.PublicationState);
                    wsusUpdate.Packagetype = GetWsusUpdatePackageType(wsusUpdate.ID);
                    wsusUpdate.Manufacturer = GetWsusUpdateManufacturer(update.Description);
                    // This call downloads metadata from the server, so building each WsusUpdate
                    // costs a round trip and a temporary file.
                    wsusUpdate.Arch = GetWsusUpdateArch(wsusUpdate.PackageId, update.Description);
                    wsusUpdate.Description = update.Description;
                    wsusUpdate.CreateDate = update.CreationDate.ToString();
                    wsusUpdate.IsSelected = false;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Fail to Create Wsus Update: " + ex.Message);
                return null;
            }

            return wsusUpdate;
        }

        /// <summary>
        /// Add wsus update package into list
        /// </summary>
        /// 
        /// <param name="machineType"></param>
        /// <param name="wsusUpdate"></param>
        /// <returns></returns>
        static internal bool AddWSUSUpdatePackage( string machineType, WsusUpdate wsusUpdate)
        {
            // WSUS entries are grouped by the name parsed from their title and by their
            // architecture, and are matched within the group by the ID parsed from their
            // description.
            return AddUpdatesToHashtable(wsusUpdate.Name, machineType, wsusUpdate.Arch, Locations.WSUS, wsusUpdate, wsusUpdate.ID);
        }

        /// <summary>
        /// Remove the wsus update packages that wsus server have.
        /// </summary>
        /// 
        /// <returns></returns>
        static internal bool RemoveWSUSUpdatePackageByMachine(string machineType)
        {
            // Drops the WSUS part of every group of the machine type; the groups themselves stay.
            return DeleteUpdatesToHashtable(machineType, Locations.WSUS);
        }

        static internal bool RemoveWSUSUpdatePackageByNameMachineList(List<UpdateIdentity> updateIDList, string machineType)
        {
            // The result comes from the last identity only, and an empty list gives false.
            bool ret = false;
            foreach (UpdateIdentity updateID in updateIDList)
            {
                ret = DeleteUpdatesToHashtable(updateID.name, machineType, updateID.arch, Locations.WSUS);
            }

            return ret;
        }
        #endregion
    
    
        #region supportMachineTypes

        /// <summary>
        /// Gets all machine types from specified folder.
        /// </summary>
        ///
        /// <returns>The categories of updates organized based on type and/or operating system.</returns>
        static internal Hashtable CheckMachineTypeListFromFolder(string folderName, Locations location)
        {
            // Collects the machine types listed in the folder's XML files. A type is kept only
            // when SupportMachineTypes knows it, and each is mapped to its description once. The
            // SupportMachineTypes getter is read on each check, so it can reload the support list
            // in the middle of the scan if the configuration flag is set.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            log.Info("Check Mahine Type List From Folder " + folderName);

            Hashtable machineTypeList = new Hashtable();

            DirectoryInfo di = new DirectoryInfo(folderName);
            FileInfo[] fiList = di.GetFiles("*" + XMLSuffix);

            List<string> tmpMachineTypeList;

            foreach (FileInfo fi in fiList)
            {                
                // The parser reads the machine types listed in each file; the folder and location
                // are passed along with the file path.
                tmpMachineTypeList = ParseUpdateXML.ParseMachineTypeListFromXML(fi.FullName, folderName, location);                
                foreach (string machineType in tmpMachineTypeList)
                {
                    if (SupportMachineTypes.ContainsKey(machineType) && !machineTypeList.ContainsKey(machineType))
                    {
                        string description = SupportMachineTypes[machineType].ToString();
                        if (description != null)
                        {
                            machineTypeList.Add(machineType, description);
                        }
                    }
                }
            }

            return machineTypeList;
        }

        #endregion
      
        #region updates

        /// <summary>
        /// Parse UXSP List and Individual xml.
        /// </summary>
        static internal List<UpdateView> CheckUpdatesViewFromFolderByMachineType(string folderName, string machineType, Locations location)
        {
            // Parses every XML file in the folder for the given machine type and builds one view
            // per package found. Files the parser does not match return null and are skipped. The
            // results come out grouped by type, UXSPs first, then individuals, then sequences, not
            // in file order.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            log.Info("Check Updates From Folder " + folderName + " by " + machineType + " Machine Type");

            // This local list shadows the static updateList field; the static field is not touched
            // here.
            List<Update> updateList = new List<Update>();
            List<IndividualInfo> individualList = new List<IndividualInfo>();
            List<UXSPInfo> uxspList = new List<UXSPInfo>();
            List<SeqPackageInfo> seqList = new List<SeqPackageInfo>();
            List<UpdateView> updatesList = new List<UpdateView>();

            DirectoryInfo di = new DirectoryInfo(folderName);
            FileInfo[] fiList = di.GetFiles("*" + XMLSuffix);

            UpdateBase objUpdate;
            IndividualInfo individual;
            UXSPInfo uxsp;
            SeqPackageInfo seq;

            foreach (FileInfo fi in fiList)
            {
                objUpdate = ParseUpdateXML.ParseUpdateInfoFromXML(fi.FullName, machineType);
                if(objUpdate!=null)
                {
                    switch (objUpdate.Packagetype)
                    {
                        case PackageType.Individual :
                            individual = objUpdate as IndividualInfo;
                            individualList.Add(individual);
                            break;
                        case PackageType.UXSP :
                            uxsp = objUpdate as UXSPInfo;
                            uxspList.Add(uxsp);
                            break;
                        case PackageType.SeqPackage :
                            seq = objUpdate as SeqPackageInfo;
                            seqList.Add(seq);
                            break;

                    }
                }
                
            }//foreach file
            
            Update updatePack;
            foreach(UXSPInfo info in uxspList)
            { 
                // Each package is wrapped with the requested machine type and the scanned folder,
                // not with values read from the package.
                updatePack = new Update(info, machineType,folderName, location);
                updateList.Add(updatePack);
            }
            foreach (IndividualInfo info in individualList)
            { 
                updatePack = new Update(info, machineType,folderName, location);
                updateList.Add(updatePack);
            }
            foreach (SeqPackageInfo info in seqList)
            {
                updatePack = new Update(info, machineType,folderName, location);
                updateList.Add(updatePack);
            }
            uxspList.Clear();
            individualList.Clear();
            seqList.Clear();

            if (updateList != null && updateList.Count > 0)
            {
                UpdateView updateView;
                for (int i = 0; i < updateList.Count; i++)
                {
                    updateView = new UpdateView(updateList[i]);
                    updatesList.Add(updateView);
                }
            }

            if (updatesList == null || updatesList.Count == 0)
            {
                // An empty result is only logged as a warning; callers receive an empty list,
                // never null.
                log.Warn("No found any update that supports the " + machineType + " Machine Type under " + folderName + " folder.");
            }
            return updatesList;
        }

     
        /// <summary>
        /// Adds package to local package list.
        /// </summary>
        /// <param name="packageID">The update is wanted to used to create package.</param>
        static internal bool AddUpdatePackage(string packageID, PackageType packType, string machineType, string folderPath, Locations location, out string msg)
        {
            // Registers one package in the catalog. For LOCAL, the machine type's repository
            // folder is created, the files are copied there and the entry points at the
            // repository. For any other location, the entry points at folderPath as given. The
            // entry is marked present, unselected and not expired. If an entry with the same name,
            // architecture, location and ID already exists, nothing is added and true is returned.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            log.Info("Add update " + packageID + " with the " + machineType + " machine type from " + folderPath + " folder.");

            msg = "";

            string path = "";

            bool ret = false;

            switch (packType)
            {
                case PackageType.Individual:
                    // Individual and UXSP metadata files are named "<packageID>.xml" in the source
                    // folder.
                    string file = folderPath + "\\" + packageID + XMLSuffix;

                    IndividualInfo indInfo = ParseUpdateXML.GetIndividualInfoFromXML(file);
                    if (indInfo != null)
                    {
                        if (location == Locations.LOCAL)
                        {
                            ret = BuildUpdateRepositoryMachineTypePath(machineType, packType, out path, out msg);
                            if (ret)
                            {
                                ret = CopyUpdateToRepository(indInfo, folderPath, path, out msg);
                            }
                        }
                        else
                        {
                            path = folderPath;
                            ret = true;
                        }

                        if (ret)
                        {
                            indInfo.FolderPath = path;
                            indInfo.MachineType = machineType;
                            indInfo.IsExisted = true;
                            indInfo.IsSelected = false;
                            indInfo.IsExpired = Expired.NO;
                            // The duplicate check uses the same lookup as retrieval, so for WEB
                            // any existing remote entry in the group counts as a duplicate,
                            // whatever its ID.
                            if (!CheckUpdateWhetherExistedInList(indInfo.Name, machineType, indInfo.Arch, location, packageID))
                            {
                                ret = AddUpdatesToHashtable(indInfo.Name, machineType, indInfo.Arch, location, indInfo, packageID);
                                AddMachineType(machineType);
                            }
                            else
                            {
                                ret = true; 
                            }
                        }
                    }
                    else
                    {
                        // The parser returned null, so the file is missing or is not an individual
                        // package; ret stays false.
                        msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_ADD_UPDATE_0");
                    }
                    break;
                case PackageType.UXSP:
                    string file1 = folderPath + "\\" + packageID + XMLSuffix;

                    UXSPInfo uxspInfo = ParseUpdateXML.GetUXSPInfoFromXML(file1);
                    if (uxspInfo != null)
                    {
                        if (location == Locations.LOCAL)
                        {
                            ret = BuildUpdateRepositoryMachineTypePath(machineType, packType, out path, out msg);
                            if (ret)
                            {
                                ret = CopyUpdateToRepository(uxspInfo, folderPath, path, out msg);
                            }
                        }
                        else
                        {
                            path = folderPath;
                            ret = true;
                        }
                        
                        if (ret)
                        {
                            uxspInfo.FolderPath = path;
                            uxspInfo.MachineType = machineType;
                            uxspInfo.IsExisted = true;
                            uxspInfo.IsSelected = false;
                            uxspInfo.IsExpired = Expired.NO;
                            if (!CheckUpdateWhetherExistedInList(uxspInfo.Name, machineType, uxspInfo.Arch, location, packageID))
                            {
                                ret = AddUpdatesToHashtable(uxspInfo.Name, machineType, uxspInfo.Arch, location, uxspInfo, packageID);
                                AddMachineType(machineType);
                            }
                            else
                            {
                                ret = true; 
                            }
                        }
                    }
                    else
                    {
                        msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_ADD_UPDATE_0");
                    }
                    break;
                case PackageType.SeqPackage:
                    // Sequence files are found by the ID recorded inside each XML file in the
                    // folder, not by a file name built from the ID.
                    List<SeqPackageInfo> seqInfoList = GetSequenceListInfoFromXML(folderPath);
                    int i;
                    for (i = 0; i < seqInfoList.Count; i++)
                    {
                        SeqPackageInfo seqInfo = seqInfoList[i];
                        if (packageID == seqInfo.ID)
                        {
                            if (location == Locations.LOCAL)
                            {
                                ret = BuildUpdateRepositoryMachineTypePath(machineType, packType, out path, out msg);
                                if (ret)
                                {
                                    ret = CopyUpdateToRepository(seqInfo, folderPath, path, out msg);
                                }
                            }
                            else
                            {
                                path = folderPath;
                                ret = true;
                            }
                            
                            if (ret)
                            {
                                seqInfo.MachineType = machineType;
                                seqInfo.FolderPath = path;
                                seqInfo.IsExisted = true;
                                seqInfo.IsExpired = Expired.NO;
                                seqInfo.IsSelected = false;
                                if (!CheckUpdateWhetherExistedInList(seqInfo.Name, machineType, seqInfo.Arch, location, packageID))
                                {
                                    ret = AddUpdatesToHashtable(seqInfo.Name, machineType, seqInfo.Arch, location, seqInfo, packageID);
                                    AddMachineType(machineType);
                                }
                                else 
                                {
                                    ret = true; 
                                }
                            }
                            break;
                        }
                    }
                    // The index reaching Count means no sequence in the folder had this ID; ret
                    // stays false.
                    if (i == seqInfoList.Count)
                    {
                        msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_ADD_UPDATE_0");
                    }
                    break;
            }
          

            return ret;
        }



        private static bool CheckUpdateWhetherExistedInList(string name, string machineType, UpdateArch arch, Locations location, string id)
        {
            // True when GetUpdatesFromHashtable finds a matching entry for the location. For WEB
            // the ID is not compared.
            bool isExisted = false;
            object obj = null;

            if (GetUpdatesFromHashtable(name, machineType, arch, location, id, out obj))
            {
                isExisted = true;
            }

            return isExisted;

        }

        /// <summary>
        /// Add machineType to current machine type list.
        /// </summary>
        /// <param name="machinetype"></param>
        private static void AddMachineType(string machinetype)
        {
            // Only machine types present in SupportMachineTypes are added, each once, with the
            // description taken from that table.
            if (SupportMachineTypes.ContainsKey(machinetype) && !currentMachineTypes.ContainsKey(machinetype))
            {
                string description = SupportMachineTypes[machinetype].ToString();
                if (description != null)
                {
                    currentMachineTypes.Add(machinetype, description);
                }
            }
        }

        /// <summary>
        /// Delete machine type for current machine type list
        /// </summary>
        /// <param name="machinetype"></param>
        private static void DeleteMachineType(string machinetype)
        {
            // Removes a machine type from the current list only when no views remain for it in the
            // catalog.
            if (currentMachineTypes.ContainsKey(machinetype))
            {
                List<UpdateView> updateList = GetUpdateViewListByMachineType(machinetype);
                if (updateList == null || updateList.Count == 0)
                {
                    currentMachineTypes.Remove(machinetype);
                }
                
            }
        }

        /// <summary>
        /// Copy the update from one folder to another folder with the update's necessary package.
        /// </summary>
        /// ///
        /// <param name="sourcePath">The folder to store downloaded update files</param>
        ///
        ///  <param name="targetPath">Path of repository folder</param>
        ///  
        /// <param name="msg">Exception message</param>
        ///
        /// <returns>true if successful otherwise it returns false.</returns>
        static private bool CopyUpdateToRepository(UpdateBase updateObj, string sourcePath, string targetPath, out string msg)
        {
            // Checks that both folders are given and exist and that the package is not null, then
            // dispatches to the copy routine for its type. Each failed check logs a localized
            // message and returns false. Package types other than Individual, UXSP and SeqPackage
            // also give false.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);

            bool ret = false;
            msg = "";

            if (sourcePath == "" || targetPath == "")
            {
                msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_0", sourcePath, targetPath);
                log.Info(msg);
                return ret;
            }
            if (Directory.Exists(sourcePath) == false)
            {
                msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_1", sourcePath);
                log.Info(msg);
                return ret;
            }
            if (Directory.Exists(targetPath) == false)
            {
                msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_2", targetPath);
                log.Info(msg);
                return ret;
            }

            if (updateObj == null)
            {
                log.Info("Fail to copy updates, the update obj does not exsited.");
                return ret;
            }

            PackageType packType = updateObj.Packagetype;

            switch (packType)
            {
                case PackageType.Individual:

                    IndividualInfo individual = (IndividualInfo)updateObj;

                    ret = CopyIndividualUpdateToRepository(individual, sourcePath, targetPath, out msg);

                    break;
                case PackageType.UXSP:

                    UXSPInfo uxsp = (UXSPInfo)updateObj;

                    ret = CopyUXSPUpdateToRepository(uxsp, sourcePath, targetPath, out msg);

                    break;
                case PackageType.SeqPackage:

                    SeqPackageInfo seq = (SeqPackageInfo)updateObj;

                    ret = CopySequenceUpdateToRepository(seq, sourcePath, targetPath, out msg);

                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Throws when the file does not lie inside the folder.
        /// </summary>
        private static void EnsureFileInFolder(string folder, string file)
        {
            // Resolves both paths to full form, which also resolves ".." segments, and requires
            // the file to lie under the folder, ignoring case. The folder gets exactly one
            // trailing separator, so "C:\repo" does not accept "C:\repo2\a.xml" even though the
            // strings share a prefix.
            string folderFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(file).StartsWith(folderFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("The file " + file + " is not inside the folder " + folder);
            }
        }

        /// <summary>
        /// Copy individual update to repository.
        /// </summary>
        /// <param name="individual"></param>
        /// <param name="sourceDir"></param>
        /// <param name="targetDir"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        static private bool CopyIndividualUpdateToRepository(IndividualInfo individual, string sourceDir, string targetDir, out string msg)
        {
            // Copies an individual package's files into targetDir. The XML file and the payload
            // must copy, otherwise false is returned with a message. The readme and change files
            // are optional and only log a warning. A file already present in targetDir is never
            // overwritten, so an existing copy of the same name is kept as it is.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);

            msg = "";
            bool ret = false;

            string sourceFile = "";
            string targetFile = "";

            // Each file name from the metadata is joined to the folders and checked with
            // EnsureFileInFolder, so a name that points outside either folder fails the step.
            if (individual.XMLFileName != "")
            {
                sourceFile = sourceDir + "\\" + individual.XMLFileName;
                targetFile = targetDir + "\\" + individual.XMLFileName;
                try
                {
                    EnsureFileInFolder(sourceDir, sourceFile);
                    EnsureFileInFolder(targetDir, targetFile);
                    if (!File.Exists(targetFile))
                    {
                        File.Copy(sourceFile, targetFile);
                    }
                }
                catch (Exception ex)
                {
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_3", sourceFile, ex.Message);
                    log.Error(msg);
                    return ret;
                }
            }
            //Judge is SEP or not
            if (individual.XMLFileName != "")
            {
                // A SEP's payload is taken as "<ID>.zip" instead of the recorded payload name.
                if (true == IsSep(individual.ID))
                {
                    sourceFile = sourceDir + "\\" + individual.ID + ".zip";
                    targetFile = targetDir + "\\" + individual.ID + ".zip";
                    try
                    {
                        EnsureFileInFolder(sourceDir, sourceFile);
                        EnsureFileInFolder(targetDir, targetFile);
                        if (!File.Exists(targetFile))
                        {
                            File.Copy(sourceFile, targetFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_4", sourceFile, ex.Message);
                        log.Error(msg);
                        return ret;
                    }
                }
                else
                {
                    sourceFile = sourceDir + "\\" + individual.Payload;
                    targetFile = targetDir + "\\" + individual.Payload;
                    try
                    {
                        EnsureFileInFolder(sourceDir, sourceFile);
                        EnsureFileInFolder(targetDir, targetFile);
                        if (!File.Exists(targetFile))
                        {
                            File.Copy(sourceFile, targetFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_5", sourceFile, ex.Message);
                        log.Error(msg);
                        return ret;
                    }
                }
            }

            // A failed readme copy only sets msg and logs a warning; the method still returns
            // true.
            if (individual.ReadMeFile != "")
            {
                sourceFile = sourceDir + "\\" + individual.ReadMeFile;
                targetFile = targetDir + "\\" + individual.ReadMeFile;
                try
                {
                    EnsureFileInFolder(sourceDir, sourceFile);
                    EnsureFileInFolder(targetDir, targetFile);
                    if (!File.Exists(targetFile))
                    {
                        File.Copy(sourceFile, targetFile);
                    }
                }
                catch (Exception ex)
                {
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_6", sourceFile, ex.Message);
                    log.Warn(msg);
                }
            }

            if (individual.ChangeFile != "")
            {
                sourceFile = sourceDir + "\\" + individual.ChangeFile;
                targetFile = targetDir + "\\" + individual.ChangeFile;
                try
                {
                    EnsureFileInFolder(sourceDir, sourceFile);
                    EnsureFileInFolder(targetDir, targetFile);
                    if (!File.Exists(targetFile))
                    {
                        File.Copy(sourceFile, targetFile);
                    }
                }
                catch (Exception ex)
                {
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_7", sourceFile, ex.Message);
                    log.Warn(msg);
                }
            }

            // Reached once the XML and the payload steps are done; msg may still hold a warning
            // from the optional files.
            return true;
        }

        /// <summary>
        /// Copy UXSP update to repository.
        /// </summary>
        /// <param name="uxsp"></param>
        /// <param name="sourceDir"></param>
        /// <param name="targetDir"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        static private bool CopyUXSPUpdateToRepository(UXSPInfo uxsp, string sourceDir, string targetDir, out string msg)
        {
            // Copies the UXSP's XML file (required), its readme and change files (optional), then
            // every member individual from the same source folder. The result and msg come from
            // the last member copied, so an earlier member's failure is not reported.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);

            msg = "";
            bool ret = true;

            string sourceFile = "";
            string targetFile = "";

            if (uxsp.XMLFileName != "")
            {
                sourceFile = sourceDir + "\\" + uxsp.XMLFileName;
                targetFile = targetDir + "\\" + uxsp.XMLFileName;
                try
                {
                    EnsureFileInFolder(sourceDir, sourceFile);
                    EnsureFileInFolder(targetDir, targetFile);
                    if (!File.Exists(targetFile))
                    {
                        File.Copy(sourceFile, targetFile);
                    }
                }
                catch (Exception ex)
                {
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_8", sourceFile, ex.Message);
                    log.Error(msg);
                    return false;
                }
            }
            if (uxsp.ReadMeFile != "")
            {
                sourceFile = sourceDir + "\\" + uxsp.ReadMeFile;
                targetFile = targetDir + "\\" + uxsp.ReadMeFile;
                try
                {
                    EnsureFileInFolder(sourceDir, sourceFile);
                    EnsureFileInFolder(targetDir, targetFile);
                    if (!File.Exists(targetFile))
                    {
                        File.Copy(sourceFile, targetFile);
                    }
                }
                catch (Exception ex)
                {
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_9", sourceFile, ex.Message);
                    log.Warn(msg);
                }
            }

            if (uxsp.ChangeFile != "")
            {
                sourceFile = sourceDir + "\\" + uxsp.ChangeFile;
                targetFile = targetDir + "\\" + uxsp.ChangeFile;
                try
                {
                    EnsureFileInFolder(sourceDir, sourceFile);
                    EnsureFileInFolder(targetDir, targetFile);
                    if (!File.Exists(targetFile))
                    {
                        File.Copy(sourceFile, targetFile);
                    }
                }
                catch (Exception ex)
                {
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_10", sourceFile, ex.Message);
                    log.Warn(msg);
                }
            }

            if (uxsp.PackageList != null)
            {
                foreach (IndividualInfo individual in uxsp.PackageList)
                {
                    ret = UpdateManagement.CopyIndividualUpdateToRepository(individual, sourceDir, targetDir, out msg);
                }
            }

            return ret;
        }

        /// <summary>
        /// Copy sequence update to repository.
        /// </summary>
        /// <param name="seq"></param>
        /// <param name="sourceDir"></param>
        /// <param name="targetDir"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        static private bool CopySequenceUpdateToRepository(SeqPackageInfo seq, string sourceDir, string targetDir, out string msg)
        {
            // Copies the sequence's XML file, then each member from that member's own recorded
            // folder. Afterwards each member's FolderPath is pointed at targetDir, so the
            // in-memory sequence refers to the repository copies. The result and msg come from the
            // last member.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);

            msg = "";
            bool ret = true;

            string sourceFile = "";
            string targetFile = "";

            if (seq.XMLFileName != "")
            {
                sourceFile = sourceDir + "\\" + seq.XMLFileName;
                targetFile = targetDir + "\\" + seq.XMLFileName;
                try
                {
                    EnsureFileInFolder(sourceDir, sourceFile);
                    EnsureFileInFolder(targetDir, targetFile);
                    if (!File.Exists(targetFile))
                    {
                        File.Copy(sourceFile, targetFile);
                    }
                }
                catch (Exception ex)
                {
                    msg = Language.LanguageHelper.LanguageManager.GetMessage("UPDATE_MANAGER_COPY_UPDATE_11", sourceFile, ex.Message);
                    log.Error(msg);
                    return false;
                }
            }

            if (seq.PackageList != null)
            {
                for (int i = 0; i < seq.PackageList.Count; i++)
                {
                    // sourceDir is replaced by the member's folder, and the new value carries over
                    // to the following members.
                    if (!sourceDir.Equals(seq.PackageList[i].FolderPath))
                    {
                        sourceDir = seq.PackageList[i].FolderPath;
                    }
                    ret = UpdateManagement.CopyIndividualUpdateToRepository(seq.PackageList[i], sourceDir, targetDir, out msg);
                    // The package now lives in the repository copy.
                    if (!targetDir.Equals(seq.PackageList[i].FolderPath))
                    {
                        // The path is rewritten even when that member's copy failed.
                        seq.PackageList[i].FolderPath = targetDir;
                    }
                }
            }

            return ret;
        }      

        /// <summary>
        /// Build up the repository path for the machineType.
        /// </summary>
        /// <param name="machineType"></param>
        public static bool BuildUpdateRepositoryMachineTypePath(string machineType, PackageType packType, out string buildPath, out string msg)
        {
            // Builds "<repository>\<machineType>\<individual|uxsp|sequence>" and creates any
            // missing level. The repository root must already exist. An unknown package type
            // returns the machine type folder itself. A folder that cannot be created gives false
            // with a message and an empty buildPath.
            ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            log.Info("Build up the repository top directory for machine: " + machineType);

            string machineFolder = "";

            string repositoryPath = ConfigurationManagement.GetUpdateRepositoryPath();

            string individualPath = "individual";
            string uxspPath = "uxsp";
            string sequencePath = "sequence";

            machineFolder = repositoryPath + "\\" + machineType;

            buildPath = "";
            msg = "";

            // The root is not created here, so a missing repository stops every add and reload
            // that needs a local folder.
            if (!Directory.Exists(repositoryPath))
            {
                log.Info("The repositoryPath: " + machineFolder + " does not exsited.");
                msg = "Not find the update repository: " + repositoryPath;
                return false;
            }

            if (Directory.Exists(machineFolder) == false)
            {
                log.Info("The full Directory: " + machineFolder + " does not exsited, create it.");
                try
                {
                    Directory.CreateDirectory(machineFolder);
                    log.Info("The full Directory: " + machineFolder + " is created successfully.");
                }
                catch (Exception ex)
                {
                    log.Info("The full Directory: " + machineFolder + " is not created successfully, may be the repository is read-only, exception: " + ex.Message);
                    msg = "Fail to create the folder under repository: " + repositoryPath;
                    return false;
                }
               
            }

            switch (packType)
            {
                case PackageType.Individual:
                    {
                        machineFolder = machineFolder + "\\" + individualPath;
                        break;
                    }
                case PackageType.UXSP:
                    {
                        machineFolder = machineFolder + "\\" + uxspPath;
                        break;
                    }
                case PackageType.SeqPackage:
                    {
                        machineFolder = machineFolder + "\\" + sequencePath;
                        break;
                    }
                default:
                    break;
            }
            if (Directory.Exists(machineFolder) == false)
            {
                log.Info("The full Directory: " + machineFolder + " does not exsited, create it.");
                try
                {
                    Directory.CreateDirectory(machineFolder);
                    log.Info("The full Directory: " + machineFolder + " is created successfully.");
                }
                catch (Exception ex)
                {
                    log.Info("The full Directory: " + machineFolder + " is not created successfully, may be the repository is read-only, exception: " + ex.Message);
                    msg = "Fail to create the folder under repository: " + repositoryPath;
                    return false;
                }
                
            }

            buildPath = machineFolder;

            return true;
        }
        #endregion

        #region update hashtable

        /// <summary>
        /// Finds one stored entry: first the machine type, then the group with this name and
        /// architecture, then the location. LOCAL and WSUS compare id with each entry's ID, while
        /// WEB ignores id and returns the group's single remote entry. For example, a lookup for
        /// LOCAL with id "a" in a group holding local copies "a" and "b" returns "a". Any exception
        /// is logged and gives false with a null obj.
        /// </summary>
        static internal bool GetUpdatesFromHashtable(string name, string machineType, UpdateArch arch, Locations location, string id, out object obj)
        {
            log.Info("GetUpdatesFromHashtable: name:" + name + " machineType:" + machineType + " arch:" + arch + " location:" + location + " id:" + id);

            bool result = false;
            obj = null;
            try
            {
                if (machineUpdatesHash.ContainsKey(machineType))
                {
                    List<SameNameUpdates> machineTypeUpdates = (List<SameNameUpdates>)machineUpdatesHash[machineType];
                    if (machineTypeUpdates != null && machineTypeUpdates.Count > 0)
                    {
                        for (int index = 0; index < machineTypeUpdates.Count; index++)
                        {
                            if (machineTypeUpdates[index].updateName == name && machineTypeUpdates[index].arch == arch)
                            {
                                SameNameUpdates updates = machineTypeUpdates[index];
                                // The flags are checked before the lists, because the delete
                                // helpers set a list to null and clear its flag together.
                                if (location == Locations.LOCAL && updates.localUpdateExisted)
                                {
                                    List<UpdateBase> updateList = updates.localUpdateList;
                                    if (updateList != null && updateList.Count > 0)
                                    {
                                        for (int i = 0; i < updateList.Count; i++)
                                        {
                                            if (updateList[i].ID == id)
                                            {
                                                obj = updateList[i];
                                                result = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (location == Locations.WEB && updates.remoteUpdateExisted)
                                {
                                    obj = updates.remoteUpdate;
                                    result = true;
                                    break;
                                }
                                else if (location == Locations.WSUS && updates.wsusUpdateExisted)
                                {
                                    List<WsusUpdate> wsusUpdateList = updates.wsusUpdateList;
                                    if (wsusUpdateList != null && wsusUpdateList.Count > 0)
                                    {
                                        for (int i = 0; i < wsusUpdateList.Count; i++)
                                        {
                                            if (wsusUpdateList[i].ID == id)
                                            {
                                                obj = wsusUpdateList[i];
                                                result = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // AddUpdatesToHashtable keeps at most one group per name and
                            // architecture, so the search can stop at the first hit.
                            if (result)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Fai to get update in hashtable: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Like GetUpdatesFromHashtable, but it returns a list. For LOCAL and WSUS, an empty id
        /// returns every entry of the group, otherwise every entry whose ID matches. WEB always
        /// returns the single remote entry. objList is never null, and is empty when nothing was
        /// found.
        /// </summary>
        static internal bool GetUpdatesListFromHashtable(string name, string machineType, UpdateArch arch, Locations location, string id, out List<object> objList)
        {
            log.Info("GetUpdatesListFromHashtable: name:" + name + " machineType:" + machineType + " arch:" + arch + " location:" + location + " id:" + id);

            bool result = false;
            objList = new List<object>();
            try
            {
                if (machineUpdatesHash.ContainsKey(machineType))
                {
                    List<SameNameUpdates> machineTypeUpdates = (List<SameNameUpdates>)machineUpdatesHash[machineType];
                    if (machineTypeUpdates != null && machineTypeUpdates.Count > 0)
                    {
                        for (int index = 0; index < machineTypeUpdates.Count; index++)
                        {
                            if (machineTypeUpdates[index].updateName == name && machineTypeUpdates[index].arch == arch)
                            {
                                SameNameUpdates updates = machineTypeUpdates[index];
                                if (location == Locations.LOCAL && updates.localUpdateExisted)
                                {
                                    List<UpdateBase> updateList = updates.localUpdateList;
                                    if (updateList != null && updateList.Count > 0)
                                    {
                                        if (id != "")
                                        {
                                            for (int i = 0; i < updateList.Count; i++)
                                            {
                                                if (updateList[i].ID == id)
                                                {
                                                    objList.Add(updateList[i]);
                                                    result = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (UpdateBase obj in updates.localUpdateList)
                                            {
                                                objList.Add(obj);
                                            }
                                            result = true;
                                        }
                                    }
                                }
                                else if (location == Locations.WEB && updates.remoteUpdateExisted)
                                {
                                    objList.Add(updates.remoteUpdate);
                                    result = true;
                                }
                                else if (location == Locations.WSUS && updates.wsusUpdateExisted)
                                {
                                    List<WsusUpdate> wsusUpdateList = updates.wsusUpdateList;
                                    if (wsusUpdateList != null && wsusUpdateList.Count > 0)
                                    {
                                        if (id != "")
                                        {
                                            for (int i = 0; i < wsusUpdateList.Count; i++)
                                            {
                                                if (wsusUpdateList[i].ID == id)
                                                {
                                                    objList.Add(wsusUpdateList[i]);
                                                    result = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (WsusUpdate obj in updates.wsusUpdateList)
                                            {
                                                objList.Add(obj);
                                            }
                                            result = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Fai to get update list in hashtable: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Adds an entry to the group with this name and architecture, creating the group and the
        /// machine type key when needed. LOCAL appends unless the ID is already present, in which
        /// case it returns true and the stored entry is kept. WEB replaces the remote entry without
        /// any check. WSUS inserts in version order through AddWsusUpdateToSortList, skipping an ID
        /// already present. An unknown location changes nothing and gives false.
        /// </summary>
        static private bool AddUpdatesToHashtable(string name, string machineType, UpdateArch arch, Locations location, object updateObj, string id)
        {
            log.Info("AddUpdatesToHashtable: name:" + name + " machineType:" + machineType + " arch:" + arch + " location:" + location + " id:" + id);

            bool result = false;
            try
            {
                ///Check the updates list whether have the machinetype updates
                if (machineUpdatesHash.ContainsKey(machineType))
                {
                    // Writing changed groups back into the list below keeps the change whether
                    // SameNameUpdates is a class or a struct; with a struct, changing the local
                    // copy alone would be lost.
                    List<SameNameUpdates> machineTypeUpdates = (List<SameNameUpdates>)machineUpdatesHash[machineType];
                    if (machineTypeUpdates != null && machineTypeUpdates.Count > 0)
                    {
                        int index = 0;
                        for (index = 0; index < machineTypeUpdates.Count; index++)
                        {
                            if (machineTypeUpdates[index].updateName == name && machineTypeUpdates[index].arch == arch)
                            {
                                SameNameUpdates updates = machineTypeUpdates[index];

                                if (location == Locations.LOCAL)
                                {
                                    if (updates.localUpdateExisted)
                                    {
                                        List<UpdateBase> updateList = updates.localUpdateList;
                                        if (updateList.Count > 0)
                                        {
                                            int i = 0;
                                            for (i = 0; i < updateList.Count; i++)
                                            {
                                                if (updateList[i].ID == id)
                                                {
                                                    result = true;
                                                    break;
                                                }
                                            }
                                            if (i == updateList.Count)
                                            {
                                                // A new local copy is appended, so copies keep the
                                                // order in which they were added, and
                                                // GetUpdateViewListByMachineType returns their views
                                                // in that order.
                                                updates.localUpdateList.Add((UpdateBase)updateObj);
                                                machineTypeUpdates[index] = updates;
                                                result = true;
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            updates.localUpdateList.Add((UpdateBase)updateObj);
                                            machineTypeUpdates[index] = updates;
                                            result = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        List<UpdateBase> localList = new List<UpdateBase>();
                                        localList.Add((UpdateBase)updateObj);
                                        updates.localUpdateList = localList;
                                        updates.localUpdateExisted = true;
                                        machineTypeUpdates[index] = updates;
                                        result = true;
                                        break;
                                    }

                                }
                                else if (location == Locations.WEB)
                                {
                                    // Only one remote entry exists per group, so a second add for
                                    // the same group replaces the first whatever its ID.
                                    updates.remoteUpdate = (UpdateBase)updateObj;
                                    updates.remoteUpdateExisted = true;
                                    machineTypeUpdates[index] = updates;
                                    result = true;
                                    break;
                                }
                                else if (location == Locations.WSUS)
                                {
                                    if (updates.wsusUpdateExisted)
                                    {
                                        List<WsusUpdate> wsusUpdateList = updates.wsusUpdateList;
                                        if (wsusUpdateList.Count > 0)
                                        {
                                            int i = 0;
                                            for (i = 0; i < wsusUpdateList.Count; i++)
                                            {
                                                if (wsusUpdateList[i].ID == id)
                                                {
                                                    result = true;
                                                    break;
                                                }
                                            }
                                            if (i == wsusUpdateList.Count)
                                            {
                                                // AddWsusUpdateToSortList also skips an entry whose
                                                // version equals one already in the list, so a
                                                // different ID with the same version is not stored
                                                // either.
                                                AddWsusUpdateToSortList((WsusUpdate)updateObj, updates.wsusUpdateList);
                                                machineTypeUpdates[index] = updates;
                                                result = true;
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            AddWsusUpdateToSortList((WsusUpdate)updateObj, updates.wsusUpdateList);
                                            machineTypeUpdates[index] = updates;
                                            result = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        List<WsusUpdate> wsusList = new List<WsusUpdate>();
                                        updates.wsusUpdateList = wsusList;
                                        AddWsusUpdateToSortList((WsusUpdate)updateObj, updates.wsusUpdateList);
                                        updates.wsusUpdateExisted = true;
                                        machineTypeUpdates[index] = updates;
                                        result = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        ///no update name, create a new same name update
                        if (index == machineTypeUpdates.Count)
                        {
                            SameNameUpdates temp = new SameNameUpdates();
                            temp.updateName = name;
                            temp.arch = arch;
                            if (location == Locations.LOCAL)
                            {
                                List<UpdateBase> localList = new List<UpdateBase>();
                                localList.Add((UpdateBase)updateObj);
                                temp.localUpdateList = localList;
                                temp.localUpdateExisted = true;
                            }
                            else if (location == Locations.WEB)
                            {
                                temp.remoteUpdate = (UpdateBase)updateObj;
                                temp.remoteUpdateExisted = true;
                            }
                            else if (location == Locations.WSUS)
                            {
                                List<WsusUpdate> wsusList = new List<WsusUpdate>();
                                temp.wsusUpdateList = wsusList;
                                AddWsusUpdateToSortList((WsusUpdate)updateObj, temp.wsusUpdateList);
                                temp.wsusUpdateExisted = true;
                            }
                            machineTypeUpdates.Add(temp);
                            result = true;
                        }
                    }
                    else
                    {
                        // The key exists but its list is null or empty. A null list is replaced
                        // and stored under the key; an empty list is reused, because it is already
                        // the object stored there.
                        bool addNew = false;
                        ///Check the updates that this machine type have
                        if (machineTypeUpdates == null)
                        {
                            machineTypeUpdates = new List<SameNameUpdates>();
                            addNew = true;
                        }

                        SameNameUpdates temp = new SameNameUpdates();
                        temp.updateName = name;
                        temp.arch = arch;
                        if (location == Locations.LOCAL)
                        {
                            List<UpdateBase> localList = new List<UpdateBase>();
                            localList.Add((UpdateBase)updateObj);
                            temp.localUpdateList = localList;
                            temp.localUpdateExisted = true;
                            temp.remoteUpdateExisted = false;
                            temp.remoteUpdate = null;
                            temp.wsusUpdateExisted = false;
                            temp.wsusUpdateList = null;
                        }
                        else if (location == Locations.WEB)
                        {
                            temp.remoteUpdate = (UpdateBase)updateObj;
                            temp.remoteUpdateExisted = true;
                            temp.localUpdateList = null;
                            temp.localUpdateExisted = false;
                            temp.wsusUpdateExisted = false;
                            temp.wsusUpdateList = null;
                        }
                        else if (location == Locations.WSUS)
                        {
                            List<WsusUpdate> wsusList = new List<WsusUpdate>();
                            temp.wsusUpdateList = wsusList;
                            AddWsusUpdateToSortList((WsusUpdate)updateObj, temp.wsusUpdateList);
                            temp.wsusUpdateExisted = true;
                            temp.localUpdateList = null;
                            temp.localUpdateExisted = false;
                            temp.remoteUpdateExisted = false;
                            temp.remoteUpdate = null;
                        }

                        machineTypeUpdates.Add(temp);
                        if (addNew)
                        {
                            machineUpdatesHash[machineType] = machineTypeUpdates;
                        }
                        result = true;
                    }
                }
                else
                {
                    ///Have no updates for this machine type
                    List<SameNameUpdates> machineTypeUpdates = new List<SameNameUpdates>();

                    SameNameUpdates temp = new SameNameUpdates();
                    temp.updateName = name;
                    temp.arch = arch;
                    if (location == Locations.LOCAL)
                    {
                        List<UpdateBase> localList = new List<UpdateBase>();
                        localList.Add((UpdateBase)updateObj);
                        temp.localUpdateList = localList;
                        temp.localUpdateExisted = true;
                    }
                    else if (location == Locations.WEB)
                    {
                        temp.remoteUpdate = (UpdateBase)updateObj;
                        temp.remoteUpdateExisted = true;
                    }
                    else if (location == Locations.WSUS)
                    {
                        List<WsusUpdate> wsusList = new List<WsusUpdate>();
                        temp.wsusUpdateList = wsusList;
                        AddWsusUpdateToSortList((WsusUpdate)updateObj, temp.wsusUpdateList);
                        temp.wsusUpdateExisted = true;
                    }
                    machineTypeUpdates.Add(temp);
                    machineUpdatesHash.Add(machineType, machineTypeUpdates);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Fai to add update in hashtable: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Removes one entry by ID. LOCAL and WSUS take the matching entry out of the list, and
        /// clear the flag and null the list once it is empty. WEB clears the remote entry only when
        /// its ID matches. A group that lacks this part counts as success, while a missing machine
        /// type or group gives false. Groups are never removed, so a group can remain with no parts
        /// at all.
        /// </summary>
        static private bool DeleteUpdatesToHashtable(string name, string machineType, UpdateArch arch, Locations location, string id)
        {
            log.Info("DeleteUpdatesToHashtable: name:" + name + " machineType:" + machineType + " arch:" + arch + " location:" + location + " id:" + id);

            bool result = false;
            try
            {
                if (machineUpdatesHash.ContainsKey(machineType))
                {
                    List<SameNameUpdates> machineTypeUpdates = (List<SameNameUpdates>)machineUpdatesHash[machineType];
                    if (machineTypeUpdates != null && machineTypeUpdates.Count > 0)
                    {
                        int index = 0;
                        for (index = 0; index < machineTypeUpdates.Count; index++)
                        {
                            if (machineTypeUpdates[index].updateName == name && machineTypeUpdates[index].arch == arch)
                            {
                                SameNameUpdates updates = machineTypeUpdates[index];
                                if (location == Locations.LOCAL)
                                {
                                    if (updates.localUpdateExisted)
                                    {
                                        List<UpdateBase> updateList = updates.localUpdateList;
                                        if (updateList.Count > 0)
                                        {
                                            int i = 0;
                                            for (i = 0; i < updateList.Count; i++)
                                            {
                                                if (updateList[i].ID == id)
                                                {
                                                    updateList.RemoveAt(i);
                                                    result = true;
                                                    break;
                                                }
                                            }
                                            // Nulling the emptied list together with its flag
                                            // keeps readers that test the flag first from finding
                                            // an empty list behind a true flag.
                                            if (updateList.Count == 0)
                                            {
                                                updates.localUpdateExisted = false;
                                                updates.localUpdateList = null;
                                            }
                                            machineTypeUpdates[index] = updates;
                                            break;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        result = true;
                                        log.Info("The local update is null");
                                        break;
                                    }

                                }
                                else if (location == Locations.WEB)
                                {
                                    if (updates.remoteUpdateExisted)
                                    {
                                        // With a remote entry present but a different ID, nothing
                                        // changes and the result stays false.
                                        if (updates.remoteUpdate.ID == id)
                                        {
                                            updates.remoteUpdate = null;
                                            updates.remoteUpdateExisted = false;
                                            result = true;
                                        }
                                        machineTypeUpdates[index] = updates;
                                        break;
                                    }
                                    else
                                    {
                                        result = true;
                                        log.Info("The web update is null");
                                        break;
                                    }

                                }
                                else if (location == Locations.WSUS)
                                {
                                    if (updates.wsusUpdateExisted)
                                    {
                                        List<WsusUpdate> wsusUpdateList = updates.wsusUpdateList;
                                        if (wsusUpdateList.Count > 0)
                                        {
                                            int i = 0;
                                            for (i = 0; i < wsusUpdateList.Count; i++)
                                            {
                                                if (wsusUpdateList[i].ID == id)
                                                {
                                                    wsusUpdateList.RemoveAt(i);
                                                    result = true;
                                                    break;
                                                }
                                            }
                                            if (wsusUpdateList.Count == 0)
                                            {
                                                updates.wsusUpdateExisted = false;
                                                updates.wsusUpdateList = null;
                                            }
                                            machineTypeUpdates[index] = updates;
                                            break;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        result = true;
                                        log.Info("The wsus update is null");
                                        break;
                                    }

                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                log.Warn("Fai to delete update in hashtable: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Removes a whole part of one group without comparing IDs: every local copy, the remote
        /// entry, or the whole WSUS list. A group that lacks the part counts as success; a missing
        /// machine type or group gives false.
        /// </summary>
        static private bool DeleteUpdatesToHashtable(string name, string machineType, UpdateArch arch, Locations location)
        {
            log.Info("DeleteUpdatesToHashtable: name:" + name + " machineType:" + machineType + " arch:" + arch + " location:" + location);

            bool result = false;
            try
            {
                if (machineUpdatesHash.ContainsKey(machineType))
                {
                    List<SameNameUpdates> machineTypeUpdates = (List<SameNameUpdates>)machineUpdatesHash[machineType];
                    if (machineTypeUpdates != null && machineTypeUpdates.Count > 0)
                    {
                        int index = 0;
                        for (index = 0; index < machineTypeUpdates.Count; index++)
                        {
                            if (machineTypeUpdates[index].updateName == name && machineTypeUpdates[index].arch == arch)
                            {
                                SameNameUpdates updates = machineTypeUpdates[index];
                                if (location == Locations.LOCAL)
                                {
                                    if (updates.localUpdateExisted)
                                    {
                                        List<UpdateBase> updateList = updates.localUpdateList;
                                        if (updateList.Count > 0)
                                        {
                                            updates.localUpdateExisted = false;
                                            updates.localUpdateList = null;
                                            result = true;
                                        }
                                        machineTypeUpdates[index] = updates;
                                        break;
                                    }
                                    else
                                    {
                                        result = true;
                                        log.Info("The local update is null");
                                        break;
                                    }

                                }
                                else if (location == Locations.WEB)
                                {
                                    if (updates.remoteUpdateExisted)
                                    {
                                        updates.remoteUpdate = null;
                                        updates.remoteUpdateExisted = false;
                                        result = true;
                                        machineTypeUpdates[index] = updates;
                                        break;
                                    }
                                    else
                                    {
                                        result = true;
                                        log.Info("The web update is null");
                                        break;
                                    }

                                }
                                else if (location == Locations.WSUS)
                                {
                                    if (updates.wsusUpdateExisted)
                                    {
                                        List<WsusUpdate> wsusUpdateList = updates.wsusUpdateList;
                                        if (wsusUpdateList.Count > 0)
                                        {
                                            updates.wsusUpdateExisted = false;
                                            updates.wsusUpdateList = null;
                                            result = true;
                                        }
                                        machineTypeUpdates[index] = updates;
                                        break;
                                    }
                                    else
                                    {
                                        result = true;
                                        log.Info("The wsus update is null");
                                        break;
                                    }

                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                log.Warn("Fai to delete update in hashtable: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Delete updates of Hash table by machine type
        /// </summary>
        /// <param name="machineType"></param>
        /// <returns></returns>
        static private bool DeleteUpdatesToHashtable(string machineType, Locations location)
        {
            // Clears the given part in every group of the machine type. The result is true when
            // the machine type has at least one group, whether or not anything was present to
            // clear.
            log.Info("DeleteUpdatesToHashtable:  machineType:" + machineType + " location:" + location);

            bool result = false;
            try
            {
                if (machineUpdatesHash.ContainsKey(machineType))
                {
                    List<SameNameUpdates> machineTypeUpdates = (List<SameNameUpdates>)machineUpdatesHash[machineType];
                    if (machineTypeUpdates != null && machineTypeUpdates.Count > 0)
                    {
                        int index = 0;
                        for (index = 0; index < machineTypeUpdates.Count; index++)
                        {
                            SameNameUpdates updates = machineTypeUpdates[index];
                            if (location == Locations.LOCAL)
                            {
                                if (updates.localUpdateExisted)
                                {
                                    updates.localUpdateList = null;
                                    updates.localUpdateExisted = false;
                                    result = true;
                                    machineTypeUpdates[index] = updates;
                                }
                                else
                                {
                                    result = true;
                                    log.Info("The local update is null");                                   
                                }

                            }
                            else if (location == Locations.WEB)
                            {
                                if (updates.remoteUpdateExisted)
                                {
                                    updates.remoteUpdate = null;
                                    updates.remoteUpdateExisted = false;
                                    result = true;
                                    machineTypeUpdates[index] = updates;
                                }
                                else
                                {
                                    result = true;
                                    log.Info("The web update is null");                                   
                                }

                            }
                            else if (location == Locations.WSUS)
                            {
                                if (updates.wsusUpdateExisted)
                                {
                                    updates.wsusUpdateExisted = false;
                                    updates.wsusUpdateList = null;
                                    result = true;
                                    machineTypeUpdates[index] = updates;
                                }
                                else
                                {
                                    result = true;
                                    log.Info("The wsus update is null");                                    
                                }

                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                log.Warn("Fai to delete update in hashtable: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Replaces stored entries with updateObj. LOCAL and WSUS replace every entry whose ID
        /// matches; WEB replaces the remote entry whatever its ID. Nothing is added when no entry
        /// matches, and the result is then false.
        /// </summary>
        static private bool SetUpdatesPropertyInHashtable(string name, string machineType, UpdateArch arch, Locations location, object updateObj, string id)
        {
            bool result = false;

            log.Info("SetUpdatesPropertyInHashtable: name:" + name + " machineType:" + machineType + " arch:" + arch + " location:" + location + " id:" + id);

            try
            {
                if (machineUpdatesHash.ContainsKey(machineType))
                {
                    List<SameNameUpdates> machineTypeUpdates = (List<SameNameUpdates>)machineUpdatesHash[machineType];
                    if (machineTypeUpdates != null && machineTypeUpdates.Count > 0)
                    {
                        for (int index = 0; index < machineTypeUpdates.Count; index++)
                        {
                            if (machineTypeUpdates[index].updateName == name && machineTypeUpdates[index].arch == arch)
                            {
                                SameNameUpdates updates = machineTypeUpdates[index];

                                if (location == Locations.LOCAL && updates.localUpdateExisted)
                                {
                                    List<UpdateBase> updateList = updates.localUpdateList;
                                    if (updateList != null && updateList.Count > 0)
                                    {
                                        for (int i = 0; i < updateList.Count; i++)
                                        {
                                            if (updateList[i].ID == id)
                                            {
                                                updateList[i] = (UpdateBase)updateObj;
                                                result = true;
                                            }
                                        }
                                    }
                                }
                                else if (location == Locations.WEB && updates.remoteUpdateExisted)
                                {
                                    updates.remoteUpdate = (UpdateBase)updateObj;
                                    result = true;
                                }
                                else if (location == Locations.WSUS && updates.wsusUpdateExisted)
                                {
                                    List<WsusUpdate> wsusUpdateList = updates.wsusUpdateList;
                                    if (wsusUpdateList != null && wsusUpdateList.Count > 0)
                                    {
                                        for (int i = 0; i < wsusUpdateList.Count; i++)
                                        {
                                            if (wsusUpdateList[i].ID == id)
                                            {
                                                wsusUpdateList[i] = (WsusUpdate)updateObj;
                                                result = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Fai to set update property in hashtable: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Inserts into a list kept newest version first, so index 0 is always the highest version,
        /// which UpdateViewIsSynchronize relies on. With CompareVersion returning 1 for a newer
        /// first argument, adding 2.0 to [3.0, 1.0] inserts it at index 1, giving [3.0, 2.0, 1.0].
        /// An equal version is not inserted. The method returns false on every path, and its
        /// callers here ignore the value.
        /// </summary>
        static private bool AddWsusUpdateToSortList(WsusUpdate wsusUpdate, List<WsusUpdate> wsusUpdateList)
        {
            bool result = false;
            int resultCompare = 0;            
            
            if (wsusUpdateList == null)
            {
                return result;
            }

            try
            {
                if (wsusUpdateList.Count == 0)
                {
                    wsusUpdateList.Add(wsusUpdate);
                }
                else
                {
                    int i = 0;
                    for (i = 0; i < wsusUpdateList.Count; i++)
                    {
                        WsusUpdate updateTemp = wsusUpdateList[i];
                        resultCompare = ConfigurationManagement.CompareVersion(wsusUpdate.Version, updateTemp.Version);
                        
                        ///When the new wsus update bigger than the old one, the new wsus update should be put in front of the old one, 
                        ///for find the biggest wsus update easyly
                        if (resultCompare == 1)
                        {
                            wsusUpdateList.Insert(i, wsusUpdate);
                            break;
                        }
                        else if (resultCompare == 0)
                        {
                            break;
                        }                      
                    }
                    // The loop ran to the end without inserting or finding an equal version, so
                    // the update is the oldest and is appended.
                    if (i == wsusUpdateList.Count)
                    {
                        wsusUpdateList.Add(wsusUpdate);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Fai to add wsus update to List: " + ex.Message);
            }
            
            return result;
        }

        static internal bool GetSelectedByIDAndMachineType(string name, string machineType, UpdateArch arch, Locations location, string id)
        {
            // Returns the IsSelected flag of the entry found, and false when nothing matches.
            bool isSelected = false;
            object obj;

            if (GetUpdatesFromHashtable(name, machineType, arch, location, id, out obj))
            {
                if (location == Locations.LOCAL)
                {
                    UpdateBase localUpdate = (UpdateBase)obj;
                    isSelected = localUpdate.IsSelected;
                }
                else if (location == Locations.WEB)
                {
                    UpdateBase remoteUpdate = (UpdateBase)obj;
                    isSelected = remoteUpdate.IsSelected;
                }
                else if (location == Locations.WSUS)
                {
                    WsusUpdate wsusUpdate = (WsusUpdate)obj;
                    isSelected = wsusUpdate.IsSelected;
                }
            }

            return isSelected;
        }

        static internal Expired GetExpiredByIDAndMachineType(string name, string machineType, UpdateArch arch, Locations location, string id)
        {
            // Returns the stored expired flag, or NO when the name or machine type is null or
            // empty or nothing matches.
            Expired isExpired = Expired.NO;
            object obj;

            if (name != null && name.Length != 0 && machineType != null && machineType.Length != 0
                && GetUpdatesFromHashtable(name, machineType, arch, location, id, out obj))
            {
                if (location == Locations.LOCAL)
                {
                    UpdateBase localUpdate = (UpdateBase)obj;
                    isExpired = localUpdate.IsExpired;
                }
                else if (location == Locations.WEB)
                {
                    UpdateBase remoteUpdate = (UpdateBase)obj;
                    isExpired = remoteUpdate.IsExpired;
                }
                else if (location == Locations.WSUS)
                {
                    WsusUpdate wsusUpdate = (WsusUpdate)obj;
                    isExpired = wsusUpdate.IsExpired;
                }
            }

            return isExpired;
        }

        /// <summary>
        /// Check whether a newer version of the update exists in another location.
        /// </summary>
        /// <param name="updateView"></param>
        /// <returns></returns>
        static internal bool UpdateViewIsSynchronize(UpdateView updateView)
        {
            // True when some location holds a newer version than another: local newer than the
            // newest WSUS entry, remote newer than local, or remote newer than the newest WSUS
            // entry. For example, local 1.2 and remote 1.3 give true. Locations that are absent
            // are skipped, so a view with only one location gives false.
            bool ret = false;
            string localVersion = "";
            string wsusVersion = "";
            string remoteVersion = "";
            int resultCompare = 0;

            if (updateView.LocalUpdateExist)
            {
                localVersion = updateView.LocalUpdate.Version;
            }
            if (updateView.WSUSUpdateExist)
            {
                // Index 0 is the newest WSUS version, because AddWsusUpdateToSortList keeps the
                // list sorted that way.
                wsusVersion = updateView.WSUSUpdateList[0].Version;
            }
            if (updateView.RemoteUpdateExist)
            {
                remoteVersion = updateView.RemoteUpdate.Version;
            }

            if (localVersion != "" && wsusVersion != "")
            {
                resultCompare = ConfigurationManagement.CompareVersion(localVersion, wsusVersion);
                if (resultCompare == 1)
                {
                    ret = true;
                }
            }
            if (localVersion != "" && remoteVersion != "")
            {
                resultCompare = ConfigurationManagement.CompareVersion(remoteVersion, localVersion);
                if (resultCompare == 1)
                {
                    ret = true;
                }
            }
            if (wsusVersion != "" && remoteVersion != "")
            {
                resultCompare = ConfigurationManagement.CompareVersion(remoteVersion, wsusVersion);
                if (resultCompare == 1)
                {
                    ret = true;
                }
            }

            return ret;
        }

        #endregion

        #region package scenario

        /// <summary>
        /// Rebuilds the local part of the catalog for one machine type from the repository. All
        /// local copies are dropped, then the individual, uxsp and sequence subfolders are scanned
        /// in that order and each package is re-added. Because the source and target folders are
        /// the same, CopyIndividualUpdateToRepository finds each file already present and copies
        /// nothing. A folder that cannot be built stops the reload with false; otherwise the result
        /// comes from the last add.
        /// </summary>
        public static bool ReLoadUpdateFromRepository(string machineType, out string msg)
        {
            bool ret = false;

            msg = "";
            string buildPath = "";
            string tmpMsg = "";

            listcount = 0;


            List<UpdateView> updateList = null;

            // Only the LOCAL part is dropped; remote and WSUS entries stay unless the debug path
            // below also reloads the remote ones.
            ret = DeleteUpdatesToHashtable(machineType, Locations.LOCAL);

            #region debug deal

            // A registry value of exactly "Debug" shows a modal confirmation dialog, which blocks
            // the calling thread until the user answers; confirming drops and reloads the remote
            // entries from the SynTemp folders.
            RegistryEdit.SetTargetPath("SOFTWARE\\IBM\\SystemUpdate\\SUAP");
            string runtime = RegistryEdit.GetValue("Runtime");
            RegistryEdit.CloseTargetPath();
            if (runtime == "Debug")
            {
                if (MessageBox.Show("Are you sure to delete the remote updates and reload it form local temporary folder?\r\nThat will delete all the remote update informtion for this machine that you may already get. \r\n\r\nNote: This is used for test only!", "Debug - Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    DeleteUpdatesToHashtable(machineType, Locations.WEB);
                    ReLoadUpdateFromRepositoryForRemote(machineType);
                }
            }
              
            #endregion

            #region individual

            ///1. check repository to load the individual updates.
            ret = BuildUpdateRepositoryMachineTypePath(machineType, PackageType.Individual, out buildPath, out msg);

            if (!ret)
            {
                return ret;
            }

            updateList = CheckUpdatesViewFromLocalFolderByMachineType(buildPath, machineType);
            // listcount counts every view found in the folder before the type filter below,
            // including those that are then skipped.
            listcount = listcount + updateList.Count;

            if (updateList != null && updateList.Count > 0)
            {
                foreach (UpdateView updateTmp in updateList)
                {
                    if (updateTmp.Packagetype == PackageType.Individual)
                    {

                        ret = UpdateManagement.AddLocalUpdateViewPackage(updateTmp.LocalID, updateTmp.Packagetype, machineType, buildPath, out tmpMsg);

                        msg = msg + tmpMsg;
                    }
                }
            }
            #endregion

            #region UXSP

            ///add uxsp to list
            ret = BuildUpdateRepositoryMachineTypePath(machineType, PackageType.UXSP, out buildPath, out tmpMsg);
            msg = msg + tmpMsg;
            if (!ret)
            {
                return ret;
            }

            updateList = CheckUpdatesViewFromLocalFolderByMachineType(buildPath, machineType);
            listcount = listcount + updateList.Count;


            if (updateList != null && updateList.Count > 0)
            {
                foreach (UpdateView updateTmp in updateList)
                {
                    if (updateTmp.Packagetype == PackageType.UXSP)
                    {
                        ret = UpdateManagement.AddLocalUpdateViewPackage(updateTmp.LocalID, updateTmp.Packagetype, machineType, buildPath, out tmpMsg);

                        msg = msg + tmpMsg;
                    }
                    else if (true == UpdateManagement.IsSep(updateTmp.LocalID))
                    {
                        ret = UpdateManagement.AddLocalUpdateViewPackage(updateTmp.LocalID, updateTmp.Packagetype, machineType, buildPath, out tmpMsg);

                        msg = msg + tmpMsg;
                    }
                }
            }
            #endregion

            #region sequence

            ret = BuildUpdateRepositoryMachineTypePath(machineType, PackageType.SeqPackage, out buildPath, out tmpMsg);
            msg = msg + tmpMsg;

            if (!ret)
            {
                return ret;
            }

            updateList = CheckUpdatesViewFromLocalFolderByMachineType(buildPath, machineType);
            listcount = listcount + updateList.Count;

            if (updateList != null && updateList.Count > 0)
            {
                foreach (UpdateView updateTmp in updateList)
                {
                    if (updateTmp.Packagetype == PackageType.SeqPackage)
                    {

                        ret = UpdateManagement.AddLocalUpdateViewPackage(updateTmp.LocalID, updateTmp.Packagetype, machineType, buildPath, out tmpMsg);

                        msg = msg + tmpMsg;
                    }
                }
            }
            #endregion

            return ret;
        }

        /// <summary>
        /// Reload the remote updates from the temporary folder under repository.
        /// </summary>
        /// <param name="machineType"></param>
        /// <returns></returns>
        private static bool ReLoadUpdateFromRepositoryForRemote(string machineType)
        {
            // Reloads remote entries from the SynTemp subfolders of the individual and uxsp
            // repository folders; sequences are not reloaded here. The result comes from the last
            // step reached.
            bool ret = true;
            string buildPath = "";
            string tmpMsg = "";
            List<UpdateView> updateList = null;

            ret = BuildUpdateRepositoryMachineTypePathForRemote(machineType, PackageType.Individual, out buildPath, out tmpMsg);
            if (!ret)
            {
                return ret;
            }

            updateList = CheckUpdatesViewFromRemoteFolderByMachineType(buildPath, machineType);
            if (updateList != null && updateList.Count > 0)
            {
                foreach (UpdateView updateTmp in updateList)
                {
                    if (updateTmp.Packagetype == PackageType.Individual)
                    {
                        ret = AddRemoteUpdateViewPackage(updateTmp.RemoteID, updateTmp.Packagetype, machineType, buildPath, out tmpMsg);
                    }
                }
            }

            ret = BuildUpdateRepositoryMachineTypePathForRemote(machineType, PackageType.UXSP, out buildPath, out tmpMsg);
            if (!ret)
            {
                return ret;
            }

            updateList = CheckUpdatesViewFromRemoteFolderByMachineType(buildPath, machineType);
            if (updateList != null && updateList.Count > 0)
            {
                foreach (UpdateView updateTmp in updateList)
                {
                    if (updateTmp.Packagetype == PackageType.UXSP)
                    {
                        ret = AddRemoteUpdateViewPackage(updateTmp.RemoteID, updateTmp.Packagetype, machineType, buildPath, out tmpMsg);
                    }
                    else if (IsSep(updateTmp.RemoteID))
                    {
                        // SEP individuals in the uxsp SynTemp folder are registered as remote
                        // updates too.
                        ret = AddRemoteUpdateViewPackage(updateTmp.RemoteID, updateTmp.Packagetype, machineType, buildPath, out tmpMsg);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Build up the temporary folder for remote updates under the repository path.
        /// </summary>
        private static bool BuildUpdateRepositoryMachineTypePathForRemote(string machine, PackageType packageType, out string downFolder, out string msg)
        {
            // Appends "\SynTemp" to the repository folder for the package type and creates it if
            // missing. When the base folder could not be built, downFolder is empty, the directory
            // creation throws, and the result is false.
            bool ret = true;
            downFolder = "";
            msg = "";

            ret = BuildUpdateRepositoryMachineTypePath(machine, packageType, out downFolder, out msg);
            if (ret)
            {
                downFolder = downFolder + "\\SynTemp";
            }

            if (!Directory.Exists(downFolder))
            {
                try
                {
                    Directory.CreateDirectory(downFolder);
                }
                catch (Exception)
                {
                    ret = false;
                }
            }

            return ret;
        }
        #endregion
    }

}
