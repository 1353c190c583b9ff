/*
 * Pools UI elements as UiPool does and also queues IUiData, binding each queued item to the next
 * element handed out through its SetData. SetData either replaces the queue, rewinding the cursor
 * and the read position, or appends to it. Items are then bound all at once or a few per Update
 * call. The owner must call Update each frame: it calls ManualUpdate on every handed-out element
 * and, while dataUpdated is set, binds up to MaxElementUpdateByFrame more items. Once the queue is
 * drained, elements left past the cursor are disabled.
 */
namespace Assets.Scripts.Game.UI.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using JetBrains.Annotations;

    using UnityEngine;

    public class UiPoolDataAccepter<T> : IEnumerable<T>
        where T : MonoBehaviour, IUiDataAccepter
    {
        public bool InvertSorting;

        /// <summary>
        /// Batch size that Update uses when data was set with imediately false.
        /// </summary>
        public int MaxElementUpdateByFrame = 5;

        private readonly List<T> list;

        private readonly List<IUiData> dataList;

        private readonly int firstElementIndex;

        /// <summary>
        /// Set by SetData and cleared once every queued item is bound; Update binds nothing while
        /// it is false.
        /// </summary>
        private bool dataUpdated;

        /// <summary>
        /// Index of the next dataList item to bind; only a replacing SetData resets it to 0.
        /// </summary>
        private int dataCurrentPosition;
        private int limitElementsCount;

        public UiPoolDataAccepter([NotNull] T item, bool useFirstElementAsPatternOnly = false)
        {
            this.list = new List<T>();
            this.dataList = new List<IUiData>();
            this.firstElementIndex = useFirstElementAsPatternOnly ? 1 : 0;

            this.list.Add(item);
            if (useFirstElementAsPatternOnly)
            {
                this.list.Add(item.gameObject.GetClone(true).GetComponent<T>());
            }

            this.Reset();
        }

        public int ActiveElementsCount
        {
            get { return this.ElementsCount - this.firstElementIndex; }
        }

        public int ElementsCount { get; private set; }

        public void DisableAll()
        {
            foreach (var element in this.list)
            {
                element.gameObject.Disable();
            }
        }

        public void DisableAllNext()
        {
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
            // Also empties the data queue, but leaves dataCurrentPosition and dataUpdated
            // unchanged.
            this.dataList.Clear();
        }

        public void ResetEnumerator()
        {
            this.ElementsCount = this.firstElementIndex;
        }

        public T GetElementAt(int index)
        {
            index += this.firstElementIndex;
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
                var item = this.list[0];
                var element = item.gameObject.GetClone(true).GetComponent<T>();
                this.list.Add(element);
            }

            var nextElement = this.list[this.ElementsCount];
            nextElement.gameObject.Enable();

            this.UpdateSublingIndex(nextElement);
            this.ElementsCount++;

            if (this.LimitElementsCount > 0)
            {
                this.ClearExcessElements();
            }

            // Returns the element without checking that it is still in the list; trimming in this
            // class starts from the front.
            return nextElement;
        }

        public void AddCustomElement(T element)
        {
            if (this.ElementsCount < this.list.Count)
            {
                throw new Exception("Can't add custom element when currentLement is not lastElement");
            }

            this.list.Add(element);

            element.gameObject.Enable();

            this.UpdateSublingIndex(element);
            this.ElementsCount++;
        }

        private void UpdateSublingIndex(T element)
        {
            var item = this.list[this.firstElementIndex];
            var siblingIndex = item.gameObject.transform.GetSiblingIndex();
            // Example: with the first element at sibling index 3 and two already handed out, the
            // new one goes to 5, or to 1 when InvertSorting is set.
            var index = this.InvertSorting
                            ? siblingIndex - (this.ElementsCount - this.firstElementIndex)
                            : siblingIndex + (this.ElementsCount - this.firstElementIndex);

            element.gameObject.transform.SetSiblingIndex(index);
        }

        private void ClearExcessElements()
        {
            // Read once, before any removal, and used as the base for renumbering.
            var firstElement = this.list[this.firstElementIndex];
            var firstSiblingIndex = firstElement.gameObject.transform.GetSiblingIndex();
            while (this.list.Count > this.LimitElementsCount + this.firstElementIndex)
            {
                // Removes the oldest handed-out element from the front rather than the end, so the
                // newest ones stay.
                var listItem = this.list[this.firstElementIndex];
                UnityEngine.Object.DestroyImmediate(listItem.gameObject.transform.gameObject);
                this.list.RemoveAt(this.firstElementIndex);

                // Renumbers every remaining entry, slot 0 included, to consecutive sibling indices
                // from the saved base: base 2 gives 2, 3, 4, or 2, 1, 0 when InvertSorting is set.
                for (var siblingIndex = 0; siblingIndex < this.list.Count; siblingIndex++)
                {
                    var nextElement = this.list[siblingIndex];
                    var index = this.InvertSorting ? firstSiblingIndex - siblingIndex : firstSiblingIndex + siblingIndex;

                    nextElement.gameObject.transform.SetSiblingIndex(index);
                }

                // After the list shifts left by one, the cursor moves back to match, but never
                // below the first usable slot.
                if (this.ElementsCount > this.firstElementIndex) this.ElementsCount--;
            }
        }

        public int LimitElementsCount
        {
            get { return this.limitElementsCount; }
            set
            {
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
            return this.list.Skip(this.firstElementIndex).ToList();
        }

        public void Update()
        {
            for (var counter = this.firstElementIndex; counter < Mathf.Min(this.list.Count, this.ElementsCount); counter++)
            {
                var listItem = this.list[counter];
                // Elements get their per-frame work only through this call, and only while handed
                // out.
                listItem.ManualUpdate();
            }

            if (!this.dataUpdated)
            {
                return;
            }

            this.UpdateElementsData(this.MaxElementUpdateByFrame);
        }

        private void UpdateElementsData(int elementsToUpdate)
        {
            if (this.dataCurrentPosition < this.dataList.Count)
            {
                // Binds at most elementsToUpdate items: 12 queued with a batch of 5 binds 5, 5 and
                // then 2 over three Update calls.
                var value = Math.Min(elementsToUpdate, this.dataList.Count - this.dataCurrentPosition);
                for (var counter = 0; counter < value; counter++)
                {
                    var data = dataList[this.dataCurrentPosition++];
                    // Each item takes the next pooled element, cloning more when needed, so
                    // elements follow data order.
                    var accepter = (IUiDataAccepter)GetNextElement();
                    accepter.SetData(data);
                }
            }

            if (this.dataCurrentPosition < this.dataList.Count)
            {
                return;
            }

            // Reached only once the queue is drained; leftovers from a longer earlier fill are
            // hidden and binding stops.
            this.DisableAllNext();
            this.dataUpdated = false;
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

        public void SetData([NotNull] IEnumerable<IUiData> data, bool appendData = false, bool imediately = true)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (appendData)
            {
                // Appending keeps the cursor and the read position, so new items go to elements
                // after those already bound.
                this.dataList.AddRange(data);
            }
            else
            {
                this.dataList.Clear();
                this.dataList.AddRange(data);
                // Rebinding starts again from the first usable slot. Elements beyond the new data
                // stay visible until the queue drains and DisableAllNext runs.
                this.ResetEnumerator();
                this.dataCurrentPosition = 0;
            }

            this.dataUpdated = true;
            if (imediately)
            {
                // int.MaxValue drains the whole queue within this call.
                this.UpdateElementsData(int.MaxValue);
            }
        }

        public void Destroy()
        {
            foreach (var item in this.list)
            {
                // Only the GameObjects are destroyed; the list keeps its references.
                if (item != null && item.gameObject != null)
                {
                    UnityEngine.Object.Destroy(item.gameObject);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
