/*
 * Gives callers the ILog interface over a shared ILogImpl and adds a fixed component name to every
 * call, so one logger implementation can serve several components. Each method forwards directly.
 * That extra call level is what DefaultLogImpl's frame-2 lookup relies on to report the code
 * calling the wrapper. Only getters are exposed, so code using this type cannot change level,
 * appender or layout.
 */
using System;

namespace IBM.SystemUpdate.SUAP.Log
{
    public class LogObjectWrapper : ILog
    {
        public LogObjectWrapper(ILogImpl log, string component)
        {
            // The component is passed on as given; when the implementation is DefaultLogImpl, a
            // null name becomes "unknown component".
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

        public bool IsDebugEnabled
        {
            get { return log_object.IsDebugEnabled; }
        }

        public bool IsInfoEnabled
        {
            get { return log_object.IsInfoEnabled; }
        }

        public bool IsWarnEnabled
        {
            get { return log_object.IsWarnEnabled; }
        }

        public bool IsErrorEnabled
        {
            get { return log_object.IsErrorEnabled; }
        }

        public bool IsFatalEnabled
        {
            get { return log_object.IsFatalEnabled; }
        }

        public IAppender Appender
        {
            get { return log_object.Appender; }
        }

        public ILayout Layout
        {
            get { return log_object.Layout; }
        }

        private ILogImpl log_object;

        private string component_name;
    }
}
