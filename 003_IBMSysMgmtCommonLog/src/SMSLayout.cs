/*
 * Formats an event as one line made of two parts: "<![LOG[Level: message]LOG]!>", followed by a
 * tag of time, date, component, context, type, thread and file:line attributes.
 */
using System;

namespace IBM.SysMgmt.Common.Log
{
    class SMSLayout : ILayout
    {
        public string FormatLogMessage(LogEvent message)
        {
            return ConstructMainMessage(message) + ConstructAttributs(message);
        }

        private string ConstructMainMessage(LogEvent message)
        {
            if (null != message.exception)
            {
                // Writes the exception text into the event itself, so formatting the same event
                // twice would append it twice.
                message.message = message.message +
                    '\n' +
                    message.exception.GetType().Name +
                    ": " +
                    message.exception.Message +
                    '\n' +
                    message.exception.StackTrace;
            }
            return @"<![LOG[" + message.level + @": " + message.message + @"]LOG]!>";
        }

        private string ConstructAttributs(LogEvent message)
        {
            string file_name = "unknown file";
            if (null != message.file_name)
            {
                // Only a backslash is treated as a separator: "C:\src\App.cs" becomes "App.cs",
                // while a path using forward slashes is kept whole.
                int last_slash_pos = message.file_name.LastIndexOf('\\');
                file_name = message.file_name;
                if (-1 != last_slash_pos)
                    file_name = message.file_name.Substring(last_slash_pos + 1);
            }
            // Time prints as HH:mm:ss.fff, for example 14:05:09.123. The "+8" after it is fixed
            // text and is not derived from the machine's time zone.
            return @"<time=""" + message.create_time.ToString(@"HH':'mm':'ss'.'fff") + @"+8"""
                + @" date=""" + message.create_time.ToString(@"MM'-'dd'-'yyyy")
                + @""" component=""" + message.component
                + @""" context=""" + message.context
                + @""" type=""" + message.type + @""""
                + @" thread=""" + message.thread_id
                + @""" file=""" + file_name + @":" + message.line_num + @""">";
        }
    }
}
