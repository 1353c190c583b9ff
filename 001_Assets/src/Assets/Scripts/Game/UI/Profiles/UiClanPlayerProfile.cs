/*
 * Row for one clan member in a ranked list. SetProfileInfo fills the name, localized rank, level
 * and score, and marks the viewer's own row. SetPositionNumber writes the place separately, and
 * clicking the row opens that member's profile.
 */
using Assets.Scripts.Game.UI.Common;

namespace Assets.Scripts.Game.UI.Profiles
{
	using Canvases;
	using Common.Canvas;
	using UnityEngine;
	using UnityEngine.UI;

	using DataOwner;
	using Evrino.MadDogs.GameParameters;
	using Evrino.MadDogs.Server.Api.Channels.ClanRoom;

	/// <summary>
	/// A plain MonoBehaviour, so it reaches the UI manager through its parent canvas rather than a
	/// base class.
	/// </summary>
	public class UiClanPlayerProfile : MonoBehaviour
	{
		protected string Id;
		[SerializeField]
		protected Text profileName;
		[SerializeField]
		protected Button profileButton;
		[SerializeField]
		protected Text ratingPosition;
		[SerializeField]
		protected Text profileLevel;
		[SerializeField]
		protected Text profileScore;
		[SerializeField]
	    protected Text cardGifted;
		[SerializeField]
		protected Image ratingPositionChangeIndicator;
		[SerializeField]
		protected Image onlineIcon;
		[SerializeField]
		protected GameObject IsMyProfileGameObject;

		private void Start()
		{
			profileButton.onClick.AddListener(OnProfileClicked);
		}

		private void OnProfileClicked()
		{
			// If no UiCanvas is among the parents, the next line throws a NullReferenceException.
			var parentCanvas = gameObject.GetComponentInParent<UiCanvas>();
			UiMyProfilePlayer.AccountToShow = Id;
			parentCanvas.UiManager.UiScreenManager.RedirectTo(UiScreen.UiMyProfilePlayer);
		}

		public void SetProfileInfo(ClanMembershipInfo member, bool isMyProfile, GameData gameData)
		{
			Id = member.Id;
			profileName.text = member.Name;
			// Adds the rank as a smaller second line using rich-text size markup; rank 2, for
			// example, reads the localization key "UiClanRank_2".
			profileName.text += "\n<size=20>" + gameData.GetLocalizationString("UiClanRank_" + member.Rank).Text + "</size>";
			profileLevel.text = member.Level.ToString();
			profileScore.text = member.Score.ToString();
			// The rating change indicator is always hidden for clan rows.
			ratingPositionChangeIndicator.gameObject.Disable();
			IsMyProfileGameObject.SetActiveFast(isMyProfile);
		}

		public void SetPositionNumber(int value)
		{
			ratingPosition.text = value.ToString();
		}
	}
}
