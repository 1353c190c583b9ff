/*
 * Shows one unit's weapon in the battle HUD: a specialization icon, its damage, its ammo, and a
 * reload button with an action-point cost. SetPlaycard binds the entity and fills everything,
 * while UpdateHighlight, UpdateReloadButton and UpdateTurnCost refresh parts of it. Clicking the
 * weapon selects the default weapon. Clicking reload runs the Reload self-ability as a command,
 * but only if its condition passes.
 */
using System.Linq;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using JetBrains.Annotations;

using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Helpers;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
	public class UiBattleWeaponButton : UiBattleCanvasElement
	{
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Button button;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Image backImage;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Image specializationIcon;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text damageText;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Button reloadButton;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Image reloadButtonIcon;

		[UnityEngine.SerializeField]
		private UiIconLabel ammoLabel;

		[UnityEngine.SerializeField]
		private UiIconLabel turnsLabel;
        
		private EntityInfo info;

		private int reloadPrice;

		/// <summary>
		/// Holds the points value UpdateTurnCost last drew with. -1 means none, so the first call
		/// always draws; SetPlaycard resets it.
		/// </summary>
		private int lastPointUpdated = -1;

		[UsedImplicitly]
		void Start()
		{
			button.onClick.AddListener(OnClicked);
			reloadButton.onClick.AddListener(OnReloadClicked);
		}

		void OnReloadClicked()
		{
			// Does nothing outside a tactical game.
			if (UiBattle.TacticalGameInstance == null)
				return;

			var useAbilityCommand = new UseSelfAbilityCommand {StuffOrPlaycardId = info.Id, AbilityTemplateId = "Reload"};

			// The command is executed only when its condition passes; otherwise just the failure
			// sound plays.
			if (useAbilityCommand.GetCondition().CheckFast(UiBattle.TacticalGameInstance))
			{
				SoundManager.PlayUiSound(UiSound.BattleReloadClick);
				UiBattle.TacticalGameInstance.CommandProcessor.Execute(useAbilityCommand);
			}
			else
			{
				SoundManager.PlayUiSound(UiSound.BattleAbilityUseFail);
			}
		}

		void OnClicked()
		{
			UiBattle.SelectDefaultWeapon();
		}
        
		public void SetPlaycard(EntityInfo entityInfo)
		{
			lastPointUpdated = -1;
			info = entityInfo;
			var playcard = GameData.GetPlaycardTemplate(info.Playcard.TemplateId);
			
			var uiEquipmentType = playcard.WeaponSpecialization.GetUiEquipmentType();
			this.specializationIcon.sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(uiEquipmentType);

			damageText.text = WeaponsHelper.GetWeaponDamage(info, playcard).ToString();

			UpdateReloadButton();

			UpdateHighlight();
		}

		public void UpdateHighlight()
		{
			if(this.TacticalViewInstance.CurrentPlaycard == null)
				return;

			// The ranged attack takes priority over melee, and First throws if the entity has
			// neither. The button is highlighted when this ability is the current playcard's
			// selected ability.
			var ability = info.Abilities.FirstOrDefault(a => a.TemplateId == "RangedAttack") ??
			              info.Abilities.First(a => a.TemplateId == "MeleeAttack");

			if (ability.TemplateId == this.TacticalViewInstance.CurrentPlaycard.abilities.Current.TemplateId)
			{
				this.backImage.color = UiColor.RedButtonBackColor;
				this.specializationIcon.color = Color.black;
			}
			else
			{
				this.backImage.color = UiColor.TransparencyBlack;
				this.specializationIcon.color = Color.white;
			}
		}

		public void UpdateReloadButton()
		{
			var playcard = GameData.GetPlaycardTemplate(info.Playcard.TemplateId);

			// Melee weapons have no magazine UI, so the button is hidden before any magazine field
			// is read.
			if (playcard.WeaponSpecialization.IsItMeleeType())
			{
				reloadButton.gameObject.Disable();
				return;
			}
			
			reloadButton.gameObject.Enable();

			ammoLabel.Text = info.WeaponMagazine.ShotsLeft + "/" + info.WeaponMagazine.Capacity;

			// Example: 0/6 shows the ammo in the not-enough colour. 6/6 greys the reload icon and
			// makes the button non-interactable.
			var color = info.WeaponMagazine.ShotsLeft == 0 ? UiColor.NotEnoughtAmmo : Color.white;
			ammoLabel.TextColor = ammoLabel.IconColor = color;

			reloadButtonIcon.color = info.WeaponMagazine.ShotsLeft == info.WeaponMagazine.Capacity ? UiColor.AbilityOnCooldown : color;
			reloadButton.interactable = info.WeaponMagazine.ShotsLeft != info.WeaponMagazine.Capacity;

			var reloadAbility = info.Abilities.FirstOrDefault(a => a.TemplateId == "Reload");
			// Without a Reload ability the button is hidden, and reloadPrice keeps its previous
			// value.
			if (reloadAbility == null)
			{
				reloadButton.gameObject.Disable();
				return;
			}
			var abilityTemplate = GameData.GetAbilityTemplate("Reload");
			var abilityContext = new AbilityContext(reloadAbility, abilityTemplate, info);
			// A template without UseCost counts as costing 0.
			this.reloadPrice = abilityTemplate.UseCost != null ? abilityTemplate.UseCost(abilityContext) : 0;

			UpdateTurnCost(0);
		}

		public void UpdateTurnCost(int pointsThatWillBeSpent)
		{
			var playcard = GameData.GetPlaycardTemplate(this.info.Playcard.TemplateId);

			// Skips melee weapons, which show no cost, and repeated calls with the same points
			// value.
			if (this.lastPointUpdated == pointsThatWillBeSpent || playcard.WeaponSpecialization.IsItMeleeType())
				return;

			this.lastPointUpdated = pointsThatWillBeSpent;

			// The cost label is shown only while the magazine is not full.
			turnsLabel.gameObject.SetActiveFast(info.WeaponMagazine.Capacity != info.WeaponMagazine.ShotsLeft);
			// Example: with a price of 2, 5 action points and 4 about to be spent, 2 <= 1 is
			// false, so the cost is drawn in the disabled colours.
			var hasResurces = this.reloadPrice <= info.Activity.ActionPoints - pointsThatWillBeSpent;
			turnsLabel.Text = this.reloadPrice.ToString();
			turnsLabel.IconColor = hasResurces ? UiColor.ActionPoints : UiColor.ActionPointsDisabledBack;
			turnsLabel.TextColor = hasResurces ? Color.white : UiColor.ActionPointsDisabledText;
		}
	}
}
