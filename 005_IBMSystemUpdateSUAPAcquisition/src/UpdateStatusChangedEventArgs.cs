using System;

namespace IBM.SystemUpdate.SUAP.Acquisition
{
    /// <summary>
    /// Event for Status change of a UpdatePackage.
    /// </summary>
    public class UpdateStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Setters allow handlers to change the values after construction; all handlers of one
        /// event share this instance.
        /// </summary>
        private int current;
        /// <summary>
        /// Current index of the ChangedUpdatePackage in the queue. (if present)
        /// </summary>
        public int Current
        {
            get { return current; }
            set { current = value; }
        }
        private int total;
        /// <summary>
        /// Total number of the UpdatePackage in the queue. (if present)
        /// </summary>
        public int Total
        {
            get { return total; }
            set { total = value; }
        }
        private UpdatePackage changedUpdatePackage;
        /// <summary>
        /// UpdatePackage whose status is changed.
        /// </summary>
        public UpdatePackage ChangedUpdatePackage
        {
            get { return changedUpdatePackage; }
            set { changedUpdatePackage = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="updatePackage">UpdatePackage whose status is changed</param>
        /// <param name="currentCount">Current index of the updatePackage in the queue</param>
        /// <param name="totalCount">Total number of UpdatePackage in the queue</param>
        public UpdateStatusChangedEventArgs(UpdatePackage updatePackage, int currentCount, int totalCount)
        {
            // No check that currentCount stays within totalCount or that either is non-negative;
            // values are stored as given.
            current = currentCount;
            total = totalCount;
            // Holds a reference to the package, not a copy, so later changes to it show through
            // this event.
            changedUpdatePackage = updatePackage;            
        }

    }
}
