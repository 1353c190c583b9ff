/*
 * Extension helpers for the UI. They check for and remove components, toggle activation only when
 * the state differs, clone objects beside their source, and build hierarchy paths. They also set
 * horizontal layout spacing, scroll to the ends and log promise errors. The two layout methods
 * share one formula: the width left after the children is divided into the gaps between them and,
 * in one mode, into equal left and right padding.
 */
namespace Assets.Scripts.Game.UI.Common
{
    using System;
    using Assets.Plugins.Async;
    using Assets.Plugins.Logs;
    using UnityEngine;
    using UnityEngine.UI;

    internal static class UiExtensions
    {
        public static bool HasComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.GetComponent<T>() != null;
        }

        /// <summary>
        /// Only the first component of type T is removed, and Object.Destroy removes it at the end
        /// of the frame, not immediately.
        /// </summary>
        public static void DestroyComponentSafely<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component != null)
                UnityEngine.Object.Destroy(component);
        }
        
        public static void Enable(this GameObject gameObject)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public static void Disable(this GameObject gameObject)
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Compares activeSelf, so an object that is active itself but hidden by a parent counts as
        /// active.
        /// </summary>
        public static void SetActiveFast(this GameObject gameObject, bool value)
        {
            if(gameObject.activeSelf == value)
                return;
            gameObject.SetActive(value);
        }

        public static GameObject GetClone(this GameObject gameObject, bool normalizeScale = true)
        {
            var instance = UnityEngine.Object.Instantiate(gameObject);
            // Copying the name drops the "(Clone)" suffix Instantiate adds.
            instance.name = gameObject.name;
            // Placed under the same parent as the source; passing false keeps the local transform
            // values.
            instance.transform.SetParent(gameObject.transform.parent, false);
            if(normalizeScale)
                instance.transform.localScale = Vector3.one;
            return instance;
        }

        /// <summary>
        /// Example: a button under Panel under Canvas gives "Canvas/Panel/Button"; a root object
        /// returns its own name.
        /// </summary>
        public static string GetPath(this Transform transform)
        {
            if (transform.parent == null) 
                return transform.name;
            
            var recursivePath = GetPath(transform.parent);
            return (recursivePath.Length > 0 ? recursivePath + "/" : string.Empty) + transform.name;
        }

        /// <summary>
        /// Be carefull, method calculates incorrectly, if two objects have same width
        /// </summary>
        public static int GetMaxCardsCount(this HorizontalLayoutGroup horizontalLayoutGroup, float childWidth, int minSpacing = 10, LayoutPaddingMode mode = LayoutPaddingMode.DropToZero)
        {
            var rect = horizontalLayoutGroup.GetComponent<RectTransform>();

            if (mode == LayoutPaddingMode.DropToZero)
            {
                // Padding is cleared before the width is read, so the computed spacing alone fills
                // the row.
                horizontalLayoutGroup.padding.right = horizontalLayoutGroup.padding.left = 0;
            }

            var parentWidth = rect.rect.width;

            if (mode == LayoutPaddingMode.ExcludeFromWidth)
            {
                var difference = parentWidth;
                // ExcludeFromWidth subtracts the current left and right padding from the available
                // width.
                difference = horizontalLayoutGroup.padding.left + horizontalLayoutGroup.padding.right;
                parentWidth = parentWidth - difference;
            }

            // Example: width 1000, child 180, minSpacing 10 gives count 5, rest 100 and 4 gaps, so
            // spacing is 25.
            var count = (int)(parentWidth / (childWidth + minSpacing));
            var maxSpaceWidth = childWidth * count;
            var restSpace = parentWidth - maxSpaceWidth;
            // Clamped to at least one gap, so one or zero fitting children don't divide by zero;
            // the whole rest then goes to a single gap.
            var childCountWithoutFirst = (int)Mathf.Clamp(count - 1,1, int.MaxValue);

            if (mode == LayoutPaddingMode.SplitSpacingOnPaddings)
            {
                // With the example above, padding is (int)(100 / 6) = 16 on each side, leaving 68
                // over 4 gaps, so spacing is 17.
                var paddingWidth = (int)(restSpace / (childCountWithoutFirst + 2));
                restSpace -= paddingWidth * 2;
                horizontalLayoutGroup.padding.right = horizontalLayoutGroup.padding.left = paddingWidth;
            }

            horizontalLayoutGroup.spacing = restSpace / childCountWithoutFirst;

            return count;
        }

        /// <summary>
        /// Same formula as GetMaxCardsCount, but it uses the active children actually present
        /// instead of how many would fit.
        /// </summary>
        public static void UpdateSpacings(this HorizontalLayoutGroup horizontalLayoutGroup, float childWidth, int minSpacing = 10, LayoutPaddingMode mode = LayoutPaddingMode.DropToZero)
        {
            var rect = horizontalLayoutGroup.GetComponent<RectTransform>();

            if (mode == LayoutPaddingMode.DropToZero)
            {
                horizontalLayoutGroup.padding.right = horizontalLayoutGroup.padding.left = 0;
            }

            var parentWidth = rect.rect.width;

            if (mode == LayoutPaddingMode.ExcludeFromWidth)
            {
                var difference = parentWidth;
                difference = horizontalLayoutGroup.padding.left + horizontalLayoutGroup.padding.right;
                parentWidth = parentWidth - difference;
            }

            var childCount = rect.transform.GetActiveChildCount();
            var childCountWithoutFirst = (int) Mathf.Clamp(childCount - 1, 1, int.MaxValue);
            var maxSpaceWidth = childWidth * childCount;

            // Example: width 1000 with 3 active 200-wide children leaves 400 over 2 gaps, so
            // spacing is 200. Children wider than the row make restSpace and the spacing negative.
            var restSpace = parentWidth - maxSpaceWidth;

            if (mode == LayoutPaddingMode.SplitSpacingOnPaddings)
            {
                var paddingWidth = (int) (restSpace/(childCountWithoutFirst + 2));
                restSpace -= paddingWidth*2;
                horizontalLayoutGroup.padding.right = horizontalLayoutGroup.padding.left = paddingWidth;
            }

            horizontalLayoutGroup.spacing = restSpace / childCountWithoutFirst;
        }

        public static int GetActiveChildCount(this Transform transform)
        {
            var count = 0;
            // Counts direct children only, by their own activeSelf.
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                    count++;
            }

            return count;
        }

        public static void ScrollToTop(this ScrollRect scrollRect)
        {
            // Forcing a canvas update first means the content size is current before the
            // normalized position is applied; (0, 1) is the top.
            UnityEngine.Canvas.ForceUpdateCanvases();
            scrollRect.normalizedPosition = new Vector2(0, 1);
        }

        public static void ScrollToBottom(this ScrollRect scrollRect)
        {
            UnityEngine.Canvas.ForceUpdateCanvases();
            scrollRect.normalizedPosition = new Vector2(0, 0);
        }

        /// <summary>
        /// Returns the continuation, which logs through a logger obtained for the promise's runtime
        /// type when the promise finished with errors.
        /// </summary>
        public static Promise LogErrors(this Promise promise)
        {
            return 
                promise.ContinueWith(p =>
                {
                    if (p.HasErrors)
                    {
                        UnityLogManager.Default.GetLogger(p.GetType()).Error("is finished with error \n" + p.Error);
                    }
                });
        }
    }
}
