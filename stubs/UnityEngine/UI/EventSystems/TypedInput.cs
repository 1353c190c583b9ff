// Stand-in for the Unity engine's input device: typed command lines drive the UI.
//   click <object path>        pointer down, up and click on the object, as the event system sends them
//   drag <path> <path>         drags the first object and drops it on the second (begin, drag and end drag, as the
//                              event system sends them; the object dropped on is the one under the pointer)
//   type <object path> <text>  types into an InputField (onValueChanged, then onEndEdit) or picks a Dropdown option
//   wait <frames>              asks the caller to run that many frames (WaitFrames)
//   quit                       Execute returns false
// A path is an active object's full path from its root ("Canvas/Panel/Button") or a unique ending of one;
// same-named siblings after the first are told apart as "Name#2", "Name#3". Of several endings that match, the one
// object that takes input (a button beside the text that names it) is meant.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class TypedInput
    {
        public static int WaitFrames { get; private set; }

        public static bool Execute(string line)
        {
            WaitFrames = 0;
            line = (line ?? string.Empty).Trim();
            if (line.Length == 0)
                return true;
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string error;
            switch (command)
            {
                case "quit":
                    return false;
                case "wait":
                    int frames = 1;
                    if (rest.Length > 0 && !int.TryParse(rest, NumberStyles.None, CultureInfo.InvariantCulture, out frames))
                        Console.WriteLine("wait: not a frame count: " + rest);
                    else
                        WaitFrames = frames;
                    return true;
                case "click":
                    GameObject target;
                    error = Find(rest, out target);
                    if (error != null)
                        Console.WriteLine("click: " + error);
                    else
                        Click(target);
                    return true;
                case "type":
                    TypeText(rest);
                    return true;
                case "drag":
                    string[] paths = rest.Split(new[] { ' ' }, 2);
                    GameObject source, drop = null;
                    error = Find(paths[0], out source) ?? (paths.Length < 2 ? "no object to drop on given" : Find(paths[1], out drop));
                    if (error != null)
                        Console.WriteLine("drag: " + error);
                    else
                        Drag(source, drop);
                    return true;
                default:
                    Console.WriteLine("unknown command: " + command + " (click <path>, drag <path> <path>, type <path> <text>, wait <frames>, quit)");
                    return true;
            }
        }

        private static string Find(string path, out GameObject found)
        {
            found = null;
            path = path.Trim('/');
            if (path.Length == 0)
                return "no object path given";
            List<Transform> exact = new List<Transform>();
            List<Transform> ending = new List<Transform>();
            foreach (Transform t in Object.FindObjectsOfType<Transform>())
            {
                if (t == null || !t.gameObject.activeInHierarchy)
                    continue;
                string full = ScreenPrinter.PathOf(t);
                if (full == path)
                    exact.Add(t);
                else if (full.EndsWith("/" + path, StringComparison.Ordinal))
                    ending.Add(t);
            }
            List<Transform> matches = exact.Count > 0 ? exact : ending;
            if (matches.Count > 1 && matches.Count(TakesInput) == 1)
                matches = matches.Where(TakesInput).ToList();
            if (matches.Count == 0)
                return "no active object at '" + path + "'";
            if (matches.Count > 1)
                return "'" + path + "' is ambiguous: " + string.Join(", ", matches.Select(ScreenPrinter.PathOf).Take(5));
            found = matches[0].gameObject;
            return null;
        }

        private static void Click(GameObject target)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.button = PointerEventData.InputButton.Left;
            data.position = ScreenPosition(target.transform);
            data.pressPosition = data.position;
            data.clickCount = 1;
            data.pointerEnter = target;
            RaycastResult hit = new RaycastResult();
            hit.gameObject = target;
            hit.screenPosition = data.position;
            data.pointerCurrentRaycast = hit;

            GameObject clickHandler = HandlerAbove<IPointerClickHandler>(target);
            GameObject downHandler = HandlerAbove<IPointerDownHandler>(target);
            GameObject press = downHandler ?? clickHandler;
            if (press == null)
            {
                Console.WriteLine("click: nothing at '" + ScreenPrinter.PathOf(target.transform) + "' takes clicks");
                return;
            }
            Selectable selectable = press.GetComponent<Selectable>();
            if (selectable != null && !selectable.IsInteractable())
                Console.WriteLine("click: '" + ScreenPrinter.PathOf(press.transform) + "' is not interactable");
            data.pointerPress = press;
            // Only pointer down, up and click are sent here. Unity's input module also sends
            // pointer enter and exit to the objects the pointer moves over, so hover handlers
            // never run from a typed click.
            Send<IPointerDownHandler>(downHandler, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (press == clickHandler)
                Send<IPointerClickHandler>(press, h => h.OnPointerClick(data));
        }

        private static void Drag(GameObject source, GameObject drop)
        {
            GameObject handler = HandlerAbove<IBeginDragHandler>(source);
            if (handler == null)
            {
                Console.WriteLine("drag: nothing at '" + ScreenPrinter.PathOf(source.transform) + "' can be dragged");
                return;
            }
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.button = PointerEventData.InputButton.Left;
            data.position = ScreenPosition(source.transform);
            data.pressPosition = data.position;
            Send<IBeginDragHandler>(handler, h => h.OnBeginDrag(data));
            data.position = ScreenPosition(drop.transform);
            data.pointerEnter = drop;
            RaycastResult hit = new RaycastResult();
            hit.gameObject = drop;
            hit.screenPosition = data.position;
            data.pointerCurrentRaycast = hit;
            Send<IDragHandler>(handler, h => h.OnDrag(data));
            // No drop is sent. Unity's input module, on release, also calls OnDrop on the drop
            // handler at or above the object under the pointer, and it sets pointerDrag, which
            // this stub leaves unset.
            Send<IEndDragHandler>(handler, h => h.OnEndDrag(data));
        }

        private static void TypeText(string rest)
        {
            string[] words = rest.Split(' ');
            for (int n = words.Length; n >= 1; n--)
            {
                GameObject target;
                if (Find(string.Join(" ", words, 0, n), out target) != null)
                    continue;
                string text = string.Join(" ", words, n, words.Length - n);
                InputField field = target.GetComponent<InputField>();
                Dropdown dropdown = target.GetComponent<Dropdown>();
                try
                {
                    if (field != null && field.IsActive() && field.IsInteractable())
                        field.Type(text);
                    else if (dropdown != null && dropdown.IsActive() && dropdown.IsInteractable())
                        Choose(dropdown, text);
                    else
                        Console.WriteLine("type: no interactable input field or dropdown at '" + ScreenPrinter.PathOf(target.transform) + "'");
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                return;
            }
            GameObject none;
            Console.WriteLine("type: " + Find(rest, out none));
        }

        private static void Choose(Dropdown dropdown, string text)
        {
            int index = dropdown.options.FindIndex(o => string.Equals(o.text, text, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && !(int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out index) && index < dropdown.options.Count))
            {
                Console.WriteLine("type: the dropdown has no option '" + text + "'");
                return;
            }
            dropdown.value = index;
        }

        private static GameObject HandlerAbove<T>(GameObject target) where T : class, IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (t.gameObject.GetComponents<Component>().Any(c => c is T && Receives(c)))
                    return t.gameObject;
            }
            return null;
        }

        private static void Send<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null)
                return;
            foreach (Component component in target.GetComponents<Component>())
            {
                T handler = component as T;
                if (handler == null || !Receives(component))
                    continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static bool TakesInput(Transform transform)
        {
            return transform.GetComponents<Component>().Any(c => c is Selectable || c is IEventSystemHandler);
        }

        private static bool Receives(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            return component != null && (behaviour == null || behaviour.isActiveAndEnabled);
        }

        private static Vector2 ScreenPosition(Transform transform)
        {
            Canvas canvas = transform.GetComponentInParent<Canvas>();
            if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay && canvas.worldCamera != null)
                return canvas.worldCamera.WorldToScreenPoint(transform.position);
            return transform.position;
        }
    }
}
