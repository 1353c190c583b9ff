// Stand-in for the Unity engine: Object.Instantiate. A GameObject hierarchy is copied with Unity's serialization rules
// (public or [SerializeField] fields; arrays, lists and [Serializable] classes by value) and every reference to an
// object inside the copied hierarchy is pointed at its copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Nested copying gives up past this depth in this stub, while Unity's serializer allows
        /// ten levels of nesting.
        /// </summary>
        private const int MaxDepth = 8;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool placed, Vector3 position, Quaternion rotation)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var component = original as Component;
            var go = component != null ? component.m_GameObject : original as GameObject;
            if (go == null)
            {
                var copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(go, map);
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
            }
            clone.name = go.name + "(Clone)";
            if (parent != null)
                clone.m_Transform.SetParent(parent, worldSpace);
            if (placed)
            {
                clone.m_Transform.position = position;
                clone.m_Transform.rotation = rotation;
            }
            if (parent == null || !parent.m_GameObject.m_IsPrefab)
                Lifecycle.MakeLive(clone);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var from = source.m_Transform;
            var copy = new GameObject(source.name, from is RectTransform, true);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.m_IsBlank = source.m_IsBlank;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            var to = copy.m_Transform;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            if (from is RectTransform)
                ((RectTransform)to).CopyLayout((RectTransform)from);
            map[from] = to;
            foreach (var c in source.m_Components)
            {
                if (c is Transform)
                    continue;
                var cc = (Component)Lifecycle.CreateInstance(c.GetType());
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                var b = c as Behaviour;
                if (b != null)
                    ((Behaviour)cc).m_Enabled = b.m_Enabled;
                map[c] = cc;
            }
            foreach (var child in from.m_Children)
            {
                var childCopy = CloneTree(child.m_GameObject, map);
                childCopy.m_Transform.m_Parent = to;
                to.m_Children.Add(childCopy.m_Transform);
            }
            return copy;
        }

        internal static bool IsSerialized(FieldInfo field, bool engineType)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            return field.IsPublic || engineType || field.IsDefined(typeof(SerializeField), false);
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var field in t.GetFields(Declared))
                {
                    object value;
                    if (IsSerialized(field, engineType) && TryCopy(field.GetValue(source), field.FieldType, map, depth, out value))
                        field.SetValue(target, value);
                }
            }
        }

        private static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            if (depth > MaxDepth || typeof(Delegate).IsAssignableFrom(type))
                return false;
            if (typeof(Object).IsAssignableFrom(type))
            {
                var o = value as Object;
                Object mapped;
                if (o != null && map.TryGetValue(o, out mapped))
                    result = mapped;
                return true;
            }
            // Structs are copied as they are, so an object reference held inside a [Serializable]
            // struct still points into the original hierarchy; Unity serializes such structs field
            // by field and points those references at the copy.
            if (type.IsValueType || type == typeof(string))
                return true;
            if (type.IsArray)
            {
                if (type.GetArrayRank() != 1)
                    return false;
                var source = value as Array;
                if (source == null)
                    return true;
                var array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element;
                    if (!TryCopy(source.GetValue(i), type.GetElementType(), map, depth + 1, out element))
                        return false;
                    array.SetValue(element, i);
                }
                result = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (value == null)
                    return true;
                var elementType = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    object element;
                    if (!TryCopy(item, elementType, map, depth + 1, out element))
                        return false;
                    list.Add(element);
                }
                result = list;
                return true;
            }
            if (!type.IsClass || type.IsAbstract || !type.IsDefined(typeof(SerializableAttribute), false) || (type.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal))
                return false;
            if (value == null)
                return true;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return false;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, type, map, depth + 1);
            result = copy;
            return true;
        }
    }
}
