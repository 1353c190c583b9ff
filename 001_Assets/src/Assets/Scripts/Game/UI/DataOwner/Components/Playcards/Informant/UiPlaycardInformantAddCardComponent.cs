/*
 * Fills an informant card slot's text and icon when the playcard data owner has no playcard
 * component. An empty slot shows the localized slot label with the icon. A chosen template shows
 * its upper-cased item name and hides the icon.
 */
using System.Linq;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Helpers.Strategy;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.Informant
{
	public class UiPlaycardInformantAddCardComponent : UiDataOwnerComponent
	{
		[SerializeField]
		private Text textComponent;

		[SerializeField]
		private GameObject iconGameObject;

		public override void OnDataUpdated()
		{
			base.OnDataUpdated();
			var playCardDataOwner = DataOwner as UiPlaycardDataOwner;

			// An owner that already has a PlaycardComponent leaves the text and icon untouched.
			if (playCardDataOwner == null || playCardDataOwner.PlaycardComponent != null)  
			{
				return;
			}
			else if (playCardDataOwner.PlaycardTemplate == null)
			{
				textComponent.text = Localization.PlaycardSlot().ToUpper();
				iconGameObject.Enable();
			}
			else
			{
				textComponent.text = playCardDataOwner.PlaycardTemplate.Item.DisplayName.ToUpper();
				iconGameObject.Disable();

				// Only the first playcard entity listed for the template is checked. The notes are
				// tested in order: not owned, then in a squad (SquadId not 0), then busy. At most
				// one red-tinted note is appended, so a card in a squad never shows the busy note.
				var entityPlaycard = playCardDataOwner.GameWorld.Strategy.Items.ListPlaycards(playCardDataOwner.PlaycardTemplate.Id).FirstOrDefault();

				if (entityPlaycard == null)
				{
					textComponent.text += UiColorHelper.AddHtmlColorCode("\n\n" + Localization.InformantChoiceNoPlaycardLabel(), UiColor.HitPointsColor).ToUpper();
				}
				else if (entityPlaycard.GetComponent<Evrino.MadDogs.Game.Components.Strategy.PlaycardComponent>().SquadId != 0)
				{
					textComponent.text += UiColorHelper.AddHtmlColorCode("\n\n" + Localization.InformantChoiceInSquad(), UiColor.HitPointsColor).ToUpper();
				}
				else if (PlaycardsFilter.IsBusy(entityPlaycard))
				{
					textComponent.text += UiColorHelper.AddHtmlColorCode("\n\n" + Localization.InformantChoiceOnMission(), UiColor.HitPointsColor).ToUpper();
					
				}
			}             
		}
	}
}
