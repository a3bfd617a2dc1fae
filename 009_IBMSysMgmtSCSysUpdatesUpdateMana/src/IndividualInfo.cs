/*
 * Describes a single installable update package, extending the shared UpdateBase record with
 * build, category, install, uninstall and size details. Two values are filled lazily on first
 * read. The ordered-info list is fetched through UpdateManagement by ID and FolderPath, and the
 * architecture is derived from MachineType and that list, so ID, FolderPath and MachineType should
 * be set before either is read. The Update constructor reads both when it copies an individual
 * package, and that is where the loading usually happens.
 */
using System;
using System.Collections.Generic;

namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    public class IndividualInfo : UpdateBase
    {
        #region field
      
        private DateTime releaseTime;
        private string buildNumber="";
        private string category="";
        private List<OrderedInfo> orderedInfoList;
        private int rebootRequired;
        private UpdateArch arch;
        private long size;
        private string installCMD = "";
        private string installDir = "";
        private string installNotes = "";
        private string installLog = "";
        private string unInstallCMD = "";
        private string unnattendedInstallCMD = "";
        private List<string> applyOS;
       
        #endregion

        #region constructor
       
        /// <summary>
        /// The ordered list starts empty rather than null, so the first OrderedInfoList read always
        /// goes to UpdateManagement.
        /// </summary>
        public IndividualInfo()
            : base()
        {
            orderedInfoList = new List<OrderedInfo>();
            this.Packagetype = PackageType.Individual;
            applyOS = new List<string>();
        }
        #endregion

        #region properties
      
        public DateTime ReleaseTime
        {
            get { return releaseTime; }
            set { releaseTime = value; }
        }
        public List<OrderedInfo> OrderedInfoList
        {
            get
            {
                // An empty list counts as not loaded: assigning an empty list, or a lookup that
                // returns one, makes the next read query UpdateManagement again.
                if (orderedInfoList == null || orderedInfoList.Count == 0)
                {
                    orderedInfoList = UpdateManagement.GetOrderedListByIndividualID(this.ID, this.FolderPath);
                }
                return orderedInfoList;
            }
            set { orderedInfoList = value; }
        }
        public string BuildNumber
        {
            get { return buildNumber; }
            set { buildNumber = value; }
        }
        public string Category
        {
            get { return category; }
            set { category = value; }
        }
        public int RebootRequired
        {
            get { return rebootRequired; }
            set { rebootRequired = value; }
        }
        /// <summary>
        /// Hides UpdateBase.Arch with new, so the lazy derivation runs only when the object is used
        /// through an IndividualInfo reference; through an UpdateBase reference the stored value,
        /// None by default, is returned unchanged.
        /// </summary>
        public new UpdateArch Arch
        {
            get
            {
                if (base.Arch == UpdateArch.None)
                {
                    // Reads OrderedInfoList, which may run its own lookup first; the result is
                    // stored in the base, so later reads skip this step unless the derived value
                    // is itself None.
                    base.Arch = UpdateManagement.GetUpdateArch(this.MachineType, this.OrderedInfoList);
                }
                return base.Arch;
            }
            set { base.Arch = value; }
        }
        public long Size
        {
            get { return size; }
            set { size = value; }
        }
        public string InstallCMD
        {
            get { return installCMD; }
            set { installCMD = value; }
        }
        public string InstallDir
        {
            get { return installDir; }
            set { installDir = value; }
        }
        public string InstallNotes
        {
            get { return installNotes; }
            set { installNotes = value; }
        }
        public string InstallLog
        {
            get { return installLog; }
            set { installLog = value; }
        }
        public string UnInstallCMD
        {
            get { return unInstallCMD; }
            set { unInstallCMD = value; }
        }
        public string UnattendedInstallCMD
        {
            get { return unnattendedInstallCMD; }
            set { unnattendedInstallCMD = value; }
        }
        public List<string> ApplyOS
        {
            get { return applyOS; }
            set { applyOS = value; }
        }
        #endregion
    }
}
