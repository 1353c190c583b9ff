/*
 * Thread-safe queue whose single consumer can wait for the next item through a promise. All state
 * is guarded by a lock on the inner queue, and at most one pending DequeueAsync promise is kept in
 * dequeuePromise. Enqueue, TryEnqueue, DequeueAsync and Close each try to complete that promise
 * with an item or with the close error. After Close, Enqueue and Clear throw, TryEnqueue and
 * TryDequeue return false, and a pending promise fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Plugins.Async;

namespace Assets.Scripts.Game.Net {
    public sealed class AsyncQueue<T> {
        private readonly Queue<T> queue;
        /// <summary>
        /// Slot for the one waiting consumer; it is cleared once fulfilled or failed so that a new
        /// DequeueAsync can register.
        /// </summary>
        private Promise<T> dequeuePromise;
        private Exception closeError;

        public AsyncQueue() {
            queue = new Queue<T>();
        }

        public bool IsEmpty {
            get {
                lock (queue) {
                    return queue.Count == 0;
                }
            }
        }

        public void Enqueue(T item) {
            if (item == null) throw new ArgumentNullException("item");

            lock (queue) {
                ThrowIfClosed();
                queue.Enqueue(item);
                TryFulfillDequeuePromise();
            }
        }

        public Promise<T> DequeueAsync() {
            var promise = new Promise<T>();

            // The atomic swap claims the slot outside the lock; a second call while one is still
            // pending throws.
            if (Interlocked.CompareExchange(ref dequeuePromise, promise, null) != null) {
                throw new InvalidOperationException("Only one pending DequeueAsync operation is allowed on async queue.");
            }

            // Completes the promise at once if an item is already queued or the queue is closed.
            lock (queue) {
                TryFulfillDequeuePromise();
            }

            return promise;
        }

        public bool TryDequeue(out T item) {
            item = default(T);

            lock (queue) {
                if (closeError != null) return false;
                if (queue.Count == 0) return false;

                item = queue.Dequeue();
                return true;
            }
        }

        public bool TryEnqueue(T item) {
            if (item == null) throw new ArgumentNullException("item");

            lock (queue) {
                if (closeError != null) return false;
                queue.Enqueue(item);
                TryFulfillDequeuePromise();
                return true;
            }
        }

        public void Close(Exception closeError = null) {
            if (closeError == null) closeError = new InvalidOperationException("Queue is closed and can't enqueue or dequeue items.");

            lock (queue) {
                this.closeError = closeError;
                // Closing discards any remaining items, so only the pending promise learns of the
                // close.
                queue.Clear();
                TryFulfillDequeuePromise();
            }
        }

        public void Clear() {
            lock (queue) {
                ThrowIfClosed();
                queue.Clear();
            }
        }

        private void ThrowIfClosed() {
            var closeError = this.closeError;
            if (closeError != null) throw closeError;
        }

        /// <summary>
        /// Always runs under the queue lock, and a close error takes priority over queued items.
        /// The swap before Dequeue makes sure only the caller that clears the slot takes an item,
        /// so no item is removed for a promise that another path already completed.
        /// </summary>
        private void TryFulfillDequeuePromise() {
            var promise = dequeuePromise;
            if (promise == null || promise.IsCompleted) return;

            if (closeError != null) {
                promise.TrySetFailed(closeError);
                Interlocked.CompareExchange(ref dequeuePromise, null, promise);
                return;
            }

            if (queue.Count == 0) return;
            if (Interlocked.CompareExchange(ref dequeuePromise, null, promise) != promise) return;

            var item = queue.Dequeue();
            promise.SetResult(item);
        }

        public override string ToString() {
            lock (queue) {
                return queue.ToString();
            }
        }
    }
}
