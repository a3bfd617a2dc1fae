using System.Collections.Generic;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.SC.SysUpdates.Configuration;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{ 
    /*!
     * @struct SameNameUpdates
     * @file UpdateManagement.cs
     * @brief Updates that share the same name.
     */
    public struct SameNameUpdates
    {
        /// <summary>
        /// A local entry holds a list of updates, while a remote entry holds a single update. The
        /// existed flags are stored separately from these members.
        /// </summary>
        public string updateName;              //the shared name
        public UpdateArch arch;                //the architecture of the set of updates
        public bool localUpdateExisted;        //whether a local update of this name and architecture exists

        public bool remoteUpdateExisted;       //whether a remote update of this name and architecture exists
        public bool wsusUpdateExisted;         //whether a wsus update of this name and architecture exists
        public List<UpdateBase> localUpdateList;                  //list of local updates
        public UpdateBase remoteUpdate;                      //a remote update
        /// <summary>
        /// Holds the WSUS updates for this name and architecture, matching wsusUpdateExisted.
        /// </summary>
        public List<WsusUpdate> wsusUpdateList;
    }
}
