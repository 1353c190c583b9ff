/*
 * Keeps a registry of UI canvases made from prefabs, finds the newest live canvas of a given exact
 * type and creates one on demand. Creation runs through InstantiateCanvas, which loads the prefab
 * from the type's resource path, then InitializeCanvas, which wires the sort layer, camera,
 * manager and any saved UiPath. After that the canvas is added to canvasList and the back-button
 * and top-panel canvases are created or destroyed to match the newest canvas that does not ignore
 * them. CanvasPaths, keyed by type full name, lets a recreated canvas get its path back. Events
 * and per-second updates go to every registered canvas and to the connection indicator found in
 * the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Canvases.CityMap;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evrino.MadDogs.Game.Events;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Game.UI
{
	public class UiCanvasHelper
	{
		/// <summary>
		/// Kept in creation order, so LastOrDefault and Last lookups prefer the most recently added
		/// canvas.
		/// </summary>
		private readonly List<UiCanvas> canvasList = new List<UiCanvas>();
		private readonly UiManager uiManager;
		private UiMiniButtons uiMiniButtons;
		public readonly Dictionary<string, Dictionary<string, string>> CanvasPaths = new Dictionary<string, Dictionary<string, string>>();

		public UiCanvasHelper( UiManager uiManager )
		{
			if( uiManager == null )
				throw new ArgumentNullException( "uiManager" );

			this.uiManager = uiManager;

			// The indicator is taken from the loaded scene rather than a prefab and never goes
			// into canvasList, so OnEvent, EachSecondUpdate and IsUiRaycasted call it separately.
			UiConnectionIndicator = Object.FindObjectOfType<UiConnectionIndicator>();
			InitializeCanvas( UiConnectionIndicator );
		}

		public UiConnectionIndicator UiConnectionIndicator { get; private set; }

		public void InitMiniButtons()
		{
			// The mini buttons are initialized but not registered in canvasList, so they get no
			// events or per-second updates from this helper.
			uiMiniButtons = InstantiateCanvas<UiMiniButtons>();
			InitializeCanvas( uiMiniButtons );
		}

		public T FindCanvas<T>() where T : UiCanvas
		{
			// Matches the exact runtime type, so a subclass of T is not found, and it skips
			// entries already marked destroyed.
			return canvasList.LastOrDefault( c => c.GetType() == typeof( T ) && !c.IsDestroyed ) as T;
		}

		public T GetOrCreatePopup<T>() where T : UiCanvas
		{
			var canvas = FindCanvas<T>();

			if( canvas == null )
				canvas = CreateCanvas<T>( null, true );

			return canvas;
		}

		private T GetOrCreateCanvas<T>() where T : UiCanvas
		{
			var canvas = FindCanvas<T>();

			if( canvas == null )
				canvas = CreateCanvas<T>();

			return canvas;
		}


		public T GetOrCreateCanvasFromPrefab<T>( GameObject canvasPrefab, bool isPopUp = false ) where T : UiCanvas
		{
			var canvas = FindCanvas<T>();

			if( canvas != null )
				return canvas as T;

			// Uses the given prefab instead of the resource-attribute path; no path is stored in
			// CanvasPaths here, but InitializeCanvas still applies one saved earlier for this
			// type.
			var newCanvas = Object.Instantiate( canvasPrefab );
			Object.DontDestroyOnLoad( newCanvas );

			T component = newCanvas.GetComponent<T>();
			if( component == null )
				throw new NullReferenceException( "Can't find Component <color=brown>" + typeof( T ).Name + "</color> on prefab: " + canvasPrefab.name );

			Object.DontDestroyOnLoad( newCanvas );

			component.IsPopUp = isPopUp;

			InitializeCanvas( component );
			// Registered before the visibility checks so the new canvas's back-button and
			// top-panel flags are the ones they read.
			canvasList.Add( component );

			UpdateBackButtonVisibility();
			UpdateTopPanelVisibility();

			UiManager.RaiseUiEvent( new UiCanvasCreatedEvent { uiCanvas = component } );

			return component;

		}

		public T GetOrCreateCanvasForUiScreenManager<T>( Dictionary<string, string> path = null ) where T : UiCanvas
		{
			var screen = FindCanvas<T>();

			if( screen == null )
				screen = CreateCanvas<T>( path );

			return screen;
		}

		private T CreateCanvas<T>( Dictionary<string, string> path = null, bool isPopUp = false ) where T : UiCanvas
		{
			var screen = InstantiateCanvas<T>();

			if( path != null )
				CanvasPaths.AddOrUpdate( screen.GetType().FullName, path );

			screen.IsPopUp = isPopUp;

			InitializeCanvas( screen );
			canvasList.Add( screen );

			UpdateBackButtonVisibility();
			UpdateTopPanelVisibility();

			UiManager.RaiseUiEvent( new UiCanvasCreatedEvent { uiCanvas = screen } );

			return screen;
		}

		private T InstantiateCanvas<T>() where T : UiCanvas
		{
			var path = ResourceAttribute.GetPath<UiResourceAttribute>( typeof( T ) );
			var prefab = UiResourcesHelper.Load<GameObject>( path );

			// A missing prefab yields null rather than an exception.
			if( prefab == null )
				return null;

			var newScreen = Object.Instantiate( prefab );

			var screen = newScreen.GetComponent<T>();
			if( screen == null )
				throw new NullReferenceException( "Can't find Component <color=brown>" + typeof( T ).Name + "</color> on prefab: " + prefab.name );

			Object.DontDestroyOnLoad( newScreen );

			return screen;
		}

		private void InitializeCanvas<T>( T uiCanvas ) where T : UiCanvas
		{
			uiCanvas.UpdateSortLayer();

			var canvasComponent = uiCanvas.GetComponent<Canvas>();
			if( canvasComponent.renderMode == RenderMode.ScreenSpaceCamera )
			{
				// Screen-space-camera canvases are drawn by the UI manager's camera.
				canvasComponent.worldCamera = uiManager.UiCamera;
				canvasComponent.planeDistance = 100;
			}

			uiCanvas.UiManager = uiManager;

			// Restores the path saved by CreateCanvas or by DestroyAllCanvases without clearPaths.
			if( CanvasPaths.ContainsKey( uiCanvas.GetType().FullName ) )
				uiCanvas.UiPath = CanvasPaths.GetValueOrDefault( uiCanvas.GetType().FullName );

			uiCanvas.Initialize();
		}

		public void DestroyCanvas<T>() where T : UiCanvas
		{
			var canvas = FindCanvas<T>();

			if( canvas != null )
				canvas.Destroy();
		}

		public void DestroyCanvas( UiCanvas uiCanvas )
		{
			if( uiCanvas == null )
				throw new ArgumentNullException( "uiCanvas" );

			// Removed from the list before the event and the destruction, so handlers and the
			// visibility checks no longer see it.
			canvasList.Remove( uiCanvas );

			UiManager.RaiseUiEvent( new UiCanvasDestroyedEvent() { uiCanvas = uiCanvas } );

			Object.DestroyImmediate( uiCanvas.gameObject );

			// The back button's own removal does not re-run the back-button check, and likewise
			// the top panel for its check.
			if( !( uiCanvas is UiBackButton ))
				UpdateBackButtonVisibility();

			if( !(uiCanvas is UiTopPanel ))
				UpdateTopPanelVisibility();
		}

		private void UpdateBackButtonVisibility()
		{
			// Only the newest canvas that does not ignore the back button decides; for example
			// with [A ignored, B enabled, C ignored], B wins, so the city map UI is hidden and the
			// button ensured. An empty list or all-ignored list takes the else branch. Creating
			// the button goes through CreateCanvas, which runs this check again after the button
			// is already in canvasList.
			if (canvasList.Any(c => !c.BackButtonIsIgnored) && (canvasList.Last(c => !c.BackButtonIsIgnored).BackButtonIsEnabled))
			{
				var cityMap = FindCanvas<UiCityMapCanvas>();
				if (cityMap != null)
					cityMap.HideUi();
				GetOrCreateCanvas<UiBackButton>();
			}
			else
			{
				var cityMap = FindCanvas<UiCityMapCanvas>();
				if (cityMap != null)
					cityMap.ShowUi();
				DestroyCanvas<UiBackButton>();
			}
		}

		private void UpdateTopPanelVisibility()
		{
			// Same rule as the back button, using the top-panel flags of the newest non-ignoring
			// canvas.
			if( canvasList.Any(c => !c.TopPanelIsIgnored ) && (canvasList.Last( c => !c.TopPanelIsIgnored ).TopPanelIsEnabled))
				GetOrCreateCanvas<UiTopPanel>();
			else
				DestroyCanvas<UiTopPanel>();
		}

		public void OnEvent( IEvent eventObject )
		{
			// Iterates a copy so canvases that create or destroy canvases while handling the event
			// do not change the list being enumerated.
			var canvasList = new List<UiCanvas>();
			canvasList.AddRange( this.canvasList );

			foreach( var uiScreen in canvasList.Where( c => !c.IsDestroyed ) )
				uiScreen.OnEvent( eventObject );

			if( UiConnectionIndicator != null )
				UiConnectionIndicator.OnEvent( eventObject );
		}

		public void DestroyAllCanvases( bool clearPaths )
		{
			foreach( var canvas in canvasList )
			{
				// Self-destructing canvases are left alive and stay in the list.
				if( canvas.SelfDestruction )
					continue;

				canvas.UiManager = null;

				if( clearPaths )
					CanvasPaths.Remove( canvas.GetType().FullName );
				else
					CanvasPaths.AddOrUpdate( canvas.GetType().FullName, canvas.UiPath );

				canvas.Destroy();
			}
			// Removal happens after the loop because removing during foreach would invalidate the
			// enumerator.
			canvasList.RemoveAll( c => !c.SelfDestruction );
		}

		public bool TryDestroyAllPopups()
		{
			// ToList snapshots the popups before any is destroyed; the result says whether any
			// were found.
			var popups = canvasList.Where( c => c.IsPopUp && c.IsDestroyable ).ToList();
			foreach( var canvas in popups )
				canvas.Destroy();

			return popups.Any();
		}

		public bool TryDestroyLastPopup()
		{
			// Only the most recently added destroyable popup is removed.
			var canvas = canvasList.LastOrDefault( c => c.IsPopUp && c.IsDestroyable );
			if( canvas == null )
				return false;
			canvas.Destroy();
			return true;
		}

		public void EachSecondUpdate()
		{
			foreach( var uiCanvas in canvasList )
				uiCanvas.EachSecondUpdate();

			UiConnectionIndicator.EachSecondUpdate();
		}

		public bool IsUiRaycasted()
		{
			// All raycasters add to this one list, so a hit from the indicator or any earlier
			// canvas makes the next check true and ends the loop.
			var raycastResults = new List<RaycastResult>();

			var raycaster = UiConnectionIndicator.Raycaster;
			var pointerEventData = new PointerEventData( EventSystem.current );
			pointerEventData.position = Input.mousePosition;
			raycaster.Raycast( pointerEventData, raycastResults );

			foreach( var uiCanvas in canvasList )
			{
				var graphicRaycaster = uiCanvas.Raycaster;
				pointerEventData = new PointerEventData( EventSystem.current );
				pointerEventData.position = Input.mousePosition;
				graphicRaycaster.Raycast( pointerEventData, raycastResults );

				if( raycastResults.Any() )
					return true;
			}

			return false;
		}

		public UiTutorialBlockScreen GetOrCreateTutorialLock()
		{
			return GetOrCreateCanvas<UiTutorialBlockScreen>();
		}

		public T CreateNewPopup<T>() where T : UiCanvas {
			// Always makes a new instance, even if one of this type exists.
			return CreateCanvas<T>( null, true );
		}

		/// <summary>
		/// Returns whether a canvas of type T was found, whether or not it was already hidden.
		/// </summary>
		public bool TryToHideCanvas<T>() where T : UiCanvas {
			var uiCanvas = FindCanvas<T>();
			if (uiCanvas != null)
				uiCanvas.Hide(false);
			return uiCanvas != null;
		}

		public bool TryToShowCanvas<T>() where T : UiCanvas {
			var uiCanvas = FindCanvas<T>();
			if (uiCanvas != null)
				uiCanvas.Show(false);
			return uiCanvas != null;
		}
		/// <summary>
		/// Toggling Interactable leaves the canvas visible; the result only says whether one was
		/// found.
		/// </summary>
		public bool TryDisableRaycastCanvas<T>() where T : UiCanvas {
			var uiCanvas = FindCanvas<T>();
			if (uiCanvas != null) {
				uiCanvas.Interactable = false;
			}
			return uiCanvas != null;
		}
		public bool TryEnableRaycastCanvas<T>() where T : UiCanvas {
			var uiCanvas = FindCanvas<T>();
			if (uiCanvas != null) {
				uiCanvas.Interactable = true;
			}
			return uiCanvas != null;
		}
	}
}
