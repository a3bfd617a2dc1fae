/*
 * Holds the product's registry path and one shared LanguageManager; the static constructor points
 * it at this assembly and that path, then loads it before any message is first requested.
 */
using System.Reflection;

namespace IBM.SysMgmt.SC.SysUpdates.Language
{
    internal static class LanguageHelper
    {
        public static string ProductRegistryPath = @"IBM\Systems Management Integrations\IBM System Updates";

        public static IBM.SysMgmt.Common.NLS.LanguageManager LanguageManager = new IBM.SysMgmt.Common.NLS.LanguageManager();

        static LanguageHelper()
        {
            LanguageManager.ResourceAssembly = Assembly.GetExecutingAssembly();
            LanguageManager.ProductRegistryPath = LanguageHelper.ProductRegistryPath;
            LanguageManager.Load();
        }
    }
}
