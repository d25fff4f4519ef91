/*
 * Wraps a Queue<T> so that every operation runs under one private lock, letting several threads
 * use it without interleaving inside a call. Each call is atomic on its own, but a Count check
 * followed by Dequeue is not, so another thread can empty the queue in between. Peek and Dequeue
 * on an empty queue throw InvalidOperationException, as Queue<T> does.
 */
using System;
using System.Collections.Generic;

namespace util
{
    class ConcurrentQueue<T>
    {
        private Queue<T> queue;

        public ConcurrentQueue()
        {
            this.queue = new Queue<T>();
        }

        private readonly object syncLock = new object();

        public int Count
        {
            get
            {
                lock (this.syncLock)
                {
                    return this.queue.Count;
                }
            }
        }

        public T Peek()
        {
            lock (this.syncLock)
            {
                return this.queue.Peek();
            }
        }

        public void Enqueue(T obj)
        {
            lock (this.syncLock)
            {
                this.queue.Enqueue(obj);
            }
        }

        public T Dequeue()
        {
            lock (this.syncLock)
            {
                return this.queue.Dequeue();
            }
        }

        public void Clear()
        {
            lock (this.syncLock)
            {
                this.queue.Clear();
            }
        }

        /// <summary>
        /// Snapshot taken under the lock in front-to-back order; an empty queue yields a new
        /// zero-length array.
        /// </summary>
        public T[] CopyToArray()
        {
            lock (this.syncLock)
            {
                if (this.queue.Count == 0)
                {
                    return new T[0];
                }

                var copy = new T[this.queue.Count];
                this.queue.CopyTo(copy, 0);

                return copy;
            }
        }

        /// <summary>
        /// Null input gives an empty queue; values go in in enumeration order, so the first one
        /// comes out first.
        /// </summary>
        public static ConcurrentQueue<T> InitFromArray(IEnumerable<T> initValues)
        {
            var newQueue = new ConcurrentQueue<T>();

            if (initValues == null)
            {
                return newQueue;
            }

            foreach (var value in initValues)
            {
                newQueue.Enqueue(value);
            }

            return newQueue;
        }
    }
}
