using System.Reflection;
using IBM.SysMgmt.Common.NLS;


namespace IBM.SysMgmt.SC.SysUpdates.Language
{
    internal static class LanguageHelper
    {
        /// <summary>
        /// The static constructor runs before first use, so every message lookup sees a manager
        /// that is already loaded with this assembly's resources.
        /// </summary>
        static LanguageHelper()
        {
            LanguageHelper.LanguageManager = new LanguageManager();
            LanguageHelper.LanguageManager.ResourceAssembly = Assembly.GetExecutingAssembly();
            // The registry path must be set before Load, because it is static and initialized
            // ahead of the constructor body.
            LanguageHelper.LanguageManager.ProductRegistryPath = LanguageHelper.ProductRegistryPath;
            LanguageHelper.LanguageManager.Load();
        }

        #region Field

        #region Constant Field

        public static string ProductRegistryPath = @"IBM\Systems Management Integrations\IBM System Updates";

        #endregion

        #endregion

        #region Property

        public static LanguageManager LanguageManager;

        #endregion
    }
}
