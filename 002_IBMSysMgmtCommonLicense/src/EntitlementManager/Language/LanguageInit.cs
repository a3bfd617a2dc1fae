using System.Reflection;
using IBM.SysMgmt.Common.NLS;

namespace IBM.SysMgmt.Common.License.EntitlementManager.Language
{
    /// <summary>
    /// Language texts of the licence dialogs. The tool sets ProductRegistryPath (where its
    /// "Language" value lives) before the first GetLangInstance, which loads the texts.
    /// </summary>
    public static class LanguageInit
    {
        public static string ProductRegistryPath = @"IBM\Systems Management Integrations\IBM System Updates";
        private static LanguageManager languageManager;

        public static LanguageManager GetLangInstance()
        {
            if (languageManager == null)
            {
                LanguageManager manager = new LanguageManager();
                manager.ResourceAssembly = Assembly.GetExecutingAssembly();
                manager.ProductRegistryPath = ProductRegistryPath;
                manager.Load();
                languageManager = manager;
            }
            return languageManager;
        }
    }
}
