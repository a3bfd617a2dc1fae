/*
 * Keeps a first-in-first-out queue of pending log events for each logger name, shared by all
 * threads through one static instance. Loggers Push on their own threads while LogDaemon Pops
 * batches on its thread. Both create a name's queue on first use under the table's lock, then lock
 * that queue for the enqueue or dequeue itself.
 */
using System;
using System.Collections;

namespace IBM.SystemUpdate.SUAP.Log
{
    class LogEventBuffer
    {
        private static LogEventBuffer instance = new LogEventBuffer();
        private Hashtable log_event_buffer = new Hashtable();
        private Object lock_object = new Object();

        private LogEventBuffer()
        {
        }

        /// <summary>
        /// The instance is made with the class, so every thread gets the same buffer.
        /// </summary>
        public static LogEventBuffer GetInstance()
        {
            if (instance == null)
            {
                instance = new LogEventBuffer();
            }
            return instance;
        }

        /// <summary>
        /// Moves the oldest events, up to max_count, into a new queue. For example, with 100 queued
        /// and max_count 80 it returns 80 and leaves 20. A zero or negative max_count returns an
        /// empty queue, and an unknown logger gets an empty queue created for it.
        /// </summary>
        public Queue Pop(string logger, int max_count)
        {
            Queue e_queue = null;
            Queue ret_e_queue;
            int element_count;

            lock (log_event_buffer.SyncRoot)
            {
                if (log_event_buffer.ContainsKey(logger) == false)
                {
                    log_event_buffer.Add(logger, new Queue());
                }
            }

            e_queue = (Queue)log_event_buffer[logger];

            lock (e_queue.SyncRoot)
            {
                ret_e_queue = new Queue();
                int count = max_count > e_queue.Count ? e_queue.Count : max_count;

                for (element_count = 0; element_count < count; ++element_count)
                {
                    ret_e_queue.Enqueue(e_queue.Dequeue());
                }

                return ret_e_queue;
            }
        }

        /// <summary>
        /// Adds at the tail, so events from one logger keep their call order when popped.
        /// </summary>
        public void Push(LogEvent log, string logger)
        {
            Queue e_queue;

            lock (log_event_buffer.SyncRoot)
            {
                if (log_event_buffer.ContainsKey(logger) == false)
                {
                    log_event_buffer.Add(logger, new Queue());
                }
            }

            e_queue = (Queue)log_event_buffer[logger];

            lock (e_queue.SyncRoot)
            {
                e_queue.Enqueue(log);
            }
        }
    }
}
