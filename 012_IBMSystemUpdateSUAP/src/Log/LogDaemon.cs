using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;

namespace IBM.SystemUpdate.SUAP.Log
{
    /// <summary>
    /// This class is designed to extract log message from the log bffer and push them to file.
    /// </summary>
    class LogDaemon
    {
        /// <summary>
        /// Start up a new log daemon thread to extract log message from the log buffer and push them to file. All the 
        /// loggers share just one daemon thread for records.
        /// </summary>
        public static Thread StartLogDaemon(string log_name)
        {
            // One daemon per log name; the name is passed both as the thread name and as the
            // buffer key.
            Thread daemon_thread = new Thread(DaemonThread);
            daemon_thread.Name = log_name;
            daemon_thread.Priority = ThreadPriority.BelowNormal;
            daemon_thread.Start(log_name);
            return daemon_thread;
        }

        /// <summary>
        /// Will pull the log buffer of the queue up to the log_unit_count LogMessages to push to the
        /// file once. This method should block while there are no elements available to deque.
        /// </summary>
        public static void DaemonThread(object log_name)
        {
            while (true)
            {
                try
                {
                    LogEventBuffer log_buffer = LogEventBuffer.GetInstance();
                    // At most log_unit_count events are taken per pass, so a burst is written over
                    // several passes.
                    Queue log_queue = log_buffer.Pop((string)log_name, LogGlobalConfig.log_unit_count);
                    if (log_queue.Count == 0)
                    {
                        //main_exit is set just before Main returns: once all the logevents are logged to the file,
                        //terminate the daemon thread
                        if (LogGlobalConfig.main_exit)
                            break;
                        //if buffer is blank, sleep a while
                        Thread.Sleep(LogGlobalConfig.log_record_interval);
                        continue;
                    }
                    // we get several logevents, write them to the relative files
                    lock (log_queue.SyncRoot)
                    {
                        IAppender appender = LogManager.GetAppender((string)log_name);
                        if (null != appender)
                        {
                            ILayout layout = LogManager.GetLayout((string)log_name);
                            if (null != layout)
                                appender.SetLayout(layout);
                            else
                                throw new Exception("Layout is NULL");
                        }
                        else
                            throw new Exception("Appender is NULL");
                        // An appender without a layout is refused by the throw above, so DoAppend
                        // never runs with an unset layout.
                        appender.DoAppend(log_queue);
                    }
                }
                catch (Exception)
                {
                    // in case of the exception of accessing the log_buffer;
                    // here, we can not print something, because it will result in
                    // an endless runtime loop.
                    // Instead of it, we sleep for some time before go on.
                    Thread.Sleep(LogGlobalConfig.log_record_interval);
                }
                // Even after a successful write the thread sleeps, which caps throughput at
                // log_unit_count events per interval.
                Thread.Sleep(LogGlobalConfig.log_record_interval);
            }
        }
    }
}
