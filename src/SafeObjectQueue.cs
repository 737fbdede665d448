/*
 * Declares the contract for a typed queue. Derived classes supply enqueue at the back or the
 * front, dequeue, peek and clear, while the base holds a maximum length, a lock object and a
 * manual-reset event created unsignalled. The socket helper uses one queue for outgoing byte
 * buffers, where retransmissions are pushed to the front, and another for received objects.
 */
using System;

using System.Threading;

namespace EVTAVAN.ARC.Engine
{
	public abstract class SafeObjectQueue<T> : IDisposable
	{
		protected int m_MaxQueueLength = 10000;

        protected object _SyncRoot = new object();
		public object SyncRoot
		{
			get { return _SyncRoot; }
		}

        protected ManualResetEvent _ItemQueuedEvent = new ManualResetEvent(false);
        public ManualResetEvent ItemQueuedEvent
        {
            get { return _ItemQueuedEvent; }
        }

		public SafeObjectQueue()
		{
		}

		public SafeObjectQueue(int maxQueueLength) : this()
		{
			// A zero or negative argument keeps the default limit of 10000.
			if (maxQueueLength > 0) m_MaxQueueLength = maxQueueLength;
		}

		public abstract void Enqueue(T item);
        public abstract void EnqueueTop(T item);
		public abstract T Dequeue();
		public abstract T Peek();

		public abstract T[] PeekAll();

		public abstract int Count
		{ get;	}

		// Clear: clears the queue
		public abstract void Clear();

        /// <summary>
        /// Libera la memoria della risorsa
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ItemQueuedEvent != null) _ItemQueuedEvent.Close();
            }
        }

        /// <summary>
        /// Libera la memoria della risorsa
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
