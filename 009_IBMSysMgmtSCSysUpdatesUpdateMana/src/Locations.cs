using IBM.SysMgmt.SC.SysUpdates.Configuration;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /*!
     * @class Locations
     * @file UpdateManagement.cs
     * @brief An enumeration to indicate the location of the directory
     * from which an update is retrieved.
     */
    public enum Locations
    { 
       /// <summary>
       /// WSUS is passed to the hashtable lookup in ActionRule when selected WSUS updates are
       /// resolved.
       /// </summary>
       NONE = 0,
       LOCAL = 1,
       WEB = 2,
       WSUS = 3
    }
}
