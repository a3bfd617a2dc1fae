/*
 * Runs one background thread per logger name. Each round it pops up to log_unit_count events from
 * the shared buffer for that name, fetches the appender and layout from LogManager, and has the
 * appender write them. It sleeps log_record_interval ms between rounds. The loop ends on
 * force_exit, or when the queue is empty while main_exit is set and no registered caller thread is
 * alive.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;


namespace IBM.SysMgmt.Common.Log
{
    class LogDaemon
    {
        /// <summary>
        /// Start LogDaemon
        /// </summary>
        /// <param name="log_name">The unique name</param>
        public static System.Threading.Thread StartLogDaemon(string log_name)
        {
            // IsBackground is left false, so the process waits for this thread until one of the
            // exit conditions in the loop is met.
            Thread thread_object = new Thread(DaemonThread);
            thread_object.Name = log_name;
            thread_object.Priority = ThreadPriority.BelowNormal;
            thread_object.Start(log_name);
            return thread_object;
        }

        /// <summary>
        /// Default LogDaemon Thread
        /// </summary>
        /// <param name="log_name">This thread's unique name</param>
        public static void DaemonThread(Object log_name)
        {
            while (true)
            {
                try
                {
                    LogEventBuffer log_buffer = LogEventBuffer.GetInstance();

                    //No Log Event,sleep
                    Queue cur_queue = log_buffer.Pop((string) log_name, LogGlobalConfig.log_unit_count);

                    // Exit is only checked on an empty round, so with main_exit set, a buffer that
                    // still has events is drained first.
                    if (cur_queue.Count == 0)
                    {
                        //if main thread exit,exit this thread
                        if (LogGlobalConfig.main_exit && !LogManager.ThreadsAlive())
                            break;
                        if (LogGlobalConfig.force_exit)
                            break;
                        System.Threading.Thread.Sleep(LogGlobalConfig.log_record_interval);
                        continue;
                    }

                    // FileAppender.DoAppend locks the same SyncRoot again on this thread, which
                    // Monitor allows.
                    lock (cur_queue.SyncRoot)
                    {
                        IAppender appender = LogManager.GetAppender((string) log_name);
                        // A missing appender or layout throws; the catch below sleeps and the loop
                        // tries again on the next round.
                        if (null != appender)
                        {
                            ILayout layout = LogManager.GetLayout((string) log_name);
                            if (null != layout)
                                appender.SetLayout(layout);
                            else
                                throw new Exception("Layout is NULL");
                        }
                        else
                            throw new Exception("Appender is NULL");

                        /* Append Log Event */
                        appender.DoAppend(cur_queue);
                    }

                    if (LogGlobalConfig.force_exit)
                        break;
                }
                catch (Exception)
                {
                    if (LogGlobalConfig.force_exit)
                        break;
                    // A failed round sleeps here and again at the end of the loop; at 100 ms that
                    // is 200 ms in total.
                    System.Threading.Thread.Sleep(LogGlobalConfig.log_record_interval);
                }
                System.Threading.Thread.Sleep(LogGlobalConfig.log_record_interval);
            }
        }
    }
}
