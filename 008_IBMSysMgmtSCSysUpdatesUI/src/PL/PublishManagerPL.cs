/*
 * Builds the queue of updates to publish and mirrors it in list-view rows. publishSequenceInit
 * calls separatePack to split update views into regular and SEP groups with
 * UpdateManagement.IsSep. It then handles each view that has a local update: a status row goes
 * into the static _allPublishListview, a package row goes into the returned list, and a queued
 * PublishUpdateInfo goes into the static _allPublishPack. The two static lists are shared by every
 * instance and grow across calls. RemoveUpdateByID takes entries out of both by update ID. The
 * remaining methods log and then pass calls through to UpdateManagement or PublishManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IBM.SysMgmt.SC.SysUpdates.Publish;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using System.Resources;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.Language;
using UIConst = IBM.SysMgmt.SC.SysUpdates.UI.Common.UIConstants;


namespace IBM.SysMgmt.SC.SysUpdates.UI.PL
{
    public class PublishManagerPL
    {
        /// <summary>
        /// Regular and SEP views that separatePack fills on this instance; publishSequenceInit
        /// reads them afterwards.
        /// </summary>
        private List<UpdateView> _updatePackage = new List<UpdateView>();
        private List<UpdateView> _sepPackageView = new List<UpdateView>();
        /// <summary>
        /// Queued publish records for SEP views, added in the same order as the views in
        /// _sepPackageView.
        /// </summary>
        private List<PublishUpdateInfo> _sepPackage = new List<PublishUpdateInfo>();
        /// <summary>
        /// These static lists are shared by all instances. Each queued update adds one entry to
        /// both, so their entries line up in order.
        /// </summary>
        private static List<PublishUpdateInfo> _allPublishPack = new List<PublishUpdateInfo>();
        private static List<ListViewItem> _allPublishListview = new List<ListViewItem>();

        public static List<PublishUpdateInfo> AllPublishPackage
        {
            get { return _allPublishPack; }
            // Assigning a new list replaces the shared queue; _allPublishListview is not touched.
            set { _allPublishPack = value; }
        }
        public static List<ListViewItem> AllPublishListview
        {
            get { return _allPublishListview; }
        }
        public List<UpdateView> getUpdateViewbyMachineType(string type)
        {
            ILog log = LogManager.GetLogObject(UIConst.LogName.PublishManagerPL);
            log.Info("Function<publish_getUpdateViewbyMachineType>: ");
            List<UpdateView> _cacheListUpdateview = UpdateManager.UpdateManagement.GetUpdateViewListByMachineType(type);
            log.Info("Get selected updateview count is " + _cacheListUpdateview.Count);
            return _cacheListUpdateview;
        }
        public string getPublishingTitle()
        {
            ILog log = LogManager.GetLogObject(UIConst.LogName.PublishManagerPL);
            log.Info("Function<getPublishTitle>: ");
            string strTitle = PublishManager.GetPublishingTitle();
            log.Info("Publishing title is " + strTitle);
            return strTitle;
        }
        public void setPublishAbort(bool flag)
        {
            ILog log = LogManager.GetLogObject(UIConst.LogName.PublishManagerPL);
            log.Info("Function<publish_setPublishAbort>: ");
            PublishManager.SetAbortPublishFlag(flag);
            log.Info("Publish abort flag is " + flag);
        }
        /// <summary>
        /// message is always set to an empty string. Rows for regular updates come first, then SEP
        /// rows. Views without a local update produce no rows.
        /// </summary>
        public List<ListViewItem> publishSequenceInit(List<UpdateView> list, string type, bool expire, out string message)
        {
            ILog log = LogManager.GetLogObject(UIConst.LogName.PublishManagerPL);
            log.Info("Function<publish_publishSequenceInit>: expire flag:" + expire.ToString());
            separatePack(list, type, expire);
            log.Info("Separate package to update packages and sep packages");
            message = "";

            List<ListViewItem> _cacheListview = new List<ListViewItem>();
            foreach (UpdateView uv in _updatePackage)
            {
                // LocalUpdate is used only after this check, so views without a local copy are
                // logged and skipped.
                if (uv.LocalUpdateExist == true)
                {
                    // Status row columns are Name, LocalID, Version, SizeByte and state.
                    // RemoveUpdateByID matches on LocalID at index 1.
                    ListViewItem itemStatus = new ListViewItem(new string[] { uv.Name, uv.LocalID, uv.LocalUpdate.Version,
                        uv.LocalUpdate.SizeByte.ToString(), UpdatePublishState.queued.ToString() });
                    // The state name is also the image key, so the row icon can follow the publish
                    // state.
                    itemStatus.ImageKey = UpdatePublishState.queued.ToString();
                    _allPublishListview.Add(itemStatus);

                    // The package row uses a different column order: Name, Version, Size, LocalID.
                    ListViewItem itemPackage = new ListViewItem(new string[] { uv.Name, uv.LocalUpdate.Version,
                        uv.LocalUpdate.SizeByte.ToString(),uv.LocalID});
                    _cacheListview.Add(itemPackage);

                    PublishUpdateInfo info = new PublishUpdateInfo();
                    info.MachineType = uv.MachineType;
                    info.updateName = uv.Name;
                    info.UpdateId = uv.LocalID;
                    info.Arch = uv.Arch;
                    info.State = UpdatePublishState.queued;
                    _allPublishPack.Add(info);
                }
                else
                {
                    log.Info("UpdateView: " + uv.Name + " does not have local update");
                }
            }
            // SEP rows get the same three entries as regular ones, appended after them.
            foreach (UpdateView uv in _sepPackageView)
            {
                if (uv.LocalUpdateExist == true)
                {
                    ListViewItem itemStatus = new ListViewItem(new string[] { uv.Name, uv.LocalID, uv.LocalUpdate.Version,
                        uv.LocalUpdate.SizeByte.ToString(), UpdatePublishState.queued.ToString() });
                    itemStatus.ImageKey = UpdatePublishState.queued.ToString();
                    _allPublishListview.Add(itemStatus);

                    ListViewItem itemPackage = new ListViewItem(new string[] { uv.Name, uv.LocalUpdate.Version,
                        uv.LocalUpdate.SizeByte.ToString() ,uv.LocalID});
                    _cacheListview.Add(itemPackage);

                    PublishUpdateInfo info = new PublishUpdateInfo();
                    info.MachineType = uv.MachineType;
                    info.updateName = uv.Name;
                    info.UpdateId = uv.LocalID;
                    info.Arch = uv.Arch;
                    info.State = UpdatePublishState.queued;
                    _allPublishPack.Add(info);
                }
                else
                {
                    log.Info("UpdateView: " + uv.Name + " does not have local SEP update");
                }
            }
            return _cacheListview;
        }

        /// <summary>
        /// Only the first matching entry in each list is removed.
        /// </summary>
        public void RemoveUpdateByID(string updateID)
        {
            foreach (PublishUpdateInfo updateInfo in _allPublishPack)
            {
                if (updateInfo.UpdateId == updateID)
                {
                    _allPublishPack.Remove(updateInfo);
                    // Breaking right after Remove ends the loop before the enumerator can see the
                    // changed list.
                    break;
                }
            }
            foreach (ListViewItem item in _allPublishListview)
            {
                // Index 1 of a status row holds the LocalID.
                if (item.SubItems[1].Text == updateID)
                {
                    _allPublishListview.Remove(item);
                    break;
                }
            }
        }
        /// <summary>
        /// With expire true, the given list is split into SEP and regular views. With expire false,
        /// SEP views come from every update view of machine type MT, while regular views still come
        /// from list. For example, if list has A (regular) and B (SEP), and MT also has SEP view C,
        /// then expire false queues A as regular and B and C as SEP. expire true queues A as
        /// regular and only B as SEP.
        /// </summary>
        private void separatePack(List<UpdateView> list, string MT, bool expire)
        {
            if (expire == true)
            {
                foreach (UpdateView updateview in list)
                {
                    if (UpdateManager.UpdateManagement.IsSep(updateview))
                    {
                        PublishUpdateInfo sep = new PublishUpdateInfo();
                        sep.MachineType = updateview.MachineType;
                        sep.updateName = updateview.Name;
                        sep.UpdateId = updateview.LocalID;
                        sep.Arch = updateview.Arch;
                        sep.State = UpdatePublishState.queued;
                        _sepPackage.Add(sep);
                        _sepPackageView.Add(updateview);
                    }
                    else
                    {
                        _updatePackage.Add(updateview);
                    }
                }
            }
            else
            {
                // MT is used only in this branch.
                List<UpdateView> _cacheListUpdateview = UpdateManager.UpdateManagement.GetUpdateViewListByMachineType(MT);
                foreach (UpdateView uv in _cacheListUpdateview)
                {
                    if (UpdateManager.UpdateManagement.IsSep(uv))
                    {
                        PublishUpdateInfo sep = new PublishUpdateInfo();
                        sep.MachineType = uv.MachineType;
                        sep.updateName = uv.Name;
                        sep.UpdateId = uv.LocalID;
                        sep.Arch = uv.Arch;
                        sep.State = UpdatePublishState.queued;
                        _sepPackage.Add(sep);
                        _sepPackageView.Add(uv);
                    }
                }
                foreach (UpdateView uv in list)
                {
                    if (!UpdateManager.UpdateManagement.IsSep(uv))
                    {
                        _updatePackage.Add(uv);
                    }
                }
            }
        }
        /// <summary>
        /// Returns whatever PublishManager.CheckPublishPrerequisite gives back for the SEP records
        /// and type, and passes its message through.
        /// </summary>
        private List<PublishUpdateInfo> checkSepPackage(List<PublishUpdateInfo> sepPack, string type, out string message)
        {
            return PublishManager.CheckPublishPrerequisite(sepPack, type, out message);
        }
    }
}
