/*
 * Describes a UXSP bundle with its supported OS types and contained individual packages; the
 * packages are loaded lazily from UpdateManagement by ID and FolderPath whenever the list is null
 * or empty. Unlike the other package types, its architecture is not derived: an unset value
 * becomes both.
 */
using System.Collections.Generic;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    public class UXSPInfo : UpdateBase
    {
        #region field
       
        private List<OperatingSystemType> osTypeList;
        private List<IndividualInfo> packageList;
        #endregion

        #region constructor
      
        public UXSPInfo()
            : base()
        {
            osTypeList = new List<OperatingSystemType>();
            packageList = new List<IndividualInfo>();
            this.Packagetype = PackageType.UXSP;
        }
        #endregion

        #region properties
     
        public List<OperatingSystemType> OSTypeList
        {
            get { return osTypeList; }
            set { osTypeList = value; }
        }
        public List<IndividualInfo> PackageList
        {
            get
            {
                if (packageList == null || packageList.Count == 0)
                {
                    packageList = UpdateManagement.GetPackageListByUXSPID(this.ID, this.FolderPath);
                }
                return packageList;
            }
            set { packageList = value; }
        }
        /// <summary>
        /// Get-only, so assigning Arch through a UXSPInfo reference does not compile; it can still
        /// be set through an UpdateBase reference, and any value other than None is returned as it
        /// is.
        /// </summary>
        public new UpdateArch Arch
        {
            get
            {
                if (base.Arch == UpdateArch.None)
                {
                    base.Arch = UpdateArch.both;
                }
                return base.Arch;
            }
        }
        #endregion
    }
}
