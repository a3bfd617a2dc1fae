/*
 * Mutable record for one update package; its fields start empty, zero-sized and unflagged, with
 * Default status and Individual type.
 */
namespace IBM.SystemUpdate.SUAP.Acquisition
{
    public class UpdatePackage
    {
        public string ID = "";
        public string Category = "";
        public int Size = 0;
        public UpdateStatus Status = UpdateStatus.Default;
        public bool DownloadFlag = false;
        public DownloadType UpdateType = DownloadType.Individual;
    }
}
