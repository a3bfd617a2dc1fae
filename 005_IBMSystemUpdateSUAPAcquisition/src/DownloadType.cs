/*
 * Download kinds; UXSP is pinned to zero, so default(DownloadType) is UXSP.
 */
namespace IBM.SystemUpdate.SUAP.Acquisition
{
    public enum DownloadType
    {
        UXSP = 0,
        Individual,
        UXSPI
    }
}
