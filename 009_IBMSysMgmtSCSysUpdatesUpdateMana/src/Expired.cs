using IBM.SysMgmt.SC.SysUpdates.Configuration;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /*!
     * @enum Expired
     * @file UpdateManagement.cs
     * @brief An enumeration to indicate whether the update in the hashtable has expired
     */
    public enum Expired
    {
        /// <summary>
        /// ParseSelectedUpdates treats only NO as a usable WSUS update.
        /// </summary>
        NO = 0,
        YES = 1
    }
}
