using IBM.SysMgmt.SC.SysUpdates.Configuration;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /*!
     * @struct OSArchitecture
     * @file UpdateManagement.cs
     * @brief Indicates which architecture the Operating System is running, note, 
     * an Intel x64 OS can execute 32-bit IBM xSeries updates
     */
    public enum OSArchitecture
    {
        /// <summary>
        /// Values are implicit, starting at 0, so reordering them changes the stored numbers.
        /// </summary>
        None,
        x32bit,
        x64bit,
        IA64bit,
        x32bitPowerPC,
        x64bitPowerPC,
        S390x32,
        S390x64,
        ALL_ARCHITECTURE,
        X86_32 = x32bit,                //the name the publisher uses
        EM64T = x64bit                  //the name the publisher uses
    }
}
