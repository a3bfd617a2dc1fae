/*
 * Starts one log daemon per logger name. The static table keyed by name makes repeated calls for
 * the same name do nothing.
 */
using System.Collections;

namespace IBM.SystemUpdate.SUAP.Log
{
    class LogDaemonManager
    {
        private static Hashtable daemon_table = new Hashtable();
        public static void StartLogDaemon(string logger_name)
        {
            if (!daemon_table.ContainsKey(logger_name))
            {
                daemon_table.Add(logger_name, LogDaemon.StartLogDaemon(logger_name));
            }
        }
    }
}
