/*
 * An in-memory, bounded queue built on a linked list, with each operation taking the base class's
 * _SyncRoot lock. Enqueue evicts the oldest items to stay within m_MaxQueueLength, EnqueueTop
 * drops the new item when the queue is full, and both signal _ItemQueuedEvent when they store an
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVTAVAN.ARC.Engine
{
    public class SafeObjectMemoryQueue<T> : SafeObjectQueue<T>
    {
        /// <summary>
        /// Front of the list is the head of the queue, where items are dequeued.
        /// </summary>
        private LinkedList<T> _Queue = new LinkedList<T>();

        public SafeObjectMemoryQueue()
        {
        }

        public SafeObjectMemoryQueue(int maxQueueLength)
            : base(maxQueueLength)
        {
        }

        public override int Count
        {
            get { return this._Queue.Count; }
        }


        public override void Enqueue(T item)
        {
            lock (this._SyncRoot)
            {
                // Drops the oldest items until there is room. Example: with a limit of 3 and the
                // queue a, b, c, enqueuing d removes a, giving b, c, d.
                while (this._Queue.Count >= this.m_MaxQueueLength)
                {
                    this._Queue.RemoveFirst();
                }
                this._Queue.AddLast(item);

                this._ItemQueuedEvent.Set();
            }
        }

        /// <summary>
        /// Puts the item at the head, but only when there is room: when the queue is full the item
        /// is discarded and no signal is raised.
        /// </summary>
        public override void EnqueueTop(T item)
        {
            lock (this._SyncRoot)
            {
                if (this._Queue.Count < this.m_MaxQueueLength)
                {
                    this._Queue.AddFirst(item);

                    this._ItemQueuedEvent.Set();
                }
            }
        }


        /// <summary>
        /// The queue must not be empty: First would then be null and reading Value would throw.
        /// </summary>
        public override T Dequeue()
        {
            T item = default(T);

            lock (this._SyncRoot)
            {
                item = this._Queue.First.Value;

                this._Queue.RemoveFirst();
            }
            return item;
        }


        public override T Peek()
        {
            T item = default(T);

            lock (this._SyncRoot)
            {
                item = this._Queue.First.Value;
            }

            return item;
        }


        /// <summary>
        /// Returns a snapshot array copied under the lock, in head-to-tail order, or null when the
        /// queue is empty.
        /// </summary>
        public override T[] PeekAll()
        {
            T[] items = null;

            lock (this._SyncRoot)
            {
                if (this._Queue.Count > 0)
                {
                    items = new T[this._Queue.Count];
                    int i = 0;
                    foreach (T item in this._Queue)
                    {
                        items[i++] = item;
                    }
                }
            }
            return items;
        }


        public override void Clear()
        {
            lock (this._SyncRoot)
            {
                this._Queue.Clear();
            }
        }
    }
}
