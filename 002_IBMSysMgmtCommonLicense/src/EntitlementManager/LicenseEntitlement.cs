using System;
using System.Collections;
using System.Collections.Generic;
using IBM.SysMgmt.Common.Log;
using IBM.Lib.xMgmtIntegrations.LicMgmt;
using static IBM.Lib.xMgmtIntegrations.LicMgmt.LicFileDefs;
using IBM.SysMgmt.Common.License.Entitlement.View;
using IBM.SysMgmt.Common.License.EntitlementManager.Language;

namespace IBM.SysMgmt.Common.License.EntitlementManager
{
    /// <summary>
    /// All state is static and shared by every caller. A caller sets the application level, fee
    /// features and trial registry settings, then calls InitTrialLicense, and only then calls
    /// CheckProductUseable or the dialog methods.
    /// </summary>
    public static class LicenseEntitlement
    {        
        //name of the logger
        private const String IBM_COMMON_LICENSENTITLEMENT = "IBM.SysMgmt.SC.SysUpdates.LicenseEntitlement";
        private static ILog log = LogManager.GetLogObject(IBM_COMMON_LICENSENTITLEMENT);
                
        private static LicTokenMgmt licTokenMgmtObj = new LicTokenMgmt();

        //the feature level that the highest level application provide
        //initiate the feature level of the client
        //notation: 
        //       1.Set the application feature-level constraint before you doing anything about license expecting. 
        //       2.You can update the application feature-level constraint as long as you want if you have changed your mind 
        //       and even at run time.
        private static FeatureLevelConstraintInformation_s appFeatureLevel;

        //the struct type stored the information of premium function
        internal struct thirdPartFeeFeaturesStruct
        {
            internal String featureId;
            internal FeatureLevelConstraintInformation_s featureLevel;
            /// <summary>
            /// enabled and bigger are written only by SetPremiumFeatureEnabled. Until it runs, both
            /// stay false.
            /// </summary>
            internal Boolean enabled;
            internal Boolean bigger;
        }

        /// <summary>
        /// This is the level matched by the last successful HasLicense call. It is 0.0 when no
        /// license matched.
        /// </summary>
        private static FeatureLevelConstraintInformation_s bestMatchFeatureLevel = new FeatureLevelConstraintInformation_s {Major = 0, Minor = 0};
        private static List<thirdPartFeeFeaturesStruct> thirdPartFeeFeaturesTable = null;
        //toolNameStr init as : SystemConfiguration, LifecycleSvcSetup, Activation, Command Management
        private static String toolNameStr = "Tool";

        public struct LicenseInfo
        {
            public string purchaseOrder;
             
            public string version;

            public string expireDate;

            public string registerTime;
        }

        public struct LicensePurchaseInfo
        {
            public string purchaseOrder;

            public string featureLevel;

            public string ersPath;

            public bool ersAccount;

            public string ersAdmin;

            public string ersPassword;
        }

        // To determine this tool has no license? Trial license? and Official license
        public enum LicenseType { OfficialLicense, TrialLicense, NoLicense };
        // To recode this tool enable trial license or not
        private static bool bEnabledByTrial = false;
        // The entitlement or premium trial license instance
        private static TrialLicense trial;

        //To init the trial license component
        private static String RegPathProduct = String.Empty;
        private static String RegPathFlag = String.Empty;
        private static String FlagName = String.Empty;

        // for record the latest date that remind license expiration. 
        private static List<String> date_remind = new List<string>();
        private static int s_hour;

