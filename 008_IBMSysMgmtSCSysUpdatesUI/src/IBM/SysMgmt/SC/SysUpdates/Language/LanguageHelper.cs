/*
 * Sets up one shared LanguageManager for this assembly's resources and the product registry path.
 */
using System.Reflection;
using IBM.SysMgmt.Common.NLS;
using IBM.SysMgmt.Common.Log;
 

namespace IBM.SysMgmt.SC.SysUpdates.Language
{
    /// <summary>
    /// only can be used by UI
    /// </summary>

    static class LanguageHelper
    {  
        public static string ProductRegistryPath  = @"IBM\Systems Management Integrations\IBM System Updates";                
        public static LanguageManager LanguageManager = new LanguageManager();
        /// <summary>
        /// The static constructor runs once, before the first use of either field. It sets both
        /// properties before calling Load.
        /// </summary>
        static LanguageHelper()
        {
            LanguageManager.ResourceAssembly = Assembly.GetExecutingAssembly();
            LanguageManager.ProductRegistryPath = ProductRegistryPath;

            LanguageManager.Load();
        }
    }
}
