/*
 * Turns an iterator into a typed promise whose constructor hands it to CoroutineStepper. The first
 * yielded value that is neither null nor awaitable becomes the result, and so does the end of the
 * iterator.
 */
using System;
using System.Collections;

namespace Assets.Plugins.Async
{
    public class Coroutine<T> : Promise<T>
    {
        public Coroutine(IEnumerable coroutine)
            : this(coroutine, null, null, null)
        {
        }

        public Coroutine(IEnumerable coroutine, AsyncCallback callback, object asyncState, object promiseState)
            : base(callback, asyncState, promiseState)
        {
            if (coroutine == null) throw new ArgumentNullException("coroutine");

            CoroutineStepper.Start(this, coroutine, this.SetCoroutineResult);
        }

        private void SetCoroutineResult(object value)
        {
            // Ending without a value gives default(T). A value of another type fails the promise
            // with InvalidCastException instead.
            if (value == null || value is T)
                this.TrySetResult(value == null ? default(T) : (T)value);
            else
                this.TrySetFailed(new InvalidCastException(string.Format("Coroutine yielded a '{0}' value while '{1}' is expected.", value.GetType(), typeof(T))));
        }
    }
}
