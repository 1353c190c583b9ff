/*
 * Shows a playcard's details during a battle, alongside a turn timer and a row of tabs for the
 * other playcards. Each tab carries a UiGangCardData, so selecting one swaps the shown EntityInfo
 * and rebuilds the talent count and the utility-item badge. Weapon slots open a battle
 * weapon-management popup, but only when that slot holds an item. The timer refreshes once a
 * second through EachSecondUpdate and changes team when a UiBattleEndTurnEvent arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiBackButtonDisabled]
    [UiTopPanelDisabled]
    [UiResource("PlaycardInfo/UiPlaycardInfoBattle")]
    public class UiPlaycardInfoBattle : UiPlaycardInfoBase
    {
        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private UiBattleTimerElement turnTimer;

        /// <summary>
        /// Holds the same EntityInfo as playcardDataOwner; UpdateTalents and UpdateUtilityItem read
        /// it, so it must be set before they run.
        /// </summary>
        private EntityInfo infoPlaycard;

        public override void Initialize()
        {
            base.Initialize();
            // The close button destroys the whole canvas rather than hiding it.
            this.closeButton.onClick.AddListener(Destroy);

            this.utilityItemButton.onClick.AddListener(this.OnShowUtilityItemPopUp);

            // Primes the team and time at once so the timer is correct before the first per-second
            // tick.
            turnTimer.UpdateTeam();
            turnTimer.UpdateTimer();

            // In the tutorial the timer is only hidden, so EachSecondUpdate and the end-turn
            // handler still update it.
            if (UiTutorial.IsTutorial)
            {
                turnTimer.gameObject.Disable();
            }
        }

        protected override void OnPlaycardSelected(IUiData data)
        {
            // The cast assumes every tab's data is a UiGangCardData, which SetPlaycard ensures
            // when it builds the tabs.
            this.playcardDataOwner.EntityInfo = ((UiGangCardData)data).EntityInfo;
            infoPlaycard = this.playcardDataOwner.EntityInfo;
            // Both updates read infoPlaycard, so they must follow the assignment above; the base
            // call comes last.
            this.UpdateTalents();
            this.UpdateUtilityItem();
            base.OnPlaycardSelected(data);
        }

        protected override void ManageWeapon(int slot)
        {
            // The base handling runs before the slot check, so it also runs for empty slots and
            // for slot values that then throw below.
            base.ManageWeapon(slot);
            switch (slot)
            {
                // Slot 0 is the melee button and slot 1 the ranged one; an empty slot returns
                // without opening the popup.
                case 0:
                    if (this.meleeWeaponButton.GetComponent<UiItemDataOwner>().ItemTemplate == null)
                    {
                        return;
                    }
                    break;
                case 1:
                    if (this.rangedWeaponButton.GetComponent<UiItemDataOwner>().ItemTemplate == null)
                    {
                        return;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            UiCanvasHelper uiCanvasManager = this.UiCanvasManager;
            // Reuses an open popup if there is one, then points it at the current playcard and the
            // chosen slot.
            UiPlaycardInfoWeaponManagementBattle orCreatePopup = uiCanvasManager.GetOrCreatePopup<UiPlaycardInfoWeaponManagementBattle>();
            orCreatePopup.SetPlaycard(this.playcardDataOwner.EntityInfo);
            orCreatePopup.SlotToSelect = slot;
        }

        public void SetPlaycard(EntityInfo info, IEnumerable<EntityInfo> entityInfos)
        {
            this.playcardDataOwner.EntityInfo = info;
            infoPlaycard = info;

            // The tab panel is initialised before data is pushed into it.
            this.InitPlaycardTabPanel();

            // Each tab's Id is the entity Id as a string, which lets the TrySetSelection call
            // below find the tab for info.
            IEnumerable<IUiData> uiDatas = (from e in entityInfos select new UiGangCardData {Id = e.Id.ToString(), EntityInfo = e}).Cast<IUiData>();
            this.playcardsTabPanel.SetData(uiDatas, true);
            this.playcardsTabPanel.TrySetSelection(info.Id.ToString());
        }

        private void UpdateTalents()
        {
            // A card with no Playcard gets no count: the label is hidden and the icon keeps its
            // neutral color.
            if (infoPlaycard.Playcard == null)
            {
                this.talentsLabel.gameObject.Disable();
                this.talentsIcon.color = UiColorHelper.GetColorByHexCode("ffffff");
                return;
            }

            // Keeps only the abilities that some talent identity provides.
            List<Ability> talentAbilities = this.infoPlaycard.Abilities.Where(a => a.ProvidedBy.FirstOrDefault(IdentityType.Talent) != null).ToList();

            List<string> talentIds = new List<string>();
            // Counts distinct ProvidedBy template ids, not abilities; for example, three talent
            // abilities coming from two templates give a count of 2.
            for(int i=0;i< talentAbilities.Count;i++)
            {
                string templateId = talentAbilities[i].ProvidedBy.TemplateId;
                if(!talentIds.Contains(templateId))
                    talentIds.Add(templateId);
            }
            var talentCount = talentIds.Count;


            this.talentsLabel.Text = talentCount.ToString();
            // A count of zero gives the neutral color at 0.3 alpha; any positive count gives the
            // highlight color at full alpha.
            this.talentsIcon.color = talentCount <= 0 ? UiColorHelper.GetColorByHexCode("ffffff") : UiColorHelper.GetColorByHexCode("8018d0");

            var iconColor = this.talentsIcon.color;
            iconColor = new Color(iconColor.r, iconColor.g, iconColor.b, talentCount <= 0 ? 0.3f : 1f);
            this.talentsIcon.color = iconColor;

            if (talentCount > 0)
            {
                this.talentsLabel.gameObject.Enable();
            }
            else
            {
                this.talentsLabel.gameObject.Disable();
            }
            // The talents button is left non-interactive on this screen whatever the count.
            this.talentsButton.interactable = false;
        }

        /// <summary>
        /// Builds the utility-item badge from the playcard's UtilityItemTemplateId. A missing id or
        /// a missing template shows the empty placeholder, and a template with no bonus or no
        /// granted ability shows the icon with the button disabled.
        /// </summary>
        private void UpdateUtilityItem()
        {
            var utilityItemId = this.infoPlaycard.Playcard != null ? this.infoPlaycard.Playcard.UtilityItemTemplateId : null;
            if (utilityItemId != null)
            {
                UtilityItemTemplate template = GameData.GetUtilityItemTemplate(utilityItemId);
                if (template != null)
                {
                    this.utilityItemIcon.sprite = UiResourcesHelper.Load<Sprite>(template.Item.IconSet.Small.Id);
                    this.utilityItemBackIcon.gameObject.Disable();
                    this.utilityItemButton.interactable = true;
                    this.utilityItemLabel.transform.parent.gameObject.Enable();

                    // Looks the template up again by its item's Id; that result supplies the popup
                    // description and the first bonus.
                    var itemTemplate = GameData.GetUtilityItemTemplate(template.Item.Id);
                    var bonus = itemTemplate.Bonuses.FirstOrDefault();
                    utilityPopUpLabel.text = (string)itemTemplate.Item.Description_ByLanguage;
                    if (bonus != null)
                    {
                        var activebility = bonus.GrantedAbilities.FirstOrDefault();
                        if (activebility != null)
                        {
                            var charges = activebility.Charges;
                            // Shows the first granted ability's charges, so 3 charges read "X 3"
                            // and unknown charges read "X 0".
                            this.utilityItemLabel.text = $"X {(charges.HasValue ? charges.Value.ToString() : "0")}";
                        }
                        else
                        {
                            // With no granted ability there are no charges to show, so the counter
                            // is hidden and the button disabled.
                            this.utilityItemLabel.transform.parent.gameObject.Disable();
                            this.utilityItemButton.interactable = false;
                        }
                    }
                    else
                    {
                        this.utilityItemLabel.transform.parent.gameObject.Disable();
                        this.utilityItemButton.interactable = false;
                    }
                }
                else
                {
                    this.utilityItemBackIcon.gameObject.Enable();
                    // The transparent sprite blanks the icon so only the back icon shows.
                    this.utilityItemIcon.sprite = UiIconHelper.TransparentSprite;
                    this.utilityItemLabel.transform.parent.gameObject.Disable();
                    this.utilityItemButton.interactable = false;
                }
            }
            else
            {
                this.utilityItemBackIcon.gameObject.Enable();
                this.utilityItemIcon.sprite = UiIconHelper.TransparentSprite;
                this.utilityItemLabel.transform.parent.gameObject.Disable();
                this.utilityItemButton.interactable = false;
            }
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);
            // Only end-of-turn events matter here; every other event is left to the base handler.
            var r = eventObject as UiBattleEndTurnEvent;
            if (r != null)
            {
                turnTimer.UpdateTeam(r.nextTeam);
            }
        }

        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();
            // Runs once a second so the countdown moves on without per-frame work.
            turnTimer.UpdateTimer();
        }
    }
}
