/*
 * Row for a clan join candidate. SetProfileInfo stores the candidate's id and name from either a
 * membership or an invitation record. The buttons wired in Start pass that id to the clan helper
 * to accept or reject the candidate, or open the candidate's profile screen.
 */
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using JetBrains.Annotations;

namespace Assets.Scripts.Game.UI.Profiles
{
	using Assets.Scripts.Game.UI.Common;
	using Canvases;
	using Common.Canvas;
	using UnityEngine;
	using UnityEngine.UI;

	using DataOwner;

	using Evrino.MadDogs.Server.Api.Channels.ClanRoom;

	public class UiClanCandidateProfile : UiCanvasElement
	{
		[SerializeField]
		protected Text profileName;
		[SerializeField]
		protected Button profileButton;
		[SerializeField]
		protected UiButtonComponent acceptButton;
		[SerializeField]
		protected UiButtonComponent rejectButton;
		
		/// <summary>
		/// Empty until SetProfileInfo runs; every button handler reads it.
		/// </summary>
		protected string Id;

		private void Start()
		{
			profileButton.onClick.AddListener(OnProfileClicked);
			acceptButton.OnClick.AddListener(OnAcceptClicked);
			rejectButton.OnClick.AddListener(OnRejectClicked);

			acceptButton.Text = Localization.UiClanAcceptButton();
			rejectButton.Text = Localization.UiClanRejectButton();
		}

		private void OnAcceptClicked()
		{
			UiManager.ClanHelper.AcceptClanJoinRequest(Id);
		}

		private void OnRejectClicked()
		{
			UiManager.ClanHelper.RejectClanJoinRequest(Id);
		}

		private void OnProfileClicked()
		{
			// The static AccountToShow is set before the redirect so the profile screen has the id
			// when it opens.
			UiMyProfilePlayer.AccountToShow = Id;
			UiManager.UiScreenManager.RedirectTo(UiScreen.UiMyProfilePlayer);
		}

		public void SetProfileInfo( [NotNull] ClanMembershipInfo clanMembershipInfo)
		{
			Id = clanMembershipInfo.Id;
			profileName.text = clanMembershipInfo.Name;
		}

		public void SetProfileInfo( [NotNull] ClanInvitationInfo clanMembershipInfo)
		{
			Id = clanMembershipInfo.Id;
			profileName.text = clanMembershipInfo.Name;
		}
	}
}
