 
/*
 * Result of one download: it completed, was aborted, or failed.
 */
namespace IBM.SystemUpdate.SUAP.Acquisition
{
    public enum DownloadResult
    {
        Success,
        Aborted,
        Fail   
    }
}
