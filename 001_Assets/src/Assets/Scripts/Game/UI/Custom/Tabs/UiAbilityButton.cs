/*
 * Drives one ability button on the battle canvas. SetAbility binds an ability and its owning
 * entity and works out the action point cost. It then loads the icon and refreshes the damage,
 * charges, cooldown, cost and highlight displays. UpdateTurnCost checks whether points still cover
 * the cost after a planned spend, and the icon tint combines that with cooldown, charges and
 * highlight. A click either cancels a highlighted ability or, if it is ready, uses it, makes melee
 * current, or opens a popup that can use it.
 */
using System;
using System.Linq;

using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Helpers;

using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Utils;

using UnityEngine;
using UnityEngine.UI;

using Object = System.Object;

namespace Assets.Scripts.Game.UI.Custom.Tabs
{
    public class UiAbilityButton : UiBattleCanvasElement
    {
        [SerializeField]
        private Image iconImage;
        [SerializeField]
        private Image abilityBackImage;
        [SerializeField]
        private Image cancelImage;
        [SerializeField]
        private Button button;
        [SerializeField]
        private UiLabel cooldownLabel;
        [SerializeField]
        private UiLabel turnsLabel;
        [SerializeField]
        private UiLabel damageLabel;
        [SerializeField]
        private UiLabel chargesLabel;
        [SerializeField]
        private Color iconColor;

        /// <summary>
        /// Set by Highlight and cleared by DropHighlight; it decides whether a click cancels and
        /// forces a black icon tint.
        /// </summary>
        private bool isHighLighted;
        /// <summary>
        /// Spend value from the last UpdateTurnCost call. SetAbility resets it to -1 so its own
        /// UpdateTurnCost(0) is never skipped.
        /// </summary>
        private int lastPointUpdated = 0;
        /// <summary>
        /// True when action points minus the planned spend still cover abilityCost; written only in
        /// UpdateTurnCost.
        /// </summary>
        private bool isPointsEnough;
        /// <summary>
        /// Result of the template's UseCost, or 0 when the template has none.
        /// </summary>
        private int abilityCost;

        public Ability AbilityComponent { get; private set; } // Unique entity ability.
        public AbilityTemplate AbilityTemplate { get; private set; } // General template for this ability
        public EntityInfo EntityInfo { get; private set; } // Entity, that provides this ability

        public Image AbilityBackImage { get { return abilityBackImage; } }
        public Image IconImage { get { return iconImage; } }

        public void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            // Compares against the current points, not the planned spend that UpdateTurnCost uses.
            if (abilityCost > EntityInfo.Activity.ActionPoints)
                return;

            if (isHighLighted && cancelImage != null) // If ability button is highlighted and it has cancel button
            {
                SoundManager.PlayUiSound(UiSound.BattleAbilityUseCancel);
                UiBattle.SelectDefaultWeapon();
            }
            else if (AbilityComponent.Cooldown == 0) // Otherwise, if ability is ready, use ability or show popup
            {
                // Charges is nullable, and null != 0 is true, so abilities without a charge count
                // can still be used.
                if (AbilityComponent.Charges != 0)
                {
                    // Item-provided abilities are used at once, melee only becomes the current
                    // ability, and the rest open a popup whose use action is UseAbility.
                    if (AbilityComponent.ProvidedBy.FirstOrDefault(IdentityType.Item) != null)
                    {
                        UseAbility();
                    }
                    else if (AbilityComponent.TemplateId == "MeleeAttack")
                    {
                        UiManager.TacticalViewInstance.SetCurrentAbility("MeleeAttack");
                    }
                    else
                    {
                        SoundManager.PlayUiSound(UiSound.BattleAbilityInfoClick);
                        var abilityPopup = UiManager.UiCanvasManager.GetOrCreatePopup<UiAbilityPopup>();
                        abilityPopup.SetAbility(AbilityComponent, this);
                        abilityPopup.UseAbility = UseAbility;
                    }
                }
            }
        }

        public void Highlight()
        {
            isHighLighted = true;
            AbilityBackImage.color = UiColor.RedButtonBackColor;

            if (cancelImage != null)
            {
                cancelImage.gameObject.Enable();
                IconImage.gameObject.Disable();
            }
            else
            {
                UpdateIconColor();
            }
        }

        public void DropHighlight()
        {
            isHighLighted = false;
            AbilityBackImage.color = UiColor.ButtonsBack;

            if (cancelImage != null)
            {
                cancelImage.gameObject.Disable();
                IconImage.gameObject.Enable();
                UpdateIconColor();
            }
            else
            {
                UpdateIconColor();
            }
        }

        private void UpdateIconColor()
        {
            bool isUsePossible = AbilityComponent.Cooldown == 0 && AbilityComponent.Charges != 0 && isPointsEnough;
            var iconTint = isHighLighted ? Color.black : (isUsePossible ? iconColor : UiColor.AbilityOnCooldown);
            IconImage.color = iconTint;
        }

