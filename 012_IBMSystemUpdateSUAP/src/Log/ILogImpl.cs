/*
 * LogLevel names five severities, from Debug = 0 up to Fatal = 4. ILogImpl matches ILog's logging
 * calls but adds a component string to each one, and exposes the same level checks, appender and
 * layout.
 */
using System;

namespace IBM.SystemUpdate.SUAP.Log
{
    public enum LogLevel { Debug, Info, Warn, Error, Fatal }

    public interface ILogImpl
    {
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

        bool IsDebugEnabled { get;}
        bool IsInfoEnabled { get;}
        bool IsWarnEnabled { get;}
        bool IsErrorEnabled { get;}
        bool IsFatalEnabled { get;}

        IAppender Appender { get;}
        ILayout Layout { get;}
    }
}
