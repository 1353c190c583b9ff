/*
 * Wraps a Unity Canvas as a UI screen that a UiManager drives. Initialize sets the render mode
 * from that manager, and the game accessors read through it, so UiManager must be assigned first.
 * Destroy removes spawned objects and unwraps highlighted elements, then hands the canvas back to
 * the manager. Incoming events go to subscribers, and tutorial-step events rebuild the tutorial
 * lock. Wrapped elements and the static SorterOrder are shared between wrapping, unwrapping and
 * tutorial display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.UI.Components.Tutorial;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Screens;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Common.Canvas
{
    [DisallowMultipleComponent]
    public partial class UiCanvas : MonoBehaviour
    {
        #region Visible for inheritance

        /// <summary>
        /// Cached on first use by Raycaster, so a raycaster added after that first read is not
        /// seen.
        /// </summary>
        private GraphicRaycaster raycaster;

        /// <summary>
        /// Stored as the enum value; the effective Canvas.sortingOrder is this value times ten (see
        /// SortLayer).
        /// </summary>
        [SerializeField] private CanvasSortingLayer sortLayer;

        private Evrino.MadDogs.ILog log;

        /// <summary>
        /// Children that were given their own Canvas for tutorial highlighting;
        /// UnwrapCanvasElements strips those components and empties the list.
        /// </summary>
        protected readonly List<GameObject> WrappedElements = new List<GameObject>();

        public Evrino.MadDogs.ILog Log
        {
            // Created lazily and keyed by the runtime type, so a subclass logs under its own name.
            get { return log ?? (log = UnityLogManager.Default.GetLogger(GetType())); }
        }

        /// <summary>
        /// When set, Initialize uses ScreenSpaceOverlay and ignores the UI camera.
        /// </summary>
        [SerializeField] private bool force2DOverlayCamera;
        
        public Evrino.MadDogs.GameParameters.GameData.LocalizationStringsGetter Localization
        {
            get { return GameData.LocalizationStrings; }
        }

        /// <summary>
        /// Saved into UiCanvasManager.CanvasPaths under the type's full name when the canvas is
        /// destroyed.
        /// </summary>
        public Dictionary<string, string> UiPath = new Dictionary<string, string>();

        public virtual void Initialize()
        {
			// Without a UiManager the Canvas render mode is left as authored and only the log line
			// runs.
			if (UiManager != null)
			{
				var canvas = GetComponent<UnityEngine.Canvas>();
				if (force2DOverlayCamera)
				{
					canvas.renderMode = RenderMode.ScreenSpaceOverlay;
				}
				else
				{
					canvas.renderMode = RenderMode.ScreenSpaceCamera;
					// Camera mode needs the shared UI camera so this canvas renders through it.
					canvas.worldCamera = UiManager.UiCamera;
				}
			}

			Log.Info(string.Format("Canvas {0} Initialized", name));
		}

		[NonSerialized]
		public bool IsPopUp;

		[NonSerialized]
		public bool SelfDestruction;


		[NonSerialized]
		public bool IsDestroyable = true;

		protected static int DefaultSorterOrder = 80;
		/// <summary>
		/// Static, so every canvas shares one counter; UnwrapCanvasElements lowers it once per
		/// unwrapped element.
		/// </summary>
		protected static int SorterOrder = (DefaultSorterOrder);

        /// <summary>
        /// GameWorld and GameData read through StrategyGameInstance, which is null without a
        /// UiManager, so reading either then throws NullReferenceException.
        /// </summary>
        protected Evrino.MadDogs.Game.GameWorld GameWorld
        {
            get { return StrategyGameInstance.GameWorld; }
        }

        protected Evrino.MadDogs.GameParameters.GameData GameData
        {
            get { return StrategyGameInstance.GameData; }
        }

        public IStrategyGameInstance StrategyGameInstance
        {
            get { return UiManager == null ? null : UiManager.StrategyGameInstance; }
        }

        public TacticalGameInstance TacticalGameInstance
        {
            get
            {
                // Null if either the manager or its tactical view is missing.
                return UiManager == null ? null : UiManager.TacticalViewInstance == null? null : UiManager.TacticalViewInstance.tacticalGame; }
        }

        public UiCanvasHelper UiCanvasManager
        {
            get { return UiManager == null ? null : UiManager.UiCanvasManager; }
        }

        public UiManager UiManager { get; set; }

        public bool BackButtonIsEnabled
        {
            // These four flags reflect over attributes each time they are read; with inherit
            // false, only attributes declared on the concrete class count.
            get { return !GetType().GetCustomAttributes(false).Any(a => a is UiBackButtonDisabledAttribute); }
        }

        public bool BackButtonIsIgnored
        {
            get { return GetType().GetCustomAttributes(false).Any(a => a is UiBackButtonIgnoreAttribute); }
        }

        public bool TopPanelIsEnabled
        {
            get { return !GetType().GetCustomAttributes(false).Any(a => a is UiTopPanelDisabledAttribute); }
        }

        public bool TopPanelIsIgnored
        {
            get { return GetType().GetCustomAttributes(false).Any(a => a is UiTopPanelIgnoreAttribute); }
        }

        #endregion


        public bool IsDestroyed { get; private set; }

        public GraphicRaycaster Raycaster
        {
            get { return raycaster ?? (raycaster = GetComponent<GraphicRaycaster>()); }
        }

        public int SortLayer
        {
            // Spaces layers ten apart; for example, an enum value of 3 gives sortingOrder 30. The
            // setter stores the raw value without dividing.
            get { return (int) sortLayer*10; }
            set { sortLayer = (CanvasSortingLayer) value; }
        }

        public void UpdateSortLayer()
        {
            GetComponent<UnityEngine.Canvas>().sortingOrder = SortLayer;
        }

        public void SetAlmostMaxSortLayer()
        {
            sortLayer = CanvasSortingLayer.ConnectionIndicator;
            // One below the ConnectionIndicator layer, so it sits just under that layer.
            GetComponent<UnityEngine.Canvas>().sortingOrder = SortLayer - 1;
        }

        public void SetMaxSortLayer()
        {
            sortLayer = CanvasSortingLayer.ConnectionIndicator;
            // Places this canvas 500 orders above the ConnectionIndicator layer.
            GetComponent<UnityEngine.Canvas>().sortingOrder = SortLayer + 500;
        }

        public virtual void Destroy()
        {
            // Makes Destroy idempotent; the flag is set before any teardown, so a repeated call
            // during teardown returns at once.
            if (IsDestroyed)
            {
                return;
            }

            Log.Info(string.Format("Canvas {0} Destroyed", name));
            IsDestroyed = true;
            // Spawned objects and wrapped elements are cleaned up before the canvas itself goes
            // away.
            RemoveUi();
            UnwrapCanvasElements();
            try
            {
                if (UiManager != null)
                {
                    // Records UiPath first, because the manager is cleared once this method ends.
                    DictionaryExtend.AddOrUpdate(UiCanvasManager.CanvasPaths, GetType().FullName, UiPath);
                    UiCanvasManager.DestroyCanvas(this);
                }
                else
                {
                    DestroyImmediate(gameObject);
                }
            }
            catch (Exception e)
            {
                // Teardown errors are logged rather than rethrown, so UiManager is still cleared
                // below.
                Debug.LogError(e);
            }

            // After this, StrategyGameInstance, TacticalGameInstance and UiCanvasManager all
            // return null.
            UiManager = null;
        }

        private readonly List<GameObject> uiGameObjectsList = new List<GameObject>();

        public void RemoveUi()
        {
            foreach (var obj in uiGameObjectsList)
            {
                DestroyImmediate(obj);
            }
            uiGameObjectsList.Clear();
        }

        #region UI Utility

        /// <summary>
        /// The atlas rect holds fractions of the texture size. For a 512×256 texture with r.x =
        /// 0.25 and r.height = 0.5, x = 128 and h = 128. The pivot is at the bottom-left corner.
        /// </summary>
        public static Sprite ConvertToSprite(global::Game.Atlas atlas, int id)
        {
            var r = atlas.rect[id];
            var x = atlas.texture.width*r.x;
            var y = atlas.texture.height*r.y;
            var w = atlas.texture.width*r.width;
            var h = atlas.texture.height*r.height;
            var rect = new Rect(x, y, w, h);
            return Sprite.Create(atlas.texture, rect, Vector2.zero);
        }

        public static Sprite ConvertToSprite(Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }

        #endregion

		public void Show(bool recursive = false)
		{
			GetComponent<UnityEngine.Canvas>().enabled = true;

			if (recursive)
			{
				// GetComponentsInChildren also returns this object's own Canvas and, by default,
				// skips inactive children.
				var canvases = transform.GetComponentsInChildren<UnityEngine.Canvas>();
				foreach (var canvas in canvases)
				{
					canvas.enabled = true;
				}
			}
		}

		public void Hide(bool recursive = false)
		{
			GetComponent<UnityEngine.Canvas>().enabled = false;

			if (recursive)
			{
				var canvases = transform.GetComponentsInChildren<UnityEngine.Canvas>();
				foreach (var canvas in canvases)
				{
					canvas.enabled = false;
				}
			}
		}

        public bool Interactable
        {
            get { return Raycaster.enabled; }
            set { Raycaster.enabled = value; }
        }

        /// <summary>
        /// Subscribers are offered every event before the tutorial check; the HashSet ignores
        /// duplicate subscriptions.
        /// </summary>
        public virtual void OnEvent(IEvent eventObject)
        {
            foreach (var subscriber in subscribers)
            {
                subscriber.Offer(eventObject);
            }
            if (eventObject is UiTutorialStepChangedEvent)
            {
                var obj = (UiTutorialStepChangedEvent) eventObject;
                ShowTutorial(obj.step);
            }
        }

        private readonly HashSet<IUiEventSubscriber> subscribers = new HashSet<IUiEventSubscriber>();

        public void Subscribe(IUiEventSubscriber subscriber)
        {
            subscribers.Add(subscriber);
        }

        public virtual void EachSecondUpdate()
        {
        }


        protected GameObject InstantiateUi(GameObject o)
        {
            // The prefab's local position is read before reparenting under the UI camera and
            // restored afterwards. The object is tracked so RemoveUi can destroy it, and UiManager
            // must be set.
            var obgj = Instantiate(o);
            var localPosition = obgj.transform.localPosition;
            obgj.transform.parent = UiManager.UiCamera.transform;
            obgj.transform.localPosition = localPosition;
            uiGameObjectsList.Add(obgj);
            return obgj;
        }

        public void LockAllInteractions()
        {
            // Passing true includes inactive children, so those also come back locked when
            // enabled.
            foreach (var selectable in GetComponentsInChildren<Selectable>(true))
            {
                selectable.interactable = false;
            }
        }
        public virtual void ShowTutorial(TutorialStep step)
        {

            // Elements wrapped for the previous step are always unwrapped, even when no lock is
            // created.
            UnwrapCanvasElements();

			if (UiManager != null && !UiManager.UiScreenManager.IsBattle)
			{ 
				// Steps from Finished up and the comics step get no tutorial lock; battle screens never
				// get one.
				if (step != TutorialStep.Comics && step < TutorialStep.Finished)
				{
					UiCanvasManager.GetOrCreateTutorialLock();
				}
			}
		}

		protected void WrapElementsToCanvas(params GameObject[] gameObjects)
        {
            WrapElementsToCanvasWithoutRaycast(gameObjects);
            // Adds a GraphicRaycaster only where one is missing, so the wrapped canvases can take
            // pointer input.
            foreach (var go in WrappedElements.Where(go => go.GetComponent<GraphicRaycaster>() == null))
            {
                go.AddComponent<GraphicRaycaster>();
            }
        }

        protected void UnwrapCanvasElements()
        {
            foreach (var gameObject in WrappedElements)
            {
                // Inactive objects are activated for the removal and then deactivated again, so
                // their active state is unchanged.
                var activeSelf = gameObject.activeSelf;
                if (!activeSelf)
                {
                    gameObject.Enable();
                }
                // The raycaster goes first because GraphicRaycaster requires a Canvas on the same
                // object.
                gameObject.DestroyComponentSafely<GraphicRaycaster>();
                gameObject.DestroyComponentSafely<UnityEngine.Canvas>();
                SorterOrder--;
                if (!activeSelf)
                {
                    gameObject.Disable();
                }
            }
            WrappedElements.Clear();
        }

        protected virtual void Highlight(GameObject go)
        {
            foreach (var child in go.GetComponentsInChildren<Graphic>())
            {
                // GetComponentsInChildren includes go itself, whose Image is then overridden to
                // black.
                child.color = Helpers.UiColor.TutorialTextColor;
            }
            go.GetComponent<Image>().color = Color.black;
            // The search includes inactive objects, so the highlight can start hidden; go needs an
            // Image and a UiTutorialHighLight under it.
            go.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
        }
    }
}
