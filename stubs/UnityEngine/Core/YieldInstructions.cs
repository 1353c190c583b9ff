// Stand-in for the Unity engine: the values a coroutine yields to wait (frames, seconds, conditions, operations).
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            this.m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        internal void Complete()
        {
            this.progress = 1f;
            this.isDone = true;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return this.keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Seconds;
        private float m_Until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            this.m_Seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                // The deadline is set on the first check and never cleared here, so an instance
                // yielded a second time stops waiting at once. Unity's version clears the deadline
                // when the wait ends, so the same instance can be reused.
                if (this.m_Until < 0f)
                    this.m_Until = Time.realtimeSinceStartup + this.m_Seconds;
                return Time.realtimeSinceStartup < this.m_Until;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !this.m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return this.m_Predicate(); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Waiting;
        internal int m_WaitFrame;
        internal float m_ResumeTime;
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }
}
