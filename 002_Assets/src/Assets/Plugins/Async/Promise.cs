/*
 * Implements a promise that completes exactly once, with or without an error. It implements
 * IAsyncResult so callers can poll it, block on its wait handle or hand it to an AsyncCallback.
 * Completion goes through TryComplete, which records the outcome under syncLock, signals the wait
 * handle, and then runs queued continuations and the callback outside the lock. OnCompleted is the
 * internal hook every combinator uses: it queues an action, or runs it at once if the promise is
 * already complete. Dispose drops pending continuations, and a disposed promise can no longer
 * complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Assets.Plugins.Async
{
    public class Promise : IAsyncResult, IDisposable
    {
        private readonly object syncLock = new object();
        private readonly AsyncCallback callback;
        private readonly object asyncState;
        private List<Action<Promise>> continuations;
        private ManualResetEvent waitHandle;
        private Exception error;
        /// <summary>
        /// Volatile so that IsCompleted, HasErrors and Error can be read without the lock; error is
        /// always written before this flag is set.
        /// </summary>
        private volatile bool isCompleted;
        private volatile bool isDisposed;

        public Promise() : this(null, null, null)
        {
        }

        public Promise(AsyncCallback callback, object asyncState, object promiseState)
        {
            this.callback = callback;
            this.asyncState = asyncState;
            this.PromiseState = promiseState;
        }

        public static Promise Fulfilled
        {
            get
            {
                // Each access builds a new, already completed promise.
                var promise = new Promise();
                promise.TrySetCompleted();
                return promise;
            }
        }

        public object PromiseState { get; private set; }
        public object AsyncState { get { return this.asyncState; } }
        public bool CompletedSynchronously { get { return false; } }
        public bool IsCompleted { get { return this.isCompleted; } }
        public bool IsDisposed { get { return this.isDisposed; } }
        public bool HasErrors { get { return this.isCompleted && this.error != null; } }
        public Exception Error { get { return this.isCompleted ? this.error : null; } }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (this.syncLock)
                {
                    if (this.isDisposed) throw new ObjectDisposedException(this.GetType().Name);
                    // A handle made after completion starts signalled, and one made before is set
                    // by TryComplete, so a waiter never misses completion.
                    if (this.waitHandle == null) this.waitHandle = new ManualResetEvent(this.isCompleted);
                    return this.waitHandle;
                }
            }
        }

        public static Promise Delayed(TimeSpan delay)
        {
            var promise = new Promise();
            if (delay <= TimeSpan.Zero)
            {
                promise.TrySetCompleted();
                return promise;
            }

            // Completion is posted to the main thread, so continuations run in the frame loop.
            var context = UnitySynchronizationContext.GetOrCreate();
            // The timer starts disabled and is armed only after it is assigned, so the callback
            // can always reach timer to dispose it.
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                context.Post(state => ((Promise)state).TrySetCompleted(), promise);
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(delay, Timeout.InfiniteTimeSpan);
            return promise;
        }

        public static Promise WhenAll(params Promise[] promises)
        {
            CheckPromises(promises);

            var whenAll = new Promise();
            var remaining = promises.Length;
            if (remaining == 0) whenAll.TrySetCompleted();

            foreach (var promise in promises)
            {
                promise.OnCompleted(_ =>
                {
                    // The last input to complete gathers errors in input order: one error passes
                    // through unchanged, and several become an AggregateException. An input
                    // disposed before completing queues nothing, so the count never reaches zero.
                    if (Interlocked.Decrement(ref remaining) != 0) return;

                    var errors = promises.Where(p => p.HasErrors).Select(p => p.Error).ToArray();
                    if (errors.Length == 0) whenAll.TrySetCompleted();
                    else whenAll.TrySetFailed(errors.Length == 1 ? errors[0] : new AggregateException(errors));
                });
            }
            return whenAll;
        }

        public static Promise WhenAny(params Promise[] promises)
        {
            CheckPromises(promises);
            if (promises.Length == 0) throw new ArgumentException("At least one promise is required.", "promises");

            // The first promise to complete decides the outcome, its fault included.
            var whenAny = new Promise();
            foreach (var promise in promises)
            {
                // Inputs that are already complete run this at once inside the loop. Later
                // completions find whenAny done, and their TrySet calls return false.
                promise.OnCompleted(p =>
                {
                    if (p.HasErrors) whenAny.TrySetFailed(p.Error);
                    else whenAny.TrySetCompleted();
                });
            }
            return whenAny;
        }

        public Promise ContinueWith(Action<Promise> continuation)
        {
            if (continuation == null) throw new ArgumentNullException("continuation");

            var next = new Promise();
            this.OnCompleted(p =>
            {
                try
                {
                    continuation(p);
                }
                catch (Exception continuationError)
                {
                    next.TrySetFailed(continuationError);
                    return;
                }
                // next succeeds even when this promise failed, and fails only if the continuation
                // throws, so the continuation must inspect p itself.
                next.TrySetCompleted();
            });
            return next;
        }

        public Promise IgnoreFault()
        {
            var next = new Promise();
            // next completes successfully once this promise completes, whether or not it failed.
            this.OnCompleted(p => next.TrySetCompleted());
            return next;
        }

        public bool TrySetCompleted()
        {
            return this.TryComplete(null, null);
        }

        public void SetFailed()
        {
            // With no error given, an OperationCanceledException stands for the failure.
            this.SetFailed(new OperationCanceledException("The operation has been failed without a specific error."));
        }

        public void SetFailed(Exception error)
        {
            if (error == null) throw new ArgumentNullException("error");
            // Unlike TrySetFailed, this throws when the promise is already completed or disposed.
            if (!this.TryComplete(error, null)) this.ThrowAlreadyCompleted();
        }

        public bool TrySetFailed(Exception error)
        {
            if (error == null) throw new ArgumentNullException("error");
            return this.TryComplete(error, null);
        }

        public void Dispose()
        {
            lock (this.syncLock)
            {
                if (this.isDisposed) return;
                this.isDisposed = true;
                // Pending continuations are discarded and never run; IsCompleted stays as it was.
                this.continuations = null;
                if (this.waitHandle != null) this.waitHandle.Close();
                this.waitHandle = null;
            }
        }

        internal void OnCompleted(Action<Promise> action)
        {
            lock (this.syncLock)
            {
                if (!this.isCompleted)
                {
                    // Once disposed, an incomplete promise silently drops new actions.
                    if (this.isDisposed) return;
                    if (this.continuations == null) this.continuations = new List<Action<Promise>>();
                    this.continuations.Add(action);
                    return;
                }
            }
            // An already completed promise runs the action at once on the caller's thread, outside
            // the lock.
            action(this);
        }

        internal bool TryComplete(Exception error, object result)
        {
            List<Action<Promise>> completedContinuations;
            lock (this.syncLock)
            {
                // Returns false once the promise is completed or disposed, which makes every
                // TrySet call after the first a no-op.
                if (this.isCompleted || this.isDisposed) return false;

                this.error = error;
                // The result is stored before isCompleted is set, so a reader that sees completion
                // also sees the outcome.
                this.StoreResult(result);
                this.isCompleted = true;
                completedContinuations = this.continuations;
                // Taking and clearing the list under the lock ensures each continuation runs only
                // once.
                this.continuations = null;
                if (this.waitHandle != null) this.waitHandle.Set();
            }

            // Continuations run on the completing thread, outside the lock.
            if (completedContinuations != null)
            {
                // A continuation that throws stops the remaining continuations and the callback,
                // and the exception propagates to whoever completed the promise.
                foreach (var continuation in completedContinuations)
                    continuation(this);
            }
            if (this.callback != null) this.callback(this);
            return true;
        }

        /// <summary>
        /// A hook for derived types to keep a result; it runs under the lock before completion is
        /// published.
        /// </summary>
        internal virtual void StoreResult(object result)
        {
        }

        internal void ThrowAlreadyCompleted()
        {
            if (this.isDisposed) throw new ObjectDisposedException(this.GetType().Name);
            throw new InvalidOperationException("The promise is already completed.");
        }

        private static void CheckPromises(Promise[] promises)
        {
            if (promises == null) throw new ArgumentNullException("promises");
            // A null entry is rejected up front because the combinators register a continuation on
            // every entry.
            if (promises.Any(p => p == null)) throw new ArgumentException("Promises can't contain null.", "promises");
        }
    }
}
