/*
 * Runs one writer thread per logger name. LogDaemonManager remembers started threads in a static
 * table keyed by name. Each thread loops, popping batches from LogEventBuffer and passing them to
 * the appender and layout that LogManager returns for that name. The loop sleeps
 * log_record_interval milliseconds after each round, so it writes at most log_unit_count events
 * per interval, such as 80 events every 100 ms with the defaults.
 */
using System;
using System.Collections;
using System.Threading;

namespace IBM.SystemUpdate.SUAP.Log
{
    class LogDaemonManager
    {
        public static void StartLogDaemon(string logger_name)
        {
            // A second start for a name already in the table does nothing, so each logger name
            // gets one thread.
            if (daemon_table.ContainsKey(logger_name) == false)
            {
                daemon_table.Add(logger_name, LogDaemon.StartLogDaemon(logger_name));
            }
        }

        private static Hashtable daemon_table = new Hashtable();
    }

}

namespace IBM.SystemUpdate.SUAP.Log
{
    class LogDaemon
    {
        public static Thread StartLogDaemon(string log_name)
        {
            // The thread is not marked as background, so it keeps the process alive until its loop
            // ends after main_exit.
            Thread daemon_thread_hd = new Thread(new ParameterizedThreadStart(DaemonThread));
            daemon_thread_hd.Name = log_name;
            daemon_thread_hd.Priority = ThreadPriority.BelowNormal;
            daemon_thread_hd.Start(log_name);

            return daemon_thread_hd;
        }

        /// <summary>
        /// Loops until the main program sets main_exit (just before Main returns) and a poll
        /// returns nothing. Events queued before exit are still written, because the loop only
        /// leaves on an empty batch.
        /// </summary>
        public static void DaemonThread(object log_name)
        {
            while (true)
            {
                Queue e_queue = null;
                IAppender log_appender = null;

                try
                {
                    LogEventBuffer instance = LogEventBuffer.GetInstance();
                    // Takes at most log_unit_count of the oldest events for this logger; the rest
                    // wait for later rounds.
                    e_queue = instance.Pop((string)log_name, LogGlobalConfig.log_unit_count);

                    if (e_queue.Count == 0)
                    {
                        if (LogGlobalConfig.main_exit)
                        {
                            break;
                        }

                        Thread.Sleep(LogGlobalConfig.log_record_interval);
                        continue;
                    }

                    lock (e_queue.SyncRoot)
                    {
                        // Appender and layout are fetched again every round, and the layout is set
                        // on the appender before each write.
                        log_appender = LogManager.GetAppender((string)log_name);
                        if (log_appender != null)
                        {
                            // Set appender's layout
                            ILayout layout = LogManager.GetLayout((string)log_name);
                            if (layout != null)
                            {
                                log_appender.SetLayout(layout);
                            }
                            else
                            {
                                throw new Exception("Layout is NULL");
                            }
                        }
                        else
                        {
                            throw new Exception("Appender is NULL");
                        }

                        // Appender do append
                        log_appender.DoAppend(e_queue);
                    }

                }
                catch (Exception)
                {
                    // A missing appender or layout, or a failed write, is swallowed. The thread
                    // waits an extra interval and loops again, and events popped in that round are
                    // not put back.
                    Thread.Sleep(LogGlobalConfig.log_record_interval);
                }

                Thread.Sleep(LogGlobalConfig.log_record_interval);
            }
        }
    }
}
