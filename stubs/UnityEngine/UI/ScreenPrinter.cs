// Stand-in for the Unity engine's renderer: prints the active canvases as text, one line per object that shows
// something, indented by depth below its canvas.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class ScreenPrinter
    {
        private static readonly Regex RichTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        public static string Render()
        {
            StringBuilder output = new StringBuilder();
            IEnumerable<Canvas> canvases = Object.FindObjectsOfType<Canvas>()
                .Where(c => c.isActiveAndEnabled && ParentCanvas(c.transform.parent) == null)
                .OrderBy(c => c.sortingOrder);
            foreach (Canvas canvas in canvases)
                Print(output, canvas.transform, Segment(canvas.transform), 0);
            return output.ToString();
        }

        internal static string Segment(Transform transform)
        {
            Transform parent = transform.parent;
            if (parent == null)
                return transform.name;
            int same = 0;
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform sibling = parent.GetChild(i);
                if (sibling.name == transform.name)
                    same++;
                if (sibling == transform)
                    break;
            }
            return same > 1 ? transform.name + "#" + same : transform.name;
        }

        internal static string PathOf(Transform transform)
        {
            string path = Segment(transform);
            for (Transform t = transform.parent; t != null; t = t.parent)
                path = Segment(t) + "/" + path;
            return path;
        }

        private static Canvas ParentCanvas(Transform transform)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && canvas.isActiveAndEnabled)
                    return canvas;
            }
            return null;
        }

        private static void Print(StringBuilder output, Transform transform, string path, int depth)
        {
            string shown = Describe(transform.gameObject);
            if (shown.Length > 0)
                output.Append(' ', depth * 2).Append(path).Append(shown).AppendLine();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (child.gameObject.activeInHierarchy)
                    Print(output, child, path + "/" + Segment(child), depth + 1);
            }
        }

        private static string Describe(GameObject gameObject)
        {
            StringBuilder shown = new StringBuilder();
            bool selectable = false;
            foreach (Component component in gameObject.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (behaviour == null || !behaviour.isActiveAndEnabled)
                    continue;
                if (component is Canvas)
                    shown.Append(" [canvas ").Append(((Canvas)component).sortingOrder).Append(']');
                else if (component is Text)
                    shown.Append(" \"").Append(Clean(((Text)component).text)).Append('"');
                else if (component is Selectable)
                    selectable |= DescribeSelectable(shown, (Selectable)component);
            }
            if (!selectable && gameObject.GetComponents<Component>().Any(c => IsClickable(c)))
                shown.Append(" [clickable]");
            return shown.ToString();
        }

        private static bool DescribeSelectable(StringBuilder shown, Selectable selectable)
        {
            string disabled = selectable.IsInteractable() ? string.Empty : ", disabled";
            if (selectable is Button)
                shown.Append(" [button").Append(disabled).Append(']');
            else if (selectable is Toggle)
                shown.Append(" [toggle ").Append(((Toggle)selectable).isOn ? "on" : "off").Append(disabled).Append(']');
            else if (selectable is InputField)
                shown.Append(" [input: ").Append(Clean(((InputField)selectable).text)).Append(disabled).Append(']');
            else if (selectable is Slider)
                shown.Append(" [slider ").Append(((Slider)selectable).value.ToString("0.###", CultureInfo.InvariantCulture)).Append(disabled).Append(']');
            else if (selectable is Dropdown)
                shown.Append(" [dropdown: ").Append(Clean(((Dropdown)selectable).Caption)).Append(disabled).Append(']');
            else
                return false;
            return true;
        }

        private static bool IsClickable(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            return (component is IPointerClickHandler || component is IPointerDownHandler)
                && (behaviour == null || behaviour.isActiveAndEnabled);
        }

        private static string Clean(string text)
        {
            return RichTextTag.Replace(text ?? string.Empty, string.Empty).Replace("\r", string.Empty).Replace("\n", "\\n");
        }
    }
}
