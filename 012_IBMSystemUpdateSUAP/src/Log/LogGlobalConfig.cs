namespace IBM.SystemUpdate.SUAP.Log
{
    /// <summary>
    /// Set the logging module
    /// </summary>
    public class LogGlobalConfig
    {

        /// <summary>
        /// Deletes any old log file at this path, so each run starts with an empty log.
        /// </summary>
        public static void InitLogModule(string log_path)
        {
            // The path is stored before the delete, so the appender writes to the new path even
            // when the delete throws.
            LogGlobalConfig.log_file_name = log_path;
            if (System.IO.File.Exists(log_path))
            {
                System.IO.File.Delete(log_path);
            }
        } 

        /// <summary>
        /// How many log events Logger will handle a time.
        /// </summary>
        public static int log_unit_count = 80;
        /// <summary>
        /// The time in million-second between to read operations from queue 
        /// buffer. This is for Appender to get log event from event buffer.
        /// </summary>
        public static int log_record_interval = 100;

        /// <summary>
        /// The result log file name.
        /// </summary>
        public static string log_file_name = "SUAP.log";

        /// <summary>
        /// This is a sign for the logging daemon thread to exit.
        /// For main() thread set it, others read it. Prepare for the main()
        /// thread to notify logging daemon thread to exit without clear the
        /// buffer.
        /// </summary>
        public static bool main_exit = false;
    }
}
