using System;
using System.Collections;

namespace Assets.Plugins.Async
{
    public class Coroutine : Promise
    {
        public Coroutine(IEnumerable coroutine)
            : this(coroutine, null, null, null)
        {
        }

        public Coroutine(IEnumerable coroutine, AsyncCallback callback, object asyncState, object promiseState)
            : base(callback, asyncState, promiseState)
        {
            if (coroutine == null) throw new ArgumentNullException("coroutine");

            // A yielded value ends the coroutine; without a result type the value is dropped.
            CoroutineStepper.Start(this, coroutine, value => this.TrySetCompleted());
        }
    }
}
