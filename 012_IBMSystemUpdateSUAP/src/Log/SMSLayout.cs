/*
 * Formats a log event as one line in the SMS log layout. The line is a LOG-wrapped level and
 * message, followed by an attribute tag holding time, date, component, context, type, thread, and
 * source file with line number.
 */
using System;

namespace IBM.SystemUpdate.SUAP.Log
{
    ///<summary>
    ///example format:
    ///<![LOG[Adding driver shared folder... (September 15, 2008 9:24:46 AM)]LOG]!>
    // <time="09:24:46.0000000-*" date="09-15-2008" component="Dvdmdshr" context="" type="1" thread="1676"  file="KbdInst.cpp:126">
    ///</summary>
    class SMSLayout : ILayout
    {
        public String FormatLogMessage(LogEvent message)
        {
            return ConstructMainMessage(message) + ConstructAttributs(message);
        }

        private String ConstructMainMessage(LogEvent message)
        {
            if (message.exception != null)
            {
                // The exception's type, message and stack trace are appended to the event's own
                // message field, so the event keeps this text after formatting.
                message.message += "\n" + message.exception.GetType().Name + ": "
                    + message.exception.Message + "\n" + message.exception.StackTrace;
            }

            return "<![LOG[" + message.level + ": " + message.message + "]LOG]!>";
        }

        private String ConstructAttributs(LogEvent message)
        {
            String file_name = "unknown file";
            if (message.file_name != null)
            {
                // Only the part after the last backslash is kept, so C:\src\Foo.cs gives Foo.cs. A
                // name without a backslash is used whole, and a null name becomes "unknown file".
                int folder_end = message.file_name.LastIndexOf('\\');
                file_name = message.file_name;
                if (-1 != folder_end)
                {
                    file_name = message.file_name.Substring(folder_end + 1);
                }
            }

            return "<time=\"" + message.create_time.ToString("HH':'mm':'ss'.'fff") + "+8\" "
                + "date=\"" + message.create_time.ToString("MM'-'dd'-'yyyy")
                + "\" component=\"" + message.component
                + "\" context=\"" + message.context
                + "\" type=\"" + message.type + "\""
                + " thread=\"" + message.thread_id + "\""
                + " file=\"" + file_name + ":" + message.line_num + "\">";
        }
    }
}
