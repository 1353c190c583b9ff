// Stand-in for the Unity engine: UnityEngine.Resources. No art ships, so a GameObject path yields a blank prefab built
// from the script that names the path, and any other asset type yields a blank placeholder named by its path. The
// views that ship with the game (Resources/Views/*.txt next to the program) say what a blank prefab cannot guess.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        private const int MaxDepth = 3;
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static List<KeyValuePair<string, Type>> s_PathAttributes;
        private static Dictionary<string, Type> s_ByName;
        private static int s_AssemblyCount;
        private static Dictionary<string, List<string[]>> s_Views;

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// Unity returns null when no asset lies at the path. Here a request for Object, GameObject
        /// or a component type builds a blank prefab for whatever path is given, so Object and
        /// GameObject requests never give null. Any other concrete Object type gets a new
        /// placeholder instead.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || systemTypeInstance == null)
                return null;
            var type = systemTypeInstance;
            bool prefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            string key = (prefab ? "GameObject" : type.FullName) + "|" + path;
            Object cached;
            if (!s_Cache.TryGetValue(key, out cached) || !cached)
            {
                if (prefab)
                    cached = BuildPrefab(path, type);
                else if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
                    return null;
                else
                {
                    cached = type == typeof(Sprite)
                        ? Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f))
                        : (Object)Lifecycle.CreateInstance(type);
                    cached.name = path;
                }
                s_Cache[key] = cached;
            }
            var go = cached as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            return cached;
        }

        /// <summary>
        /// Unity unloads assets that nothing references; this stub frees nothing and returns an
        /// operation that is already complete. Assets cached by Load stay alive until Clear
        /// destroys them.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        internal static void Clear()
        {
            foreach (var asset in s_Cache.Values)
            {
                if (asset)
                    Lifecycle.DestroyNow(asset);
            }
            s_Cache.Clear();
        }

        private static GameObject BuildPrefab(string path, Type requested)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            var main = FindScript(path, name);
            if (main == null && typeof(MonoBehaviour).IsAssignableFrom(requested) && !requested.IsAbstract)
                main = requested;
            var root = new GameObject(name, main != null && UsesUi(main), true);
            root.m_IsBlank = true;
            var view = main != null ? main.Name : name;
            // Components a view says the root carries beside its script are there before the script's references
            // look for them, and take their own references after it.
            var carried = View(view).Where(e => e[0] == "carries").SelectMany(e => e.Skip(1))
                .Select(n => Lifecycle.AddComponent(root, FindType(n))).ToList();
            if (main != null)
                AddBlank(root, main, 1, view);
            foreach (var component in carried)
                Fill(root, component, 1, view + "/" + component.GetType().Name);
            ApplyView(root, view, 1);
            Stretch(root);
            Lifecycle.RefreshActive(root);
            return root;
        }

        private static bool UsesUi(Type script)
        {
            var used = new List<Type>();
            for (var t = script; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                used.Add(t);
                foreach (RequireComponent require in t.GetCustomAttributes(typeof(RequireComponent), false))
                    used.Add(require.m_Type0);
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var type = field.FieldType;
                    if (type.IsArray)
                        type = type.GetElementType();
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                        type = type.GetGenericArguments()[0];
                    if (Cloner.IsSerialized(field, false))
                        used.Add(type);
                }
            }
            return used.Exists(t => t != null && (t == typeof(RectTransform) || t.FullName == "UnityEngine.Canvas"
                || t.Namespace == "UnityEngine.UI" || t.Namespace == "UnityEngine.EventSystems"));
        }

        internal static Component AddBlankComponent(GameObject go, Type type)
        {
            return AddBlank(go, type, MaxDepth, null);
        }

        private static Component AddBlank(GameObject go, Type type, int depth, string view)
        {
            var before = new HashSet<Component>(go.m_Components);
            var component = Lifecycle.AddComponent(go, type);
            var selectable = go.m_Components.Except(before).OfType<UI.Selectable>().FirstOrDefault();
            if (selectable != null && go.GetComponent<UI.Graphic>() == null)
                selectable.targetGraphic = Lifecycle.AddComponent(go, typeof(UI.Image)) as UI.Graphic;  // as on a button made in the editor
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour && !before.Contains(c))
                    Fill(go, c, depth, view);
            }
            return component;
        }

        private static void Fill(GameObject go, Component component, int depth, string view)
        {
            for (var t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Cloner.IsSerialized(field, false))
                        continue;
                    var value = field.GetValue(component);
                    var type = field.FieldType;
                    var list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
                    if (value != null && !(value is Object && !(Object)value) && !(list && ((System.Collections.IList)value).Count == 0))
                        continue;
                    var fieldView = view == null ? null : view + "/" + field.Name;
                    if (type == typeof(string))
                        field.SetValue(component, string.Empty);
                    else if (type.IsArray && type.GetArrayRank() == 1)
                        field.SetValue(component, BlankArray(go, field.Name, type.GetElementType(), depth, fieldView, component));
                    else if (list)
                        field.SetValue(component, Activator.CreateInstance(type, BlankArray(go, field.Name, type.GetGenericArguments()[0], depth, fieldView, component)));
                    else if (typeof(Object).IsAssignableFrom(type))
                        field.SetValue(component, BlankReference(go, field.Name, type, depth, fieldView, component));
                    else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                        field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }

        private static Array BlankArray(GameObject go, string name, Type type, int depth, string view, Component owner)
        {
            var length = View(view).Where(e => e[0] == "length").Select(e => int.Parse(e[1], CultureInfo.InvariantCulture)).FirstOrDefault();
            var array = Array.CreateInstance(type, length);
            for (int i = 0; i < length; i++)
                array.SetValue(BlankReference(go, name + i, type, depth, view, owner), i);
            return array;
        }

        private static Object BlankReference(GameObject go, string name, Type type, int depth, string view, Component owner)
        {
            var entries = View(view);
            foreach (var entry in entries.Where(e => e[0] == "type"))
                type = FindType(entry[1]);
            if (depth > MaxDepth && entries.Count == 0)
                return null;
            if (type == typeof(UI.Graphic))
                type = typeof(UI.Text);  // the graphic an editor-made field (an input's placeholder) holds
            if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract
                || type == typeof(MonoBehaviour) || type == typeof(Behaviour) || type == typeof(Component)))
                return null;
            var of = entries.FirstOrDefault(e => e[0] == "of");
            if (!typeof(Transform).IsAssignableFrom(type) && type != typeof(GameObject) && (entries.Count == 0 || of != null))
            {
                // A reference to a component the object or one of its parents carries points at that one (the screen
                // an element belongs to), not at a new blank copy; a reference of a broader type than a component the
                // owner requires beside it points past that one (a transmitter feeds its own data owner from the card's).
                // A view's "of <Component>" points it at that component of the same object, which carries it as a blank
                // object carries what the game's code asks of it (a card's second data owner).
                for (var t = go.m_Transform; t != null; t = t.parent)
                {
                    var existing = t.m_GameObject.FindComponent(type, false);
                    if (existing != null && !(t == go.m_Transform && existing.GetType() != type && Requires(owner, existing)))
                        return of == null ? existing : t.m_GameObject.FindComponent(FindType(of[1]), true);
                }
            }
            // An object of a real prefab seldom sits right under the root: a holder object keeps code that reaches
            // for its parent away from the root. A view's "under <field>" puts it under the object that another field of
            // a script of the same object holds.
            var parent = go.m_Transform;
            foreach (var entry in entries.Where(e => e[0] == "under"))
                parent = Holder(go, entry[1], depth, view.Substring(0, view.LastIndexOf('/') + 1) + entry[1]);
            var child = BlankObject(name, BlankObject(name + "Panel", parent).m_Transform);
            Object result = child;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform))
                    Lifecycle.ConvertToRectTransform(child);
                result = child.m_Transform;
            }
            else if (type != typeof(GameObject))
                result = AddBlank(child, type, depth + 1, view);
            ApplyView(child, view, depth + 1);
            return result;
        }

        // The object that a field of a script of the object holds, built first where that field comes later.
        private static Transform Holder(GameObject go, string fieldName, int depth, string view)
        {
            foreach (var component in go.m_Components.ToArray())
            {
                var field = component.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field == null)
                    continue;
                var value = field.GetValue(component) as Object;
                if (!value)
                    field.SetValue(component, value = BlankReference(go, fieldName, field.FieldType, depth, view, component));
                return value is GameObject ? ((GameObject)value).m_Transform : ((Component)value).transform;
            }
            throw new InvalidOperationException("A view puts an object under " + fieldName + ", which no script of " + go.name + " has.");
        }

        private static bool Requires(Component owner, Component other)
        {
            return owner.GetType().GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()
                .Any(r => new[] { r.m_Type0, r.m_Type1, r.m_Type2 }.Contains(other.GetType()));
        }

        // What a view says of one object of a prefab, a line each: "add <Component>..." (each on a child object of
        // its own), "carries <Component>..." (on the object itself; a prefab's root gets them above), "type <Component>"
        // (what a field of a base type holds), "length <n>" (of an array or list field), "click <Component>.<Method>
        // [argument]" (the method the button's click calls), "set <Component>.<property> <value>" (a value the prefab
        // gives, a card's width), "text <text>", "inactive".
        private static void ApplyView(GameObject go, string view, int depth)
        {
            foreach (var entry in View(view))
            {
                switch (entry[0])
                {
                    case "add":
                        foreach (var typeName in entry.Skip(1))
                        {
                            var child = BlankObject(typeName, go.m_Transform);
                            AddBlank(child, FindType(typeName), 1, view + "/" + typeName);  // built as fully as a prefab's script
                            ApplyView(child, view + "/" + typeName, depth);
                        }
                        break;
                    case "carries":
                        foreach (var type in entry.Skip(1).Select(FindType).Where(t => go.FindComponent(t, false) == null))
                            AddBlank(go, type, depth, view + "/" + type.Name);  // a prefab's root has them already
                        break;
                    case "click":
                        var dot = entry[1].LastIndexOf('.');
                        var targetType = FindType(entry[1].Substring(0, dot));
                        Component target = null;
                        for (var t = go.m_Transform; t != null && target == null; t = t.parent)
                            target = t.m_GameObject.FindComponent(targetType, false);
                        var button = (UI.Button)go.FindComponent(typeof(UI.Button), false) ?? (UI.Button)AddBlank(go, typeof(UI.Button), depth, null);
                        button.onClick.AddPersistentListener(target, entry[1].Substring(dot + 1), entry.Length > 2 ? entry[2] : null);
                        break;
                    case "set":
                        dot = entry[1].LastIndexOf('.');
                        var settingType = FindType(entry[1].Substring(0, dot));
                        var owner = go.FindComponent(settingType, false) ?? Lifecycle.AddComponent(go, settingType);
                        var property = settingType.GetProperty(entry[1].Substring(dot + 1));
                        property.SetValue(owner, Convert.ChangeType(entry[2], property.PropertyType, CultureInfo.InvariantCulture));
                        break;
                    case "text":
                        var input = (UI.InputField)go.FindComponent(typeof(UI.InputField), false);
                        if (input != null)
                            input.text = entry[1];  // an input field keeps its own text
                        else
                            ((UI.Text)go.FindComponent(typeof(UI.Text), false) ?? (UI.Text)Lifecycle.AddComponent(go, typeof(UI.Text))).text = entry[1];
                        break;
                    case "inactive":
                        go.m_ActiveSelf = false;
                        break;
                }
            }
        }

        private static List<string[]> View(string view)
        {
            if (s_Views == null)
            {
                s_Views = new Dictionary<string, List<string[]>>();
                var folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Views");
                var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.txt") : new string[0];
                foreach (var line in files.OrderBy(f => f, StringComparer.Ordinal).SelectMany(File.ReadAllLines))
                {
                    var trimmed = line.Trim();
                    if (trimmed.Length == 0 || trimmed[0] == '#')
                        continue;
                    var parts = trimmed.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    var entry = parts.Skip(1).ToArray();
                    if (entry.Length == 2 && entry[0] != "text")
                        entry = new[] { entry[0] }.Concat(entry[1].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                    List<string[]> entries;
                    if (!s_Views.TryGetValue(parts[0], out entries))
                        s_Views[parts[0]] = entries = new List<string[]>();
                    entries.Add(entry);
                }
            }
            List<string[]> found;
            return view != null && s_Views.TryGetValue(view, out found) ? found : new List<string[]>();
        }

        private static Type FindType(string name)
        {
            Index();
            Type type;
            if (s_ByName.TryGetValue(name, out type))
                return type;
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine.UI." + name)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new InvalidOperationException("A view names the type " + name + ", which no assembly holds.");
            return type;
        }

        private static GameObject BlankObject(string name, Transform parent)
        {
            var go = new GameObject(name, parent is RectTransform, true);
            go.m_IsBlank = true;
            go.m_Transform.SetParent(parent, false);
            Stretch(go);
            return go;
        }

        private static void Stretch(GameObject go)
        {
            var rect = go.m_Transform as RectTransform;
            if (rect == null)
                return;
            rect.m_AnchorMin = Vector2.zero;
            rect.m_AnchorMax = Vector2.one;
            rect.m_SizeDelta = Vector2.zero;
            rect.m_AnchoredPosition = Vector2.zero;
        }

        private static Type FindScript(string path, string name)
        {
            Index();
            foreach (var pair in s_PathAttributes)
            {
                if (pair.Key == path)
                    return pair.Value;
            }
            foreach (var pair in s_PathAttributes)
            {
                if (pair.Key.EndsWith("/" + path, StringComparison.Ordinal) || path.EndsWith("/" + pair.Key, StringComparison.Ordinal))
                    return pair.Value;
            }
            Type byName;
            return s_ByName.TryGetValue(name, out byName) ? byName : null;
        }

        private static void Index()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (s_PathAttributes != null && assemblies.Length == s_AssemblyCount)
                return;
            s_AssemblyCount = assemblies.Length;
            s_PathAttributes = new List<KeyValuePair<string, Type>>();
            s_ByName = new Dictionary<string, Type>();
            var engine = typeof(MonoBehaviour).Assembly;
            foreach (var assembly in assemblies.OrderBy(a => a == engine ? 1 : 0))
            {
                if (assembly.IsDynamic || assembly != engine && !assembly.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name))
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (type.IsAbstract || type.IsGenericTypeDefinition || !typeof(MonoBehaviour).IsAssignableFrom(type))
                        continue;
                    if (!s_ByName.ContainsKey(type.Name))
                        s_ByName[type.Name] = type;
                    foreach (var attribute in type.GetCustomAttributes(false))
                    {
                        if (attribute.GetType().Assembly == engine)
                            continue;
                        foreach (var text in StringsOf(attribute))
                            s_PathAttributes.Add(new KeyValuePair<string, Type>(text, type));
                    }
                }
            }
        }

        private static IEnumerable<string> StringsOf(object attribute)
        {
            var type = attribute.GetType();
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType == typeof(string) && field.GetValue(attribute) != null)
                    yield return (string)field.GetValue(attribute);
            }
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.PropertyType == typeof(string) && property.GetIndexParameters().Length == 0 && property.GetValue(attribute) != null)
                    yield return (string)property.GetValue(attribute);
            }
        }
    }
}
