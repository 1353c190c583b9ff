/*
 * Advances promise-backed iterators one step per call to StepAll, keeping every live stepper in a
 * shared static list. On each step a stepper either waits for an awaited IAsyncResult or
 * AsyncOperation, resumes the iterator, or finishes it. It hands the outcome to the owning promise
 * through setResult or TrySetFailed. A stepper leaves the list once it stops, and Stop disposes
 * the iterator at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Plugins.Async
{
    internal sealed class CoroutineStepper
    {
        /// <summary>
        /// Shared by all steppers; every read and write locks the list itself.
        /// </summary>
        private static readonly List<CoroutineStepper> Running = new List<CoroutineStepper>();

        private readonly Promise owner;
        private readonly IEnumerator enumerator;
        private readonly Action<object> setResult;
        private object awaited;
        private bool isStopped;

        private CoroutineStepper(Promise owner, IEnumerator enumerator, Action<object> setResult)
        {
            this.owner = owner;
            this.enumerator = enumerator;
            this.setResult = setResult;
        }

        public static void Start(Promise owner, IEnumerable coroutine, Action<object> setResult)
        {
            var stepper = new CoroutineStepper(owner, coroutine.GetEnumerator(), setResult);
            // Every step, the first included, runs in the frame loop, so a constructor that starts a
            // coroutine finishes setting up its object before the coroutine sees it.
            UnitySynchronizationContext.GetOrCreate();
            lock (Running) Running.Add(stepper);
        }

        public static void StepAll()
        {
            CoroutineStepper[] steppers;
            // StepAll works on a snapshot, so a stepper started during a step joins on the next
            // call, and removals don't disturb the loop.
            lock (Running) steppers = Running.ToArray();

            foreach (var stepper in steppers)
            {
                var isRunning = false;
                try
                {
                    isRunning = stepper.Step();
                }
                catch (Exception error)
                {
                    // An exception escaping Step, such as one thrown by setResult, is logged and
                    // the stepper is dropped.
                    Debug.LogException(error);
                }
                if (!isRunning)
                {
                    lock (Running) Running.Remove(stepper);
                }
            }
        }

        public static void Clear()
        {
            // Drops every stepper without stopping it: iterators are not disposed, and their
            // promises keep their current state.
            lock (Running) Running.Clear();
        }

        private bool Step()
        {
            // A coroutine completed or failed from outside stops here.
            if (this.owner.IsCompleted || this.owner.IsDisposed)
            {
                this.Stop();
                return false;
            }

            if (this.awaited != null)
            {
                if (!IsDone(this.awaited)) return true;
                this.awaited = null;
            }

            object current;
            try
            {
                if (!this.enumerator.MoveNext())
                {
                    // Stop runs first, so the iterator's finally blocks finish, and any Dispose
                    // failure reaches the promise, before the result is set.
                    this.Stop();
                    this.setResult(null);
                    return false;
                }
                current = this.enumerator.Current;
            }
            catch (Exception error)
            {
                this.Stop();
                this.owner.TrySetFailed(error);
                return false;
            }

            // A null yield just waits for the next StepAll.
            if (current == null) return true;

            // A yielded promise is awaited whatever its outcome; the coroutine reads HasErrors
            // or GetResult itself.
            if (current is IAsyncResult || current is AsyncOperation)
            {
                this.awaited = current;
                return true;
            }

            // Any other value is the result and ends the coroutine.
            this.Stop();
            // Unity yield instructions other than AsyncOperation, such as WaitForSeconds, land
            // here and become the result rather than a wait.
            this.setResult(current);
            return false;
        }

        private void Stop()
        {
            // The flag makes a second Stop a no-op, so the iterator is disposed at most once.
            if (this.isStopped) return;
            this.isStopped = true;
            this.awaited = null;

            var disposable = this.enumerator as IDisposable;
            if (disposable == null) return;
            try
            {
                disposable.Dispose();
            }
            catch (Exception error)
            {
                this.owner.TrySetFailed(error);
            }
        }

        private static bool IsDone(object awaited)
        {
            var asyncResult = awaited as IAsyncResult;
            if (asyncResult != null) return asyncResult.IsCompleted;
            // The cast holds because only IAsyncResult or AsyncOperation values are ever stored in
            // awaited.
            return ((AsyncOperation)awaited).isDone;
        }
    }
}
