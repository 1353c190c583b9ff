/*
 * Drives the battle screen's weapon button and five ability slots for one selected unit.
 * SetPlaycard stores that unit's info and then refreshes the weapon button and every slot. For
 * each slot, UpdateAbilities either hides the slot while the tutorial has not reached a given
 * step, or picks an ability from info.Abilities by template id or by provider type. Whatever
 * ability it picks, including null, goes through SetAbilityInfo to the slot's button together with
 * info. The remaining public methods forward ammo, turn cost and highlight refreshes to the
 * buttons.
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Custom.Tabs;
using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using Assets.Scripts.Game.UI.Common;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
    public class UiBattleMyAbilities : UiBattleCanvasElement
    {
        [SerializeField]
        private UiBattleWeaponButton weaponButton;
        [SerializeField]
        private UiAbilityButton overwatchAbility;
        [SerializeField]
        private UiAbilityButton cautionAbility;
        [SerializeField]
        private UiAbilityButton itemAbility;
        [SerializeField]
        private UiAbilityButton playcardAbility;
        [SerializeField]
        private UiAbilityButton fistAbility;
        /// <summary>
        /// Unit whose abilities are shown; null until SetPlaycard runs, and the refresh methods
        /// that check it do nothing while it is null.
        /// </summary>
        private EntityInfo info;
        public void SetPlaycard(EntityInfo entityInfo)
        {
            info = entityInfo;
            UpdateWeapon();
            UpdateAbilities();
        }
        private void UpdateWeapon()
        {
            if (info == null)
                return;
            weaponButton.SetPlaycard(info);
        }

        public void UpdateAmmo()
        {
                if (info == null)
                    return;
            weaponButton.UpdateReloadButton();
        }

        
        /// <summary>
        /// The weapon highlight is refreshed first, then each slot; a slot method may disable its
        /// button and return early without affecting the others.
        /// </summary>
        public void UpdateAbilities()
        {
            if (info == null)
                return;
            weaponButton.UpdateHighlight();
            SetFistAbility();
            SetUtilityAbility();
            SetActiveAbility();
            SetOverWatchAbility();
            SetCautionAbility();
        }
        private void SetFistAbility()
        {
            // The fist slot is hidden for units without a ranged weapon and throughout the
            // tutorial; otherwise the first "MeleeAttack" ability is used, and null is passed on
            // when there is none.
            if (info.RangedWeapon == null || UiTutorial.IsTutorial)
            {
                fistAbility.gameObject.Disable();
                return;
            }
            var ability = info.Abilities.FirstOrDefault(a => a.TemplateId == "MeleeAttack");
            SetAbilityInfo(ability, fistAbility);
        }
        private void SetUtilityAbility()
        {
            // The comparison relies on TutorialStep ordering, so the item slot stays hidden on
            // every step before Battle3; outside the tutorial it takes the first ability provided
            // by a Utility identity.
            if (UiTutorial.IsTutorial && this.UiManager.UiTutorial.CurrentStep < TutorialStep.Battle3)
            {
                itemAbility.gameObject.Disable();
                return;
            }
            
            var ability = info.Abilities.FirstOrDefault(a => a.ProvidedBy.Type == IdentityType.Utility);
            SetAbilityInfo(ability, itemAbility);
        }
        
        private void SetActiveAbility()
        {
            if (UiTutorial.IsTutorial && this.UiManager.UiTutorial.CurrentStep < TutorialStep.Battle8)
            {
                playcardAbility.gameObject.Disable();
                return;
            }
            var abilities = info.Abilities.Where(a => a.ProvidedBy.Type == IdentityType.Active).ToList();
            // For the "Alf" playcard the slot switches between two abilities: it checks the
            // DetonateC4 conditions against the current tactical game and shows PlantC4 whenever
            // detonation cannot be applied.
            if (info.Playcard.TemplateId == "Alf")
            {
                var plant = info.Abilities.FirstOrDefault(a => a.TemplateId == "PlantC4");
                var detonate = info.Abilities.FirstOrDefault(a => a.TemplateId == "DetonateC4");
                var context = new AbilityContext(detonate, GameData.GetAbilityTemplate("DetonateC4"), info);
                var detonateAvailable = AbilityApplier.CheckConditions(context, UiBattle.TacticalGameInstance);
                SetAbilityInfo(!detonateAvailable ? plant : detonate, playcardAbility);
            }
            else
            {
                // Otherwise the slot takes the first Active-provided ability that is not Evasion
                // (the caution slot shows that one) and whose template is not passive.
                var ability = abilities.FirstOrDefault(a => a.TemplateId != "Evasion" && !GameData.GetAbilityTemplate(a.TemplateId).IsPassive());
                SetAbilityInfo(ability, playcardAbility);
            }
        }
        private void SetCautionAbility()
        {
            if (UiTutorial.IsTutorial)
            {
                // In the tutorial this slot appears only during step Battle3 and from mission turn
                // 6; for example, turn 5 keeps it hidden.
                if (this.UiManager.UiTutorial.CurrentStep != TutorialStep.Battle3 || this.UiBattle.TacticalGameInstance.GameWorld.Tactical.Grid.GetMission().Turn < 6)
                {
                    cautionAbility.gameObject.Disable();
                    return;
                }
            }
            var ability = info.Abilities.FirstOrDefault(a => a.TemplateId == "Evasion");
            SetAbilityInfo(ability, cautionAbility);
        }

        private void SetOverWatchAbility()
        {
            if (UiTutorial.IsTutorial)
            {
                // Same tutorial gate as the caution slot, but from turn 4, so overwatch appears
                // two turns earlier.
                if (this.UiManager.UiTutorial.CurrentStep != TutorialStep.Battle3 || this.UiBattle.TacticalGameInstance.GameWorld.Tactical.Grid.GetMission().Turn < 4)
                {
                    overwatchAbility.gameObject.Disable();
                    return;
                }
            }
            // Among passive-provided abilities RangedOverwatch is preferred, then MeleeOverwatch;
            // with neither, the button receives null.
            var abilities = info.Abilities.Where(a => a.ProvidedBy.Type == IdentityType.Passive).ToList();
            var ability = abilities.FirstOrDefault(a => a.TemplateId == "RangedOverwatch");
            if (ability == null)
            {
                ability = abilities.FirstOrDefault(a => a.TemplateId == "MeleeOverwatch");
            }
            SetAbilityInfo(ability, overwatchAbility);
        }

        private void SetAbilityInfo(Ability ability, UiAbilityButton abilityButton)
        {
            // Only the button must exist; a null ability is passed through for the button to
            // handle.
            if (abilityButton == null)
                throw new System.ArgumentNullException(nameof(abilityButton));
            abilityButton.SetAbility(ability, info);
        }

        /// <summary>
        /// Pushes the same point count to the weapon button and to each slot button, without
        /// checking info.
        /// </summary>
        public void UpdateTurnCost(int pointsThatWillBeSpent)
        {
            overwatchAbility.UpdateTurnCost(pointsThatWillBeSpent);
            overwatchAbility.UpdateTurnCost(pointsThatWillBeSpent);
            cautionAbility.UpdateTurnCost(pointsThatWillBeSpent);
            playcardAbility.UpdateTurnCost(pointsThatWillBeSpent);
            fistAbility.UpdateTurnCost(pointsThatWillBeSpent);
            itemAbility.UpdateTurnCost(pointsThatWillBeSpent);
            weaponButton.UpdateTurnCost(pointsThatWillBeSpent);
        }

        public void UpdateHighlight()
        {
            overwatchAbility.UpdateHighlight();
            overwatchAbility.UpdateHighlight();
            cautionAbility.UpdateHighlight();
            playcardAbility.UpdateHighlight();
            fistAbility.UpdateHighlight();
            itemAbility.UpdateHighlight();
            weaponButton.UpdateHighlight();
        }
    }
}
