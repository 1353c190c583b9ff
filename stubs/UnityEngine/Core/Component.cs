// Stand-in for the Unity engine: UnityEngine.Component, anything attached to a GameObject.
using System;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return this.m_GameObject; }
        }

        public Transform transform
        {
            get { return this.m_GameObject == null ? null : this.m_GameObject.m_Transform; }
        }

        public string tag
        {
            get { return this.m_GameObject.tag; }
            set { this.m_GameObject.tag = value; }
        }

        internal override string GetName()
        {
            return this.m_GameObject == null ? null : this.m_GameObject.name;
        }

        internal override void SetName(string value)
        {
            if (this.m_GameObject != null)
                this.m_GameObject.name = value;
        }

        public bool CompareTag(string tag)
        {
            return this.m_GameObject.CompareTag(tag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetComponent<T>()
        {
            // Called from outside this assembly on a blank placeholder, this lookup can add the
            // component it asks for, while Unity's GetComponent only returns a component already
            // attached and gives null otherwise.
            var c = this.m_GameObject.FindComponent(typeof(T), Assembly.GetCallingAssembly() != typeof(Component).Assembly);
            return c == null ? default(T) : (T)(object)c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Component GetComponent(Type type)
        {
            return this.m_GameObject.FindComponent(type, Assembly.GetCallingAssembly() != typeof(Component).Assembly);
        }

        public T[] GetComponents<T>()
        {
            return this.m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return this.m_GameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return this.m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.m_GameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return this.m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return this.m_GameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            this.m_GameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            this.m_GameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            this.m_GameObject.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            this.m_GameObject.BroadcastMessage(methodName, parameter, options);
        }
    }
}
