/*
 * Drives the in-battle reload button for a playcard that carries a ranged weapon. OnDataUpdated
 * decides whether the button is shown at all. It then calls UpdateAvailability, which colours the
 * icon and the action-point cost label from the ability's use cost and the magazine state. A click
 * builds a UseSelfAbilityCommand for the "Reload" ability template and checks its condition
 * against the running tactical game; only if the check passes is the command executed through the
 * command processor, and a UI sound plays either way. Callers may pass points already committed
 * elsewhere to UpdateAvailability, and these are subtracted from the unit's action points before
 * comparing.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(Button))]
    public class UiWeaponBattleReloadButtonComponent : UiDataOwnerComponent
    {
        [SerializeField] private Image reloadImage;
        [SerializeField] private UiLabel turnsLabel;

        public override void Start()
        {
            base.Start();
            // The click handler is registered once in Start; RequireComponent makes sure the
            // Button exists.
            GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            // Outside a tactical battle there is no game to run the command in, so the click is
            // ignored and the button stays visible.
            if (DataOwner.Canvas.TacticalGameInstance == null)
            {
                return;
            }

            // The button is hidden before the command is checked, so it disappears on both success
            // and failure and comes back only when OnDataUpdated runs again.
            gameObject.Disable();

            var weaponDataOwner = DataOwner as UiPlaycardDataOwner;
            var command = new UseSelfAbilityCommand
            {
                StuffOrPlaycardId = weaponDataOwner.EntityInfo.Id,
                AbilityTemplateId = "Reload"
            };
            // CheckFast validates the command against the current battle state; a failing check
            // plays the failure sound instead of executing.
            if (command.GetCondition().CheckFast(weaponDataOwner.Canvas.TacticalGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.BattleReloadClick);
                weaponDataOwner.Canvas.TacticalGameInstance.CommandProcessor.Execute(command);
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.BattleAbilityUseFail);
            }
        }

        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiPlaycardDataOwner;
            if (
				dataOwner == null ||
				dataOwner.EntityInfo == null ||
				dataOwner.EntityInfo.RangedWeapon == null
            )
            {
                gameObject.Disable();
                return;
            }
            // The button needs an ability whose template id is "Reload" on this entity, and it is
            // never shown for units outside the player's team.
            var ability = dataOwner.EntityInfo.Abilities.FirstOrDefault(a => a.TemplateId == "Reload");
            if
            (
                ability == null ||
                dataOwner.Canvas.TacticalGameInstance.PlayerTeam != (TeamId)dataOwner.EntityInfo.Team ||
                dataOwner.EntityInfo.RangedWeapon == null
            )
            {
                gameObject.Disable();
                return;
            }
            
            gameObject.Enable();

            // Zero means no action points are reserved elsewhere, so availability is judged
            // against all remaining action points.
            UpdateAvailability(0);
        }

        /// <summary>
        /// pointsLeft is subtracted from the entity's action points before the comparison with the
        /// reload cost. A missing owner, entity or ranged weapon returns without touching
        /// visibility, while a missing ability or another team hides the button.
        /// </summary>
        public void UpdateAvailability(int pointsLeft)
        {
            var dataOwner = DataOwner as UiPlaycardDataOwner;
            if
            (
                dataOwner == null ||
                dataOwner.EntityInfo == null ||
                dataOwner.EntityInfo.RangedWeapon == null
            )
                return;
            var ability = dataOwner.EntityInfo.Abilities.FirstOrDefault(a => a.TemplateId == "Reload");
            if
            (
                ability == null ||
                dataOwner.Canvas.TacticalGameInstance.PlayerTeam != (TeamId)dataOwner.EntityInfo.Team ||
                dataOwner.EntityInfo.RangedWeapon == null
            )
            {
                gameObject.Disable();
                return;
            }
            var template = dataOwner.GameData.GetAbilityTemplate(ability.TemplateId);            
            var abilityContext = new Evrino.MadDogs.GameParameters.AbilityContext(ability, template, dataOwner.EntityInfo);
            // A template without a UseCost function counts as free. Example: cost 2, ActionPoints
            // 5 and pointsLeft 3 give 2 <= 2, so the reload is available; pointsLeft 4 gives 2 <=
            // 1, so it is not.
            var none = template.UseCost != null ? template.UseCost(abilityContext) : 0;
			var available = none <= dataOwner.EntityInfo.Activity.ActionPoints - pointsLeft;
            
            var weapon = dataOwner.EntityInfo.WeaponMagazine;
            // An empty magazine takes the no-ammo colour regardless of cost; otherwise the icon is
            // white when affordable and uses the cooldown colour when not.
            var color = dataOwner.EntityInfo.WeaponMagazine.ShotsLeft != 0 ? (available ? Color.white : UiColor.AbilityOnCooldown) : UiColor.NotEnoughtAmmo;
            reloadImage.color = color;
			// The icon and the cost label are hidden while Capacity equals ShotsLeft, that is,
			// while the magazine is full.
			reloadImage.gameObject.SetActiveFast(!(weapon.Capacity == weapon.ShotsLeft));
			turnsLabel.gameObject.SetActiveFast(!(weapon.Capacity == weapon.ShotsLeft));
            turnsLabel.Text = none.ToString();
            // The label's background Image and its text colour both switch between the enabled and
            // disabled action-point colours.
            turnsLabel.GetComponent<Image>().color = available ? UiColor.ActionPoints : UiColor.ActionPointsDisabledBack;
            turnsLabel.Color = available ? Color.white : UiColor.ActionPointsDisabledText;
        }
    }
}
