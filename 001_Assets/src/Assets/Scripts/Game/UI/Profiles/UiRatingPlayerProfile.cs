/*
 * Fills one row of a rating list from a ProfileRatingInfo and opens that player's profile when the
 * row's button is clicked. Data enters through userRatingInfo, which decides whether the row is
 * the local player's by comparing account ids with the canvas's game instance, or through
 * SetProfileInfo directly. The account id kept in Id is what the click handler later passes on.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Server.Api.Rest;
using Assets.Scripts.Game.UI.Canvases;

using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Evrino.MadDogs;

using System;

namespace Assets.Scripts.Game.UI.Profiles
{
	public class UiRatingPlayerProfile : MonoBehaviour
	{
		[SerializeField]
		protected Text profileName;

		[SerializeField]
		protected Text clanName;

		[SerializeField]
		protected Image clanImage;

		[SerializeField]
		protected Image socialAvatarImage;

		[SerializeField]
		protected Button profileButton;

		[SerializeField]
		protected Text ratingPosition;

		[SerializeField]
		protected Text profileLevel;

		[SerializeField]
		protected Text profileScore;

		[SerializeField]
		protected Text winLooseLabel;

		[SerializeField]
		protected Image ratingPositionChangeIndicator;

		[SerializeField]
		protected GameObject IsMyProfileGameObject;

		protected String Id;

		/// <summary>
		/// Null short-circuits the comparison, so a null value reaches SetProfileInfo with false
		/// and never asks the canvas for an account id.
		/// </summary>
		public ProfileRatingInfo userRatingInfo { set { SetProfileInfo(value, value != null && value.AccountId == GetComponentInParent<UiCanvas>().StrategyGameInstance.AccountId); } }

		public int userLevel { set { profileLevel.text = value.ToString(); } }

		private void Start()
		{
			profileButton.onClick.AddListener(OnProfileClicked);
		}

		private void OnProfileClicked()
		{
			SoundManager.PlayUiSound(UiSound.UserProfileButton);
			UiCanvas canvas = gameObject.GetComponentInParent<UiCanvas>();
            // Set before RedirectTo so the static value is already in place when the profile
            // screen is opened.
            UiMyProfilePlayer.AccountToShow = Id;
			canvas.UiManager.UiScreenManager.RedirectTo(UiScreen.UiMyProfilePlayer, null, false, false);
		}

		public void SetProfileInfo(ProfileRatingInfo profileRatingInfo, bool isMyProfile)
		{
			// A null entry hides the row and leaves every field, including Id, as it was.
			if (profileRatingInfo == null)
			{
				gameObject.Disable();
				return;
			}
			
			Id = profileRatingInfo.AccountId;
			profileName.text = GetPlayerName(profileRatingInfo.Name);
			clanName.text = profileRatingInfo.ClanName ?? string.Empty;
			profileLevel.text = profileRatingInfo.Level.ToString();
			ratingPosition.text = profileRatingInfo.Rank.ToString();
			profileScore.text = profileRatingInfo.Value.ToString();
			// Shown as wins over defeats, e.g. 12 wins and 5 defeats give "12/5".
			winLooseLabel.text = profileRatingInfo.Wins + "/" + profileRatingInfo.Defeats;
			clanImage.sprite = UiIconHelper.ClanIcon(profileRatingInfo.ClanPicture);

			socialAvatarImage.gameObject.Disable();
			ratingPositionChangeIndicator.gameObject.Disable();

			IsMyProfileGameObject.SetActiveFast(isMyProfile);
		}

		private string GetPlayerName(string playerName)
		{
			// Cuts the name at its first '#': "Rex#1234" becomes "Rex". A '#' at index 0, or no
			// '#', keeps the whole name; a null name throws.
			var index = playerName.IndexOf("#", StringComparison.Ordinal);
			if (index > 0)
				playerName = playerName.Substring(0, index);

			return playerName;
		}
	}
}