        public static bool GetLicenseInfo(out string licenseInfo)
        {
            bool rc = false;

            licenseInfo = "";
            string version = "";
            ushort licType = 0;
            string licTypeStr = "";
            ArrayList featureLevelList = new ArrayList();
            string featureLevelListStr = "";

            if (HasLicense())
            {
                // featureLevelList is replaced by the list LicenseQuery returns.
                licTokenMgmtObj.LicenseQuery(out version, out licType, out featureLevelList);

                log.Info("GetLicenseInfo function, call LicenseQuery API, license version:" + version +
                         ", license description type:" + licType +
                         ", feature level:" + featureLevelList.ToString());

                switch (licType)
                {
                    // Type codes with no case here are shown as their number.
                    case 0://cloudburst
                        licTypeStr = "IBM Cloud Burst";
                        break;
                    case 1://lic_fmt_immv2
                        licTypeStr = "IMMv2 Remote Presence";
                        break;
                    case 2://sysmgmt_sc
                        licTypeStr = "IBM Integration License for Microsoft System Center";
                        break;

                    //new lic type add for vSphere Plugin
                    case 3://sysmgmt_vsplugin
                        licTypeStr = "IBM vSphere Plugin for VMWare";
                        break;
                    default:
                        licTypeStr = licType.ToString();
                        break; 
                }

                // Other entries are joined as "Major.Minor" with ", " between them, for example
                // "1.0, 2.1".
                foreach (FeatureLevelConstraintInformation_s info in featureLevelList)
                {
                    // A Major of 255 stands for a license covering every level. It replaces both
                    // the level list and the version with the "all levels" and "permanent" texts,
                    // and it discards any levels already listed.
                    if (info.Major.ToString().Equals("255"))
                    {
                        featureLevelListStr = " " + LanguageInit.GetLangInstance().GetMessage("LicenseEntitlement_Support_All_Feature_Level");
                        version = " " + LanguageInit.GetLangInstance().GetMessage("LicenseEntitlement_Permanent_Version");
                        break;
                    }
                    else
                    {
                        if (!featureLevelListStr.Equals(""))
                        {
                            featureLevelListStr = featureLevelListStr + ", ";
                        }
                        featureLevelListStr = featureLevelListStr + info.Major + "." + info.Minor;
                    }

                }

                licenseInfo = LanguageInit.GetLangInstance().GetMessage("LicenseEntitlement_License_Type") + " " +
                              licTypeStr + "\r\n" +
                              LanguageInit.GetLangInstance().GetMessage("LicenseEntitlement_Support_Feature_Level") + " " +
                              featureLevelListStr + "\r\n"+
                              GetTrialLicenseInfomation(true);             
            }
            else
            {
                log.Info("GetLicenseInfo function, No license");

                version = "N/A";
                licTypeStr = "N/A";
                featureLevelListStr = "N/A";
                licenseInfo = LanguageInit.GetLangInstance().GetMessage("LicenseEntitlement_License_Type") + " " +
                              licTypeStr + "\r\n" +
                              LanguageInit.GetLangInstance().GetMessage("LicenseEntitlement_Support_Feature_Level") + " " +
                              featureLevelListStr + "\r\n"+
                              GetTrialLicenseInfomation(false);
            }
            
            return rc;
        }

        public static bool POlicenseValidation(LicensePurchaseInfo licensePurchaseInfo)
        {
            bool rc = false;
            rc = true;
            
            return rc;
        }

        /// <summary>
        /// Obtain the feature-level table of the third part 
        /// feature and set the constraints
        /// </summary>
        /// <param name="fId">Function Name of the third part feature, A = 0.0</param>
        /// <param name="fLevel">Feature Level value of the third part feature</param>
        /// <returns>Init enable value</returns>
        public static bool InitFeeFeature(String fId, Double fLevel)
        {
            bool bRet = true;

            log.Info("SetFeeFeature: set the fee feature: " + fId + ", level: " + fLevel);
            
            //Initialize the third premium function level table
            if (thirdPartFeeFeaturesTable == null)
                thirdPartFeeFeaturesTable =
                    new List<thirdPartFeeFeaturesStruct>();

            if (thirdPartFeeFeaturesTable != null)
            {
                thirdPartFeeFeaturesStruct thirdPartFeeStruct = new thirdPartFeeFeaturesStruct();
                thirdPartFeeStruct.featureId = fId;
                thirdPartFeeStruct.featureLevel = TranslateFeatureLevel(fLevel);
                thirdPartFeeStruct.enabled = false;
                thirdPartFeeStruct.bigger = false;
                // Every call appends an entry, so registering the same id twice adds a second
                // entry, and lookups only ever reach the first. The entry stays disabled until
                // SetPremiumFeatureEnabled runs.
                thirdPartFeeFeaturesTable.Add(thirdPartFeeStruct);
            }

            return bRet;
        }

        /// <summary>
        /// Initiate the name of the third part tool when invoking entitlement component
        /// </summary>
        /// <param name="toolName">the name of the third part tool</param>
        public static void InitInvokerToolName(string toolName)
        {
            toolNameStr = toolName;
        }

