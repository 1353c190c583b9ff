/*
 * Base drag-and-drop behaviour for UI elements that carry a data owner, built on Unity's
 * begin/drag/end handlers. OnBeginDrag takes the entity from the owner and shows a phantom copy
 * bound to the same entity. OnDrag moves the phantom under the pointer through the UI camera found
 * in Awake. OnEndDrag hides the phantom and raycasts for the topmost UiDataOwner. It then hands
 * that owner to the virtual DragAction, which subclasses override to run game commands. isDragged,
 * set at drag start, gates the later two handlers.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Drag
{
    using System.Linq;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using Assets.Scripts.Game.Sound;

    using Evrino.MadDogs.Artemis;

    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.DataOwner.Owners;


    /// <summary>
    /// Тело компонента
    /// </summary>
    public class UiDragComponent : UiDataOwnerComponent, IBeginDragHandler
        , IDragHandler
        , IEndDragHandler
    {
        #region Private Fields

        /// <summary>
        /// Тень таскаемого элемента
        /// </summary>
        [SerializeField]
        private UiDataOwner phantomDataOwner = null;

        /// <summary>
        /// Объект подвергается перетаскиванию
        /// </summary>
        private bool isDragged = false;

        /// <summary>
        /// Активная камера для UI
        /// </summary>
        private Camera activeUiCamera;

        /// <summary>
        /// Не трогать !
        /// Флаг: использовать базовую реакцию на drag
        /// </summary>
        [SerializeField]
        private bool useBaseDragAction;

        /// <summary>
        /// Унаследованная сущность из класса UiEntityDataOwner
        /// Значение присваивается в методе OnBeginDrag
        /// </summary>
        protected Entity entity;

        #endregion

        #region Properties

        /// <summary>
        /// Объект подвергается перетаскиванию
        /// </summary>
        protected bool IsDragged
        {
            get
            {
                return this.isDragged;
            }
        }

        /// <summary>
        /// Тень таскаемого элемента
        /// </summary>
        public UiDataOwner PhantomDataOwner
        {
            get
            {
                return this.phantomDataOwner;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Инициализирует активную камеру UI
        /// </summary>
        public virtual void Awake()
        {
            // Found by object name, so OnDrag stays inert when no object called "UiCamera" exists
            // or it has no Camera.
            var uiCamera = GameObject.Find("UiCamera");
            if (uiCamera != null)
            {
                this.activeUiCamera = uiCamera.GetComponent<Camera>();
            }
        }

        /// <summary>
        /// Захват элемента
        /// </summary>
        /// <param name="eventData">Данные указателя</param>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Dragging only starts for entity owners; for anything else isDragged keeps its
            // previous value.
            var uiEntityDataOwner = this.DataOwner as UiEntityDataOwner;
            if (uiEntityDataOwner == null)
            {
                return;
            }

            this.entity = uiEntityDataOwner.Entity;

            // An owner with no entity cannot be dragged; subclasses read IsDragged to tell whether
            // the drag really began.
            this.isDragged = this.entity != null;
            if (!this.isDragged)
            {
                return;
            }

            // The phantom shows the same entity as the source, so it renders a copy of the dragged
            // element.
            this.PhantomDataOwner.gameObject.Enable();

            var uiEntityDataOwnerPhantom = this.PhantomDataOwner as UiEntityDataOwner;
            if (uiEntityDataOwnerPhantom != null)
            {
                uiEntityDataOwnerPhantom.Entity = this.entity;
            }
        }

        /// <summary>
        /// Перетаскивание
        /// </summary>
        /// <param name="eventData">Данные указателя</param>
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Without a started drag, or without a UI camera, pointer moves are ignored.
            if (!this.isDragged)
            {
                return;
            }

            var phantom = this.PhantomDataOwner.GetComponent<RectTransform>();
            if (phantom != null && this.activeUiCamera != null)
            {
                Vector3 position = Vector3.zero;
                // Turns the screen pointer into a world point on the phantom's plane, since a
                // camera-rendered canvas cannot use screen coordinates directly.
                RectTransformUtility.ScreenPointToWorldPointInRectangle(
                    phantom,
                    eventData.position,
                    this.activeUiCamera,
                    out position);

                phantom.position = position;
            }
        }

        /// <summary>
        /// Отпустить элемент
        /// </summary>
        /// <param name="eventData">Данные указателя</param>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // A drop that lands on no data owner is answered with the discard sound here.
            // DragAction handles rejections after a hit itself.
            if (!this.TryEndDrag(eventData))
            {
                SoundManager.PlayUiSound(UiSound.DiscardDrag);
            }
        }

        /// <summary>
        /// Пробует закончить перетаскивание
        /// </summary>
        /// <param name="eventData">Данные указателя</param>
        /// <returns>При успешной попытке - возвращает true</returns>
        private bool TryEndDrag(PointerEventData eventData)
        {
            if (!this.isDragged)
            {
                return false;
            }

            // The phantom is hidden before the raycast, so the phantom, itself a UiDataOwner under
            // the pointer, is not among the hits.
            this.PhantomDataOwner.gameObject.Disable();

            var raycastResults = new List<RaycastResult>();
            this.DataOwner.Canvas.Raycaster.Raycast(eventData, raycastResults);

            // In tutorial mode every GraphicRaycaster under the canvas is queried too, so elements
            // on nested canvases can be hit.
            if (UiTutorial.IsTutorial)
            {
                // Костылим второй GraphicRaycaster
                var results = new List<RaycastResult>();
                foreach (var raycaster in this.DataOwner.Canvas.GetComponentsInChildren<GraphicRaycaster>())
                {
                    raycaster.Raycast(eventData, results);
                    raycastResults.AddRange(results);
                }
            }

            if (!raycastResults.Any())
            {
                return false;
            }

            // The first hit carrying a UiDataOwner wins. In tutorial mode only a hit whose object
            // also has a Canvas counts.
            UiDataOwner hitDataOwner = !UiTutorial.IsTutorial
                ? ((from r in raycastResults
                    let dataOwner = r.gameObject.GetComponent<UiDataOwner>()
                    where dataOwner != null
                    select dataOwner).FirstOrDefault())
                : (from r in raycastResults
                   let dataOwner = r.gameObject.GetComponent<UiDataOwner>()
                   where dataOwner != null && dataOwner.gameObject.GetComponent<Canvas>() != null
                   select dataOwner).FirstOrDefault();
            if (hitDataOwner == null)
            {
                return false;
            }

            // True is returned whenever a target was found, even if DragAction then refuses the
            // drop.
            this.DragAction(hitDataOwner);
            return true;
        }

        /// <summary>
        /// Не трогать !
        /// Реакция на drag
        /// </summary>
        /// <param name="targetDataOwner"> 
        /// объект UiDataOwner, по которому производится drag & drop 
        /// </param>
        protected virtual void DragAction(UiDataOwner targetDataOwner)
        {
        }

        #endregion
    }
}
