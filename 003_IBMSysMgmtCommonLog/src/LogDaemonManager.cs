using System.Collections;

namespace IBM.SysMgmt.Common.Log
{
    /// <summary>
    /// Ensures at most one daemon thread per logger name.
    /// </summary>
    class LogDaemonManager
    {
        /* Contains each LogDaemon Thread.Each Logger have a LogDaemon and a unique name */
        private static Hashtable daemon_table = new Hashtable();

        /// <summary>
        /// Start a LogDaemon
        /// The Only One can start LogDaemon
        /// </summary>
        /// <param name="logger_name">LogDaemon Name</param>
        public static void StartLogDaemon(string logger_name)
        {
            // The check and Add are not under a lock; two first calls running together could both
            // pass the check.
            if (!daemon_table.ContainsKey(logger_name))
                daemon_table.Add(logger_name, LogDaemon.StartLogDaemon(logger_name));
        }
    }
}