        public void SetAbility(Ability ability, EntityInfo info)
        {
            AbilityComponent = ability;
            EntityInfo = info;
            lastPointUpdated = -1;

            if (AbilityComponent == null || EntityInfo == null) // If no ability, then disable button and exit
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable(); // Otherwise, enable button

            AbilityTemplate = GameData.GetAbilityTemplate(ability.TemplateId);
            var actionContext = new AbilityContext(AbilityComponent, AbilityTemplate, EntityInfo);
            abilityCost = AbilityTemplate.UseCost != null ? AbilityTemplate.UseCost(actionContext) : 0;

            // Set cost
            turnsLabel.gameObject.SetActiveFast(!AbilityTemplate.IsPassive() && ability.Cooldown == 0 && AbilityComponent.Charges != 0);


            // Load icon
            if (AbilityTemplate.Icon == null)
            {
                IconImage.sprite = UiResourcesHelper.InvalidImage;
                Debug.LogError("ICON IS NOT SETTED FOR ABILITY " + AbilityTemplate.Id);
            }
            else
            {
                IconImage.sprite = UiResourcesHelper.Load<Sprite>(AbilityTemplate.Icon.Big.Id);
            }

            // Order matters: UpdateTurnCost needs abilityCost set above, and UpdateHighlight runs
            // last so the final icon tint reflects the highlight state.
            UpdateDamage();
            UpdateCharges();
            UpdateCooldown();
            UpdateTurnCost(0);
            UpdateHighlight();
        }

        private void UpdateCooldown()
        {
            cooldownLabel.Text = AbilityComponent.Cooldown.ToString();
            // Hidden when the ability is ready or out of charges; null charges still count as
            // having some.
            cooldownLabel.gameObject.SetActiveFast(AbilityComponent.Cooldown > 0 && AbilityComponent.Charges != 0);
        }

        private void UpdateCharges()
        {
            // A null Charges becomes -1, which hides the label, as does 0; for example, 3 charges
            // show "3".
            var charges = AbilityComponent.Charges ?? -1;
            chargesLabel.Text = charges.ToString();
            chargesLabel.gameObject.SetActiveFast(charges > 0);
        }

        private void UpdateDamage()
        {
            if (damageLabel == null)
                return;

            if (AbilityComponent.ProvidedBy.FirstOrDefault(IdentityType.Item) != null) // weapon
            {
                damageLabel.Text = WeaponsHelper.GetUtilityItemDamage(EntityInfo, GameData);
            }
            else if (AbilityComponent.TemplateId == "MeleeAttack") // Melee
            {
                // Damage times modifier, truncated toward zero by the int cast; for example, 10 ×
                // 1.25 = 12.5 shows 12.
                damageLabel.Text = ((int)(EntityInfo.MeleeWeapon.Damage * EntityInfo.MeleeWeapon.DamageModifier)).ToString();
            }
        }

        public void UpdateHighlight()
        {
            // Returns without change when nothing is bound or there is no current playcard,
            // leaving the previous highlight in place.
            if (AbilityComponent == null || TacticalViewInstance.CurrentPlaycard == null)
                return;
            var isHighLighted = AbilityComponent == TacticalViewInstance.CurrentPlaycard.abilities.Current;
            if (isHighLighted)
                Highlight();
            else
                DropHighlight();
        }

        public void UpdateTurnCost(int pointsThatWillBeSpent)
        {

            if (AbilityComponent == null)
                return;

            // Repeated calls with the same spend do nothing, so the label and tint are rebuilt
            // only when the spend changes.
            if (lastPointUpdated == pointsThatWillBeSpent) // check, if we already update cost with pointsThatWillBeSpent
                return;

            lastPointUpdated = pointsThatWillBeSpent;

            // Set cost
            isPointsEnough = !(abilityCost > (EntityInfo.Activity.ActionPoints - pointsThatWillBeSpent));
            // Example: with 5 points and cost 2, a spend of 3 leaves 2, so points are enough; a
            // spend of 4 leaves 1 and marks the cost as unaffordable.
            turnsLabel.Text = abilityCost.ToString();
            // Needs an Image on the turns label's object, or the colour write below throws.
            var turnLabelLabelImage = turnsLabel.GetComponent<Image>();
            turnLabelLabelImage.color = isPointsEnough ? UiColor.ActionPoints : UiColor.ActionPointsDisabledBack;
            turnsLabel.Color = isPointsEnough ? Color.white : UiColor.ActionPointsDisabledText;

            // Set highlight
            UpdateIconColor();
        }

        private void UseAbility()
        {
            SoundManager.PlayUiSound(UiSound.BattleAbilityUse);
            var abilityTemplate = GameData.GetAbilityTemplate(AbilityComponent.TemplateId);
            // Targetless abilities fire immediately; any other type only becomes the tactical
            // view's current ability.
            if (abilityTemplate.Type == AbilityType.Targetless)
            {
                TacticalViewInstance.UseAbility(AbilityComponent);
            }
            else
            {
                TacticalViewInstance.SetCurrentAbility(AbilityComponent.TemplateId);
            }
        }
    }
}
