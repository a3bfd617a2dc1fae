/*
 * Keeps the managed machine list, the ListView rows built from it and the persisted data in step.
 * allMachineList maps machine type to product family for what is on screen: dataBinding clears it
 * and rebuilds it through getAllMachines, getNewItems consults it to skip types already listed,
 * and removeItems drops entries from it. getNewItems and removeItems change the ManagedSystemList
 * and then write it through PersistenceManager. getAllSupportSystems lists supported types missing
 * from a given table, sorted for display.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Persistence;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;
using IBM.SysMgmt.SC.SysUpdates.UI.View.Controls;
using System.Windows.Forms;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL
{
    public class ManageSystemsPL
    {
        /// <summary>
        /// Holds the table last passed to getNewItems; the reference is replaced, not copied.
        /// </summary>
        public Hashtable newAddSystems = new Hashtable();
        /// <summary>
        /// Machine type to product family for every row currently built; duplicate detection in
        /// getAllMachines and getNewItems depends on it being filled first.
        /// </summary>
        private Hashtable allMachineList = new Hashtable();
        /// <summary>
        /// Set by getNewItems and never cleared by this class; only the AddSuccess setter resets
        /// it.
        /// </summary>
        private bool _addSuccess = false;
        public Hashtable AllMachineList
        {
            get { return allMachineList; }
            set { allMachineList = value; }
        }
        public bool AddSuccess
        {
            get { return _addSuccess; }
            set { _addSuccess = value; }
        }

        public ManageSystemsPL()
        {
        }

        public List<ListViewItem> getAllMachines(ManagedSystemList systemList)
        {
            ILog log = LogManager.GetLogObject(UIConstants.LogName.ManageSystemsPL);
            log.Info("Function<getAllMachines>: ");

            List<ListViewItem> allItemList = new List<ListViewItem>();

            // The cache is not cleared here, so types already cached are skipped; dataBinding
            // clears it first for a full rebuild. With types A, B, A in the array, two rows result
            // and the second A, with its product family, is ignored.
            if (systemList != null && systemList.ManagedSystemArray != null)
            {
                log.Info("Initial ManagedSystemArray count is " + systemList.ManagedSystemArray.Count);

                foreach (ManagedSystemList.ManagedSystem system in systemList.ManagedSystemArray)
                {
                    if (!allMachineList.ContainsKey(system.MachineType))
                    {
                        allMachineList.Add(system.MachineType, system.ProductFamily);
                        // Columns are product family then machine type; the other item builders
                        // here keep the same order.
                        ListViewItem item = new ListViewItem(new string[] { system.ProductFamily, 
                                                                            system.MachineType});

                        allItemList.Add(item);
                    }
                }
                log.Info("Initial all listview item count is " + allItemList.Count);
            }
            return allItemList;
        }

        public void dataBinding(ListView lv, ManagedSystemList systemList)
        {
            // Both the rows and the cache are cleared before rebuilding, so the cache matches
            // exactly the rows added below.
            if (lv.Items.Count != 0)
            {
                lv.Items.Clear();
            }
            allMachineList.Clear();
            List<ListViewItem> allItemList = getAllMachines(systemList);

            foreach (ListViewItem item in allItemList)
            {
                lv.Items.Add(item);
            }
        }

        public List<ListViewItem> getNewItems(ManagedSystemList systemList, Hashtable newMachines)
        {
            ILog log = LogManager.GetLogObject(UIConstants.LogName.ManageSystemsPL);
            log.Info("Function<getNewItems>: ");
            log.Info("new system count is " + newMachines.Count);
            newAddSystems = newMachines;
            List<ListViewItem> newItemList = new List<ListViewItem>();
            // Every entry, already listed or new, sets _addSuccess to true, so it is true whenever
            // the table has at least one entry. New keys go into the system list, the returned
            // rows and the cache together, keeping the cache in step with the rows.
            if (newMachines != null && newMachines.Count > 0)
            {
                foreach (DictionaryEntry item in newMachines)
                {
                    if (allMachineList.ContainsKey(item.Key))
                    {
                        _addSuccess = true;
                    }
                    else
                    {
                        systemList.AddMachineSystem(item.Key.ToString(), item.Value.ToString());
                        ListViewItem temp = new ListViewItem
                                                    (new string[] {item.Value.ToString(), item.Key.ToString() }
                                                    );
                        newItemList.Add(temp);
                        allMachineList.Add(item.Key.ToString(), item.Value.ToString());
                        _addSuccess = true;
                        log.Info("Add machine type: " + item.Key.ToString() + "\n");
                    }
                }
            }
            // The list is written out on every call, even when nothing was added.
            log.Info("all system count after add is " + systemList.ManagedSystemArray.Count);

            //...... to write into xml file
            PersistenceManager.Singleton.UpdatePersistenceData<ManagedSystemList>(systemList);
            return newItemList;
        }

        public void removeItems(ManagedSystemList systemList, List<int> removeList)
        {
            ILog log = LogManager.GetLogObject(UIConstants.LogName.ManageSystemsPL);
            log.Info("Function<removeItems>: ");
            if (removeList != null && removeList.Count > 0)
            {
                foreach (int i in removeList)
                {
                    // Indices outside 0 to Count-1 are skipped. The cache entry is removed before
                    // RemoveMachineSystem because its key is read from the element at i, which
                    // must still be there.
                    if (i < systemList.ManagedSystemArray.Count && i >= 0)
                    {
                        if (allMachineList.Count > 0)
                        {
                            allMachineList.Remove(systemList.ManagedSystemArray[i].MachineType);
                        }
                        systemList.RemoveMachineSystem(i);
                    }
                }
            }
            log.Info("removed list count is " + removeList.Count);
            log.Info("system list count after remove is " + systemList.ManagedSystemArray.Count);
            //...... to write into xml file
            PersistenceManager.Singleton.UpdatePersistenceData<ManagedSystemList>(systemList);
        }

        public List<ListViewItem> getAllSupportSystems(Hashtable allMachine)
        {
            ILog log = LogManager.GetLogObject(UIConstants.LogName.ManageSystemsPL);
            log.Info("Function<getAllSupportSystems>: ");
            List<ListViewItem> allItems = new List<ListViewItem>();
            // Keys are machine types; only those absent from allMachine become rows, with the
            // value in the first column and the key in the second.
            Hashtable systemList = UpdateManagement.SupportMachineTypes;

            if (systemList.Count != 0)
            {
                log.Info("support systems count is " + systemList.Count);
                foreach (DictionaryEntry mt in systemList)
                {
                    if (!allMachine.ContainsKey(mt.Key))
                    {
                        ListViewItem item = new ListViewItem(new string[] { mt.Value.ToString(), 
                                                                                   mt.Key.ToString() }
                                                                                   );
                        allItems.Add(item);
                    }
                }
                log.Info("listview item count is " + allItems.Count);
            }
            else
            {
                log.Info("support systems count is 0.");
            }
            // Hashtable enumeration order is unspecified, so the rows are sorted by Text, the
            // first column, with the default string comparer.
            allItems.Sort(delegate(ListViewItem item1, ListViewItem item2)
            {
                return Comparer<string>.Default.Compare(item1.Text, item2.Text);
            });

            return allItems;
        }
    }
}
