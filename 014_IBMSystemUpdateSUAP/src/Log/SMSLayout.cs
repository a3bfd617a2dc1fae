/*
 * Formats one LogEvent as a single record: the level and message inside <![LOG[ and ]LOG]!>,
 * followed by an attribute tag with time, date, component, context, type, thread and source
 * file:line.
 */
using System;

namespace IBM.SystemUpdate.SUAP.Log
{
    class SMSLayout : ILayout 
    {
        public string FormatLogMessage(LogEvent message)
        {
            return ConstructMainMessage(message) + ConstructAttributs(message);
        }

        private string ConstructMainMessage(LogEvent message)
        {
            // An attached exception's type name, message and stack trace are appended to the
            // event's message field itself, separated by newlines, so the record spans several
            // lines.
            if (message.exception != null)
            {
                message.message = message.message + '\n' + message.exception.GetType().Name + ": " + message.exception.Message + '\n' + message.exception.StackTrace;
            }
            return "<![LOG[" + message.level + ": " + message.message + "]LOG]!>";
        }

        private string ConstructAttributs(LogEvent message)
        {
            //test if the file_name contains '\\'
            string file_name;
            file_name = "unknown file";
            // Only the part after the last backslash is kept, so C:\src\Program.cs becomes
            // Program.cs; a null file name prints as "unknown file", followed by the recorded line
            // number.
            if (message.file_name != null)
            {
                int index = message.file_name.LastIndexOf('\\');//find the last index of '\\'
                file_name = message.file_name;
                if (-1 != index)
                {
                    file_name = message.file_name.Substring(index + 1);
                }
            }
            return "<time=\"" + message.create_time.ToString("HH':'mm':'ss'.'fff")
                        + "+8\" date=\"" + message.create_time.ToString("MM'-'dd'-'yyyy")
                        + "\" component=\"" + message.component
                        + "\" context=\"" + message.context
                        + "\" type=\"" + message.type + "\""
                        + " thread=\"" + message.thread_id
                        + "\" file=\"" + file_name + ":" + message.line_num + "\">";
        }

    }

}
