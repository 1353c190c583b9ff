// Stand-in for the Unity engine: UnityEngine.Events.UnityEvent and UnityEvent<T0>.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            this.AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            this.RemoveDelegate(call);
        }

        public void Invoke()
        {
            this.InvokePersistent();
            foreach (Delegate call in this.Snapshot())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            this.AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            this.RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            this.InvokePersistent(arg0);
            foreach (Delegate call in this.Snapshot())
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
