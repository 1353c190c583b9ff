/*
 * A pick-a-car popup. It lists cars that are not occupied and not in a squad, leaves out those
 * with the template id set through SetCurrentCar, and shows them in pages sized to fit the layout.
 * The arrow buttons move the page between 1 and maxPages and refill the tabs. Selecting a tab
 * stores its entity, and the choose button passes that entity to OnChoiseAction and destroys the
 * canvas. UpdateCars runs from Initialize and again from SetCurrentCar.
 */
namespace Assets.Scripts.Game.UI.Canvases {
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.Events;
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Canvas;
    using Assets.Scripts.Game.UI.Common.Tabs;
    using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
    using Assets.Scripts.Game.UI.Items;
    using Evrino.MadDogs.Artemis;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.Game.Components.Strategy;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    [UiResource("Informant/UiInformantCarChoise")]
    [UiBackButtonDisabled]
    public class UiInformantCarChoise : UiCanvas {

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button choiseButton;

        [SerializeField]
        private UiItemTab carTab;

        [SerializeField]
        private HorizontalLayoutGroup carsLayoutGroup;

        [SerializeField]
        private Button leftButton;

        [SerializeField]
        private Button rightButton;

        /// <summary>
        /// Set by the opener; OnChoiseClicked invokes it with no null check.
        /// </summary>
        [NonSerialized]
        public Action<Entity> OnChoiseAction;

        private UiTabPanel<UiTab> carsTabPanel;

        private Entity car;

        /// <summary>
        /// How many car tabs fit in the layout group at the tab's minimum width; set once in
        /// Initialize.
        /// </summary>
        private int maxCountOnPage;

        private int currentPage = 1;

        private int maxPages = 1;

        private List<Entity> cars;

        /// <summary>
        /// Template id to exclude from the list; it is unset until SetCurrentCar is called.
        /// </summary>
        private string currentCarSelected;

        public override void Initialize() {
            base.Initialize();
            carsTabPanel = new UiTabPanel<UiTab>(carTab, true);

            carsTabPanel.OnTabSelected = OnCarSelected;
            carsTabPanel.OnClick.AddListener(OnCarClicked);

            closeButton.onClick.AddListener(Destroy);
            choiseButton.onClick.AddListener(OnChoiseClicked);

            maxCountOnPage = carsLayoutGroup.GetMaxCardsCount(carTab.GetComponent<LayoutElement>().minWidth);

            leftButton.onClick.AddListener(OnLeftClicked);
            rightButton.onClick.AddListener(OnRightClicked);

            UpdateCars();
        }

        /// <summary>
        /// Rebuilds the list without this template and goes back to page 1.
        /// </summary>
        public void SetCurrentCar(string carTemplateId)
        {
            currentCarSelected = carTemplateId;
            UpdateCars();
        }

        private void OnRightClicked()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            currentPage++;
            if (currentPage > maxPages)
                currentPage = maxPages;
            UpdateButtons();
            FillCars();
        }

        private void OnLeftClicked()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            currentPage--;
            if (currentPage < 1)
                currentPage = 1;
            UpdateButtons();
            FillCars();
        }

        private void UpdateButtons()
        {
            // With a single page both arrows are disabled.
            leftButton.interactable = currentPage != 1;
            rightButton.interactable = currentPage != maxPages;
        }

        private void OnCarClicked() {
            SoundManager.PlayUiSound(UiSound.InformantChoiseCarChoise);
        }

        private void OnChoiseClicked() {
            SoundManager.PlayUiSound(UiSound.InformantChoiseApplyChoise);
            OnChoiseAction(car);
            Destroy();
        }

        private void OnCarSelected(IUiData data) {
            UiItemData itemData = (UiItemData)data;
            car = itemData.Entity;
        }

        private void UpdateCars()
        {
            cars = GameWorld.Strategy.Items.ListCars(ItemsFilter.IsNotOccupied)
                .Where(e => { return e.GetComponent<CarComponent>().IsInSquad == false; })
                .ToList();

            List<Entity> filtedCars = new List<Entity>();

            foreach (Entity car in cars)
            {
                if (car != null)
                {
                    CarComponent carComponent = GameWorld.Strategy.Items.GetCar(car);
                    if (carComponent.TemplateId == currentCarSelected)
                        filtedCars.Add(car);
                }
            }

            // Removal happens after the scan, because changing cars while iterating it would
            // throw.
            foreach (Entity car in filtedCars)
                cars.Remove(car);

            int count = cars.Count;

            // Example: 7 cars at 3 per page gives 7/3 = 2.33, rounded up to 3 pages. With 0 to 3
            // cars there is 1 page.
            if (count > maxCountOnPage)
            {
                float tempCeil = (float)count / (float)maxCountOnPage;
                maxPages = Mathf.CeilToInt(tempCeil);
            }
            else
            {
                maxPages = 1;
            }

            currentPage = 1;
            FillCars();
            UpdateButtons();
        }

        private void FillCars()
        {
            // Example: page 2 at 3 per page skips 3 cars and takes the next 3.
            var cardsForDisplay = cars.Skip((currentPage - 1) * maxCountOnPage).Take(maxCountOnPage).ToList();

            // Pads with null entities so every page has maxCountOnPage slots; a last page with 1
            // car gets 2 empty slots.
            while (cardsForDisplay.Count < maxCountOnPage)
                cardsForDisplay.Add(null);

            var data = cardsForDisplay.Select(e => new UiItemData() { Entity = e }).ToList();
            carsTabPanel.SetData(data.Cast<IUiData>(), true);
            // Selects the first slot, so car is set on each refill without a click.
            carsTabPanel.TrySetSelection(0);
        }

    }
}
