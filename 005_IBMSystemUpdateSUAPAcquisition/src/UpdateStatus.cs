 
/*
 * Lifecycle states of an update package; Default is the initial value UpdatePackage assigns.
 */
namespace IBM.SystemUpdate.SUAP.Acquisition
{
    public enum UpdateStatus
    {
        RemotelyAvailable,
        NotStarted,
        Acquiring,
        AlreadyExisted,
        Success,
        Aborted,
        Error,
        Default
    }
}
