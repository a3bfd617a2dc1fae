/*
 * Holds the fields shared by all package descriptions and is the base of the individual, sequence
 * and UXSP classes, which set Packagetype in their own constructors. Every member is a plain
 * settable property; lazy loading lives only in the subclasses' hiding properties. The Update
 * constructor copies these fields into its flattened view.
 */
using System;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    public class UpdateBase
    {
        #region field
       
        private string id = "";
        private string version="";
        private string originalVer = "";
        private string name = "";
        private string description = "";
        private PackageType packageType;
        private bool isExisted;
        private string readmeFile = "";
        private string xmlFileName = "";
        private string changeFile = "";
        private string machineType = "";
        private string folderPath = "";
        private Expired isExpired;
        private bool isSelected;
        private UpdateArch arch;
        private string manufacture = "";
        private string updateselection = "";
        private string payload = "";
        /// <summary>
        /// These four default to "N/A" rather than empty, so a package that never sets them reports
        /// N/A, and Update copies that text as it is.
        /// </summary>
        private string minFlashModule = "N/A";
        private string coReq = "N/A";
        private string preReq = "N/A";
        private string supersede = "N/A";
        #endregion

        #region constructor
       
        public UpdateBase()
        {
            // Subclass constructors overwrite NONE with their own type, because base() runs before
            // their bodies.
            packageType = PackageType.NONE;
            // IsExisted starts true, and only an explicit assignment changes it.
            isExisted = true;
            // None marks the architecture as not yet determined: IndividualInfo and SeqPackageInfo
            // derive it on the first Arch read, and UXSPInfo replaces it with both.
            arch = UpdateArch.None;
        }
        #endregion

        #region properties
       
        /// <summary>
        /// The subclasses' lazy lookups pass ID and FolderPath to UpdateManagement, so these should
        /// be set before those lists are read.
        /// </summary>
        public string ID
        {
            get { return id; }
            set { this.id = value; }
        }
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
         public string OriginalVersion
        {
            get { return originalVer; }
            set { originalVer = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public PackageType Packagetype
        {
            get { return packageType; }
            set { packageType = value; }
        }
        public bool IsExisted
        {
            get { return isExisted; }
            set { isExisted = value; }
        }
        public string ReadMeFile
        {
            get { return readmeFile; }
            set { readmeFile = value; }
        }

        public string XMLFileName
        {
            get { return xmlFileName; }
            set { xmlFileName = value; }
        }

        public string ChangeFile
        {
            get { return changeFile; }
            set { changeFile = value; }
        }
        public string MachineType
        {
            get { return machineType; }
            set { machineType = value; }
        }
        public string FolderPath
        {
            get { return folderPath; }
            set { folderPath = value; }
        }
        /// <summary>
        /// No initializer sets the backing field, so this starts at the default value of Expired.
        /// </summary>
        public Expired IsExpired
        {
            get { return isExpired; }
            set { isExpired = value; }
        }
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }
        /// <summary>
        /// Reads and writes through an UpdateBase-typed reference use this plain property and skip
        /// the subclasses' lazy derivation.
        /// </summary>
        public UpdateArch Arch
        {
            get { return arch; }
            set { arch = value; }
        }

        public string Manufacture
        {
            get { return manufacture; }
            set { manufacture = value; }
        }
        public string UpdateSelection
        {
            get { return updateselection; }
            set { updateselection = value; }
        }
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
