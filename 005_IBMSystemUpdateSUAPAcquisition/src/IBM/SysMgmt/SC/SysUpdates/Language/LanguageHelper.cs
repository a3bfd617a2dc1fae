/*
 * A static constructor creates one shared LanguageManager, gives it this assembly and a fixed
 * product registry path, and then loads it, all before either static field is first read.
 */
using System.Reflection;
using IBM.SysMgmt.Common.NLS;

namespace IBM.SysMgmt.SC.SysUpdates.Language
{
    static class LanguageHelper
    {
        public static string ProductRegistryPath;
        public static LanguageManager LanguageManager;

        static LanguageHelper()
        {
            LanguageHelper.ProductRegistryPath = @"IBM\Systems Management Integrations\IBM System Updates";
            LanguageManager = new LanguageManager();
            LanguageHelper.LanguageManager.ResourceAssembly = Assembly.GetExecutingAssembly();
            LanguageHelper.LanguageManager.ProductRegistryPath = LanguageHelper.ProductRegistryPath;
            // Load is called only after both properties are assigned.
            LanguageHelper.LanguageManager.Load();
        }
    }
}
