/*
 * Keeps a zero-based page index for a list shown in pages of MaxCountOnPage elements, and drives a
 * pair of arrow buttons. Init wires the buttons and the refresh callback and must run before any
 * other call. CalculateMaxPages then sets the last page index from the element count. Every page
 * change sets or clamps the index, updates the buttons and calls the callback, which can redraw
 * with Cut.
 */
namespace Assets.Scripts.Game.UI.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.Common;

    using UnityEngine;
    using UnityEngine.UI;

    public class UiPagination
    {
        // текущая страница
        public int CurrentPage;

        // количество элементов на странице
        public int MaxCountOnPage;

        private Button left;

        private Button right;

        private Action updateMethod;

        /// <summary>
        /// Index of the last page, not a page count: 0 means there is a single page.
        /// </summary>
        public int MaxPages { get; private set; }

        /// <summary>
        /// Number of elements before the current page, for example 20 on page 2 with 10 per page.
        /// </summary>
        public int SkipCount
        {
            get
            {
                return this.CurrentPage * this.MaxCountOnPage;
            }
        }

        public void Init(Button leftButton, Button rightButton, Action callback, int maxCountOnPage)
        {
            if (leftButton == null)
            {
                throw new ArgumentNullException("leftButton");
            }

            if (rightButton == null)
            {
                throw new ArgumentNullException("rightButton");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            this.left = leftButton;
            this.right = rightButton;

            this.left.onClick.AddListener(this.OnLeftClicked);
            this.right.onClick.AddListener(this.OnRightClicked);

            this.MaxCountOnPage = maxCountOnPage;

            this.updateMethod = callback;
        }

        public void Disable()
        {
            this.left.gameObject.Disable();
            this.right.gameObject.Disable();
        }

        public void CalculateMaxPages(int elementsCount)
        {
            // Integer division gives the last page index: 25 elements at 10 per page gives 24 / 10
            // = 2, so pages 0 to 2. Ten elements gives 0. Zero elements gives -1 / 10 = 0, because
            // C# division truncates toward zero. MaxCountOnPage must be positive, and the current
            // page is neither clamped nor followed by a callback here.
            this.MaxPages = (elementsCount - 1) / this.MaxCountOnPage;

            this.UpdateButtons();
        }

        public void DropPage()
        {
            this.CurrentPage = 0;

            this.UpdateButtons();

            this.updateMethod.Invoke();
        }

        public void SetPage(int count)
        {
            // Unlike PreviousPage and NextPage, this stores the index without clamping it to
            // 0..MaxPages.
            this.CurrentPage = count;

            this.UpdateButtons();

            this.updateMethod.Invoke();
        }

        public void OnLeftClicked()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            this.PreviousPage();
        }

        private void OnRightClicked()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            this.NextPage();
        }

        public void PreviousPage()
        {
            // Clamping keeps the index within 0..MaxPages even when an arrow is used at an end.
            this.CurrentPage = Mathf.Clamp(this.CurrentPage - 1, 0, this.MaxPages);

            this.UpdateButtons();

            this.updateMethod.Invoke();
        }

        public void NextPage()
        {
            this.CurrentPage = Mathf.Clamp(this.CurrentPage + 1, 0, this.MaxPages);

            this.UpdateButtons();

            this.updateMethod.Invoke();
        }

        private void UpdateButtons()
        {
            // Both arrows are hidden when there is only one page, and each arrow stops being
            // interactable at its own end.
            this.left.gameObject.SetActiveFast(this.MaxPages > 0);
            this.right.gameObject.SetActiveFast(this.MaxPages > 0);

            this.left.interactable = this.CurrentPage > 0;
            this.right.interactable = this.CurrentPage < this.MaxPages;
        }

        public IEnumerable<T> Cut<T>(IEnumerable<T> list)
        {
            // Returns the current page's slice: page 2 at 10 per page yields elements 20 to 29, or
            // fewer on the last page.
            return list.Skip(this.SkipCount).Take(this.MaxCountOnPage);
        }
    }
}
