using System;

using Microsoft.Win32;
using System.Diagnostics;
using System.Collections;
using System.Threading;

namespace IBM.SysMgmt.Common.Log
{
    /// <summary>
    /// Owns the single shared logger, the list of caller threads and the wrappers handed out.
    /// </summary>
    public class LogManager
    {
        /* All Loggers */
        private static Hashtable log_objects = new Hashtable();

        /* All Log Daemons,Each one for a logger */

        /* Now we use a single logger for all assembly,So just support one LogObject instance
         * But Keep a LogDaemonManager */
        private static ArrayList thread_pool = new ArrayList();

        /* Make assembly Use same thread instance.Without this,Each assembly
         * need a thread.If all thread1 do not exit,Logger of this thread1 must 
         * be exist and maintained a hash item.When the Number of thread that need a 
         * logger increase,McLogging process will occupy more memory.
         * Meanwhile Frequent initialization of the logger will also consume time and
         * resulting in performance degradation
         */
        private static ArrayList ilog_instance = new ArrayList();

        private const string single_logger_name = "IBM Systems Management Integrations";
        private const string LOG_REG_PATH = @"SOFTWARE\IBM\Systems Management Integrations\Log";
        private const string LOG_REG_KEY = "LogLevel";
        private const string DEBUG_LEVEL = "Debug";
        private const string INFO_LEVEL = "Info";
        private const string WARN_LEVEL = "Warn";
        private const string ERROR_LEVEL = "Error";
        private const string FATAL_LEVEL = "Fatal";

        /// <summary>
        /// The logger argument is ignored; only the single shared logger can be changed. Returns
        /// false until GetLogObject has run once.
        /// </summary>
        public static bool SetLogLevel(string logger, LogLevel level) 
        {
            logger = single_logger_name;
            if (!log_objects.Contains(logger))
                return false;
            if (!(log_objects[logger] is DefaultLogImpl))
                return false;
            lock (log_objects[logger])
            {
                ((DefaultLogImpl)(log_objects[logger])).Level = level;
                return true;
            }
        }

        public static IAppender GetAppender(string name) 
        {
            if (!log_objects.ContainsKey(name))
                return null;
            return ((ILogImpl)log_objects[name]).Appender;
        }
        public static ILayout GetLayout(string name)
        {
            if (!log_objects.ContainsKey(name))
                return null;
            return ((ILogImpl)log_objects[name]).Layout;
        }

        /// <summary>
        /// True if any thread that ever called GetLogObject is still running; the daemon waits on
        /// this after main_exit.
        /// </summary>
        public static bool ThreadsAlive()
        {
            // Log Daemon will not exit if Main thread stop or
            // Main thread exit with exception.So make a chance
            // to make Log Daemon exit. More info see LogDaemonManager
            foreach (Object o in thread_pool)
            {
                Thread t = (Thread)o;
                if (t.IsAlive)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The first call builds the shared logger from the registry level and starts its daemon;
        /// later calls only add a wrapper for name. The check and the add are locked together, so
        /// two first calls make one logger.
        /// </summary>
        public static ILog GetLogObject(string name)
        {
            lock (log_objects.SyncRoot)
            if (!log_objects.ContainsKey(single_logger_name))
            {
                /* Get Logger Level */
                RegistryKey key = RegistryEdit.OpenTargetPath(LOG_REG_PATH);
                if (key == null)
                {
                    // If the key is missing it is created with "Info", so later edits of the value
                    // take effect on the next start.
                    RegistryEdit.SetTargetPath(LOG_REG_PATH);
                    RegistryEdit.SetKeyValue(LOG_REG_KEY, "Info");
                }
                string reg_level = RegistryEdit.GetValue(LOG_REG_KEY);
                RegistryEdit.CloseTargetPath();
                
                // Unknown or missing registry text falls back to Info; matching is case-sensitive,
                // so "debug" gives Info.
                LogLevel level = LogLevel.Info;
                if (reg_level != null)
                {
                    switch (reg_level)
                    {
                        case DEBUG_LEVEL:
                            level = LogLevel.Debug;
                            break;
                        case INFO_LEVEL:
                            level = LogLevel.Info;
                            break;
                        case WARN_LEVEL:
                            level = LogLevel.Warn;
                            break;
                        case ERROR_LEVEL:
                            level = LogLevel.Error;
                            break;
                        case FATAL_LEVEL:
                            level = LogLevel.Fatal;
                            break;
                        default:
                            break;
                    }
                }

                log_objects.Add(single_logger_name, new DefaultLogImpl(single_logger_name, level));
                LogDaemonManager.StartLogDaemon(single_logger_name);
            }

            // The Contains check runs outside the lock, so only the Add itself is serialised.
            if (!thread_pool.Contains(Thread.CurrentThread))
            {
                lock (thread_pool.SyncRoot)
                {
                    thread_pool.Add(Thread.CurrentThread);
                }
            }

            LogObjectWrapper wrapper = new LogObjectWrapper((ILogImpl)log_objects[single_logger_name], name);
            lock (ilog_instance.SyncRoot)
            {
                // Every call adds a new wrapper and none are removed, so the list grows with each
                // GetLogObject call.
                ilog_instance.Add(wrapper);
            }
            return wrapper;
         }
    }
}
