using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /*!
     * @struct OrderInfo
     * @file UpdateManagement.cs
     * @brief Information about the machine types sorted by Operating system in the Add/Delete system dialog
     */
    public struct OrderedInfo
    {
        /// <summary>
        /// Groups a machine type with its operating system and architecture.
        /// </summary>
        public string MachineType;
        public OperatingSystemType OSType;
        public OSArchitecture OSArc;
    }
}
