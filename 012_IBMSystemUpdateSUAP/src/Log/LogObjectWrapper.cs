using System;

namespace IBM.SystemUpdate.SUAP.Log
{
    /// <summary>
    ///  This class suplies a wrapper for ILogImpl, which is a interface of 
    ///  logging system. What this class need to handle includes how to format 
    ///  the log message, how to deal with the logging stream, and where to 
    ///  output the final log.
    /// </summary>
    public class LogObjectWrapper : ILog
    {
        /// <summary>
        /// Constructor. Create a new instance with ILogImpl and component
        /// </summary>
        /// <param name="log">Log module instance</param>
        /// <param name="component">Component name should be a module of the tool, such as Adapter</param>
        public LogObjectWrapper(ILogImpl log, string component)
        {
            log_object = log;
            component_name = component;
        }

        public void Debug(string message)
        {
            // The implementation reads caller file and line from frame 2 of the stack, so this
            // forwarding must stay exactly one call deep.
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

        /// <summary>
        /// The level checks are forwarded, so a level change through LogManager.SetLogLevel shows
        /// in every wrapper.
        /// </summary>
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

        /// <summary>
        /// Get IAppender instanse
        /// </summary>
        public IAppender Appender
        {
            // The appender and layout belong to the shared implementation, not to this wrapper.
            get { return log_object.Appender; }
        }

        public ILayout Layout
        {
            get { return log_object.Layout; }
        }

        /// <summary>
        ///  Reference to a ILogImpl instance which implements the interface of
        ///  logging system.
        /// </summary>
        ILogImpl log_object;

        /// <summary>
        ///  Module name of a Logger. Set to Adapter inside Adapter, or Move_File
        ///  inside Move_File and so on. Identification for module level diagnoses.
        /// </summary>
        string component_name;
    }
}
