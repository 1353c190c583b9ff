/*
 * Runs posted callbacks on Unity's main thread. One shared instance is created on first use under
 * a lock. It records the id of the thread that created it as its main thread. A global object kept
 * across scene loads carries a behaviour whose Update calls the static Update every frame; that
 * call drains the queue and then steps CoroutineStepper. Post only queues a callback, while Send
 * runs it inline on the main thread and otherwise blocks until a frame has run it. GetOrCreate or
 * GetGlobalObject must first be called on the main thread, because the creating thread becomes the
 * main thread and Unity objects are made there.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Assets.Plugins.Async
{
    public sealed class UnitySynchronizationContext : SynchronizationContext
    {
        private static readonly object CreateLock = new object();
        private static UnitySynchronizationContext instance;
        private static GameObject globalObject;

        /// <summary>
        /// Callback and state pairs in posting order. Every access locks the queue itself, since
        /// Post may come from any thread.
        /// </summary>
        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> pendingCallbacks;
        private readonly int mainThreadId;

        private UnitySynchronizationContext()
        {
            this.pendingCallbacks = new Queue<KeyValuePair<SendOrPostCallback, object>>();
            this.mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        public static SynchronizationContext GetOrCreate()
        {
            EnsureCreated();
            return instance;
        }

        public static GameObject GetGlobalObject()
        {
            EnsureCreated();
            return globalObject;
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            if (callback == null) throw new ArgumentNullException("callback");

            lock (this.pendingCallbacks)
                this.pendingCallbacks.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (callback == null) throw new ArgumentNullException("callback");

            // On the main thread the callback runs inline, because queuing it and waiting would
            // block the only thread that drains the queue.
            if (Thread.CurrentThread.ManagedThreadId == this.mainThreadId)
            {
                callback(state);
                return;
            }

            // Other threads wait until the main thread has run the callback in its frame loop.
            Exception error = null;
            using (var done = new ManualResetEventSlim(false))
            {
                this.Post(s =>
                {
                    try { callback(s); }
                    catch (Exception callbackError) { error = callbackError; }
                    finally { done.Set(); }
                }, state);
                done.Wait();
            }
            // An error thrown by the callback is carried back and rethrown on the sending thread
            // with its original stack trace.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public override SynchronizationContext CreateCopy()
        {
            // Copies share the one instance and its queue.
            return this;
        }

        internal static void Update()
        {
            var context = instance;
            // Until EnsureCreated has run, the instance is null and only the coroutine step runs.
            if (context != null) context.ExecutePendingCallbacks();
            CoroutineStepper.StepAll();
        }

        private void ExecutePendingCallbacks()
        {
            // Callbacks posted while these run wait for the next frame.
            int count;
            // Taking the count once bounds the loop. For example, if 3 callbacks are queued and
            // they post 2 more, the 3 run now and the 2 run next frame.
            lock (this.pendingCallbacks) count = this.pendingCallbacks.Count;

            for (var i = 0; i < count; i++)
            {
                KeyValuePair<SendOrPostCallback, object> pending;
                // The lock is released before the callback runs, so a callback can Post without
                // deadlocking, and other threads can enqueue meanwhile.
                lock (this.pendingCallbacks) pending = this.pendingCallbacks.Dequeue();

                try
                {
                    pending.Key(pending.Value);
                }
                catch (Exception error)
                {
                    // A failing callback is logged, and the remaining callbacks still run this
                    // frame.
                    Debug.LogException(error);
                }
            }
        }

        private static void EnsureCreated()
        {
            lock (CreateLock)
            {
                if (instance == null) instance = new UnitySynchronizationContext();

                // A destroyed global object compares equal to null and is made again; like
                // coroutines of a destroyed object, the work it was running is dropped.
                if (globalObject == null)
                {
                    // Only an object made earlier is non-null by reference. On first creation
                    // there is no queued work to drop.
                    if (!ReferenceEquals(globalObject, null))
                    {
                        lock (instance.pendingCallbacks) instance.pendingCallbacks.Clear();
                        CoroutineStepper.Clear();
                    }
                    globalObject = new GameObject(typeof(UnitySynchronizationContext).Name);
                    // Kept across scene loads so the per-frame Update does not stop when scenes
                    // change.
                    UnityEngine.Object.DontDestroyOnLoad(globalObject);
                    globalObject.AddComponent<UnitySynchronizationContextBehaviour>();
                }
            }
        }
    }
}
