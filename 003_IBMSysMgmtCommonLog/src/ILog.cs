/*
 * Public logging surface for callers. It has one method per level, plus Write, which picks the
 * level from a LogLevel value, each with and without an exception.
 */
using System;
using System.Diagnostics;

namespace IBM.SysMgmt.Common.Log
{
    /// <summary>
    /// Order matters: the IsXEnabled checks compare with &lt;=, so Debug must stay lowest and Fatal
    /// highest.
    /// </summary>
    public enum LogLevel { Debug = 0, Info, Warn, Error, Fatal };
    public interface ILog
    {
        /// <summary>
        /// Log message
        /// </summary>
        /// <param name="message">Log message</param>
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Fatal(string message);
        void Write(string message, LogLevel level);

        /// <summary>
        /// Log exception
        /// </summary>
        /// <param name="t">Exception need log</param>
        void Debug(string message, Exception t);
        void Info(string message, Exception t);
        void Warn(string message, Exception t);
        void Error(string message, Exception t);
        void Fatal(string message, Exception t);
        void Write(string message, Exception t, LogLevel level);


        /// <summary>
        /// Lets callers skip building costly messages when the level is filtered out.
        /// </summary>
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }

        IAppender Appender { get; }
        ILayout Layout { get; }
    }
}
