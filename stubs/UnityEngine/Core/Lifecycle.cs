// Stand-in for the Unity engine: the scene's object lists and the script messages (Awake, OnEnable, Start, Update...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class Messages
        {
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
            internal MethodInfo OnApplicationPause, OnApplicationFocus, OnApplicationQuit;
        }

        /// <summary>
        /// Every object lives in this one list, so there is only ever a single scene, whereas Unity
        /// can have several scenes loaded at once.
        /// </summary>
        private static readonly List<GameObject> s_Scene = new List<GameObject>();
        private static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();

        internal static void AddToScene(GameObject go)
        {
            s_Scene.Add(go);
            RefreshActive(go);
        }

        internal static void MakeLive(GameObject root)
        {
            foreach (var go in root.m_Transform.Descendants(true))
            {
                go.m_IsPrefab = false;
                go.m_ActiveInHierarchy = false;
                s_Scene.Add(go);
                foreach (var c in go.m_Components)
                {
                    var b = c as Behaviour;
                    if (b != null)
                        s_Behaviours.Add(b);
                }
            }
            RefreshActive(root);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < s_Scene.Count; i++)
            {
                if (!s_Scene[i].m_Destroyed)
                    yield return s_Scene[i];
            }
        }

        internal static int RootIndex(GameObject go)
        {
            int index = 0;
            foreach (var other in SceneObjects())
            {
                if (ReferenceEquals(other, go))
                    return index;
                if (other.m_Transform.m_Parent == null)
                    index++;
            }
            return 0;
        }

        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            var result = new List<Object>();
            foreach (var go in SceneObjects())
            {
                if (!go.m_ActiveInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    result.Add(go);
                foreach (var c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c))
                        result.Add(c);
                }
                if (firstOnly && result.Count > 0)
                    break;
            }
            return result;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a concrete Component type.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform))
                    ConvertToRectTransform(go);
                return go.m_Transform;
            }
            foreach (Type declaring in DisallowMultipleTypes(type))
            {
                if (go.GetComponent(declaring) != null)
                {
                    Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added.");
                    return null;
                }
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && go.GetComponent(required) == null)
                        AddComponent(go, required);
                }
            }
            var component = (Component)CreateInstance(type);
            component.m_GameObject = go;
            go.m_Components.Add(component);
            var behaviour = component as Behaviour;
            if (behaviour != null && !go.m_IsPrefab)
            {
                s_Behaviours.Add(behaviour);
                if (go.m_ActiveInHierarchy)
                    Activate(behaviour);
            }
            return component;
        }

        private static IEnumerable<Type> DisallowMultipleTypes(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (t.IsDefined(typeof(DisallowMultipleComponent), false))
                    yield return t;
            }
        }

        internal static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                var instance = RuntimeHelpers.GetUninitializedObject(type);
                var behaviour = instance as Behaviour;
                if (behaviour != null)
                    behaviour.m_Enabled = true;
                return instance;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        internal static void ConvertToRectTransform(GameObject go)
        {
            var old = go.m_Transform;
            if (old is RectTransform)
                return;
            var rect = new RectTransform();
            rect.m_GameObject = go;
            rect.m_LocalRotation = old.m_LocalRotation;
            rect.m_LocalScale = old.m_LocalScale;
            rect.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rect;
            foreach (var child in old.m_Children)
            {
                child.m_Parent = rect;
                rect.m_Children.Add(child);
            }
            old.m_Children.Clear();
            go.m_Components[go.m_Components.IndexOf(old)] = rect;
            go.m_Transform = rect;
            rect.SetLocalPosition(old.m_LocalPosition);
            old.m_Destroyed = true;
        }

        internal static void RefreshActive(GameObject go)
        {
            var parent = go.m_Transform.m_Parent;
            bool now = go.m_ActiveSelf && !go.m_Destroyed && (parent == null || parent.m_GameObject.m_ActiveInHierarchy);
            if (now == go.m_ActiveInHierarchy)
                return;
            go.m_ActiveInHierarchy = now;
            if (!go.m_IsPrefab)
            {
                foreach (var c in go.m_Components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b == null || b.m_Destroyed)
                        continue;
                    if (now)
                        Activate(b);
                    else
                        Deactivate(b);
                    if (go.m_ActiveInHierarchy != now)
                        return;
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                RefreshActive(child.m_GameObject);
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            var go = b.m_GameObject;
            if (go == null || go.m_IsPrefab || !go.m_ActiveInHierarchy || b.m_Destroyed)
                return;
            if (b.m_Enabled)
                Activate(b);
            else if (b.m_EnableNotified)
            {
                b.m_EnableNotified = false;
                Call(b, Get(b).OnDisable, null);
            }
        }

        private static void Activate(Behaviour b)
        {
            var messages = Get(b);
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, messages.Awake, null);
                if (b.m_Destroyed || !b.m_GameObject.m_ActiveInHierarchy)
                    return;
            }
            if (b.m_Enabled && !b.m_EnableNotified)
            {
                b.m_EnableNotified = true;
                Call(b, messages.OnEnable, null);
            }
        }

        private static void Deactivate(Behaviour b)
        {
            if (b.m_EnableNotified)
            {
                b.m_EnableNotified = false;
                Call(b, Get(b).OnDisable, null);
            }
            var mb = b as MonoBehaviour;
            if (mb != null)
                Coroutines.StopAll(mb);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void ProcessPendingDestroys()
        {
            var due = new List<Object>();
            float now = Time.time;
            s_PendingDestroy.RemoveAll(p =>
            {
                if (p.Value > now)
                    return false;
                due.Add(p.Key);
                return true;
            });
            foreach (var obj in due)
            {
                if (obj)
                    DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the game object instead.");
                return;
            }
            var component = obj as Component;
            if (component != null)
            {
                var b = component as Behaviour;
                if (b != null && !component.m_GameObject.m_IsPrefab)
                {
                    if (b.m_EnableNotified)
                    {
                        b.m_EnableNotified = false;
                        Call(b, Get(b).OnDisable, null);
                    }
                    if (b.m_Awoken)
                        Call(b, Get(b).OnDestroy, null);
                }
                component.m_GameObject.m_Components.Remove(component);
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject root)
        {
            if (root.m_Destroyed)
                return;
            var all = new List<GameObject>(root.m_Transform.Descendants(true));
            if (!root.m_IsPrefab)
            {
                foreach (var go in all)
                {
                    foreach (var c in go.m_Components.ToArray())
                    {
                        var b = c as Behaviour;
                        if (b != null && b.m_EnableNotified)
                        {
                            b.m_EnableNotified = false;
                            Call(b, Get(b).OnDisable, null);
                        }
                    }
                }
                foreach (var go in all)
                {
                    foreach (var c in go.m_Components.ToArray())
                    {
                        var b = c as Behaviour;
                        if (b != null && b.m_Awoken && !b.m_Destroyed)
                            Call(b, Get(b).OnDestroy, null);
                    }
                }
            }
            var parent = root.m_Transform.m_Parent;
            if (parent != null)
                parent.m_Children.Remove(root.m_Transform);
            foreach (var go in all)
            {
                go.m_Destroyed = true;
                go.m_ActiveInHierarchy = false;
                foreach (var c in go.m_Components)
                    c.m_Destroyed = true;
            }
        }

        internal static void DestroyScene(bool keepDontDestroyOnLoad)
        {
            foreach (var go in new List<GameObject>(SceneObjects()))
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !(keepDontDestroyOnLoad && go.m_DontDestroyOnLoad))
                    DestroyGameObject(go);
            }
            Compact();
        }

        internal static void Compact()
        {
            s_Scene.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        internal static void Clear()
        {
            // Objects made while the scene was being destroyed (from OnDestroy) go with it.
            foreach (var go in s_Scene) go.m_Destroyed = true;
            foreach (var b in s_Behaviours) b.m_Destroyed = true;
            s_Scene.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
        }

        internal static void RunStarts()
        {
            foreach (var b in s_Behaviours.ToArray())
            {
                if (b.m_Started || !b.m_Awoken || b.m_Destroyed || !b.isActiveAndEnabled)
                    continue;
                b.m_Started = true;
                var routine = Call(b, Get(b).Start, null) as IEnumerator;
                var mb = b as MonoBehaviour;
                if (routine != null && mb != null)
                    Coroutines.Start(mb, routine);
            }
        }

        /// <summary>
        /// Behaviours run in the order they were registered, which is a fixed order, while Unity
        /// leaves the order between scripts undefined unless it is set in Unity's script execution
        /// order settings.
        /// </summary>
        internal static void RunUpdates(bool late)
        {
            foreach (var b in s_Behaviours.ToArray())
            {
                if (!b.m_Started || b.m_Destroyed || !b.isActiveAndEnabled)
                    continue;
                var messages = Get(b);
                Call(b, late ? messages.LateUpdate : messages.Update, null);
            }
        }

        internal static void Broadcast(string message, object argument)
        {
            foreach (var b in s_Behaviours.ToArray())
            {
                if (!b.m_Awoken || b.m_Destroyed || !b.m_GameObject.m_ActiveInHierarchy)
                    continue;
                var messages = Get(b);
                var method = message == "OnApplicationQuit" ? messages.OnApplicationQuit
                    : message == "OnApplicationPause" ? messages.OnApplicationPause : messages.OnApplicationFocus;
                Call(b, method, argument == null ? null : new[] { argument });
            }
        }

        internal static bool SendMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is Behaviour) || c.m_Destroyed)
                    continue;
                MethodInfo method = null;
                if (value != null)
                    method = FindMethod(c.GetType(), methodName, 1, value.GetType());
                if (method == null)
                    method = FindMethod(c.GetType(), methodName, 0);
                if (method == null && value == null)
                    method = FindMethod(c.GetType(), methodName, 1);
                if (method == null)
                    continue;
                received = true;
                Call(c, method, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            return received;
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount, Type argumentType = null)
        {
            for (var t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    var parameters = m.GetParameters();
                    if (parameters.Length != parameterCount)
                        continue;
                    if (parameterCount == 1 && argumentType != null && !parameters[0].ParameterType.IsAssignableFrom(argumentType))
                        continue;
                    return m;
                }
            }
            return null;
        }

        internal static object Call(Object target, MethodInfo method, object[] arguments)
        {
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static Messages Get(Behaviour b)
        {
            var type = b.GetType();
            Messages messages;
            if (s_Messages.TryGetValue(type, out messages))
                return messages;
            messages = new Messages
            {
                Awake = FindMethod(type, "Awake", 0),
                OnEnable = FindMethod(type, "OnEnable", 0),
                Start = FindMethod(type, "Start", 0),
                Update = FindMethod(type, "Update", 0),
                LateUpdate = FindMethod(type, "LateUpdate", 0),
                OnDisable = FindMethod(type, "OnDisable", 0),
                OnDestroy = FindMethod(type, "OnDestroy", 0),
                OnApplicationPause = FindMethod(type, "OnApplicationPause", 1, typeof(bool)),
                OnApplicationFocus = FindMethod(type, "OnApplicationFocus", 1, typeof(bool)),
                OnApplicationQuit = FindMethod(type, "OnApplicationQuit", 0),
            };
            s_Messages[type] = messages;
            return messages;
        }
    }
}
