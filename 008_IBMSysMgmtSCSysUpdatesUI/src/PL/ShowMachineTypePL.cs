using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.UI.Common;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.MachineType;
using IBM.SysMgmt.SC.SysUpdates.UI.Common.Entity.System;
using IBM.SysMgmt.SC.SysUpdates.UI.Persistence;

namespace IBM.SysMgmt.SC.SysUpdates.UI.PL
{
    /// <summary>
    /// Builds the machine type nodes of the main tree: one per managed machine type, marked by
    /// whether the repository holds updates for it.
    /// </summary>
    public class ShowMachineTypePL
    {
        private static List<MachineTypeView> currentMachineTypeViews = new List<MachineTypeView>();
        private ILog logger = LogManager.GetLogObject(UIConstants.LogName.ShowMachineTypePL);
        private UpdateMainFramePL updateMainFramePL = new UpdateMainFramePL();
        private List<string> loadedMachineTypes = new List<string>();

        /// <summary>
        /// The machine types shown under All Updates, in the order of their tree nodes.
        /// </summary>
        public static List<MachineTypeView> CurrentMachineTypeViews
        {
            get { return currentMachineTypeViews; }
        }

        /// <summary>
        /// Supported machine types, machine type to product family.
        /// </summary>
        public Hashtable GetSupportMachineTypes()
        {
            return UpdateManagement.SupportMachineTypes;
        }

        public List<MachineTypeView> MakeMachineTypesViewList(Hashtable machineTypes)
        {
            List<MachineTypeView> views = new List<MachineTypeView>();
            if (machineTypes == null)
            {
                return views;
            }
            foreach (DictionaryEntry mt in machineTypes)
            {
                views.Add(MakeMachineTypeView(mt.Key.ToString(), mt.Value.ToString()));
            }
            return views;
        }

        /// <summary>
        /// Rebuilds CurrentMachineTypeViews from the managed system list. A managed type's updates
        /// are loaded from the repository once, at start or when the type is added.
        /// </summary>
        public void GetMachineTypesViewListByAddedMachine()
        {
            List<MachineTypeView> views = new List<MachineTypeView>();
            ManagedSystemList systemList = PersistenceManager.Singleton.GetPersistenceObject(typeof(ManagedSystemList)) as ManagedSystemList;
            if (systemList != null && systemList.ManagedSystemArray != null)
            {
                foreach (ManagedSystemList.ManagedSystem system in systemList.ManagedSystemArray)
                {
                    if (!loadedMachineTypes.Contains(system.MachineType))
                    {
                        updateMainFramePL.ReLoadUpdateFromRepository(system.MachineType);
                        loadedMachineTypes.Add(system.MachineType);
                    }
                    views.Add(MakeMachineTypeView(system.MachineType, system.ProductFamily));
                }
            }
            currentMachineTypeViews = views;
            logger.Info("Managed machine type count is " + views.Count);
        }

        /// <summary>
        /// Replaces the child nodes of the root node by one node per machine type, in list order.
        /// </summary>
        public void DataBind(TreeView tv, string rootNodeKey, List<MachineTypeView> machineTypeViews)
        {
            TreeNode root = tv.Nodes[rootNodeKey];
            root.Nodes.Clear();
            foreach (MachineTypeView view in machineTypeViews)
            {
                TreeNode node = new TreeNode(view.MachineTypeDisplayName);
                node.Name = view.MachineType;
                node.ImageIndex = (int)(view.HasUpdates ? UIConstants.ImageListIndexs.hasUpdates : UIConstants.ImageListIndexs.dontHaveUpdates);
                node.SelectedImageIndex = node.ImageIndex;
                root.Nodes.Add(node);
            }
        }

        private MachineTypeView MakeMachineTypeView(string machineType, string productFamily)
        {
            MachineTypeView view = new MachineTypeView();
            view.MachineType = machineType;
            view.MachineTypeDisplayName = productFamily + " [" + machineType + "]";
            List<UpdateView> updates = UpdateManagement.GetUpdateViewListByMachineType(machineType);
            view.HasUpdates = updates != null && updates.Count > 0;
            return view;
        }
    }
}
