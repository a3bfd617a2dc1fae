using System;
using IBM.SysMgmt.SC.SysUpdates.UpdateManager;
using IBM.SysMgmt.Common.Log;


namespace IBM.SystemUpdate.SUAP.Acquisition
{
    /// <summary>
    /// This class stores essential details about selected updates
    /// </summary>
    public class SelectedUpdatePackage
    {
        /// <summary>
        /// Name and remote id start as empty strings, not null, so they can be compared or logged
        /// without a null check.
        /// </summary>
        public SelectedUpdatePackage()
        {
            //Instantiate all variables to default values
            this.name = "";
            this.arch = UpdateArch.None;
            this.remoteId = "";
            // With no arguments the package type falls back to NONE and the size to zero, so
            // callers must set the real values.
            this.packType = PackageType.NONE;
            this.size = 0;
            // Overrides the field initializer Default, so a newly built package always starts as
            // NotStarted.
            this.UpdateDownloadStatus = UpdateStatus.NotStarted;
            this.downloadProcessed = false;
        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="updateName"></param>
        /// <param name="updateArch"></param>
        /// <param name="StrRemoteId"></param>
        /// <param name="packageType"></param>
        /// <param name="updateSize"></param>
        public SelectedUpdatePackage(string updateName, UpdateArch updateArch,
                                        string StrRemoteId, PackageType packageType, long updateSize)
        {
            // Arguments are stored as given, with no null or range check; a null name or remote
            // id, or a negative size, is kept.
            this.name = updateName;
            this.arch = updateArch;
            this.remoteId = StrRemoteId;
            this.packType = packageType;
            this.size = updateSize;
            this.UpdateDownloadStatus = UpdateStatus.NotStarted;
            this.downloadProcessed = false;
        }

        //Member variables
        private string name;
        private UpdateArch arch;
        private string remoteId;
        private PackageType packType;
        private long size;
        /// <summary>
        /// Every constructor assigns NotStarted, so Default is seen only if a caller sets it later.
        /// </summary>
        private UpdateStatus status = UpdateStatus.Default;
        private bool downloadProcessed;

        /// <summary>
        /// package name
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// arch, x86 or x64
        /// </summary>
        public UpdateArch Arch
        {
            get { return this.arch; }
            set { this.arch = value; }
        }

        /// <summary>
        /// Remote id
        /// </summary>
        public string RemoteUpdateId
        {
            get { return this.remoteId; }
            set { this.remoteId = value; }
        }

        /// <summary>
        /// Packge Type, LCU/SBP
        /// </summary>
        public PackageType UpdatePackType
        {
            get { return this.packType; }
            set { this.packType = value; }
        }

        /// <summary>
        /// package size
        /// </summary>
        public long Size
        {
            // Stored as long so sizes over 2 GB fit.
            get { return this.size; }
            set { this.size = value; }
        }

        /// <summary>
        /// Update Status
        /// </summary>
        public UpdateStatus UpdateDownloadStatus
        {
            get { return this.status; }
            set { this.status = value; }
        }

        /// <summary>
        /// if the package is already downloaded/processed
        /// </summary>
        internal bool DownloadProcessed
        {
            get { return this.downloadProcessed; }
            set { this.downloadProcessed = value; }
        }
    }
}
