/*
 * Keeps a reusable list of UI components cloned from list[0] and hands them out in order through a
 * cursor, ElementsCount, which marks the end of the handed-out range. Reset disables every element
 * and rewinds the cursor, so the next fill reuses the same objects. GetNextElement clones only
 * when the cursor reaches the end of the list. With useFirstElementAsPatternOnly the given item
 * stays as a disabled pattern in slot 0 and handing out starts at slot 1. Each element handed out
 * is also moved in the hierarchy, so sibling order follows hand-out order.
 */
namespace Assets.Scripts.Game.UI.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using JetBrains.Annotations;

    using UnityEngine;

    public class UiPool<T> : IEnumerable<T>
        where T : MonoBehaviour
    {
        /// <summary>
        /// Flips the direction in which UpdateSiblingIndex offsets each new element.
        /// </summary>
        public bool InvertSorting;
        public bool SortByViewList;
        private readonly List<T> list = new List<T>();

        /// <summary>
        /// 1 when list[0] is only a pattern, otherwise 0; indexes given to callers are relative to
        /// this slot.
        /// </summary>
        private readonly int firstElementIndex;

        private int limitElementsCount;

        public UiPool([NotNull] T item, bool useFirstElementAsPatternOnly = false)
        {
            this.firstElementIndex = useFirstElementAsPatternOnly ? 1 : 0;
            
            this.list.Add(item);
            if (useFirstElementAsPatternOnly)
            {
                // The pattern is never handed out, so a first clone is made up front to fill slot
                // 1.
                this.list.Add(this.Clone(item));
            }

            this.Reset();
        }

        public int ActiveElementsCount
        {
            get { return this.ElementsCount - this.firstElementIndex; }
        }
        public int ElementsCount { get; private set; }

        public T Clone([NotNull] T item)
        {
            return item.gameObject.GetClone(true).GetComponent<T>();
        }

        public void DisableAll()
        {
            foreach (var element in this.list)
            {
                element.gameObject.Disable();
            }
        }

        public void DisableAllNext()
        {
            // Disables only the elements past the cursor, which are those left over from an
            // earlier, longer fill.
            for (var index = this.ElementsCount; index < this.list.Count; index++)
            {
                var element = this.list[index];
                element.gameObject.Disable();
            }
        }

        public void Reset()
        {
            this.DisableAll();
            this.ResetEnumerator();
        }

        public void ResetEnumerator()
        {
            this.ElementsCount = this.firstElementIndex;
        }

        public T GetElementAt(int index)
        {
            index += this.firstElementIndex;
            // The index is relative to the first usable slot; values up to ElementsCount inclusive
            // pass, as long as that slot exists in the list.
            if (index < 0 || index >= this.list.Count || index > this.ElementsCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return this.list[index];
        }

        public T GetNextElement()
        {
            if (this.ElementsCount >= this.list.Count)
            {
                this.list.Add(this.Clone(this.list[0]));
            }

            var element = this.list[this.ElementsCount];
            element.gameObject.Enable();

            // Runs before the increment, so the offset used is the count handed out before this
            // element.
            this.UpdateSiblingIndex(element);
            this.ElementsCount++;

            if (this.LimitElementsCount > 0)
            {
                this.ClearExcessElements();
            }

            // With a limit set, ClearExcessElements may have destroyed the element just taken from
            // the end of the list; null is returned then.
            return this.list.Contains(element) ? element : null;
        }

        public void AddCustomElement(T element)
        {
            // Appending is allowed only when no pooled slot waits past the cursor, so the custom
            // element takes the next slot in order.
            if (this.ElementsCount < this.list.Count)
            {
                throw new Exception("Can't add custom element when currentElement is not lastElement");
            }
            
            this.list.Add(element);
            element.gameObject.Enable();

            this.UpdateSiblingIndex(element);
            this.ElementsCount++;
        }

        private void UpdateSiblingIndex(T element)
        {
            if (this.SortByViewList)
            {
                var item = this.list[this.firstElementIndex];
                var elementsCount = item.gameObject.transform.parent.GetComponentsInChildren<Transform>().Length;
                // Without ordering by the view list, the index is derived from the count of active
                // transforms under the parent, or its negative when InvertSorting is set.
                var siblingIndex = this.InvertSorting ? -elementsCount - 1 : elementsCount + 1;

                element.gameObject.transform.SetSiblingIndex(siblingIndex);
            }
            else
            {
                var item = this.list[this.firstElementIndex];
                var firstSiblingIndex = item.gameObject.transform.GetSiblingIndex();
                // Example: with the first element at sibling index 3 and two already handed out,
                // the new one goes to 5, or to 1 when InvertSorting is set.
                var siblingIndex = this.InvertSorting
                                       ? firstSiblingIndex - (this.ElementsCount - this.firstElementIndex)
                                       : firstSiblingIndex + (this.ElementsCount - this.firstElementIndex);
                element.gameObject.transform.SetSiblingIndex(siblingIndex);
            }
        }

        private void ClearExcessElements()
        {
            // Removes from the end of the list and decrements ElementsCount only for removed
            // elements that were handed out.
            while (this.list.Count > this.LimitElementsCount + this.firstElementIndex)
            {
                var element = this.list.Last();
                UnityEngine.Object.DestroyImmediate(element.gameObject.transform.gameObject);
                this.list.RemoveAt(this.list.Count - 1);

                this.ElementsCount = Math.Min(this.ElementsCount, this.list.Count);
            }
        }

        public int LimitElementsCount
        {
            get { return this.limitElementsCount; }
            set
            {
                // The stored limit already includes firstElementIndex; with no pattern, setting 3
                // trims the list to 3 elements at once.
                this.limitElementsCount = value + this.firstElementIndex;
                this.ClearExcessElements();
            }
        }

        public T FindElement(Predicate<T> predicate)
        {
            return this.list.Find(predicate);
        }

        public List<T> GetAllElements()
        {
            // Returns every element after the pattern slot, whether or not it is currently handed
            // out.
            return this.list.Skip(this.firstElementIndex).ToList();
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var counter = this.firstElementIndex;
                 counter < this.list.Count && counter < this.ElementsCount;
                 counter++)
            {
                yield return this.list[counter];
            }
        }
        
        public void Sort(Comparison<T> comparition)
        {
            // Reorders only the backing list, not the transforms, and includes slot 0, which
            // GetNextElement clones from.
            this.list.Sort(comparition);
        }

        public void Destroy()
        {
            foreach (var element in list)
            {
            	UnityEngine.Object.Destroy(element.gameObject);
            }
        
            list.Clear();
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
