/*
 * Clan section of a player profile. SetProfile does one of three things: it hides the block, shows
 * submission mode for a player invited to the viewer's clan, or shows the player's clan and rank.
 * In the last case it picks promote, demote or kick controls by comparing the player's rank with
 * the viewer's rank in the cached clan info. The handlers bound there ask for confirmation where
 * needed and call the clan service. They report the outcome through OnPromoteComplete or by going
 * back a screen.
 */
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Helpers;
using JetBrains.Annotations;

namespace Assets.Scripts.Game.UI.Profiles
{
	using System;
	using System.Linq;
	using Assets.Plugins.Async;
	using Assets.Scripts.Game.UI.Common;
	using Assets.Scripts.Game.UI.Common.Canvas;
	using UnityEngine;
	using UnityEngine.UI;

	using DataOwner;

	using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
	using Evrino.MadDogs.Server.Api.Rest;

	public class UiClanProfileBlock : UiCanvasElement
	{
		[SerializeField]
		protected Text clanName;
		[SerializeField]
		protected Text rank;
		[SerializeField]
		protected Image clanIcon;
		[SerializeField]
		protected GameObject promotionButtons;
		[SerializeField]
		protected Button openPromotionButton;
		[SerializeField]
		protected UiButtonComponent promoteButton;
		[SerializeField]
		protected UiButtonComponent demoteButton;
		[SerializeField]
		protected CanvasGroup ClanCanvasGroup;

		/// <summary>
		/// Name shown in the kick and leader confirmations, with the "#" suffix already removed by
		/// SetProfile.
		/// </summary>
		private string profileName;

		private void Start()
		{
			openPromotionButton.onClick.AddListener(OnOpenPromotionsClicked);
		}

		private void OnOpenPromotionsClicked()
		{
			// Toggles the panel that holds the promote and demote buttons.
			promotionButtons.SetActiveFast(!promotionButtons.activeSelf);
		}

		public void SetProfile([NotNull]ProfileInfo profile)
		{
			if (String.IsNullOrEmpty(profile.ClanId) || profile.ClanId == "000000000000000000000000")
			{
				if (UiManager.ClanInfo != null)
				{
					
					// Submission mode needs both a pending invitation for this player and a viewer
					// rank of at least 3; First throws if the viewer is missing from the cached
					// members.
					var invitation = UiManager.ClanInfo.Invitations.FirstOrDefault(m=>m.Id==profile.Id);

					if (invitation != null && UiManager.ClanInfo.Members.First(m=>m.Id==StrategyGameInstance.AccountId).Rank >= 3)
					{
						UpdateSubmission(profile);						
						return;
					}
				}
				// Any clanless player who fails that check gets no clan block.
				gameObject.Disable();
			}
			else
			{
				var n = profile.Name;
				int index = n.IndexOf("#", StringComparison.Ordinal);
				// For other players the part from "#" onward is cut, so "Name#12" shows as "Name".
				// The viewer's own name is kept whole, as is a name that starts with "#".
				if (index > 0 && profile.Id != StrategyGameInstance.AccountId)
					n = n.Substring(0, index);

				profileName = n;
				gameObject.Enable();
				// Rank controls need a shared clan, another player, cached clan info and a viewer
				// rank of at least 3. The null check on the clan info comes before the member
				// lookup, so a missing cache short-circuits instead of throwing.
				bool changeRankEnabled = profile.ClanId == StrategyGameInstance.ProfileInfo.ClanId &&
										 profile.Id != StrategyGameInstance.AccountId && 
										 UiManager.ClanInfo != null &&
										 UiManager.ClanInfo.Members.First(m => m.Id == StrategyGameInstance.AccountId).Rank >= 3;

				// Controls are reset to hidden first because the block may be reused for another
				// profile.
				openPromotionButton.gameObject.Disable();
				promotionButtons.Disable();

				clanName.text = profile.ClanName;
				rank.text = string.Empty;
				clanIcon.sprite = UiClanIconHelper.GetIcon(profile.ClanPicture);

				if (UiManager.ClanInfo != null && profile.ClanId == UiManager.ClanInfo.Id)
				{
					// The rank stays empty if the shown player is missing from the cached members of the
					// viewer's clan.
					var shownMember = UiManager.ClanInfo.Members.FirstOrDefault(m => m.Id == profile.Id);
					if (shownMember != null)
						rank.text = GameData
							.GetLocalizationString("UiClanRank_" + shownMember.Rank).Text;
				}

				if (!changeRankEnabled) return;

				var member = UiManager.ClanInfo.Members.FirstOrDefault(m => m.Id == profile.Id);

				if (member == null) return;

				rank.text = GameData.GetLocalizationString("UiClanRank_" + member.Rank).Text;

				var self = UiManager.ClanInfo.Members.First(m => m.Id == StrategyGameInstance.AccountId);

				// A member of rank 3 or more can be changed only by a viewer of rank 4; for
				// example, a rank 3 viewer sees no controls for another rank 3 member.
				if(member.Rank >= 3 && self.Rank != 4) return;

				openPromotionButton.gameObject.Enable();

				// Rank 0 cannot be lowered further, so the lower button becomes a kick, which asks
				// for confirmation first.
				if (member.Rank == 0)
				{
					demoteButton.Text = GameData.LocalizationStrings.UiClanKickButton();
					// Listeners are cleared before adding so repeated SetProfile calls do not
					// stack handlers; the lambdas capture the rank read at this point.
					demoteButton.OnClick.RemoveAllListeners();
					demoteButton.OnClick.AddListener(() => OnKickClicked(profile.Id));
				}
				else
				{
					demoteButton.Text = GameData.LocalizationStrings.UiClanDemoteButton();
					demoteButton.OnClick.RemoveAllListeners();
					demoteButton.OnClick.AddListener(() => Demote(profile.Id, member.Rank));
				}

				if (member.Rank >= 3)
				{
					promoteButton.Text = GameData.LocalizationStrings.UiClanPromoteToLeaderButton();
					promoteButton.gameObject.Enable();
				}
				else
				{
					// A viewer below rank 4 cannot raise a rank 2 member, so a rank 3 viewer sees
					// only the demote button for a rank 2 member.
					if (member.Rank == 2 && self.Rank != 4)
					{
						promoteButton.gameObject.Disable();
					}
					else
					{
						promoteButton.Text = GameData.LocalizationStrings.UiClanPromoteButton();
						promoteButton.gameObject.Enable();
					}
				}
				promoteButton.OnClick.RemoveAllListeners();
				promoteButton.OnClick.AddListener(()=> OnPromoteClicked(profile.Id, member.Rank));
			}
		}

