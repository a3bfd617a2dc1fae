using System.IO;
using System.Threading;

namespace IBM.SysMgmt.Common.Log
{
    /// <summary>
    /// Process-wide settings read by the daemon and the file appender.
    /// </summary>
    public class LogGlobalConfig
    {
        public static int log_unit_count = 80;              //The Unit of log count that daemon read from queue
        public static int log_record_interval = 100;        //If there is no message,LogDaemon will sleep <this value> ms

        // This Name by default
        public static string log_file_name = "SUAP.log";    //The file name for Log output

        //When a client program exit.Set true for this flag.
        //Otherwise LogDaemon Thread will never end.
        public static bool main_exit = false;

        //Force all LogDaemon to exit.
        public static bool force_exit = false;

        /// <summary>
        /// Initialize the Log Module
        /// </summary>
        /// <param name="log_path">Log file path</param>
        public static void InitLogModule(string log_path)
        {
            // Each call starts a new empty log by deleting any existing file at log_path.
            log_file_name = log_path;
            if (File.Exists(log_path))
            {
                File.Delete(log_path);
            }
        }
    }
}
