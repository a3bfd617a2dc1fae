/*
 * Builds applicability rules as XML text from bar: condition elements and lar: And, Or and Not
 * wrappers, mostly by replacing placeholders in fixed templates and by concatenating strings. The
 * conditions cover WMI queries, Windows version, processor architecture, and registry value and
 * version checks under per-update subkeys. The installed and installable builders come in pairs
 * that are meant to be complements. All of them read the static downgrade flag, so set it before
 * any rule is generated. ParseXML pulls device IDs out of an update's XML file, and
 * CreateIUInstallableRule turns those IDs into PnP device WMI queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using IBM.SysMgmt.SC.SysUpdates.Container;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.Common.Log;

namespace IBM.SysMgmt.SC.SysUpdates.Publish
{   
    internal class SDPHelper
    {   
        /// <summary>
        /// Shared logger for the class; here it is only used for the fallback warning in
        /// GetUpdateKey.
        /// </summary>
        private static ILog log = LogManager.GetLogObject("Publish");
        /// <summary>
        /// Static, so it applies to every rule built afterwards until it is reset. When true, an
        /// installed rule needs an exact version match, and an installable rule also accepts a
        /// registry version greater than the target, so an older package can replace a newer one.
        /// </summary>
        private static bool bdowngrade = false;
        public static bool bDownGrade
        {
            get { return bdowngrade; }
            set { bdowngrade = value; }
        }
        /// <summary>
        /// Both values are put in verbatim with no XML escaping, so callers must pass text that is
        /// already valid inside a double-quoted attribute.
        /// </summary>
        public static String CreateBarWmi(String nspace, String query)
        {
            String template = "<bar:WmiQuery Namespace=\"_NAMESPACE_\" WqlQuery=\"_WQLQUERY_\"/>";
            String barWmi = template.Replace("_NAMESPACE_", nspace);
            barWmi = barWmi.Replace("_WQLQUERY_", query);
            return barWmi;            
        }

        /// <summary>
        /// This is a substring match on Win32_ComputerSystemProduct.Name. For example, "7979" gives
        /// LIKE '%7979%', which would also match any longer name that contains those digits.
        /// </summary>
        public static String CreateBarMachineType(String machineType)
        {
            String wmiquery = "SELECT Name FROM Win32_ComputerSystemProduct WHERE Name LIKE '%_MT_%'";
            String query = wmiquery.Replace("_MT_", machineType);
            return CreateBarWmi("root\\CIMV2", query);
        }

        /// <summary>
        /// Emits one EqualTo version element per OS, plus a second 6.1 element for Win2008R2X86_64,
        /// and cnt counts the elements emitted. [WindowsXP] gives a bare 5.1 element.
        /// [Win2008R2X86_64] gives a 6.0 and a 6.1 element with cnt 2, so they are wrapped in an
        /// Or. An empty list returns "".
        /// </summary>
        public static String CreateBarWinVers(List<OperatingSystemType> osList)
        {
            String result = "";
            int cnt = 0;
            WINVERSION winver;
            foreach (OperatingSystemType os in osList)
            {
                winver = ConvertWinVer(os);
                result += CreateBarWinVersion(winver);
                if (os == OperatingSystemType.Win2008R2X86_64)
                {
                    winver = ConvertWinVer(os, true);
                    result += CreateBarWinVersion(winver);
                    cnt++;
                }
                cnt++;
            }
            if (cnt > 1) //if os list count > 1, need a 'Or'
                result = "<lar:Or>" + result + "</lar:Or>";
            return result;
        }

        /// <summary>
        /// Returns 6.1 whenever the flag is set or the OS is Win2008R2X86_64, so that OS always
        /// maps to 6.1 here whatever the flag. Every other OS without the flag falls through to the
        /// one-argument mapping.
        /// </summary>
        public static WINVERSION ConvertWinVer(OperatingSystemType os, bool isWS08r2)
        {
            if (isWS08r2 || os == OperatingSystemType.Win2008R2X86_64)
            {
                WINVERSION winver;
                winver.major = "6";
                winver.minor = "1";
                return winver;
            }
            else
            {
                return ConvertWinVer(os);
            }
        }

        /// <summary>
        /// Starts at "0"/"0", so any OS value not listed in the switch yields version 0.0.
        /// </summary>
        public static WINVERSION ConvertWinVer(OperatingSystemType os)
        {
            WINVERSION winver;
            winver.major = "0";
            winver.minor = "0";
            switch (os)
            {
                case OperatingSystemType.Windows95:
                    winver.major = "4";
                    winver.minor = "0";
                    break;
                case OperatingSystemType.Windows98:
                    winver.major = "5";
                    winver.minor = "0";
                    break;
                case OperatingSystemType.WindowsMe:
                    winver.major = "5";
                    winver.minor = "2";
                    break;
                // Only the major version is set, so minor keeps its initial "0" and the result is
                // 5.0.
                case OperatingSystemType.WindowsNt:
                    winver.major = "5";
                    break;
                case OperatingSystemType.WindowsXP:
                    winver.major = "5";
                    winver.minor = "1";
                    break;
                case OperatingSystemType.Windows2000:
                    winver.major = "5";
                    winver.minor = "0";
                    break;
                case OperatingSystemType.Windows2003:
                    winver.major = "5";
                    winver.minor = "2";
                    break;
                case OperatingSystemType.WindowsVista:
                case OperatingSystemType.Windows2008:
                    winver.major = "6";
                    winver.minor = "0";
                    break;
                // The one-argument form gives 6.0 for this value; 6.1 only comes from the
                // two-argument overload, which is why callers emit both.
                case OperatingSystemType.Win2008R2X86_64:
                    winver.major = "6";
                    winver.minor = "0";
                    break;
                case OperatingSystemType.Windows7:
                    winver.major = "6";
                    winver.minor = "1";
                    break;
                case OperatingSystemType.Win2k12:
                    winver.major = "6";
                    winver.minor = "2";
                    break;
                // The IU and version/architecture builders never send ALL_OS here; they build
                // their own >= 5.2 condition for it instead.
                case OperatingSystemType.ALL_OS:
                    winver.major = "4";
                    winver.minor = "0";
                    break;
            }
            return winver;
        }

        /// <summary>
        /// Checks the Version value of the UXSP Updates subkey: it must exist and compare EqualTo
        /// the target in downgrade mode, or GreaterThanOrEqualTo otherwise. The normalized version
        /// is substituted once at the end, so both branches share the placeholder.
        /// </summary>
        public static String CreateUXSPInstalledRule(String version)
        {
            string strRegInstalled = "<lar:And><bar:RegValueExists Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\UXSP\" Value=\"Version\" Type=\"REG_SZ\"/>";
            if (bDownGrade)
            {
                strRegInstalled = strRegInstalled + "<bar:RegSzToVersion Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\UXSP\" Value=\"Version\" Comparison=\"EqualTo\" Data=\"_UXSP_VERSION_\"/></lar:And>";
            }
            else
            { 
                strRegInstalled = strRegInstalled + "<bar:RegSzToVersion Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\UXSP\" Value=\"Version\" Comparison=\"GreaterThanOrEqualTo\" Data=\"_UXSP_VERSION_\"/></lar:And>";

            }
            return strRegInstalled.Replace("_UXSP_VERSION_", VersionNormalizor(version));
        }

        /// <summary>
        /// The complement of CreateUXSPInstalledRule: installable when the Version value is missing
        /// or lower than the target. In downgrade mode a GreaterThan clause is added, so only an
        /// exact match is left out, which mirrors the EqualTo installed test.
        /// </summary>
        public static String CreateUXSPInstallableRule(String version)
        {
            string rule = "<lar:Or><lar:Not><bar:RegValueExists Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\UXSP\" Value=\"Version\" Type=\"REG_SZ\"/></lar:Not>" + "<bar:RegSzToVersion Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\UXSP\" Value=\"Version\" Comparison=\"LessThan\" Data=\"_UXSP_VERSION_\"/>";
            if (bdowngrade)
            {
                rule = rule + "<bar:RegSzToVersion Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\UXSP\" Value=\"Version\" Comparison=\"GreaterThan\" Data=\"_UXSP_VERSION_\"/>";
            }
            // The Or is closed after the optional clause so it wraps both two and three children.
            rule = rule+"</lar:Or>";
            return rule.Replace("_UXSP_VERSION_", VersionNormalizor(version));
        }

        /// <summary>
        /// Comparison is always EqualTo, so each element matches exactly one major.minor pair.
        /// </summary>
        public static String CreateBarWinVersion(WINVERSION winver)
        {
            String bar = "<bar:WindowsVersion Comparison=\"EqualTo\" MajorVersion=\"_WIN_MAJORVER_\" MinorVersion=\"_WIN_MINORVER_\"/>";
            String winBar = bar.Replace("_WIN_MAJORVER_", winver.major);
            winBar = winBar.Replace("_WIN_MINORVER_", winver.minor);
            return winBar;
        }
        public static String CreateBarWinVersionForAllOS()
        {
            // Uses a fixed 5.2 floor and takes no input, unlike CreateBarWinVersion.
            String bar = "<bar:WindowsVersion Comparison=\"GreaterThanOrEqualTo\" MajorVersion=\"_WIN_MAJORVER_\" MinorVersion=\"_WIN_MINORVER_\"/>"; //version greater than win2003
            String winBar = bar.Replace("_WIN_MAJORVER_", "5");
            winBar = winBar.Replace("_WIN_MINORVER_", "2");
            return winBar;
        }

        public static String CreatePreUXSPiInstalled()
        {            
            // PublishManager is called on every invocation, and its version is normalized before
            // it goes into the rule.
            string uxspiVersion = PublishManager.GetLatestUXSPiVersionFromWSUS();            
            uxspiVersion = VersionNormalizor(uxspiVersion);
            // The threshold is always GreaterThanOrEqualTo and does not depend on the downgrade
            // flag.
            return "<lar:And><bar:RegValueExists Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\UXSPI\" Value=\"Version\" Type=\"REG_SZ\"/>" + "<bar:RegSzToVersion Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\UXSPI\" Value=\"Version\" Comparison=\"GreaterThanOrEqualTo\" Data=\"" + uxspiVersion + "\"/>" + "</lar:And>";
        }

        //under IU, there are three kinds of InstallableWhen
        //OS Image, SEP, UX SP
        //now, the default single node contains compound ordered list, include os and SPF
        //it means, one node for all the non SPF packages, just like BIOS
        //another case, one node merged with os: SNMP+windows package
        //and another case, one node merged with driver: driver+UpdateEngineUtility
        //the purpose is for make all the IU installable on the specified node
        public static String CreateIUInstallable(List<OrderedInfo> orderedList, string machineType)
        {
            // The result always opens with an And that holds a WMI check on
            // Win32_ComputerSystem.Manufacturer. The only items used are those whose MachineType
            // equals machineType, and their fragments are ORed inside that And. With a null or
            // empty list, or with no matching item, the result is just the And around the
            // manufacturer check.
            string procArch = "<bar:Processor Architecture=\"_PROC_ARCH_\"/>";
            string installableRule = "<lar:And>" + "<bar:WmiQuery Namespace=\"root\\CIMV2\" WqlQuery=\"SELECT Manufacturer FROM Win32_ComputerSystem WHERE Manufacturer='IBM'\"/>";
            string generalInstallableRule = "";
            if (orderedList != null && orderedList.Count > 0)
            {
                foreach (OrderedInfo orderedItem in orderedList)
                {
                    //default orderList set machinetype as null, here for skip null process
                    if (orderedItem.MachineType.Equals(machineType))
                    {
                        // procArch is cleared and never restored. Once any matching item has
                        // ALL_ARCHITECTURE, every later item in the loop also gets no processor
                        // check, so item order affects the output.
                        if (orderedItem.OSArc == OSArchitecture.ALL_ARCHITECTURE)
                        {
                            procArch = ""; //don't check os arch
                        }

                        // Assignment rather than append: an ALL_OS item throws away the fragments
                        // of earlier items, while later items still append after it.
                        if (orderedItem.OSType == OperatingSystemType.ALL_OS)
                        {
                            generalInstallableRule = "<lar:And>";
                            generalInstallableRule += "<bar:WindowsVersion Comparison=\"GreaterThanOrEqualTo\" MajorVersion=\"5\" MinorVersion=\"2\"/>"; //>=win2003
                            generalInstallableRule += CreateBarMachineType(machineType);
                            generalInstallableRule += "</lar:And>";
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("<lar:And>");
                            // ConvertProcArch gives "9" for EM64T and "0" otherwise. If procArch
                            // was cleared, the Replace yields "" and no processor element is
                            // written.
                            sb.Append(procArch.Replace("_PROC_ARCH_", ConvertProcArch(orderedItem.OSArc)));
                            sb.Append(CreateBarWinVersion(ConvertWinVer(orderedItem.OSType)));
                            sb.Append(CreateBarMachineType(machineType));
                            sb.Append("</lar:And>");
                            // This is a second And for the same item, checking 6.1 instead of the
                            // mapping for Win2008R2X86_64. The Or around the items lets either one
                            // satisfy.
                            if (orderedItem.OSType == OperatingSystemType.Win2008R2X86_64)
                            {
                                sb.Append("<lar:And>");
                                sb.Append(procArch.Replace("_PROC_ARCH_", ConvertProcArch(orderedItem.OSArc)));
                                sb.Append(CreateBarWinVersion(ConvertWinVer(orderedItem.OSType, true)));
                                sb.Append(CreateBarMachineType(machineType));
                                sb.Append("</lar:And>");
                            }
                            generalInstallableRule += sb.ToString();
                        }
                    }
                }
                
                // Without this check, an empty Or would be written when no item matched or only
                // skipped items were seen.
                if (generalInstallableRule != "")
                {
                    installableRule = installableRule + "<lar:Or>" + generalInstallableRule + "</lar:Or>";
                }
            }            
            installableRule += "</lar:And>";
            return installableRule;
        }

        /// <summary>
        /// Same per-item shape as CreateIUInstallable, but there is no manufacturer check, and
        /// non-ALL_OS items carry no machine-type check. A null or empty list returns "". A
        /// non-empty list with no matching item returns an Or with no children, because the Or is
        /// opened before the loop.
        /// </summary>
        public static String CreateWinVersionAndArch(List<OrderedInfo> orderedList, string machineType)
        {
            string procArch = "<bar:Processor Architecture=\"_PROC_ARCH_\"/>";            
            string uxspiInstallable = "";
            if (orderedList != null && orderedList.Count > 0)
            {
                uxspiInstallable += "<lar:Or>";
                foreach (OrderedInfo orderedItem in orderedList)
                {
                    //default orderList set machinetype as null, here for skip null process
                    if (orderedItem.MachineType.Equals(machineType))
                    {
                        // Like CreateIUInstallable, the cleared processor check carries over to
                        // every later item.
                        if (orderedItem.OSArc == OSArchitecture.ALL_ARCHITECTURE)
                        {
                            procArch = ""; //don't check os arch
                        }
                        
                        if (orderedItem.OSType == OperatingSystemType.ALL_OS)
                        {
                            // Assignment discards the Or opened before the loop, so it reopens it
                            // here. The closing tag after the loop then balances it, and earlier
                            // matching items are dropped.
                            uxspiInstallable = "<lar:Or><lar:And>";
                            uxspiInstallable += "<bar:WindowsVersion Comparison=\"GreaterThanOrEqualTo\" MajorVersion=\"5\" MinorVersion=\"2\"/>"; //>=win2003
                            uxspiInstallable += CreateBarMachineType(machineType);
                            uxspiInstallable += "</lar:And>";
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("<lar:And>");
                            sb.Append(procArch.Replace("_PROC_ARCH_", ConvertProcArch(orderedItem.OSArc)));
                            sb.Append(CreateBarWinVersion(ConvertWinVer(orderedItem.OSType)));
                            sb.Append("</lar:And>");
                            if (orderedItem.OSType == OperatingSystemType.Win2008R2X86_64)
                            {
                                sb.Append("<lar:And>");
                                sb.Append(procArch.Replace("_PROC_ARCH_", ConvertProcArch(orderedItem.OSArc)));
                                sb.Append(CreateBarWinVersion(ConvertWinVer(orderedItem.OSType, true)));
                                sb.Append("</lar:And>");
                            }
                            // Each item's one or two And clauses become direct children of the
                            // outer Or.
                            uxspiInstallable += sb.ToString();
                        }
                    }                                      
                }
                // Closes the Or opened before the loop, or the one reopened by an ALL_OS item.
                uxspiInstallable += "</lar:Or>";
            }
            return uxspiInstallable;
        }

        /// <summary>
        /// Delegates unchanged, so SEP and IU packages share the same node-installability rule.
        /// </summary>
        public static String CreateSepInstallable(List<OrderedInfo> orderedList, string machineType)
        {
            return CreateIUInstallable(orderedList, machineType);
        }

        /// <summary>
        /// Keys are machine types, and values are expected to be List&lt;string&gt; of minimum SEP
        /// versions; a value of any other type throws InvalidCastException at the cast. A machine
        /// type with versions becomes And(WMI name LIKE, Or of per-version And(value exists,
        /// Version &gt;= v)). Without versions it becomes the WMI check alone. All machine-type
        /// fragments are ORed, and a null or empty table returns "".
        /// </summary>
        public static String CreateUXSPIPreRequest(Hashtable PreRequest)
        {
            string impression = "";
            if (PreRequest != null && PreRequest.Count > 0)
            {
                string target = "";
                foreach (string machinetype in PreRequest.Keys)
                {
                    // Reset for each key, so one machine type's clauses never leak into the next.
                    target = "";
                    List<string> versions = (List<string>)PreRequest[machinetype];
                    if (versions != null && versions.Count > 0)
                    {
                        for (int x = 0; x < versions.Count; x++)
                        {
                            string v = versions[x];
                            if (v != "")
                            {
                                v = VersionNormalizor(v);
                            }
                            else
                            {
                                v = "0.0.0.0";
                            }
                            target = target + "<lar:And>" + "<bar:RegValueExists Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"" + "SOFTWARE\\IBM\\SystemUpdate\\SUAP\\SEP" + "\" Value=\"Version\" Type=\"REG_SZ\"/><bar:RegSzToVersion Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"" + "SOFTWARE\\IBM\\SystemUpdate\\SUAP\\SEP" + "\" Value=\"Version\" Comparison=\"GreaterThanOrEqualTo\" Data=\"" + v + "\"/>" + "</lar:And>";
                        }
                        target = "<lar:Or>" + target + "</lar:Or>";
                        target = "<lar:And>" + "<bar:WmiQuery Namespace=\"root\\CIMV2\" WqlQuery=\"SELECT Name FROM Win32_ComputerSystemProduct WHERE Name LIKE '%" + machinetype + "%'\"/>" + target + "</lar:And>";
                    }
                    else
                    {
                        // With no versions, the mere WMI name match is enough for this machine
                        // type.
                        target = "<bar:WmiQuery Namespace=\"root\\CIMV2\" WqlQuery=\"SELECT Name FROM Win32_ComputerSystemProduct WHERE Name LIKE '%" + machinetype + "%'\"/>";
                    }
                    impression = impression + target;
                }
                impression = "<lar:Or>" + impression + "</lar:Or>";
                
            }
            return impression;
        }

        /// <summary>
        /// Gives "9" for EM64T and "0" for X86_32 and every other value, including
        /// ALL_ARCHITECTURE.
        /// </summary>
        public static String ConvertProcArch(OSArchitecture arch)
        {
            string procArch = "0"; //x86_32 
            switch (arch)
            {
                case OSArchitecture.X86_32:
                    procArch = "0";
                    break;
                case OSArchitecture.EM64T:
                    procArch = "9";
                    break;                
                default:
                    procArch = "0";
                    break;
             }
            return procArch;
        }

        /// <summary>
        /// Every version written into a rule passes through here, so changing
        /// StringNormalizor.VersionNormalize changes every comparison's data.
        /// </summary>
        public static String VersionNormalizor(string version)
        {            
            return StringNormalizor.VersionNormalize(version);
        }

        public static String BuildNumNormalizor(string buildnum) 
        { 
            return "123"; 
        }

        /// <summary>
        /// Installed means the per-update key exists, its Version compares EqualTo (downgrade) or
        /// GreaterThanOrEqualTo the target, and its "applicable" value is not "false". The target
        /// is update.Version, unless the workaround table has an entry for update.ID whose first
        /// element equals that version; then the second element is used, so the entry needs at
        /// least two elements.
        /// </summary>
        public static String CreateIUInstalledRule(Update update)
        {        
            string regInstalled = "<bar:RegKeyExists Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\_UPDATE_KEY_\"/>";     

            // If extraction fails, the key falls back to update.Name (see GetUpdateKey).
            string updateKey = GetUpdateKey(update);
           
            string version = update.Version;
            // This workaround lookup is repeated in the four update rule builders, so they all
            // pick the same target version for an update.
            Hashtable ht = PublishManager.GetWorkAroundUpdates();            
            if (ht != null && ht.Count > 0)
            {
                if (ht.ContainsKey(update.ID))
                {
                    List<string> fixverForName = (List<string>)ht[update.ID];
                    if (update.Version == fixverForName[0])
                    {
                       version = fixverForName[1];
                    }
                }
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("<lar:And>");
            sb.Append(regInstalled.Replace("_UPDATE_KEY_", updateKey));
            if (bDownGrade)
            {
                sb.Append(CreateRegVersionCompare(updateKey, version, "EqualTo"));
            }
            else
            {
                sb.Append(CreateRegVersionCompare(updateKey, version, "GreaterThanOrEqualTo"));
            }
            sb.Append("<lar:Not>");
            // A registry value "applicable" equal to "false" makes the update count as not
            // installed even when the version test passes.
            sb.Append(CreateRegSzCompare(updateKey, "applicable", "false", "EqualTo"));
            sb.Append("</lar:Not>");
            sb.Append("</lar:And>");
            return sb.ToString();
        }

        /// <summary>
        /// Installable means the key is missing or its Version is LessThan the target, with
        /// GreaterThan added in downgrade mode. If the update's XML lists device IDs, a second Or
        /// of PnP device queries is appended after the first. The two are siblings, not nested
        /// under a wrapper, so the result has two top-level elements. A null result from parsing
        /// and an empty list both leave only the first Or.
        /// </summary>
        public static String CreateIUInstallableRule(Update update)
        {            
            string regInstallable = "<bar:RegKeyExists Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\_UPDATE_KEY_\"/>";
            string bar = string.Empty;
            string updateKey = GetUpdateKey(update);

            List<string> ids = new List<string>();
            // The device ID file is FolderPath and XmlFile joined with a backslash.
            string xmlFile = update.FolderPath + "\\" + update.XmlFile;
            string version = update.Version;
            Hashtable ht = PublishManager.GetWorkAroundUpdates();
            if (ht != null && ht.Count > 0)
            {
                if (ht.ContainsKey(update.ID))
                {
                    List<string> fixverForName = (List<string>)ht[update.ID];
                    if (update.Version == fixverForName[0])
                    {
                        version = fixverForName[1];
                    }
                }
            }

             StringBuilder sb = new StringBuilder();
             sb.Append("<lar:Or>");
             sb.Append("<lar:Not>");
             sb.Append(regInstallable.Replace("_UPDATE_KEY_", updateKey));
             sb.Append("</lar:Not>");
             sb.Append(CreateRegVersionCompare(updateKey, version, "LessThan"));
            if(bdowngrade)
            { 
                sb.Append(CreateRegVersionCompare(updateKey, version, "GreaterThan"));
            }
             sb.Append("</lar:Or>");
            // The initial empty list is replaced by the parser's result, which is null on any read
            // or parse failure.
            ids = ParseXML.GetDeviceId(xmlFile);
            if (ids != null && ids.Count > 0)
            {                
                sb.Append("<lar:Or>");
                foreach (String id in ids)
                {
                    // fix problem on xml file, one & one \ should be convert to & and \\
                    string transId = id.Replace("&", "&amp;").Replace("\\", "\\\\");
                    // A substring match on Win32_PnPEntity.DeviceID, so the Or holds if any listed
                    // device ID appears in any device present.
                    bar = "<bar:WmiQuery Namespace=\"root\\CIMV2\" WqlQuery=\"SELECT DeviceID FROM win32_pnpentity WHERE DeviceID LIKE '%" + transId + "%'\"/>";
                    sb.Append(bar);                    
                }
                sb.Append("</lar:Or>");                
            }
            return sb.ToString();

        }

        /// <summary>
        /// Uses the fixed SEP subkey, not a per-update key, and always uses GreaterThanOrEqualTo,
        /// so the downgrade flag has no effect here. The workaround table can still replace the
        /// target version.
        /// </summary>
        public static String CreateSepInstalledRule(Update update)
        {
            string version = update.Version;
            Hashtable ht = PublishManager.GetWorkAroundUpdates();
            if (ht != null && ht.Count > 0)
            {
                if (ht.ContainsKey(update.ID))
                {
                    List<string> fixverForName = (List<string>)ht[update.ID];
                    if (update.Version == fixverForName[0])
                    {
                        version = fixverForName[1];
                    }
                }
            }
            // Normalized here because regCompare is built by direct concatenation, not through
            // CreateRegVersionCompare.
            version = VersionNormalizor(version);
            string installedRule = "<bar:RegKeyExists Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\SEP\"/>";
            string regCompare = "<bar:RegSzToVersion Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\SEP\" Value=\"Version\" Comparison=\"GreaterThanOrEqualTo\" Data=\"" + version + "\"/>";
            StringBuilder sb = new StringBuilder();
            sb.Append("<lar:And>");            
            sb.Append(installedRule);
            sb.Append(regCompare);
            sb.Append("</lar:And>");
            return sb.ToString();
        }

        /// <summary>
        /// The complement of CreateSepInstalledRule: installable when the SEP key is missing or its
        /// Version is LessThan the target. There is no GreaterThan branch, so the downgrade flag is
        /// ignored.
        /// </summary>
        public static String CreateSepInstallableRule(Update update)
        {
            string version = update.Version;
            Hashtable ht = PublishManager.GetWorkAroundUpdates();
            if (ht != null && ht.Count > 0)
            {
                if (ht.ContainsKey(update.ID))
                {
                    List<string> fixverForName = (List<string>)ht[update.ID];
                    if (update.Version == fixverForName[0])
                    {
                        version = fixverForName[1];
                    }
                }
            }
            version = VersionNormalizor(version);
            string installableRule = "<bar:RegKeyExists Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\SEP\"/>";
            string regCompare = "<bar:RegSzToVersion Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\SEP\" Value=\"Version\" Comparison=\"LessThan\" Data=\"" + version + "\"/>";
            StringBuilder sb = new StringBuilder();
            sb.Append("<lar:Or>");
            sb.Append("<lar:Not>");
            sb.Append(installableRule);
            sb.Append("</lar:Not>");
            sb.Append(regCompare);
            sb.Append("</lar:Or>");            
            return sb.ToString();
        }

        /// <summary>
        /// Derives the key from the update's ID and OriginalVersion. On any exception it logs a
        /// warning and uses update.Name instead, and every registry subkey in that update's rules
        /// is then built from the name.
        /// </summary>
        public static String GetUpdateKey(Update update)
        {            
            string key ="";
            try
            {
                key = StringNormalizor.UpdateKeyExtract(update.ID, update.OriginalVersion);
            }
            catch (Exception e)
            {
                log.Warn("Exception occur when extract update key, try to use update name", e);
                key = update.Name;
            }
            return key;
        }

        /// <summary>
        /// The version is normalized here, so callers pass the raw version; compare is inserted
        /// verbatim as the Comparison attribute.
        /// </summary>
        public static string CreateRegVersionCompare(string updateKey, string version, string compare)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<bar:RegSzToVersion Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\");
            sb.Append(updateKey);
            sb.Append("\" Value=\"Version\" Comparison=\"");
            sb.Append(compare);
            sb.Append("\" Data=\"");
            sb.Append(VersionNormalizor(version));
            sb.Append("\"/>");
            return sb.ToString();
        }

        /// <summary>
        /// The data is compared as plain string text with no normalization, unlike the version
        /// comparison.
        /// </summary>
        public static string CreateRegSzCompare(string updateKey, string value, string data, string compare)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<bar:RegSz Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\");
            sb.Append(updateKey);
            sb.Append("\" Value=\"");
            sb.Append(value);
            sb.Append("\" Comparison=\"");
            sb.Append(compare);
            sb.Append("\" Data=\"");
            sb.Append(data);
            sb.Append("\" />");
            
            return sb.ToString();
        }

        //create compare to build number
        public static string CreateRegBuildNumCompare(string updateKey, string buildNum, string compare)
        {
            //here we do nothing, just return build number "123"
            StringBuilder sb = new StringBuilder();
            // Compares the DWORD BuildNumber value under the per-update subkey; the data comes
            // from BuildNumNormalizor, not from buildNum directly.
            sb.Append("<bar:RegDword Key=\"HKEY_LOCAL_MACHINE\" Subkey=\"SOFTWARE\\IBM\\SystemUpdate\\SUAP\\Updates\\");
            sb.Append(updateKey);
            sb.Append("\" Value=\"BuildNumber\" Comparison=\"");
            sb.Append(compare);
            sb.Append("\" Data=\"");
            sb.Append(BuildNumNormalizor(buildNum));
            sb.Append("\"/>");
            return sb.ToString();
        }


        /// <summary>
        /// Falls back to the ID when the description is empty; Description must be non-null, or
        /// reading Length throws NullReferenceException.
        /// </summary>
        public static string GetDescription(Update update)
        {
            if (update.Description.Length == 0)
            {
                return update.ID;
            }
            return update.Description;
        }
    }

    /// <summary>
    ///     This small class is used to parse Message.XML
    /// </summary>
    public class ParseXML
    {
        /// <summary>
        /// Element names along the path that GetDeviceId selects in the message document.
        /// </summary>
        private const string MESSAGENode = "MESSAGE";
        private const string SIMPLEREQNode = "SIMPLEREQ";
        private const string IMETHODCALLNode = "IMETHODCALL";
        private const string IPARAMVALUENode = "IPARAMVALUE";
        private const string INSTANCENode = "INSTANCE";
        private const string VALUENode = "VALUE";
        private const string PROPERTYARRAYNode = "PROPERTY.ARRAY";
        private const string VALUEARRAYNode = "VALUE.ARRAY";

        // The value of Node attributes
        private const string CLASSNAMEAtt = "CLASSNAME";
        /// <summary>
        /// Attribute names and values used in the XPath predicates below.
        /// </summary>
        private const string NAMEAtt = "NAME";
        private const string IBMPSG_SystemUpdateElementValue = "IBMPSG_SystemUpdateElement";
        private const string ApplicableMachineTypesValue = "applicableMachineTypes";
        private const string ApplicableDeviceIdValue = "applicableDeviceId";

        /// <summary>
        ///     Get DeviceId form a XML file.
        /// </summary>
        /// <param name="xmlFile">The XMLFile.</param>
        /// <returns>A list of device ids.</returns>
        public static List<string> GetDeviceId(string xmlFile)
        {
            // With no resolver, external resources referenced by the document are not fetched.
            System.Xml.XmlReaderSettings xmlSettings = new System.Xml.XmlReaderSettings();
            xmlSettings.XmlResolver = null;
            xmlSettings.ValidationType = System.Xml.ValidationType.None;
            // Sometimes the DeviceId attribute node is persent in the Message.XML files. However we have to
            //// enable the XMLProhibitDTD in order to select the data by XPath.
            xmlSettings.ProhibitDtd = false;
            // Entities declared in the DTD may not expand beyond this.
            xmlSettings.MaxCharactersFromEntities = 1024 * 1024;


            // Declared outside the try so the catch block can close the reader.
            System.Xml.XmlReader xmlReader = null;
            System.Xml.XPath.XPathNodeIterator naviNodeIterator = null;
            List<string> devicesIdArray = new List<string>();

            // Select the node, followed with xmlns attribute. Overwise, it'll cause a NavigatationError when
            // content the * wildcard in XPath
            try
            {
                xmlReader = System.Xml.XmlReader.Create(xmlFile, xmlSettings);
                System.Xml.XPath.XPathDocument docMessage = new System.Xml.XPath.XPathDocument(xmlReader);
                System.Xml.XPath.XPathNavigator naviMessage = docMessage.CreateNavigator();
                // The leading // lets MESSAGE sit at any depth; below it the child path is exact.
                // Only VALUE nodes under the applicableDeviceId PROPERTY.ARRAY of the INSTANCE
                // whose CLASSNAME matches the element constant are selected.
                string xpath = @"//MESSAGE/SIMPLEREQ/IMETHODCALL/IPARAMVALUE/INSTANCE[@CLASSNAME='" + IBMPSG_SystemUpdateElementValue +
                                        @"']/PROPERTY.ARRAY[@NAME='" + ApplicableDeviceIdValue +
                                                                       @"']/VALUE.ARRAY/VALUE";
                naviNodeIterator = naviMessage.Select(xpath);

                if (naviNodeIterator != null)
                {
                    while (naviNodeIterator.MoveNext())
                    {
                        // Value is the text content of each VALUE node, and it is added in
                        // document order.
                        string data = naviNodeIterator.Current.Value;
                        devicesIdArray.Add(data);
                    }
                }
                // The reader is closed on the success path before the list is returned; the catch
                // closes it on failure.
                xmlReader.Close();

                foreach (string id in devicesIdArray)
                {
                    Console.WriteLine(id);
                }
                return devicesIdArray;
            }
            catch (Exception e)
            {
                // Any exception, such as a missing file or malformed XML, returns null rather than
                // an empty list, so callers must check for null before counting.
                if (xmlReader != null)
                {
                    xmlReader.Close();}
                Console.WriteLine(e.ToString());
                return null;            
            }

          
        }
    }

    /// <summary>
    /// Both parts are strings because they are substituted directly into XML attributes.
    /// </summary>
    public struct WINVERSION
    {
        public string major;
        public string minor;
    }
    public enum UpdatePublishState
    {
        /// <summary>
        /// Values are set explicitly from 1, so stored or cast integers must use these numbers, not
        /// zero-based positions.
        /// </summary>
        queued = 1,         // the init state every update starts with
        publishing = 2,     // indicates the update is currently being published
        published = 3,      // indicates the update has been successfully published
        failed = 4,         // indicates the update has failed publishing
        abort = 5,          //  user abort currently  Update package
        notRequired = 6     //user need not abort currently Update package.

    };

    public enum CancleConfirm
    {
        yes = 1004,          
        no = 1005,
        wait = 1006
    };
    
}
