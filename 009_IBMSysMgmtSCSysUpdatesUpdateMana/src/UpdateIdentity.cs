/*
 * Identifies one selected update by name, architecture and per-source ids.
 */
namespace IBM.SysMgmt.SC.SysUpdates.UpdateManager
{
    public struct UpdateIdentity
    {
        public string name;
        public UpdateArch arch;
        public string localId;
        public string remoteId;
        public string wsusId;
    }
}
