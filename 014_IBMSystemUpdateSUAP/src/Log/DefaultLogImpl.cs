/*
 * Turns each log call into a LogEvent and queues it in the process-wide LogEventBuffer under this
 * logger's name. Nothing is written here; the log thread later pops the queue and hands it to an
 * appender. Each level method checks its level gate, reads the caller's file and line from the
 * stack, builds the event with a type code and pushes it. The four constructors differ only in
 * which of buffer, level, appender and layout come from the caller and which are defaults.
 */
using System;
using System.Diagnostics;

namespace IBM.SystemUpdate.SUAP.Log
{
    class DefaultLogImpl: ILogImpl
    {
        /*
         *constructor
         */
        public DefaultLogImpl(string name, LogEventBuffer buf, LogLevel level, IAppender append, ILayout layout)
        {
            // Takes the buffer, level, appender and layout from the caller; the name is the key
            // under which events are queued.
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
            // Without a level argument the logger starts at Debug, so IsDebugEnabled is true until
            // Level is changed.
            this.level = LogLevel.Debug;
            this.appender = append;
            this.layout = layout;
        }

        public DefaultLogImpl(string name)
        {
            this.name = name;
            // Uses the shared buffer that LogDaemon drains, a FileAppender writing to
            // LogGlobalConfig.log_file_name, and SMSLayout formatting.
            this.buffer = LogEventBuffer.GetInstance();

            //default level
            this.level = LogLevel.Debug;
            //default appender
            this.appender = new FileAppender();
            // default format
            layout = new SMSLayout();

        }

        public DefaultLogImpl(string name, LogLevel level)
        {
            this.name = name;
            this.buffer = LogEventBuffer.GetInstance();

            this.level = level;
            //default appender
            this.appender = new FileAppender();
            // default format
            layout = new SMSLayout();
        }

        public void Debug(string message, string component)
        {
            // The gate is checked before the stack walk, so disabled levels skip the costly
            // StackTrace.
            if (IsDebugEnabled == false)
                return;

            // new StackTrace(true) loads file and line info. Frame 0 is this method and frame 1
            // its caller, the LogObjectWrapper method when logging goes through ILog, so frame 2
            // is the code that logged. Without symbol files the file name is null and the line is
            // 0.
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();
            
            // The event is queued under this logger's name, and only the log thread for that name
            // writes it.
            buffer.Push(MakeLogEvent(message, LogLevel.Debug, file_name, line_num, component, 1, null), name);
        }

        public void Info(string message, string component)
        {
            if (IsInfoEnabled == false)
                return;
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();


            buffer.Push(MakeLogEvent(message, LogLevel.Info, file_name, line_num, component, 1, null), name);
        }

        public void Warn(string message, string component)
        {
            if (IsWarnEnabled == false)
                return;
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();

            // Warnings get type code 2, between 1 for Debug and Info and 3 for Error and Fatal.
            buffer.Push(MakeLogEvent(message, LogLevel.Warn, file_name, line_num, component, 2, null), name);

        }

        public void Error(string message, string component)
        {
            if (IsErrorEnabled == false)
                return;
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();

            buffer.Push(MakeLogEvent(message, LogLevel.Error, file_name, line_num, component, 3, null), name);
        }

        public void Fatal(string message, string component)
        {
            if (IsFatalEnabled == false)
                return;
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();

            buffer.Push(MakeLogEvent(message, LogLevel.Fatal, file_name, line_num, component, 3, null), name);
        }

        /// <summary>
        /// The exception overloads match the ones above but carry the exception into the event,
        /// where SMSLayout appends its type, message and stack trace.
        /// </summary>
        public void Debug(string message, Exception t, string component)
        {
            if (IsDebugEnabled == false)
                return;
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();

            buffer.Push(MakeLogEvent(message, LogLevel.Debug, file_name, line_num, component, 1, t), name);
        }

        public void Info(string message, Exception t, string component)
        {
            if (IsInfoEnabled == false)
                return;
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();

            buffer.Push(MakeLogEvent(message, LogLevel.Info, file_name, line_num, component, 1, t), name);
        }

        public void Warn(string message, Exception t, string component)
        {
            if (IsWarnEnabled == false)
                return;
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();

            buffer.Push(MakeLogEvent(message, LogLevel.Warn, file_name, line_num, component, 2, t), name);
        }

        public void Error(string message, Exception t, string component)
        {
            if (IsErrorEnabled == false)
                return;
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();

            buffer.Push(MakeLogEvent(message, LogLevel.Error, file_name, line_num, component, 3, t), name);
        }

        public void Fatal(string message, Exception t, string component)
        {
            if (IsFatalEnabled == false)
                return;
            StackTrace stackTrace = new StackTrace(true);
            string file_name = stackTrace.GetFrame(2).GetFileName();
            int line_num = stackTrace.GetFrame(2).GetFileLineNumber();

            buffer.Push(MakeLogEvent(message, LogLevel.Fatal, file_name, line_num, component, 3, t), name);
        }


        #region Getter and Setter
        /// <summary>
        /// Each gate passes a message when the configured level is at or below the message level in
        /// LogLevel's ordering.
        /// </summary>
        public bool IsDebugEnabled
        {
            get
            {
                return level <= LogLevel.Debug;
            }
        }

        public bool IsInfoEnabled
        {
            get
            {
                return level <= LogLevel.Info;
            }
        }

        public bool IsWarnEnabled
        {
            get
            {
                return level <= LogLevel.Warn;
            }
        }

        public bool IsErrorEnabled
        {
            get
            {
                return level <= LogLevel.Error;
            }
        }

        public bool IsFatalEnabled
        {
            get
            {
                return level <= LogLevel.Fatal;
            }
        }

        public LogLevel Level
        {
            get
            {
                return level;
            }

            // A new level affects only later calls; events already queued are still written.
            set
            {
                level = value;
            }
        }

        public IAppender Appender
        {
            get
            {
                return appender;
            }

            set
            {
                appender = value;
            }
        }

        public ILayout Layout
        {
            get
            {
                return layout;
            }

            set
            {
                layout = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }
        #endregion

        /// <summary>
        /// A null component is replaced with "unknown component", and this logger's name is stored
        /// as the event's logger.
        /// </summary>
        private LogEvent MakeLogEvent(string message, LogLevel level, string file_name, int line_num, string component, int type, Exception e)
        {
            if (null == component)
            {
                component = "unknown component";
            }
            return new LogEvent(message.ToString(), this.name, level, file_name, line_num, component, type, e);
        }

        private LogLevel level;
        private IAppender appender;
        private ILayout layout;
        private readonly string name;
        /// <summary>
        /// The queue store that events go into; the log thread pops from the shared instance by
        /// name.
        /// </summary>
        private LogEventBuffer buffer;
    }
}
