using IBM.SysMgmt.Common.NLS;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /*!
     * @struct OperatingSystemType
     * @file UpdateManagement.cs
     * @brief Enumerate the Operating systems that the SysMgmt toolkit runs on
     */

    public enum OperatingSystemType
    {
        None = 0,
        /// <summary>
        /// Codes begin at 101 and skip 110 and 111, so code that compares by number must not assume
        /// they are contiguous.
        /// </summary>
        WindowsNT = 101,               //adapt to OperatingSystem.Verion for WindowsNT
        Windows2000 = 102,             //adapt to OperatingSystem.Verion for Windows2000
        Windows2003 = 103,              //adapt to OperatingSystem.Verion for WindowsServer2003
        WindowsPE = 104,                //adapt to OperatingSystem.Verion for WindowPE
        WindowsXP = 105,                //adapt to OperatingSystem.Verion for WindowsXP
        WindowsDataCenter2000 = 106,
        WindowsDataCenter2003 = 107,
        WindowsVista = 108,
        Windows2008 = 109,
        Windows2012 = 112,
        Windows2012R2 = 113,
        Windows95 = 114,
        Windows98 = 115,
        WindowsMe = 116,
        Windows7 = 117,
        Win2008R2X86_64 = 118,
        ALL_OS = 119,                   //any operating system
        WindowsNt = WindowsNT,          //the name the publisher uses
        Win2k12 = Windows2012,          //the name the publisher uses
    }
}
