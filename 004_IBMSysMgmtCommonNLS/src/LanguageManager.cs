/*
 * Loads localized message strings for a product from resources embedded in an assembly, and picks
 * the language from the machine registry. Load checks its inputs and then builds a resource base
 * name from a namespace and a language id. GetProductLanguageId reads that id from a "Language"
 * value under the product's registry path, trying the native SOFTWARE branch before Wow6432Node.
 * It falls back to the default id when the value is absent or not in the supported list.
 * GetMessage can find strings only after Load has created the ResourceManager, and the language
 * stays fixed from that point.
 */
namespace IBM.SysMgmt.Common.NLS
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Microsoft.Win32;

    using System.Reflection;
    using System.Resources;

    using IBM.SysMgmt.Common.Log;

    public class LanguageManager
    {
        #region Private Properties

        /// <summary>
        /// When null, the assembly's simple name is used as the resource namespace instead.
        /// </summary>
        private string resourceAssemblyDefaultNamespace;
        private Assembly resourceAssembly;
        /// <summary>
        /// Path relative to HKEY_LOCAL_MACHINE\SOFTWARE and its Wow6432Node branch, not a full
        /// registry path.
        /// </summary>
        private string productRegistryPath;

        /// <summary>
        /// Stays null until Load runs.
        /// </summary>
        private ResourceManager resourceManager;
        private List<string> supportedLanguagesIdList = new List<string>(10);
        /// <summary>
        /// Returned whenever the registry gives no usable id; it is not itself checked against the
        /// supported list.
        /// </summary>
        private string defaultLanguageId = "1033";

        #endregion

        #region Constructor

        /// <summary>
        /// Ids are matched as exact strings, so a registry value is accepted only if its text
        /// equals one of these entries.
        /// </summary>
        public LanguageManager()
        {
            this.supportedLanguagesIdList.Add("1033");
            this.supportedLanguagesIdList.Add("2052");
            this.supportedLanguagesIdList.Add("1028");
            this.supportedLanguagesIdList.Add("1042");
            this.supportedLanguagesIdList.Add("1041");
            this.supportedLanguagesIdList.Add("1034");
            this.supportedLanguagesIdList.Add("1040");
            this.supportedLanguagesIdList.Add("1036");
            this.supportedLanguagesIdList.Add("1031");
            this.supportedLanguagesIdList.Add("1046");
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter replaces the whole list, dropping the ten ids added by the constructor;
        /// GetProductLanguageId needs a non-null list to call Contains.
        /// </summary>
        public List<string> SupportedLanguagesIdList
        {
            get
            {
                return supportedLanguagesIdList;
            }
            set
            {
                supportedLanguagesIdList = value;
            }
        }

        public string DefaultLanguageId
        {
            get
            {
                return defaultLanguageId;
            }
            set
            {
                defaultLanguageId = value;
            }
        }

        public string ResourceAssemblyDefaultNamespace
        {
            get { return resourceAssemblyDefaultNamespace; }
            set { resourceAssemblyDefaultNamespace = value; }
        }

        public Assembly ResourceAssembly
        {
            get { return resourceAssembly; }
            set { resourceAssembly = value; }
        }

        public string ProductRegistryPath
        {
            get { return productRegistryPath; }
            set { productRegistryPath = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Must run after ResourceAssembly and ProductRegistryPath are set and before any
        /// GetMessage call; later changes to the registry or properties take effect only on the
        /// next Load.
        /// </summary>
        public void Load()
        {
            if (resourceAssembly == null)
            {
                throw new ArgumentNullException("ResourceAssembly");
            }

            if (productRegistryPath == null)
            {
                throw new ArgumentNullException("ProductRegistryPath");
            }

            // Creating the ResourceManager reads no resources yet, so a wrong base name only shows
            // up when GetString is called.
            resourceManager = new ResourceManager(GetProductLanguageResourceBaseName(), resourceAssembly);
        }

        public string GetProductLanguageId()
        {
            object languageIdObj;

            // A REG_DWORD comes back as an int and a REG_SZ as a string; ToString turns both forms
            // of 2052 into "2052".
            if (TryGetLocalSoftwareRegistryKeyValue(productRegistryPath, "Language", out languageIdObj))
            {
                string languageId = languageIdObj.ToString();

                if (this.supportedLanguagesIdList.Contains(languageId))
                {
                    return languageId;
                }
                else
                {
                    // After the warning, control falls through to return the default id.
                    log.Warn(string.Format("Language Id \"{0}\" is not in support languages list. Reset to default language Id \"{1}\".", languageId, defaultLanguageId));
                }
            }

            return defaultLanguageId;
        }

        public string GetMessage(string key, params string[] args)
        {
            string localMsg;
            string msg = GetMessage(key);

            // Formatting is skipped when no arguments are passed or the key is not found (null), so
            // a message holding literal braces is returned unchanged. With arguments, each brace in
            // the message must be a valid placeholder or doubled, or string.Format throws.
            if (args.Length > 0 && msg != null)
            {
                localMsg = string.Format(msg, args);
            }
            else
            {
                localMsg = msg;
            }

            return localMsg;
        }

        public string GetMessage(string msgId)
        {
            string msg;

            try
            {
                // GetString returns null for a key that is absent from the resources.
                msg = resourceManager.GetString(msgId);
            }
            catch (Exception e)
            {
                // Any failure, such as resourceManager still being null before Load, yields the
                // exception text as the message instead of throwing to the caller.
                msg = e.Message;
                log.Error(e.Message);
            }

            return msg;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tries the native SOFTWARE branch first, so a value there wins over one under
        /// Wow6432Node; it returns false only when neither branch holds a non-null value.
        /// </summary>
        private static bool TryGetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName, out object regkeyValue)
        {
            regkeyValue = null;

            log.Info("Trying to get value from \"HKEY_LOCAL_MACHINE\\SOFTWARE\".");

            if (TryGetLocalSoftwareRegistryKeyValue(regPath, regkeyName, false, out regkeyValue))
            {
                log.Info(string.Format("Succeed to get value. Path = \"{0}\", Key = \"{1}\", Value = \"{2}\".", regPath, regkeyName, regkeyValue));
                return true;
            }

            log.Info("Trying to get value from \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\".");

            if (TryGetLocalSoftwareRegistryKeyValue(regPath, regkeyName, true, out regkeyValue))
            {
                log.Info(string.Format("Succeed to get value. Path = \"{0}\", Key = \"{1}\", Value = \"{2}\".", regPath, regkeyName, regkeyValue));
                return true;
            }

            log.Error(string.Format("Fail to get value. Path = \"{0}\", Key = \"{1}\".", regPath, regkeyName));
            return false;
        }

        private static bool TryGetLocalSoftwareRegistryKeyValue(string regPath, string regkeyName, bool underWow6432Node, out object regkeyValue)
        {
            regkeyValue = null;

            // The single-argument OpenSubKey opens the key read-only.
            RegistryKey localSoftwareRegistryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE");

            if (localSoftwareRegistryKey == null)
            {
                log.Error("What happened to your Registry... \"HKEY_LOCAL_MACHINE\\SOFTWARE\" is missing!");
                return false;
            }

            if (underWow6432Node)
            {
                RegistryKey wow6432NodeRegistryKey = localSoftwareRegistryKey.OpenSubKey("Wow6432Node");
                // The parent handle is closed as soon as the child is opened; the child key stays
                // usable on its own.
                localSoftwareRegistryKey.Close();
                localSoftwareRegistryKey = wow6432NodeRegistryKey;
                if (localSoftwareRegistryKey == null)
                {
                    return false;
                }
            }

            RegistryKey productRegistryKey = localSoftwareRegistryKey.OpenSubKey(regPath);
            localSoftwareRegistryKey.Close();

            if (productRegistryKey != null)
            {
                object valueObject = productRegistryKey.GetValue(regkeyName);
                productRegistryKey.Close();
                // A missing value name makes GetValue return null, which is reported as not found.
                if (valueObject != null)
                {
                    regkeyValue = valueObject;
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region private methods

        /// <summary>
        /// With no default namespace, an assembly named MyApp.Resources and an id of 2052, the
        /// result is MyApp.Resources.Languages.2052, which must match the name of an embedded
        /// resource.
        /// </summary>
        private string GetProductLanguageResourceBaseName()
        {
            string assemblyNamespace;

            if (resourceAssemblyDefaultNamespace == null)
            {
                assemblyNamespace = resourceAssembly.GetName().Name;
            }
            else
            {
                assemblyNamespace = resourceAssemblyDefaultNamespace;
            }

            return string.Format("{0}.Languages.{1}", assemblyNamespace, GetProductLanguageId());
        }

        #endregion

        #region private Fields

        /// <summary>
        /// Static so the static registry helpers can log through it.
        /// </summary>
        private static ILog log = LogManager.GetLogObject("Common.NLS.LanguageManager");

        #endregion
    }
}
