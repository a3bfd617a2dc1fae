/*
 * Carries one log record from the logger to the buffer and appender. The constructor copies its
 * arguments and stamps the local creation time and the managed id of the constructing thread. All
 * fields are public and can be changed afterwards.
 */
using System;

namespace IBM.SystemUpdate.SUAP.Log
{
    /// <summary>
    /// Define a log event. Appender will get log from this structure from the buffer.
    /// </summary>
    public class LogEvent
    {
        public LogEvent(string message, string logger_name, LogLevel level,
            string file_name, int line_num, string component, int type, Exception exp)
        {
            try
            {
                this.message = message;
                this.logger = logger_name;
                this.level = level;
                this.exception = exp;
                // Taken when the event is built, not when it is written out, and in local time.
                this.create_time = System.DateTime.Now;
                this.thread_id = System.Threading.Thread.CurrentThread.ManagedThreadId;
                this.file_name = file_name;
                this.line_num = line_num;
                this.component = component;
                // Starts empty for every event; nothing in the constructor fills it.
                this.context = "";
                this.type = type;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        public System.DateTime create_time;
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
    }
}
