// Stand-in for the Unity engine: UnityEngine.Events.UnityEventBase: the persistent calls a prefab keeps (copied with
// it, their targets pointed at the copy) and the runtime listener list of a UnityEvent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> listeners = new List<Delegate>();
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void RemoveAllListeners()
        {
            this.listeners.Clear();
        }

        internal void AddPersistentListener(Object target, string methodName, string argument)
        {
            this.m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Argument = argument });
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

        // An event runs its persistent calls before its listeners.
        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in this.m_PersistentCalls.ToArray())
            {
                if (!call.m_Target)
                    continue;
                var method = call.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .First(m => m.Name == call.m_MethodName && m.GetParameters().Length == (call.m_Argument != null ? 1 : args.Length));
                var parameters = method.GetParameters();
                var type = parameters.Length > 0 ? parameters[0].ParameterType : null;
                try
                {
                    method.Invoke(call.m_Target, call.m_Argument == null ? args
                        : new[] { type.IsEnum ? Enum.Parse(type, call.m_Argument) : Convert.ChangeType(call.m_Argument, type, CultureInfo.InvariantCulture) });
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        [Serializable]
        private sealed class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
            public string m_Argument;
        }
    }
}