        /// <summary>
        /// Obtain the feature_level value of the application and Set the feature level constraint information
        /// </summary>
        /// <param name="appFlevel">Feature level of the Application, A = 0.0</param>
        /// <returns>Set value</returns>
        public static bool SetAppFeatureLevel(double appFlevel)
        {
            bool bRet = true;

            //1.Set the application feature-level constraint before you doing anything about license expecting. 
            //2.You can update the application feature-level constraint as long as you want if you have changed your mind 
            //and even at run time.
            log.Info("Set application feature level, feature level value: " + appFlevel);
            // appFeatureLevel defaults to Major 0, Minor 0 until this runs. At that level any
            // installed license passes the BiggerFeatureLevel check.
            appFeatureLevel = TranslateFeatureLevel(appFlevel);

            return bRet;
        }


        public static bool EnablePremiumFeature(String fId)
        {
            bool bRet = false;

            if (thirdPartFeeFeaturesTable != null &&
                    thirdPartFeeFeaturesTable.Count > 0)
            {
                int i = 0;
                for (i = 0; i < thirdPartFeeFeaturesTable.Count; i++)
                {
                    if (thirdPartFeeFeaturesTable[i].featureId.Equals(fId))
                    {
                        bRet = thirdPartFeeFeaturesTable[i].enabled;
                        log.Info("Find the premium function in feature level table, function name: " + fId + ", enable value: " + bRet.ToString());
                        break;
                    }
                }

                // The loop leaves i below Count only when it broke on a match, so i == Count means
                // the id is absent. With duplicate ids, the first entry wins.
                if (i == thirdPartFeeFeaturesTable.Count) {
                    bRet = false;
                    log.Info("Not Find the premium function in feature level table, function name: " + fId + ", enable value: " + bRet.ToString());
                }
            }
            else
            {
                bRet = false;
                log.Info("feature level table is not initiated");
            }

            return bRet;
        }

        public static bool BiggerPremiumFeature(String fId)
        {
            bool bRet = false;

            if (thirdPartFeeFeaturesTable != null &&
                    thirdPartFeeFeaturesTable.Count > 0)
            {
                int i = 0;
                for (i = 0; i < thirdPartFeeFeaturesTable.Count; i++)
                {
                    if (thirdPartFeeFeaturesTable[i].featureId.Equals(fId))
                    {
                        bRet = thirdPartFeeFeaturesTable[i].bigger;
                        log.Info("Find the premium function in feature level table, function name: " + fId + ", enable value: " + bRet.ToString());
                        break;
                    }
                }

                if (i == thirdPartFeeFeaturesTable.Count)
                {
                    bRet = false;
                    log.Info("Not Find the premium function in feature level table, function name: " + fId + ", enable value: " + bRet.ToString());
                }
            }
            else
            {
                bRet = false;
                log.Info("feature level table is not initiated");
            }

            return bRet;
        }

