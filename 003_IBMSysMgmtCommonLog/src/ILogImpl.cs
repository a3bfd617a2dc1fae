/*
 * Same logging surface as ILog, without Write, but every call also carries a component name that
 * ends up in LogEvent.component.
 */
using System;

namespace IBM.SysMgmt.Common.Log
{
    public interface ILogImpl
    {
        /// <summary>
        /// LogObjectWrapper adapts ILog to these methods by passing its own stored component.
        /// </summary>
        void Debug(string message, string component);
        void Info(string message, string component);
        void Warn(string message, string component);
        void Error(string message, string component);
        void Fatal(string message, string component);

        void Debug(string message, Exception t, string component);
        void Info(string message, Exception t, string component);
        void Warn(string message, Exception t, string component);
        void Error(string message, Exception t, string component);
        void Fatal(string message, Exception t, string component);

        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }

        IAppender Appender { get; }
        ILayout Layout { get; }
    }
}
