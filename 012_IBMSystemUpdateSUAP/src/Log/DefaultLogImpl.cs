/*
 * Holds a named logger's level, appender and layout, and turns each enabled Debug to Fatal call
 * into a LogEvent pushed onto a LogEventBuffer under the logger's name. Each call checks its level
 * property and reads the calling file and line from stack frame 2. It then builds the event with
 * MakeLogEvent and pushes it; writing to a file happens elsewhere. The one- and two-argument
 * constructors use LogEventBuffer.GetInstance(), a new FileAppender and a new SMSLayout, and the
 * constructors without a level argument start at Debug. Level, Appender and Layout can be replaced
 * at run time.
 */
using System;
using System.Diagnostics;

namespace IBM.SystemUpdate.SUAP.Log
{
    /// <summary>
    /// Default implementation of ILogImpl. Pushes log events into the
    /// event buffer, filtered by the current log level.
    /// </summary>
    internal class DefaultLogImpl : ILogImpl
    {
        /// <summary>
        /// Threshold compared with &lt;= in the Is*Enabled properties, so setting it to a later
        /// LogLevel member silences every earlier one.
        /// </summary>
        private LogLevel level;
        private IAppender appender;
        private ILayout layout;
        private readonly string name;
        /// <summary>
        /// Events go to this buffer tagged with name; the appender writes them out later.
        /// </summary>
        private LogEventBuffer buffer;

        public DefaultLogImpl(string name, LogEventBuffer buf, LogLevel level, IAppender append, ILayout layout)
        {
            this.name = name;
            this.buffer = buf;
            this.level = level;
            this.appender = append;
            this.layout = layout;
        }

        public DefaultLogImpl(string name, LogEventBuffer buf, IAppender append, ILayout layout)
        {
            this.name = name;
            this.buffer = buf;
            this.level = LogLevel.Debug;
            this.appender = append;
            this.layout = layout;
        }

        public DefaultLogImpl(string name)
        {
            this.name = name;
            this.buffer = LogEventBuffer.GetInstance();
            this.level = LogLevel.Debug;
            this.appender = new FileAppender();
            this.layout = new SMSLayout();
        }

        public DefaultLogImpl(string name, LogLevel level)
        {
            this.name = name;
            this.buffer = LogEventBuffer.GetInstance();
            this.level = level;
            this.appender = new FileAppender();
            this.layout = new SMSLayout();
        }

        // Frame 2 of the stack trace is the caller of LogObjectWrapper.
        public void Debug(string message, string component)
        {
            if (!IsDebugEnabled)
                return;
            // The stack is walked twice per call, once for the file and once for the line; without
            // debug symbols, the file name is null and the line is 0. Called other than through
            // LogObjectWrapper, frame 2 points one level off.
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            // The int argument is 1 for Debug and Info, 2 for Warn, and 3 for Error and Fatal; it
            // is stored as LogEvent.type.
            buffer.Push(MakeLogEvent(message, LogLevel.Debug, file_name, line_num, component, 1, null), name);
        }

        public void Info(string message, string component)
        {
            if (!IsInfoEnabled)
                return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Info, file_name, line_num, component, 1, null), name);
        }

        public void Warn(string message, string component)
        {
            if (!IsWarnEnabled)
                return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Warn, file_name, line_num, component, 2, null), name);
        }

        public void Error(string message, string component)
        {
            if (!IsErrorEnabled)
                return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Error, file_name, line_num, component, 3, null), name);
        }

        public void Fatal(string message, string component)
        {
            if (!IsFatalEnabled)
                return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Fatal, file_name, line_num, component, 3, null), name);
        }

        /// <summary>
        /// These overloads match the ones above but store t in the event; a null t is passed
        /// through.
        /// </summary>
        public void Debug(string message, Exception t, string component)
        {
            if (!IsDebugEnabled)
                return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Debug, file_name, line_num, component, 1, t), name);
        }

        public void Info(string message, Exception t, string component)
        {
            if (!IsInfoEnabled)
                return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Info, file_name, line_num, component, 1, t), name);
        }

        public void Warn(string message, Exception t, string component)
        {
            if (!IsWarnEnabled)
                return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Warn, file_name, line_num, component, 2, t), name);
        }

        public void Error(string message, Exception t, string component)
        {
            if (!IsErrorEnabled)
                return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Error, file_name, line_num, component, 3, t), name);
        }

        public void Fatal(string message, Exception t, string component)
        {
            if (!IsFatalEnabled)
                return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Fatal, file_name, line_num, component, 3, t), name);
        }

        public bool IsDebugEnabled
        {
            // For example, with level Warn, Debug and Info are false while Warn, Error and Fatal
            // are true.
            get { return level <= LogLevel.Debug; }
        }

        public bool IsInfoEnabled
        {
            get { return level <= LogLevel.Info; }
        }

        public bool IsWarnEnabled
        {
            get { return level <= LogLevel.Warn; }
        }

        public bool IsErrorEnabled
        {
            get { return level <= LogLevel.Error; }
        }

        public bool IsFatalEnabled
        {
            get { return level <= LogLevel.Fatal; }
        }

        public LogLevel Level
        {
            get { return level; }
            // Each logging call reads the field anew, so a change applies from the next call on.
            set { level = value; }
        }

        public IAppender Appender
        {
            get { return appender; }
            set { appender = value; }
        }

        public ILayout Layout
        {
            get { return layout; }
            set { layout = value; }
        }

        public string Name
        {
            get { return name; }
        }

        private LogEvent MakeLogEvent(string message, LogLevel level, string file_name, int line_num,
            string component, int type, Exception e)
        {
            // A null component is replaced by a fixed label; message must not be null, since
            // ToString is called on it.
            if (component == null)
                component = "unknown component";
            // The level parameter shadows the field, so the event records the call's level, not
            // the logger's threshold.
            return new LogEvent(message.ToString(), name, level, file_name, line_num, component, type, e);
        }
    }
}
