/*
 * Shows one playcard's details: talents count, utility item, weapons, and a strip of squad cards
 * to switch between. The card is kept in a static field, so it carries across instances until
 * `Reset` clears it. `SetPlaycard` loads a live entity, and `SetPlaycardTemplate` shows a bare
 * template with the interactive controls hidden. Each card selection, from a setter or the squad
 * strip, recomputes the talents and utility-item widgets from the game world. `FakeWorld`, when
 * set, supplies the squad list and turns weapon clicks into an in-place popup instead of a screen
 * redirect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.DataOwner.Components.Playcards;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("PlaycardInfo/UiPlaycardInfo")]
    [UiTopPanelDisabled]
    public class UiPlaycardInfo : UiPlaycardInfoBase
    {
        /// <summary>
        /// Static, so it is shared by every instance of this screen and read again in `Initialize`;
        /// `Reset` and `SetPlaycardTemplate` clear it.
        /// </summary>
        private static Entity playcadEntity;

        [SerializeField]
        private GameObject talantsPopUp;

        [SerializeField]
        private Text talantsPopUpLabel;

        private int talantsCount;

        /// <summary>
        /// Becomes true in either setter, which stops `Initialize` from replacing an explicitly set
        /// card with the static one.
        /// </summary>
        private bool isSetted;

        /// <summary>
        /// Only `GetWorld` and `ManageWeapon` consult this field; the talent and utility lookups
        /// still use `GameWorld`.
        /// </summary>
        public static GameWorld FakeWorld;

        public override void Initialize()
        {
            // Runs before `base.Initialize`, so a tab selection fired from `SetPlaycard` can reach
            // the base handler before `simpletabPanel` exists; that handler's null check covers
            // this.
            if (!isSetted && playcadEntity != null)
            {
                SetPlaycard(playcadEntity);
            }

            base.Initialize();
            // The base class defines the popup handlers but leaves wiring this button to the
            // subclass.
            utilityItemButton.onClick.AddListener(OnShowUtilityItemPopUp);
            talantsPopUp.Disable();
        }

        protected override void OnTalentsPressed()
        {
            base.OnTalentsPressed();
            // Has three outcomes. With talents available, the player either goes to the talents
            // screen or is offered the talents store. Otherwise a popup shows the level that
            // unlocks talents.
            if (UiTalentsHelper.IsTalentsAvailable(GameData, GameWorld))
            {
                UiManager uiManager = UiManager;
                if (HaveTalents())
                {
                    UiTalents.playCardEntity = playcadEntity;
                    uiManager.UiScreenManager.RedirectTo(UiScreen.UiTalents);
                }
                else
                {
                    UiConfirm uiConfirm = UiCanvasManager.FindCanvas<UiConfirm>();

                    // An already open confirm popup means the press is ignored, so confirms never
                    // stack.
                    if (uiConfirm != null)
                    {
                        return;
                    }

                    UiConfirm popUp = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
                    popUp.Title = uiManager.StrategyGameInstance.GameData.LocalizationStrings.TalantRedirectToStoreTitle();
                    popUp.Message = uiManager.StrategyGameInstance.GameData.LocalizationStrings.TalantRedirectToStoreDescription();

                    popUp.AddTextButton(UiButtonStyleEnum.Red, 
                        uiManager.StrategyGameInstance.GameData.LocalizationStrings.PopUpCloseButton(), 
                        () => { }, 
                        Sound.UiSound.CancelButton);

                    popUp.AddTextButton(UiButtonStyleEnum.Green, 
                        uiManager.StrategyGameInstance.GameData.LocalizationStrings.PopUpOkButton(), 
                        () => uiManager.UiScreenManager.RedirectTo(UiScreen.UiTalentsStore),
                        Sound.UiSound.OkButton);

                }
            }
            else
            {
                // Stays 0 when no shop lot sells a talent; otherwise the first such lot's unlock
                // level is shown.
                int talentsUnlockLevel = 0;
                ShopLot shopLot = GameData.GetShopLots().FirstOrDefault(l => l.Item.Type == ItemType.Talent);
                if (shopLot != null)
                {
                    talentsUnlockLevel = shopLot.Item.UnlockLevel;
                }

                talantsPopUp.Enable();
                talantsPopUpLabel.text = GameData.LocalizationStrings.TalantPopUpDescription(talentsUnlockLevel.ToString());
                // Any click anywhere closes the popup, and `CloseTalantsPopUp` unregisters itself.
                UiManager.AddAnyClickListener(CloseTalantsPopUp);
            }
        }

        protected override void OnPlaycardSelected(IUiData data)
        {
            // The cast assumes the squad strip only holds `UiGangCardData`; any other type throws
            // `InvalidCastException`.
            var sqt = (UiGangCardData)data;
            playcardDataOwner.Entity = sqt.Entity;
            // Updating the static keeps the selected card for the talents screen and for later
            // re-initialization.
            playcadEntity = sqt.Entity;
            UpdateTalents();
            UpdateUtilityItem();
            base.OnPlaycardSelected(data);
        }

        /// <summary>
        /// A template has no entity, so the squad strip, weapon, talents and utility buttons are
        /// all hidden.
        /// </summary>
        public void SetPlaycardTemplate(PlaycardTemplate playcardtemplate)
        {
            playcadEntity = null;
            isSetted = true;
            playcardDataOwner.PlaycardTemplate = playcardtemplate;
            playcardsTabsGameObject.Disable();
            meleeWeaponButton.gameObject.Disable();
            rangedWeaponButton.gameObject.Disable();
            talentsButton.gameObject.Disable();
            utilityItemButton.gameObject.Disable();
        }

        public void SetPlaycard(Entity entity)
        {
            isSetted = true;
            playcadEntity = entity;
            playcardDataOwner.Entity = entity;
            UpdateTalents();
            UpdateUtilityItem();

            InitPlaycardTabPanel();
            // Only a card in the squad gets the strip of squad members; any other card hides the
            // strip.
            if (playcardDataOwner.PlaycardComponent != null && StrategyCommand.Check.PlaycardIsInSquad(StrategyGameInstance, playcardDataOwner.PlaycardComponent.Id) == true)
            {
                List<Entity> entities = GetWorld().Strategy.Items.ListPlaycards(PlaycardsFilter.IsInSquad).ToList();
                entities.Sort(UiPlaycardsHelper.SquadCompare);

                IEnumerable<IUiData> data = entities.Select(
                    e =>
                    {
                        // The tab id is the entity's hash code as a string, and the line below
                        // selects the same string. The two expressions must stay identical for the
                        // selection to match.
                        var cardData = new UiGangCardData
                        {
                            Id = e.GetHashCode().ToString(),
                            Entity = e
                        };

                        return cardData;
                    }
                    ).Cast<IUiData>();
                playcardsTabPanel.SetData(data, true);
                playcardsTabPanel.TrySetSelection(entity.GetHashCode().ToString());
            }
            else
            {
                playcardsTabsGameObject.Disable();
            }
        }

        /// <summary>
        /// Guards for a missing manager and a destroyed popup object, since this can be invoked by
        /// a late click listener.
        /// </summary>
        private void CloseTalantsPopUp()
        {
            if (UiManager != null)
            {
                UiManager.RemoveAnyClickListener(CloseTalantsPopUp);
            }
            if (talantsPopUp)
            {
                talantsPopUp.Disable();
            }
        }

        /// <summary>
        /// Returns true when any talent item is in the inventory, this card already has talents, or
        /// a talent-crafting process lists this card's id. Example: no talent items and 0 talents,
        /// with one crafting process for the card, gives true.
        /// </summary>
        private bool HaveTalents()
        {
            List<Entity> talents = GameWorld.Strategy.Items
            .List(e => GameData.GetItemTemplate(e.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Talent)
            .ToList();

            bool haveCrafting = false;
            if (playcardDataOwner.PlaycardComponent != null)
            {
                var powners =
                GameWorld.Strategy.Processes
                    .List(ProcessType.TalentCrafting)
                    .Select(p => p.GetComponent<ProcessComponent>())
                    .Where(p => p.InvolvedItemIds.Contains(playcardDataOwner.PlaycardComponent.Id));

                haveCrafting = powners.Any();
            }

            // Uses `talantsCount` as cached by the last `UpdateTalents`, so that method must have
            // run for the current card.
            return talents.Count > 0 || talantsCount > 0 ? true : haveCrafting;
        }

        private void UpdateTalents()
        {
            // A null playcard component counts as zero talents.
            PlaycardComponent playcardComponent = GameWorld.Strategy.Items.GetPlaycard(playcadEntity);

            int talentsCount = 0;

            if (playcardComponent != null)
            {
                talentsCount = playcardComponent.TalentTemplateIds.Count;
            }
            talentsLabel.Text = talentsCount.ToString();

            // The tint and alpha both key on the count. Zero gives the first colour at 0.3 alpha,
            // and any talent gives the second colour at full alpha.
            talentsIcon.color = talentsCount <= 0 ? UiColorHelper.GetColorByHexCode("ffffff") : UiColorHelper.GetColorByHexCode("8018d0");

            var col = talentsIcon.color;
            col = new Color(col.r, col.g, col.b, talentsCount <= 0 ? 0.3f : 1f);
            talentsIcon.color = col;

            if (talentsCount > 0)
            {
                talentsLabel.gameObject.Enable();
            }
            else
            {
                talentsLabel.gameObject.Disable();
            }

            // Caches the count for `HaveTalents`.
            this.talantsCount = talentsCount;
        }

        /// <summary>
        /// Handles three cases: no item id (0 or less), an id whose entity is not found, and a
        /// found item. The first two show the empty slot with a transparent icon and a disabled
        /// button. A found item shows its icon, and the charge badge and button stay enabled only
        /// when the first bonus grants an ability.
        /// </summary>
        private void UpdateUtilityItem()
        {
            PlaycardComponent playcardComponent = GameWorld.Strategy.Items.GetPlaycard(playcadEntity);

            int utilityItemId = 0;

            if (playcardComponent != null)
            {
                utilityItemId = playcardComponent.UtilityItemId;
            }

            if (utilityItemId > 0)
            {
                Entity utilityItem = GameWorld.Strategy.Items.Get(utilityItemId);

                if (utilityItem != null)
                {
                    ItemComponent itemComponent = GameWorld.Strategy.Items.GetItem(utilityItem);
                    ItemTemplate itemTemplate = GameData.GetItemTemplate(itemComponent.TemplateId);

                    utilityItemIcon.sprite = UiIconHelper.GetSmallIcon<Sprite>(itemTemplate);
                    utilityItemBackIcon.gameObject.Disable();
                    utilityItemButton.interactable = true;

                    utilityItemLabel.transform.parent.gameObject.Enable();
                    UtilityItemTemplate utilityItemTemplate = GameData.GetUtilityItemTemplate(itemTemplate.Id);
                    UtilityItemBonusTemplate bonus = utilityItemTemplate.Bonuses.FirstOrDefault();

                    // The popup description is set before the bonus checks, so it is filled even
                    // when the button ends up disabled.
                    utilityPopUpLabel.text = utilityItemTemplate.Item.Description_ByLanguage;

                    if (bonus != null)
                    {
                        AbilityTemplate abilityTemplate = bonus.GrantedAbilities.FirstOrDefault();

                        if (abilityTemplate != null)
                        {
                            // Null charges show as "X 0". Example: 3 charges gives "X 3".
                            utilityItemLabel.text = "X " + (abilityTemplate.Charges == null ? "0" : abilityTemplate.Charges.Value.ToString());
                        }
                        else
                        {
                            utilityItemLabel.transform.parent.gameObject.Disable();
                            utilityItemButton.interactable = false;
                        }
                    }
                    else
                    {
                        utilityItemLabel.transform.parent.gameObject.Disable();
                        utilityItemButton.interactable = false;
                    }
                }
                else
                {
                    utilityItemBackIcon.gameObject.Enable();
                    utilityItemIcon.sprite = UiIconHelper.TransparentSprite;
                    utilityItemLabel.transform.parent.gameObject.Disable();
                    utilityItemButton.interactable = false;
                }
            }
            else
            {
                utilityItemBackIcon.gameObject.Enable();
                utilityItemIcon.sprite = UiIconHelper.TransparentSprite;
                utilityItemLabel.transform.parent.gameObject.Disable();
                utilityItemButton.interactable = false;
            }
        }

        private GameWorld GetWorld()
        {
            return FakeWorld ?? GameWorld;
        }

        /// <summary>
        /// Slot 0 is melee and slot 1 ranged; other slots throw only on the `FakeWorld` path.
        /// </summary>
        protected override void ManageWeapon(int slot)
        {
            base.ManageWeapon(slot);
            if (FakeWorld != null)
            {
                switch (slot)
                {
                    case 0:
                        // An empty weapon slot does nothing beyond the sound played by the base.
                        if (meleeWeaponButton.GetComponent<UiItemDataOwner>().ItemTemplate == null)
                        {
                            return;
                        }
                        break;
                    case 1:
                        if (rangedWeaponButton.GetComponent<UiItemDataOwner>().ItemTemplate == null)
                        {
                            return;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                UiCanvasHelper uiCanvasHelper = UiCanvasManager;
                UiPlaycardInfoWeaponManagementBattle popup = uiCanvasHelper.GetOrCreatePopup<UiPlaycardInfoWeaponManagementBattle>();
                popup.SetPlaycard(playcardDataOwner.EntityInfo);
                popup.SlotToSelect = slot;
            }
            else
            {
                // The static target and slot are assigned before the redirect so the management
                // screen has them when it opens.
                UiPlaycardInfoWeaponManagement.Entity = playcardDataOwner.Entity;
                UiPlaycardInfoWeaponManagement.SlotToSelect = slot;
                UiManager.UiScreenManager.RedirectTo(UiScreen.UiPlaycardInfoWeaponManagement);
            }
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            if (eventObject is PlaycardUpgradedEvent)
            {
                // After an upgrade, the owner is given its entity again and both the owner and the
                // squad strip are told their data changed.
                playcardDataOwner.Entity = playcardDataOwner.Entity;
                playcardDataOwner.OnDataUpdated();
                playcardsTabPanel.OnDataUpdated();
            }
        }

        public override void ShowTutorial(TutorialStep step)
        {
            base.ShowTutorial(step);

            if (step == TutorialStep.GangUpgrade)
            {
                var levelUpComp = GetComponentInChildren<UiPlaycardLevelUpButtonComponent>();
                var obj = levelUpComp.gameObject;
                // `true` includes inactive children, which is needed because the highlight is
                // enabled only here.
                var h = obj.GetComponentInChildren<UiTutorialHighLight>(true);
                h.gameObject.Enable();
                WrapElementsToCanvas(obj);
            }
        }

        /// <summary>
        /// Clears the remembered card so the next instance starts without one unless a setter runs.
        /// </summary>
        public static void Reset()
        {
            playcadEntity = null;
        }
    }
}
