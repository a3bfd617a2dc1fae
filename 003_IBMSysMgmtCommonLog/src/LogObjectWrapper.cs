/*
 * Per-caller facade returned by LogManager.GetLogObject. Many wrappers share one ILogImpl and
 * differ only in the component name, which each call forwards. Each method adds exactly one stack
 * frame between the user and DefaultLogImpl. DefaultLogImpl relies on this when it reads frame 2
 * for the caller's file and line, so adding another layer here would shift the reported location.
 */
using System;

namespace IBM.SysMgmt.Common.Log
{
    public class LogObjectWrapper : ILog
    {
        /// <summary>
        /// Shared with every other wrapper, so level, appender and layout changes on it affect all
        /// of them.
        /// </summary>
        private ILogImpl log_object;
        private string component_name;
        public LogObjectWrapper(ILogImpl log, string component)
        {
            log_object = log;
            component_name = component;
        }
        public void Debug(string message)
        {
            log_object.Debug(message, component_name);
        }
        public void Info(string message)
        {
            log_object.Info(message, component_name);
        }
        public void Warn(string message)
        {
            log_object.Warn(message, component_name);
        }
        public void Error(string message)
        {
            log_object.Error(message, component_name);
        }
        public void Fatal(string message)
        {
            log_object.Fatal(message, component_name);
        }
        /// <summary>
        /// Calls log_object directly instead of going through Debug(string) and the others, which
        /// keeps the frame depth at one.
        /// </summary>
        public void Write(string message, LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug: log_object.Debug(message, component_name); break;
                case LogLevel.Info: log_object.Info(message, component_name); break;
                case LogLevel.Warn: log_object.Warn(message, component_name); break;
                case LogLevel.Error: log_object.Error(message, component_name); break;
                case LogLevel.Fatal: log_object.Fatal(message, component_name); break;
                // A LogLevel value outside Debug to Fatal is silently dropped.
                default: break;
            }
        }

        //the next 6 are the same as the 6 above, but take a Exception as an arg
        public void Debug(string message, Exception t)
        {
            log_object.Debug(message, t, component_name);
        }
        public void Info(string message, Exception t)
        {
            log_object.Info(message, t, component_name);
        }
        public void Warn(string message, Exception t)
        {
            log_object.Warn(message, t, component_name);
        }
        public void Error(string message, Exception t)
        {
            log_object.Error(message, t, component_name);
        }
        public void Fatal(string message, Exception t)
        {
            log_object.Fatal(message, t, component_name);
        }
        public void Write(string message, Exception exp, LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Debug: log_object.Debug(message, exp, component_name); break;
                case LogLevel.Info: log_object.Info(message, exp, component_name); break;
                case LogLevel.Warn: log_object.Warn(message, exp, component_name); break;
                case LogLevel.Error: log_object.Error(message, exp, component_name); break;
                case LogLevel.Fatal: log_object.Fatal(message, exp, component_name); break;
                default: break;
            }
        }

        /// <summary>
        /// Return the status of this Debug
        /// </summary>
        public bool IsDebugEnabled
        {
            get { return log_object.IsDebugEnabled; }
        }
        /// <summary>
        /// Return the status of this Info
        /// </summary>
        public bool IsInfoEnabled
        {
            get { return log_object.IsInfoEnabled; }
        }
        /// <summary>
        /// Return the status of this Warn
        /// </summary>
        public bool IsWarnEnabled
        {
            get { return log_object.IsWarnEnabled; }
        }
        /// <summary>
        /// Return the status of this Error
        /// </summary>
        public bool IsErrorEnabled
        {
            get { return log_object.IsErrorEnabled; }
        }
        /// <summary>
        /// Return the status of this Fatal
        /// </summary>
        public bool IsFatalEnabled
        {
            get { return log_object.IsFatalEnabled; }
        }
        /// <summary>
        /// Exposes the shared implementation's appender; this interface offers no setter.
        /// </summary>
        public IAppender Appender
        {
            get { return log_object.Appender; }
        }
        public ILayout Layout
        {
            get { return log_object.Layout; }
        }
    }
}
