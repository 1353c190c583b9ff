/*
 * Shows the player's cars as a selectable list of tabs, with a detail card for the chosen car, a
 * pop-up description panel and garage tutorial steps. Initialize builds the tab panel from the
 * carTab template, wires the selection and click handlers, and fills it through UpdateMyCars.
 * UpdateMyCars reads cars from FakeWorld or GameWorld, puts squad cars first and selects the first
 * tab, and that selection points the card at the car's entity. OnEvent rebuilds the whole list
 * after a sale, but only refreshes the card and the existing tabs when squad membership changes.
 * In the tutorial, ShowTutorial hooks FirstStep to the dialog's OK button, and FirstStep hooks
 * NextStep to the highlighted tab's button, so the three run in that order.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Components.Cars;
using Assets.Scripts.Game.UI.DataOwner.Components.Items;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Garage/UiGarage")]
    public class UiGarage : UiCanvas
    {
        [SerializeField]
        private UiItemTab carTab;
        [SerializeField]
        private UiItemDataOwner card;
        [SerializeField]
        private GameObject buttonsGameObject;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private Button showCarDescription;
        [SerializeField]
        private GameObject carDescription;

        private UiTabPanel<UiTab> myCars;

        /// <summary>
        /// When not null, GetCars lists cars from this world instead of the canvas's GameWorld.
        /// </summary>
        public Evrino.MadDogs.Game.GameWorld FakeWorld;

        public override void Initialize()
        {
            base.Initialize();
            myCars = new UiTabPanel<UiTab>(carTab, false);

            myCars.OnTabSelected = OnMyCarSelected;
            myCars.OnClick.AddListener(OnShopSlotClicked);
            showCarDescription.onClick.AddListener(ShowCarDescription);

            // Fills the list once at startup; later rebuilds come from OnEvent and
            // UpdateCarsFromOtherPlaces.
            UpdateMyCars();
        }

        private void ShowCarDescription()
        {
            // The description is not opened while a UiConfirm canvas is present.
            if (UiCanvasManager.FindCanvas<UiConfirm>() != null) return;
            SoundManager.PlayUiSound(UiSound.ItemInfoButton);
            // The next click anywhere closes the panel, and CloseCarDescription removes this
            // listener so it fires only once per opening.
            UiManager.AddAnyClickListener(CloseCarDescription);
            carDescription.Enable();

            // The panel has its own Canvas, so it copies this canvas's render mode, camera and
            // sorting layer to draw in the same space and layer as the garage.
            var descriptionCanvas = carDescription.GetComponent<Canvas>();
            var canvas = GetComponent<Canvas>();
            descriptionCanvas.renderMode = canvas.renderMode;
            descriptionCanvas.worldCamera = canvas.worldCamera;
            descriptionCanvas.sortingLayerID = canvas.sortingLayerID;
        }

        private void CloseCarDescription()
        {
            // Both are checked because this can run after the canvas or panel is gone; Unity's
            // bool test on carDescription is false once the object is destroyed.
            if (UiManager != null)
                UiManager.RemoveAnyClickListener(CloseCarDescription);

            if (carDescription)
                carDescription.Disable();
        }

        private void OnShopSlotClicked()
        {
            SoundManager.PlayUiSound(UiSound.ShopItemChoise);
        }


        private void OnMyCarSelected(IUiData data)
        {
            // The cast relies on every tab holding a UiItemData, as UpdateMyCars builds them.
            var unboxedData = (UiItemData) data;
            card.Entity = unboxedData.Entity;
        }

        private void UpdateMyCars()
        {
            var cars = GetCars();
            // List.Sort is not stable, so cars with the same squad status may swap places between
            // rebuilds.
            cars.Sort(CarComparer);

            myCars.DropSelection();
            myCars.SetData(cars.Select(e => new UiItemData
            {
                Id = e.GetComponent<CarComponent>().TemplateId,
                Entity = e,
            }).Cast<IUiData>(), true);

            // A value of 1 scrolls the list back to the top.
            scrollRect.verticalNormalizedPosition = 1f;

            // With no cars there is no tab at index 0, so the card is hidden instead of showing
            // stale data.
            if (!myCars.TrySetSelection(0))
                card.gameObject.Disable();
        }

        private List<Entity> GetCars()
        {
            var world = FakeWorld ?? GameWorld;
            return world.Strategy.Items.ListCars().ToList();
        }

        /// <summary>
        /// Orders squad cars before the rest: if x is in the squad and y is not, it returns -1 and
        /// x comes first; if only y is, it returns 1; if both match, it returns 0.
        /// </summary>
        private int CarComparer(Entity x, Entity y)
        {
            if (x.GetComponent<CarComponent>().IsInSquad == y.GetComponent<CarComponent>().IsInSquad)
                return 0;
            if (y.GetComponent<CarComponent>().IsInSquad)
                return 1;
            return -1;
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            // A sale changes which cars exist, so the list is rebuilt; a squad change only changes
            // how existing entries look.
            if (eventObject is ItemWasSoldEvent)
            {
                UpdateMyCars();
            }
            else if (eventObject is CarAddedToSquadEvent || eventObject is CarRemovedFromSquadEvent)
            {
                card.OnDataUpdated();
                // Each pooled tab is cast to UiItemTab so its data owner can redraw the new squad
                // state.
                foreach (UiItemTab uiItemTab in myCars.TabPool)
                {
                    uiItemTab.DataOwner.OnDataUpdated();
                }
            }
        }


        public void HideButtons()
        {
            buttonsGameObject.Disable();
        }

        public void UpdateCarsFromOtherPlaces()
        {
            UpdateMyCars();
        }


        public override void ShowTutorial(TutorialStep step)
        {
            base.ShowTutorial(step);
            // The sell button, found even when inactive, is hidden for every tutorial step.
            GetComponentInChildren<UiItemSellButton>(true).gameObject.Disable();

            if (step == TutorialStep.Garage)
            {
                var dialog = UiCanvasManager.GetOrCreatePopup<UiTutorialDialogue>();
                // FirstStep runs only after the player confirms the dialog.
                dialog.OnOkClickedEvent.AddListener(FirstStep);
                dialog.ShowTutorial(TutorialStep.GarageGarage);
                dialog.UpdateSkipWith(Evrino.MadDogs.GameParameters.DialogueSkipWith.Menu);
                dialog.NextStepAvailable = false;
            }
            else if (step == TutorialStep.Comics)
            {
                var dialog = UiCanvasManager.GetOrCreatePopup<UiTutorialDialogue>();
                dialog.ShowTutorial(TutorialStep.GarageGarage2);
            }
        }

        private void FirstStep()
        {
            // Because squad cars are sorted first, the last tab is a car outside the squad
            // whenever one exists.
            var myItem = myCars.GetTabs().Last().gameObject;
            myItem.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();

            WrapElementsToCanvas(myItem);

            myItem.GetComponentInChildren<UiButton>().onClick.AddListener(NextStep);
        }

        private void NextStep()
        {
            var myItem = myCars.GetTabs().Last().gameObject;
            myItem.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Disable();
            // Turning off the tab's raycaster stops it from taking further clicks, so NextStep is
            // not triggered again through it.
            myItem.GetComponent<GraphicRaycaster>().enabled = false;

            // The set-to-squad button is searched for even when inactive and becomes the next
            // highlighted target.
            var setButton = GetComponentInChildren<UiCarSetToSquadButton>(true).gameObject;
            Highlight(setButton);

            WrapElementsToCanvas(setButton, myItem, card.gameObject);
        }

    }
}
