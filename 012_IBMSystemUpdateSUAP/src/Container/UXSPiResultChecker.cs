/*
 * Turns the two result files from a UXSPi run into one return code and one history record.
 * co_result.xml is parsed into co_package_table and up_result.xml into up_package_table, both
 * keyed by update ID. A registry key under SOFTWARE\IBM\SystemUpdate\SUAP\Updates is written with
 * Applicable false for each package marked SELECTED 0, and with Applicable true for each
 * successful install. When co_result.xml lists exactly one package, the return code comes from
 * that package; otherwise it is success unless input is missing or malformed. CheckResult then
 * appends a DeploymentUpdate entry to de_result.xml, reading the tables CheckUpdateResult filled,
 * so the two must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Collections;

using IBM.SystemUpdate.SUAP.Log;
using IBM.SystemUpdate.SUAP.Common;
using Microsoft.Win32;
using System.Management;
using System.Net;

namespace IBM.SystemUpdate.SUAP.Container
{
    /// <summary>
    /// This class is used to disposite the result from co_result.xml and up_result.xml
    /// the returned result will be the one of these below:
    /// 0 - success
    /// 11 - not applicable
    /// 12 - not selected
    /// 13 - pre_reqs
    /// 14 - unknown error
    /// 30 - UXSPi error
    /// </summary>
    class UXSPiResultChecker
    {
        private struct UXSPReturnState
        {
            public static bool not_applicable = false;
            public static bool pre_reqs = false;
            public static bool unknown_error = false;
            public static bool not_selected = false;
        }

        /// <summary>
        /// One CHILDUPDATE element of a co_result.xml package, filled by ParseChildUpdate.
        /// </summary>
        public struct ChildUpdate
        {
            public string cname;
            public string cnew_version;
            public string cinstalled;
        }
        /// <summary>
        /// One PACKAGE from co_result.xml. selected keeps the SELECTED text as read, and the code
        /// treats exactly "0" as unselected. Fields whose element is absent stay null.
        /// </summary>
        public struct CoPackage
        {
            public string name;
            public string severity;
            public string reboot;
            public string update_id;
            public string new_version;
            public string installed;
            public List<ChildUpdate> child_update;
            public string selected;
        }
        /// <summary>
        /// One PACKAGE from up_result.xml. status is stored after RegularStringBySpace, and rcode
        /// stays 0 when there is no RCODE element.
        /// </summary>
        public struct UpPackage
        {
            public string update_id;
            public string name;
            public string new_version;
            public string reboot;
            public string status;
            public int rcode;
        }
        /// <summary>
        /// Null until set through CoResultXmlPath or UpResultXmlPath. CheckUpdateResult replaces a
        /// null with the default file under %SystemDrive%\IBM_Support, so an override must be set
        /// before CheckResult.
        /// </summary>
        private string co_result_xml_path = null;
        private string up_result_xml_path = null;
        /// <summary>
        /// Keyed by update_id, with CoPackage or UpPackage values. Hashtable.Add throws on a null
        /// or repeated key, and that ends the load in CheckUpdateResult's catch.
        /// </summary>
        private Hashtable co_package_table = null;
        private Hashtable up_package_table = null;
        ILog log = LogManager.GetLogObject("Update_Container");  

        public UXSPiResultChecker()
        {
            co_package_table = new Hashtable();
            up_package_table = new Hashtable();
        }

        /// <summary>
        /// de_result.xml is written for every code CheckUpdateResult returns, error codes included.
        /// The bool from WriteDeploymentXML is discarded, so a failed write does not change the
        /// returned code.
        /// </summary>
        public int CheckResult(string updateId)
        {
            int ret = this.CheckUpdateResult();
            this.WriteDeploymentXML(ret,updateId);
            return ret;
        }

        /// <summary>
        /// Returns ToolError.UXSPI_ERROR when input is missing or cannot be read; otherwise it
        /// returns one of the Individual codes.
        /// </summary>
        private int CheckUpdateResult()
        {
            string sys_path = Environment.ExpandEnvironmentVariables("%SystemDrive%");
            if (co_result_xml_path == null)
            {
                co_result_xml_path = sys_path + "\\IBM_Support\\co_result.xml";
            }
            // A missing file makes LoadCoResult throw FileNotFoundException, and a missing
            // COMPARISON root gives a null navigator; both end in the catch. A root whose first
            // child is not CONTENT returns false instead. Each case returns UXSPI_ERROR before any
            // registry write.
            try
            {
                if (!LoadCoResult(co_result_xml_path))
                {
                    log.Error("Can not load co_result.xml!!!");
                    log.Warn("Now return UXSPI_ERROR: " + UpdateReturnCode.ToolError.UXSPI_ERROR);
                    return UpdateReturnCode.ToolError.UXSPI_ERROR;
                }     
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
                log.Warn("Now return UXSPI_ERROR: " + UpdateReturnCode.ToolError.UXSPI_ERROR);
                return UpdateReturnCode.ToolError.UXSPI_ERROR;
            }
            bool unselect = false;

            //Checking co_result.xml to see if any updates are shown as unselected
            int co_package_count = co_package_table.Count;
            int unselect_count = 0;
            // Unselected packages are written to the registry before up_result.xml is read, so
            // these keys stay written even when the method later returns UXSPI_ERROR.
            foreach (DictionaryEntry m in co_package_table)
            {
                CoPackage c_package = (CoPackage)m.Value;
                if (c_package.selected == "0")
                {
                    unselect_count++;
                    unselect = true;
                    // Metadata is read from a file named after the update ID. Its Name and
                    // Version, not the values in co_result.xml, go into the registry.
                    MateData mate_data = ParseMateDataXML.ParseMateDataFromXML(c_package.update_id + ".xml");
                    //here extract the key with version from index.xml
                    string update_key;
                    try
                    {
                        // When UpdateKeyExtract throws, the package NAME becomes the registry
                        // subkey, and the run goes on after logging the exception.
                        update_key = StringNormalizor.UpdateKeyExtract(c_package.update_id, c_package.new_version);
                    }
                    catch (Exception e)
                    {
                        log.Warn("Exception occur when extract update key, try to use update name",e);
                        update_key = c_package.name;
                    }
                    log.Info("unselected update: " + c_package.update_id);
                    //write registry
                    string reg_target_path = @"SOFTWARE\IBM\SystemUpdate\SUAP\Updates\" + update_key;
                    log.Info("Create REG path: " + reg_target_path);
                    RegistryEdit.SetTargetPath(reg_target_path);
                    log.Info("Set REG value: UpdateID->" + c_package.update_id);
                    RegistryEdit.SetKeyValue("UpdateID", c_package.update_id);
                    //use the value from index.xml other than the value from co_result.xml
                    log.Info("Set REG value: Name->" + mate_data.Name);
                    RegistryEdit.SetKeyValue("Name", mate_data.Name);
                    log.Info("Set REG value: Version->" + StringNormalizor.VersionNormalize(mate_data.Version));
                    RegistryEdit.SetKeyValue("Version", StringNormalizor.VersionNormalize(mate_data.Version));
                    log.Info("Set REG value: Applicable->false,indicate that this update has not been installed on client.");
                    RegistryEdit.SetKeyValue("Applicable", "false");
                    // Each key is opened with SetTargetPath and closed before the next package, so
                    // only one target path is open at a time.
                    RegistryEdit.CloseTargetPath();
                    log.Info("Close REG operation.");
                }
            }


            if (up_result_xml_path == null)
            {
                up_result_xml_path = sys_path + "\\IBM_Support\\up_result.xml";
            }
            //up_result.xml will not be created if all updates have selected=0
            bool up_loaded;
            try
            {
                // A malformed up_result.xml (no UPDATE root, a non-numeric RCODE, a duplicate
                // UPDATEID) is a UXSPi error, as a malformed co_result.xml is.
                up_loaded = LoadUpResult(up_result_xml_path);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
                log.Warn("Now return UXSPI_ERROR: " + UpdateReturnCode.ToolError.UXSPI_ERROR);
                return UpdateReturnCode.ToolError.UXSPI_ERROR;
            }
            if(up_loaded)
            {
                foreach (DictionaryEntry n in up_package_table)
                {
                    UpPackage u_package = (UpPackage)n.Value;
                    //here two conditions are all for success since rc 171 is translated to "install did not succeed not applicable to this system configuration" in the update_log.txt
                    if (u_package.rcode == UpdateReturnCode.UXSPIInstallRcode.UXSPI_SUCCESS || u_package.status == "Successfully Installed")
                    {
                        MateData mate_data = ParseMateDataXML.ParseMateDataFromXML(u_package.update_id + ".xml");
                        string update_key;
                        try
                        {
                            update_key = StringNormalizor.UpdateKeyExtract(u_package.update_id, u_package.new_version);
                        }
                        catch (Exception e)
                        {
                            log.Warn("Exception occur when extract update key, try to use update name", e);
                            update_key = u_package.name;
                        }

                        //write registry
                        string reg_target_path = @"SOFTWARE\IBM\SystemUpdate\SUAP\Updates\" + update_key;
                        log.Info("Successfully installed update: " + u_package.update_id);
                        log.Info("Create REG path: " + reg_target_path);
                        RegistryEdit.SetTargetPath(reg_target_path);
                        log.Info("Set REG value: UpdateID->" + u_package.update_id);
                        RegistryEdit.SetKeyValue("UpdateID", u_package.update_id);
                        log.Info("Set REG value: Name->" + mate_data.Name);
                        RegistryEdit.SetKeyValue("Name", mate_data.Name);
                        log.Info("Set REG value: Version->" + StringNormalizor.VersionNormalize(mate_data.Version));
                        RegistryEdit.SetKeyValue("Version", StringNormalizor.VersionNormalize(mate_data.Version));
                        log.Info("Set REG value: Applicable->true, indicate that this update has been installed on client.");
                        RegistryEdit.SetKeyValue("Applicable", "true");
                        RegistryEdit.CloseTargetPath();
                        log.Info("Close REG operation.");
                    }
                }
            }
            else
            {
                // A missing or CONTENT-less up_result.xml is accepted only when at least one
                // package was unselected; otherwise it is an error.
                if (unselect)
                {
                    log.Warn("up_result.xml not found, cause the update is unselected");
                }
                else
                {
                    log.Error("up_result.xml not found, but UXSPi works well, was the xml file deleted unexpectedly?");
                    return UpdateReturnCode.ToolError.UXSPI_ERROR;
                }
            }
            //here is to warn of that some error may occur, the item of up_result.xml is lower than it in co_result.xml and is unselected
            if (up_package_table.Count + unselect_count != co_package_count)
            {
                log.Warn("items in up_result.xml is not equal to items in co_result.xml subtract items unselected.");
                log.Warn("items in up_result.xml: " + up_package_table.Count);
                log.Warn("items in co_result.xml: " + co_package_table.Count);
                log.Warn("unselected items: " + unselect_count);
            }

            //Individual Update Situation
            if (co_package_table.Count == 1)
            {
                UpPackage result_up_package = new UpPackage();
                CoPackage result_co_package = new CoPackage();

                // The table has a single entry here, so the loop just takes that value.
                // up_package_table is read the same way below, once its count is confirmed as 1.
                foreach (DictionaryEntry m in co_package_table)
                {
                    result_co_package = (CoPackage)m.Value;
                }

                // An unselected single package returns NOT_SELECTED without consulting
                // up_result.xml.
                if (result_co_package.selected == "0")
                {
                    log.Warn("Individual Update: " + result_co_package.update_id + ", status: unselected");
                    return UpdateReturnCode.Individual.NOT_SELECTED;
                }
                else if (up_package_table.Count != 1)
                {
                    log.Error("Individual Update! selected from co_result.xml but up_result.xml dose not have just one update record!!");
                    log.Warn("Return UXSPi Error!");
                    return UpdateReturnCode.ToolError.UXSPI_ERROR;
                }

                foreach (DictionaryEntry n in up_package_table)
                {
                    result_up_package = (UpPackage)n.Value;
                }

                // The checks run in the order success, not applicable, prerequisites, so when
                // RCODE and STATUS disagree the earlier category wins. Example: an RCODE equal to
                // UXSPI_SUCCESS with the STATUS "Install did not succeed Pre-reqs were not met"
                // returns SUCCESS.
                if (result_up_package.rcode == UpdateReturnCode.UXSPIInstallRcode.UXSPI_SUCCESS || result_up_package.status == "Successfully Installed")
                {
                    log.Info("Individual Update: " + result_up_package.update_id + ", status: Successfully Installed");
                    return UpdateReturnCode.Individual.SUCCESS;
                }
                else if (result_up_package.rcode == UpdateReturnCode.UXSPIInstallRcode.UXSPI_NOT_APPLICABLE_TO_SYS_CONFIG || result_up_package.status == "Install did not succeed Update not applicable to this system configuration")
                {
                    log.Warn("Individual Update: " + result_up_package.update_id + ", status: Install did not succeed Update not applicable to this system configuration");
                    return UpdateReturnCode.Individual.NOT_APPLICABLE_TO_SYS_CONFIG;
                }
                else if (result_up_package.rcode == UpdateReturnCode.UXSPIInstallRcode.UXSPI_PREREQUISITE_NOT_MEET || result_up_package.status == "Install did not succeed Pre-reqs were not met")
                {
                    log.Warn("Individual Update: " + result_up_package.update_id + ", status: Install did not succeed Pre-reqs were not met");
                    return UpdateReturnCode.Individual.PRE_REQS_NOT_MET;
                }
                else
                {
                    // Any other combination of RCODE and STATUS is reported as FAILURE.
                    log.Warn("Individual Update: " + result_up_package.update_id + ", status: failed with unknown reason: " + result_up_package.status);
                    return UpdateReturnCode.Individual.FAILURE;
                }
            }
            // Reached only when co_result.xml has more than one package or none.
            return UpdateReturnCode.Individual.SUCCESS;
        }

        /// <summary>
        /// Overrides the default co_result.xml location; setting null brings back the default on
        /// the next check.
        /// </summary>
        public string CoResultXmlPath
        {
            get
            {
                return co_result_xml_path;
            }
            set
            {
                co_result_xml_path = value;
            }
        }

        public string UpResultXmlPath
        {
            get
            {
                return up_result_xml_path;
            }
            set
            {
                up_result_xml_path = value;
            }
        }

        /// <summary>
        /// Expects the navigator on the first child of a CHILDUPDATE element and walks its
        /// siblings. MoveToParent at the end leaves it on CHILDUPDATE, so the caller's sibling loop
        /// goes on from there. Unknown elements are logged by value and skipped.
        /// </summary>
        private ChildUpdate ParseChildUpdate(XPathNavigator navigator)
        {
            ChildUpdate c_update = new ChildUpdate();
            do
            {
                switch (navigator.Name)
                {
                    case "CNAME":
                        c_update.cname = navigator.Value;
                        break;
                    case "CNEWVERSION":
                        c_update.cnew_version = StringNormalizor.RegularStringByDeletion(navigator.Value);
                        break;
                    case "CINSTALLED":
                        c_update.cinstalled = navigator.Value;
                        break;
                    default:
                        log.Info("unknown upPackage node: " + navigator.Value);
                        break;
                }
            } while (navigator.MoveToNext());
            navigator.MoveToParent();
            return c_update;
        }

        /// <summary>
        /// Starts on a PACKAGE element and reads each child element by name, then moves back to
        /// PACKAGE so LoadCoResult can step to the next PACKAGE sibling. A repeated child element
        /// overwrites the earlier value, except CHILDUPDATE, which adds one list entry per element.
        /// </summary>
        private CoPackage ParseCoPackage(XPathNavigator navigator, Hashtable co_package_table)
        {
            CoPackage package = new CoPackage();
            package.child_update = new List<ChildUpdate>();
            navigator.MoveToFirstChild();
            do
            {
                switch (navigator.Name)
                {
                    case "NAME":
                        package.name = navigator.Value;
                        break;
                    case "SEVERITY":
                        package.severity = navigator.Value;
                        break;
                    case "REBOOT":
                        package.reboot = navigator.Value;
                        break;
                    case "UPDATEID":
                        package.update_id = navigator.Value;
                        break;
                    case "NEWVERSION":
                        package.new_version = navigator.Value;
                        break;
                    case "INSTALLED":
                        package.installed = navigator.Value;
                        break;
                    // ParseChildUpdate returns with the navigator back on this CHILDUPDATE
                    // element, so the MoveToNext below continues among the PACKAGE's children.
                    case "CHILDUPDATE":
                        navigator.MoveToFirstChild();
                        package.child_update.Add(ParseChildUpdate(navigator));
                        break;
                    case "SELECTED":
                        package.selected = navigator.Value;
                        break;
                    default:
                        log.Info("unknown upPackage node: " + navigator.Value);
                        break;
                }
            } while (navigator.MoveToNext());
            // The package is added only after all its children are read. A null UPDATEID makes
            // Hashtable.Add throw ArgumentNullException, and a repeated one throws
            // ArgumentException.
            co_package_table.Add(package.update_id, package);
            navigator.MoveToParent();
            return package;
        }

        /// <summary>
        /// Works like ParseCoPackage, but for an up_result.xml PACKAGE, which has no nested
        /// elements. The default case here logs the element name rather than its value.
        /// </summary>
        private UpPackage ParseUpPackage(XPathNavigator navigator, Hashtable up_package_table)
        {
            UpPackage package = new UpPackage();
            navigator.MoveToFirstChild();
            do
            {
                switch (navigator.Name)
                {
                    case "UPDATEID":
                        package.update_id = navigator.Value;
                        break;
                    case "NAME":
                        package.name = navigator.Value;
                        break;
                    case "NEWVERSION":
                        package.new_version = navigator.Value;
                        break;
                    case "REBOOT":
                        package.reboot = navigator.Value;
                        break;
                    case "STATUS":
                        package.status = StringNormalizor.RegularStringBySpace(navigator.Value);
                        break;
                    case "RCODE":
                        package.rcode = int.Parse(navigator.Value);
                        break;
                    default:
                        log.Info("unknown upPackage node: " + navigator.Name);
                        break;
                }
            } while (navigator.MoveToNext());
            navigator.MoveToParent();
            // Keyed by update_id. A null or repeated UPDATEID throws here, as in ParseCoPackage.
            up_package_table.Add(package.update_id, package);
            return package;
        }

        //load xml without resolving external resources
        private static XPathDocument OpenXPathDocument(string path)
        {
            // DTDs are parsed, so internal entity declarations are expanded, but with no resolver
            // no external DTD or entity is fetched. The reader is disposed after construction,
            // because XPathDocument loads the whole file into memory then.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(path, settings))
            {
                return new XPathDocument(reader);
            }
        }

        /// <summary>
        /// Returns false when the first child of COMPARISON is not CONTENT. It throws when the file
        /// or the COMPARISON root is missing. CheckUpdateResult maps all three cases to
        /// UXSPI_ERROR.
        /// </summary>
        private bool LoadCoResult(string co_result_path)
        {           
            if (!File.Exists(co_result_path))
            {
                throw new FileNotFoundException("co_result_path not found");
            }
            XPathDocument document = OpenXPathDocument(co_result_path);
            XPathNavigator navigator = document.CreateNavigator();
            XPathNavigator content_rootNode = navigator.SelectSingleNode("COMPARISON");
            if (content_rootNode.MoveToFirstChild())
            {
                if (content_rootNode.Name == "CONTENT")
                {
                    content_rootNode.MoveToChild("PACKAGE", String.Empty);
                    ParseCoPackage(content_rootNode, co_package_table);
                    // MoveToNext with a name skips siblings that are not PACKAGE. ParseCoPackage
                    // has already returned the navigator to the PACKAGE it read, so each package
                    // is parsed once.
                    while (content_rootNode.MoveToNext("PACKAGE", String.Empty))
                    {
                        ParseCoPackage(content_rootNode, co_package_table);
                    }
                    return true;
                }
                else
                {
                    //COMPARISON not have CONTENT node
                    return false;
                }
            }
            else
            {
                //COMPARISON not have any childnode
                return false;
            }
        }

        /// <summary>
        /// A missing file returns false rather than throwing, because CheckUpdateResult accepts an
        /// absent up_result.xml when updates were unselected. A missing UPDATE root still throws
        /// through the null navigator.
        /// </summary>
        private bool LoadUpResult(string up_result_path)
        {
            if (!File.Exists(up_result_path))
            {
                return false;
            }
            XPathDocument document = OpenXPathDocument(up_result_path);
            XPathNavigator navigator = document.CreateNavigator();
            XPathNavigator content_rootNode = navigator.SelectSingleNode("UPDATE");
            if (content_rootNode.MoveToFirstChild())
            {
                if (content_rootNode.Name == "CONTENT")
                {
                    content_rootNode.MoveToChild("PACKAGE", String.Empty);
                    ParseUpPackage(content_rootNode, up_package_table);
                    while (content_rootNode.MoveToNext("PACKAGE", String.Empty))
                    {
                        ParseUpPackage(content_rootNode, up_package_table);
                    }
                    return true;
                }
                else
                {
                    //UPDATE not have CONTENT node
                    return false;
                }
            }
            else
            {
                //UPDATE not have any childnode
                return false;
            }
        }

        //write deployment result to xml
        private bool WriteDeploymentXML(int result, string strUpdateId)
        {
            // write de_result.xml  
            log.Info("Writing de_result.xml starts.");
            // Becomes false when any step in the try throws, such as the DNS lookup, a WMI query,
            // a missing registry key or value, or a loaded file without
            // IBMDeploymentUpdateHistory/DeploymentList. The new record is then not saved.
            bool blnResult = true;
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, loading an existing de_result.xml fetches no external resources.
            xDoc.XmlResolver = null;
            XmlNode rootNode = null;

            // A fixed path on drive C, while the result files are found through %SystemDrive%.
            // XmlDocument.Save does not create folders, so the SUAP folder must already exist.
            string strDEXmlPath = "C:\\ibm_support\\SUAP\\de_result.xml";

            //change result code to string
            string strResult;
            // Individual and UXSP codes with the same meaning map to the same text, so the record
            // does not show which group a code came from. Any code not listed becomes UNKNOWN.
            switch (result)
            {
                case UpdateReturnCode.Individual.SUCCESS:
                    strResult = "SUCCESS";
                    break;
                case UpdateReturnCode.Individual.NOT_APPLICABLE_TO_SYS_CONFIG:
                    strResult = "NOT_APPLICABLE_TO_SYS_CONFIG";
                    break;
                case UpdateReturnCode.Individual.NOT_SELECTED:
                    strResult = "NOT_SELECTED";
                    break;
                case UpdateReturnCode.Individual.PRE_REQS_NOT_MET:
                    strResult = "PRE_REQS_NOT_MET";
                    break;
                case UpdateReturnCode.Individual.FAILURE:
                    strResult = "FAILURE";
                    break;
                case UpdateReturnCode.UXSP.NOT_APPLICABLE_TO_SYS_CONFIG:
                    strResult = "NOT_APPLICABLE_TO_SYS_CONFIG";
                    break;
                case UpdateReturnCode.UXSP.NOT_SELECTED:
                    strResult = "NOT_SELECTED";
                    break;
                case UpdateReturnCode.UXSP.NOT_APPLICABLE_TO_SYS_CONFIG_AND_NOT_SELECTED:
                    strResult = "NOT_APPLICABLE_TO_SYS_CONFIG_AND_NOT_SELECTED";
                    break;
                case UpdateReturnCode.UXSP.FAILURE:
                    strResult = "FAILURE";
                    break;
                case UpdateReturnCode.ToolError.UXSPI_ERROR:
                    strResult = "UXSPI_ERROR";
                    break;
                case UpdateReturnCode.ToolError.UPDATE_CONTAINER_ERROR:
                    strResult = "UPDATE_CONTAINER_ERROR";
                    break;
                default:
                    strResult = "UNKNOWN";
                    break;
            }

            try
            {

                //judge the de_result.xml is whether to exist or not 
                if (!(File.Exists(strDEXmlPath)))   //the file doesn't exist            

                {

                    // Create xml node head
                    XmlNode node = xDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                    // A new file gets a declaration, a root holding client details, and an empty
                    // DeploymentList, and is saved at once. The Load below reads it back, so new
                    // and existing files are handled the same way from there on.
                    xDoc.AppendChild(node);
                    XmlElement rootElem = xDoc.CreateElement("IBMDeploymentUpdateHistory");
                    xDoc.AppendChild(rootElem);

                    XmlElement cltiptag = xDoc.CreateElement("ClientIP");
                    string strClientHostName = Dns.GetHostName();
                    IPHostEntry ipEntry = Dns.GetHostEntry(strClientHostName);
                    // The first address returned for the host name is used, whatever its address
                    // family.
                    cltiptag.InnerText = ipEntry.AddressList[0].ToString();
                    rootElem.AppendChild(cltiptag);

                    XmlElement cltnametag = xDoc.CreateElement("ClientName");
                    cltnametag.InnerText = strClientHostName;
                    rootElem.AppendChild(cltnametag);

                    XmlElement cltostag = xDoc.CreateElement("ClientOS");
                    ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                    ManagementObjectCollection moc = mos.Get();
                    // When the query returns several objects, the last one with a non-null value
                    // wins; when none has one, the element stays empty.
                    foreach (ManagementObject mo in moc)
                    {
                        if (mo["Caption"] != null)
                        {
                            cltostag.InnerText = mo["Caption"].ToString();
                        }
                    }
                    rootElem.AppendChild(cltostag);

                    XmlElement cltmachinetypetag = xDoc.CreateElement("ClientMachineType");
                    mos = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
                    moc = mos.Get();
                    foreach (ManagementObject mo in moc)
                    {
                        if (mo["model"] != null)
                        {
                            cltmachinetypetag.InnerText = mo["model"].ToString();
                        }
                    }
                    rootElem.AppendChild(cltmachinetypetag);

                    XmlElement cltserialnumbertag = xDoc.CreateElement("ClientMachineSerialNumber");
                    mos = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
                    moc = mos.Get();
                    foreach (ManagementObject mo in moc)
                    {
                        if (mo["SerialNumber"] != null)
                        {
                            cltserialnumbertag.InnerText = mo["SerialNumber"].ToString();
                        }
                    }
                    rootElem.AppendChild(cltserialnumbertag);

                    //update xml
                    rootNode = xDoc.CreateElement("DeploymentList");
                    rootElem.AppendChild(rootNode);
                    xDoc.Save(strDEXmlPath);

                }

                // Loading replaces the document built above. SelectSingleNode returns null when an
                // existing file lacks this path, and the AppendChild calls then throw into the
                // catch.
                xDoc.Load(strDEXmlPath);
                rootNode = xDoc.SelectSingleNode("IBMDeploymentUpdateHistory/DeploymentList");

                // A per-package record is written only when co_result.xml held exactly one package
                // and the ID does not start with "sequence" in any letter case. Every other case
                // takes the summary record in the else branch, including an empty table after a
                // failed load.
                if ((co_package_table.Count == 1) && !(strUpdateId.ToLower().StartsWith("sequence")))
                {
                    foreach (DictionaryEntry m in co_package_table)
                    {
                        CoPackage c_package = (CoPackage)m.Value;

                        XmlElement depupdatetag = xDoc.CreateElement("DeploymentUpdate"); rootNode.AppendChild(depupdatetag);

                        XmlElement updateidtag = xDoc.CreateElement("UpdateID"); depupdatetag.AppendChild(updateidtag);
                        // The record's UpdateID is the ID passed by the caller, not the UPDATEID
                        // from co_result.xml.
                        updateidtag.InnerText = strUpdateId;

                        XmlElement updatenametag = xDoc.CreateElement("UpdateName"); depupdatetag.AppendChild(updatenametag);
                        updatenametag.InnerText = c_package.name;

                        // Together the two branches below use NEWVERSION when it is non-empty and
                        // otherwise look the ID up in up_result.xml. Example: selected "1" with an
                        // empty NEWVERSION takes the else branch, while selected "0" with a null
                        // NEWVERSION reaches the IsNullOrEmpty fallback; both end in
                        // getVersionFrUp_result.
                        XmlElement updateversiontag = xDoc.CreateElement("UpdateVersion"); depupdatetag.AppendChild(updateversiontag);
                        /*
                         * if update is not selected then new version is null ,need to use update version the same as update selected
                         */
                        if (c_package.selected == "0" || c_package.new_version != "")
                        {
                            updateversiontag.InnerText = c_package.new_version;
                            if (string.IsNullOrEmpty(updateversiontag.InnerText.ToString()))
                            {
                                updateversiontag.InnerText = getVersionFrUp_result(strUpdateId);
                            }
                        }
                        else
                        {
                            updateversiontag.InnerText = getVersionFrUp_result(strUpdateId);
                        }

                        XmlElement installtimetag = xDoc.CreateElement("InstallTime"); depupdatetag.AppendChild(installtimetag);
                        // Local time in the machine's long date and time formats, so the text
                        // depends on the culture.
                        installtimetag.InnerText = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString();

                        XmlElement deploymentresulttag = xDoc.CreateElement("DeploymentResult"); depupdatetag.AppendChild(deploymentresulttag);
                        // An unselected package is recorded as Not Required instead of the mapped
                        // result text.
                        if (c_package.selected == "0")
                        {
                            deploymentresulttag.InnerText = "Not Required";
                        }
                        else
                        {
                            deploymentresulttag.InnerText = strResult;
                        }

                        XmlElement logfoldertag = xDoc.CreateElement("LogFolder"); depupdatetag.AppendChild(logfoldertag);
                        // The folder is the caller's ID under a fixed C:\IBM_Support\SUAP path.
                        logfoldertag.InnerText = "C:\\IBM_Support\\SUAP\\" + strUpdateId;

                        XmlElement uxspiversiontag = xDoc.CreateElement("UXSPIVersion"); depupdatetag.AppendChild(uxspiversiontag);
                        RegistryKey rk = Registry.LocalMachine;
                        rk = rk.OpenSubKey(@"SOFTWARE\IBM\SystemUpdate\SUAP\UXSPi");
                        // OpenSubKey returns null for a missing key and GetValue returns null for
                        // a missing value. Either case throws here, and the record is not saved.
                        uxspiversiontag.InnerText = rk.GetValue("version").ToString();
                        rk.Close();

                        // In this branch UpdateContainer and HistoryContainerVersion stay empty;
                        // the summary branch fills UpdateContainer from the CONTAINER registry
                        // key.
                        XmlElement updatecontainertag = xDoc.CreateElement("UpdateContainer"); depupdatetag.AppendChild(updatecontainertag);

                        XmlElement HistoryContainerVersiontag = xDoc.CreateElement("HistoryContainerVersion"); depupdatetag.AppendChild(HistoryContainerVersiontag);
                    }
                }
                else
                {
                    //write one UpdateDeployment
                    XmlElement depupdatetag = xDoc.CreateElement("DeploymentUpdate"); rootNode.AppendChild(depupdatetag);

                    XmlElement updateidtag = xDoc.CreateElement("UpdateID"); depupdatetag.AppendChild(updateidtag);
                    updateidtag.InnerText = strUpdateId;

                    XmlElement updatenametag = xDoc.CreateElement("UpdateName"); depupdatetag.AppendChild(updatenametag);
                    // The same case-insensitive sequence test as above picks a fixed name, because
                    // no single package name applies.
                    if (strUpdateId.ToLower().StartsWith("sequence"))
                    {
                        updatenametag.InnerText = "Sequence Package";
                    }
                    else
                    {
                        updatenametag.InnerText = "UXSP Package";
                    }

                    XmlElement updateversiontag = xDoc.CreateElement("UpdateVersion"); depupdatetag.AppendChild(updateversiontag);
                    // The summary record carries no version.
                    updateversiontag.InnerText = "";

                    XmlElement installtimetag = xDoc.CreateElement("InstallTime"); depupdatetag.AppendChild(installtimetag);
                    installtimetag.InnerText = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString();

                    XmlElement deploymentresulttag = xDoc.CreateElement("DeploymentResult"); depupdatetag.AppendChild(deploymentresulttag);
                    deploymentresulttag.InnerText = strResult;

                    XmlElement logfoldertag = xDoc.CreateElement("LogFolder"); depupdatetag.AppendChild(logfoldertag);
                    logfoldertag.InnerText = "C:\\IBM_Support\\SUAP\\" + strUpdateId;

                    XmlElement uxspiversiontag = xDoc.CreateElement("UXSPIVersion"); depupdatetag.AppendChild(uxspiversiontag);
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBM\SystemUpdate\SUAP\UXSPi");
                    uxspiversiontag.InnerText = rk.GetValue("version").ToString();
                    rk.Close();

                    XmlElement updatecontainertag = xDoc.CreateElement("UpdateContainer"); depupdatetag.AppendChild(updatecontainertag);
                    // Reads the CONTAINER key's version the same way as the UXSPi one; a missing
                    // key or value throws into the catch.
                    rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IBM\SystemUpdate\SUAP\CONTAINER");
                    updatecontainertag.InnerText = rk.GetValue("version").ToString();
                    rk.Close();

                    XmlElement HistoryContainerVersiontag = xDoc.CreateElement("HistoryContainerVersion"); depupdatetag.AppendChild(HistoryContainerVersiontag);

                }

                // Reached only if every step above succeeded. The whole file is rewritten, with
                // the new DeploymentUpdate placed after the existing ones.
                xDoc.Save(strDEXmlPath);

            }
            catch (Exception e)
            {

                log.Error(e.ToString());
                log.Info("Writing de_result.xml ends.");
                blnResult = false;
            }
            log.Info("Writing de_result.xml ends.");
            return blnResult;

        }

        //find update version
        private String getVersionFrUp_result(string UpdateId)
        {
            // Compares the caller's ID with each package's update_id. It returns the NEWVERSION of
            // the match, or an empty string when nothing matches or up_result.xml was not loaded.
            // Keys are unique, so there is at most one match.
            string strUpdateVersion = string.Empty;
            foreach (DictionaryEntry m in up_package_table)
            {
                UpPackage package = (UpPackage)m.Value;
                if (package.update_id == UpdateId)
                {
                    strUpdateVersion = package.new_version;
                    break;
                }
            }
            return strUpdateVersion;
        }

    }

}
