/*
 * Holds one shared LanguageManager, which the static constructor points at this assembly's
 * resources and the product registry path and then loads before either field is first used.
 */
using IBM.SysMgmt.Common.NLS;
using System.Reflection;

namespace IBM.SysMgmt.SC.SysUpdates.Language
{
    internal static class LanguageHelper
    {
        // Products Registry path.
        public static string ProductRegistryPath = @"IBM\Systems Management Integrations\IBM System Updates";

        // Language Manager.
        public static LanguageManager LanguageManager = new LanguageManager();

        static LanguageHelper()
        {
            LanguageManager.ResourceAssembly = Assembly.GetExecutingAssembly();
            LanguageManager.ProductRegistryPath = ProductRegistryPath;
            LanguageManager.Load();
        }
    }
}
