/*
 * Builds and holds a cache of update rows for one machine type and serves the main form's update
 * list and detail tabs from it. GetUpdateListByMachineType must run first. It turns the UpdateView
 * list from UpdateManagement into UpdateInfo rows, and gives each row an IndexID string equal to
 * its position. The form stores that ID as the ListViewItem Name and passes it back to most other
 * methods. Those methods resolve the ID through GetSelectedUpdate, which also leaves the match in
 * a static selected-update field that the caller then reads. Because all of this state is static,
 * every instance of the class shares one list and one selection, and each lookup replaces the
 * previous selection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Update;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL
{
    /// <summary>
    /// Encapulate all processing logic of UpdateMainFrame Form.
    /// </summary>
    public class UpdateMainFramePL
    {
        /// <summary>
        /// Shared logger for the class; each method writes a Function&lt;...&gt; marker and the
        /// values it returns.
        /// </summary>
        private static ILog log = LogManager.GetLogObject(UIConstants.LogName.UpdateMainFramePL);
        /// <summary>
        /// Static cache of rows for the machine type loaded last, shared by all instances. It is
        /// null until the first GetUpdateListByMachineType call, and later calls clear and refill
        /// this same list object.
        /// </summary>
        private static List<UpdateInfo> _updateInfoList = null;
        /// <summary>
        /// Last row found by GetSelectedUpdate. Each lookup overwrites it, and the other methods
        /// read it right after calling that method instead of using the return value.
        /// </summary>
        private static UpdateInfo _selectedUpdate = null;
        /// <summary>
        /// Static, like the other state here, so a list stored through one instance is seen through
        /// every instance; nothing else in this class reads or writes it.
        /// </summary>
        private static List<UpdateIdentity> _expireUpdate = null;
        /// <summary>
        /// Plain get and set over the static field, with no copying and no null check.
        /// </summary>
        public List<UpdateIdentity> ExpireUpdateList
        {
            get { return _expireUpdate; }
            set { _expireUpdate = value; }
        }
        /// <summary>
        /// Get the information of the selected Update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID</param>
        /// <returns>The object of the selected Update</returns>
        public UpdateInfo GetSelectedUpdate(string strUpdateID)
        {
            // Cleared first so that a failed lookup leaves null here, not the row from an earlier
            // call; callers test this field for null.
            _selectedUpdate = null;
            // Before any list has been loaded, every ID is unknown.
            if (_updateInfoList == null)
            {
                return null;
            }

            // Linear search using exact string equality on IndexID. IDs are positions ("0", "1",
            // ...) assigned at load time, so an ID kept from before a reload can name a different
            // row afterwards.
            foreach (UpdateInfo upInfo in _updateInfoList)
            {
                if (upInfo.IndexID == strUpdateID)
                {
                    // Stores the match in the shared field and also returns it, so callers can use
                    // either.
                    _selectedUpdate = upInfo;
                    return _selectedUpdate;
                }
            }
            // No row has this ID, and _selectedUpdate stays null from the reset above.
            return null;
        }

        /// <summary>
        /// Compare two updates using name id to get the latest one.
        /// </summary>
        /// <param name="strlUpdateID">The left one's index ID.</param>
        /// <param name="strrUpdateID">The right one's index ID.</param>
        /// <returns></returns>
        public int CompareSameNameUpdates(string strlUpdateID, string strrUpdateID)
        {
            // Stays 0 when none of the three sources exists on either side, so two rows with no
            // version data compare as equal.
            int flag = 0;
            // Both IDs must name loaded rows, because the null results are used without a check.
            // After the second lookup, _selectedUpdate refers to the right-hand row.
            UpdateInfo lupdate = GetSelectedUpdate(strlUpdateID);
            UpdateInfo rupdate = GetSelectedUpdate(strrUpdateID);

            // Only the first WSUS entry of each row takes part, which is the one the main list
            // shows.
            if (lupdate.WSUSUpdateExist || rupdate.WSUSUpdateExist)
            {
                // An update without WSUS data has no list; it compares as an empty version, as a
                // missing remote or local version does below.
                flag = CompareVersion(lupdate.WSUSUpdateExist ? lupdate._listWSUSUpdateInfo[0].WSUSVersion : "",
                    rupdate.WSUSUpdateExist ? rupdate._listWSUSUpdateInfo[0].WSUSVersion : "");
            }

            // Each later block overwrites flag, so the order sets the precedence: local beats
            // remote, and remote beats WSUS. Example: WSUS gives 1 and remote gives -1 with no
            // local part on either side, so the result is -1.
            if (lupdate.RemoteUpdateExist || rupdate.RemoteUpdateExist)
            {
                flag = CompareVersion(lupdate.RemoteVersion, rupdate.RemoteVersion);
            }

            // When either row has a local part, this result replaces everything computed above.
            if (lupdate.LocalUpdateExist || rupdate.LocalUpdateExist)
            {
                flag = CompareVersion(lupdate.Versioninlocal, rupdate.Versioninlocal);
            }
            return flag;
        }

        /// <summary>
        /// Compare two versions.
        /// </summary>
        /// <param name="lVersion">The left one.</param>
        /// <param name="rVersion">The right one.</param>
        /// <returns>Return 0 if eqaual, return -1 if rVersion is latest, 1 if lVersion is latest</returns>
        private int CompareVersion(string lVersion, string rVersion)
        {
            int flag = 0;
            // \w+ matches runs of letters, digits and underscores, so dots and dashes only
            // separate fields. For example, "1.10.2" yields the fields "1", "10" and "2".
            string sReg = @"\w+";
            MatchCollection lMatch = System.Text.RegularExpressions.Regex.Matches(lVersion, sReg);
            MatchCollection rMatch = System.Text.RegularExpressions.Regex.Matches(rVersion, sReg);
            // Only the fields both versions have are compared one by one; any extra fields are
            // handled after the loop.
            int count = lMatch.Count > rMatch.Count ? rMatch.Count : lMatch.Count;
            for (int i = 0; i < count; i++)
            {
                string lstr = lMatch[i].Value;
                string rstr = rMatch[i].Value;
                // Fields of equal length are ordered as strings. For digit-only fields this
                // matches numeric order, so "09" comes before "10". The sign of string.Compare
                // carries the result.
                if (lstr.Length == rstr.Length)
                {
                    flag = string.Compare(lstr, rstr);
                }
                else
                {
                    // A longer field ranks higher without being parsed as a number. Example:
                    // "1.10" against "1.9" gives 1=1, then "10" (length 2) beats "9" (length 1),
                    // so the result is 1.
                    flag = lstr.Length > rstr.Length ? 1 : -1;
                }
                // The first field that differs decides the result, and later fields are ignored.
                if (flag != 0)
                {
                    break;
                }
            }
            // When all shared fields are equal, the version with more fields wins. "1.2.0" against
            // "1.2" gives 1. An empty string has no fields, so "" against "1.0" skips the loop and
            // gives -1.
            if (flag == 0 && lMatch.Count != rMatch.Count)
            {
                flag = (lMatch.Count > rMatch.Count) ? 1 : -1;
            }
            return flag;
        }

        /// <summary>
        /// Get the action list according the update list selected and the machine type.
        /// </summary>
        /// <param name="selectlist">The select update list selected.</param>
        /// <param name="machinetype">Current machine type.</param>
        /// <returns>Action List</returns>
        public List<ActionRule.ActionItem> GetActionRule(List<string> selectlist, string machinetype)
        {
            try
            {
                log.Info("Function<GetActionRule>: ");
                // An empty machine type or a null list returns null without calling the rule
                // engine.
                if (machinetype == "" || selectlist == null)
                {
                    log.Error("Machine type is null or selectlist is null.");
                    return null;
                }
                log.Info("GetActionRule(ActionRule.GetActionList) : uplist count = " + selectlist.Count.ToString());
                log.Info("machinetype: " + machinetype);
                // Holds one identity per selected row, in the same order as selectlist.
                List<UpdateIdentity> uplist = new List<UpdateIdentity>();
                // Each entry is an IndexID taken from a list item's Name.
                foreach (string str in selectlist)
                {
                    // The row is read back through _selectedUpdate. An ID that matches no row
                    // makes the next line throw, and the catch below then turns the whole batch
                    // into null.
                    this.GetSelectedUpdate(str);
                    UpdateIdentity upi = new UpdateIdentity();
                    upi.name = _selectedUpdate.Name;
                    // UpdateArch is kept as an int on UpdateInfo and cast back to the
                    // UpdateManager enum here.
                    upi.arch = (UpdateManager.UpdateArch)_selectedUpdate.UpdateArch;
                    upi.localId = _selectedUpdate.ID;
                    // Only the first WSUS entry's ID is sent. Rows without WSUS data send an empty
                    // string, which also keeps the wsusId.ToString() in the log line below from
                    // failing.
                    if (_selectedUpdate.WSUSUpdateExist)
                    {
                        upi.wsusId = _selectedUpdate._listWSUSUpdateInfo[0].WSUSUpdateID;
                    }
                    else
                    {
                        upi.wsusId = "";
                    }
                    upi.remoteId = _selectedUpdate.RemoteID;
                    uplist.Add(upi);
                    log.Info("Add UpdateIdentity: arch= "+upi.arch.ToString()+"; localid= "+upi.localId.ToString()+"; wsusid= "+upi.wsusId.ToString()+"; remoteid= "+upi.remoteId.ToString() );
                }
                // ActionRule decides which actions apply to this set of identities on the given
                // machine type; this class only logs and returns the list.
                List<ActionRule.ActionItem> acts = IBM.SysMgmt.SC.SysUpdates.UpdateManager.ActionRule.GetActionList(machinetype, uplist);
                log.Info("ActionRule.GetActionList return: "+acts.Count.ToString());
                foreach (ActionRule.ActionItem act in acts)
                {
                    log.Info("action name= " + act.name+"; action id= "+act.id+"; action tip= "+act.tip+"; action enable= "+act.enable.ToString());
                }
                return acts;
            }
            catch (Exception ex)
            {
                // Any failure, including one inside ActionRule, gives the same null as invalid
                // input, so callers cannot tell the two cases apart.
                log.Error("An error has occured in GetActionRule: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Create an update item to show in the update listview.
        /// </summary>
        /// <param name="upInfo">The UpdateInfo object</param>
        /// <returns>The created listViewItem</returns>
        public ListViewItem CreateUpdateInfoItem(UpdateInfo upInfo)
        {
            log.Info("Function<CreateUpdateInfoItem>: ");
            try
            {
                // A null row yields a null item, not an exception; the caller must skip it.
                if (upInfo == null)
                {
                    log.Error("UpdateInfo object is null, shouldn't be happened.");
                    return null;
                }

                // Stays empty when the row has no WSUS data, which leaves the WSUS cell blank.
                string strWSUSVersion = "";
                string[] listItemStrs = null;

                if (upInfo.WSUSUpdateExist)
                {
                    // Only the first WSUS entry's version and state appear in the main list. An
                    // expired entry gets an underscore and a localized message appended to its
                    // version.
                    if (upInfo._listWSUSUpdateInfo[0].WSUSState == UIConstants.WSUSExpire)
                    {
                        strWSUSVersion += string.Format("{0}_{1}", upInfo._listWSUSUpdateInfo[0].WSUSVersion,
                            LanguageManager.GetMessage("Msg_00364"));
                    }
                    else
                    {
                        strWSUSVersion += upInfo._listWSUSUpdateInfo[0].WSUSVersion;
                    }
                    // When more than one WSUS entry exists, a bracketed localized marker is added.
                    // Example: first entry "2.1", expired, in a list of three gives
                    // "2.1_<Msg_00364 text> [<Msg_00365 text>]".
                    if (upInfo._listWSUSUpdateInfo.Count > 1)
                    {
                        strWSUSVersion += string.Format(" [{0}]", LanguageManager.GetMessage("Msg_00365"));
                    }
                }

                //create updates list item.
                listItemStrs = new string[] 
                                {upInfo.Name,upInfo.Category,upInfo.Manufacturer};
                // The first three columns are always name, category and manufacturer.
                ListViewItem item = new ListViewItem(listItemStrs);

                // The optional columns are added in a fixed order (local, remote, WSUS), each only
                // when its bit is set in ShowColumnItemRule. A hidden column shifts the later
                // subitems left, so the list view's headers must follow the same rule.
                if ((UIConstants.ShowColumnItemRule & UIConstants.ShowLocalColumn) != 0)
                {
                    item.SubItems.Add(upInfo.Versioninlocal);
                }
                if ((UIConstants.ShowColumnItemRule & UIConstants.ShowRemoteColumn) != 0)
                {
                    item.SubItems.Add(upInfo.RemoteVersion);
                }
                if ((UIConstants.ShowColumnItemRule & UIConstants.ShowWSUSColumn) != 0)
                {
                    item.SubItems.Add(strWSUSVersion);
                }

                // The IndexID is stored as the item Name so that a selection can be passed back to
                // GetSelectedUpdate and to the detail methods.
                item.Name = upInfo.IndexID;
                log.Info("Update ID: " + upInfo.IndexID);
                log.Info("Update Info: Name= " + upInfo.Name + "; Category= " + upInfo.Category
                        + "; Manufacturer= " + upInfo.Manufacturer + "; localVersion= "
                        + upInfo.Versioninlocal + "; RemoteVersion= " + upInfo.RemoteVersion
                        + "; WSUSVersion= " + strWSUSVersion);

                return item;
            }
            catch (Exception ex)
            {
                log.Error("An error has occured in CreateUpdateInfoItem: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Get the update list according the machine type.
        /// </summary>
        /// <param name="type">The machine type.</param>
        /// <returns>The update list.</returns>
        public List<UpdateInfo> GetUpdateListByMachineType(string type)
        {
            try
            {
                log.Info("Function<GetUpdateListByMachineType>: ");
                log.Info("machinetype: " + type);
                log.Info("GetUpdateListByMachineType(UpdateManagement.GetUpdateViewListByMachineType)");
                // A null or empty type returns a new empty list, not null, and leaves the existing
                // cache as it was.
                if (type == null || type.Length <= 0)
                {
                    log.Error("Machine type is empty or error.");
                    return new List<UpdateInfo>();
                }
                // If this call throws, the catch returns null before the cache is cleared.
                List<UpdateView> updateViewList = UpdateManagement.GetUpdateViewListByMachineType(type);
                log.Info("UpdateManagement.GetUpdateViewListByMachineType return a list of UpdateView, count ="+updateViewList.Count.ToString());

                // The existing list is cleared in place, so any reference returned by an earlier
                // call sees the new contents too.
                if (_updateInfoList != null)
                {
                    _updateInfoList.Clear();
                }
                else
                {
                    _updateInfoList = new List<UpdateInfo>();
                }

                // The counter follows the order of the view list, so each IndexID equals the row's
                // position in _updateInfoList. An exception partway through leaves a partly filled
                // cache.
                int index = 0;
                foreach (UpdateView updateview in updateViewList)
                {
                    UpdateInfo upInfo = new UpdateInfo();

                    upInfo.ID = updateview.LocalID;
                    upInfo.RemoteID = updateview.RemoteID;
                    upInfo.Name = updateview.Name;
                    upInfo.IsNeedSyc = updateview.IsSynchronize;
                    upInfo.UpdateArch = (int)updateview.Arch;
                    upInfo.PackageType = (int)updateview.Packagetype;

                    // LocalUpdateExist is copied for every row. The remote and WSUS flags are set
                    // only inside their own blocks below, so they keep UpdateInfo's defaults when
                    // that source is absent.
                    upInfo.LocalUpdateExist = updateview.LocalUpdateExist;
                    upInfo.IndexID = index.ToString();
                    index++;

                    #region Set the "UpdateInfo" properties about Local Information
                    // Local fields are filled only when a local update exists. Otherwise they keep
                    // the defaults of a new UpdateInfo, and the local detail methods return null
                    // for such rows.
                    if (updateview.LocalUpdateExist)
                    {
                        upInfo.LocalName = updateview.LocalUpdate.Name;
                        upInfo.Versioninlocal = updateview.LocalUpdate.Version;
                        upInfo.Description = updateview.LocalUpdate.Description;
                        // A null ApplyOS leaves the row's default list in place instead of
                        // replacing it with null.
                        if (updateview.LocalUpdate.ApplyOS != null)
                        {
                            upInfo.ApplyOSList = updateview.LocalUpdate.ApplyOS;
                        }
                        upInfo.Manufacturer = updateview.LocalUpdate.Manufacture;
                        upInfo.UpdateSelection = updateview.LocalUpdate.UpdateSelection;
                        upInfo.UpdateList = updateview.LocalUpdate.UpdateList;
                        upInfo.Category = updateview.LocalUpdate.Category;
                        upInfo.Foldpath = updateview.LocalUpdate.FolderPath;
                        upInfo.ReadmeFile = updateview.LocalUpdate.ReadMeFile;
                        upInfo.InstallCmd = updateview.LocalUpdate.InstallCMD;
                        upInfo.InstallNotes = updateview.LocalUpdate.InstallNotes;
                        upInfo.UninstallCmd = updateview.LocalUpdate.UnInstallCMD;
                        upInfo.PayloadFile = updateview.LocalUpdate.BinaryFile;
                        // The size is stored as the text of SizeByte, with no unit conversion
                        // here.
                        upInfo.PayloadSize = updateview.LocalUpdate.SizeByte.ToString();
                        upInfo.RevisionHistory = updateview.LocalUpdate.ChangeFile;
                        upInfo.CoReq = updateview.LocalUpdate.CoReq;
                        upInfo.PreReq = updateview.LocalUpdate.PreReq;
                        upInfo.Supersede= updateview.LocalUpdate.Supersede;
                        upInfo.MinFlashModule = updateview.LocalUpdate.MinFlashModule;
                        upInfo.Payload = updateview.LocalUpdate.Payload;
                    }
                    #endregion

                    #region Set the "UpdateInfo" properties about Remote Information
                    // The remote block mirrors the local one, filling the Remote-prefixed
                    // properties from RemoteUpdate.
                    if (updateview.RemoteUpdateExist)
                    {
                        upInfo.RemoteUpdateExist = updateview.RemoteUpdateExist;
                        upInfo.RemoteVersion = updateview.RemoteUpdate.Version;
                        upInfo.RemoteDescription = updateview.RemoteUpdate.Description;
                        // Same null guard as for the local OS list.
                        if (updateview.RemoteUpdate.ApplyOS != null)
                        {
                            upInfo.RemoteApplyOSList = updateview.RemoteUpdate.ApplyOS;
                        }
                        upInfo.RemoteName = updateview.RemoteUpdate.Name;
                        upInfo.RemoteUpdateSelection = updateview.RemoteUpdate.UpdateSelection;
                        upInfo.RemoteManufacturer = updateview.RemoteUpdate.Manufacture;
                        upInfo.RemoteCategory = updateview.RemoteUpdate.Category;
                        upInfo.RemoteFoldpath = updateview.RemoteUpdate.FolderPath;
                        upInfo.RemoteInstallCmd = updateview.RemoteUpdate.InstallCMD;
                        upInfo.RemoteInstallNotes = updateview.RemoteUpdate.InstallNotes;
                        upInfo.RemoteUninstallCmd = updateview.RemoteUpdate.UnInstallCMD;
                        upInfo.RemotePayloadFile = updateview.RemoteUpdate.BinaryFile;
                        upInfo.RemotePayloadSize = updateview.RemoteUpdate.SizeByte.ToString();
                        upInfo.RemoteUpdateList = updateview.RemoteUpdate.UpdateList;
                        upInfo.RemoteCoReq = updateview.RemoteUpdate.CoReq;
                        upInfo.RemotePreReq = updateview.RemoteUpdate.PreReq;
                        upInfo.RemoteSupersede = updateview.RemoteUpdate.Supersede;
                        upInfo.RemoteMinFlashModule = updateview.RemoteUpdate.MinFlashModule;
                        upInfo.RemotePayload = updateview.RemoteUpdate.Payload;
                    }
                    #endregion

                    #region Set the "UpdateInfo" properties about WSUS Information
                    if (updateview.WSUSUpdateExist)
                    {
                        upInfo.WSUSUpdateExist = updateview.WSUSUpdateExist;
                        // Each row gets its own list, built in the order of WSUSUpdateList.
                        // Position 0 is the entry shown in the main list, sent to ActionRule and
                        // used in comparisons.
                        upInfo._listWSUSUpdateInfo = new List<UpdateInfo.WSUSUpdateInfo>();

                        foreach (WsusUpdate wsus in updateview.WSUSUpdateList)
                        {
                            UpdateInfo.WSUSUpdateInfo wsusInfo = new UpdateInfo.WSUSUpdateInfo();

                            wsusInfo.WSUSVersion = wsus.Version;
                            wsusInfo.WSUSname = wsus.Name;
                            wsusInfo.WSUSDescription = wsus.Description;
                            wsusInfo.WSUSManufacturer = wsus.Manufacturer;
                            wsusInfo.WSUSUpdateID = wsus.ID;
                            wsusInfo.WSUSPackageDescription = wsus.Description;
                            wsusInfo.WSUSPackageID = wsus.PackageId;
                            wsusInfo.WSUSPublishDate = wsus.CreateDate;
                            wsusInfo.WSUSTitle = wsus.Title;

                            // Any value other than Expired.NO is treated as expired.
                            if (wsus.IsExpired == Expired.NO)
                            {
                                wsusInfo.WSUSState = UIConstants.WSUSNotExpired;
                            }
                            else
                            {
                                wsusInfo.WSUSState = UIConstants.WSUSExpire;
                            }
                            upInfo._listWSUSUpdateInfo.Add(wsusInfo);
                        }
                    }
                    #endregion

                    // Rows are added in view order, which keeps the position-equals-IndexID rule.
                    _updateInfoList.Add(upInfo);

                    log.Info("Update Info: Name= " + upInfo.Name + "; Category= " + upInfo.Category
                            + "; Manufacturer= " + upInfo.Manufacturer + "; local version= "
                            + upInfo.Versioninlocal + "; Remote version= " + upInfo.RemoteVersion + " ");
                }

                return _updateInfoList;
            }
            catch (Exception ex)
            {
                log.Error("An error has occured in GetUpdateListByMachineType: " + ex.Message);
                // Unlike the empty-type case above, a failure returns null, so callers must handle
                // both null and an empty list.
                return null;
            }
        }

        /// <summary>
        /// Get the updateview in updatemanagement, to invoke the actions.
        /// </summary>
        /// <param name="strUpdateID">The selected ID.</param>
        /// <returns>UpdateView object for the selected update row.</returns>
        public UpdateView GetUpdateViewInfoByNameMachineID(string strUpdateID, string machinetype)
        {
            try
            {
                // The cached row supplies the name, local ID and architecture for a fresh lookup;
                // the returned view comes from UpdateManagement, not from the cache.
                this.GetSelectedUpdate(strUpdateID);
                // Unknown IDs return null without writing to the log.
                if (_selectedUpdate == null)
                {
                    return null;
                }
                log.Info("Function<GetUpdateViewInfoByNameMachineID>: ");
                log.Info("Get UpdateView from ID=: " + _selectedUpdate.ID);
                // The stored int architecture is cast back to the UpdateManager enum for the
                // lookup.
                UpdateView viewInfo = UpdateManagement.GetUpdateViewInfoByNameMachineID(_selectedUpdate.Name, machinetype,
                    _selectedUpdate.ID, (UpdateManager.UpdateArch)_selectedUpdate.UpdateArch);
                // A null view makes this line throw, and the catch then returns null.
                log.Info("Get UpdateView from WSUSManager=: " + viewInfo.Name);
                return viewInfo;
            }
            catch (Exception ex)
            {
                log.Error("An error occured in GetUpdateViewInfoByNameMachineID: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// To judge whether the selected package type is UXSP or SEQ.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID </param>
        /// <returns></returns>
        public bool IsUXSPorSeqPackage(string strUpdateID)
        {
            log.Info("Function<CreateInstallationInformaiton>: ");
            // An unknown ID returns false, just as a row of any other package type does.
            this.GetSelectedUpdate(strUpdateID);
            if (_selectedUpdate == null)
            {
                log.Error("No item has been selected.");
                return false;
            }

            // PackageType is kept as an int, so each enum value is cast for the comparison.
            if (_selectedUpdate.PackageType == (int)PackageType.UXSP || _selectedUpdate.PackageType == (int)PackageType.SeqPackage)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Load the new update from repository.
        /// </summary>
        /// <param name="machinetype">The querying machine type </param>
        /// <returns></returns>
        public bool ReLoadUpdateFromRepository(string machinetype)
        {
            try
            {
                log.Info("Function<ReLoadUpdateFromRepository>: call UpdateManagement.ReLoadUpdateFromRepository with ");
                log.Info("Reload machinetype = " + machinetype);
                // This initial text is replaced through the out parameter before it is logged.
                string returnMsg = "Reload msg";
                // This method does not touch the cached rows; call GetUpdateListByMachineType
                // afterwards to rebuild them and their IndexIDs.
                bool flag = UpdateManagement.ReLoadUpdateFromRepository(machinetype, out returnMsg);
                log.Info("Get UpdateManagement.ReLoadUpdateFromRepository return msg = " + returnMsg);
                return flag;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false, the same as an unsuccessful reload.
                log.Error("An error occured in ReLoadUpdateFromRepository: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Create General Info tag of local update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public ListViewItem[] CreateLocalGeneralInfoItem(string strUpdateID)
        {
            log.Info("Function<CreateLocalGeneralInfoItem>: ");
            try
            {
                this.GetSelectedUpdate(strUpdateID);
                if (_selectedUpdate == null)
                {
                    log.Error("No item has been selected.");
                    return null;
                }

                // Rows without a local part return null without writing to the log, so the caller
                // cannot tell this case from an unknown ID by the return value.
                if (!_selectedUpdate.LocalUpdateExist)
                {
                    return null;
                }

                log.Info("GeneralInfo: Name=" + _selectedUpdate.LocalName + "; Description= " + _selectedUpdate.Description
                    + "; Category= " + _selectedUpdate.Category + "; ID= " + _selectedUpdate.ID + "; Manufacturer= "
                    + _selectedUpdate.Manufacturer);

                // Nine label/value rows in a fixed order: name, description, category, ID,
                // manufacturer, selection, corequisite, prerequisite and superseded. Each label is
                // a localized column header text.
                return new ListViewItem[]
                {
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_UpdateName"),_selectedUpdate.LocalName}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Description"),_selectedUpdate.Description}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Category"),_selectedUpdate.Category}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_UpdateID"),_selectedUpdate.ID}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Manufacturer"),_selectedUpdate.Manufacturer}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_UpdateSelection"),
                        _selectedUpdate.UpdateSelection}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_CorequisiteUpdate"),
                        _selectedUpdate.CoReq}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_PrerequisiteUpdate"),
                        _selectedUpdate.PreReq}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_SupersededUpdate"),
                        _selectedUpdate.Supersede})
                };
            }
            catch (Exception ex)
            {
                log.Error("An error occured in CreateLocalGeneralInfoItem: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Create InstallationInformation of local update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public ListViewItem[] CreateInstallationInfoItem(string strUpdateID)
        {
            log.Info("Function<CreateInstallationInfoItem>: ");
            try
            {
                this.GetSelectedUpdate(strUpdateID);
                if (_selectedUpdate == null)
                {
                    log.Error("No item has been selected.");
                    return null;
                }

                // As in the general tab, rows without a local part yield null.
                if (!_selectedUpdate.LocalUpdateExist)
                {
                    return null;
                }
                log.Info("installation infomation: PayloadFile= " + _selectedUpdate.PayloadFile + "; PayloadSize= " 
                    + _selectedUpdate.PayloadSize + "; InstallCmd= " + _selectedUpdate.InstallCmd + "; InstallNotes= " 
                    + _selectedUpdate.InstallNotes + "; UninstallCmd= " + _selectedUpdate.UninstallCmd);

                // Five rows: payload file, payload size, install command, installation notes and
                // uninstall command. The size is the text stored at load time.
                return new ListViewItem[]
                {
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_PayloadFile"), _selectedUpdate.PayloadFile 
                    }),
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_PayloadSizeKB"),_selectedUpdate.PayloadSize
                    }),
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_InstallCommandLine"),_selectedUpdate.InstallCmd
                    }),
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_InstallationNotes"),_selectedUpdate.InstallNotes
                    }),
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_UnInstallCommandLine"),_selectedUpdate.UninstallCmd
                    }),
                };
            }
            catch (Exception ex)
            {
                log.Error("An error occured in CreateInstallationInfoItem: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Create IndividualInfo of local update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public ListViewItem[] CreateIndividualInfoItem(string strUpdateID)
        {
            try
            {
                log.Info("Function<CreateIndividualInfoItem>: ");
                this.GetSelectedUpdate(strUpdateID);
                // Unlike the other local methods, this one tests only UpdateList, not
                // LocalUpdateExist.
                if (_selectedUpdate == null || _selectedUpdate.UpdateList == null)
                {
                    log.Error("Local IndividualInfo Error: No item has been selected or local updatelist is null.");
                    return null;
                }
                log.Info("Individual infomation: Count: " + _selectedUpdate.UpdateList.Count.ToString());
                // An empty list gives null, not an empty array, which matches the unknown-ID case.
                if (_selectedUpdate.UpdateList.Count == 0)
                {
                    return null;
                }

                // One item per entry, in list order, each holding only the entry's ID as its text.
                ListViewItem[] item = new ListViewItem[_selectedUpdate.UpdateList.Count];

                for (int i = 0; i < _selectedUpdate.UpdateList.Count; i++)
                {
                    item[i] = new ListViewItem();
                    item[i].Text = _selectedUpdate.UpdateList[i].ID;
                }

                return item;
            }
            catch (Exception ex)
            {
                log.Error("An error occured in CreateIndividualInfoItem: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Get the string of applicable operation.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public string GetAppOperationSystemList(string strUpdateID)
        {
            // There is no try/catch here, so any exception from the lookup or the property reaches
            // the caller.
            this.GetSelectedUpdate(strUpdateID);
            if (_selectedUpdate == null)
            {
                return null;
            }
            // Returns the row's text form of its applicable OS list as UpdateInfo builds it.
            return _selectedUpdate.StrostList;
        }
        
        /// <summary>
        /// Get the string of Change History File.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public string GetCHGFile(string strUpdateID)
        {
            try
            {
                this.GetSelectedUpdate(strUpdateID);
                if (_selectedUpdate == null)
                {
                    return null;
                }

                log.Info("Function<GetCHGFile>: ");
                log.Info("Get CHG File from : " + _selectedUpdate.RevisionHistory);
                // The file name is joined to the row's local folder path with a backslash. Both
                // values are set only for rows with a local part.
                string chgFile = _selectedUpdate.Foldpath + "\\" + _selectedUpdate.RevisionHistory;
                // A missing file returns null, the same as an unknown ID.
                if (File.Exists(chgFile))
                {
                    using (StreamReader sr = new StreamReader(chgFile))
                    {
                        // The whole file is read into one string for display.
                        string strReadme = sr.ReadToEnd();
                        sr.Close();
                        return strReadme;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("An error occured in GetReadmeFile: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Get the string of Readme File.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public string GetReadmeFile(string strUpdateID)
        {
            try
            {
                this.GetSelectedUpdate(strUpdateID);
                if (_selectedUpdate == null)
                {
                    return null;
                }

                log.Info("Function<GetReadmeFile>: ");
                log.Info("Get Readme File from : " + _selectedUpdate.ReadmeFile);
                // Same path rule as the change history file: local folder, a backslash, then the
                // local readme name.
                string readmeFile = _selectedUpdate.Foldpath + "\\" + _selectedUpdate.ReadmeFile;
                // A missing readme returns null rather than an empty string.
                if (File.Exists(readmeFile))
                {
                    using (StreamReader sr = new StreamReader(readmeFile))
                    {
                        string strReadme = sr.ReadToEnd();
                        sr.Close();
                        return strReadme;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error("An error occured in GetReadmeFile: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Get the WSUS Version List.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public List<string> GetWSUSVersionList(string strUpdateID)
        {
            log.Info("Function<GetWSUSVersionList>: ");
            try
            {
                this.GetSelectedUpdate(strUpdateID);
                if (_selectedUpdate == null)
                {
                    log.Error("No item has been selected.");
                    return null;
                }

                // Rows without WSUS data return null, not an empty list.
                if (!_selectedUpdate.WSUSUpdateExist)
                {
                    return null;
                }
                log.Info("WSUSVersionList: count = " + _selectedUpdate._listWSUSUpdateInfo.Count.ToString());
                // One string per WSUS entry, in load order, so the position of a chosen version is
                // the index the two WSUS detail methods expect.
                List<string> listVersion = new List<string>();
                foreach (UpdateInfo.WSUSUpdateInfo wsusInfo in _selectedUpdate._listWSUSUpdateInfo)
                {
                    StringBuilder strVersion = new StringBuilder();
                    strVersion.Append(wsusInfo.WSUSVersion);
                    // Expired entries get the same suffix as in the main list cell, but the
                    // multiple-entry marker is not added here.
                    if (wsusInfo.WSUSState == UIConstants.WSUSExpire)
                    {
                        strVersion.Append(string.Format("_{0}", LanguageManager.GetMessage("Msg_00364")));
                    }
                    listVersion.Add(strVersion.ToString());
                    log.Info("WSUSVersionList: version= " + strVersion.ToString());
                }

                return listVersion;
            }
            catch (Exception ex)
            {
                log.Error("An error has occured in GetWSUSVersionList: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Create the General Info of the selected version of WSUS update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public ListViewItem[] CreateWSUSGeneralInfoItem(string strUpdateID, int index)
        {
            log.Info("Function<CreateWSUSGeneralInfoItem>: ");
            try
            {
                this.GetSelectedUpdate(strUpdateID);
                if (_selectedUpdate == null)
                {
                    log.Error("No item has been selected.");
                    return null;
                }

                if (!_selectedUpdate.WSUSUpdateExist)
                {
                    return null;
                }
                // The index must be a valid position in the row's WSUS list, as produced by
                // GetWSUSVersionList; anything else is logged and yields null.
                if (index < 0 || index >= _selectedUpdate._listWSUSUpdateInfo.Count)
                {
                    log.Error("Index is out of range.");
                    return null;
                }
                log.Info("GeneralInfo: Name= " + _selectedUpdate._listWSUSUpdateInfo[index].WSUSname + "; Description= "
                    + _selectedUpdate._listWSUSUpdateInfo[index].WSUSDescription
                    + "; ID= " + _selectedUpdate._listWSUSUpdateInfo[index].WSUSUpdateID + "; Manufacturer= "
                    + _selectedUpdate._listWSUSUpdateInfo[index].WSUSManufacturer);

                // Four rows: name, description, update ID and manufacturer of the chosen WSUS
                // entry.
                return new ListViewItem[]
                {
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_UpdateName"),_selectedUpdate._listWSUSUpdateInfo[index].WSUSname}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Description"),_selectedUpdate._listWSUSUpdateInfo[index].WSUSDescription}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_UpdateID"),_selectedUpdate._listWSUSUpdateInfo[index].WSUSUpdateID}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Manufacturer"), _selectedUpdate._listWSUSUpdateInfo[index].WSUSManufacturer})
                };
            }
            catch (Exception ex)
            {
                log.Error("An error has occured in CreateWSUSGeneralInfoItem: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Create the package information of the selected version of WSUS update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public ListViewItem[] CreateWSUSPackageInfoItem(string strUpdateID, int index)
        {
            log.Info("Function<CreateWSUSPackageInfoItem>: ");
            try
            {
                this.GetSelectedUpdate(strUpdateID);
                if (_selectedUpdate == null)
                {
                    log.Error("No item has been selected.");
                    return null;
                }

                if (!_selectedUpdate.WSUSUpdateExist)
                {
                    return null;
                }
                // Same bounds check as the general WSUS tab.
                if (index < 0 || index >= _selectedUpdate._listWSUSUpdateInfo.Count)
                {
                    log.Error("Index is out of range.");
                    return null;
                }
                log.Info("GeneralInfo: Title= " + _selectedUpdate._listWSUSUpdateInfo[index].WSUSTitle + "; PackageDescription= "
                    + _selectedUpdate._listWSUSUpdateInfo[index].WSUSPackageDescription + "; PackageId= " + 
                    _selectedUpdate._listWSUSUpdateInfo[index].WSUSPackageID + "; WSUSState= "
                    + _selectedUpdate._listWSUSUpdateInfo[index].WSUSState);

                // Five rows: title, package description, package ID, state and publish date. The
                // state row shows the UIConstants value stored at load time, not localized text.
                return new ListViewItem[]
                {
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Title"),_selectedUpdate._listWSUSUpdateInfo[index].WSUSTitle}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Description"),_selectedUpdate._listWSUSUpdateInfo[index].WSUSPackageDescription}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_PackageID"),_selectedUpdate._listWSUSUpdateInfo[index].WSUSPackageID}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_State"), _selectedUpdate._listWSUSUpdateInfo[index].WSUSState}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_PublishDate"), _selectedUpdate._listWSUSUpdateInfo[index].WSUSPublishDate})
                };
            }
            catch (Exception ex)
            {
                log.Error("An error has occured in CreateWSUSPackageInfoItem: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Create General Info tag of remote update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public ListViewItem[] CreateRemoteGeneralInfoItem(string strUpdateID)
        {
            log.Info("Function<CreateRemoteGeneralInfoItem>: ");
            try
            {
                this.GetSelectedUpdate(strUpdateID);
                if (_selectedUpdate == null)
                {
                    log.Error("No item has been selected.");
                    return null;
                }

                // Rows without a remote part return null without writing to the log.
                if (!_selectedUpdate.RemoteUpdateExist)
                {
                    return null;
                }

                log.Info("GeneralInfo: Name=" + _selectedUpdate.RemoteName + "; Description= " + _selectedUpdate.RemoteDescription
                    + "; Category= " + _selectedUpdate.RemoteCategory + "; ID= " + _selectedUpdate.RemoteID + "; Manufacturer= "
                    + _selectedUpdate.RemoteManufacturer);

                // Same nine rows and order as the local general tab, filled from the
                // Remote-prefixed properties.
                return new ListViewItem[]
                {
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_UpdateName"),_selectedUpdate.RemoteName}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Description"),_selectedUpdate.RemoteDescription}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Category"),_selectedUpdate.RemoteCategory}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_UpdateID"),_selectedUpdate.RemoteID}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_Manufacturer"), _selectedUpdate.RemoteManufacturer}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_UpdateSelection"),
                        _selectedUpdate.RemoteUpdateSelection}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_CorequisiteUpdate"),
                        _selectedUpdate.RemoteCoReq}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_PrerequisiteUpdate"),
                        _selectedUpdate.RemotePreReq}),
                    new ListViewItem(new string[]{LanguageManager.GetMessage("Common_ColHeader_SupersededUpdate"),
                        _selectedUpdate.RemoteSupersede})
                };
            }
            catch (Exception ex)
            {
                log.Error("An error occured in CreateRemoteGeneralInfoItem: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Create IndividualInfo of remote update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public ListViewItem[] CreateRemoteIndividualInfoItem(string strUpdateID)
        {
            try
            {
                log.Info("Function<CreateRemoteIndividualInfoItem>: ");

                this.GetSelectedUpdate(strUpdateID);
                // Like the local version, this method tests only RemoteUpdateList and not
                // RemoteUpdateExist.
                if (_selectedUpdate == null || _selectedUpdate.RemoteUpdateList == null)
                {
                    log.Error("Remote IndividualInfo Error: No item has been selected or remote updatelist is null.");
                    return null;
                }
                log.Info("Individual infomation: Count: "+_selectedUpdate.RemoteUpdateList.Count.ToString());
                // An empty remote list gives null, not an empty array.
                if (_selectedUpdate.RemoteUpdateList.Count == 0)
                {
                    return null;
                }

                // One item per remote entry, each holding only that entry's ID as its text.
                ListViewItem[] item = new ListViewItem[_selectedUpdate.RemoteUpdateList.Count];

                for (int i = 0; i < _selectedUpdate.RemoteUpdateList.Count; i++)
                {
                    item[i] = new ListViewItem();
                    item[i].Text = _selectedUpdate.RemoteUpdateList[i].ID;
                }

                return item;
            }
            catch (Exception ex)
            {
                log.Error("An error occured in CreateRemoteIndividualInfoItem: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Create InstallationInformation of remote update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public ListViewItem[] CreateRemoteInstallationInfoItem(string strUpdateID)
        {
            log.Info("Function<CreateRemoteInstallationInfoItem>: ");
            try
            {
                this.GetSelectedUpdate(strUpdateID);
                if (_selectedUpdate == null)
                {
                    log.Error("No item has been selected.");
                    return null;
                }

                // Rows without a remote part yield null.
                if (!_selectedUpdate.RemoteUpdateExist)
                {
                    return null;
                }
                log.Info("installation infomation: PayloadFile= " + _selectedUpdate.RemotePayloadFile + "; PayloadSize= " + 
                    _selectedUpdate.RemotePayloadSize + "; InstallCmd= " + _selectedUpdate.RemoteInstallCmd + 
                    "; InstallNotes= " + _selectedUpdate.RemoteInstallNotes + "; UninstallCmd= " + 
                    _selectedUpdate.RemoteUninstallCmd);
                // Same five rows and order as the local installation tab, filled from the remote
                // fields.
                return new ListViewItem[]
                {
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_PayloadFile"), _selectedUpdate.RemotePayloadFile 
                    }),
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_PayloadSizeKB"),_selectedUpdate.RemotePayloadSize
                    }),
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_InstallCommandLine"),_selectedUpdate.RemoteInstallCmd
                    }),
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_InstallationNotes"),_selectedUpdate.RemoteInstallNotes
                    }),
                    new ListViewItem(new string[] 
                    {LanguageManager.GetMessage("Common_ColHeader_UnInstallCommandLine"),_selectedUpdate.RemoteUninstallCmd}),
                };
            }
            catch (Exception ex)
            {
                log.Error("An error occured in CreateRemoteInstallationInfoItem: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Get the string of applicable operation of remote update.
        /// </summary>
        /// <param name="strUpdateID">The selected Item's index ID.</param>
        /// <returns></returns>
        public string GetRemoteAppOperationSystemList(string strUpdateID)
        {
            // Like the local version, this method has no try/catch, so exceptions reach the
            // caller.
            this.GetSelectedUpdate(strUpdateID);
            if (_selectedUpdate == null)
            {
                return null;
            }
            // Returns the row's text form of its remote applicable OS list as UpdateInfo builds
            // it.
            return _selectedUpdate.RemoteStrostList;
        }
    }
}
