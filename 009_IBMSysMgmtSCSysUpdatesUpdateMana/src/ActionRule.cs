/*
 * Builds the lists of actions and tabs for an update view and decides which ones are enabled, with
 * a tooltip explaining any that are not. GetActionList and GetTabList both do the same three steps
 * in order: RetrieveActionTabSetting reloads every item from ActionRule.xml in the installation
 * directory, ParseSelectedUpdates turns the selected updates into summary flags, and
 * JudgeActionCondition checks each item's condition bits against those flags, the network and the
 * license. All state is held in static fields that each call overwrites, so a returned list is
 * replaced by the next call to either method.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.Configuration;
using static IBM.SysMgmt.SC.SysUpdates.Language.LanguageHelper;
using IBM.SysMgmt.Common.License.EntitlementManager;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    public class ActionRule
    {
        #region Fields
        private const string IBM_SYSTEMUPDATE_UPDATEMANAGER = "IBM.SysMgmt.SC.SysUpdates.UpdateManager";
        private static ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);

        /// <summary>
        /// Bit flags for the XML "condition" attribute, which holds their sum; for example
        /// condition 12 means ANY_UPDATE (4) plus REMOTE_UPDATE (8). "musthave" instead holds one
        /// of 8, 16 or 64.
        /// </summary>
        private const int INTERNET_CONNECT = 1;
        private const int WSUS_CONNECT = 2;
        private const int ANY_UPDATE = 4;
        private const int REMOTE_UPDATE = 8;
        private const int LOCAL_UPDATE = 16;
        private const int MULTI_LOCAL_UPDATE = 32;
        private const int WSUS_UPDATE = 64;
        private const int LICENSE_ACTIVE = 128;

        /// <summary>
        /// Tooltip texts are looked up once, when the type is first used, so a language change
        /// afterwards is not reflected here.
        /// </summary>
        private static readonly string TIP_INTERNET_CONNECT = LanguageManager.GetMessage("TIP_INTERNET_CONNECT"); 
        private static readonly string TIP_WSUS_CONNECT = LanguageManager.GetMessage("TIP_WSUS_CONNECT"); 
        private static readonly string TIP_ANY_UPDATE = LanguageManager.GetMessage("TIP_ANY_UPDATE"); 
        private static readonly string TIP_REMOTE_UPDATE = LanguageManager.GetMessage("TIP_REMOTE_UPDATE"); 
        private static readonly string TIP_LOCAL_UPDATE = LanguageManager.GetMessage("TIP_LOCAL_UPDATE"); 
        private static readonly string TIP_MULTI_LOCAL_UPDATE = LanguageManager.GetMessage("TIP_MULTI_LOCAL_UPDATE"); 
        private static readonly string TIP_WSUS_UPDATE = LanguageManager.GetMessage("TIP_WSUS_UPDATE");
        private static readonly string TIP_LICENSE_ACTIVE = LanguageManager.GetMessage("TIP_LICENSE_ACTIVE");    
        private static readonly string TIP_NON_LOCAL_UPDATE = LanguageManager.GetMessage("TIP_NON_LOCAL_UPDATE");
        private static readonly string TIP_NON_REMOTE_UPDATE = LanguageManager.GetMessage("TIP_NON_REMOTE_UPDATE");
        private static readonly string TIP_NON_WSUS_UPDATE = LanguageManager.GetMessage("TIP_NON_WSUS_UPDATE");

        /// <summary>
        /// Machine type from the last public call, used by ParseSelectedUpdates to look up WSUS
        /// updates.
        /// </summary>
        private static string mt;
        private static string ACTION_XML
        {
            get { return "ActionRule.xml"; }
        }

        /// <summary>
        /// Rebuilt from the XML on every GetActionList or GetTabList call, which also replaces the
        /// list returned by any earlier call.
        /// </summary>
        private static List<ActionRule.ActionItem> actionList = null;
        private static List<ActionRule.ActionItem> tabList = null;

        private static List<UpdateIdentity> upList = null;
        /// <summary>
        /// The is* flags mean at least one selected update has that kind of id; the no* flags mean
        /// at least one lacks it, so both can be true at once.
        /// </summary>
        private static bool isAnyUpdateSelected = false;
        private static bool isLocalUpdateSelected = false;
        private static bool isMultiLocalUpdateSelected = false;
        private static bool isRemoteUpdateSelected = false;
        private static bool isWsusUpdateSelected = false;
        private static bool noLocalUpdateSelected = false;
        private static bool noRemoteUpdateSelected = false;
        private static bool noWsusUpdateSelected = false;
        #endregion

        #region Internal struct
        /// <summary>
        /// One action or tab, as read from the XML. enable and tip are outputs filled by
        /// JudgeActionCondition.
        /// </summary>
        public class ActionItem
        {
            public string id;
            public string name;

            public bool enable = true;
            public string tip;

            /// <summary>
            /// Bitmask of the constants above. It is set to 0 when the attribute cannot be parsed,
            /// which leaves the item enabled with no checks.
            /// </summary>
            internal int condition = -1;
            /// <summary>
            /// -1 means no must-have check. Tabs never read this attribute, so it stays -1 for
            /// them.
            /// </summary>
            internal int musthave = -1;
        }
        #endregion

        #region API
        /// <summary>
        /// Returns the actions for machineType, each with enable and tip set for the given
        /// selection. A missing file or a failed read gives an empty list, because
        /// RetrieveActionTabSetting assigns fresh lists before it reads anything.
        /// </summary>
        public static List<ActionItem> GetActionList(string machineType, List<UpdateIdentity> updateList)
        {
            mt = machineType;
            upList = updateList;

            RetrieveActionTabSetting();
            if (actionList == null)
            {
                log.Error("Failed to get action list from xml, action list is null");
                actionList = new List<ActionItem>();
                return actionList;
            }

            ParseSelectedUpdates();

            foreach (ActionItem item in actionList)
            {
                // Resets the outputs before judging. JudgeActionCondition keeps enable false once
                // the license check clears it.
                item.enable = true;
                item.tip = "";
                JudgeActionCondition(item);
            }

            return actionList;
        }

        /// <summary>
        /// Same flow as GetActionList, but for the tabs section of the XML.
        /// </summary>
        public static List<ActionItem> GetTabList(string machineType, List<UpdateIdentity> updateList)
        {
            mt = machineType;
            upList = updateList;

            RetrieveActionTabSetting();
            if (tabList == null)
            {
                log.Error("Failed to get tab list from xml, tab list is null");
                tabList = new List<ActionItem>();
                return tabList;
            }

            ParseSelectedUpdates();

            foreach (ActionItem item in tabList)
            {
                JudgeActionCondition(item);
            }

            return tabList;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Rebuilds actionList and tabList from the XML. Any exception is caught and logged, so a
        /// failure partway leaves the items read so far. Either list can also end up empty when its
        /// section is missing.
        /// </summary>
        private static void RetrieveActionTabSetting()
        {
            log.Debug("Retrieve action/tab setting from " + ACTION_XML);

            actionList = new List<ActionItem>();
            tabList = new List<ActionItem>();

            string fileName = Path.Combine(ConfigurationManagement.GetInstallationPath(), ACTION_XML);
            try
            {
                if (File.Exists(fileName))
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // With no resolver, external entities and DTDs are not fetched. DTD markup
                    // inside the file is still allowed.
                    readerSettings.XmlResolver = null;
                    readerSettings.ValidationType = ValidationType.None;
                    readerSettings.ProhibitDtd = false;
                    XmlReader reader = XmlReader.Create(fileName, readerSettings);
                    
                    XPathDocument doc = new XPathDocument(reader);
                    // The XPathDocument has already loaded the whole file into memory, so the
                    // reader can be closed before navigating.
                    reader.Close();
                    XPathNavigator nav = doc.CreateNavigator();
                    XPathNavigator node = null;

                    // Also updates the shared global license flag as a side effect. That decides
                    // which of the two action sections is loaded.
                    ConfigurationManagement.globalLicenseFlag = LicenseEntitlement.CheckProductUseable();
                    if (ConfigurationManagement.globalLicenseFlag == true)
                    {
                        node = nav.SelectSingleNode("//ActionRules/LicenseActions");
                    }
                    else
                    {
                        node = nav.SelectSingleNode("//ActionRules/NoLicenseActions");
                    }
                    // MoveToFirstChild steps into the section, and MoveToNext walks its sibling
                    // nodes, one item per node.
                    if (node != null && node.MoveToFirstChild())
                    {
                        do
                        {
                            ActionRule.ActionItem item = new ActionRule.ActionItem();

                            item.id = node.GetAttribute("id", string.Empty);
                            // Action names are treated as message keys and localized. Tab names
                            // are stored as written in the XML.
                            item.name = LanguageManager.GetMessage(node.GetAttribute("name", string.Empty));
                            try { item.condition = int.Parse(node.GetAttribute("condition", string.Empty)); }
                            catch (Exception e) 
                            {
                                log.Error("Error to retrieve condition from xml, action xml: " + node.OuterXml + "\r\n", e);
                                item.condition = 0; 
                            }
                            try { item.musthave = int.Parse(node.GetAttribute("musthave", string.Empty)); }
                            catch (Exception e)
                            {
                                log.Error("Error to retrieve updates from xml, action xml: " + node.OuterXml + "\r\n", e);
                                // An action without a musthave attribute also lands here, since
                                // GetAttribute returns an empty string, which int.Parse rejects;
                                // it is logged and gets no must-have check.
                                item.musthave = -1;
                            }
                            item.enable = true;

                            actionList.Add(item);
                        }
                        while (node.MoveToNext());
                    }
                    else
                    {
                        log.Error("No Actions node found in xml file.");
                    }


                    node = nav.SelectSingleNode("//ActionRules/Tabs");
                    if (node != null && node.MoveToFirstChild())
                    {
                        do
                        {
                            ActionItem item = new ActionItem();

                            item.id = node.GetAttribute("id", string.Empty);
                            item.name = node.GetAttribute("name", string.Empty);
                            try { item.condition = int.Parse(node.GetAttribute("condition", string.Empty)); }
                            catch (Exception e)
                            {
                                log.Error("Error to retrieve condition from xml, tab xml: " + node.OuterXml + "\r\n", e);
                                item.condition = 0;
                            }
                            item.enable = true;

                            tabList.Add(item);
                        }
                        while (node.MoveToNext());
                    }
                    else
                    {
                        log.Error("No Tabs node found in xml file.");
                    }
                }
                else
                {
                    log.Error("File " + ACTION_XML + " is not found.");
                }
            }
            catch (Exception e)
            {
                log.Error("Error when retrieving action/tab setting from xml file.", e);
            }
        }

        /// <summary>
        /// Clears all flags and then recomputes them from upList. A null or empty list leaves every
        /// flag false, including the no* flags, so must-have checks pass while
        /// ANY/LOCAL/REMOTE/WSUS condition bits fail.
        /// </summary>
        private static void ParseSelectedUpdates()
        {
            isAnyUpdateSelected = false;
            isLocalUpdateSelected = false;
            isMultiLocalUpdateSelected = false;
            isRemoteUpdateSelected = false;
            isWsusUpdateSelected = false;
            noLocalUpdateSelected = false;
            noRemoteUpdateSelected = false;
            noWsusUpdateSelected = false;

            if (upList == null || upList.Count == 0) 
            {
                return;
            }

            // Example: update A has localId and a non-expired wsusId, and update B has only
            // remoteId. Then isAny, isLocal, isRemote and isWsus are true; noLocal (from B),
            // noRemote (from A) and noWsus (from B) are true; isMultiLocal stays false because
            // localCount is 1.
            isAnyUpdateSelected = true;
            int localCount = 0;
            foreach (UpdateIdentity ui in upList)
            {
                if (ui.localId != null && ui.localId.Length > 0)
                {
                    isLocalUpdateSelected = true;
                    localCount++;
                }
                else
                {
                    noLocalUpdateSelected = true;
                }

                if (ui.remoteId != null && ui.remoteId.Length > 0)
                {
                    isRemoteUpdateSelected = true;
                }
                else
                {
                    noRemoteUpdateSelected = true;
                }

                if (ui.wsusId != null && ui.wsusId.Length > 0)
                {
                    object wuObj;
                    // A WSUS id only counts when the lookup for this name, machine type and
                    // architecture returns a WsusUpdate.
                    UpdateManagement.GetUpdatesFromHashtable(ui.name, mt, ui.arch, Locations.WSUS, ui.wsusId, out wuObj);
                    if (wuObj != null && wuObj is WsusUpdate)
                    {
                        // An expired WSUS update sets neither isWsusUpdateSelected nor
                        // noWsusUpdateSelected for that entry.
                        if (((WsusUpdate)wuObj).IsExpired == Expired.NO)
                        {
                            isWsusUpdateSelected = true;
                        }
                    }
                    else
                    {
                        log.Error("Failed to GetUpdatesFromHashtable, name:" + ui.name + ", mt:" + mt + ", arch:" + ui.arch + ", location: WSUS, ID:" + ui.wsusId);
                        log.Error("Return obj: " + wuObj);
                        noWsusUpdateSelected = true;
                    }
                }
                else
                {
                    noWsusUpdateSelected = true;
                }

                // Becomes true as soon as a second update with a local id is counted, and stays
                // true for the rest of the loop.
                if (localCount > 1)
                {
                    isMultiLocalUpdateSelected = true;
                }
            }
        }

        /// <summary>
        /// Sets action.enable and action.tip. The license bit is checked first, and if it fails
        /// every other check is skipped, so the tip holds only the license text. Otherwise every
        /// set bit is checked even after one fails, so the tip lists all unmet conditions joined by
        /// '|'. Example: condition 5 with no internet and an empty selection gives enable false and
        /// tip TIP_INTERNET_CONNECT|TIP_ANY_UPDATE.
        /// </summary>
        private static void JudgeActionCondition(ActionItem action)
        {
            log.Debug("Judge action condition, id=" + action.id + " condition=" + action.condition);

            string tip = "";
            bool isSatisfy = false;

            if ((action.condition & LICENSE_ACTIVE) != 0)
            {
                isSatisfy = IsLicenseActived(action.id);
                action.enable = action.enable && isSatisfy;
                if (isSatisfy == false)
                {
                    tip += TIP_LICENSE_ACTIVE + "|";
                }
            }
            else
            {
                // Without the license bit, enable is forced true here, whatever value it had
                // before.
                action.enable = true;
            }

            if (action.enable == true)
            {
                if ((action.condition & INTERNET_CONNECT) != 0)
                {
                    // Internet and WSUS checks call out to UpdateManagement on every evaluation,
                    // so each item with these bits repeats the connection test.
                    isSatisfy = IsInternetConnection();
                    action.enable = action.enable && isSatisfy;
                    if (isSatisfy == false)
                    {
                        tip += TIP_INTERNET_CONNECT + "|";
                    }
                }

                if ((action.condition & WSUS_CONNECT) != 0)
                {
                    isSatisfy = IsWSUSConnection();
                    action.enable = action.enable && isSatisfy;
                    if (isSatisfy == false)
                    {
                        tip += TIP_WSUS_CONNECT + "|";
                    }
                }

                if ((action.condition & ANY_UPDATE) != 0)
                {
                    isSatisfy = IsAnyUpdateSelected();
                    action.enable = action.enable && isSatisfy;
                    if (isSatisfy == false)
                    {
                        tip += TIP_ANY_UPDATE + "|";
                    }
                }

                if ((action.condition & REMOTE_UPDATE) != 0)
                {
                    isSatisfy = IsRemoteUpdateSelected();
                    action.enable = action.enable && isSatisfy;
                    if (isSatisfy == false)
                    {
                        tip += TIP_REMOTE_UPDATE + "|";
                    }
                }

                if ((action.condition & LOCAL_UPDATE) != 0)
                {
                    isSatisfy = IsLocalUpdateSelected();
                    action.enable = action.enable && isSatisfy;
                    if (isSatisfy == false)
                    {
                        tip += TIP_LOCAL_UPDATE + "|";
                    }
                }

                if ((action.condition & MULTI_LOCAL_UPDATE) != 0)
                {
                    isSatisfy = IsMultiLocalUpdateSelected();
                    action.enable = action.enable && isSatisfy;
                    if (isSatisfy == false)
                    {
                        tip += TIP_MULTI_LOCAL_UPDATE + "|";
                    }
                }

                if ((action.condition & WSUS_UPDATE) != 0)
                {
                    isSatisfy = IsWSUSUpdateSelected();
                    action.enable = action.enable && isSatisfy;
                    if (isSatisfy == false)
                    {
                        tip += TIP_WSUS_UPDATE + "|";
                    }
                }

                // Runs only when every condition passed. A musthave value other than 8, 16 or 64
                // matches no case and leaves the action enabled.
                if (action.enable && action.musthave != -1)
                {
                    switch (action.musthave)
                    {
                        case LOCAL_UPDATE:
                            {
                                if (noLocalUpdateSelected == true)
                                {
                                    action.enable = false;
                                    tip += TIP_NON_LOCAL_UPDATE + "|";
                                }
                            }
                            break;
                        case REMOTE_UPDATE:
                            {
                                if (noRemoteUpdateSelected == true)
                                {
                                    action.enable = false;
                                    tip += TIP_NON_REMOTE_UPDATE + "|";
                                }
                            }
                            break;
                        case WSUS_UPDATE:
                            {
                                if (noWsusUpdateSelected == true)
                                {
                                    action.enable = false;
                                    tip += TIP_NON_WSUS_UPDATE + "|";
                                }
                            }
                            break;
                    }
                }
            }

            // Drops the trailing '|' added after the last reason.
            if (tip.Length > 0)
            {
                tip = tip.Remove(tip.Length - 1);
            }
            action.tip = tip;
        }

        internal static bool IsInternetConnection()
        {
            return UpdateManagement.CheckOutboundConnection();
        }

        internal static bool IsWSUSConnection()
        {
            int responseCode;
            string responseDescription;
            // Only the success result is used; the response code and description are discarded.
            return UpdateManagement.CheckWsusServerConnection(out responseCode, out responseDescription);
        }
        internal static bool IsAnyUpdateSelected()
        {
            return isAnyUpdateSelected;
        }
        internal static bool IsRemoteUpdateSelected()
        {
            return isRemoteUpdateSelected;
        }
        internal static bool IsLocalUpdateSelected()
        {
            return isLocalUpdateSelected;
        }
        internal static bool IsMultiLocalUpdateSelected()
        {
            return isMultiLocalUpdateSelected;
        }
        internal static bool IsWSUSUpdateSelected()
        {
            return isWsusUpdateSelected;
        }

        /// <summary>
        /// Maps specific action ids to premium feature names. Any other id counts as licensed, so
        /// the license bit never disables it.
        /// </summary>
        internal static bool IsLicenseActived(string feeId)
        {
            bool isAction = false;

            switch (feeId)
            {
                case "check_all_updates_IBM":
                    isAction = ConfigurationManagement.IfEnablePremiumFeature("Check_Remote_Updates");
                    break;
                case "check_selected_updates_IBM":
                    isAction = ConfigurationManagement.IfEnablePremiumFeature("Check_Remote_Updates");
                    break;
                case "download_publish_selected_updates":
                    isAction = ConfigurationManagement.IfEnablePremiumFeature("Check_Remote_Updates");
                    break;
                case "check_all_updates_WSUS":
                    isAction = ConfigurationManagement.IfEnablePremiumFeature("Check_WSUS_Updates");
                    break;
                case "check_selected_updates_WSUS":
                    isAction = ConfigurationManagement.IfEnablePremiumFeature("Check_WSUS_Updates");
                    break;
                default:
                    isAction = true;
                    break;
            }

            return isAction;
        }
        #endregion
    }
}
