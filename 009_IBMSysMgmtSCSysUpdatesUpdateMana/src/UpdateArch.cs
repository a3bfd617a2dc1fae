using IBM.SysMgmt.SC.SysUpdates.Configuration;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /*!
     * @class UpdateArch
     * @file UpdateManagement.cs
     * @brief An enumeration to indicate which architecture this update belongs to
     */
    public enum UpdateArch
    {
        /// <summary>
        /// Flag values, so both equals 3 and can be tested with bitwise AND.
        /// </summary>
        None = 0,
        x32bit = 1,
        x64bit = 2,
        both = x32bit | x64bit
    };
}
