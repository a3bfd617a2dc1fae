/*
 * Describes a sequence package that groups individual packages. Its package list and ordered-info
 * list are fetched lazily through UpdateManagement using ID, FolderPath and XMLFileName, so those
 * should be set before the lists are read. Its architecture is derived from MachineType and the
 * ordered list, in the same way as for an individual package.
 */
using System.Collections.Generic;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    public class SeqPackageInfo : UpdateBase
    {
        #region field
 
        private List<IndividualInfo> packageList;
        private List<OrderedInfo> orderedInfoList;

        #endregion

        #region constructor
        
        public SeqPackageInfo()
            : base()
        {
            packageList = new List<IndividualInfo>();
            orderedInfoList = new List<OrderedInfo>();
            this.Packagetype = PackageType.SeqPackage;
        }
        #endregion

        #region properties
     
        public List<IndividualInfo> PackageList
        {
            get
            {
                // As with the other lazy lists, null and empty both mean not loaded, so an empty
                // result is fetched again on every read.
                if (packageList == null || packageList.Count == 0)
                {
                    packageList = UpdateManagement.GetPackageListBySeqID(this.ID, this.FolderPath, this.XMLFileName);
                }
                return packageList;
            }
            set { packageList = value; }
        }
        public List<OrderedInfo> OrderedInfoList
        {
            get
            {
                if (orderedInfoList == null || orderedInfoList.Count == 0)
                {
                    orderedInfoList = UpdateManagement.GetOrderedListBySeqID(this.ID, this.FolderPath, this.XMLFileName);
                }
                return orderedInfoList;
            }
            set { orderedInfoList = value; }
        }
        /// <summary>
        /// Through an UpdateBase reference this hiding property is bypassed, and the stored value
        /// is returned without derivation.
        /// </summary>
        public new UpdateArch Arch
        {
            get
            {
                if (base.Arch == UpdateArch.None)
                {
                    base.Arch = UpdateManagement.GetUpdateArch(this.MachineType, this.OrderedInfoList);
                }
                return base.Arch;
            }
            set { base.Arch = value; }
        }
        #endregion
    }
}