		private void UpdateSubmission(ProfileInfo profile)
		{
			// Dims the block and moves the button panel to local y 0, keeping its x.
			ClanCanvasGroup.alpha = 0.5f;
			promotionButtons.transform.localPosition = new Vector3(promotionButtons.transform.localPosition.x, 0);
			clanName.text = UiManager.ClanInfo.Name;
			clanIcon.sprite = UiClanIconHelper.GetIcon(UiManager.ClanInfo.Picture);
			rank.text = Localization.UiClanSubmissionLabel();

			promoteButton.Text = Localization.UiClanAcceptButton();
			demoteButton.Text = Localization.UiClanRejectButton();

			promoteButton.OnClick.RemoveAllListeners();
			promoteButton.OnClick.AddListener(() =>
			{
				// Going back a screen is passed as the callback to run after the request.
				UiManager.ClanHelper.AcceptClanJoinRequest(profile.Id, UiManager.UiScreenManager.OnBackPressed);
			});

			demoteButton.OnClick.RemoveAllListeners();
			demoteButton.OnClick.AddListener(() =>
			{
				UiManager.ClanHelper.RejectClanJoinRequest(profile.Id, UiManager.UiScreenManager.OnBackPressed);
			});
		}

		private void OnKickClicked(string id)
		{
			UiManager.PopUpHelper.Confirm(Localization.UiClanConfirmKickTitle(),
				Localization.UiClanConfirmKickMessage(profileName),
				Localization.YesButton(), Localization.NoButton(), () => { Kick(id); });
		}

		private void Kick(string id)
		{
			StrategyGameInstance.Clan.KickClanMember(id).ContinueWith((Promise<SuccessResponse> p) =>
			{
				// Goes back whatever the result, since the response is not inspected.
				UiManager.UiScreenManager.OnBackPressed();
			});
			// Hides the buttons at once without waiting for the server.
			promotionButtons.Disable();
		}

		private void OnPromoteClicked(string id, int fromRank)
		{
			// Only a move up from rank 3 asks for confirmation; its message names the localized
			// rank 3 title.
			if (fromRank == 3)
			{
				UiManager.PopUpHelper.Confirm(Localization.UiClanConfirmSetLeaderTitle(),
				Localization.UiClanConfirmSetLeaderMessage(profileName, GameData.GetLocalizationString("UiClanRank_" + 3).Text),
				Localization.YesButton(), Localization.NoButton(), () => { Promote(id, fromRank); });
			}
			else
			{
				Promote(id, fromRank);
			}
		}

		private void Promote(string id, int fromRank)
		{
			// Promote and Demote both report through OnPromoteComplete.
			StrategyGameInstance.Clan.PromoteClanMember(id, fromRank).ContinueWith(OnPromoteComplete);
			promotionButtons.Disable();
		}

		private void Demote(string id, int fromRank)
		{
			StrategyGameInstance.Clan.DemoteClanMember(id, fromRank).ContinueWith(OnPromoteComplete);
			promotionButtons.Disable();
		}

		private void OnPromoteComplete(Promise<ClanPromoteResponse> promise)
		{
			// A failed request shows the generic error popup and is logged.
			if (promise.HasErrors)
			{
				UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(),
					Localization.UnknownErrorMessage(), Localization.OkButton());
				Log.Error("Member Promotion is ended with error: " + promise.Error);
			}
			else
			{
				var result = promise.GetResult().InviteResult;
				Log.Info("Member Promotion is ended with result: " + result);
				switch (result)
				{
					// Success shows no popup, and the screen is not refreshed here.
					case ClanPromoteResult.Done:
						{
							break;
						}
					case ClanPromoteResult.Busy:
						{
							UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(),
								Localization.UnknownErrorMessage(), Localization.OkButton());
							break;
						}
					case ClanPromoteResult.MemberGone:
						{
							UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(),
								Localization.UiClanPromoteResultMemberGone(), Localization.OkButton());
							break;
						}
					case ClanPromoteResult.NoRights:
						{
							UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(),
								Localization.UiClanNoRightsError(), Localization.OkButton());
							break;
						}
					case ClanPromoteResult.Error:
						{
							UiManager.PopUpHelper.Notification(Localization.PopUpEmailNotSendError(),
								Localization.UnknownErrorMessage(), Localization.OkButton());
							break;
						}
					// A result value outside the listed cases throws inside the continuation.
					default:
						{
							throw new ArgumentOutOfRangeException();
						}
				}
			}
		}
	}
}
