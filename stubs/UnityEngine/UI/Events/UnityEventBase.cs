// Stand-in for the Unity engine: UnityEngine.Events.UnityEventBase, the runtime listener list of a UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            this.listeners.Clear();
        }

        protected void AddDelegate(Delegate call)
        {
            if (call != null)
                this.listeners.Add(call);
        }

        protected void RemoveDelegate(Delegate call)
        {
            this.listeners.RemoveAll(l => l.Equals(call));
        }

        // Listeners added or removed while the event runs take effect from the next Invoke.
        protected Delegate[] Snapshot()
        {
            return this.listeners.ToArray();
        }
    }
}
