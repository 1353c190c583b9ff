// Stand-in for the Unity engine: UnityEngine.Object, the base of everything the engine owns, with Unity's null semantics.
using System;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;

        private int m_InstanceID;
        private string m_Name;
        internal bool m_Destroyed;

        /// <summary>
        /// The stored name can still be read and written after the object is destroyed, unlike
        /// Unity, which throws when the name of a destroyed object is accessed.
        /// </summary>
        public string name
        {
            get { return this.GetName(); }
            set { this.SetName(value); }
        }

        internal virtual string GetName()
        {
            return this.m_Name;
        }

        internal virtual void SetName(string value)
        {
            this.m_Name = value;
        }

        public int GetInstanceID()
        {
            if (this.m_InstanceID == 0)
                this.m_InstanceID = Interlocked.Increment(ref s_NextId);
            return this.m_InstanceID;
        }

        internal Object CloneShallow()
        {
            var copy = (Object)this.MemberwiseClone();
            copy.m_InstanceID = 0;
            return copy;
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o == null && other != null)
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return this.GetInstanceID();
        }

        public override string ToString()
        {
            return (this.name ?? string.Empty) + " (" + this.GetType().FullName + ")";
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Instantiate((Object)original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
                Lifecycle.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
                Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject;
            var component = target as Component;
            if (component)
                go = component.gameObject;
            if (!go)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_DontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            var found = Lifecycle.FindObjects(type, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = Lifecycle.FindObjects(typeof(T), false);
            var result = new T[found.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = (T)found[i];
            return result;
        }
    }
}
