/*
 * Shows the armory screen. A main tab bar switches between weapons and weapon modifications. Under
 * weapons, a row of weapon-type tabs picks which owned weapons are listed, along with the
 * playcards that could take a weapon of that type. Tab callbacks rebuild the backing lists in
 * UpdateWeapons and UpdateModifications, then fill pooled slot widgets for the current page; page
 * buttons call back into UpdateMethod or UpdatePlaycards. The field currentWeaponsType switches
 * between the two views, with zero meaning modifications, and the chosen type and weapons page are
 * kept in static fields across canvas instances.
 */
namespace Assets.Scripts.Game.UI.Canvases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Canvas;
    using Assets.Scripts.Game.UI.Common.Tabs;
    using Assets.Scripts.Game.UI.DataOwner.Components.Drag;
    using Assets.Scripts.Game.UI.DataOwner.Components.Items;
    using Assets.Scripts.Game.UI.DataOwner.Components.Playcards;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using Assets.Scripts.Game.UI.Helpers;
    using Assets.Scripts.Game.UI.Utils;
    using Evrino.MadDogs.GameParameters;
    using Evrino.MadDogs.Artemis;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Events;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    [UiResource("Armory/UiArmory")]
    [UiTopPanelDisabled]
    public class UiArmory : UiCanvas
    {
        /// <summary>
        /// Tab ids; OnTabSelected, OnLeftTabSelected and OnEvent compare the selected main tab's Id
        /// against these strings.
        /// </summary>
        private const string Weapons = "Weapons";
        private const string Modificators = "Modificators";

        [SerializeField]
        private UiSimpleTab simpleTab;

        [SerializeField]
        private UiWeaponSpecializationTab iconTab;

        [SerializeField]
        private UiItemDataOwner itemDataOwner;

        private UiTabPanel<UiTab> mainTabPanel;

        private UiTabPanel<UiTab> typesTabPanel;

        /// <summary>
        /// Backing lists rebuilt by UpdateModifications and UpdateWeapons. The paginations cut
        /// pages out of them, so they must be refreshed before a page is filled.
        /// </summary>
        private readonly List<Entity> modifications = new List<Entity>();

        private readonly List<Entity> weaponList = new List<Entity>();

        [SerializeField]
        private UiItemDataOwner modificationDataOwner;

        [SerializeField]
        private UiPlaycardDataOwner playcardDataOwner;

        [SerializeField]
        private HorizontalLayoutGroup playcardsLayoutGroup;

        [SerializeField]
        private HorizontalLayoutGroup itemsLayoutGroup;

        [SerializeField]
        private Text title;

        private UiPool<UiItemDataOwner> itemsList;

        private UiPool<UiItemDataOwner> modificationsList;

        private UiPool<UiPlaycardDataOwner> playcardsList;

        [SerializeField]
        private Button leftButton;

        [SerializeField]
        private Button rightButton;

        [SerializeField]
        private Button leftModifiersButton;

        [SerializeField]
        private Button rightModifiersButton;

        [SerializeField]
        private Button leftPlaycardsButton;

        [SerializeField]
        private Button rightPlaycardsButton;

        private readonly UiPagination weaponsPagination = new UiPagination();

        private readonly UiPagination modsPagination = new UiPagination();

        private readonly UiPagination playcardsPagination = new UiPagination();

        /// <summary>
        /// Weapon type whose list is shown. FillWeapons sets it and OnTabSelected resets it to
        /// zero, which UpdateMethod reads as the modifications view.
        /// </summary>
        private WeaponType currentWeaponsType;

        /// <summary>
        /// Playcards that can take a weapon of the current type; rebuilt only in UpdateWeapons.
        /// </summary>
        private List<Entity> playcards;

        /// <summary>
        /// Static, so the weapons page and type outlive this canvas instance: Destroy writes them
        /// and LoadSaved reads them on the next Initialize.
        /// </summary>
        private static int savedPage;

        private static WeaponType savedWeaponType;

        public override void Initialize()
        {
            base.Initialize();
            typesTabPanel = new UiTabPanel<UiTab>(iconTab);
            typesTabPanel.OnTabSelected = OnLeftTabSelected;
            typesTabPanel.OnClick.AddListener(OnTabClicked);

            mainTabPanel = new UiTabPanel<UiTab>(simpleTab);
            // The Modificators tab is always listed, but it is marked inactive when no owned item
            // is a weapon modification.
            var data = new List<IUiData>
            {
                new UiSimpleTabData {Id = Weapons, Title = Localization.WeaponsTitle()},
                GameWorld.Strategy.Items.List(IsModification).Any()
                    ? new UiSimpleTabData
                    {
                        Id = Modificators,
                        Title = Localization.WeaponsModificationsTitle(),
                        ActiveState = true
                    }
                    : new UiSimpleTabData
                    {
                        Id = Modificators,
                        Title = Localization.WeaponsModificationsTitle(),
                        ActiveState = false
                    }
            };
            mainTabPanel.SetData(data);
            mainTabPanel.OnTabSelected = OnTabSelected;
            mainTabPanel.OnClick.AddListener(OnTabClicked);

            // Weapons per page is as many item widgets of this minimum width as fit in the items
            // row; modifications use a fixed page of four.
            var itemWidth = itemDataOwner.GetComponent<LayoutElement>().minWidth;
            var itemsMaxCards = itemsLayoutGroup.GetMaxCardsCount(itemWidth, 0, LayoutPaddingMode.SplitSpacingOnPaddings);
            weaponsPagination.Init(leftButton, rightButton, UpdateMethod, itemsMaxCards);

            modsPagination.Init(leftModifiersButton, rightModifiersButton, UpdateMethod, 4);

            var playcardMinWidth = playcardDataOwner.GetComponent<LayoutElement>().minWidth;
            var playcardsMaxCards = playcardsLayoutGroup.GetMaxCardsCount(playcardMinWidth, 40, LayoutPaddingMode.DropToZero);
            playcardsPagination.Init(leftPlaycardsButton, rightPlaycardsButton, UpdatePlaycards, playcardsMaxCards);

            // Slot widgets are reused from pools built on the serialized prototypes; each fill
            // resets a pool and takes elements in order.
            itemsList = new UiPool<UiItemDataOwner>(itemDataOwner);
            modificationsList = new UiPool<UiItemDataOwner>(modificationDataOwner);
            playcardsList = new UiPool<UiPlaycardDataOwner>(playcardDataOwner, false);

            // The tab handlers fill the pools and paginations, so these are created first.
            // LoadSaved then replaces the default selection when a previous visit left a
            // non-default state.
            mainTabPanel.SetSelection(0);
            LoadSaved();
        }

        private void OnTabClicked()
        {
            SoundManager.PlayUiSound(UiSound.ArmoryTab);
        }

        /// <summary>
        /// Shared page-change callback for the weapons and modifications paginations; a nonzero
        /// currentWeaponsType means the weapons view is open.
        /// </summary>
        private void UpdateMethod()
        {
            if (currentWeaponsType != 0)
            {
                FillWeapons(currentWeaponsType);
            }
            else
            {
                FillModifications();
            }
        }

        private void OnLeftTabSelected(IUiData data)
        {
            // Type tabs are ignored while the modifications view is open. Tab Ids are WeaponType
            // names written by GetTabData, so Enum.Parse turns them back into the type.
            if (mainTabPanel.GetSelectedTab().Data.Id == Weapons)
            {
                var type = (WeaponType)Enum.Parse(typeof(WeaponType), data.Id);
                UpdateWeapons(type);
                // After a type change, both the weapons and the playcards paginations are dropped
                // back.
                DropPages();
            }
        }

        private void OnTabSelected(IUiData data)
        {
            // Cleared on every main tab change. The Weapons branch gets a type again once a type
            // tab is selected and FillWeapons runs.
            currentWeaponsType = 0;
            var listData = new List<IUiData>();

            switch (data.Id)
            {
                case Weapons:
                    // Seven type tabs in this fixed order; SetDataAndSelectSmart then picks one of
                    // them.
                    listData.Add(GetTabData(WeaponType.Melee));
                    listData.Add(GetTabData(WeaponType.Club));
                    listData.Add(GetTabData(WeaponType.Knife));
                    listData.Add(GetTabData(WeaponType.Pistol));
                    listData.Add(GetTabData(WeaponType.MachineGun));
                    listData.Add(GetTabData(WeaponType.Shotgun));
                    listData.Add(GetTabData(WeaponType.Sniper));
                    SetDataAndSelectSmart(listData);

                    DropPages();
                    break;

                case Modificators:
                    UpdateModifications();
                    playcardsList.Reset();
                    playcardsPagination.Disable();
                    // An empty list clears the type tab row, since types only apply to weapons.
                    typesTabPanel.SetData(listData);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(data.Id);
            }
        }

        private void DropPages()
        {
            weaponsPagination.DropPage();
            playcardsPagination.DropPage();
        }

        private void SetDataAndSelectSmart(List<IUiData> listData)
        {
            typesTabPanel.SetData(listData);
            // Count is a string, so it is compared with "0". Example: Melee "0", Club "2", Knife
            // "1" selects Club; if every count is "0", index 0 (Melee) is selected.
            var tab = listData.FirstOrDefault(i => ((UiWeaponSpecializationTabData)i).Count != "0");
            if (tab != null)
            {
                typesTabPanel.TrySetSelection(tab);
            }
            else
            {
                typesTabPanel.TrySetSelection(0);
            }
        }

        private UiWeaponSpecializationTabData GetTabData(WeaponType weapontype, int width = 190)
        {
            var uiEquipmentType = weapontype.GetUiEquipmentType();
            var data = new UiWeaponSpecializationTabData
            {
                Id = weapontype.ToString(),
                Icon = uiEquipmentType.GetUiEquipmentTypeIcon(),
                Width = width,
                Count = GetCount(weapontype).ToString()
            };
            return data;
        }

        private int GetCount(WeaponType type)
        {
            // Counts owned weapons whose template type matches. It runs once per tab each time the
            // Weapons tab is built.
            return GameWorld.Strategy.Items.ListWeapons(e => GameData.GetWeaponTemplate(e.GetComponent<WeaponComponent>().TemplateId).Type == type).Count();
        }

        private bool CanEquipItem(Entity entity, WeaponType type)
        {
            // A playcard qualifies only if its template specialization equals the type and the
            // slot for that type is empty. Ranged types check the range weapon slot and the others
            // check the melee slot, with an id of 0 counting as empty.
            var isRange = type.IsItRangedType();
            var playcard = entity.GetComponent<PlaycardComponent>();
            var template = GameData.GetPlaycardTemplate(playcard.TemplateId);
            var sameSpecialization = template.WeaponSpecialization == type;
            if (isRange)
            {
                return playcard.RangeWeaponItemId == 0 && sameSpecialization;
            }

            return playcard.MeleeWeaponItemId == 0 && sameSpecialization;
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);
            if (eventObject is ItemEquipedEvent || eventObject is ItemUnequipedEvent)
            {
                // Equipping or unequipping changes which playcards have a free slot. The lists are
                // rebuilt and the current page refilled, but only in the weapons view.
                if (mainTabPanel.GetSelectedTab().Data.Id == Weapons)
                {
                    UpdateWeapons(currentWeaponsType);
                    FillWeapons(currentWeaponsType);
                    UpdatePlaycards();
                }
            }
            else if (eventObject is WeaponModificationInstalledEvent)
            {
                if (mainTabPanel.GetSelectedTab().Data.Id == Modificators)
                {
                    UpdateModifications();
                }
            }
            else if (eventObject is WeaponModificationScrappedEvent)
            {
                if (mainTabPanel.GetSelectedTab().Data.Id == Modificators)
                {
                    UpdateModifications();
                }
            }
            else if(eventObject is ItemsChangedEvent)
            {
                var eventItemsChanged = (ItemsChangedEvent)eventObject;
                // Changes to the RealMoney template show no popup; other changes with
                // AttemptedValue above zero show a reward popup.
                if (eventItemsChanged.ItemTemplateId == "RealMoney")
                {
                    return;
                }
                if (eventItemsChanged.AttemptedValue > 0)
                {
                    UiManager.PopUpHelper.ShowReward(eventItemsChanged);
                }
            }
        }

        private void UpdatePlaycards()
        {
            playcardsList.Reset();
            // Fills the current page, then pads with empty slots until the page is full. Example:
            // with 5 per page and 3 playcards on this page, the page shows 3 filled and 2 empty
            // slots.
            foreach (var e in playcardsPagination.Cut(playcards))
            {
                var dataOwner = playcardsList.GetNextElement();
                dataOwner.Entity = e;
            }
            while (playcardsList.ActiveElementsCount < playcardsPagination.MaxCountOnPage)
            {
                var dataOwner = playcardsList.GetNextElement();
                dataOwner.Entity = null;
            }

            title.text = Localization.AllowedForPlaycardsTitle();
        }

        private void LoadSaved()
        {
            // Restores only when there is something beyond the default: a nonzero page, or a saved
            // type other than 0 or Melee. The page is clamped to MaxPages, so saved page 5 with
            // MaxPages 3 sets page 3.
            if (savedPage != 0 || (savedWeaponType != 0 && savedWeaponType != WeaponType.Melee))
            {
                typesTabPanel.SetSelection(savedWeaponType.ToString());
                weaponsPagination.SetPage(weaponsPagination.MaxPages <= savedPage ? weaponsPagination.MaxPages : savedPage);
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            // In the modifications view currentWeaponsType is zero, so zero is what gets saved.
            savedWeaponType = currentWeaponsType;
            savedPage = weaponsPagination.CurrentPage;
        }

        private void UpdateWeapons(WeaponType type)
        {
            weaponList.Clear();
            weaponList.AddRange(GetWeaponsList(type));
            // Page counts are recalculated from the new list sizes before FillWeapons cuts a page.
            weaponsPagination.CalculateMaxPages(weaponList.Count);

            // Eligible playcards must pass CanEquipItem and also have a template visibility of
            // CanEquip.
            playcards = GameWorld.Strategy.Items.ListPlaycards(e => CanEquipItem(e, type)).Where(e => GameData.GetPlaycardTemplate(e.GetComponent<PlaycardComponent>().TemplateId).Visibility == PlaycardTemplateVisibility.CanEquip).ToList();
            playcardsPagination.CalculateMaxPages(playcards.Count);

            FillWeapons(type);
        }

        private void FillWeapons(WeaponType type)
        {
            // Showing weapons clears the modification slots and disables their pagination, since
            // the two views share the screen.
            currentWeaponsType = type;
            itemsList.Reset();
            modificationsList.Reset();
            modsPagination.Disable();
            foreach (var e in weaponsPagination.Cut(weaponList))
            {
                var dataOwner = itemsList.GetNextElement();
                dataOwner.Entity = e;
            }

            // Empty slots keep the page at a fixed count of weapon widgets.
            while (itemsList.ActiveElementsCount < weaponsPagination.MaxCountOnPage)
            {
                var dataOwner = itemsList.GetNextElement();
                dataOwner.Entity = null;
            }
            // Playcards are refilled with every weapons page.
            UpdatePlaycards();
        }

        private List<Entity> GetWeaponsList(WeaponType type)
        {
            return GameWorld.Strategy.Items.ListWeapons(e => GameData.GetWeaponTemplate(e.GetComponent<WeaponComponent>().TemplateId).Type == type).ToList();
        }

        private void UpdateModifications()
        {
            // The reverse of FillWeapons: weapon and playcard slots are cleared and their
            // paginations disabled.
            itemsList.Reset();
            weaponsPagination.Disable();

            modifications.Clear();
            playcardsList.Reset();
            playcardsPagination.Disable();

            modifications.AddRange(GameWorld.Strategy.Items.List(IsModification));
            modsPagination.CalculateMaxPages(modifications.Count);
            // The playcards title is cleared, since no playcards are shown in this view.
            title.text = string.Empty;

            // Only the backing list and page state are set here. FillModifications fills the slots
            // through UpdateMethod while currentWeaponsType is zero.
            modsPagination.DropPage();
        }

        private void FillModifications()
        {
            modificationsList.Reset();
            foreach (var e in modsPagination.Cut(modifications))
            {
                var element = modificationsList.GetNextElement();
                element.Entity = e;
            }
            while (modificationsList.ActiveElementsCount < modsPagination.MaxCountOnPage)
            {
                var element = modificationsList.GetNextElement();
                element.Entity = null;
            }
        }

        private bool IsModification(Entity entity)
        {
            var id = entity.GetComponent<ItemComponent>().TemplateId;
            var template = GameData.GetItemTemplate(id);
            return template.Type == ItemType.WeaponModification;
        }

        public override void ShowTutorial(TutorialStep step)
        {
            base.ShowTutorial(step);
            if (step == TutorialStep.WeaponEquip)
            {
                // During the weapon-equip step the info buttons are removed; Destroy on a
                // component removes only that component, not its game object.
                foreach (var button in GetComponentsInChildren<UiPlaycardInfoButtonComponent>())
                {
                    Destroy(button);
                }
                foreach (var button in GetComponentsInChildren<UiItemInfoButtonComponent>())
                {
                    Destroy(button);
                }
                // Highlights the first playcard with a free range slot and the first unequipped
                // weapon. First throws if the pools hold no such element. The drag phantom is
                // wrapped onto the canvas along with them.
                var playcard = playcardsList.First(p => p.PlaycardComponent.RangeWeaponItemId == 0).gameObject;
                var item = itemsList.First(i => !i.Entity.HasComponent<EquipedItemComponent>()).gameObject;
                playcard.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
                item.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
                WrapElementsToCanvas(
                    playcard,
                    item,
                    playcardDataOwner.GetComponentInChildren<UiDragComponent>().PhantomDataOwner.gameObject);

            }
            else
            {
                // Any other step hides every tutorial highlight in this canvas.
                foreach (var highLight in GetComponentsInChildren<UiTutorialHighLight>())
                {
                    highLight.gameObject.Disable();
                }
            }
        }
    }
}
