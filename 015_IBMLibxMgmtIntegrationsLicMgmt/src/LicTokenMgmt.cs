using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Security.Principal;
using System.ComponentModel;
using Microsoft.Win32;
using IBM.Lib.xMgmtIntegrations.CommonHelpers;


namespace IBM.Lib.xMgmtIntegrations.LicMgmt
{
    /// <summary>
    /// The given class implements registry management for xSeries license file management. The
    /// activation and validation occurs in the registry.
    /// </summary>
    public class LicTokenMgmt
    {

        #region Elements of the class

        /// <summary>
        /// Win32 error code returned when the registry access requires elevated privileges
        /// </summary>
        private const int ERROR_ELEVATION_REQUIRED = 740;

        /// <summary>
        /// Win32 error code returned when the feature level is already in the requested state
        /// </summary>
        private const int ERROR_ALREADY_EXISTS = 183;

        /// <summary>
        /// Win32 error code returned when the logon for the registry operation failed
        /// </summary>
        private const int ERROR_INVALID_ACCESS = 12;

        /// <summary>
        /// the target server to access the registry on
        /// </summary>
        string m_targetServer;


        /// <summary>
        /// the username to access the remote target server support packs
        /// </summary>
        string m_userName;

        /// <summary>
        /// the password to logon at the remote target server
        /// </summary>
        string m_password;

        /// <summary>
        /// the token capturing the state of the registry
        /// </summary>
        LicTokenDefs.ValidationRegValueV1 m_regToken;

        /// <summary>
        /// the global filter level for tracing/logging
        /// </summary>
        public static LOG_LEVEL_e LogFilterLevelBase = LOG_LEVEL_e.LFL_INFOMATIONAL;
        /// <summary>
        /// the global logger
        /// </summary>
        public static TraceLog Logger = TraceLog.Global;

        #endregion


        #region Construction/Destruction

        /// <summary>
        /// constructor overload for targeting the local registry
        /// </summary>
        /// <param name="sUserName">the username to use to login</param>
        /// <param name="sPassword">the password to use for login</param>
        public LicTokenMgmt(string sUserName, string sPassword)
            : this(sUserName, sPassword, null)
        { 
        }


        /// <summary>
        /// constructor overload for targeting the registry, but not specifying credentials
        /// </summary>
        public LicTokenMgmt()
            : this(null, null, null)
        { 
        }


        /// <summary>
        /// constructor overload to target the registry as the user as who we are
        /// </summary>
        /// <param name="sUserName"></param>
        /// <param name="sPassword"></param>
        /// <param name="sTargetServer"></param>
        public LicTokenMgmt(string sUserName, string sPassword, string sTargetServer)
        {
            // remember members
            m_userName = sUserName;
            m_password = sPassword;
            // A null or empty server name targets the local machine under the name "localhost".
            m_targetServer = string.IsNullOrEmpty(sTargetServer) ? "localhost" : sTargetServer;
            // The token is read once here. LicenseValidate and LicenseQuery work on this cached
            // copy and never reread the registry, so later changes to the registry are not seen by
            // this instance. Add and remove update the copy and then write all of it back.
            m_regToken = GetTokenFromRegistry();
        }

        #endregion


        #region Class operations

