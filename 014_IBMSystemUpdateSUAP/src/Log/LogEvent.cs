/*
 * Holds one log record from the logging call until the log thread formats it. The constructor
 * stamps the current time and managed thread id, so both reflect when and where the call ran, not
 * when the line was written; context is always set to "".
 */
using System;
using System.Threading;

namespace IBM.SystemUpdate.SUAP.Log
{
    public class LogEvent
    {

        public LogEvent(string message, string logger_name, LogLevel level, string file_name, int line_num, string component, int type, Exception exp)
        {
            try
            {
                this.message = message;
                this.logger = logger_name;
                this.level = level;
                this.exception = exp;
                this.create_time = DateTime.Now;
                this.thread_id = Thread.CurrentThread.ManagedThreadId;
                this.file_name = file_name;
                this.line_num = line_num;
                this.component = component;
                this.context = "";
                this.type = type;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }


        public System.DateTime create_time;
        public Exception exception;
        public LogLevel level;
        public string logger;
        /// <summary>
        /// Public and mutable: SMSLayout appends exception text to this field in place while
        /// formatting.
        /// </summary>
        public string message;
        public int thread_id;
        public string file_name;
        public int line_num;
        public string component;
        public string context;
        public int type;               //1 for debug and info, 2 for warning, 3 for error and fatal
    }
}
