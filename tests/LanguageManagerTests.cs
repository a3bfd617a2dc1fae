/*
 * Loads a LanguageManager against a given assembly and checks how it turns message ids into texts.
 * Known ids are formatted with their arguments and unknown ids give null. When the assembly has no
 * language resources, the result is a text naming the missing resource set rather than an
 * exception.
 */
using System.Reflection;
using IBM.SysMgmt.Common.NLS;
using Xunit;

namespace IBM.SysMgmt.Tests
{
    public class LanguageManagerTests
    {
        /// <summary>
        /// Load reads the product language from the registry path set here, so ResourceAssembly and
        /// ProductRegistryPath must both be set before the call; both tests expect that language to
        /// be 1033.
        /// </summary>
        private static LanguageManager Load(Assembly assembly)
        {
            // The test registry is set up before Load reads the first registry value.
            Assert.NotNull(TestEnv.Root);
            LanguageManager manager = new LanguageManager();
            manager.ResourceAssembly = assembly;
            manager.ProductRegistryPath = @"IBM\Systems Management Integrations\IBM System Updates";
            manager.Load();
            return manager;
        }

        [Fact]
        public void CallerResourcesGiveFormattedTexts()
        {
            LanguageManager manager = Load(typeof(LanguageManagerTests).Assembly);
            Assert.Equal("1033", manager.GetProductLanguageId());
            Assert.Equal("Update 2 of 5", manager.GetMessage("Msg_00001", "2", "5"));
            // An unknown id gives null, with or without format arguments.
            Assert.Null(manager.GetMessage("Msg_99999"));
            Assert.Null(manager.GetMessage("Msg_99999", "2"));
        }

        [Fact]
        public void MissingResourceSetGivesTheExceptionText()
        {
            // The library's own assembly holds no Languages.1033 resource set, so GetMessage
            // returns a text mentioning that set instead of null.
            LanguageManager manager = Load(typeof(LanguageManager).Assembly);
            string text = manager.GetMessage("Msg_00001");
            Assert.NotNull(text);
            Assert.Contains("IBM.SysMgmt.Common.NLS.Languages.1033", text);
        }
    }
}
