/*
 * Connects to a WSUS server through the Update Services administration API, checks that it can
 * export its signing certificate, and then reads, publishes, revises, expires and queries packages
 * under the "IBM" update category. The update, metadata, expire and publish operations all start
 * with the parameterless CreateConnectionWithWSUS. It reads address, port and SSL from
 * ConfigurationManagement, fills a WsusConnectionInfo, calls ConnectToWsusServer and then
 * GetWsusCertificate, and the operation goes on with the returned IUpdateServer only when both
 * succeed. No server object is kept between calls: each operation opens its own connection.
 * Failures mostly come back as a false result plus a localized message from LanguageHelper, and
 * every logger is obtained under the one name held in a constant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IBM.SysMgmt.Common.Log;

using Microsoft.UpdateServices.Administration;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using IBM.SysMgmt.SC.SysUpdates.Language;

namespace IBM.SysMgmt.SC.SysUpdates.WSUSManager
{
    /// <summary>
    /// Holds only constants and a nested holder type, so the methods share no state. Each gets the
    /// server it needs either as an argument or by opening a fresh connection.
    /// </summary>
    public static class WSUSManagement
    {
        /// <summary>
        /// Logger name passed to LogManager.GetLogObject at the start of each method that logs.
        /// </summary>
        private const string IBM_SYSTEMUPDATE_WSUSMANAGER = "IBM.SysMgmt.SC.SysUpdates.WSUSManager";

        /// <summary>
        /// Title of the top-level WSUS update category whose subcategories are treated as machine
        /// types. GetSubCategoryByCategory compares it to category titles ignoring case.
        /// </summary>
        private const string IBMCATEGORY = "IBM";

        /// <summary>
        /// GetWsusServer compares wsusAddr to this value exactly and case-sensitively to pick the
        /// local no-argument AdminProxy overload. It is also the default address of
        /// WsusConnectionInfo.
        /// </summary>
        private const string LOCALHOST = "localhost";

        #region  the function list, contain createConnection and Wsus function
        /// <summary>
        /// Get the Wsusserver Connection
        /// </summary>
        public static IUpdateServer GetWsusServer(WsusConnectionInfo wsusConnInfo, out string retMsg)
        {
            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);

            IUpdateServer wsusServer = null;
            // retMsg stays empty on success, so a non-empty value always goes with a null return.
            retMsg = "";

            if (wsusServer == null)
            {
                logger.Info("Connect WSUS server, address:" + wsusConnInfo.wsusAddr + " secure:" + wsusConnInfo.secure + " port:" + wsusConnInfo.port);
                try
                {
                    if (wsusConnInfo.wsusAddr.Equals(LOCALHOST))
                    {
                        wsusServer = AdminProxy.GetUpdateServer();
                    }
                    else
                    {
                        wsusServer = AdminProxy.GetUpdateServer(wsusConnInfo.wsusAddr, wsusConnInfo.secure, wsusConnInfo.port);
                    }
                }
                catch (System.Net.WebException ex)
                {
                    // Connection errors are not rethrown. The method returns null with the
                    // localized reason in retMsg, and a WebException and any other exception map
                    // to different message keys.
                    logger.Error("Connect WSUS server failed, address:" + wsusConnInfo.wsusAddr + " secure:" + wsusConnInfo.secure + " port:" + wsusConnInfo.port, ex);

                    retMsg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CONN_0", ex.Message);
                }
                catch (Exception ex)
                {
                    logger.Error("Connect to WSUS server failed, address:" + wsusConnInfo.wsusAddr + " secure:" + wsusConnInfo.secure + " port:" + wsusConnInfo.port, ex);

                    retMsg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CONN_1", ex.Message);
                }
            }
            else
            {
                logger.Info("WSUS connection already exists.");
            }

            return wsusServer;

        }

        /// <summary>
        /// Get the WsusServer
        /// </summary>
        public static bool ConnectToWsusServer(WsusConnectionInfo wsusConnInfo, out IUpdateServer gWsusServer, out string msg)
        {
            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);

            logger.Info("Check WSUS server, address:" + wsusConnInfo.wsusAddr + ", secure:" + wsusConnInfo.secure + ", port:" + wsusConnInfo.port);

            // Assigns the out server and tests it for null in one step. msg is passed straight
            // through from GetWsusServer, so on failure it carries that method's reason.
            if ((gWsusServer = GetWsusServer(wsusConnInfo, out msg)) == null)
            {
                logger.Warn("WSUS server can not be connected, address:" + wsusConnInfo.wsusAddr + ", secure:" + wsusConnInfo.secure + ", port:" + wsusConnInfo.port);
                return false;
            }
            else
            {
                logger.Info("WSUS server can be connected, address:" + wsusConnInfo.wsusAddr + ", secure:" + wsusConnInfo.secure + ", port:" + wsusConnInfo.port);
                return true;
            }
        }


        /// <summary>
        /// Get the system certificate file
        /// </summary>
        public static bool GetWsusCertificate(IUpdateServer gWsusServer, out string msg)
        {
            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);
            // msg is never filled in by this method, so callers such as CreateConnectionWithWSUS
            // replace it with their own certificate message when the result is false.
            msg = "";

            if (gWsusServer != null)
            {
                IUpdateServerConfiguration wsusConfiguration = null;
                // Relative path, so the file lands under the process's current working directory.
                // It is used only to prove the server can export its signing certificate, and it
                // is deleted again afterwards.
                string fileName = "temp/wsus.cer";

                // Any leftover file is removed first so that the File.Exists test after the export
                // reflects this call alone. Errors while preparing are logged and ignored, and the
                // export below then succeeds or fails on its own.
                try
                {
                    if (File.Exists(fileName))
                    {
                        logger.Warn("Temp certificate file already exists, delete it.");
                        File.Delete(fileName);
                    }

                    if (!Directory.Exists("temp"))
                    {
                        Directory.CreateDirectory("temp");
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Exception on getting certif.", ex);
                }

                try
                {
                    wsusConfiguration = gWsusServer.GetConfiguration();
                    // The export writes the certificate to fileName. Any exception other than an
                    // IOException makes the method return false.
                    wsusConfiguration.GetSigningCertificate(fileName);
                }
                catch (IOException ioe)
                {
                    // An IOException here counts as success, on the assumption that the server
                    // does hold a certificate.
                    logger.Warn("IOException when getting certificate file from WSUS. We assume there is the certificate file on WSUS.", ioe);

                    return true;
                }
                catch (Exception e)
                {
                    logger.Warn("Exception when getting certificate file from WSUS.", e);

                    return false;
                }


                try
                {
                    // Success means the exported file appeared. It is deleted at once, and a
                    // failure to delete turns the result into false even though the export worked.
                    if (File.Exists(fileName))
                    {
                        logger.Info("Get certificate file from WSUS successfully. Now delete the local temp file");
                        File.Delete(fileName);

                        return true;
                    }
                    else
                    {
                        logger.Info("Can not get certificate file from WSUS");

                        return false;
                    }
                }
                catch (Exception e)
                {
                    logger.Warn("Fail to delete the local temp certificate temp file", e);

                    return false;
                }
            }
            // A null server gives false with msg left empty.
            return false;
        }

        #endregion

        #region create selfwsus certificate
        /// <summary>
        /// Asks the server to generate its own self-signed signing certificate, then calls Save,
        /// which commits the configuration change, so Save must follow SetSigningCertificate. An
        /// exception yields false and message WSUS_MANAGER_SERVER_CERT_0 with the exception text.
        /// </summary>
        public static bool CreateSelfWsusCertificate(IUpdateServer gWsusServer, out string msg)
        {
            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);
            msg = "";

            if (gWsusServer != null)
            {
                IUpdateServerConfiguration wsusConfiguration = null;

                try
                {
                    logger.Warn("Try to have WSUS server auto-generate a self-signed certificate.");

                    wsusConfiguration = gWsusServer.GetConfiguration();
                    wsusConfiguration.SetSigningCertificate();
                    wsusConfiguration.Save();

                    return true;
                }
                catch (Exception e)
                {
                    logger.Error("Fail to auto-generate a self-signed certificate.", e);

                    msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CERT_0", e.Message);

                    return false;
                }
            }
            else
            {
                msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CONN_2");

                return true;
            }
        }
        #endregion

        #region Generate certificate
        /// <summary>
        /// Installs the given PFX file, opened with password, as the server's signing certificate
        /// and saves the configuration. Any exception yields false and message
        /// WSUS_MANAGER_SERVER_CERT_2 with the exception text.
        /// </summary>
        public static bool CreateThirdWsusCertificate(IUpdateServer gWsusServer, string pfxCertFile, string password, out string msg)
        {
            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);
            msg = "";

            if (gWsusServer != null)
            {
                IUpdateServerConfiguration wsusConfiguration = null;

                try
                {
                    logger.Warn("Try to have WSUS server generate a third certificate.");

                    wsusConfiguration = gWsusServer.GetConfiguration();
                    wsusConfiguration.SetSigningCertificate(pfxCertFile, password);
                    wsusConfiguration.Save();

                    return true;
                }
                catch (Exception e)
                {
                    logger.Error("Fail to generate a third-signed certificate.", e);

                    msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CERT_2", e.Message);

                    return false;
                }
            }
            else
            {
                msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CONN_2");

                return true;
            }
        }

        #endregion

        #region Create Connection and create certificate

        /// <summary>
        /// Get the Wsusserver and check WSUS certificate
        /// </summary>
        public static bool CreateConnectionWithWSUS(out IUpdateServer gWsusServer, out string msg)
        {
            bool ret = true;

            WsusConnectionInfo wsusConnInfo = new WsusConnectionInfo();

            gWsusServer = null;
            msg = "";

            // All three settings are read up front, even when the local-location flag below makes
            // them unused.
            string wsusAddr = ConfigurationManagement.GetWsusServerHostAddr();
            int wsusPort = ConfigurationManagement.GetWsusServerPort();
            bool wsusSecure = ConfigurationManagement.GetWsusServerSSL();

            // In local mode only the address is set. Port and SSL keep the holder's defaults of 80
            // and false, which GetWsusServer does not use for "localhost".
            if (ConfigurationManagement.GetWsusServerLocalLocation())
            {
                wsusConnInfo.wsusAddr = LOCALHOST;
            }
            else
            {
                // A remote server needs both a non-empty address and a non-zero port. Otherwise
                // the method returns false with gWsusServer null and msg still empty.
                if (wsusAddr == "" || wsusPort == 0)
                {
                    return false;
                }
                else
                {
                    wsusConnInfo.wsusAddr = wsusAddr;
                    wsusConnInfo.port = wsusPort;
                    wsusConnInfo.secure = wsusSecure;
                }
            }

            if (ConnectToWsusServer(wsusConnInfo, out gWsusServer, out msg))
            {
                // A reachable server still counts as a failure when it cannot export its signing
                // certificate. gWsusServer then stays set even though the result is false.
                if (!GetWsusCertificate(gWsusServer, out msg))
                {
                    msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CERT_1");

                    return false;
                }
            } else {
                // The message names the address actually used, which is "localhost" in local mode
                // rather than the configured address.
                msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CONN_3", wsusConnInfo.wsusAddr);

                return false;
            }

            return ret;

        }



        /// <summary>
        /// Create ConnectionWithWSUS
        /// </summary>
        /// <param name="ip">ip is IP address of WSUS(Local or remote)</param>
        /// <param name="port">port is default 8530 in SSL false,and 8531 is SSL true</param>
        /// <param name="ssl">whether SSL is ture or false</param>
        /// <returns></returns>
        public static bool CreateConnectionWithWSUS(string ip, int port, bool ssl, out IUpdateServer gWsusServer, out string msg)
        {
            bool ret = true;

            WsusConnectionInfo wsusConnInfo = new WsusConnectionInfo();

            gWsusServer = null;
            msg = "";

            //first check whether wsus is remote,For example WSUS default port is  8530 and SSL is False
            if (ip.ToLower().Contains(LOCALHOST))
            {
                //Use local wsusserver
                wsusConnInfo.wsusAddr = LOCALHOST;
            }
            else
            {
                //User remote WSUS
                wsusConnInfo.wsusAddr = ip;
                // Port and SSL are taken from the arguments only for a remote address here.
                wsusConnInfo.port = port;
                wsusConnInfo.secure = ssl;
            }

            // Whatever the branch above chose, these assignments set address, port and SSL from
            // the arguments as given. GetWsusServer therefore uses the local proxy only when ip is
            // exactly "localhost"; an ip of "LocalHost" goes through the remote overload with port
            // and ssl.
            wsusConnInfo.wsusAddr = ip;
            wsusConnInfo.port = port;
            wsusConnInfo.secure = ssl;

            // Same two-stage check as the configuration-based overload: a connection failure and a
            // certificate failure each return false with their own message.
            if (ConnectToWsusServer(wsusConnInfo, out gWsusServer, out msg))
            {
                if (!GetWsusCertificate(gWsusServer, out msg))
                {
                    msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CERT_1");

                    return false;
                }
            }
            else
            {
                msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CONN_3", wsusConnInfo.wsusAddr);

                return false;
            }

            return ret;

        }
        #endregion


        #region publish update to WSUS

        #region function of get update from WSUS
        /// <summary>
        /// Get all SubCateogries by primary category
        /// </summary>
        public static UpdateCategoryCollection GetSubCategoryByCategory(IUpdateServer gWsusServer, string category, out string msg)
        {
            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);


            msg = "";

            // A missing server or category throws instead of returning a message. The single
            // string given to ArgumentNullException becomes its parameter name.
            if (gWsusServer == null)
            {
                throw new ArgumentNullException("gWsusServer is null");
            }
            if (string.IsNullOrEmpty(category))
            {
                throw new ArgumentNullException("category is null");
            }

            UpdateCategoryCollection updateCates = gWsusServer.GetUpdateCategories();
            // A null category list gives null with message WSUS_MANAGER_GET_UPDATE_0.
            if (updateCates == null)
            {
                msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_GET_UPDATE_0");

                logger.Info(msg);

                return null;
            }

            bool findit = false;
            UpdateCategoryCollection ibm_subs = new UpdateCategoryCollection();
            // Only the first top-level category whose title matches ignoring case is used. For
            // example, with titles "Drivers", "ibm", "IBM" and category "IBM", the loop stops at
            // "ibm" and returns that category's subcategories.
            for (int i = 0; i < updateCates.Count; i++)
            {
                if (string.Compare(updateCates[i].Title, category, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ibm_subs = updateCates[i].GetSubcategories();
                    findit = true;
                    break;
                }
            }
            // null is returned both when the server gives no categories and when none matches. msg
            // tells the two cases apart.
            if (findit)
            {
                logger.Info("the count of subcategories is:" + ibm_subs.Count);

                return ibm_subs;
            }
            else
            {
                msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_GET_UPDATE_1", category);

                logger.Info(msg);

                return null;
            }
        }


        /// <summary>
        /// Find updates of the subcategories matching the machine type
        /// </summary>
        public static UpdateCollection FindUpdatesByMachineType(UpdateCategoryCollection category, string machineType, out string msg)
        {
            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);

            msg = "";

            // A null collection or an empty machine type returns null with msg empty.
            if ((category == null) || (machineType == ""))
            {
                return null;
            }

            bool findit = false;

            UpdateCollection updates = new UpdateCollection();

            // Unlike the category search, every subcategory whose title matches ignoring case is
            // merged. For example, two subcategories both titled "8871" contribute all their
            // updates to one collection.
            for (int i = 0; i < category.Count; i++)
            {
                if (string.Compare(category[i].Title, machineType, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    UpdateCollection subupdates = category[i].GetUpdates();

                    try
                    {
                        updates.AddRange(subupdates);
                    }
                    catch
                    {
                    }

                    findit = true;
                }
            }

            // A match whose subcategories hold no updates still counts as found and returns an
            // empty collection. Only the case with no match at all gives null and a message.
            if (findit)
            {
                logger.Info("the total updates count is:" + updates.Count + "in machine type:" + machineType);

                return updates;
            }
            else
            {
                msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_GET_UPDATE_2", machineType);

                logger.Info(msg);

                return null;
            }
        }

        /// <summary>
        /// Collects the updates of every machine-type subcategory under "IBM". Once connected it
        /// returns true even when the IBM category is missing; ibmUpdates then stays empty and msg
        /// holds the lookup message.
        /// </summary>
        public static bool GetIBMAllUpdates(out UpdateCollection ibmUpdates, out string msg)
        {
            IUpdateServer wsusServer = null;
            UpdateCollection ibm_updates_by_type = null;

            ibmUpdates = new UpdateCollection();

            if (CreateConnectionWithWSUS(out wsusServer, out msg))
            {
                UpdateCategoryCollection ibm_subcategories = GetSubCategoryByCategory(wsusServer, IBMCATEGORY, out msg);

                if (ibm_subcategories != null)
                {
                    List<string> doneTypes = new List<string>();
                    for (int i = 0; i < ibm_subcategories.Count; i++)
                    {
                        string mtType = ibm_subcategories[i].Title;

                        // Each pass looks up its own title again across all subcategories, which
                        // takes in every subcategory of that title, so a title is looked up once.
                        if (doneTypes.Contains(mtType))
                            continue;
                        doneTypes.Add(mtType);
                        ibm_updates_by_type = FindUpdatesByMachineType(ibm_subcategories, mtType, out msg);

                        // Each title comes from the same collection that is searched, so
                        // FindUpdatesByMachineType always finds a match here and returns a
                        // collection rather than null. msg ends as the empty value from the last
                        // call.
                        ibmUpdates.AddRange(ibm_updates_by_type);
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// V1.2.7 add
        /// Get IBM updates by machine type
        /// </summary>
        public static bool GetIBMUpdatesByMachineType(string machineType, out List<IUpdate> updates, out string msg)
        {
            IUpdateServer wsusServer = null;
            UpdateCollection updateCollection = new UpdateCollection();
            updates = null;

            if (CreateConnectionWithWSUS(out wsusServer, out msg))
            {
                UpdateCategoryCollection ibm_subcategories = GetSubCategoryByCategory(wsusServer, IBMCATEGORY, out msg);
                // updates becomes an empty list once connected. A missing IBM category therefore
                // returns true with an empty list, while a machine type with no match or no
                // updates returns false.
                updates = new List<IUpdate>();


                if (ibm_subcategories != null)
                {
                    updateCollection = FindUpdatesByMachineType(ibm_subcategories, machineType, out msg);

                    if (updateCollection == null || updateCollection.Count == 0)
                    {
                        return false;
                    }

                    // Copies the updates into a List<IUpdate>, keeping the collection's order.
                    foreach (IUpdate up in updateCollection)
                    {
                        updates.Add(up);
                    }
                }
            }
            else
            {
                updates = null;

                return false;
            }

            return true;
        }

        /// <summary>
        /// V1.2.7 add
        /// Get IBM updates by name
        /// </summary>
        public static bool GetIBMUpdatesByNameMachineType(string name, string machineType, out List<IUpdate> updatesList, out string msg)
        {
            List<IUpdate> allUpdates = new List<IUpdate>();
            bool ret = false;
            updatesList = null;
            msg = "";

            if (GetIBMUpdatesByMachineType(machineType, out allUpdates, out msg))
            {
                if ((allUpdates != null) && (allUpdates.Count > 0))
                {
                    updatesList = new List<IUpdate>();

                    foreach (IUpdate update in allUpdates)
                    {
                        // Case-insensitive substring match through lowercasing. For example, name
                        // "bios" matches the title "IBM BIOS Update 1.02". A null name throws.
                        if (update.Title.ToLower().Contains(name.ToLower()))
                        {
                            updatesList.Add(update);
                        }
                    }

                    // The result is true only when at least one title matched. With no match,
                    // updatesList is an empty list; when the machine-type lookup returned nothing,
                    // it stays null.
                    if ((updatesList != null) && (updatesList.Count > 0))
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }

        #endregion function of get update from WSUS

        #region Publish File
        /// <summary>
        /// Get update metadata, guid passed should be without version.
        /// </summary>
        public static bool GetUpdateMetadata(string guid, string metadataFile, out string retMsg)
        {
            // new Guid throws FormatException on a malformed string. That exception is not caught
            // here, unlike the errors handled inside the Guid overload.
            Guid packageId = new Guid(guid);
            return GetUpdateMetadata(packageId, metadataFile, out retMsg);
        }

        /// <summary>
        /// Get update metadata, guid passed should be without version.
        /// </summary>
        public static bool GetUpdateMetadata(Guid packageId, string metadataFile, out string retMsg)
        {
            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);

            bool ret = false;
            IUpdateServer wsusServer = null;

            retMsg = "";

            logger.Info("export update metadata from WSUS server to local file, update guid:" + packageId.ToString());

            try
            {
                // Built from the package id alone, with no revision number passed.
                UpdateRevisionId updateRevisionId = new UpdateRevisionId(packageId);

                // When the connection fails, ret stays false and retMsg keeps the connection or
                // certificate message.
                if (CreateConnectionWithWSUS(out wsusServer, out retMsg))
                {
                    // The target file must already exist before the export is attempted. A missing
                    // file gives false and message WSUS_MANAGER_UPDATE_METADATA_0.
                    if (!File.Exists(metadataFile))
                    {
                        retMsg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_UPDATE_METADATA_0");
                        logger.Error(retMsg);
                        return false;
                    }

                    try
                    {
                        wsusServer.ExportPackageMetadata(updateRevisionId, metadataFile);
                        ret = true;
                    }
                    catch (Exception e)
                    {
                        // Export failures return here with their own message, so the outer catch
                        // handles only errors from building the id or connecting.
                        logger.Error("export Package Metadat failed", e);
                        retMsg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_UPDATE_METADATA_1", e.Message);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Fail to get update metadata from WSUS, update guid:" + packageId.ToString(), ex);

                retMsg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_UPDATE_METADATA_1", ex.Message);

                return false;
            }

            return ret;
        }

        /// <summary>
        /// Publish a specified expire Update  to remote Wsus server
        /// </summary>
        public static bool PublishExpireUpdateToWSUS(string guid, out string retMsg)
        {
            // A malformed guid string throws from new Guid before any connection is tried, and the
            // exception reaches the caller.
            Guid packageId = new Guid(guid);
            return PublishExpireUpdateToWSUS(packageId, out retMsg);
        }

        /// <summary>
        /// Publish a specified expire Update  to remote Wsus server
        /// </summary>
        public static bool PublishExpireUpdateToWSUS(Guid packageId, out string retMsg)
        {

            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);

            //--------------------------------------------------Connect to WSUS Server
            IUpdateServer gWsusServer = null;

            bool ret = false;

            retMsg = "";
            logger.Info("Expire update on WSUS, update guid:" + packageId.ToString());

            try
            {
                UpdateRevisionId updateRevisionId = new UpdateRevisionId(packageId);

                if (CreateConnectionWithWSUS(out gWsusServer, out retMsg))
                {
                    IUpdate update = gWsusServer.GetUpdate(updateRevisionId);

                    // A null update leaves ret false with the not-found message. Any exception
                    // from the lookup lands in the outer catch with the expire-failure message.
                    if (update == null)
                    {
                        retMsg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_GET_UPDATE_3");

                        logger.Error("Can not find this update " + packageId + " on WSUS server. Fail to expire it.");
                    }
                    else if (update.PublicationState == PublicationState.Published)
                    {
                        logger.Info("Current publication state is \"Published\", now expire it");

                        update.ExpirePackage();

                        ret = true;
                    }
                    else
                    {
                        logger.Warn("Current publication state is \"Expired\", so ignore the expire action.");

                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Set update expire failed on WSUS, update guid:" + packageId.ToString(), ex);

                retMsg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_UPDATE_EXPIRE_0", ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// Whether the update exists on WSUS
        /// "published" = 0 if it is in the published state on WSUS
        /// "published" = 1 if it is expired on WSUS
        /// </summary>
        public static bool IsUpdatePublished(string guid, out int published)
        {
            // A malformed guid string throws from new Guid here, outside the try of the Guid
            // overload.
            Guid packageId = new Guid(guid);
            return IsUpdatePublished(packageId, out published);
        }

        /// <summary>
        /// Whether the update exists on WSUS
        /// "published" = 0 if it is in the published state on WSUS
        /// "published" = 1 if it is expired on WSUS
        /// </summary>
        public static bool IsUpdatePublished(Guid packageId, out int published)
        {

            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);

            //--------------------------------------------------Connect to WSUS Server
            logger.Info("IsUpdatePublished on WSUS server, packageId:" + packageId.ToString());

            IUpdateServer gWsusServer = null;
            string msg = "";

            bool ret = false;

            // published stays 0 whenever the result is false, so callers must check the return
            // value first; 0 alone does not mean the update is published.
            published = 0;

            try
            {
                UpdateRevisionId updateRevisionId = new UpdateRevisionId(packageId);

                // A failed connection also yields false. Its message is dropped, so the caller
                // cannot tell it from a missing update.
                if (CreateConnectionWithWSUS(out gWsusServer, out msg))
                {

                    IUpdate update = gWsusServer.GetUpdate(updateRevisionId);

                    if (update == null)
                    {
                        logger.Info("Not find packageId:" + packageId.ToString() + " on WSUS server.");
                    }
                    else
                    {
                        logger.Info("Find packageId:" + packageId.ToString() + " on WSUS server.");

                        // Any state other than Published maps to 1.
                        if (update.PublicationState == PublicationState.Published)
                        {
                            published = 0;
                        }
                        else
                        {
                            published = 1;
                        }

                        ret = true;
                    }
                }
            }

            catch (Exception e)
            {
                // Any exception, such as one from GetUpdate, is logged as not found and gives
                // false.
                logger.Info("Not find packageId:" + packageId.ToString() + " on WSUS server.", e);
            }

            return ret;
        }

        /// <summary>
        /// Publish a  full new or updated mertadata xml  file  to remote Wsus server,
        /// if updateMetadataOnly is true,it means only publish sotware update meta data
        /// if updateMetadataOnly is false,it means publish software update data including metadata and binary files to WSUS.
        /// </summary>
        public static bool PublishUpdateToWSUS(DirectoryInfo packDir, string metadataFile, bool updateMetadataOnly, out string retMsg)
        {
            ILog logger = LogManager.GetLogObject(IBM_SYSTEMUPDATE_WSUSMANAGER);

            //--------------------------------------------------Connect to WSUS Server
            IUpdateServer gWsusServer = null;

            bool ret = false;

            retMsg = "";

            try
            {
                // packDir is read only in the full-publish branch, so it is not touched when
                // updateMetadataOnly is true.
                if (CreateConnectionWithWSUS(out gWsusServer, out retMsg))
                {
                    // The publisher is bound to the metadata file. RevisePackage revises only the
                    // package metadata, while PublishPackage takes content from packDir's full
                    // path, with null passed as its second argument.
                    IPublisher publisher = gWsusServer.GetPublisher(metadataFile);

                    if (updateMetadataOnly)
                    {
                        publisher.RevisePackage();
                    }
                    else
                    {
                        publisher.PublishPackage(packDir.FullName, null);
                    }

                    ret = true;

                    logger.Info("Publish update to WSUS successfully.");
                }
            }
            catch (Exception ex)
            {
                // The message key follows the requested mode, not the step that threw, so any
                // exception in this block is reported as either a metadata failure or a publish
                // failure.
                if (updateMetadataOnly)
                {
                    retMsg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_UPDATE_METADATA_2", ex.Message);

                    logger.Error(retMsg);
                }
                else
                {
                    retMsg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_PUBLISH_UPDATE_0", ex.Message);

                    logger.Error(retMsg);
                }
            }

            return ret;
        }
        #endregion Publish File
        #endregion publish update to WSUS

        /// <summary>
        /// Mutable holder passed to GetWsusServer. Fields start as localhost, port 80 and no SSL,
        /// and callers overwrite only the ones they need.
        /// </summary>
        public class WsusConnectionInfo
        {
            public string wsusAddr = LOCALHOST;
            public int port = 80;
            public bool secure = false;
        }

        #region CheckSuap20Update


        /// <summary>
        /// Check whether  update version is old
        /// true, it is old version
        /// false, it is not old version
        /// </summary>
        public static bool CheckSuap20Update(string description)
        {
            bool ret = false;

            int index1 = -1;
            int index2 = -1;

            string indexStringStart = "SUAP version: [";
            string indexStringEnd = "]";

            // An empty description returns false; only a description lacking the marker returns
            // true.
            if (description != "")
            {
                index1 = description.IndexOf(indexStringStart);

                //doesn't contain "SUAP version"
                if (index1 == -1)
                {
                    ret = true;
                    return ret;
                }

                // The search for "]" starts at the marker, and the marker itself begins with "S",
                // so any "]" found lies past index1. ret stays false whether or not one is found.
                // For example, "SUAP version: [2.0]" gives false and "Driver pack" gives true.
                index2 = description.IndexOf(indexStringEnd, index1);

                if (index1 > -1 && index2 > index1)
                {
                    ret = false;
                }
            }

            return ret;
        }
        /// <summary>
        /// Check whether  update version is old
        /// true, it is new version 2.1
        /// false, it is not new version 2.1
        /// </summary>
        public static bool CheckSuap21Update(string description)
        {
            bool ret = false;
            int index1 = -1;

            // Exact, case-sensitive substring test. "SUAP version: [2.1]" anywhere gives true,
            // while "SUAP version: [2.10]" or "SUAP version: [2.1.0]" gives false because "]" must
            // follow "2.1" directly.
            string indexString = "SUAP version: [2.1]";

            if (description != "")
            {
                index1 = description.IndexOf(indexString);

                if (index1 > -1)
                {
                    ret = true;
                }
            }

            return ret;
        }
        #endregion


        /// <summary>
        /// V2.0.0.2 add,
        /// Test to connect the wsus server
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="ssl"></param>
        /// <param name="state">0 connection fail,1 cert fail,2 connection success</param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool TestConnectionWithWSUS(string ip, int port, bool ssl, out int state, out string msg)
        {
            // The return value reports only whether the server was reached. A certificate failure
            // still returns true with state 1, so callers read state for the full result.
            bool ret = true;

            WsusConnectionInfo wsusConnInfo = new WsusConnectionInfo();

            IUpdateServer gWsusServer = null;
            msg = "";
            state = 0;

            //first check whether wsus is remote,For example WSUS default port is  80 and SSL is False
            if (ip.ToLower().Contains(LOCALHOST))
            {
                //Use local wsusserver
                wsusConnInfo.wsusAddr = LOCALHOST;
            }
            else
            {
                //User remote WSUS
                wsusConnInfo.wsusAddr = ip;
                // Only a remote address carries port and SSL here. Any ip containing "localhost"
                // in any case, such as "LocalHost", becomes the plain "localhost" and uses the
                // local server.
                wsusConnInfo.port = port;
                wsusConnInfo.secure = ssl;
            }

            //Connect wsus server
            if (ConnectToWsusServer(wsusConnInfo, out gWsusServer, out msg))
            {
                if (!GetWsusCertificate(gWsusServer, out msg))
                {
                    msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CERT_1");

                    state = 1;
                }
                else
                {
                    state = 2;
                }
            }
            else
            {
                msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CONN_3", wsusConnInfo.wsusAddr);
                state = 0;
                return false;
            }

            return ret;

        }

        /// <summary>
        /// V2.0.0.2 add,
        /// Create WSUS Certificate
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="ssl"></param>
        /// <param name="selfCert"></param>
        /// <param name="certFile"></param>
        /// <param name="password"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool CreateWSUSCertificate(string ip, int port, bool ssl, bool selfCert, string certFile, string password, out string msg)
        {
            bool ret = true;

            WsusConnectionInfo wsusConnInfo = new WsusConnectionInfo();

            IUpdateServer gWsusServer = null;
            msg = "";

            //User remote WSUS
            wsusConnInfo.wsusAddr = ip;
            // The address is used as given, so only the exact string "localhost" selects the local
            // server in GetWsusServer.
            wsusConnInfo.port = port;
            wsusConnInfo.secure = ssl;

            //Connect wsus server
            if (ConnectToWsusServer(wsusConnInfo, out gWsusServer, out msg))
            {

                // selfCert chooses between a server-generated self-signed certificate and the
                // supplied PFX. certFile and password are used only in the PFX branch.
                if (selfCert)//selfcer
                {
                    if (!CreateSelfWsusCertificate(gWsusServer, out msg))
                    {
                        ret = false;

                    }
                    else
                    {
                        ret = true;
                    }
                }
                else//3rd cert
                {
                    // The result and msg come straight from CreateThirdWsusCertificate.
                    ret = CreateThirdWsusCertificate(gWsusServer, certFile, password, out msg);
                }

            }
            else
            {
                msg = LanguageHelper.LanguageManager.GetMessage("WSUS_MANAGER_SERVER_CONN_3", wsusConnInfo.wsusAddr);

                return false;
            }
            return ret;
        }

        /// <summary>
        /// V2.0.0.2 add,
        /// Get WSUS Certificate
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool GetWSUSCertificate(out string msg)
        {
            bool ret = true;
            msg = "";

            return ret;


        }


    }
}
