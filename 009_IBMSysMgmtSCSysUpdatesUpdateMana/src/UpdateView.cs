/*
 * Joins up to three sources for what is treated as one update: a local Update, a remote (web)
 * Update and a list of WSUS entries. It exposes shared display fields together with flags saying
 * which sources are present. The constructors fill the display fields from whichever sources are
 * given, and when there are several, later sources overwrite earlier ones. Synchronization state
 * is not stored; it is asked of UpdateManagement, with the whole view passed in, on each read of
 * IsSynchronize.
 */
using System.Collections.Generic;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    public class UpdateView
    {
        #region field
      
        private string name="";
        private string localID="";
        private string remoteID="";
        private PackageType packageType;
        private string machineType = "";
        private string category = "";
        private UpdateArch arch;
        private bool localUpdateExist;
        private Update localUpdate;
        private bool remoteUpdateExist;
        private Update remoteUpdate;
        private bool wsusUpdateExist;
        private List<WsusUpdate> wsusUpdateList;
        /// <summary>
        /// Only a cache for IsSynchronize; each read overwrites it.
        /// </summary>
        private bool isSynchronize;
        #endregion

        #region constructor
      
        public UpdateView()
        {
            packageType = PackageType.NONE;
            localUpdate = null;
            remoteUpdate = null;
            wsusUpdateList = null;
        }
        public UpdateView(Update update)
        {
            // A null update leaves every flag false and every string empty.
            if (update == null)
            {
                packageType = PackageType.NONE;
                localUpdate = null;
                remoteUpdate = null;
                wsusUpdateList = null;
            }
            else
            {
                name = update.Name;
                machineType = update.MachineType;
                packageType = update.Packagetype;
                category = update.Category;
                arch = update.Arch;
                // The update is filed by its Location: LOCAL becomes the local side and WEB the
                // remote side; any other location sets neither side, though the name, type and
                // other display fields are still copied.
                if (update.Location == Locations.LOCAL)
                {
                    localUpdateExist = true;
                    localUpdate = update;
                    LocalID = update.ID;
                }
                else if (update.Location == Locations.WEB)
                {
                    remoteUpdateExist = true;
                    remoteUpdate = update;
                    remoteID = update.ID;
                }
            }
        }
        public UpdateView(List<WsusUpdate> updateList)
        {
            // Display fields come from the first entry only, and the other entries are just
            // stored; a null or empty list gives a view with no source flagged.
            if (updateList != null && updateList.Count > 0)
            {
                name = updateList[0].Name;
                wsusUpdateExist = true;
                machineType = updateList[0].MachineType;
                packageType = updateList[0].Packagetype;
                arch = updateList[0].Arch;
                wsusUpdateExist = true;
                wsusUpdateList = updateList;
            }
            else
            {
                packageType = PackageType.NONE;
                localUpdate = null;
                remoteUpdate = null;
                wsusUpdateList = null;
            }
        }
        /// <summary>
        /// Any argument may be null. Each present source overwrites name, machine type, package
        /// type and architecture, so these come from WSUS if given, else remote, else local;
        /// category comes from remote before local, and WSUS never sets it. Example: with only a
        /// local and a remote update, Name is the remote name while LocalID still holds the local
        /// ID. If all three are missing, packageType keeps the enum's default rather than NONE.
        /// </summary>
        public UpdateView(Update lUpdate, Update rUpdate, List<WsusUpdate> wUpdateList)
        {
            if (lUpdate != null)
            {
                this.localUpdateExist = true;
                this.localUpdate = lUpdate;
                this.LocalID = lUpdate.ID;
                name = lUpdate.Name;
                machineType = lUpdate.MachineType;
                packageType = lUpdate.Packagetype;
                category = lUpdate.Category;
                arch = lUpdate.Arch;
            }
            if (rUpdate != null)
            {
                this.remoteUpdateExist = true;
                this.remoteUpdate = rUpdate;
                this.remoteID = rUpdate.ID;
                this.name = rUpdate.Name;
                this.machineType = rUpdate.MachineType;
                this.packageType = rUpdate.Packagetype;
                this.category = rUpdate.Category;
                this.arch = rUpdate.Arch;
            }
            if (wUpdateList != null && wUpdateList.Count > 0)
            {
                this.wsusUpdateExist = true;
                this.wsusUpdateList = wUpdateList;
                name = wUpdateList[0].Name;
                machineType = wUpdateList[0].MachineType;
                packageType = wUpdateList[0].Packagetype;
                arch = wUpdateList[0].Arch;
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Setters are internal, so code outside this assembly can only read these fields; the
        /// constructors are the public way to fill them.
        /// </summary>
        public string LocalID
        {
            get{return localID;}
            internal set{localID = value;}
        }
        public string RemoteID
        {
            get { return remoteID; }
            internal set{remoteID=value;}
        }
        public string Name
        {
            get { return name; }
            internal set { name = value; }
        }
        public PackageType Packagetype
        {
            get { return packageType; }
            internal set { packageType = value; }
        }
        public string MachineType
        {
            get { return machineType; }
            internal set { machineType = value; }
        }
        public string Category
        {
            get { return category; }
            internal set { category = value; }
        }
        public UpdateArch Arch
        {
            get { return arch; }
            internal set { arch = value; }
        }
        public bool LocalUpdateExist
        {
            get { return localUpdateExist; }
            internal set { localUpdateExist = value; }
        }
        public bool RemoteUpdateExist
        {
            get { return remoteUpdateExist; }
            internal set { remoteUpdateExist = value; }
        }
        public bool WSUSUpdateExist
        {
            get { return wsusUpdateExist; }
            internal set { wsusUpdateExist = value; }
        }
        public Update LocalUpdate
        {
            get { return localUpdate; }
            internal set { localUpdate = value; }
        }
        public Update RemoteUpdate
        {
            get { return remoteUpdate; }
            internal set { remoteUpdate = value; }
        }
        public List<WsusUpdate> WSUSUpdateList
        {
            get { return wsusUpdateList; }
            internal set { wsusUpdateList = value; }
        }
        public bool IsSynchronize
        {
            get { isSynchronize = UpdateManagement.UpdateViewIsSynchronize(this); return isSynchronize; }
        }
        #endregion
    }
}
