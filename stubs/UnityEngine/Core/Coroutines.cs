// Stand-in for the Unity engine: the coroutine scheduler and the Invoke timers of MonoBehaviours.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        private sealed class InvokeEntry
        {
            internal MonoBehaviour Owner;
            internal string Method;
            internal float Time;
            internal bool Cancelled;
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("StartCoroutine: the routine is null.");
            if (!owner || !owner.m_GameObject.m_ActiveInHierarchy || owner.m_GameObject.m_IsPrefab)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine != null)
                coroutine.m_Done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in s_Running)
            {
                if (ReferenceEquals(c.m_Owner, owner))
                    c.m_Done = true;
            }
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.m_Done)
            {
                c.m_Done = true;
                return;
            }
            var yielded = c.m_Routine.Current;
            c.m_Waiting = yielded;
            c.m_WaitFrame = Time.frameCount;
            var seconds = yielded as WaitForSeconds;
            if (seconds != null)
                c.m_ResumeTime = Time.time + seconds.m_Seconds;
            else if (yielded is IEnumerator && !(yielded is CustomYieldInstruction))
                c.m_Waiting = Start(c.m_Owner, (IEnumerator)yielded);
        }

        /// <summary>
        /// Activity is checked only when a coroutine would resume. So in this stub, a coroutine
        /// keeps running if its game object is deactivated and then reactivated before that check.
        /// Unity stops a game object's coroutines as soon as the object is deactivated.
        /// </summary>
        private static bool Alive(Coroutine c)
        {
            return c.m_Owner && c.m_Owner.m_GameObject.m_ActiveInHierarchy;
        }

        private static bool Ready(Coroutine c)
        {
            var waiting = c.m_Waiting;
            if (waiting is WaitForSeconds)
                return Time.time >= c.m_ResumeTime;
            var custom = waiting as CustomYieldInstruction;
            if (custom != null)
                return !custom.keepWaiting;
            var other = waiting as Coroutine;
            if (other != null)
                return other.m_Done;
            var operation = waiting as AsyncOperation;
            if (operation != null)
                return operation.isDone;
            return true;
        }

        internal static void ResumeAfterUpdate()
        {
            foreach (var c in s_Running.ToArray())
            {
                if (c.m_Done || c.m_Waiting is WaitForEndOfFrame || Time.frameCount <= c.m_WaitFrame)
                    continue;
                if (!Alive(c))
                {
                    c.m_Done = true;
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(c);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    continue;
                }
                if (ready)
                    Step(c);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (var c in s_Running.ToArray())
            {
                if (c.m_Done || !(c.m_Waiting is WaitForEndOfFrame))
                    continue;
                if (Alive(c))
                    Step(c);
                else
                    c.m_Done = true;
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = UnityEngine.Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var e in s_Invokes)
            {
                if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method))
                    e.Cancelled = true;
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => !e.Cancelled && ReferenceEquals(e.Owner, owner) && e.Method == method);
        }

        internal static void RunInvokes()
        {
            float now = UnityEngine.Time.time;
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.Cancelled || e.Time > now)
                    continue;
                if (!e.Owner)
                {
                    e.Cancelled = true;
                    continue;
                }
                e.Cancelled = true;
                var method = Lifecycle.FindMethod(e.Owner.GetType(), e.Method, 0);
                if (method == null)
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                else
                    Lifecycle.Call(e.Owner, method, null);
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        internal static void Clear()
        {
            s_Running.Clear();
            s_Invokes.Clear();
        }
    }
}
