/*
 * Builds log records for one named logger and queues them in a shared buffer under that name;
 * nothing is written to disk here. Each level method first checks the configured level and returns
 * early when that level is filtered out. Otherwise it reads the caller's file and line from the
 * stack, builds a LogEvent through MakeLogEvent, and pushes it to the buffer. The appender and
 * layout held here are what LogManager.GetAppender and GetLayout hand to the LogDaemon thread,
 * which pops the buffer and does the writing.
 */
using System;
using System.Diagnostics;

namespace IBM.SysMgmt.Common.Log
{
    class DefaultLogImpl : ILogImpl
    {
        /// <summary>
        /// Threshold compared by the IsXEnabled properties; any thread can change it through the
        /// Level setter while others log.
        /// </summary>
        private LogLevel level;
        private IAppender appender;
        private ILayout layout;
        private readonly string name;
        /// <summary>
        /// Events go here under this.name, and the daemon pops them under the same name, so a name
        /// mismatch leaves events unwritten.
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

        /// <summary>
        /// Defaults: level Debug, the singleton buffer, a FileAppender and an SMSLayout. The
        /// FileAppender gets no layout here; the daemon calls SetLayout before each DoAppend.
        /// </summary>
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

        #region ILogImpl Members

        public void Debug(string message, string component)
        {
            if (!IsDebugEnabled) return;
            // Frame 0 is this method and frame 1 is the LogObjectWrapper method that called it, so
            // frame 2 is the user's code. Without debug symbols the file name is null and the line
            // is 0; SMSLayout prints a null file as "unknown file".
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            // The int sent with each level is 1 for Debug and Info, 2 for Warn and 3 for Error and
            // Fatal; it ends up as the type attribute in SMSLayout output.
            buffer.Push(MakeLogEvent(message, LogLevel.Debug, file_name, line_num, component, 1, null), this.name);
        }

        public void Info(string message, string component)
        {
            if (!IsInfoEnabled) return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Info, file_name, line_num, component, 1, null), this.name);
        }

        public void Warn(string message, string component)
        {
            if (!IsWarnEnabled) return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Warn, file_name, line_num, component, 2, null), this.name);
        }

        public void Error(string message, string component)
        {
            if (!IsErrorEnabled) return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Error, file_name, line_num, component, 3, null), this.name);
        }

        public void Fatal(string message, string component)
        {
            if (!IsFatalEnabled) return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Fatal, file_name, line_num, component, 3, null), this.name);
        }

        /// <summary>
        /// Same as the overloads above, except that the exception is stored in the event and
        /// SMSLayout appends its type, message and stack trace.
        /// </summary>
        public void Debug(string message, Exception t, string component)
        {
            if (!IsDebugEnabled) return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Debug, file_name, line_num, component, 1, t), this.name);
        }

        public void Info(string message, Exception t, string component)
        {
            if (!IsInfoEnabled) return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Info, file_name, line_num, component, 1, t), this.name);
        }

        public void Warn(string message, Exception t, string component)
        {
            if (!IsWarnEnabled) return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Warn, file_name, line_num, component, 2, t), this.name);
        }

        public void Error(string message, Exception t, string component)
        {
            if (!IsErrorEnabled) return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Error, file_name, line_num, component, 3, t), this.name);
        }

        public void Fatal(string message, Exception t, string component)
        {
            if (!IsFatalEnabled) return;
            string file_name = new StackTrace(true).GetFrame(2).GetFileName();
            int line_num = new StackTrace(true).GetFrame(2).GetFileLineNumber();
            buffer.Push(MakeLogEvent(message, LogLevel.Fatal, file_name, line_num, component, 3, t), this.name);
        }

        public bool IsDebugEnabled
        {
            // LogLevel runs from Debug = 0 to Fatal = 4. Example: at level Warn (2), Info gives 2
            // <= 1, false, so Info calls return early, while Error gives 2 <= 3, true.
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
            // True for every defined level, so Fatal is filtered out only by a value above Fatal.
            get { return level <= LogLevel.Fatal; }
        }

        public LogLevel Level
        {
            get { return this.level; }
            set { this.level = value; }
        }

        public IAppender Appender
        {
            get { return this.appender; }
            set { this.appender = value; }
        }

        public ILayout Layout
        {
            get { return this.layout; }
            set { this.layout = value; }
        }

        public string Name { get { return name; } }
        #endregion

        #region Private Methods
        /// <summary>
        /// A null component becomes "unknown component". A null message throws
        /// NullReferenceException at message.ToString(), and the caller gets that exception.
        /// </summary>
        private LogEvent MakeLogEvent(String message, LogLevel level, String file_name, int line_num, string component, int type, Exception e)
        {
            if (component == null)
                component = "unknown component";
            return new LogEvent(message.ToString(), name, level, file_name, line_num, component, type, e);
        }
        #endregion
    }
}
