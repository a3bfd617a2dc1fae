/*
 * Reads update descriptor XML files into UXSPInfo, IndividualInfo and SeqPackageInfo objects, and
 * writes and reads the sequence-package XML format. Callers usually go through
 * JudgeIsUXSPOrIndividual first. It loads the file and classifies it by shape: MESSAGE/MULTIREQ
 * means UXSP, MESSAGE/SIMPLEREQ means individual, and a SeqPackageInfo element means sequence. The
 * public entry points then reload the file, select the matching INSTANCE with XPath and walk its
 * children, dispatching on each property's NAME attribute. Applicability checks compare the
 * bracketed text of each machine-type value. Free-form version fields are reduced to dotted
 * numbers through several trimming steps, with HandleAbnormalVersionString as the fallback.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using IBM.SysMgmt.Common.Log;
using IBM.SysMgmt.SC.SysUpdates.Configuration;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    /// <summary>
    /// Parse XML files, get the properties of update.
    /// </summary>
    internal static class ParseUpdateXML
    {
        #region Private fields

        /// <summary>
        /// Appended to an ID to form a descriptor file name, e.g. ID "abc" gives "abc.xml".
        /// ParseSeqXML uses the same suffix to locate each member's own file.
        /// </summary>
        const string XMLSuffix = ".xml";
        // Update files may carry a DTD; entities declared there may not expand beyond this.
        const long MaxCharactersFromEntities = 1024 * 1024;

        /// <summary>
        /// Element names of the descriptor layout. UXSP files nest INSTANCE under
        /// MESSAGE/MULTIREQ/SIMPLEREQ/IMETHODCALL/IPARAMVALUE, and individual files use the same
        /// path without MULTIREQ. Every XPath query below is concatenated from these pieces, so
        /// changing one alters every query that uses it.
        /// </summary>
        const string MESSAGENode = "MESSAGE";
        const string MULTIREQNode = "MULTIREQ";
        const string SIMPLEREQNode = "SIMPLEREQ";
        const string IMETHODCALLNode = "IMETHODCALL";
        const string IPARAMVALUENode = "IPARAMVALUE";
        const string INSTANCENode = "INSTANCE";
        const string PROPERTYNode = "PROPERTY";
        const string VALUENode = "VALUE";
        const string PROPERTYARRAYNode = "PROPERTY.ARRAY";
        const string VALUEARRAYNode = "VALUE.ARRAY";

        /// <summary>
        /// CLASSNAME selects the product or element INSTANCE, and NAME identifies each PROPERTY or
        /// PROPERTY.ARRAY. NAME is the key of every property switch in this class.
        /// </summary>
        const string CLASSNAMEAtt = "CLASSNAME";
        const string NAMEAtt = "NAME";

        /// <summary>
        /// The product value marks a UXSP's own INSTANCE; the element value marks an individual
        /// update, of which a UXSP holds one per package. The constants after these are NAME values
        /// matched by C# string switches, which compare ordinally and case-sensitively, so their
        /// spelling must match the files exactly.
        /// </summary>
        const string IBMPSG_SystemUpdateProductValue = "IBMPSG_SystemUpdateProduct";
        const string IBMPSG_SystemUpdateElementValue = "IBMPSG_SystemUpdateElement";
        const string NameValue = "Name";
        const string IdentifyingNumberValue = "IdentifyingNumber";
        const string VersionValue = "Version";
        const string ApplicableMachineTypesValue = "applicableMachineTypes";
        const string ApplicableOperatingSystemsValue = "applicableOperatingSystems";
        const string BuildNumberValue = "buildNumber";
        const string DescriptionValue = "description";
        const string IdentificationCodeValue = "identificationCode";
        const string OrderedMachineTypeListValue = "orderedMachineTypeList";
        const string OrderedOSListValue = "orderedOSList";
        const string OrderedOSArchitectureListValue = "orderedOSArchitectureList";
        /// <summary>
        /// Individual and UXSP files name the readme, change-history and manufacturer properties
        /// differently, hence the paired constants. GetPropertiesOfUXSP reads the UXSP names, and
        /// the individual readers read the others.
        /// </summary>
        const string IndividualReadMeValue = "readme";
        const string UXSPReadMeValue = "readmeFilename";
        const string IndividualChangeHistoryFile = "revisionHistoryFile";
        const string UXSPChangeHistoryFile = "changeHistoryFilename";
        const string CategoryValue = "category";
        const string ReleaseDateValue = "releaseDate";
        const string RebootRequiredValue = "rebootRequired";
        const string InstallCommandLine = "installCommandLine";
        const string InstallDirectory = "installDirectory";
        const string InstallLog = "installLog";
        const string InstallationNotes = "installationNotes";
        const string UninstallCommandLine = "uninstallCommandLine";
        const string UnattendedInstallCommandLine = "unattendedInstallCommandLine";
        const string IndividualManufacturer = "manufacturer";
        const string UXSPManufacturer = "Vendor";
        const string LocalUpdateSelection = "updateSelection";
        const string IndividualSize = "size";
        const string Payload = "payload";
        const string MinFlashModule = "minFlashModule";
        const string PreReq = "preReq";
        const string CoReq = "coReq";
        const string Supersede = "supersedeIdentificationCode";

        #region Sequence package attribute name
        /// <summary>
        /// Element names of the sequence-package XML, shared by WriteSeqXML and ParseSeqXML, so
        /// both must keep using the same constants. Several constants hold the same string (ID,
        /// Version, Name, FolderName) and are therefore interchangeable wherever they appear.
        /// </summary>
        const  string SeqPackageInfo = "SeqPackageInfo";
        const  string SeqID = "ID";
        const  string SeqVersion = "Version";
        const  string SeqOriginalVersion = "OriginalVersion";
        const  string SeqName = "Name";
        const  string SeqDescription = "Description";
        const  string SeqMachineType = "MachineType";
        const  string SeqFolderName = "FolderName";
        const  string SeqXMLFileName = "XMLFileName";
        const  string SeqChangeFile = "ChangeFile";
        const  string SeqReadMeFile = "ReadMeFile";
        const  string SeqIsExisted = "IsExisted";
        const  string SeqIsSelected = "IsSelected";
        const  string SeqIsExpired = "IsExpired";
        const  string SeqUpdateArch = "Arch";
        const  string SeqPackageList = "PackageList";
        const  string SeqIndividualInfo = "IndividualInfo";
        const  string SeqIndividualID = "ID";
        const  string SeqIndividualFolderName = "FolderName";
        const  string SeqMachineTypeList = "MachineTypeList";
        /// <summary>
        /// ParseSeqXML reads the first child of a MachineTypeList without checking that child's
        /// name. Only its FolderName and Type children are used.
        /// </summary>
        const  string SeqMachineTypeInfo = "MachineTypeInfo";
        const  string SeqMachineTypeFolder = "FolderName";
        const  string SeqMachineTypeInfoType = "Type";
        #endregion


        /// <summary>
        /// Logger for this class's category. Several methods fetch a local logger of the same
        /// category under the same name instead of using this field. The field initializer can use
        /// the constant declared after it because const values are fixed at compile time.
        /// </summary>
        private static ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
        private const string IBM_SYSTEMUPDATE_UPDATEMANAGER = "IBM.SysMgmt.SC.SysUpdates.UpdateManager";

        #endregion

        #region Public methods

        /// <summary>
        /// Parse the update information mettched by machinetype from XML file.
        /// </summary>
        /// <param name="xmlName"> The UXSP xml file path. </param>
        /// <param name="machineType"> machine type of current machine. </param>
        /// <returns> The matched update object, or null. </returns>
        public static UpdateBase ParseUpdateInfoFromXML(String xmlName, String machineType)
        {
            // Stays null in four cases: the file is missing, its type is NONE, the machine type is
            // not listed, or a step throws. For individual and UXSP files, the document is loaded
            // here only for the machine-type check. JudgeIsUXSPOrIndividual and the Get...FromXML
            // call each load the file again.
            UpdateBase updateInfoObj = null; 
            try
            {
                if (System.IO.File.Exists(xmlName))
                {
                    // These settings are used by every XPath load in this class. With no resolver,
                    // external DTDs and entities are not fetched. DTDs are still accepted, but
                    // entity expansion is capped by MaxCharactersFromEntities, and nothing is
                    // validated.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ValidationType = ValidationType.None;
                    settings.ProhibitDtd = false;
                    settings.MaxCharactersFromEntities = MaxCharactersFromEntities;
                    XmlReader myreader = XmlReader.Create(xmlName, settings);
                    // XPathDocument reads the whole file into an in-memory tree. The reader can
                    // therefore be closed right after, and the navigator still works.
                    XPathDocument myDoc = new XPathDocument(myreader);
                    myreader.Close();
                    XPathNavigator myNavigator = myDoc.CreateNavigator();
                    switch (JudgeIsUXSPOrIndividual(xmlName))
                    {
                        case PackageType.Individual:
                            // The file is turned into an object only if its element INSTANCE lists
                            // the requested machine type.
                            if (IsIncludeMachineType(myNavigator, PackageType.Individual, machineType))
                            {
                                updateInfoObj = GetIndividualInfoFromXML(xmlName);
                                // The caller's machine type, not a value read from the file, is
                                // stored on the result. The check above has already confirmed the
                                // file lists it.
                                updateInfoObj.MachineType = machineType;
                            }
                            break;
                        case PackageType.UXSP:
                            if (IsIncludeMachineType(myNavigator, PackageType.UXSP, machineType))
                            {
                                updateInfoObj = GetUXSPInfoFromXML(xmlName);
                                updateInfoObj.MachineType = machineType;
                            }
                            break;
                        case PackageType.SeqPackage:
                            // Sequence files skip the machine-type check and are handed to
                            // UpdateManagement.DeSeqSerializer. The machineType argument is not
                            // applied to that result here.
                            updateInfoObj = UpdateManagement.DeSeqSerializer(xmlName); 
                            break;
                        default:
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with the file name and swallowed, including a malformed
                // file, a bad property value or an unknown enum name. The method then returns
                // updateInfoObj as it stands.
                ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
                log.Error("The " + xmlName + " is not integrity!", ex);
            }
            return updateInfoObj;
        }

        /// <summary>
        /// parse machine type list from XML file.
        /// </summary>
        /// <param name="xmlName"> The update xml file path. </param>
        /// <param name="folderName"> the folder name. </param>
        /// <returns> A linked list contains machine types. </returns>
        public static List<string> ParseMachineTypeListFromXML(String xmlName, String folderName, Locations location)
        {
            // The result is empty in four cases: the file is missing, its type is NONE, no listed
            // update exists locally, or parsing throws (the exception is logged). folderName and
            // location go into the Update object, whose IsExisted decides whether machine types
            // are read at all.
            List<string> machineTypes = new List<String>();
            try
            {
                if (System.IO.File.Exists(xmlName))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ValidationType = ValidationType.None;
                    settings.ProhibitDtd = false;
                    settings.MaxCharactersFromEntities = MaxCharactersFromEntities;
                    XmlReader myreader = XmlReader.Create(xmlName, settings);
                    XPathDocument myDoc = new XPathDocument(myreader);
                    myreader.Close();
                    XPathNavigator myNavigator = myDoc.CreateNavigator();
                    XPathNodeIterator mIter = null;

                    PackageType packType = JudgeIsUXSPOrIndividual(xmlName);
                    switch (packType)
                    {
                        case PackageType.Individual:
                            // Reads the individual's identificationCode. It is used only to build
                            // the Update whose existence gates the machine-type query below.
                            XPathNavigator individualIDNavigator = myNavigator.SelectSingleNode("//" +
                                                               MESSAGENode +
                                                               "/" +
                                                               SIMPLEREQNode +
                                                               "/" +
                                                               IMETHODCALLNode +
                                                               "/" +
                                                               IPARAMVALUENode +
                                                               "/" +
                                                               INSTANCENode +
                                                               "[@" +
                                                               CLASSNAMEAtt +
                                                               "= '" +
                                                               IBMPSG_SystemUpdateElementValue +
                                                               "']" +
                                                               "/" +
                                                               PROPERTYNode +
                                                               "[@" +
                                                               NAMEAtt +
                                                               "= '" +
                                                               IdentificationCodeValue +
                                                               "']");

                            // The Update is built from ID, folder and location. If IsExisted is
                            // false, mIter stays null and no machine types are collected for this
                            // file.
                            Update individualUpdate = new Update(PackageType.Individual, location);
                            individualUpdate.ID = GetValueProperty(individualIDNavigator);
                            individualUpdate.FolderPath = folderName;
                            if (individualUpdate.IsExisted)
                            {
                                mIter = myNavigator.Select(
                                                "//" +
                                                MESSAGENode +
                                                "/" +
                                                SIMPLEREQNode +
                                                "/" +
                                                IMETHODCALLNode +
                                                "/" +
                                                IPARAMVALUENode +
                                                "/" +
                                                INSTANCENode +
                                                 "[@" +
                                                CLASSNAMEAtt +
                                                "= '" +
                                                IBMPSG_SystemUpdateElementValue +
                                                "']" +
                                                "/" +
                                                PROPERTYARRAYNode +
                                                "[@" +
                                                NAMEAtt +
                                                "= '" +
                                                ApplicableMachineTypesValue +
                                                "']" +
                                                "/" +
                                                VALUEARRAYNode +
                                                "/" +
                                                VALUENode);
                            }
                            else
                            {
                                mIter = null;
                            }

                            break;
                        case PackageType.UXSP:
                            // For a UXSP, the identifier is the product INSTANCE's
                            // IdentifyingNumber rather than an element's identificationCode.
                            XPathNavigator uxspIDNavigator = myNavigator.SelectSingleNode("//" +
                                                              MESSAGENode +
                                                              "/" +
                                                              MULTIREQNode +
                                                              "/" +
                                                              SIMPLEREQNode +
                                                              "/" +
                                                              IMETHODCALLNode +
                                                              "/" +
                                                              IPARAMVALUENode +
                                                              "/" +
                                                              INSTANCENode +
                                                              "[@" +
                                                              CLASSNAMEAtt +
                                                              "= '" +
                                                              IBMPSG_SystemUpdateProductValue +
                                                              "']" +
                                                              "/" +
                                                              PROPERTYNode +
                                                              "[@" +
                                                              NAMEAtt +
                                                              "= '" +
                                                              IdentifyingNumberValue +
                                                              "']");

                            Update uxspUpdate = new Update(PackageType.UXSP, location);
                            uxspUpdate.ID = GetValueProperty(uxspIDNavigator);
                            uxspUpdate.FolderPath = folderName;
                            // The UXSP's machine types are read if at least one entry in
                            // UpdateList exists. The break stops at the first such entry because
                            // the query does not depend on which entry matched.
                            foreach (Update sp in uxspUpdate.UpdateList)
                            {
                                if (sp.IsExisted)
                                {
                                    mIter = myNavigator.Select(
                                                "//" +
                                                MESSAGENode +
                                                "/" +
                                                MULTIREQNode +
                                                "/" +
                                                SIMPLEREQNode +
                                                "/" +
                                                IMETHODCALLNode +
                                                "/" +
                                                IPARAMVALUENode +
                                                "/" +
                                                INSTANCENode +
                                                "[@" +
                                                CLASSNAMEAtt +
                                                "= '" +
                                                IBMPSG_SystemUpdateProductValue +
                                                "']" +
                                                "/" +
                                                PROPERTYARRAYNode +
                                                "[@" +
                                                NAMEAtt +
                                                "= '" +
                                                ApplicableMachineTypesValue +
                                                "']" +
                                                "/" +
                                                VALUEARRAYNode +
                                                "/" +
                                                VALUENode);
                                    break;
                                }
                            }

                            break;
                        // A sequence file contributes its single stored machine type, obtained
                        // through UpdateManagement.DeSeqSerializer. A null result adds nothing.
                        case PackageType.SeqPackage:
                            SeqPackageInfo seqInfo = UpdateManagement.DeSeqSerializer(xmlName);
                            if (seqInfo != null)
                            {
                                machineTypes.Add(seqInfo.MachineType);
                            }
                            break;
                    } 

                    // Only the text between the last '[' and the last ']' of each VALUE is kept,
                    // e.g. "Server [ABCD]" gives "ABCD". Values without brackets, or with ']'
                    // before '[', are skipped. Duplicates are kept in document order.
                    if (mIter != null)
                    {
                        while (mIter.MoveNext())
                        {
                            string mType = mIter.Current.Value;
                            int rIndex = mType.LastIndexOf(']');
                            int lIndex = mType.LastIndexOf('[');
                            if (rIndex > lIndex)
                            {
                                // lIndex moves past '[', and the length rIndex - lIndex then
                                // excludes ']'. An empty pair "[]" yields an empty string, which
                                // is still added.
                                lIndex++;
                                mType = mType.Substring(lIndex, rIndex - lIndex);

                                machineTypes.Add(mType);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
                log.Error("The " + xmlName + " is not integrity!", ex);
            }
            return machineTypes;
        }
        /// <summary>
        /// Get the loacal uxsp info from xml file.
        /// </summary>
        /// <param name="xmlName"> The xml file name. </param>
        /// <returns></returns>
        public static UXSPInfo GetUXSPInfoFromXML(String xmlName)
        {
            // Returns null for a missing file. Unlike ParseUpdateInfoFromXML, this method does not
            // catch load or parse exceptions; they reach the caller.
            if (System.IO.File.Exists(xmlName))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ValidationType = ValidationType.None;
                settings.ProhibitDtd = false;
                settings.MaxCharactersFromEntities = MaxCharactersFromEntities;
                XmlReader myreader = XmlReader.Create(xmlName, settings);
                XPathDocument myDoc = new XPathDocument(myreader);
                myreader.Close();
                XPathNavigator myNavigator = myDoc.CreateNavigator();

                return GetPropertiesOfUXSP(myNavigator);
            }
            return null;
        }
        /// <summary>
        /// Get the list of individual info from uxsp xml file.
        /// </summary>
        /// <param name="xmlName"> The uxsp xml file name. </param>
        /// <returns></returns>
        public static List<IndividualInfo> GetPackageListFromUXSPXML(String xmlName)
        {
            // Empty when the file is missing. The list comes from element INSTANCEs under the
            // MULTIREQ path, so an individual-layout file yields an empty list.
            List<IndividualInfo> packageList = new List<IndividualInfo>();
            if (System.IO.File.Exists(xmlName))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ValidationType = ValidationType.None;
                settings.ProhibitDtd = false;
                settings.MaxCharactersFromEntities = MaxCharactersFromEntities;
                XmlReader myreader = XmlReader.Create(xmlName, settings);
                XPathDocument myDoc = new XPathDocument(myreader);
                myreader.Close();
                XPathNavigator myNavigator = myDoc.CreateNavigator();

                packageList = GetPackageListOfUXSP(myNavigator);
            }
            return packageList;
        }
        #endregion

        #region Provide Methods invoked by other methods.
        /// <summary>
        /// Get properties of uxsp.
        /// </summary>
        /// <param name="navigator"> XPath navigator </param>
        /// <returns></returns>
        private static UXSPInfo GetPropertiesOfUXSP(XPathNavigator navigator)
        {
            // Properties absent from the file keep the UXSPInfo defaults. The product INSTANCE is
            // selected into its own navigator, so walking its children does not move the navigator
            // passed in. That navigator is reused at the end to collect the packages.
            UXSPInfo uxspInfo = new UXSPInfo();
            XPathNavigator uxspNavigator = navigator.SelectSingleNode("//" +
                                                        MESSAGENode +
                                                        "/" +
                                                        MULTIREQNode +
                                                        "/" +
                                                        SIMPLEREQNode +
                                                        "/" +
                                                        IMETHODCALLNode +
                                                        "/" +
                                                        IPARAMVALUENode +
                                                        "/" +
                                                        INSTANCENode +
                                                        "[@" +
                                                        CLASSNAMEAtt +
                                                        "= '" +
                                                        IBMPSG_SystemUpdateProductValue +
                                                        "']");
            // MoveToFirstChild and MoveToNext visit every child of the INSTANCE, PROPERTY and
            // PROPERTY.ARRAY alike. The NAME attribute picks the field, unknown names are ignored,
            // and a repeated name overwrites the earlier value.
            if (uxspNavigator != null && uxspNavigator.MoveToFirstChild())
            {
                do
                {
                    switch (uxspNavigator.GetAttribute(NAMEAtt, String.Empty))
                    {
                        case NameValue:
                            uxspInfo.Name = GetValueProperty(uxspNavigator);
                            break;
                        case IdentifyingNumberValue:
                            uxspInfo.ID = GetValueProperty(uxspNavigator);
                            // The file name is derived from the ID, e.g. ID "abc" gives
                            // XMLFileName "abc.xml".
                            uxspInfo.XMLFileName = uxspInfo.ID + XMLSuffix;
                            break;
                        case VersionValue:                            
                            uxspInfo.Version = GetValueProperty(uxspNavigator);
                            // UXSP versions are stored exactly as read, with no reduction, so
                            // Version and OriginalVersion start equal.
                            uxspInfo.OriginalVersion = uxspInfo.Version;
                            break;
                        case ApplicableOperatingSystemsValue:
                            // Each applicable OS value must be an OperatingSystemType name.
                            // Enum.Parse throws on any other value, and no code in this call path
                            // catches it.
                            uxspInfo.OSTypeList = GetOSList(uxspNavigator);
                            break;
                        case UXSPReadMeValue:
                            uxspInfo.ReadMeFile = GetValueProperty(uxspNavigator);
                            break;
                        case UXSPChangeHistoryFile:
                            uxspInfo.ChangeFile = GetValueProperty(uxspNavigator);
                            break;
                        case UXSPManufacturer:
                            uxspInfo.Manufacture = GetValueProperty(uxspNavigator);
                            break;
                        default:
                            break;

                    }
                } while (uxspNavigator.MoveToNext());
            }

            // Packages are collected from the whole document, independently of the product
            // INSTANCE walk above.
            uxspInfo.PackageList = GetPackageListOfUXSP(navigator);

            return uxspInfo;
        }

        /// <summary>
        /// Get the list of individual's properties from uxsp xml file.
        /// </summary>
        /// <param name="navigator"> The XPath navigator object. </param>
        /// <returns></returns>
        private static List<IndividualInfo> GetPackageListOfUXSP(XPathNavigator navigator)
        {
            // Produces one IndividualInfo per element INSTANCE, in document order; an INSTANCE
            // without children is still added with default values. keyValue and the index
            // variables are declared once, outside the loop. As a result, keyValue keeps the
            // previous instance's raw version when the current instance has no Version property.
            List<IndividualInfo> packageList = new List<IndividualInfo>();
            string keyValue = "";//To relize the FW control product version;eg. qle_fw_2672 GA12
            int versionPoint = 0; //Each '.' add one eg:10.0.2.3 
            int dataBegin = -1;
            int dataEnd = -1;
            // Selects every element INSTANCE under the UXSP path; each one becomes a package.
            XPathNodeIterator mIter = navigator.Select("//" +
                                                    MESSAGENode +
                                                    "/" +
                                                    MULTIREQNode +
                                                    "/" +
                                                    SIMPLEREQNode +
                                                    "/" +
                                                    IMETHODCALLNode +
                                                    "/" +
                                                    IPARAMVALUENode +
                                                    "/" +
                                                    INSTANCENode +
                                                    "[@" +
                                                    CLASSNAMEAtt +
                                                    "= '" +
                                                    IBMPSG_SystemUpdateElementValue +
                                                    "']");
            while (mIter.MoveNext())
            {
                IndividualInfo individual = new IndividualInfo();
                XPathNavigator iNavi = mIter.Current;
                if (iNavi != null && iNavi.MoveToFirstChild())
                {
                    do
                    {
                        switch (iNavi.GetAttribute(NAMEAtt, String.Empty))
                        {
                            case NameValue:
                                individual.Name = GetValueProperty(iNavi);
                                break;
                            case VersionValue:                              
                                individual.Version = GetValueProperty(iNavi);
                                // keyValue keeps the raw string, including any bracketed part, for
                                // the name-specific suffix step that runs after the property loop.
                                keyValue = individual.Version;
                                // The version is the text between the first and the last space,
                                // e.g. "fw v1.2-3 x" gives "v1.2-3". With fewer than two spaces,
                                // the raw string is kept unchanged and none of the steps below
                                // run.
                                dataBegin = individual.Version.IndexOf(' ');
                                dataEnd = individual.Version.LastIndexOf(' ');
                                if (dataEnd>dataBegin)
                                {
                                    dataBegin += 1;
                                    individual.Version = individual.Version.Substring(dataBegin, dataEnd - dataBegin);
                                    // OriginalVersion holds this middle text before any further
                                    // trimming. It is what the fallback parser receives if a later
                                    // step throws.
                                    individual.OriginalVersion = individual.Version;
                                    try
                                    {
                                        // With two or more '-', everything from the last one is
                                        // dropped, e.g. "a-b-c" becomes "a-b". dataBegin still
                                        // points at the first '-', which that cut does not move.
                                        dataBegin = individual.Version.IndexOf('-');
                                        dataEnd = individual.Version.LastIndexOf('-');
                                        if (dataBegin != dataEnd)
                                        {
                                            individual.Version = individual.Version.Substring(0, dataEnd);
                                        }
                                        if (dataBegin != -1)
                                        {
                                            versionPoint = 0;
                                            for (int i = 0; i < individual.Version.Length; i++)
                                            {
                                                Char temp = individual.Version[i];
                                                if (temp.Equals('.'))
                                                {
                                                    versionPoint++;
                                                }
                                            }
                                            if (versionPoint < 3)
                                            {
                                                individual.Version = individual.Version.Replace('-', '.');
                                            }
                                            else
                                            {
                                                individual.Version = individual.Version.Substring(0, dataBegin);
                                            }
                                        }
                                         //get version
                                        do
                                        {
                                            // Leading letters are removed one at a time, so
                                            // "v1.2.3" becomes "1.2.3". If no characters remain,
                                            // or the text was empty, reading position 0 throws and
                                            // the catch below takes over.
                                            if (Char.IsLetter(individual.Version[0]))
                                            {
                                                individual.Version = individual.Version.Substring(1);
                                            }
                                        } while (Char.IsLetter(individual.Version[0]));

                                    }
                                    catch
                                    {

                                        // Any exception in the steps above replaces Version with
                                        // HandleAbnormalVersionString of the middle text. For
                                        // example, "x abc y" gives middle text "abc"; stripping
                                        // letters empties it, the index throws, and the result is
                                        // "1.0".
                                        individual.Version = HandleAbnormalVersionString(individual.OriginalVersion);
                                    }

                                }

                                break;
                            case DescriptionValue:
                                individual.Description = GetValueProperty(iNavi);
                                break;
                            case IdentificationCodeValue:
                                individual.ID = GetValueProperty(iNavi);
                                individual.XMLFileName = individual.ID + XMLSuffix;
                                break;
                            case CategoryValue:
                                individual.Category = GetValueProperty(iNavi);
                                break;
                            case RebootRequiredValue:
                                // A rebootRequired value that is not an integer is logged and
                                // leaves RebootRequired unchanged; the package is still added.
                                String tempReboot = GetValueProperty(iNavi);
                                try
                                {
                                    individual.RebootRequired = int.Parse(tempReboot);
                                }
                                catch (Exception e)
                                {
                                    ILog log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
                                    log.Error("The rebootRequired value (" + tempReboot + ") is not an INT value!", e);
                                }
                                break;
                            case IndividualChangeHistoryFile:
                                individual.ChangeFile = GetValueProperty(iNavi);
                                break;
                            case IndividualReadMeValue:
                                individual.ReadMeFile = GetValueProperty(iNavi);
                                break;
                            case IndividualSize:
                                // size must be an integer string. A non-numeric value makes
                                // Convert.ToInt64 throw, and this method does not catch it.
                                individual.Size = Convert.ToInt64(GetValueProperty(iNavi));
                                break;
                            case Payload:
                                individual.Payload = GetValueProperty(iNavi);
                                break;
                            case MinFlashModule:
                                individual.MinFlashModule = GetValueProperty(iNavi);
                                break;
                            default:
                                break;
                        }
                    } while (iNavi.MoveToNext());
                    //The OSA IPMI Driver or IBM Baseboard Management must setting version with the last data of [xxxxxx]
                    if (individual.Name.Contains("OSA IPMI Driver") && keyValue != "" || individual.Name.Contains("IBM Baseboard Management Controller") && keyValue != "")
                    {
                        // For the two product-name substrings tested above, a suffix is cut from
                        // keyValue. The suffix is the text between the first '[' and the next '-',
                        // keeping only its last three characters, e.g. "[abc123-x]" gives "123".
                        // Without a '[' or a following '-', keyValue stays the whole raw version
                        // string.
                        dataBegin = keyValue.IndexOf('[');
                        if (dataBegin != -1)
                        {
                            dataEnd = keyValue.IndexOf('-', dataBegin);
                            if (dataEnd != -1)
                            {
                                // ++dataBegin skips the '[' and is evaluated before dataEnd -
                                // dataBegin, so the computed length excludes both delimiters.
                                keyValue = keyValue.Substring(++dataBegin, dataEnd - dataBegin);
                                if (keyValue.Length > 3)
                                {
                                    keyValue = keyValue.Substring(keyValue.Length - 3, 3);
                                }
                            }
                        }

                        // With three or more dots, the suffix is glued onto the last segment. With
                        // fewer, it becomes a new segment, e.g. "1.2" gives "1.2.123".
                        versionPoint = 0;
                        for (int i = 0; i < individual.Version.Length; i++)
                        {
                            if (individual.Version[i].Equals('.'))
                            {
                                versionPoint++;
                            }
                        }
                        if (versionPoint >= 3)
                        {
                            individual.Version += keyValue;
                            dataEnd = individual.Version.LastIndexOf('.');
                            if (individual.Version.Substring(++dataEnd).Length >= 5)
                            {
                                individual.Version = individual.Version.Substring(0, individual.Version.Length - individual.Version.Substring(dataEnd).Length + 5);
                            }

                        }
                        else
                        {
                            individual.Version += "." + keyValue;
                        }
                    }

                }
                // Every INSTANCE is added, even when properties are missing or the version fell
                // back to HandleAbnormalVersionString.
                packageList.Add(individual);
            }

            return packageList;

        }
        /// <summary>
        /// Get properties of Individual.
        /// </summary>
        /// <param name="xmlName"> The xml file name. </param>
        /// <returns></returns>
        public static IndividualInfo GetIndividualInfoFromXML(String xmlName)
        {
            // Returns null for a missing file. Exceptions from loading or from
            // GetPropertiesOfIndividual, such as a malformed releaseDate, are not caught here. In
            // ParseSeqXML, both the exception and a null result end in its catch and a false
            // return.
            if (System.IO.File.Exists(xmlName))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ValidationType = ValidationType.None;
                settings.ProhibitDtd = false;
                settings.MaxCharactersFromEntities = MaxCharactersFromEntities;
                XmlReader myreader = XmlReader.Create(xmlName, settings);
                XPathDocument myDoc = new XPathDocument(myreader);
                myreader.Close();
                XPathNavigator myNavigator = myDoc.CreateNavigator();

                return GetPropertiesOfIndividual(myNavigator);
            }
            return null;
        }
        /// <summary>
        /// Get the ordered list of individual from xml file.
        /// </summary>
        /// <param name="xmlName"></param>
        /// <returns></returns>
        public static List<OrderedInfo> GetOrderedListFromIndividualXML(String xmlName)
        {
            // Only the individual layout's element INSTANCE is searched, so UXSP files give an
            // empty list. The three ordered properties are collected first and then zipped by
            // ParseOrderedInfoList. If any of them is missing, or the lengths differ, the result
            // is empty.
            List<OrderedInfo> orderedInfoList = new List<OrderedInfo>();
            if (System.IO.File.Exists(xmlName))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.XmlResolver = null;
                settings.ValidationType = ValidationType.None;
                settings.ProhibitDtd = false;
                settings.MaxCharactersFromEntities = MaxCharactersFromEntities;
                XmlReader myreader = XmlReader.Create(xmlName, settings);
                XPathDocument myDoc = new XPathDocument(myreader);
                myreader.Close();
                XPathNavigator myNavigator = myDoc.CreateNavigator();

                XPathNavigator orderedListNavigator = myNavigator.SelectSingleNode("//" +
                                            MESSAGENode +
                                            "/" +
                                            SIMPLEREQNode +
                                            "/" +
                                            IMETHODCALLNode +
                                            "/" +
                                            IPARAMVALUENode +
                                            "/" +
                                            INSTANCENode +
                                            "[@" +
                                            CLASSNAMEAtt +
                                            "= '" +
                                            IBMPSG_SystemUpdateElementValue +
                                            "']");

                if (orderedListNavigator != null && orderedListNavigator.MoveToFirstChild())
                {
                    List<string> machineTypeList = new List<string>();
                    List<OperatingSystemType> opList = new List<OperatingSystemType>();
                    List<OSArchitecture> oaList = new List<OSArchitecture>();
                    do
                    {
                        switch (orderedListNavigator.GetAttribute(NAMEAtt, String.Empty))
                        {
                            case OrderedMachineTypeListValue:
                                machineTypeList = GetOrderedMachineTypeList(orderedListNavigator);                               
                                break;
                            case OrderedOSListValue:
                                opList = GetOrderedOSList(orderedListNavigator);                                
                                break;
                            case OrderedOSArchitectureListValue:
                                oaList = GetOrderedOSArchitectureList(orderedListNavigator);                                
                                break;
                            default:
                                break;

                        }
                    } while (orderedListNavigator.MoveToNext());

                    // Zipping happens only after all children have been seen, so the three
                    // properties may appear in any order in the file.
                    orderedInfoList = ParseOrderedInfoList(machineTypeList, opList, oaList);
                }
            }
            return orderedInfoList;
        }

        //Return the version which replace abnormal charactors with '.'
        private static string HandleAbnormalVersionString(string version)
        {
            // Builds a dotted version from the runs of digits in version. For example, "2.1.3"
            // gives "2.1.3", "v10-b2" gives "10.2" and a single run such as "v7" gives "7.0". No
            // digits gives "1.0", and null or empty gives "" with an error logged.
            string handledVersion = "";

            if (!string.IsNullOrEmpty(version))
            {
                log.Info(string.Format("HandleAbnormalVersionString(string version), version arg: {0}", version));

                Regex regex = new Regex("\\d+");
                MatchCollection mc = regex.Matches(version);
                if (mc.Count > 0)
                {
                    //Protection for Linux driver such as 2.1.3
                    if (mc.Count == 1)
                    {
                        handledVersion = mc[0].Value + ".0";
                    }
                    else
                    {
                        for (int i = 0; i < mc.Count; i++)
                        {
                            handledVersion = handledVersion + mc[i].Value + ".";
                        }
                        // Each run was followed by a dot, and TrimEnd removes the one after the
                        // last run. Runs contain only digits, so no other trailing dot can exist.
                        handledVersion = handledVersion.TrimEnd('.');
                    }
                }
                else
                {
                    handledVersion = "1.0";
                }
            }
            else
            {

                log.Error("HandleAbnormalVersionString(string version), version arg is null or empty.");
            }
            log.Info(string.Format("HandleAbnormalVersionString(string version), return: {0}", handledVersion));

            return handledVersion;
        }

        //Get the individual properties
        private static IndividualInfo GetPropertiesOfIndividual(XPathNavigator navigator)
        {
            // Fills an IndividualInfo from the first element INSTANCE of the individual layout.
            // With no such INSTANCE, or none with children, an empty IndividualInfo is returned
            // and no post-processing runs. The three ordered lists start empty, so
            // ParseOrderedInfoList gets empty lists rather than nulls when a property is absent.
            var log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            IndividualInfo individual = new IndividualInfo();
            string keyValue = "";//To relize the FW control product version;eg. qle_fw_2672 GA12
            int versionPoint = 0; //Each '.' add one eg:10.0.2.3 
            int dataBegin = -1;
            int dataEnd = -1;
            List<string> machineTypeList = new List<string>();
            List<OperatingSystemType> opList = new List<OperatingSystemType>();
            List<OSArchitecture> oaList = new List<OSArchitecture>();
           
            XPathNavigator individualNavigator = navigator.SelectSingleNode("//" +
                                            MESSAGENode +
                                            "/" +
                                            SIMPLEREQNode +
                                            "/" +
                                            IMETHODCALLNode +
                                            "/" +
                                            IPARAMVALUENode +
                                            "/" +
                                            INSTANCENode +
                                            "[@" +
                                            CLASSNAMEAtt +
                                            "= '" +
                                            IBMPSG_SystemUpdateElementValue +
                                            "']");
            if (individualNavigator != null && individualNavigator.MoveToFirstChild())
            {
                do
                {
                    switch (individualNavigator.GetAttribute(NAMEAtt, String.Empty))
                    {
                        case NameValue:
                            individual.Name = GetValueProperty(individualNavigator);
                            break;
                        case VersionValue:
                            
                            // This is the same reduction as in GetPackageListOfUXSP, with two
                            // differences. Here the try also covers the space search, and dots and
                            // spaces are trimmed from both ends at the end. With fewer than two
                            // spaces, the raw value stays and OriginalVersion is not set here.
                            individual.Version = GetValueProperty(individualNavigator);
                            keyValue = individual.Version;
                            try
                            {
                                dataBegin = individual.Version.IndexOf(' ');
                                dataEnd = individual.Version.LastIndexOf(' ');
                                if (dataEnd > dataBegin)
                                {
                                    dataBegin += 1;
                                    individual.Version = individual.Version.Substring(dataBegin, dataEnd - dataBegin);
                                    individual.OriginalVersion = individual.Version;

                                    dataBegin = individual.Version.IndexOf('-');
                                    dataEnd = individual.Version.LastIndexOf('-');
                                    if (dataBegin != dataEnd)
                                    {
                                        individual.Version = individual.Version.Substring(0, dataEnd);
                                    }

                                    // versionPoint counts the dots of the text cut at the last
                                    // '-'. It is not reset here, so it starts from its declared
                                    // zero.
                                    if (dataBegin != -1)
                                    {
                                        for (int i = 0; i < individual.Version.Length; i++)
                                        {
                                            Char temp = individual.Version[i];
                                            if (temp.Equals('.'))
                                            {
                                                versionPoint++;
                                            }
                                        }
                                        if (versionPoint < 3)
                                        {
                                            individual.Version = individual.Version.Replace('-', '.');
                                        }
                                        else
                                        {
                                            individual.Version = individual.Version.Substring(0, dataBegin);
                                        }
                                    }
                                    //get version
                                    do
                                    {
                                        if (Char.IsLetter(individual.Version[0]))
                                        {
                                            individual.Version = individual.Version.Substring(1);
                                        }

                                    } while (Char.IsLetter(individual.Version[0]));

                                    // Dots are trimmed from both ends first, then spaces, e.g.
                                    // ".1.2." becomes "1.2".
                                    individual.Version = individual.Version.Trim('.');
                                    individual.Version = individual.Version.Trim(' ');
                                }
                            }
                            catch
                            {

                                // OriginalVersion is assigned before any step that can throw, so
                                // the fallback gets the middle text between the spaces.
                                individual.Version = HandleAbnormalVersionString(individual.OriginalVersion);
                            }

                            break;
                        case BuildNumberValue:
                            individual.BuildNumber = GetValueProperty(individualNavigator);
                            break;
                        case DescriptionValue:
                            individual.Description = GetValueProperty(individualNavigator);
                            break;
                        case IdentificationCodeValue:
                            individual.ID = GetValueProperty(individualNavigator);
                            individual.XMLFileName = individual.ID + XMLSuffix;
                            break;
                        case IndividualReadMeValue:
                            individual.ReadMeFile = GetValueProperty(individualNavigator);
                            break;
                        case ReleaseDateValue:
                            // releaseDate must begin with eight digits: four for the year, two for
                            // the month, two for the day. A shorter string, a non-number or an
                            // impossible date throws, and this method does not catch it.
                            String releaseDate = GetValueProperty(individualNavigator);
                            String year = releaseDate.Substring(0, 4);
                            String month = releaseDate.Substring(4, 2);
                            String day = releaseDate.Substring(6, 2);
                            individual.ReleaseTime = new System.DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
                            break;
                        case CategoryValue:
                            individual.Category = GetValueProperty(individualNavigator);
                            break;
                        case RebootRequiredValue:
                            String reboot = GetValueProperty(individualNavigator);
                            try
                            {
                                individual.RebootRequired = int.Parse(reboot);
                            }
                            catch (Exception e)
                            {
                                log.Error("The rebootRequired value (" + reboot + ") is not an INT value!", e);
                            }
                            break;
                        // The ordered lists are only stored here and combined into OrderedInfoList
                        // after the loop, so their position in the file does not matter.
                        case OrderedMachineTypeListValue:
                            machineTypeList = GetOrderedMachineTypeList(individualNavigator);                                                                                   
                            break;
                        case OrderedOSListValue:
                            opList = GetOrderedOSList(individualNavigator);
                            break;
                        case OrderedOSArchitectureListValue:
                            oaList = GetOrderedOSArchitectureList(individualNavigator);  
                            break;
                        case IndividualChangeHistoryFile:
                            individual.ChangeFile = GetValueProperty(individualNavigator);                          
                            break;
                        case InstallCommandLine:     
                            individual.InstallCMD = GetValueProperty(individualNavigator);                            
                            break;
                        case InstallDirectory:
                            individual.InstallDir = GetValueProperty(individualNavigator);
                            break;
                        case InstallLog:
                            individual.InstallLog = GetValueProperty(individualNavigator);
                            break;
                        case InstallationNotes:
                            individual.InstallNotes = GetValueProperty(individualNavigator);
                            break;
                        case UninstallCommandLine:
                            individual.UnInstallCMD = GetValueProperty(individualNavigator);
                            break;
                        case UnattendedInstallCommandLine:
                            individual.UnattendedInstallCMD = GetValueProperty(individualNavigator);
                            break;
                        case ApplicableOperatingSystemsValue:
                            // Unlike the UXSP path, operating systems are kept as raw strings
                            // here, so unknown names do not throw.
                            individual.ApplyOS = GetApplyOSList(individualNavigator);
                            break;
                        case IndividualManufacturer:
                            individual.Manufacture = GetValueProperty(individualNavigator);                          
                            break;
                        case IndividualSize:
                            individual.Size = Convert.ToInt64(GetValueProperty(individualNavigator));
                            break;
                        case LocalUpdateSelection:
                            individual.UpdateSelection = GetValueProperty(individualNavigator);
                            break;
                        case Payload:
                            individual.Payload = GetValueProperty(individualNavigator);
                            break;
                        case MinFlashModule:
                            individual.MinFlashModule = GetValueProperty(individualNavigator);
                            break;
                        case CoReq:
                            // coReq, preReq and supersedeIdentificationCode each become one
                            // comma-separated string, e.g. values A and B give "A,B".
                            individual.CoReq = GetValueList(individualNavigator);
                            break;
                        case PreReq:
                            individual.PreReq = GetValueList(individualNavigator);
                            break;
                        case Supersede:
                            individual.Supersede = GetValueList(individualNavigator);
                            break;
                        default:
                            break;

                    }
                } while (individualNavigator.MoveToNext());

                // An incomplete or unequal set of ordered properties yields an empty
                // OrderedInfoList rather than a partial one.
                individual.OrderedInfoList = ParseOrderedInfoList(machineTypeList, opList, oaList);
                //The OSA IPMI Driver or IBM Baseboard Management  must setting version with the last data of [xxxxxx]
                if (individual.Name.Contains("OSA IPMI Driver") && keyValue != "" || individual.Name.Contains("IBM Baseboard Management Controller") && keyValue != "")
                {
                    // This is the same name-specific suffix step as in GetPackageListOfUXSP. It
                    // runs only when a Version was read (keyValue not empty) and Name contains one
                    // of the two tested substrings.
                    dataBegin = keyValue.IndexOf('[');
                    if (dataBegin != -1)
                    {
                        dataEnd = keyValue.IndexOf('-', dataBegin);
                        if (dataEnd != -1)
                        {
                            keyValue = keyValue.Substring(++dataBegin, dataEnd - dataBegin);
                            if (keyValue.Length > 3)
                            {
                                keyValue = keyValue.Substring(keyValue.Length - 3, 3);
                            }
                        }
                    }
                    versionPoint = 0;
                    for (int i = 0; i < individual.Version.Length; i++)
                    {
                        if (individual.Version[i].Equals('.'))
                        {
                            versionPoint++;
                        }
                    }
                    if(versionPoint >= 3)
                    {
                        // The suffix is glued onto the last segment, which is then capped at five
                        // characters, exactly as in the UXSP package reader.
                        individual.Version += keyValue;
                        dataEnd = individual.Version.LastIndexOf('.');
                        if (individual.Version.Substring(++dataEnd).Length >= 5)
                        {
                            individual.Version = individual.Version.Substring(0, individual.Version.Length-individual.Version.Substring(dataEnd).Length+5);
                        }

                    }
                    else
                    {
                        individual.Version += "."+keyValue;
                    }
                }

                // For IDs containing the tested substring, everything up to and including the
                // first '_' of the reduced version is dropped, e.g. "ab_1.2" becomes "1.2".
                // Versions without '_' are unchanged.
                if (individual.ID.Contains("qlgc_fw_nic"))
                {
                    dataBegin = individual.Version.IndexOf('_');
                    if (dataBegin != -1)
                    {
                        individual.Version = individual.Version.Substring(dataBegin + 1);
                    }
                }
            }

            return individual;

        }

        /// <summary>
        /// Write the seq xml file.
        /// </summary>
        /// <param name="seq"> The seq information. </param>
        /// <remarks> The XML file contains following information; XMLFileName, ChangeFile, ReadMeFile, IsExisted. </remarks>
        /// <param name="path"> The file name path. </param>
        public static Boolean WriteSeqXML(SeqPackageInfo seq, string path)
        {
            // Builds a new document in memory and saves it to path, replacing any existing file.
            // Any exception is logged as a warning and yields false; true means Save completed.
            var log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            Boolean result = false;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode headNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                xmlDoc.AppendChild(headNode);
                // SeqPackageInfo is the root element. JudgeIsUXSPOrIndividual recognizes sequence
                // files by this element, and ParseSeqXML requires it as the document element.
                XmlElement packageInfo = xmlDoc.CreateElement(SeqPackageInfo);
                xmlDoc.AppendChild(packageInfo);
                XmlElement id = xmlDoc.CreateElement(SeqID);
                id.InnerText = seq.ID;
                packageInfo.AppendChild(id);
                XmlElement version = xmlDoc.CreateElement(SeqVersion);
                version.InnerText = seq.Version;
                packageInfo.AppendChild(version);
                XmlElement originVersion = xmlDoc.CreateElement(SeqOriginalVersion);
                originVersion.InnerText = seq.OriginalVersion;
                packageInfo.AppendChild(originVersion);
                XmlElement nameElem = xmlDoc.CreateElement(SeqName);
                nameElem.InnerText = seq.Name;
                packageInfo.AppendChild(nameElem);
                XmlElement description = xmlDoc.CreateElement(SeqDescription);
                description.InnerText = seq.Description;
                packageInfo.AppendChild(description);
                XmlElement mt = xmlDoc.CreateElement(SeqMachineType);
                mt.InnerText = seq.MachineType;
                packageInfo.AppendChild(mt);
                XmlElement xmlName = xmlDoc.CreateElement(SeqXMLFileName);
                xmlName.InnerText = seq.XMLFileName;
                packageInfo.AppendChild(xmlName);
                XmlElement changeFile = xmlDoc.CreateElement(SeqChangeFile);
                changeFile.InnerText = seq.ChangeFile;
                packageInfo.AppendChild(changeFile);
                XmlElement readmeFile = xmlDoc.CreateElement(SeqReadMeFile);
                readmeFile.InnerText = seq.ReadMeFile;
                packageInfo.AppendChild(readmeFile);
                XmlElement isExisted = xmlDoc.CreateElement(SeqIsExisted);
                // Booleans are written with bool.ToString ("True"/"False") and enums by member
                // name. Convert.ToBoolean and Enum.Parse in ParseSeqXML read those forms back.
                isExisted.InnerText = seq.IsExisted.ToString();
                packageInfo.AppendChild(isExisted);
                XmlElement isSelected = xmlDoc.CreateElement(SeqIsSelected);
                isSelected.InnerText = seq.IsSelected.ToString();
                packageInfo.AppendChild(isSelected);
                XmlElement isExpired = xmlDoc.CreateElement(SeqIsExpired);
                isExpired.InnerText = seq.IsExpired.ToString();
                packageInfo.AppendChild(isExpired);
                XmlElement arch = xmlDoc.CreateElement(SeqUpdateArch);
                arch.InnerText = seq.Arch.ToString();
                packageInfo.AppendChild(arch);
                XmlElement seqPackageList = xmlDoc.CreateElement(SeqPackageList);
                packageInfo.AppendChild(seqPackageList);
                // Each member is written with only its ID and its machine type, as a Type element.
                // ParseSeqXML rebuilds everything else by reloading the member's own descriptor
                // file, named after the ID. No FolderName is written, so on reading, members are
                // looked up in the sequence file's own folder.
                foreach (IndividualInfo individualInfo in seq.PackageList)
                {
                    XmlElement seqIndividualInfo = xmlDoc.CreateElement(SeqIndividualInfo);
                    seqPackageList.AppendChild(seqIndividualInfo);
                    XmlElement individualID = xmlDoc.CreateElement(SeqIndividualID);
                    individualID.InnerText = individualInfo.ID;
                    seqIndividualInfo.AppendChild(individualID);
                    XmlElement machineType = xmlDoc.CreateElement(SeqMachineTypeInfoType);
                    machineType.InnerText = individualInfo.MachineType;
                    seqIndividualInfo.AppendChild(machineType);
                }

                xmlDoc.Save(path);
                result = true;
            }
            catch (Exception e)
            {
                // Logged as a warning; the caller learns of the failure only from the false return
                // value.
                log.Warn("fail to write sequence xml file", e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Get seq information from XML file.
        /// </summary>
        /// <param name="fileName"> The file name. </param>
        /// <remarks> The XML file contains following information; FolderName, XMLFileName, ChangeFile, ReadMeFile, IsExisted. </remarks>
        /// <param name="seq"> The sequence information. </param>
        /// <returns></returns>
        public static Boolean ParseSeqXML(string fileName, out SeqPackageInfo seq)
        {
            // seq is assigned before anything can fail, so callers always receive an object. After
            // a failure it may be only partly filled; the return value says whether the whole file
            // was read.
            var log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
            seq = new SeqPackageInfo();
            List<IndividualInfo> infoList = new List<IndividualInfo>();
            try
            {
                seq.FolderPath = System.IO.Path.GetDirectoryName(fileName);
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileName);
                // The path is evaluated relative to the document, so SeqPackageInfo must be the
                // root element. Otherwise packageInfoNode is null, the next line throws and the
                // method returns false.
                XmlNode packageInfoNode = xmlDoc.SelectSingleNode(SeqPackageInfo);
                XmlNodeList packageInfoList = packageInfoNode.ChildNodes;
                foreach (XmlNode packageInfoChild in packageInfoList)
                {
                    // Every child is cast to XmlElement. Any other node kind at this level, such
                    // as an XML comment, throws and the method returns false.
                    XmlElement element = (XmlElement)packageInfoChild;
                    switch (element.Name)
                    {
                        case SeqID:
                            seq.ID = element.InnerText;
                            break;
                        case SeqName:
                            seq.Name = element.InnerText;
                            break;
                        case SeqVersion:
                            seq.Version = element.InnerText;
                            break;
                        case SeqOriginalVersion:
                            seq.OriginalVersion = element.InnerText;
                            break;
                        case SeqDescription:
                            seq.Description = element.InnerText;
                            break;
                        case SeqPackageList:
                            // Each package entry yields an ID, a folder and a machine type. The
                            // direct Type form written by WriteSeqXML and a MachineTypeList form
                            // (FolderName and Type from its first child) are both accepted;
                            // whichever comes later in document order wins.
                            XmlNodeList packageList = element.ChildNodes;
                            foreach (XmlNode packageNode in packageList)
                            {
                                String originSeqID = "";
                                String originSeqFolder = "";
                                String machineType = "";
                                XmlNodeList packageChildList = packageNode.ChildNodes;
                                foreach (XmlNode packageChild in packageChildList)
                                {
                                    XmlElement xmlEle = (XmlElement)packageChild;
                                    switch (xmlEle.Name)
                                    {
                                        case SeqID:
                                            originSeqID = xmlEle.InnerText;
                                            break;
                                        case SeqMachineTypeList:
                                            XmlNodeList list1 = xmlEle.ChildNodes;
                                            // Only the first child of MachineTypeList is read. An
                                            // empty MachineTypeList makes list1[0] null, the next
                                            // access throws, and the parse returns false.
                                            XmlNodeList list2 = list1[0].ChildNodes;
                                            foreach (XmlNode child in list2)
                                            {
                                                if (child.Name == SeqMachineTypeFolder)
                                                {
                                                    originSeqFolder = child.InnerText;
                                                }
                                                if (child.Name == SeqMachineTypeInfoType)
                                                {
                                                    machineType = child.InnerText;
                                                }

                                            }
                                            break;
                                        case SeqMachineTypeInfoType:
                                            machineType = xmlEle.InnerText;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                // Without a stored folder, the member is looked up in
                                // seq.FolderPath as it stands at this moment. That is the sequence
                                // file's directory, unless a top-level MachineTypeList earlier in
                                // the document set another FolderName.
                                if (originSeqFolder == "")
                                {
                                    originSeqFolder = seq.FolderPath;
                                }
                                // Joins the parts with a backslash, e.g. folder "D:\pkgs" and ID
                                // "abc" give "D:\pkgs\abc.xml". A missing file makes
                                // GetIndividualInfoFromXML return null, the next line throws, and
                                // the whole parse returns false.
                                String xmlFileName = originSeqFolder + "\\" + originSeqID + XMLSuffix;
                                IndividualInfo info = GetIndividualInfoFromXML(xmlFileName);
                                info.MachineType = machineType;
                                info.FolderPath = originSeqFolder;
                                // Loaded members are marked present, unselected and not expired,
                                // whatever their descriptor files contain.
                                info.IsExisted = true;
                                info.IsSelected = false;
                                info.IsExpired = Expired.NO;
                                infoList.Add(info);
                            }
                            break;
                        case SeqChangeFile:
                            seq.ChangeFile = element.InnerText;
                            break;
                        case SeqMachineType:
                            seq.MachineType = element.InnerText;
                            break;
                        case SeqIsExisted:
                            seq.IsExisted = Convert.ToBoolean(element.InnerText);
                            break;
                        case SeqIsExpired:
                            seq.IsExpired = (Expired)Enum.Parse(typeof(Expired), element.InnerText);
                            break;
                        case SeqIsSelected:
                            seq.IsSelected = Convert.ToBoolean(element.InnerText);
                            break;
                        case SeqReadMeFile:
                            seq.ReadMeFile = element.InnerText;
                            break;
                        case SeqXMLFileName:
                            seq.XMLFileName = element.InnerText;
                            break;
                        case SeqMachineTypeList:
                            // A top-level MachineTypeList sets machine type, flags and folder from
                            // its first child. Between it and the plain elements, whichever comes
                            // later in the file wins.
                            XmlNodeList list = element.ChildNodes;
                            XmlNodeList childList = list[0].ChildNodes;
                            foreach (XmlNode child in childList)
                            {
                                XmlElement xmlELe = (XmlElement)child;
                                switch (xmlELe.Name)
                                {
                                    case SeqMachineTypeInfoType:
                                        seq.MachineType = xmlELe.InnerText;
                                        break;
                                    case SeqIsExpired:
                                        seq.IsExpired = (Expired)Enum.Parse(typeof(Expired), xmlELe.InnerText);
                                        break;
                                    case SeqIsSelected:
                                        seq.IsSelected = Convert.ToBoolean(xmlELe.InnerText);
                                        break;
                                    case SeqIsExisted:
                                        seq.IsExisted = Convert.ToBoolean(xmlELe.InnerText);
                                        break;
                                    case SeqMachineTypeFolder:
                                        seq.FolderPath = xmlELe.InnerText;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        case SeqUpdateArch:
                            seq.Arch = (UpdateArch)Enum.Parse(typeof(UpdateArch), element.InnerText);
                            break;
                        default:
                            break;
                    }
                }
                // Members are attached only after every child has been processed. The ordered list
                // is then derived from them by UpdateManagement.GetOrderedListBySeqIndividualList.
                seq.PackageList = infoList;
                seq.OrderedInfoList = UpdateManagement.GetOrderedListBySeqIndividualList(seq.PackageList);
            }
            catch (Exception e)
            {
                // This catch covers every failure above, not only file access. The partly filled
                // seq stays in the out parameter.
                log.Warn("Deserializer the sequence file, get filestream failed.", e);
                return false;
            }
            return true;
        }
        #endregion

        #region Provide Private Methods
        /// <summary>
        /// Returns the text of the current property's VALUE child. Without one, it returns the
        /// string value of the current node itself, i.e. all its descendant text. The navigator is
        /// moved back to the property because callers continue their MoveToNext walk from it.
        /// </summary>
        private static String GetValueProperty(XPathNavigator navigator)
        {
            string valueText = string.Empty;
            bool onValue = navigator.MoveToChild(VALUENode, String.Empty);
            valueText = navigator.Value;
            if (onValue)
                navigator.MoveToParent();//back to the before node.
            return valueText;
        }

        /// <summary>
        /// Works relative to the current PROPERTY.ARRAY, reading each VALUE.ARRAY/VALUE text. Each
        /// text must be an OperatingSystemType name, since Enum.Parse is case-sensitive and throws
        /// otherwise. Select creates its own iterator, so the caller's navigator stays on the
        /// property.
        /// </summary>
        private static List<OperatingSystemType> GetOSList(XPathNavigator navigator)
        {
            List<OperatingSystemType> osTypeList = new List<OperatingSystemType>();
            
            XPathNodeIterator osIter = navigator.Select(VALUEARRAYNode +
                                                        "/" +
                                                        VALUENode);
            while (osIter.MoveNext())
            {
                OperatingSystemType osType = (OperatingSystemType)Enum.Parse(typeof(OperatingSystemType), osIter.Current.Value);
                osTypeList.Add(osType);
            }

            return osTypeList;
        }

        /// <summary>
        /// Keeps machine-type strings exactly as written, brackets included, in document order. No
        /// bracket extraction happens here.
        /// </summary>
        private static List<string> GetOrderedMachineTypeList(XPathNavigator node)
        {
            List<string> machineTypeList = new List<string>();            
            XPathNodeIterator iter = node.Select(VALUEARRAYNode +
                                                "/" +
                                                VALUENode);
            while (iter.MoveNext())
            {
                machineTypeList.Add(iter.Current.Value);
            }
            return machineTypeList;
        }

        /// <summary>
        /// Order is preserved because ParseOrderedInfoList pairs the entries of the three lists by
        /// index.
        /// </summary>
        private static List<OperatingSystemType> GetOrderedOSList(XPathNavigator node)
        {
            List<OperatingSystemType> osTypeList = new List<OperatingSystemType>();
            XPathNodeIterator iter = node.Select(VALUEARRAYNode +
                                                "/" +
                                                VALUENode);
            while (iter.MoveNext())
            {
                OperatingSystemType osType = (OperatingSystemType)Enum.Parse(typeof(OperatingSystemType), iter.Current.Value);
                osTypeList.Add(osType);
            }
            return osTypeList;
        }

        /// <summary>
        /// Architecture names must match OSArchitecture members. Entry j pairs with entry j of the
        /// machine-type and OS lists.
        /// </summary>
        private static List<OSArchitecture> GetOrderedOSArchitectureList(XPathNavigator node)
        {
            List<OSArchitecture> archTypeList = new List<OSArchitecture>();
            XPathNodeIterator iter = node.Select(VALUEARRAYNode +
                                                "/" +
                                                VALUENode);
            while (iter.MoveNext())
            {
                OSArchitecture archType = (OSArchitecture)Enum.Parse(typeof(OSArchitecture), iter.Current.Value);
                archTypeList.Add(archType);
            }
            return archTypeList;
        }

        /// <summary>
        /// Values are collected as raw strings without enum parsing, so any text is accepted.
        /// </summary>
        private static List<string> GetApplyOSList(XPathNavigator navigator)
        {
            List<string> osTypeList = new List<string>();

            XPathNodeIterator osIter = navigator.Select(VALUEARRAYNode +
                                                        "/" +
                                                        VALUENode);
            while (osIter.MoveNext())
            {
                String osType = osIter.Current.Value;
                osTypeList.Add(osType);
            }

            return osTypeList;
        }

        /// <summary>
        /// Joins values with commas. TrimEnd removes every trailing comma, so trailing empty values
        /// vanish too: values A and "" give "A". No values give "".
        /// </summary>
        private static String GetValueList(XPathNavigator navigator)
        {
             string valueText = string.Empty;

            XPathNodeIterator osIter = navigator.Select(VALUEARRAYNode +
                                                        "/" +
                                                        VALUENode);
            while (osIter.MoveNext())
            {
                valueText += osIter.Current.Value + ",";
            }
            if (valueText.EndsWith(","))
            {
                valueText = valueText.TrimEnd(',');
            }
            return valueText;
        }

        /// <summary>
        /// Pairs the three lists by index into OrderedInfo entries, but only when all three are
        /// non-empty and equal in length. For example, two machine types, two OS entries and one
        /// architecture give an empty list rather than a partial one.
        /// </summary>
        private static List<OrderedInfo> ParseOrderedInfoList(List<String> machineTypeList, List<OperatingSystemType> osList, List<OSArchitecture> osArcList)
        {
            List<OrderedInfo> orderedInfoList = new List<OrderedInfo>();
            //Check the Ordered List is validate
            if (machineTypeList.Count != 0 && machineTypeList.Count == osList.Count && osList.Count == osArcList.Count)
            {
                for (int j = 0; j < machineTypeList.Count; j++)
                {
                    // Each entry starts from default(OrderedInfo) and takes position j of every
                    // list.
                    OrderedInfo orderInfo = default(OrderedInfo);
                    orderInfo.MachineType = machineTypeList[j];
                    orderInfo.OSType = osList[j];
                    orderInfo.OSArc = osArcList[j];
                    orderedInfoList.Add(orderInfo);//Fill in orderedInfoList
                }
            }
            return orderedInfoList;
        }

        /// <summary>
        /// Returns null unless the product's applicable machine types include machineType.
        /// Otherwise it returns a UXSPInfo with only Name, ID and the file name derived from it,
        /// Version, and the package list. OS list, readme, change file and manufacturer are not
        /// read.
        /// </summary>
        private static UXSPInfo GetSummaryOfUXSP(XPathNavigator navigator, String machineType)
        {
            UXSPInfo uxspInfo = null;
            if (IsIncludeMachineType(navigator, PackageType.UXSP, machineType))
            {
                uxspInfo = new UXSPInfo();
                XPathNavigator uxspNavigator = navigator.SelectSingleNode("//" +
                                                        MESSAGENode +
                                                        "/" +
                                                        MULTIREQNode +
                                                        "/" +
                                                        SIMPLEREQNode +
                                                        "/" +
                                                        IMETHODCALLNode +
                                                        "/" +
                                                        IPARAMVALUENode +
                                                        "/" +
                                                        INSTANCENode +
                                                        "[@" +
                                                        CLASSNAMEAtt +
                                                        "= '" +
                                                        IBMPSG_SystemUpdateProductValue +
                                                        "']");
                if (uxspNavigator != null && uxspNavigator.MoveToFirstChild())
                {
                    do
                    {
                        switch (uxspNavigator.GetAttribute(NAMEAtt, String.Empty))
                        {
                            case NameValue:
                                uxspInfo.Name = GetValueProperty(uxspNavigator);
                                break;
                            case IdentifyingNumberValue:
                                uxspInfo.ID = GetValueProperty(uxspNavigator);
                                uxspInfo.XMLFileName = uxspInfo.ID + XMLSuffix;
                                break;
                            case VersionValue:
                                uxspInfo.Version = GetValueProperty(uxspNavigator);
                                uxspInfo.OriginalVersion = uxspInfo.Version;
                                break;

                            default:
                                break;

                        }
                    } while (uxspNavigator.MoveToNext());
                }

                //get PackagList
                uxspInfo.PackageList = GetPackageListOfUXSP(navigator);
            }
            return uxspInfo;
        }

        /// <summary>
        /// Returns null unless the element INSTANCE lists machineType. Otherwise only Name,
        /// Version, ID with its file name, Category and RebootRequired are read.
        /// </summary>
        private static IndividualInfo GetSummaryOfIndividual(XPathNavigator navigator, String machineType)
        {
            IndividualInfo individual = null;
            if (IsIncludeMachineType(navigator, PackageType.Individual, machineType))
            {
                individual = new IndividualInfo();
                XPathNavigator individualNavigator = navigator.SelectSingleNode("//" +
                                                MESSAGENode +
                                                "/" +
                                                SIMPLEREQNode +
                                                "/" +
                                                IMETHODCALLNode +
                                                "/" +
                                                IPARAMVALUENode +
                                                "/" +
                                                INSTANCENode +
                                                "[@" +
                                                CLASSNAMEAtt +
                                                "= '" +
                                                IBMPSG_SystemUpdateElementValue +
                                                "']");
                if (individualNavigator != null && individualNavigator.MoveToFirstChild())
                {
                    do
                    {
                        switch (individualNavigator.GetAttribute(NAMEAtt, String.Empty))
                        {
                            case NameValue:
                                individual.Name = GetValueProperty(individualNavigator);
                                break;
                            case VersionValue:

                                individual.Version = GetValueProperty(individualNavigator);                             
                                // A lighter reduction than GetPropertiesOfIndividual: take the
                                // middle text between the first and last space, cut at the first
                                // '-', then drop one trailing non-digit. Middle text "1.2.3a"
                                // gives "1.2.3", while "1.2ab" gives "1.2a". There is no try here,
                                // so empty middle text makes the indexing throw to the caller.
                                int dataBegin = individual.Version.IndexOf(' ');
                                int dataEnd = individual.Version.LastIndexOf(' ');
                                if (dataEnd > dataBegin)
                                {
                                    dataBegin += 1;
                                    individual.Version = individual.Version.Substring(dataBegin, dataEnd - dataBegin);
                                    dataBegin = individual.Version.IndexOf('-');
                                     if (dataBegin != -1)
                                     {
                                            individual.Version = individual.Version.Substring(0, dataBegin);
                                     }
                                    int dataLen = individual.Version.Length;
                                    String tempCompare = "0123456789";
                                    dataBegin = tempCompare.IndexOf(individual.Version[(dataLen - 1)]);
                                    if (dataBegin == -1)
                                    {
                                        individual.Version = individual.Version.Substring(0, dataLen - 1);
                                    }
                                }
                                break;
                            case IdentificationCodeValue:
                                individual.ID = GetValueProperty(individualNavigator);
                                individual.XMLFileName = individual.ID + XMLSuffix;
                                break;
                            case CategoryValue:
                                individual.Category = GetValueProperty(individualNavigator);
                                break;
                            case RebootRequiredValue:
                                String reboot = GetValueProperty(individualNavigator);
                                try
                                {
                                    individual.RebootRequired = int.Parse(reboot);
                                }
                                catch (Exception e)
                                {
                                    var log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
                                    log.Error("The rebootRequired value (" + reboot + ") is not an INT value!", e);
                                }
                                break;
                            default:
                                break;

                        }
                    } while (individualNavigator.MoveToNext());
                }
            }
            return individual;
        }

        //Judge whether the package supports the machine type
        private static bool IsIncludeMachineType(XPathNavigator navigator, PackageType packType, String machineType)
        {
            // Returns true as soon as one applicable machine type's bracketed text equals
            // machineType exactly (ordinal, case-sensitive). For example, "Server [ABCD]" matches
            // "ABCD" but not "abcd". Package types other than Individual and UXSP leave mIter null
            // and give false.
            bool isInclude = false;
            XPathNodeIterator mIter = null;

            switch (packType)
            {
                case PackageType.Individual:
                    mIter = navigator.Select("//" +
                                        MESSAGENode +
                                        "/" +
                                        SIMPLEREQNode +
                                        "/" +
                                        IMETHODCALLNode +
                                        "/" +
                                        IPARAMVALUENode +
                                        "/" +
                                        INSTANCENode +
                                        "[@" +
                                        CLASSNAMEAtt +
                                        "= '" +
                                        IBMPSG_SystemUpdateElementValue +
                                        "']" +
                                        "/" +
                                        PROPERTYARRAYNode +
                                        "[@" +
                                        NAMEAtt +
                                        "= '" +
                                        ApplicableMachineTypesValue +
                                        "']" +
                                        "/" +
                                        VALUEARRAYNode +
                                        "/" +
                                        VALUENode);

                    break;
                case PackageType.UXSP:
                    mIter = navigator.Select("//" +
                                        MESSAGENode +
                                        "/" +
                                        MULTIREQNode +
                                        "/" +
                                        SIMPLEREQNode +
                                        "/" +
                                        IMETHODCALLNode +
                                        "/" +
                                        IPARAMVALUENode +
                                        "/" +
                                        INSTANCENode +
                                        "[@" +
                                        CLASSNAMEAtt +
                                        "= '" +
                                        IBMPSG_SystemUpdateProductValue +
                                        "']" +
                                        "/" +
                                        PROPERTYARRAYNode +
                                        "[@" +
                                        NAMEAtt +
                                        "= '" +
                                        ApplicableMachineTypesValue +
                                        "']" +
                                        "/" +
                                        VALUEARRAYNode +
                                        "/" +
                                        VALUENode);

                    break;
            } 

            if (mIter != null)
            {
                // Uses the same extraction as ParseMachineTypeListFromXML: the text from the last
                // '[' to the last ']'. Values without a proper pair are skipped, and the loop
                // stops at the first match.
                while (mIter.MoveNext())
                {
                    String mType = mIter.Current.Value;
                    int rIndex = mType.LastIndexOf(']');
                    int lIndex = mType.LastIndexOf('[');
                    if (rIndex > lIndex)
                    {
                        lIndex++;
                        mType = mType.Substring(lIndex, rIndex - lIndex);

                        if (mType == machineType)
                        {
                            isInclude = true;
                            break;
                        }
                    }
                }
            }
            

            return isInclude;
        }

        /// <summary>
        /// Judge the update file style is UXSP or individual. 
        /// </summary>
        /// <param name="xmlName"> The xml file. </param>
        /// <returns> The package type of the file. </returns>
        public static PackageType JudgeIsUXSPOrIndividual(String xmlName)
        {
            // Returns NONE for a missing file, an XmlException while loading, or a document
            // matching none of the three shapes. Only XmlException is caught; other exceptions,
            // such as I/O errors, reach the caller.
            PackageType packType = PackageType.NONE;
            if (System.IO.File.Exists(xmlName))
            {
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ValidationType = ValidationType.None;
                    settings.ProhibitDtd = false;
                    settings.MaxCharactersFromEntities = MaxCharactersFromEntities;
                    XmlReader myreader = XmlReader.Create(xmlName, settings);
                    XPathDocument myDoc = new XPathDocument(myreader);
                    myreader.Close();
                    XPathNavigator myNavigator = myDoc.CreateNavigator();
                    // The shapes are checked in this order, and the first hit wins: MULTIREQ
                    // directly under a MESSAGE means UXSP. Otherwise SIMPLEREQ directly under a
                    // MESSAGE means individual, and otherwise a SeqPackageInfo element anywhere
                    // means sequence.
                    XPathNavigator nNavigator = myNavigator.SelectSingleNode("//" +
                                                                            MESSAGENode +
                                                                            "/" +
                                                                            MULTIREQNode);
                    if (nNavigator != null)
                    {
                        packType = PackageType.UXSP;
                    }
                    else
                    {
                        nNavigator = myNavigator.SelectSingleNode("//" +
                                                                MESSAGENode +
                                                                "/" +
                                                                SIMPLEREQNode);
                        if (nNavigator != null)
                        {
                            packType = PackageType.Individual;
                        }
                        else
                        {
                            nNavigator = myNavigator.SelectSingleNode("//" +
                                                                 SeqPackageInfo);
                            if (nNavigator != null)
                            {
                                packType = PackageType.SeqPackage;
                            }
                        }
                    }
                }
                catch (XmlException)
                {
                    var log = LogManager.GetLogObject(IBM_SYSTEMUPDATE_UPDATEMANAGER);
                    // The file name and the message are concatenated without a space; the
                    // exception itself is not logged.
                    log.Error("The " + xmlName + "can not be loaded");
                }
            }
            return packType;
        }
        #endregion
    }
}
