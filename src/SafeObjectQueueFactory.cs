/*
 * Chooses between a SQL-backed and an in-memory SafeObjectQueue from one flag, so callers get the
 * same queue type either way. The engine ID, queue ID and connection string go only to the SQL
 * queue; the memory queue receives at most the length limit.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    public class SafeObjectQueueFactory
    {
        public const int DefaultMaxQueueLength = 10000;

        /// <summary>
        /// A queue with no database behind it: no engine ID or connection string is given.
        /// </summary>
        static public SafeObjectQueue<T> CreateQueue<T>(bool useDbQueues)
        {
            return CreateQueue<T>(useDbQueues, Guid.Empty, null, null);
        }

        static public SafeObjectQueue<T> CreateQueue<T>(bool useDbQueues, Guid engineID, string queueID, string connectionString)
        {
            if (useDbQueues)
            {
                SafeObjectQueue<T> queue = new SafeObjectSQLQueue<T>(engineID, queueID, connectionString);
                // A SQL-backed queue can start non-empty; setting the event right away lets
                // anything waiting on ItemQueuedEvent see those items without a new enqueue.
                if(queue.Count > 0) 
                    queue.ItemQueuedEvent.Set();
                return queue;
            }
            else
                return new SafeObjectMemoryQueue<T>();
        }

        static public SafeObjectQueue<T> CreateQueue<T>(bool useDbQueues, Guid engineID, string queueID, int maxQueueLength, string connectionString)
        {
            if (useDbQueues)
            {
                SafeObjectQueue<T> queue = new SafeObjectSQLQueue<T>(engineID, queueID, maxQueueLength, connectionString);
                if (queue.Count > 0)
                    queue.ItemQueuedEvent.Set();
                return queue;
            }
            else
                return new SafeObjectMemoryQueue<T>(maxQueueLength);
        }

    }
}
