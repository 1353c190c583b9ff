// Stand-in for the Unity engine: UnityEngine.GameObject, a named holder of components in the transform hierarchy.
using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_ActiveInHierarchy;
        internal bool m_IsPrefab;
        internal bool m_IsBlank;
        internal bool m_DontDestroyOnLoad;

        /// <summary>
        /// Any string is accepted as a tag and any int as a layer in this stub, while Unity throws
        /// when the tag is not defined and reports an error for a layer outside 0 to 31.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
            Lifecycle.AddToScene(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
                this.AddComponent(type);
        }

        internal GameObject(string name, bool rectTransform, bool prefab)
        {
            this.name = name;
            this.m_IsPrefab = prefab;
            this.m_Transform = rectTransform ? new RectTransform() : new Transform();
            this.m_Transform.m_GameObject = this;
            this.m_Components.Add(this.m_Transform);
        }

        public Transform transform
        {
            get { return this.m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return this.m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return this.m_ActiveInHierarchy; }
        }

        /// <summary>
        /// A plain string comparison here; Unity reports an error when the tag compared against is
        /// not defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            if (this.m_ActiveSelf == value)
                return;
            this.m_ActiveSelf = value;
            Lifecycle.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)this.AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return Lifecycle.AddComponent(this, type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetComponent<T>()
        {
            var c = this.FindComponent(typeof(T), Assembly.GetCallingAssembly() != typeof(GameObject).Assembly);
            return c == null ? default(T) : (T)(object)c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Component GetComponent(Type type)
        {
            return this.FindComponent(type, Assembly.GetCallingAssembly() != typeof(GameObject).Assembly);
        }

        internal Component FindComponent(Type type, bool askedByGame)
        {
            foreach (var c in this.m_Components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            // A blank placeholder stands for art that is not there: it carries whatever component the game's code
            // expects of it.
            if (askedByGame && this.m_IsBlank && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component)
                && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && !typeof(Transform).IsAssignableFrom(type))
                return Resources.AddBlankComponent(this, type);
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            Collect(this, typeof(T), false, true, result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return this.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, typeof(T), true, includeInactive, result);
            return result.Count > 0 ? result[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, typeof(T), true, includeInactive, result);
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = this.m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.m_ActiveInHierarchy)
                    continue;
                var c = t.m_GameObject.GetComponent(typeof(T));
                if (c != null)
                    return (T)(object)c;
            }
            return default(T);
        }

        private static void Collect<T>(GameObject go, Type type, bool recurse, bool includeInactive, List<T> result)
        {
            if (recurse && !includeInactive && !go.m_ActiveInHierarchy)
                return;
            foreach (var c in go.m_Components)
            {
                if (type.IsInstanceOfType(c))
                    result.Add((T)(object)c);
            }
            if (!recurse)
                return;
            foreach (var child in go.m_Transform.m_Children)
                Collect(child.m_GameObject, type, true, includeInactive, result);
        }

        public void SendMessage(string methodName)
        {
            this.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            this.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Lifecycle.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var go in this.m_Transform.Descendants(true))
                received |= Lifecycle.SendMessage(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name == null)
                return null;
            var path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in Lifecycle.SceneObjects())
            {
                if (!go.m_ActiveInHierarchy)
                    continue;
                if (slash < 0)
                {
                    if (go.name == path && (path.Length == name.Length || go.m_Transform.m_Parent == null))
                        return go;
                }
                else if (go.m_Transform.m_Parent == null && go.name == first)
                {
                    var t = go.m_Transform.Find(path.Substring(slash + 1));
                    if (t != null && t.m_GameObject.m_ActiveInHierarchy)
                        return t.m_GameObject;
                }
            }
            return null;
        }
    }
}
