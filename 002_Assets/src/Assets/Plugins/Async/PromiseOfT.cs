/*
 * Holds one value of type T for a promise that completes later, and chains more work onto it. A
 * result goes in through SetResult or TrySetResult, which pass it with no error to the base
 * TryComplete. The field is written only by the StoreResult override. GetResult reads the field
 * back only after the promise is completed, and rethrows a stored error instead of returning. Each
 * ContinueWith overload returns a new promise that is settled by a continuation run when this one
 * completes, so promises can be chained one after another.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Assets.Plugins.Async
{
    public class Promise<T> : Promise
    {
        private T result;

        public Promise()
        {
        }

        public Promise(AsyncCallback callback, object asyncState, object promiseState)
            : base(callback, asyncState, promiseState)
        {
        }

        /// <summary>
        /// Completes the returned promise at once, so GetResult can be called on it straight away.
        /// </summary>
        public static Promise<T> FromResult(T result)
        {
            var promise = new Promise<T>();
            promise.SetResult(result);
            return promise;
        }

        public T GetResult()
        {
            // Reading before completion is an error rather than a default value.
            if (!this.IsCompleted) throw new InvalidOperationException("The promise is not completed yet.");
            // The original stack trace of the error is kept when it is thrown again here.
            if (this.HasErrors) ExceptionDispatchInfo.Capture(this.Error).Throw();
            return this.result;
        }

        public void SetResult(T result)
        {
            // A promise completes once; TrySetResult reports a second completion as false, while
            // this method turns it into an exception.
            if (!this.TrySetResult(result)) this.ThrowAlreadyCompleted();
        }

        public bool TrySetResult(T result)
        {
            return this.TryComplete(null, result);
        }

        public Promise ContinueWith(ActionContinuation<T> continuation)
        {
            if (continuation == null) throw new ArgumentNullException("continuation");

            var next = new Promise();
            this.OnCompleted(p =>
            {
                try
                {
                    // The continuation is given this promise, not the callback's argument. A
                    // failure of this promise reaches next only if the continuation calls
                    // GetResult and lets the error through.
                    continuation(this);
                }
                catch (Exception continuationError)
                {
                    // An error in the continuation fails the next promise instead of escaping the
                    // completion callback.
                    next.TrySetFailed(continuationError);
                    return;
                }
                next.TrySetCompleted();
            });
            return next;
        }

        public Promise<TResult> ContinueWith<TResult>(Func<Promise<T>, TResult> continuation)
        {
            if (continuation == null) throw new ArgumentNullException("continuation");

            var next = new Promise<TResult>();
            this.OnCompleted(p =>
            {
                TResult continuationResult;
                try
                {
                    continuationResult = continuation(this);
                }
                catch (Exception continuationError)
                {
                    next.TrySetFailed(continuationError);
                    return;
                }
                next.TrySetResult(continuationResult);
            });
            return next;
        }

        internal override void StoreResult(object result)
        {
            // A null object gives default(T), e.g. 0 for Promise<int>. Any non-null object must be
            // a T, or the cast throws InvalidCastException.
            this.result = result == null ? default(T) : (T)result;
        }
    }
}
