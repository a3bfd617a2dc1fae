/*
 * Formats one LogEvent as a single record: "<![LOG[" level ": " message "]LOG]!>" followed by a
 * tag of attributes for time, date, component, context, type, thread and file:line. FileAppender
 * writes one such record per event.
 */
using System;

namespace IBM.SystemUpdate.SUAP.Log
{
    class SMSLayout:ILayout
    {
        public string FormatLogMessage(LogEvent message)
        {
            return ConstructMainMessage(message)+ConstructAttributs(message);
        }
        private string ConstructMainMessage(LogEvent message)
        {
            if (message.exception != null)
            {
                // The exception text is appended to the event's own message field, so formatting
                // the same event twice would add it twice.
                message.message = message.message + "\n" +
                    message.exception.GetType().Name + ": " + message.exception.Message + "\n" + message.exception.StackTrace;
            }
            // An Error event with message "disk full" gives "<![LOG[Error: disk full]LOG]!>"; the
            // level is written by its enum name.
            return "<![LOG[" + message.level + ": " + message.message + "]LOG]!>";
        }
        private string ConstructAttributs(LogEvent message)
        {
            string file_name = "unknown file";
            if (message.file_name != null)
            {
                /// get the file name by deleting the path
                int last_slash = message.file_name.LastIndexOf('\\');
                file_name = message.file_name;
                if (-1 != last_slash)
                {
                    file_name = message.file_name.Substring(last_slash + 1);
                }
            }

            // The "+8" after the time is fixed text, not taken from the clock's time zone.
            string header = "<time=\"" + message.create_time.ToString("HH':'mm':'ss'.'fff") + "+8\" " +
                "date=\"" + message.create_time.ToString("MM'-'dd'-'yyyy");

            header += "\" component=\"" + message.component + "\" context=\"" +
                message.context + "\" type=\"" + message.type + "\"";

            header += " thread=\"" + message.thread_id +
                "\" file=\"" + file_name + ":" + message.line_num + "\">";
            return header;
        } 
    }
}
