/*
 * A battle popup that shows one ability's details, either as a usable ability or as read-only info
 * about a talent or car. Initialize wires the buttons. One SetAbility overload fills the popup and
 * sets whether the use button is shown and whether it can be pressed. Pressing use runs the
 * caller's UseAbility callback, then the popup destroys itself.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Tutorial;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Custom.Tabs;
using Assets.Scripts.Game.UI.DataOwner.Components.Abilities;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
	[UiTopPanelDisabled]
	[UiBackButtonDisabled]
	[UiResource("Battle/UiAbilityPopup")]
	public class UiAbilityPopup : UiCanvas
	{
		[SerializeField]
		private UiAbilityDataOwner abilityDataOwner;
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Button useAbilityButton;
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private Image icon;
		public UnityAction UseAbility;

		private bool isFromTalant   = false;
		private TalentTemplate talantTemplate   = null;

		private CarTemplate carTemplate   = null;
		private List<string> carAddedAbilities = new List<string>();

		/// <summary>
		/// The close and cancel buttons share one handler, so both play the cancel sound and
		/// destroy the popup.
		/// </summary>
		public override void
			Initialize()
		{
			base.Initialize();

			closeButton.onClick.AddListener(OnCancelClicked);
			cancelButton.onClick.AddListener(OnCancelClicked);
			useAbilityButton.onClick.AddListener(UseAbilityClicked);
		}

		private void OnCancelClicked()
		{
			SoundManager.PlayUiSound(UiSound.CancelButton);
			Destroy();
		}

		/// <summary>
		/// The caller's UseAbility handler runs before the popup is destroyed.
		/// </summary>
		private void
			UseAbilityClicked()
		{
			UseAbility.Invoke();
			Destroy();
		}

		/// <summary>
		/// Hides the use and cancel buttons, so only the close button remains.
		/// </summary>
		public void OnlyInfo()
		{
			useAbilityButton.gameObject.Disable();
			cancelButton.gameObject.Disable();
		}

        public bool IsFromTalant()
        {
	        return talantTemplate != null;
        }

		public bool IsFromCar()
		{
			return carTemplate != null;
		}

		/// <summary>
		/// Each description is followed by a newline, so abilities A and B give "A\nB\n". An empty
		/// list gives an empty string.
		/// </summary>
		public string GetAllCarActiveAbilities()
		{
			string res = string.Empty;
			for (int i = 0, cnt = carAddedAbilities.Count; i < cnt; i++)
			{
				res +=  GameData.GetAbilityTemplate(carAddedAbilities[i]).Description_ByLanguage;
				res += "\n";
			}

			return res;
		}

		public TalentTemplate GetTalantTemplate()
		{
			return talantTemplate;
		}

		/// <summary>
		/// A passive ability hides the use button. Otherwise the button can be pressed only when
		/// the charge count is not zero. A Command-type ability must also pass the tactical view's
		/// command check; other types skip that check because || short-circuits.
		/// </summary>
		public void SetAbility(Ability ability, UiAbilityButton button)
		{
			this.abilityDataOwner.Ability = ability;
			if (this.abilityDataOwner.AbilityTemplate.IsPassive())
			{
				this.useAbilityButton.gameObject.Disable();
			}
			else
			{
				Command command;
				var checkCommand = this.abilityDataOwner.AbilityTemplate.Type != AbilityType.Command ||
				                   this.UiManager.TacticalViewInstance.GetAndCheckAbilityCommand(this.abilityDataOwner.Ability, out command);
				var chargesExist = this.abilityDataOwner.Ability.Charges != 0;

				this.useAbilityButton.interactable = chargesExist && checkCommand;
			}
		}

		/// <summary>
		/// Info-only view: the use button is always hidden. The icon is tinted and refreshed, and
		/// the talent and car are stored so IsFromTalant and IsFromCar can report them.
		/// </summary>
		public void SetAbility(string templateId, Color iconColor, TalentTemplate template = null, CarTemplate car = null, List<string> carAbilities = null)
		{
			this.abilityDataOwner.AbilityTemplate = GameData.GetAbilityTemplate(templateId);
			this.useAbilityButton.gameObject.Disable();

            if (this.icon != null)
            {
	            this.icon.color = iconColor;
	            this.icon.GetComponent<UiAbilityIconComponent>()
		            .OnDataUpdated();
            }

            this.talantTemplate   = template;
            carTemplate = car;
            carAddedAbilities = carAbilities;
		}

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so nothing is highlighted during Battle3 after turn 4,
        /// or at any step while a UiPlaycardInfoBattle canvas is open.
        /// </summary>
        public override void ShowTutorial(TutorialStep step)
        {
	        base.ShowTutorial(step);

            if (step == TutorialStep.Battle3 && TacticalGameInstance.GameWorld.Tactical.Grid.GetMission().Turn > 4 || UiCanvasManager.FindCanvas<UiPlaycardInfoBattle>() != null)
                return;

            Interactable = false;
            Highlight(useAbilityButton.gameObject);

            WrapElementsToCanvas(useAbilityButton.gameObject);
        }
	}
}