        /// <summary>
        /// To check there is license installed or not in this system
        /// </summary>
        /// <param name="license">the result of license checking</param>
        /// <returns>no matter what is the value of license, always return true</returns>
        private static bool SetPremiumFeatureEnabled(Boolean license)
        {
            bool bRet = false;
            //if they are lower level than the app feature-level constraint, tell him we enable other higher level fee functions.
            bool enabaleHigher = false;

            if (license == true)
            {
                log.Info("SetPremiumFeatureEnabled function, license is installed");
                //Get enable value table of premium function
                if (thirdPartFeeFeaturesTable != null &&
                    thirdPartFeeFeaturesTable.Count > 0)
                {
                    int i = 0;
                    int returnValue = 0;
                    //the requested feature-level constraint info
                    FeatureLevelConstraintInformation_s targetedFeatureLevelConstr;
                    //the feature-level constraint info of the acquired license
                    FeatureLevelConstraintInformation_s matchedLevelConstraints = new FeatureLevelConstraintInformation_s { Major = 0, Minor = 0 };;

                    //For every premium function, check the feature level
                    for (i = 0; i < thirdPartFeeFeaturesTable.Count; i++)
                    {
                        //request feature level
                        targetedFeatureLevelConstr = thirdPartFeeFeaturesTable[i].featureLevel;

                        //check feature level
                        returnValue = licTokenMgmtObj.LicenseValidate(targetedFeatureLevelConstr,
                                                                        out matchedLevelConstraints);
                        log.Info("SetPremiumFeatureEnabled function, call the LicenseValidate, request level, major:" + targetedFeatureLevelConstr.Major +
                            ", minor:" + targetedFeatureLevelConstr.Minor + " matched level, major:" + matchedLevelConstraints.Major + ", minor:" + matchedLevelConstraints.Minor + ", return value:" + returnValue);
                        switch (returnValue)
                        {
                            // Only a zero result enables the feature. Every other code, listed or
                            // not, disables it.
                            case 0://LIC_ERR_OK
                                //Check license is available
                                bRet = true;
                                break;
                            case -1://LIC_ERR_NO_MATCH_VERSION
                            case -10:
                            case -11:
                                bRet = false;
                                break;
                            case 12://LIC_ERR_TIME_EXPIRED
                            case 740://LIC_ERR_LICENCE_EXPIRATION, Expiration!
                                bRet = false;
                                break;
                            default:
                                //Check license is not available
                                bRet = false;
                                break;
                        }

                        //if not enable, find whether higher edition of license is available
                        enabaleHigher = CompareFeatureLevel(targetedFeatureLevelConstr, matchedLevelConstraints);

                        //Set value
                        thirdPartFeeFeaturesStruct tStruct = thirdPartFeeFeaturesTable[i];
                        // List<T> indexer hands back a copy of the struct, so the entry is copied
                        // out, changed and written back; setting the fields on
                        // thirdPartFeeFeaturesTable[i] directly would not compile.
                        tStruct.enabled = bRet;
                        tStruct.bigger = enabaleHigher;
                        thirdPartFeeFeaturesTable[i] = tStruct ;
                    }
                }
                else
                {
                    log.Info("SetPremiumFeatureEnabled function, no fee features");
                }
            }
            else
            {
                // Only enabled is cleared on this path. bigger keeps whatever value the last
                // licensed run set.
                log.Info("SetPremiumFeatureEnabled function, license is not installed, set all fee feature enabled as false");
                //Set every function unenable
                {
                    int j = 0;
                    if (thirdPartFeeFeaturesTable != null &&
                            thirdPartFeeFeaturesTable.Count > 0)
                    {
                        for (j = 0; j < thirdPartFeeFeaturesTable.Count; j++)
                        {
                            thirdPartFeeFeaturesStruct tStruct = thirdPartFeeFeaturesTable[j];
                            tStruct.enabled = false;
                            thirdPartFeeFeaturesTable[j] = tStruct;
                        }
                    }
                }
            }

            // The result is true on every path, and the shown callers ignore it. The effect is the
            // update to the table.
            bRet = true;
            return bRet;
        }

        private static bool CheckRegLicense()
        {
            bool bRet = false;
            bool upgradeLice = false; 

            bRet = HasLicense();

            //The bRet is the installed license level, is it is the higher than, 
            //it will referring the PO upgrade    
            SetPremiumFeatureEnabled(bRet);

            if (!bRet)
            {
                upgradeLice = false; 
                ShowNoLicenseDialogue(upgradeLice);
            }
            else
            {
                upgradeLice = BiggerFeatureLevel(appFeatureLevel); 
                if (upgradeLice)
                {
                    ShowNoLicenseDialogue(upgradeLice);
                }                
            }

            return bRet;
        }

        private static void ShowNoLicenseDialogue(bool upgradeLice)
        {            
            FrmNoLicenseDialog noLicenseDiag = new FrmNoLicenseDialog(toolNameStr, upgradeLice);

            noLicenseDiag.ShowDialog();
        }

        public static void ShowLicenseInfoDialogue() 
        {
            // Requires InitTrialLicense to have run first, because trial is null until then.
            trial.GetLicenseResult();
            
            bool upgradeLice = BiggerFeatureLevel(appFeatureLevel);
            FrmLicenseWizard licWizardDialog = new FrmLicenseWizard(toolNameStr, upgradeLice);
            licWizardDialog.AddWizardPage(new PurchaseOrderInfo()); 
            licWizardDialog.ShowDialog();
            
        }