        /// <summary>
        /// this operation set a license token in the registry
        /// </summary>
        /// <param name="licToken">the license token to set in the registry</param>
        private int SetTokenInRegistry(LicTokenDefs.ValidationRegValueV1 licToken)
        {

            // return value
            int rc = 0;

            // This is the identity in effect for the write. When called from ActivateToken or
            // DeactivateToken with a user name, it is the impersonated user, and the access error
            // messages below report that user.
            String userName = WindowsIdentity.GetCurrent().Name;
            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Current user: '" + userName + "'");

            // a movable pointer on the registry top level key
            RegistryHive baseKeyHive = RegistryHive.LocalMachine;
            // The loop only ever resolves LocalMachine. If no enum member matched, the initial
            // LocalMachine value would stand.
            foreach (RegistryHive hive in Enum.GetValues(typeof(RegistryHive)))
            {
                if ("LocalMachine".Equals(hive.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    baseKeyHive = (RegistryHive)hive;
                    break;
                }
            }

            // Return codes are 0 on success, 740 when the registry denies access, and -1 for any
            // other failure. A null subkey only logs a warning and still returns 0.
            try
            {
                // get a handle on the registry
                RegistryKey baseKey = RegKeyHelper.OpenBaseKey(m_targetServer, baseKeyHive);
                Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Registry base key '" + baseKeyHive + "' opened by '" + userName + "'");

                // try to open the subkey containing our keys for writing; create it if it does not
                // exist
                RegistryKey licRegistrySubKey =
                    baseKey.CreateSubKey("Software\\IBM\\Systems Management Integrations\\License");
                // CreateSubKey opens the key for writing and creates the path when it is missing,
                // so a first activation needs no existing key.
                Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Registry subkey '" + licRegistrySubKey + "' created/opened by '" + userName + "'");

                // only continue write if we have the subkey, otherwise signal error
                if (null != licRegistrySubKey)
                {

                    // if there are no feature levels just delete the value pairs; otherwise set
                    // them regardless of whether they exist already or not
                    if (licToken.NumberOfFeatureLevels <= 0)
                    {
                        // A token with no levels is removed instead of written, so no stored value
                        // is left behind for an empty token.
                        Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Token contains no feature levels; removing registry values ...");

                        // remove the values, if they exist
                        licRegistrySubKey.DeleteValue("v1-0002", false);
                        // Passing false makes each delete do nothing when the value does not
                        // exist.
                        licRegistrySubKey.DeleteValue("v1-0002.A", false);

                        // also remove the subkey if it does not have any other entries left:
                        String[] remainingValuesOfSubkey = licRegistrySubKey.GetValueNames();
                        // The subkey is deleted only when no other values remain in it.
                        // DeleteSubKey with false does not throw if the key is already gone. It
                        // does throw if the key still has child subkeys, and that lands in the
                        // generic catch and returns -1.
                        if (remainingValuesOfSubkey.Length <= 0)
                        {
                            // The path is deleted relative to the base key, not through the open
                            // subkey handle. That handle is still closed further down.
                            baseKey.DeleteSubKey("Software\\IBM\\Systems Management Integrations\\License", false);
                        }
                        else
                        {

                            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Values still present in subkey '" + licRegistrySubKey + "'. Subkey will be preserved.");

                        }


                    }
                    else
                    {

                        // the following should always work
                        licRegistrySubKey.SetValue("v1-0002", ABXformGlobal.Base64.B2A(licToken.toByteArray()), RegistryValueKind.String);
                        // Both values carry the same token, one from toByteArray and one from
                        // toByteArrayForVB. Each is Base64 text stored as a String.
                        // GetTokenFromRegistry decodes only the first.
                        licRegistrySubKey.SetValue("v1-0002.A", ABXformGlobal.Base64.B2A(licToken.toByteArrayForVB()), RegistryValueKind.String);
                        Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Subkey set token '" + licToken + "'");

                        // verify what we got
                        String[] keyNames = licRegistrySubKey.GetValueNames();
                        // This readback only logs. A wrong value kind is reported but does not
                        // change the return code.
                        Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Subkey has '" + keyNames.Length + "' entries.");
                        foreach (String key in keyNames)
                        {

                            // only display the interesting one
                            if (("v1-0002" == key) ||
                                ("v1-0002.A" == key))
                            {

                                RegistryValueKind keyType = licRegistrySubKey.GetValueKind(key);
                                if (RegistryValueKind.String == keyType)
                                {

                                    // print value
                                    String keyValue = (String)licRegistrySubKey.GetValue(key);
                                    Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: '" + key + "'='" + keyValue + "'");

                                }
                                else
                                {

                                    // print error if type does not match
                                    Logger.LogMsg(LOG_LEVEL_e.LFL_ERROR_ONLY, "!! TokenMgmt: Registry value '" + key + "' has wrong type '" + keyType + "' (should be '" + RegistryValueKind.String + "')");

                                }

                            } // else do not display; should be one of the others

                        } // foreach

                    } // if feature levels exist or not

                    // write changes to registry
                    licRegistrySubKey.Close();

                }
                else
                {
                    Logger.LogMsg(LOG_LEVEL_e.LFL_WARNING, "** TokenMgmt: Registry subkey not created.");
                }

                // Cleanup registry base key if the base key corresponds to a loaded hive. Closing the base key
                // for the local machine hive may result in corrupting the registry...
                if (RegKeyHelper.IsLocalBaseKeyHive(baseKey))
                    baseKey.Close();
            }
            catch (UnauthorizedAccessException uaEx)
            {
                Logger.LogException(LOG_LEVEL_e.LFL_ERROR_ONLY, "!! TokenMgmt: Unauthorized access to the registry as '" + userName + "'; elevated privileges needed", uaEx);
                rc = ERROR_ELEVATION_REQUIRED;
            }
            catch (Exception ex)
            {
                Logger.LogException(LOG_LEVEL_e.LFL_ERROR_ONLY, "!! TokenMgmt: Registry operation as '" + userName + "' failed", ex);
                rc = -1;
            }

            return rc;

        } // SetTokenInRegistry()


        /// <summary>
        /// returns the license token from the registry.
        /// </summary>
        /// <returns></returns>
        private LicTokenDefs.ValidationRegValueV1 GetTokenFromRegistry()
        {

            // return value
            LicTokenDefs.ValidationRegValueV1 licToken = new LicTokenDefs.ValidationRegValueV1();
            // Start from an empty token, so that a missing subkey, a missing value or any registry
            // failure gives zero feature levels. LicenseValidate then returns -10.
            licToken.NumberOfFeatureLevels = 0;
            licToken.FeatureLevels = new ArrayList();

            String userName = WindowsIdentity.GetCurrent().Name;
            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Current user: '" + userName + "'");

            // a movable pointer on the registry top level key
            RegistryHive baseKeyHive = RegistryHive.LocalMachine;
            foreach (RegistryHive hive in Enum.GetValues(typeof(RegistryHive)))
            {
                if ("LocalMachine".Equals(hive.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    baseKeyHive = (RegistryHive)hive;
                    break;
                }
            }

            try
            {
                // get a handle on the registry
                RegistryKey baseKey = RegKeyHelper.OpenBaseKey(m_targetServer, baseKeyHive);
                Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Registry base key '" + baseKeyHive + "' opened by '" + userName + "'");

                // try to open the subkey containing our keys for reading
                RegistryKey newKey = baseKey.OpenSubKey("Software\\IBM\\Systems Management Integrations\\License");
                // OpenSubKey with one argument opens read-only and returns null when the key is
                // missing, which is the normal state before any activation.
                Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Registry subkey '" + newKey + "' opened by '" + userName + "'");

                // only continue if we have the subkey, otherwise signal error
                if (null != newKey)
                {

                    // get all value names of the subkey
                    String[] keyNames = newKey.GetValueNames();
                    Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Subkey has '" + keyNames.Length + "' entries.");
                    foreach (String key in keyNames)
                    {

                        // only display the interesting item
                        if (("v1-0002" == key) ||
                            ("v1-0002.A" == key))
                        {

                            RegistryValueKind keyType = newKey.GetValueKind(key);
                            if (RegistryValueKind.String == keyType)
                            {

                                // print value
                                String keyValue = (String)newKey.GetValue(key);
                                Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: '" + key + "'='" + keyValue + "'");


                                // Only extract for [value1], but not [value2]; There is no public
                                // extract for version information which is part of [value1]
                                if (key == "v1-0002")
                                {
                                    // Only this value fills the token. If only the .A value is
                                    // present, the token stays empty.
                                    licToken =
                                        LicTokenDefs.ConvertBytesToToken(ABXformGlobal.Base64.A2B(keyValue));
                                }
                                else if (key == "v1-0002.A")
                                {

                                    Logger.LogMsg(LogFilterLevelBase,
                                        ".. TokenMgmt: Entitlements.A --> '" +
                                        GeneralHelper.GetString(ABXformGlobal.Base64.A2B(keyValue)) + "'");

                                }

                            }
                            else
                            {

                                // print error if type does not match
                                Logger.LogMsg(LOG_LEVEL_e.LFL_ERROR_ONLY, "!! TokenMgmt: Registry value '" + key + "' has wrong type '" + keyType + "' (should be '" + RegistryValueKind.String + "')");

                            }

                        } // else do not display; should be one of the others

                    } // foreach

                    // release the subkey
                    newKey.Close();

                }
                else
                {
                    Logger.LogMsg(LOG_LEVEL_e.LFL_WARNING, "** TokenMgmt: Registry subkey not set.");
                }

                // Cleanup registry base key if the base key corresponds to a loaded hive. Closing the base key
                // for the local machine hive may result in corrupting the registry...
                if (RegKeyHelper.IsLocalBaseKeyHive(baseKey))
                    baseKey.Close();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed. The constructor then gets the empty token, or
                // whatever was decoded before the exception.
                Logger.LogException(LOG_LEVEL_e.LFL_ERROR_ONLY, "!! TokenMgmt: Registry operation as '" + userName + "' failed", ex);
            }

            return licToken;

        } // GetTokenFromRegistry()


        /// <summary>
        /// Operation adds a feature level constraint information to the registry key
        /// </summary>
        /// <param name="levelToActivate">the level to activate and to add to the registry</param>
        public int ActivateToken(LicFileDefs.FeatureLevelConstraintInformation_s levelToActivate)
        {
            // Return codes are 0 on success, 183 when the level is already activated, 740 or -1
            // from the registry write, and 12 when the domain check or logon throws.
            int rc = 0;

            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Activating feature level " + levelToActivate.Major + "." + levelToActivate.Minor);

            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Accessing registry on '" + m_targetServer + "' with credentials for " + (string.IsNullOrEmpty(m_userName) ? "the current user" : "user '" + m_userName + "'"));

            // see whether we need impersonation
            if (!string.IsNullOrEmpty(m_userName))
            {

                // Impersonation is used only when a user name is given. A password alone does not
                // trigger it.
                bool bIsLocalHost = GeneralHelper.IsLocalHost(m_targetServer);

                WinNativeAPIs.LOGON_TYPE_e logonToUse = LogonAs.LogonTypeToUse(bIsLocalHost);

                // TraceLog is set through the type, so this replaces the logger for every LogonAs
                // in the process, not only for this call.
                LogonAs.TraceLog =
                    new TraceLog(
                        LogFilterLevelBase,
                        Logger.LogFileName);

                // The domain check runs inside this try, so a rejected domain is reported as a
                // logon failure with code 12.
                try
                {
                    // validate the user name domain part for certain local system operations
                    if (bIsLocalHost) LogonAs.ValidateUserDomainForLocalOps(SecurityHelper.DomainOfUserName(m_userName), new LocalHostNames());

                    // login before doing the registry work
                    LogonAs domainUser =
                        new LogonAs(m_userName, m_password, logonToUse);

                    try
                    {
                        // Undo restores the caller's identity before the context is disposed. If
                        // the registry work throws before Undo, the finally still disposes the
                        // context, which also reverts the impersonation.
                        WindowsImpersonationContext impersonation = domainUser.Impersonate();
                        try
                        {

                            // display identity
                            String userName = WindowsIdentity.GetCurrent().Name;
                            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Current user after impersonation: '" + userName + "'");

                            // now add the feature level information while impersonating user
                            rc = AddFeatureLevelToRegistry(levelToActivate);

                            // return
                            impersonation.Undo();

                        }
                        finally
                        {
                            if (impersonation != null) impersonation.Dispose();
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(LOG_LEVEL_e.LFL_ERROR_ONLY, "!! TokenMgmt: Impersonation for registry operation failed as '" + m_userName + "'", ex);
                    }

                    domainUser.Dispose();
                }
                catch (Exception logonEx)
                {
                    Logger.LogException(LOG_LEVEL_e.LFL_ERROR_ONLY, "!! TokenMgmt: Registry operation failed to logon as '" + m_userName + "'", logonEx);
                    rc = ERROR_INVALID_ACCESS;
                }

                // This is logged after the impersonation context is gone, so it shows the identity
                // restored for the caller.
                Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Back to context of '" + WindowsIdentity.GetCurrent().Name + "'");

            }
            else
            {

                // now add the feature level information while keep token identity
                rc = AddFeatureLevelToRegistry(levelToActivate);

            }

            // return results
            return rc;
        }


        /// <summary>
        /// Deactivating a feature level will remove the FL information from the registry.
        /// </summary>
        /// <param name="levelToDeactivate">the level to deactivate and to remove from the registry</param>
        public int DeactivateToken(LicFileDefs.FeatureLevelConstraintInformation_s levelToDeactivate)
        {
            // Return codes match ActivateToken, except that 183 here means the level is not
            // activated.
            int rc = 0;

            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Deactivating feature level " + levelToDeactivate.Major + "." + levelToDeactivate.Minor);

            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Accessing registry on '" + m_targetServer + "' with credentials for " + (string.IsNullOrEmpty(m_userName) ? "the current user" : "user '" + m_userName + "'"));

            // see whether we need impersonation
            if (!string.IsNullOrEmpty(m_userName))
            {

                bool bIsLocalHost = GeneralHelper.IsLocalHost(m_targetServer);

                WinNativeAPIs.LOGON_TYPE_e logonToUse = LogonAs.LogonTypeToUse(bIsLocalHost);

                LogonAs.TraceLog =
                    new TraceLog(
                        LogFilterLevelBase,
                        Logger.LogFileName);

                try
                {
                    // validate the user name domain part for certain local system operations
                    if (bIsLocalHost) LogonAs.ValidateUserDomainForLocalOps(SecurityHelper.DomainOfUserName(m_userName), new LocalHostNames());

                    // login before doing the registry work
                    LogonAs domainUser =
                        new LogonAs(m_userName, m_password, logonToUse);

                    try
                    {
                        // The same order holds as in ActivateToken: impersonate, do the registry
                        // work, Undo, then dispose in the finally.
                        WindowsImpersonationContext impersonation = domainUser.Impersonate();
                        try
                        {

                            // display identity
                            String userName = WindowsIdentity.GetCurrent().Name;
                            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Current user after impersonation: '" + userName + "'");

                            // now remove the feature level information while impersonating user
                            rc = RemoveFeatureLevelFromRegistry(levelToDeactivate);

                            // return
                            impersonation.Undo();

                        }
                        finally
                        {
                            if (impersonation != null) impersonation.Dispose();
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(LOG_LEVEL_e.LFL_ERROR_ONLY, "!! TokenMgmt: Impersonation for registry operation failed as '" + m_userName + "'", ex);
                    }

                    domainUser.Dispose();
                }
                catch (Exception logonEx)
                {
                    Logger.LogException(LOG_LEVEL_e.LFL_ERROR_ONLY, "!! TokenMgmt: Registry operation failed to logon as '" + m_userName + "'", logonEx);
                    rc = ERROR_INVALID_ACCESS;
                }

                Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Back to context of '" + WindowsIdentity.GetCurrent().Name + "'");

            }
            else
            {

                // now remove the feature level information while keep token identity
                rc = RemoveFeatureLevelFromRegistry(levelToDeactivate);

            }

            // return results
            return rc;
        }


        /// <summary>
        /// Determine whether exactly the requested feature level exists in the registry
        /// </summary>
        /// <param name="levelRequested">the level to request from the registry and to validate
        /// against</param>
        /// <param name="levelBestMatched">the best match license feature level corresponding to
        /// the request; may be the requested level but not necessarily so in the case where 
        /// multiple licensed feature levels that are less or equal than the requested level can be
        /// found in the registry. This is an output parameter</param>
        public int LicenseValidate(
            LicFileDefs.FeatureLevelConstraintInformation_s levelRequested,
            out LicFileDefs.FeatureLevelConstraintInformation_s levelBestMatched)
        {
            // return value
            int rc = 0;
            // The best match starts at 0.0, so only stored levels above 0.0 can replace it.
            // Comparison uses the type's own > and < operators.
            levelBestMatched = new LicFileDefs.FeatureLevelConstraintInformation_s();
            levelBestMatched.Major = 0;
            levelBestMatched.Minor = 0;

            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Requesting license validation for feature level '" + levelRequested.Major + "." + levelRequested.Minor + "'");

            // do some validations of the local state
            if (m_regToken.NumberOfFeatureLevels != m_regToken.FeatureLevels.Count)
            {
                // The count is forced to the list length before use. Because it is cast to byte,
                // it can hold at most 255 levels.
                Logger.LogMsg(LOG_LEVEL_e.LFL_WARNING, "** TokenMgmt: Feature level count " + m_regToken.NumberOfFeatureLevels + " did not match actual number of levels (" + m_regToken.FeatureLevels.Count + ")");
                m_regToken.NumberOfFeatureLevels = (byte)m_regToken.FeatureLevels.Count;
            }

            // do some sanity check -- is there anything to compare agains?
            if (m_regToken.NumberOfFeatureLevels == 0)
            {
                Logger.LogMsg(LOG_LEVEL_e.LFL_GENERIC, ".. TokenMgmt: No feature levels exist for validation; no activation present");
                // -10 means no activation exists at all, as distinct from -11 further down.
                rc = -10;
            }

            // do the comparison logic only if nothing is in the way
            if (0 == rc)
            {
                // we need to find a best match if there are more than one registered levels
                foreach (LicFileDefs.FeatureLevelConstraintInformation_s level in m_regToken.FeatureLevels)
                {

                    // remember whenever a bigger level is found
                    if (level > levelBestMatched)
                    {

                        // The highest stored level wins, not the one closest to the request. With
                        // 1.0 and 2.1 stored, a request for 2.0 gives best match 2.1 and rc 0. A
                        // request for 3.0 gives 2.1 and rc -11.
                        levelBestMatched = level;

                    } // if found bigger level

                } // foreach

                // compare the found best matched level against the request
                if (levelBestMatched < levelRequested)
                {

                    // the request is bigger than the best level we found
                    Logger.LogMsg(LOG_LEVEL_e.LFL_GENERIC, ".. TokenMgmt: Best matched feature level '" + levelBestMatched.Major + "." + levelBestMatched.Minor + "' does not satisfy requested level '" + levelRequested.Major + "." + levelRequested.Minor + "'");

                    // -11 means activated levels exist but none of them reaches the request.
                    rc = -11;

                } // validate the requested level against best matched level
                else
                {

                    // the request is satisfied
                    Logger.LogMsg(LOG_LEVEL_e.LFL_SUCCESS, ".. TokenMgmt: Validation request for feature level '" + levelRequested.Major + "." + levelRequested.Minor + "' succeeded with '" + levelBestMatched.Major + "." + levelBestMatched.Minor + "'");

                } // else the request is satisfied

            }

            // return results
            return rc;
        }


        /// <summary>
        /// Operation to validate against highest feature level
        /// </summary>
        /// <param name="levelBestMatched">the highest license feature level </param>
        public int LicenseValidate(out LicFileDefs.FeatureLevelConstraintInformation_s levelBestMatched)
        {
            // return value
            int rc = 0;
            // This overload never returns -11. With levels present it reports the highest one and
            // returns 0, and with none it returns -10.
            levelBestMatched = new LicFileDefs.FeatureLevelConstraintInformation_s();
            levelBestMatched.Major = 0;
            levelBestMatched.Minor = 0;

            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Requesting license validation for highest available feature level");

            // do some validations of the local state
            if (m_regToken.NumberOfFeatureLevels != m_regToken.FeatureLevels.Count)
            {
                Logger.LogMsg(LOG_LEVEL_e.LFL_WARNING, "** TokenMgmt: Feature level count " + m_regToken.NumberOfFeatureLevels + " did not match actual number of levels (" + m_regToken.FeatureLevels.Count + ")");
                m_regToken.NumberOfFeatureLevels = (byte)m_regToken.FeatureLevels.Count;
            }

            // do some sanity check -- is there anything to compare agains?
            if (m_regToken.NumberOfFeatureLevels == 0)
            {
                Logger.LogMsg(LOG_LEVEL_e.LFL_GENERIC, ".. TokenMgmt: No feature levels exist for validation; no activation present");
                rc = -10;
            }

            // do the comparison logic only if nothing is in the way
            if (0 == rc)
            {
                // we need to find a best match if there are more than one registered levels
                foreach (LicFileDefs.FeatureLevelConstraintInformation_s level in m_regToken.FeatureLevels)
                {

                    // remember whenever a bigger level is found
                    if (level > levelBestMatched)
                    {

                        levelBestMatched = level;

                    } // if found bigger level

                } // foreach

                Logger.LogMsg(LOG_LEVEL_e.LFL_SUCCESS, ".. TokenMgmt: Validation request succeeded with best matched feature level '" + levelBestMatched.Major + "." + levelBestMatched.Minor + "'");

            }

            // return results
            return rc;

        } // LicenseValidate()


        /// <summary>
        /// Operation to obtain return information about the current state
        /// </summary>
        /// <param name="licenseVersion">the version of the licensing scheme</param>
        /// <param name="featDescriptorType">the type of the feature descriptor</param>
        /// <param name="featureLevels">the complete list of registered feature levels; 
        /// no replication done</param>
        public void LicenseQuery(
            out string licenseVersion,
            out ushort featDescriptorType,
            out ArrayList featureLevels
                )
        {

            // always for this operation set
            licenseVersion = "v1";
            // These are fixed for this token format and are not read from the registry.
            featDescriptorType = 2;
            // The caller gets the cached list itself, not a copy. Adding or removing items through
            // it changes this instance's token and will trip the count check on the next
            // operation.
            featureLevels = m_regToken.FeatureLevels;

        } // LicenseQuery()


        /// <summary>
        /// Adds a registered feature level to a license token
        /// </summary>
        /// <param name="levelToAdd">the new feature level to add</param>
        /// <returns></returns>
        private int AddFeatureLevelToRegistry(LicFileDefs.FeatureLevelConstraintInformation_s levelToAdd)
        {

            // return value
            int rc = 0;

            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Current registry token is '" + m_regToken + "'");

            // do some validations of the local state
            if (m_regToken.NumberOfFeatureLevels != m_regToken.FeatureLevels.Count)
            {
                Logger.LogMsg(LOG_LEVEL_e.LFL_WARNING, "** TokenMgmt: Feature level count " + m_regToken.NumberOfFeatureLevels + " did not match actual number of levels (" + m_regToken.FeatureLevels.Count + ")");
                m_regToken.NumberOfFeatureLevels = (byte)m_regToken.FeatureLevels.Count;
            }

            // add only if not already there
            if (m_regToken.FeatureLevels.Contains(levelToAdd))
            {
                Logger.LogMsg(LOG_LEVEL_e.LFL_SUCCESS, ".. TokenMgmt: Feature level " + levelToAdd.Major + "." + levelToAdd.Minor + " already added to registry.");
                // A duplicate leaves the registry untouched and returns 183.
                rc = ERROR_ALREADY_EXISTS;
            }
            else
            {

                // do the add
                m_regToken.FeatureLevels.Add(levelToAdd);
                // The cached token is updated first, and SetTokenInRegistry writes the whole
                // token. The stored values therefore always carry the full list, not just the
                // added level.
                m_regToken.NumberOfFeatureLevels += 1;
                rc = SetTokenInRegistry(m_regToken);

            }

            return rc;
        }


        /// <summary>
        /// Removes a feature level from a license token
        /// </summary>
        /// <param name="levelToRemove">the feature level to remove</param>
        private int RemoveFeatureLevelFromRegistry(LicFileDefs.FeatureLevelConstraintInformation_s levelToRemove)
        {

            // return value
            int rc = 0;

            Logger.LogMsg(LogFilterLevelBase, ".. TokenMgmt: Current registry token is '" + m_regToken + "'");

            // do some validations of the local state
            if (m_regToken.NumberOfFeatureLevels != m_regToken.FeatureLevels.Count)
            {
                Logger.LogMsg(LOG_LEVEL_e.LFL_WARNING, "** TokenMgmt: Feature level count " + m_regToken.NumberOfFeatureLevels + " did not match actual number of levels (" + m_regToken.FeatureLevels.Count + ")");
                m_regToken.NumberOfFeatureLevels = (byte)m_regToken.FeatureLevels.Count;
            }

            // remove only if present
            if (!m_regToken.FeatureLevels.Contains(levelToRemove))
            {
                Logger.LogMsg(LOG_LEVEL_e.LFL_SUCCESS, ".. TokenMgmt: Feature level " + levelToRemove.Major + "." + levelToRemove.Minor + " already removed from registry.");
                // An absent level returns the same 183 as a duplicate add, meaning the level is
                // already in the requested state. The registry is not touched.
                rc = ERROR_ALREADY_EXISTS;
            }
            else
            {

                // do the remove
                m_regToken.FeatureLevels.Remove(levelToRemove);
                // Removing the last level drops the count to zero. SetTokenInRegistry then deletes
                // the stored values, and the subkey too if nothing else remains in it, instead of
                // writing them.
                m_regToken.NumberOfFeatureLevels -= 1;
                rc = SetTokenInRegistry(m_regToken);

            }

            return rc;
        }

        #endregion

    } // class LicTokenMgmt

} // namespace IBM.Lib.xMgmtIntegrations.LicMgmt
