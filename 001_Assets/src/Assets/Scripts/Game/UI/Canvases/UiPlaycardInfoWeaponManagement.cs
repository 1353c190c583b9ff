/*
 * Lets the player change the weapons in a playcard's two slots, melee (0) and ranged (1), from
 * owned weapon items. The caller sets the static Entity, and may set SlotToSelect, before
 * Initialize runs. Picking a slot tab in equipedWeaponsTabPanel fills weaponCard with the equipped
 * weapon or a default template, then calls SetItems, which rebuilds weaponsTabPanel through
 * SetWeapons. That list is filtered by the slot's weapon type and by CheckEqipability. Update
 * keeps reselecting SlotToSelect while no slot tab is selected, and OnEvent refreshes the data
 * owners, or rebuilds the list, after equip, modification, upgrade and scrap events.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("PlaycardInfo/UiPlaycardWeaponManagement")]
    public class UiPlaycardInfoWeaponManagement : UiCanvas
    {
        [SerializeField] private UiWeaponTab meleeTab;
        [SerializeField] private UiWeaponTab rangedTab;
        [SerializeField] private UiWeaponDataOwner weaponCard;

        [SerializeField] private UiItemTab weaponTab;

        [SerializeField] private UnityEngine.UI.ScrollRect scrollRect;

        /// <summary>
        /// Wraps the playcard being edited; CheckEqipability and the slot logic read its
        /// PlaycardComponent and specializations.
        /// </summary>
        [SerializeField] private UiPlaycardDataOwner playcardDataOwner;
        /// <summary>
        /// Lists the candidate weapons; picking one previews it in weaponCard.
        /// </summary>
        private UiTabPanel<UiTab> weaponsTabPanel;
        /// <summary>
        /// Holds exactly two tabs, melee then ranged, which map to slot 0 and slot 1.
        /// </summary>
        private UiTabPanel<UiTab> equipedWeaponsTabPanel;

        [SerializeField] private GameObject notifyGameObject;

        [SerializeField]
        private UnityEngine.UI.Button redirectToShopButton;

        [SerializeField]
        private UnityEngine.UI.Text slotWeaponText;

        /// <summary>
        /// Shared by all instances: 0 selects the melee tab and 1 the ranged tab, and
        /// OnEquipedItemSelected writes it back whenever a slot is picked.
        /// </summary>
        [NonSerialized]
        public static int SlotToSelect;
        /// <summary>
        /// Must be assigned before Initialize, which copies it into playcardDataOwner; the scrap
        /// handler copies it again to reload the playcard.
        /// </summary>
        public static Entity Entity;
        /// <summary>
        /// Remembers the last filter so the modification-removed and upgrade events can rebuild the
        /// same list.
        /// </summary>
        private UiEquipmentType currentType;

        public override void Initialize()
        {
            base.Initialize();
            this.playcardDataOwner.Entity = UiPlaycardInfoWeaponManagement.Entity;
            // Clears the preview until a slot is selected.
            this.weaponCard.Entity = null;

            this.notifyGameObject.Disable();

            weaponsTabPanel = new UiTabPanel<UiTab>(this.weaponTab, true);
            weaponsTabPanel.OnTabSelected = OnItemSelected;
            weaponsTabPanel.OnClick.AddListener(this.OnWeaponsClicked);

            // The false flag here differs from the true used for the weapons panel; the ranged tab
            // is appended as the second tab.
            equipedWeaponsTabPanel = new UiTabPanel<UiTab>(this.meleeTab, false);
            equipedWeaponsTabPanel.AddCustomTab(this.rangedTab, false);
            equipedWeaponsTabPanel.OnTabSelected = OnEquipedItemSelected;
            equipedWeaponsTabPanel.OnClick.AddListener(OnSlotClicked);

            this.redirectToShopButton.onClick.AddListener(OnRedirectToShopClicked);
        }

        private void OnWeaponsClicked()
        {
            SoundManager.PlayUiSound(UiSound.WeaponManagementChoiseWeapon);
        }

        private void OnSlotClicked()
        {
            SoundManager.PlayUiSound(UiSound.WeaponManagementChoiseSlot);
        }

        private void OnRedirectToShopClicked()
        {
            SoundManager.PlayUiSound(UiSound.WeaponManagementShopRedirect);
            this.UiManager.UiScreenManager.RedirectTo(UiScreen.UiWeaponStore, null, false, false);
        }

        public void Update()
        {
            // Retries the selection on every frame while no slot tab is selected, so the stored
            // slot ends up selected; after that, this does nothing.
            if (this.equipedWeaponsTabPanel.GetSelectedTab() == null)
            {
                this.equipedWeaponsTabPanel.TrySetSelection(SlotToSelect);
            }
        }

        private void SetItems(UiEquipmentType type)
        {
            // Stored before filtering so later event-driven refreshes reuse it.
            currentType = type;
            switch (type)
            {
                // None and All both fall through to SetWeapons(None), so the list keeps items
                // whose template type is WeaponType.None.
                case UiEquipmentType.None:
                case UiEquipmentType.All:
                    SetWeapons(UiEquipmentType.None);
                    break;
                case UiEquipmentType.Knife:
                case UiEquipmentType.Club:
                case UiEquipmentType.MachineGun:
                case UiEquipmentType.SniperRifle:
                case UiEquipmentType.Pistol:
                case UiEquipmentType.Shotgun:
                    SetWeapons(type);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
            // Stops scroll inertia and jumps back to the top (a normalized position of 1) so a new
            // list never opens mid-scroll.
            this.scrollRect.StopMovement();
            this.scrollRect.verticalNormalizedPosition = 1;
        }

        private void SetWeapons(UiEquipmentType type)
        {
            // A null weaponType means "every non-melee weapon"; any other value means an exact
            // template type match.
            WeaponType? weaponType;
            switch (type)
            {
                case UiEquipmentType.All:
                    weaponType = null;
                    break;
                case UiEquipmentType.None:
                    weaponType = WeaponType.None;
                    break;
                case UiEquipmentType.Club:
                    weaponType = WeaponType.Club;
                    break;
                case UiEquipmentType.Knife:
                    weaponType = WeaponType.Knife;
                    break;
                case UiEquipmentType.MachineGun:
                    weaponType = WeaponType.MachineGun;
                    break;
                case UiEquipmentType.SniperRifle:
                    weaponType = WeaponType.SniperRifle;
                    break;
                case UiEquipmentType.Pistol:
                    weaponType = WeaponType.Pistol;
                    break;
                case UiEquipmentType.Shotgun:
                    weaponType = WeaponType.Shotgun;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            var entities = GameWorld.Strategy.Items.List();
            // Starts from every strategy item with a WeaponComponent; the query is deferred, so
            // the filters below run only when SetData enumerates it.
            var weaponItems = from e in entities
                where e.HasComponent<WeaponComponent>()
                select new UiWeaponData { Entity = e };

            // Drops items this playcard cannot equip, or that another playcard already has
            // equipped.
            weaponItems = weaponItems.Where(CheckEqipability);

            if (weaponType == null)
            {
                weaponItems = weaponItems.Where(i =>
                    !GameData.GetWeaponTemplate(i.Entity.GetComponent<WeaponComponent>().TemplateId).IsMelee());
            }
            else
            {
                weaponItems = weaponItems.Where(i =>
                    GameData.GetWeaponTemplate(i.Entity.GetComponent<WeaponComponent>().TemplateId).Type == weaponType &&
                    weaponType != null);
            }

            this.weaponsTabPanel.SetData(weaponItems.Cast<IUiData>(), true);
        }

        /// <summary>
        /// Keeps an item only if the playcard may equip it and it is either unequipped or equipped
        /// by this same playcard. For example, a pistol equipped by another playcard is dropped,
        /// while one this playcard already holds stays. A check that returns no value counts as
        /// false.
        /// </summary>
        private bool CheckEqipability(UiItemData data)
        {
            Entity entity = data.Entity;
            ItemComponent itemComponent = entity.GetComponent<ItemComponent>();

            var canIEquipItem =
                StrategyCommand.Check.PlaycardCanEquipItem(this.StrategyGameInstance,
                    this.playcardDataOwner.PlaycardComponent.Id, itemComponent.Id).GetValueOrDefault();

            var isItemEquiped = StrategyCommand.Check.ItemIsEquipped(this.StrategyGameInstance, itemComponent.Id).GetValueOrDefault();
            // Ownership is read from the EquipedItemComponent's OwnerId, compared with this
            // playcard's component Id.
            var isMyItemEquiped = entity.HasComponent<EquipedItemComponent>() &&
                                  entity.GetComponent<EquipedItemComponent>().OwnerId ==
                                  this.playcardDataOwner.PlaycardComponent.Id;

            return (canIEquipItem) && (!isItemEquiped || isMyItemEquiped);
        }

        private void OnItemSelected(IUiData data)
        {
            // Previews the picked weapon in weaponCard without equipping it.
            UiItemData uiWeaponData = (UiItemData)data;
            weaponCard.Entity = uiWeaponData.Entity;
        }

        /// <summary>
        /// Ignores its argument and reads the selected tab directly, then stores the matching slot
        /// in SlotToSelect. It previews the equipped weapon, or a default template when the slot is
        /// empty, and refilters the list for that slot.
        /// </summary>
        private void OnEquipedItemSelected(IUiData data)
        {
            UiTab selectedTab = this.equipedWeaponsTabPanel.GetSelectedTab();
            this.slotWeaponText.text = string.Empty;
            if (selectedTab == this.meleeTab)
            {
                SlotToSelect = 0;
            }
            else
            {
                SlotToSelect = 1;
                // With no ranged specialization the second slot gets the melee slot title.
                this.slotWeaponText.text = playcardDataOwner.RangedSpecialization == WeaponType.None ? Localization.MeleWeaponSlotTitle() : Localization.RangedWeaponSlotTitle();
            }
            var wdo = selectedTab.GetComponent<UiWeaponDataOwner>();
            // Finds the item entity whose WeaponComponent equals the one shown in the slot tab;
            // null means the slot has no real item.
            var entity = GameWorld.Strategy.Items.List(e =>
                e.HasComponent<WeaponComponent>() && e.GetComponent<WeaponComponent>() == wdo.WeaponComponent).FirstOrDefault();
            this.weaponCard.Entity = entity;
            if (entity == null)
            {
                WeaponTemplate template = null;
                // A ranged specialization picks that type's default weapon, and any ranged type
                // not listed leaves template null. Otherwise the melee specialization chooses,
                // with None and Fist both using the plain default melee weapon.
                if (playcardDataOwner.RangedSpecialization != WeaponType.None)
                {
                    switch (playcardDataOwner.RangedSpecialization)
                    {
                        case WeaponType.Pistol:
                            template = playcardDataOwner.GameData.BattleSettings.DefaultPistolWeapon;
                            break;
                        case WeaponType.MachineGun:
                            template = playcardDataOwner.GameData.BattleSettings.DefaultMachineGunWeapon;
                            break;
                        case WeaponType.Shotgun:
                            template = playcardDataOwner.GameData.BattleSettings.DefaultShotgunWeapon;
                            break;
                        case WeaponType.SniperRifle:
                            template = playcardDataOwner.GameData.BattleSettings.DefaultSniperWeapon;
                            break;
                    }
                }
                else
                {
                    switch (playcardDataOwner.MeleeSpecialization)
                    {
                        case WeaponType.None:
                        case WeaponType.Fist:
                            template = playcardDataOwner.GameData.BattleSettings.DefaultMeleeWeapon;
                            break;
                        case WeaponType.Knife:
                            template = playcardDataOwner.GameData.BattleSettings.DefaultEdgedWeapon;
                            break;
                        case WeaponType.Club:
                            template = playcardDataOwner.GameData.BattleSettings.DefaultBluntWeapon;
                            break;
                    }
                }

                this.weaponCard.WeaponTemplate = template;
                this.weaponCard.OnDataUpdated();
            }
            if (SlotToSelect == 0)
            {
                // For slot 0 the preview template is always set to the default melee weapon, even
                // when an equipped entity was found above.
                this.weaponCard.WeaponTemplate = playcardDataOwner.GameData.BattleSettings.DefaultMeleeWeapon;
                this.weaponCard.OnDataUpdated();
                SetItems(UiEquipmentType.None);
                this.notifyGameObject.Disable();
            }
            else
            {
                // The ranged specialization wins; the melee specialization is used only when there
                // is none.
                var type = playcardDataOwner.RangedSpecialization != WeaponType.None
                    ? playcardDataOwner.RangedSpecialization
                    : playcardDataOwner.MeleeSpecialization;
                SetItems(WeaponsHelper.GetUiEquipmentType(type));
                // The notice shows only when the filtered list is empty, the slot has no template
                // and the playcard has a specialization.
                this.notifyGameObject.SetActive(weaponsTabPanel.TabPool.ActiveElementsCount == 0 && weaponCard.WeaponTemplate == null && type != WeaponType.None);
            }
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);
            // These events change what is equipped or installed, so the existing rows and cards
            // are refreshed in place without rebuilding the list.
            if (eventObject is ItemEquipedEvent || 
                eventObject is ItemUnequipedEvent || 
                eventObject is WeaponModificationInstalledEvent)
            {
                this.playcardDataOwner.OnDataUpdated();
                this.weaponCard.OnDataUpdated();
                foreach (UiTab uiTab in this.weaponsTabPanel.GetTabs())
                {
                    (uiTab as UiItemTab).DataOwner.OnDataUpdated();
                }
            }
            else if (eventObject is WeaponModificationRemovedEvent)
            {
                // Removing a modification reselects the current slot and rebuilds the list with
                // the stored filter before refreshing the rows.
                this.playcardDataOwner.OnDataUpdated();
                this.equipedWeaponsTabPanel.TrySetSelection(SlotToSelect);
                this.SetItems(this.currentType);
                foreach (UiTab uiTab in this.weaponsTabPanel.GetTabs())
                {
                    (uiTab as UiItemTab).DataOwner.OnDataUpdated();
                }
            }
            else if (eventObject is WeaponUpgradedEvent)
            {
                this.playcardDataOwner.OnDataUpdated();
                this.weaponCard.OnDataUpdated();
                this.SetItems(this.currentType);
                foreach (UiTab uiTab in this.weaponsTabPanel.GetTabs())
                {
                    (uiTab as UiItemTab).DataOwner.OnDataUpdated();
                }
            }
            else if (eventObject is ItemsChangedEvent)
            {
                var itemsChangedEvent = (ItemsChangedEvent)eventObject;
                // Events for this template id return before any reward popup.
                if (itemsChangedEvent.ItemTemplateId == "RealMoney")
                {
                    return;
                }
                // Only a positive AttemptedValue shows the reward popup.
                if (itemsChangedEvent.AttemptedValue  > 0)
                {
                    this.UiManager.PopUpHelper.ShowReward(itemsChangedEvent);
                }
            }
            else if (eventObject is WeaponScrappedEvent)
            {
                // After a scrap the playcard is reloaded, the preview cleared and the stored slot
                // reselected, so the slot tab is rebuilt from fresh data.
                this.playcardDataOwner.Entity = UiPlaycardInfoWeaponManagement.Entity;
                this.weaponCard.Entity = null;
                this.equipedWeaponsTabPanel.TrySetSelection(SlotToSelect);
            }
            
        }
    }
}
