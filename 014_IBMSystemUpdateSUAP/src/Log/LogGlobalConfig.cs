/*
 * Static settings read by the log writer: batch size, milliseconds between rounds, log file path,
 * and the exit flag.
 */
using System.IO;
namespace IBM.SystemUpdate.SUAP.Log
{
    public class LogGlobalConfig
    {
        public static int log_unit_count = 80;
        public static int log_record_interval = 100;
        public static string log_file_name = "SUAP.log";
        /** 
             * we need to know this flag to terminate log daemon process.
             */
        public static bool main_exit = false;

        /// <summary>
        /// Sets the path and deletes any existing file there, so the run starts a fresh log; it
        /// must run before events for this path are written.
        /// </summary>
        public static void InitLogModule(string log_path)
        {
            log_file_name = log_path;
            if (File.Exists(log_path) == true)
            {
                File.Delete(log_path);
            }
        }
    }
}
