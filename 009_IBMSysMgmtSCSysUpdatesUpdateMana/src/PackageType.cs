using IBM.SysMgmt.SC.SysUpdates.Configuration;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /*!
     * @enum PackageType
     * @file UpdateManagement.cs
     * @brief An enumeration to indicate what package format the update comes in
     */
    public enum PackageType
    {
        /// <summary>
        /// The numeric values may be stored or compared, so keep them stable.
        /// </summary>
        NONE = 0,
        UXSP = 1,
        Individual = 2,
        SeqPackage = 3
    }
}
