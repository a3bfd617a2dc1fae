/*
 * Flattens any package description (individual, sequence or UXSP) into one mostly read-only view
 * tied to a location such as local or web. The UpdateBase-based constructor copies the shared
 * fields and, by package type, the type-specific ones, reading the subclass's lazy Arch and
 * OrderedInfoList so those lookups run during construction. Many getters depend on the package
 * type and return null for members that do not apply. Several are not plain reads: child lists and
 * ordered info are fetched through UpdateManagement on demand, container sizes are summed from
 * children, and existence, expiry and selection are recomputed on each read. Children are Update
 * objects too, so size and ordered-info reads recurse through the child list.
 */
using System;
using System.Collections.Generic;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    public class Update
    {
        #region constant

        private const string EXE = ".exe";
        private const string ZIP = ".zip";
        private const string UXZ = ".uxz";

        #endregion

        #region field

        private Locations location;
        private string id = "";
        private string version="";
        private string originalVer = "";
        private string name ="";
        private string description="";
        private DateTime releaseTime;
        private PackageType packageType;
        private string machineType = "";
        private string folderPath = "";
        private string binaryFile = "";
        private long sizebyte;
        private string xmlFile = "";
        private string changeFile ="";
        private string readmeFile = "";
        /// <summary>
        /// Only a cache: IsExisted overwrites it on every read, so the value copied in the
        /// constructor is never returned directly.
        /// </summary>
        private bool isExisted;
        /// <summary>
        /// Holds the last expiry result; it stays NO until an IsExpired read with a non-empty ID
        /// and machine type queries UpdateManagement.
        /// </summary>
        private Expired isExpired;
        private bool isSelected;
        private List<string> applyOS;
        private List<OperatingSystemType> osList;
        /// <summary>
        /// Child updates for UXSP and sequence packages; the getter and setter keep it null for
        /// every other type.
        /// </summary>
        private List<Update> updateList;
        private string buildNum = "";
        private string category = "";
        private int rebootRequired;
        private string binaryFileExtension = "";
        private List<OrderedInfo> orderedInfoList;
        /// <summary>
        /// Set only by the UpdateBase-based constructor; there is no setter, so the other
        /// constructors leave it at its default.
        /// </summary>
        private UpdateArch arch;
        private string installCMD = "";
        private string installDir = "";
        private string installNotes = "";
        private string installLog = "";
        private string unInstallCMD = "";
        private string unnattendedInstallCMD = "";
        private string manufacture = "";
        private string updateselection = "";
        private string payload = "";
        private string minFlashModule = "";
        private string coReq = "";
        private string preReq = "";
        private string supersede = "";
        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Update()
        {
            // All lists stay null and the package type is NONE, so the type-dependent list getters
            // return null and SizeByte returns 0 until Packagetype is set.
            location = Locations.NONE;
            isExpired = Expired.NO;
            packageType = PackageType.NONE;
        }
        internal Update(PackageType packType, Locations locationVal)
        {
            location = locationVal;
            isExpired = Expired.NO;
            packageType = packType;
            // Pre-creates only the lists the given type uses; they start empty, so the first read
            // of UpdateList or OrderedInfoList still fetches from UpdateManagement.
            switch (packType)
            {
                case PackageType.Individual:
                    orderedInfoList = new List<OrderedInfo>();
                    break;
                case PackageType.UXSP:
                    osList = new List<OperatingSystemType>();
                    updateList = new List<Update>();
                    break;
                case PackageType.SeqPackage:
                    updateList = new List<Update>();
                    break;
                default:
                    break;
            }
        }
        internal Update(UpdateBase updatebase, string strMachineType, string strFolder, Locations locationVal)
        {
            // A null source yields the same state as the parameterless constructor instead of
            // throwing, and the given location is ignored.
            if (updatebase == null)
            {
                location = Locations.NONE;
                isExpired = Expired.NO;
                packageType = PackageType.NONE;
                return;
            }
            location = locationVal;
            id = updatebase.ID;
            version = updatebase.Version;
            originalVer = updatebase.OriginalVersion;
            name = updatebase.Name;
            description = updatebase.Description;
            packageType = updatebase.Packagetype;
            xmlFile = updatebase.XMLFileName;
            readmeFile = updatebase.ReadMeFile;
            changeFile = updatebase.ChangeFile;
            isExisted = updatebase.IsExisted;
            manufacture = updatebase.Manufacture;
            updateselection = updatebase.UpdateSelection;
            coReq = updatebase.CoReq;
            preReq = updatebase.PreReq;
            supersede = updatebase.Supersede;
            minFlashModule = updatebase.MinFlashModule;
            payload = updatebase.Payload;
            // These are set from the payload here, and the BinaryFile and BinaryFileExtension
            // getters recompute them from the payload again on every read.
            binaryFile = payload;
            binaryFileExtension = UpdateManagement.GetFileExtension(payload);
            machineType = strMachineType;
            folderPath = strFolder;
            isExpired = Expired.NO;
            // Packagetype must match the runtime subclass of updatebase, otherwise the casts below
            // throw InvalidCastException.
            switch (updatebase.Packagetype)
            {
                case PackageType.Individual:
                    buildNum = ((IndividualInfo)updatebase).BuildNumber;
                    category = ((IndividualInfo)updatebase).Category;
                    releaseTime = ((IndividualInfo)updatebase).ReleaseTime;
                    rebootRequired = ((IndividualInfo)updatebase).RebootRequired;
                    installCMD = ((IndividualInfo)updatebase).InstallCMD;
                    installDir = ((IndividualInfo)updatebase).InstallDir;
                    installNotes = ((IndividualInfo)updatebase).InstallNotes;
                    installLog = ((IndividualInfo)updatebase).InstallLog;
                    unInstallCMD = ((IndividualInfo)updatebase).UnInstallCMD;
                    unnattendedInstallCMD = ((IndividualInfo)updatebase).UnattendedInstallCMD;
                    applyOS = ((IndividualInfo)updatebase).ApplyOS;
                    // Reading Arch through the IndividualInfo reference runs its lazy derivation,
                    // which itself reads OrderedInfoList, so the ordered list is normally loaded
                    // before the next line takes the same list instance from the source.
                    arch = ((IndividualInfo)updatebase).Arch;
                    orderedInfoList = ((IndividualInfo)updatebase).OrderedInfoList;
                    sizebyte = ((IndividualInfo)updatebase).Size;
                    break;
                case PackageType.UXSP:
                    // UpdateList is left null for a UXSP, so its first read loads the children by
                    // passing this Update.
                    osList = ((UXSPInfo)updatebase).OSTypeList;
                    // UXSPInfo.Arch turns an unset value into both, so a UXSP never carries None
                    // from here.
                    arch = ((UXSPInfo)updatebase).Arch;
                    break;
                case PackageType.SeqPackage:
                    arch = ((SeqPackageInfo)updatebase).Arch;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Properties
        public Locations Location
        {
            get { return location; }
            internal set { location = value; }
        }
        public string ID
        {
            get { return id; }
            internal set{id = value;}
        }
        public string Version
        {
            get { return version; }
            internal set{version = value;}
        }
        public string OriginalVersion
        {
            get { return originalVer; }
            internal set { originalVer = value; }
        }
        public DateTime? ReleaseTime
        {
            get
            {
                // Container packages have no release time of their own, so null is returned
                // whatever was stored.
                if (packageType == PackageType.UXSP || packageType == PackageType.SeqPackage)
                {
                    return null;
                }
                else
                    return releaseTime;
            }
            // Null assignments are ignored and keep the previous time.
            internal set { if(value.HasValue)releaseTime = value.Value; }
        }
        public string Name
        {
            get { return name; }
            internal set { name = value; }
        }
        public string Description
        {
            get { return description; }
            internal set { description = value; }
        }
        public PackageType Packagetype
        {
            get { return packageType; }
            internal set { packageType = value; }
        }
        public string MachineType
        {
            get { return machineType; }
            internal set { machineType = value; }
        }
        public string FolderPath
        {
            get { return folderPath; }
            internal set { folderPath = value; }
        }
        public string BuildNum
        {
            get { return buildNum; }
            internal set { buildNum = value; }
        }
        public string Category
        {
            get { return category; }
            internal set { category = value; }
        }
        public int RebootRequired
        {
            get { return rebootRequired; }
            internal set { rebootRequired = value; }
        }
        public List<OperatingSystemType> OSList
        {
            get
            {
                if (packageType == PackageType.UXSP) 
                {
                    return osList;
                }
                else
                    return null;
            }
            // Only UXSP packages keep an OS list; setting one on any other type stores null
            // instead.
            internal set
            {
                if (packageType == PackageType.UXSP)
                {
                    osList = value;
                }
                else
                    osList = null;
            }
        }
        public List<Update> UpdateList
        {
            get
            {
                // Children are fetched by passing this whole object, so ID, FolderPath and the
                // other fields must already be in place; an empty result is fetched again on each
                // read.
                if (packageType == PackageType.UXSP)
                {
                    if (updateList == null || updateList.Count == 0)
                    {
                        updateList = UpdateManagement.GetPackageListByUXSPID(this);
                    }
                    return updateList;
                }
                else if (packageType == PackageType.SeqPackage)
                {
                    if (updateList == null || updateList.Count == 0)
                    {
                        updateList = UpdateManagement.GetPackageListBySeqPackageID(this);
                    }
                    return updateList;
                }
                else
                    return null;
            }
            internal set
            {
                if (packageType == PackageType.UXSP || packageType == PackageType.SeqPackage)
                {
                    updateList = value;
                }
                else
                    updateList = null;
            }
        }

        public List<OrderedInfo> OrderedInfoList
        {
            get
            {
                if (packageType == PackageType.Individual)
                {
                    if (orderedInfoList == null || orderedInfoList.Count == 0)
                    {
                        orderedInfoList = UpdateManagement.GetOrderedListByIndividualID(this.ID, this.FolderPath);
                    }
                    return orderedInfoList;
                }
                else if (packageType == PackageType.SeqPackage)
                {
                    if (orderedInfoList == null || orderedInfoList.Count == 0)
                    {
                        // For a sequence package the ordered info is built from the children, so
                        // this read may first trigger the UpdateList lookup.
                        orderedInfoList = UpdateManagement.GetOrderedListBySeqIndividualList(this.UpdateList);
                    }
                    return orderedInfoList;
                }
                else
                    return null;
            }
            // A value is kept only for individual packages; on a sequence package the setter
            // clears the cache, so the next read rebuilds it from the children.
            internal set
            {
                if (packageType == PackageType.Individual)
                {
                    orderedInfoList = value;
                }
                else
                    orderedInfoList = null;
            }
        }

        public long SizeByte
        {
            get 
            {
                // Example: a UXSP with two individual children of 100 and 250 bytes reports 350,
                // and a sequence containing that UXSP adds 350 to its other children, because each
                // child's SizeByte is summed recursively; NONE gives 0.
                switch (packageType)
                {
                    case PackageType.Individual:
                        return sizebyte;
                    case PackageType.UXSP:
                        {
                            long totalSize = 0;
                            foreach (Update mUpdate in this.UpdateList)
                            {
                                totalSize += mUpdate.SizeByte;
                            }
                            return totalSize;
                        }
                    case PackageType.SeqPackage:
                         {
                            long totalSize = 0;
                            foreach (Update sUpdate in this.UpdateList)
                            {
                                totalSize += sUpdate.SizeByte;
                            }
                            return totalSize;
                         }
                    default:
                        return 0;
                }                
            }
            // The stored value is reported only for individual packages; containers always sum
            // their children instead.
            internal set {sizebyte = value; }
        }

        public string BinaryFile
        {
            get {
                binaryFile = payload;
                return binaryFile; }
        }

        public string BinaryFileExtension
        {
            get { 
                binaryFileExtension = UpdateManagement.GetFileExtension(payload);
                return binaryFileExtension;
            }
        }
        public string XmlFile
        {
            get { return xmlFile; }
            internal set { xmlFile = value; }
        }
        public string ChangeFile
        {
            get { if (packageType != PackageType.SeqPackage) 
            { 
                return changeFile;
            } 
            else 
            {
                return null; 
            }
            }
        }
        public string ReadMeFile
        {
            get { if (packageType != PackageType.SeqPackage) 
            { 
                return readmeFile; 
            }
            else 
            {
                return null; 
            }
            }
        }
        public bool IsExisted
        {
            // Runs FileConsistency.CheckUpdateConsistency on every read, so the result reflects
            // the state at the time of the call rather than the value copied at construction.
            get { isExisted = FileConsistency.CheckUpdateConsistency(this); return isExisted; }
        }
        public Expired IsExpired
        {
            get
            {
                // Both ID and machine type must be non-empty before UpdateManagement is queried;
                // otherwise the last result, or NO at first, is returned.
                if (id != null&&id.Length != 0&&machineType != null&& machineType.Length != 0)
                {
                    isExpired = UpdateManagement.GetExpiredByIDAndMachineType(name, machineType, arch, location, id);
                }
                return isExpired;
            }
        }
        public bool IsSelect
        {
            get 
            {
                if (id != null && id.Length != 0 && machineType != null && machineType.Length != 0) 
                { 
                    // Name, machine type, architecture, location and ID together select the entry,
                    // the same key IsExpired uses; without an ID and machine type the last result,
                    // false at first, is returned.
                    isSelected = UpdateManagement.GetSelectedByIDAndMachineType(name,machineType, arch, location, id); 
                }
                return isSelected;
                    
            }
           
        }

        /// <summary>
        /// Read-only; fixed at construction from the source package's Arch.
        /// </summary>
        public UpdateArch Arch
        {
            get
            {                   
                return arch;
            }
        }
        public string InstallCMD
        {
            get { return installCMD; }
        }
        public string InstallDir
        {
            get { return installDir; }
        }
        public string InstallNotes
        {
            get { return installNotes; }
        }
        public string InstallLog
        {
            get { return installLog; }
        }
        public string UnInstallCMD
        {
            get { return unInstallCMD; }
        }
        public string UnattendedInstallCMD
        {
            get { return unnattendedInstallCMD; }
        }
        public List<string> ApplyOS
        {
            get { return applyOS; }
        }

        public string Manufacture
        {
            get { return manufacture; }
        }
        public string UpdateSelection
        {
            get { return updateselection; }
        }
        /// <summary>
        /// Unlike most members these setters are public; changing Payload also changes what
        /// BinaryFile and BinaryFileExtension return on their next read.
        /// </summary>
        public string Payload
        {
            get { return payload; }
            set { payload = value; }
        }
        public string MinFlashModule
        {
            get { return minFlashModule; }
            set { minFlashModule = value; }
        }
        public string CoReq
        {
            get { return coReq; }
            set { coReq = value; }
        }
        public string PreReq
        {
            get { return preReq; }
            set { preReq = value; }
        }
        public string Supersede
        {
            get { return supersede; }
            set { supersede = value; }
        }
        #endregion
    }
}
