using System;


namespace IBM.SystemUpdate.SUAP.Log
{
	/// <summary>
	/// The ILog interface is use by applications to log messages into
	/// the toolkit.
	/// </summary>
	public interface ILog
	{
        /// <summary>
        /// Log a debug message
        /// </summary>
        void Debug(string message);

        /// <summary>
        /// log a information message
        /// </summary>
        void Info(string message);

        /// <summary>
        /// Log a warning message
        /// </summary>
        void Warn(string message);

        /// <summary>
        /// Log an error message
        /// </summary>
        void Error(string message);

        /// <summary>
        /// Log a fatal error message
        /// </summary>
        void Fatal(string message);


        /// <summary>
        /// Log an debug message, and also output the exception stack trace
        /// </summary>
        /// <param name="t">the exception</param>
        void Debug(string message, Exception t);

        /// <summary>
        /// Log an information message, and also output the exception stack trace
        /// </summary>
        /// <param name="t">the exception</param>
        void Info(string message, Exception t);

        /// <summary>
        /// Log a warning message, and also output the exception stack trace
        /// </summary>
        /// <param name="t">the exception</param>
        void Warn(string message, Exception t);

        /// <summary>
        /// Log an error message, and also output the exception stack trace
        /// </summary>
        /// <param name="t">the exception</param>
        void Error(string message, Exception t);

        /// <summary>
        /// Log a fatal message, and also output the exception stack trace
        /// </summary>
        /// <param name="t">the exception</param>
        void Fatal(string message, Exception t);

        /// <summary>
        /// Check whether debug level is enabled
        /// </summary>
		bool IsDebugEnabled { get; }

        /// <summary>
        /// Check whether information level is enable
        /// </summary>
		bool IsInfoEnabled { get; }

        /// <summary>
        /// Check whether warning level is enabled
        /// </summary>
		bool IsWarnEnabled { get; }

        /// <summary>
        /// Check whether error level is enabled
        /// </summary>
		bool IsErrorEnabled { get; }

        /// <summary>
        /// Check whether fatal level is enabled
        /// </summary>
		bool IsFatalEnabled { get; }

        /// <summary>
        /// The appender
        /// </summary>
        IAppender Appender { get;}

        /// <summary>
        /// The layout
        /// </summary>
        ILayout Layout { get;}
	}
}
