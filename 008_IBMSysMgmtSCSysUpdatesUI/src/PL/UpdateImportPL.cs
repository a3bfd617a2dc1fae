/*
 * Fills a ListView with the local updates found in a folder for the given machine types. It keeps
 * a parallel list whose positions match the rows, so checked rows can be mapped back to their
 * update data. DataBind must run before either getter, since the getters index that list by row
 * position. Only machine types the folder reports as installable are queried.
 */
using System;
using System.Collections.Generic;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Message;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.UI.PL.Rule;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.Update;
using IBM.SysMgmt.Common.NLS;
using System.Windows.Forms;
using IBM.SysMgmt.Common.License.EntitlementManager;
namespace IBM.SysMgmt.SC.SysUpdates.UI.PL
{
    public class UpdateImportPL
    {
        /// <summary>
        /// Row i of the bound ListView corresponds to element i here; this holds only while rows
        /// are added nowhere else.
        /// </summary>
        List<ImportUpdateView> localUpdateViewList;

        public void DataBind(string folder, List<string> machineTypeList, ListView lv)
        {
            // Clearing first keeps rows aligned with the new list built below.
            lv.Items.Clear();
            ILog log = LogManager.GetLogObject(UIConstants.LogName.UpdateImportPL);
            try
            {
                log.Info("DataBind(UpdateManagement.CheckMachineTypeListFromLocalFolder("+folder+"))");
                // Keys of this table are the machine types found in the folder; types not among
                // them are skipped.
                System.Collections.Hashtable installableMachineTypesFromFolder = UpdateManagement.CheckMachineTypeListFromLocalFolder(folder);
                List<UpdateView> updateViewList=new List<UpdateView>();

                localUpdateViewList = new List<ImportUpdateView>();
                foreach (string mt in machineTypeList)
                {
                    if (installableMachineTypesFromFolder.ContainsKey(mt))
                    {
                        log.Info("DataBind(UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(" + folder + " , " + mt + "))");
                        updateViewList = UpdateManagement.CheckUpdatesViewFromLocalFolderByMachineType(folder, mt);
                        if (updateViewList!=null
                            && updateViewList.Count >0)
                        {
                            string boundIds="";
                            for (int i = 0; i < updateViewList.Count; i++)
                            {
                                // Rows are only created for entries with a local update, and the
                                // row and list entry are added together to keep their indexes
                                // matched.
                                if (updateViewList[i].LocalUpdateExist)
                                {
                                    Update u = updateViewList[i].LocalUpdate;

                                    ListViewItem lvItem = new ListViewItem();
                                    lvItem.Text = u.ID;
                                    lvItem.SubItems.Add(u.Category);
                                    lvItem.SubItems.Add(u.Version);
                                    lvItem.SubItems.Add(mt);
                                    // UXSP and SeqPackage show the "Package" image and Individual
                                    // shows "File"; any other type gets no image key.
                                    if (u.Packagetype==PackageType.UXSP)
                                    {
                                        lvItem.ImageKey = "Package";
                                    }
                                    else if (u.Packagetype == PackageType.Individual)
                                    {
                                        lvItem.ImageKey = "File";
                                    }
                                    else if (u.Packagetype == PackageType.SeqPackage)
                                    {
                                        lvItem.ImageKey = "Package";
                                    }
                                    lv.Items.Add(lvItem);
                                    localUpdateViewList.Add(new ImportUpdateView(u, mt, folder) );
                                    boundIds += u.ID + " , ";
                                } 
                                
                            }
                             
                            log.Info("LocalUpdate databinded,  machineType :" + mt + " , update :" + boundIds);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Failures are only logged, so the view and list keep whatever rows were added
                // before the error.
                log.Error("Import updates DataBind failed with error message : " + e.Message);
            }
        }

        /// <summary>
        /// Returns the Name of each checked row's update. DataBind must have run on this same
        /// ListView first.
        /// </summary>
        public List<string> GetSelectedUpdateNameList(ListView lv)
        {
            List<string> _list = new List<string>();
            for (int i = 0; i < lv.Items.Count; i++)
            {
                if (lv.Items[i].Checked)
                {
                    _list.Add(localUpdateViewList[i].Update.Name);
                }
            }
            return _list;
        }

        /// <summary>
        /// Returns the stored views for checked rows in row order, mapped by index into the list
        /// DataBind built.
        /// </summary>
        public List<ImportUpdateView> GetSelectedUpdate(ListView lv)
        {
            List<ImportUpdateView> list = new List<ImportUpdateView>();
            for (int i = 0; i < lv.Items.Count; i++)
            {
                if (lv.Items[i].Checked)
                {
                    list.Add(localUpdateViewList[i]);
                }
            }
            return list;
        }

    }
}
