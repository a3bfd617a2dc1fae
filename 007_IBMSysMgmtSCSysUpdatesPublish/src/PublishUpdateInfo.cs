using IBM.SysMgmt.SC.SysUpdates.UpdateManager;

namespace IBM.SysMgmt.SC.SysUpdates.Publish
{
    /// <summary>
    /// One entry of a publishing queue: which update of which machine type, and how far its
    /// publishing (or expiring) has come.
    /// </summary>
    public class PublishUpdateInfo
    {
        public string MachineType;
        public string updateName;
        public string UpdateId;
        public UpdateArch Arch;
        public UpdatePublishState State;
    }
}
