using IBM.SysMgmt.SC.SysUpdates.Configuration;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /*!
     * @struct MachineTypeInformation
     * @file UpdateManagement.cs
     * @brief Information about an individual system machine-type
     */
    public struct MachineTypeInfo
    {
        /// <summary>
        /// This is a value type, so changing the fields of a copy does not change the stored entry.
        /// </summary>
        public string Type;                      //the machine-type
        public Expired IsExpired;                    //whether this machine-type information has expired
        /// <summary>
        /// Selected and existence flags are kept apart, so a selected type may have no folder in
        /// the repository.
        /// </summary>
        public bool IsSeleted;                   //whether the user has selected to view updates for this machine-type
        public string FolderName;                      //the folder name corresponding to the machine-type
        public bool IsExisted;                   //whether the folder exists in the repository
    }
}