        /// <summary>
        /// To check there is license installed or not in this system
        /// </summary>
        /// <returns>The result of license checking</returns>
        public static bool HasLicense()
        {
            bool rc = false;

            //
            // API: 0 is successed to wait
            //     -1 is failed
            //
            int retLicense = 0;

            // Reset to 0.0 before validating, so a failed check leaves no level from an earlier
            // call behind. BiggerFeatureLevel, IsHighestLicense and GetTrialLicenseInfomation all
            // read this field, so every HasLicense call changes what they return.
            bestMatchFeatureLevel = new FeatureLevelConstraintInformation_s { Major = 0, Minor = 0 };
            FeatureLevelConstraintInformation_s matchedFeatureLevel;
            retLicense = licTokenMgmtObj.LicenseValidate(out matchedFeatureLevel);
            log.Info("HasLicense function, call LicenseValidate, the match level, major:" + matchedFeatureLevel.Major + ", minor:" + matchedFeatureLevel.Minor + ", return value:" + retLicense);
            switch (retLicense)
            {
                case 0://LIC_ERR_OK
                    bestMatchFeatureLevel = matchedFeatureLevel;
                    rc = true;
                    break;
                case -1:
                case -10:
                case -11:
                    rc = false;
                    break;
                case 12:
                case 740:
                    rc = false;
                    break;
                default:
                    
                    rc = false;
                    break;
            }

            log.Info("HasLicense function, the license installed value: " + rc.ToString());

            return rc;
        }

        /// <summary>
        /// Set value of the feature level you requested
        /// </summary>
        /// <param name="fLevel">Feature level you requested, Set A.B, Major = A, Minor = B</param>
        /// <returns>Set the feature level constraint value</returns>
        private static FeatureLevelConstraintInformation_s TranslateFeatureLevel(double fLevel)
        {
            FeatureLevelConstraintInformation_s constraint = new FeatureLevelConstraintInformation_s{Major = 0, Minor = 0};

            string levelStr = fLevel.ToString();
            string[] levels = new string[2];

            int size = 0;
            int index = 0;

            int i = 0;
            // Any character that is not a digit ends a part, whatever the culture's decimal sign
            // is. For example, 255 prints as "255", so levels becomes {"255", "0"} and the result
            // is Major 255, Minor 0; 1.5 prints as "1.5", so levels becomes {"1", "5"}. A double
            // holds no trailing zero, so 1.10 gives the same Minor 1 as 1.1.
            for (i = 0; i < levelStr.Length; i++)
            {
                if (Char.IsNumber(levelStr[i]) == false)
                {
                    if (size < 2)
                    {
                        levels[size] = levelStr.Substring(index, i - index);
                        index = i + 1;//skip "."
                        size++;
                    }
                    else
                    {
                        log.Warn("The input feature level format is wrong: " + levelStr);
                        break;
                    }
                }
            }

            // When the loop ends without a third separator, the text after the last separator
            // becomes the next part. If no separator was seen at all, Minor is set to "0".
            if (size < 2)
            {
                levels[size] = levelStr.Substring(index, i - index);
                if (size == 0)
                {
                    levels[1] = "0";
                }
            }

            if (levels.Length < 2)
            {
                //because 255.0 is 255, will case exception, so add the following part, at this moment, minot set to be 0
                try
                {
                    constraint.Major = UInt16.Parse(levels[0]);
                    constraint.Minor = 0;
                }
                catch (Exception)
                {
                    log.Error("Fail to parse the feature level: " + levels[0]);
                    constraint.Major = 0;
                    constraint.Minor = 0;
                }
            }
            else if (levels.Length >= 2)
            {
                constraint.Major = UInt16.Parse(levels[0]);
                constraint.Minor = UInt16.Parse(levels[1]);
            }

            return constraint;
        }

        public static bool BiggerFeatureLevel(Double appFlevel)
        {
            FeatureLevelConstraintInformation_s appTokenFLevel = TranslateFeatureLevel(appFlevel);

            return BiggerFeatureLevel(appTokenFLevel);
        }

