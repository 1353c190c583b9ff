/*
 * Gives the UiAbilityDataOwner on this object the first active or passive ability of the playcard
 * template, depending on the serialized abilityType. The object is hidden when there is no
 * playcard data owner.
 */
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo
{
	[RequireComponent(typeof(UiAbilityDataOwner))]
	public class UiPlaycardAbilityTransmitterComponent : UiDataOwnerComponent
	{
		enum LocalAbilityType
		{
			Active,
			Passive
		}

		[SerializeField]
		LocalAbilityType abilityType = LocalAbilityType.Passive;

		public override void OnDataUpdated()
		{
			base.OnDataUpdated();
			var dataOwner = DataOwner as UiPlaycardDataOwner;

			if (dataOwner == null)
			{
				gameObject.Disable();
				return;
			}

			this.gameObject.Enable();
			if (abilityType == LocalAbilityType.Active)
			{ 
				// FirstOrDefault returns null when no ability matches, which clears the target's
				// template.
				GetComponent<UiAbilityDataOwner>().AbilityTemplate = dataOwner.PlaycardTemplate.Abilities.FirstOrDefault(a => a.IsItActiveAbilityForInfo());
			}
			else
			{
                GetComponent<UiAbilityDataOwner>().AbilityTemplate = dataOwner.PlaycardTemplate.Abilities.FirstOrDefault(a => a.IsItPassiveAbilityForInfo());
            }

			gameObject.Disable();
		}
	}
}
