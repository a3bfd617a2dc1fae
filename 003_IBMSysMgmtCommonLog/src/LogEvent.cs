using System;

namespace IBM.SysMgmt.Common.Log
{
    /// <summary>
    /// Holds one log record in public, mutable fields. SMSLayout rewrites message in place when an
    /// exception is present.
    /// </summary>
    public class LogEvent
    {
        public DateTime create_time;
        public Exception exception;
        public LogLevel level;
        public string logger;
        public string message;
        public int thread_id;
        public string file_name;
        public int line_num;
        public string component;
        public string context;
        public int type;

        /// <summary>
        /// Log Event
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="logger_name">Logger Name</param>
        /// <param name="level">Log Level</param>
        /// <param name="file_name">File's Name</param>
        /// <param name="line_num">Line Number</param>
        /// <param name="component">Component</param>
        /// <param name="type">Type</param>
        /// <param name="exp">Exception</param>
        public LogEvent(string message, string logger_name, LogLevel level, string file_name, int line_num, string component, int type, Exception exp)
        {
            try
            {
                this.message = message;
                this.logger = logger_name;
                this.level = level;
                this.exception = exp;
                // Local time and the thread id are taken when the event is built, which is on the
                // logging caller's thread, not the daemon's.
                this.create_time = DateTime.Now;
                this.thread_id = System.Threading.Thread.CurrentThread.ManagedThreadId;
                this.file_name = file_name;
                this.line_num = line_num;
                this.component = component;
                // Always empty here; SMSLayout still prints it as the context attribute.
                this.context = "";
                this.type = type;
            }
            catch (Exception e)
            {
                // Any failure is printed to the console and the object is left partly filled; the
                // constructor itself does not throw.
                Console.WriteLine(e.StackTrace);
            }
        }
    }
}