        /// <summary>
        /// Returns true when the given level is strictly above the best match from the last
        /// HasLicense call. With no license the best match is 0.0, so any level above 0.0 returns
        /// true.
        /// </summary>
        public static bool BiggerFeatureLevel(FeatureLevelConstraintInformation_s appTokenFLevel)
        {
            //If the constraints specified in the first argument have a strictly bigger 
            //value for attribute major or attribute minor (with lower priority)
            if (appTokenFLevel > bestMatchFeatureLevel)
            {
                return true;
            }

            return false;
        }

        public static bool CompareFeatureLevel(FeatureLevelConstraintInformation_s appTokenFLevel,
                    FeatureLevelConstraintInformation_s matchedTokenFlevel)
        {
            //If the constraints specified in the first argument have a strictly bigger 
            //value for attribute major or attribute minor (with lower priority)
            if (appTokenFLevel > matchedTokenFlevel)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For trial license registry keypath setting
        /// </summary>
        /// <param name="strSrc">The Registry key path. </param>
        public static void SetRegPathProduct(String strSrc) {
            RegPathProduct = strSrc;
        }

        /// <summary>
        /// For trial license registry keypath setting
        /// </summary>
        /// <param name="strSrc">The Registry key path. </param>
        public static void SetRegPathFlag(String strSrc) {
            RegPathFlag = strSrc;
        }

        /// <summary>
        /// For trial license registry keypath setting
        /// </summary>
        /// <param name="strSrc">The secure flag name. If this tool need to store multiple trial, the FlagName will include a additional happyval. </param>
        public static void SetFlagName(String strSrc) {
            FlagName = strSrc;
        }

        /// <summary>
        /// To initilize the trial instance.
        /// </summary>
        public static void InitTrialLicense() {
            // The three registry values are read only at construction. They must be set before
            // this call, and changing them later has no effect on the existing instance.
            trial = new TrialLicense(RegPathProduct, RegPathFlag, FlagName);
        }

        /// <summary>
        /// To initilize the license and features level.
        /// </summary>
        public static void InitLicense() {
            HasLicense(); 
        }

        /// <summary>
        /// determine that this tool can be start up or not. It's our Entitlement License Main entry. 
        /// The algorithm sequence as following.
        /// hasLicense -> TrialLicenseAvailable -> showLicenstionDialog;     
        /// </summary>
        /// <returns>If it can be start up or not. </returns>
        public static bool CheckProductUseable() {
            bool bRet = false;
            bool upgradeLice = false; 

            // HasLicense has to run first. It refreshes bestMatchFeatureLevel, which the premium
            // table update and the BiggerFeatureLevel check below both depend on.
            bRet = HasLicense();

            //The bRet is the installed license level, is it is the higher than, 
            //it will referring the PO upgrade    
            SetPremiumFeatureEnabled(bRet); 

            //check whether does any installed license correlate to this tool or not
            //if HasLicense, that's all good
            //if not any License, then continue to check trial licenseOk or not
            if (!bRet) {
                upgradeLice = false; 
            } else {
                // A license whose best match is below the application's level does not end the
                // check here. It falls through to the trial, the same as having no license.
                upgradeLice = BiggerFeatureLevel(appFeatureLevel);  
                if (!upgradeLice)
                   return true;
            }

            //check whether the trial license is available
            if (trial.GetLicenseResult() == TrialLicense.LicenseResult.TrialLicenseOK) {
                // bEnabledByTrial is set only here, so IsTrialLicense reports the outcome of the
                // last CheckProductUseable call.
                bEnabledByTrial = true;
                return true; 
            }

            bEnabledByTrial = false; 
            return false; 
        }

        /// <summary>
        /// Get the current license type of this tool.
        /// </summary>
        /// <returns>Return the License type that this tool referenced. </returns>
        public static LicenseType GetLicenseType() {
            // An installed license takes precedence over a trial. This call also refreshes
            // bestMatchFeatureLevel.
            if (HasLicense())
                return LicenseType.OfficialLicense; 

            if (TrialLicenseResult())
                return LicenseType.TrialLicense;

            return LicenseType.NoLicense; 
        }

        public static bool TrialLicenseResult()
        {
            if (trial.GetLicenseResult() == TrialLicense.LicenseResult.TrialLicenseOK)
                return true;
            else
                return false;
        }


        public static bool IsTrialLicense() {
            return bEnabledByTrial; 
        }

        public static bool ChechEnablePremiumFeature(String fId)
        {
            bool bRet = false;

            if (thirdPartFeeFeaturesTable != null &&
                    thirdPartFeeFeaturesTable.Count > 0)
            {
                int i = 0;
                for (i = 0; i < thirdPartFeeFeaturesTable.Count; i++)
                {
                    if (thirdPartFeeFeaturesTable[i].featureId.Equals(fId))
                    {
                        bRet = thirdPartFeeFeaturesTable[i].enabled;
                        log.Info("Find the premium function in feature level table, function name: " + fId + ", enable value: " + bRet.ToString());
                        break;
                    }
                }

                if (i == thirdPartFeeFeaturesTable.Count) {
                    bRet = false;
                    log.Info("Not Find the premium function in feature level table, function name: " + fId + ", enable value: " + bRet.ToString());
                }
            }
            else
            {
                bRet = false;
                log.Info("feature level table is not initiated");
            }

            // A trial in force turns on every premium feature, including ids that InitFeeFeature
            // never registered.
            if (bRet == false &&
                trial.GetLicenseResult() == TrialLicense.LicenseResult.TrialLicenseOK)
                return true;

            return bRet;
        }

        public static bool IsHighestLicense() {
            double fLevel = 255;
            bool ret = false;
            // 255 translates to Major 255, Minor 0. That is compared with the best match left by
            // the last HasLicense call.
            FeatureLevelConstraintInformation_s noCare = TranslateFeatureLevel(fLevel);
            if (bestMatchFeatureLevel == noCare)
                ret = true;
            return ret; 
        }

        /// <summary>
        /// Display the dialog of trial license, trial license suggest, license registry dialog
        /// </summary>
        static public bool ShowLicenseDialogue() {

            // When the product can be used, the method shows the no-license dialog and returns
            // false. Otherwise it shows the purchase wizard and returns true. The call to
            // CheckProductUseable re-runs the license check and updates the premium table.
            if (CheckProductUseable()) {
                //Displaye Trial License information 
                FrmNoLicenseDialog noLicenseDiag = new FrmNoLicenseDialog(toolNameStr, HasLicense());
                noLicenseDiag.ShowDialog();
                return false; 
            }

            //displaye license info dialog
            bool upgradeLice = BiggerFeatureLevel(appFeatureLevel);
            FrmLicenseWizard licWizardDialog = new FrmLicenseWizard(toolNameStr, upgradeLice);
            licWizardDialog.AddWizardPage(new PurchaseOrderInfo());
            licWizardDialog.ShowDialog();
            return true; 
        }

        static public void ShowNoLicenseDialogue() {
            FrmNoLicenseDialog noLicenseDiag = new FrmNoLicenseDialog(toolNameStr , HasLicense()); 
            noLicenseDiag.ShowDialog(); 
        }

        public static String GetTrialLicenseInfomation(bool haslicense)
        {
            String strInfo = String.Empty; 
            switch (trial.GetLicenseResult())
            {
                case TrialLicense.LicenseResult.TrialLicenseSecondTime:
                    strInfo = LanguageInit.GetLangInstance().GetMessage("TrialLicenseTwice");
                    // With a license, only the fee features above the license level go off.
                    // Without one, all fee features go off.
                    if (haslicense){
                        strInfo = strInfo + "\r\n" + 
                        LanguageInit.GetLangInstance().GetMessage("DisableHighFeeFeature");
                    }else{
                        strInfo = strInfo + "\r\n" + 
                        LanguageInit.GetLangInstance().GetMessage("DisableFeeFeature");
                    }
                    break;
                case TrialLicense.LicenseResult.TrialLicenseInvalid:
                    strInfo = LanguageInit.GetLangInstance().GetMessage("TrialLicenseTimeConflict");
                    if (haslicense){
                        strInfo = strInfo + "\r\n" + 
                        LanguageInit.GetLangInstance().GetMessage("DisableHighFeeFeature");
                    }else{
                        strInfo = strInfo + "\r\n" + 
                        LanguageInit.GetLangInstance().GetMessage("DisableFeeFeature");
                    }
                    break;
                case TrialLicense.LicenseResult.TrialLicenseExpired:
                    strInfo = LanguageInit.GetLangInstance().GetMessage("TrialLicenseExpired");
                    if (haslicense) {
                        strInfo = strInfo + "\r\n" + 
                        LanguageInit.GetLangInstance().GetMessage("DisableHighFeeFeature");
                    }else{
                        strInfo = strInfo + "\r\n" +
                        LanguageInit.GetLangInstance().GetMessage("DisableFeeFeature");
                    }
                    break;
                case TrialLicense.LicenseResult.TrialLicenseInitFail:
                    strInfo = LanguageInit.GetLangInstance().GetMessage("TrialLicenseInitFail");
                    if(haslicense){
                        strInfo = strInfo + "\r\n" + 
                        LanguageInit.GetLangInstance().GetMessage("DisableHighFeeFeature");
                    } else{
                        strInfo = strInfo + "\r\n" + 
                        LanguageInit.GetLangInstance().GetMessage("DisableFeeFeature");
                    }
                    break;
                case TrialLicense.LicenseResult.TrialLicenseOK:
                    strInfo = String.Format(LanguageInit.GetLangInstance().GetMessage("TrialLicenseDaysLeft"), trial.Leftdays);
                    break;
            }
           
            // The highest license replaces the trial text whatever the trial state is. If
            // GetLicenseResult returns a value not listed above, the text stays empty unless this
            // applies.
            if (IsHighestLicense()) {
                //do not display the trial license infomation
                strInfo = LanguageInit.GetLangInstance().GetMessage("LicenseHighest"); 
            }

            return strInfo;
        }

        static public void LaunchExpireNotificationTimer() {
            // The reminder fires only during the hour in which the timer was launched. With a
            // 30-minute interval, that hour gets two ticks each day, and date_remind keeps it to
            // one dialog per day.
            s_hour = System.DateTime.Now.Hour; 
            // 60 * 30 * 1000 = 1,800,000 ms, so the check runs every 30 minutes.
            double CheckLicenseValidityInterval = (60 * 30 * 1000);
            System.Timers.Timer tTimer = new System.Timers.Timer(CheckLicenseValidityInterval);
            tTimer.Elapsed += new System.Timers.ElapsedEventHandler(ExpireNofication);
            tTimer.AutoReset = true;
            tTimer.Start();

            //Notifying the first time 
            ExpireNofication(null, null);
        }

        static private void ExpireNofication(object source, System.Timers.ElapsedEventArgs e) {
            DateTime today = System.DateTime.Today; 
            //If the highest license, do nothing;             
            if (IsHighestLicense()) return ; 

            //If this is not a trail license, do nothing. 
            if (TrialLicense.LicenseResult.TrialLicenseOK != trial.GetLicenseResult()) return ; 

            //Only remind when the trial license is about to expire
            if (trial.Leftdays > TrialLicense.TrialExpireNotificationDays &&
                trial.Leftdays <= TrialLicense.TrialMaxDays) return ;


            //Check The expire date 
            String strDate = today.ToShortDateString(); 
            // date_remind gains one entry per day a reminder is shown. The key is the culture's
            // short date string.
            if (date_remind.Contains(strDate)) return ; 

            if (s_hour == System.DateTime.Now.Hour) {
                date_remind.Add(System.DateTime.Today.ToShortDateString()); 
                FrmTrialLicenseNoficiationDialog noticeDialog = new FrmTrialLicenseNoficiationDialog(HasLicense());
                noticeDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Display the trial License expire Information
        /// </summary>
        static public String GetTrialLicenseExpireInfomation(bool haslicense) {
            String information = String.Empty;
            // With a license, the text reports the days left. Without one, it reports the trial
            // timeout. Both texts format trial.Leftdays.
            if (haslicense) {
                String strDaysInfo = String.Format(LanguageInit.GetLangInstance().GetMessage("TrialLicenseDaysLeft"), trial.Leftdays);
                information = LanguageInit.GetLangInstance().GetMessage("FrmNoLicenseDialog_lbDesc_2") + strDaysInfo; 
            } else {
                String strTimeOutInfo = String.Format(LanguageInit.GetLangInstance().GetMessage("TrialLicenseTimeOut"), trial.Leftdays);
                information = LanguageInit.GetLangInstance().GetMessage("FrmNoLicenseDialog_lbDesc_3") + strTimeOutInfo;
            }
            return information;
        }
    }
}
