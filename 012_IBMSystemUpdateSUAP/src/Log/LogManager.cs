using System;
using System.Collections;
using Microsoft.Win32;

namespace IBM.SystemUpdate.SUAP.Log
{
    /// <summary>
    /// This class supplies a method to init Update_Container's log options
    /// Update_Container hold a unique instance of IBM.SystemUpdate.SUAP.Log.LogManager
    /// So, use static members for LogManager.
    /// </summary>
    public class LogManager
    {
        private const string single_logger_name = "SUAP";
        private static Hashtable log_objects = new Hashtable();
        private static ArrayList thread_pool = new ArrayList();
		private static ArrayList ilog_instance = new ArrayList();

        /// <summary>
        /// Set the log level; every logger name maps to the single SUAP logger.
        /// </summary>
        /// <param name="logger">one log impl obj name</param>
        /// <param name="level">new log level</param>
        /// <returns>True if the level was set.</returns>
		public static bool SetLogLevel(string logger, LogLevel level)
		{
			
			// The name passed in is ignored; only the single SUAP logger can be changed.
			logger = single_logger_name;
			if (!log_objects.Contains(logger))
			{
				return false;
			}
			if (log_objects[logger] is DefaultLogImpl)
			{
				// The lock is taken on the logger object itself.
				lock(log_objects[logger])
				{
					((DefaultLogImpl)log_objects[logger]).Level = level;
				}
                return true;
			}
			else
			{
                return false;
			}
		}

        /// <summary>
        /// Get log appender by name, for example, SUAP
        /// </summary>
        /// <param name="name">one log impl obj name</param>
        /// <returns></returns>
		public static IAppender GetAppender(string name)
		{
			if(!log_objects.ContainsKey(name))
			{
				return null;
			}
			return ((ILogImpl) log_objects[name]).Appender;
		}

        /// <summary>
        /// Get log layout by name, for example, SUAP
        /// </summary>
        /// <param name="name">one log impl obj name</param>
        /// <returns></returns>
		public static ILayout GetLayout(string name)
		{
			if(!log_objects.ContainsKey(name))
			{
				return null;
			}
			return ((ILogImpl) log_objects[name]).Layout;
		}

		/// <summary>
		/// Determines if all registered thread_pool are stopped, 
		/// and no new event will occur in future.
		/// </summary>
		/// <returns>True if any thread is still alive.
		/// False if all thread_pool are stopped.</returns>
        public static bool ThreadsAlive()
        {
            foreach (object th in thread_pool)
            {
                System.Threading.Thread t = (System.Threading.Thread)th;
                if (t.IsAlive)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The first call reads LogLevel from the registry, creates the single SUAP logger and
        /// starts its daemon; later calls reuse it. The check and the add are locked together, so
        /// two first calls make one logger.
        /// </summary>
        public static ILog GetLogObject(string name)
        {
            lock (log_objects.SyncRoot)
            if (!log_objects.ContainsKey(single_logger_name))
            {
                //get log level
                RegistryEdit.SetTargetPath("SOFTWARE\\IBM\\SystemUpdate\\SUAP");  //Set Regedit path, default HLM+value
                string level = RegistryEdit.GetValue("LogLevel");
                RegistryEdit.CloseTargetPath();

                // Info is used when the value is absent or is not one of the five exact,
                // case-sensitive names.
                LogLevel log_level = LogLevel.Info;
                if (level != null)
                {
                    switch (level)
                    {
                        case "Debug":
                            log_level = LogLevel.Debug;
                            break;
                        case "Info":
                            log_level = LogLevel.Info;
                            break;
                        case "Warn":
                            log_level = LogLevel.Warn;
                            break;
                        case "Error":
                            log_level = LogLevel.Error;
                            break;
                        case "Fatal":
                            log_level = LogLevel.Fatal;
                            break;
                        default:
                            break;
                    }
                }
                log_objects.Add(single_logger_name, new DefaultLogImpl(single_logger_name,log_level));
                LogDaemonManager.StartLogDaemon(single_logger_name);
            }

            System.Threading.Thread th = System.Threading.Thread.CurrentThread;

            // Each calling thread is recorded once so ThreadsAlive can tell when all logging
            // threads have ended.
            if (!thread_pool.Contains(th))
                lock (thread_pool.SyncRoot)
                {
                    thread_pool.Add(th);
                }

			// A new wrapper is made on every call, each carrying its own component name around the
			// one shared logger.
			LogObjectWrapper log = new LogObjectWrapper((ILogImpl) log_objects[single_logger_name],name);

			lock(ilog_instance.SyncRoot)
			{
				ilog_instance.Add(log);
			}

            return log;
        }
    }
}
