/*
 * Displays one effect icon and opens a matching popup when clicked. Each SetEffect overload stores
 * the effect and picks the sprite and tint from an ability, weapon modification, car, talent or
 * playcard template. SetStatusEffect clears the effect and stores a status instead. OnClick
 * branches on that stored state: abilities and weapon modifications open info-only popups, and a
 * null effect opens the status popup. UiManager has to be set before a click, as the buff list
 * does after each pool fetch.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo
{
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(Image))]
	public class UiBuffComponent : MonoBehaviour
	{
		/// <summary>
		/// Assigned from code rather than serialized; OnClick reaches the canvas manager through it
		/// to create popups.
		/// </summary>
		[NonSerialized]
		public UiManager UiManager;

		[SerializeField]
		private Image iconImage;

		private Effect effect;
        private EffectStatus statusEffect;

		/// <summary>
		/// The talent and car overloads set these, and they go to the ability popup. The other
		/// overloads do not reset them, so they keep whatever was last assigned.
		/// </summary>
		private TalentTemplate talentTemplate;
        private CarTemplate carTemplate;
        private List<string> carAddedAbilities = new List<string>();

		private void Start()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Effects whose source is neither an ability nor a weapon modification open no popup.
		/// </summary>
		private void OnClick()
		{
			if (effect != null)
			{
				if(effect.Source.Type == IdentityType.Ability)
				{
					var abilityPopup = UiManager.UiCanvasManager.GetOrCreatePopup<UiAbilityPopup>();

					// The popup's template id comes from the last Ability-typed identity that
					// LastOrDefault finds in the effect's source.
					var abilitySource = effect.Source.LastOrDefault(IdentityType.Ability);
					var abilityId = abilitySource.TemplateId;

					// The icon's current tint is passed on as the popup colour.
					abilityPopup.SetAbility(abilityId, Color, talentTemplate, carTemplate, carAddedAbilities);
					abilityPopup.OnlyInfo();
				}
				else if (effect.Source.Type == IdentityType.WeaponModification)
				{
					var weaponModPopup = UiManager.UiCanvasManager.GetOrCreatePopup<UiWeaponModificationPopup>();

					var abilitySource = effect.Source.LastOrDefault(IdentityType.WeaponModification);
					var weaponModTemplateId = abilitySource.TemplateId;

					weaponModPopup.SetWeaponModification(weaponModTemplateId, Color);
					weaponModPopup.OnlyInfo();
				}
			}
            else
            {
				var abilityPopup = UiManager.UiCanvasManager.GetOrCreatePopup<UiStatusPopUp>();
				abilityPopup.SetStatusEffect(this.statusEffect);
            }

        }

		public Sprite Sprite
		{
			get { return iconImage.sprite; }
			set
			{
				iconImage.sprite = value;
			}
		}

		public Color Color
		{
			get { return iconImage.color; }
			set
			{
				iconImage.color = value;
			}
		}
		/// <summary>
		/// A missing icon falls back to InvalidImage and logs the template id. A positive applied
		/// value tints with the money colour and a negative one with the hit-point colour. A value
		/// of zero keeps the previous tint.
		/// </summary>
		public void SetEffect(Effect e, AbilityTemplate template)
		{
			effect = e;
			if (template.Icon == null)
			{
				Sprite = UiResourcesHelper.InvalidImage;
				Debug.LogError("ability have no Icon! template: " + template.Id);
			}
			else
			{
				var icon = template.Icon.Big.Id;
				Sprite = UiResourcesHelper.Load<Sprite>(icon);
			}

			if (effect.AppliedValue > 0)
			{
				Color = UiColor.MoneyColor;
			}
			else if (effect.AppliedValue < 0)
			{
				Color = UiColor.HitPointsColor;
			}
		}

		/// <summary>
		/// The small icon of the modification's item is used, with a plain white tint.
		/// </summary>
		public void SetEffect(Effect e, WeaponModificationTemplate template)
		{
			effect = e;
			if (template.Item.IconSet == null)
			{
				Sprite = UiResourcesHelper.InvalidImage;
				Debug.LogError("weapon modification have no Icon! template: " + template.Id);
			}
			else
			{
				var icon = template.Item.IconSet.Small.Id;
				Sprite = UiResourcesHelper.Load<Sprite>(icon);
			}

			Color = Color.white;
		}

		public void SetEffect(Effect e, CarTemplate template, List<string> carAbilitiesToShow=null)
		{
			effect = e;
			if (template.IconSet == null)
			{
				Sprite = UiResourcesHelper.InvalidImage;
				Debug.LogError("car have no Icon! template: " + template.Id);
			}
			else
			{
				// IconSet is only checked for null. The sprite actually loaded is the shared
				// CarBonus ability icon, not one from the car template.
				var icon = "Icons/Abilities/" + "CarBonus";
				Sprite = UiResourcesHelper.Load<Sprite>(icon);
			}

			Color = Color.white;
            carTemplate = template;
            // Becomes null when the caller leaves out the list.
            carAddedAbilities = carAbilitiesToShow;
        }

		public void SetEffect(Effect e, TalentTemplate template)
		{
			effect = e;
			if (template.Item.IconSet == null)
			{
				Sprite = UiResourcesHelper.InvalidImage;
				Debug.LogError("talant have no Icon! template: " + template.Id);
			}
			else
			{
				var icon = template.Item.IconSet.Small.Id;
				Sprite = UiResourcesHelper.Load<Sprite>(icon);
			}

			Color = UiColor.MoneyColor;
			this.talentTemplate = template;
		}

		/// <summary>
		/// Same fallback and logging as the other overloads, using the playcard's small icon and
		/// the money colour.
		/// </summary>
		public void SetEffect(Effect e, PlaycardTemplate template) 
		{
			effect = e;
			if (template.IconSet == null)
			{
				Sprite = UiResourcesHelper.InvalidImage;
				Debug.LogError("talant have no Icon! template: " + template.Id);
			}
			else
			{
				var icon = template.IconSet.Small.Id;
				Sprite = UiResourcesHelper.Load<Sprite>(icon);
			}

			Color = UiColor.MoneyColor;
		}

        #region StatusEffect
        /// <summary>
        /// Setting effect to null makes OnClick open the status popup for this status.
        /// </summary>
        public void SetStatusEffect(Evrino.MadDogs.GameParameters.EffectStatus effectStatus, UnityEngine.Color statusColor)
		{
			effect = null;
            statusEffect = effectStatus;
			Sprite = UiResourcesHelper.LoadStatusEffectIcon(effectStatus);
			Color = statusColor;
		}

        #endregion
    }
}
