/*
 * Runs a clan chat screen. Initialize builds four pools of message views from serialized template
 * views, requests the clan message feed and wires up the buttons. Both the loaded feed and later
 * pushed events are sent by message type to the matching pool, and the player's own chat lines go
 * to a separate pool. Text is sent only when it matches a regex from clan settings. The playcard
 * ask button stays disabled while a static cooldown end time lies in the future, and its label is
 * refreshed once a second through EachSecondUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Chat;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiTopPanelDisabled]
	[UiResource("Clans/UiClanChat")]
	public class UiClanChat : UiCanvas
	{
		[SerializeField] private InputField inputField;
		[SerializeField] private UiButtonComponent askPlaycardButton;
		[SerializeField] private ScrollRect scrollRect;

		[SerializeField] private UiChatPlaycardAsk playcardAsk;
		[SerializeField] private UiChatJoinMessage joinMessage;
		[SerializeField] private UiChatMessage textMessage;
		[SerializeField] private UiChatMessage myTextMessage;

		[SerializeField] private Button moveDownButton;
		[SerializeField] private Button sendMessageButton;
		[SerializeField] private Button closeInputButton;
		/// <summary>
		/// Static, so the end time outlives this canvas and applies again when the screen is
		/// reopened. MinValue gives negative remaining ticks in UpdateCooldown, which means no
		/// cooldown.
		/// </summary>
		public static DateTime CooldownEnded = DateTime.MinValue;

		private UiPool<UiChatPlaycardAsk> askPlaycardMessagePool;
		private UiPool<UiChatJoinMessage> joinMessagePool;
		private UiPool<UiChatMessage> textMessagePool;
		private UiPool<UiChatMessage> myTextMessagePool;
		
		/// <summary>
		/// Set only by UpdateCooldown. EachSecondUpdate refreshes the countdown only while this is
		/// true.
		/// </summary>
		private bool isOnCooldown;
		
		/// <summary>
		/// Gates every send: text that does not match is never posted.
		/// </summary>
		private Regex messageRegEx;
		
		public override void Initialize()
		{
			base.Initialize();
			
			IsPopUp = false;

			askPlaycardMessagePool = new UiPool<UiChatPlaycardAsk>(playcardAsk);
			askPlaycardMessagePool.SortByViewList = true;
			joinMessagePool = new UiPool<UiChatJoinMessage>(joinMessage);
			joinMessagePool.SortByViewList = true;
			textMessagePool = new UiPool<UiChatMessage>(textMessage);
			textMessagePool.SortByViewList = true;
			myTextMessagePool = new UiPool<UiChatMessage>(myTextMessage);
			myTextMessagePool.SortByViewList = true;
			
			messageRegEx = new Regex(GameData.ClanSettings.MessageOfTheDayRegex);

			// The feed arrives asynchronously in OnRequestMessageComplete, which fills the pools
			// and scrolls to the bottom.
			StrategyGameInstance.Clan.RequestMessages(null, null, null).ContinueWith(OnRequestMessageComplete);
			askPlaycardButton.OnClick.AddListener(OnAskClicked);

			inputField.onValueChanged.AddListener(OnInputValueChanged);
			moveDownButton.onClick.AddListener(OnMoveDownClicked);
			sendMessageButton.onClick.AddListener(OnSendMessageClicked);
			closeInputButton.onClick.AddListener(OnCloseInputClicked);

			// Picks up any cooldown left from an earlier instance, because CooldownEnded is
			// static.
			UpdateCooldown();

			// The input starts hidden. The first click on the send button shows it.
			inputField.gameObject.Disable();
		}

		/// <summary>
		/// The regex is checked again here because Update calls Send on Enter without going through
		/// OnSendMessageClicked. On a mismatch nothing happens and the input stays open.
		/// </summary>
		private void Send(string value)
		{
			if (messageRegEx.IsMatch(value))
			{
				StrategyGameInstance.Clan.PostMessage(inputField.text);
				inputField.text = string.Empty;
				inputField.gameObject.Disable();
				scrollRect.ScrollToBottom();
			}
		}

		private void OnCloseInputClicked()
		{
			inputField.text = string.Empty;
			inputField.gameObject.Disable();
		}

		/// <summary>
		/// Sending takes two steps: a click while the input is hidden shows it, and a click with
		/// matching text sends. Visible but non-matching text just leaves the input shown.
		/// </summary>
		private void OnSendMessageClicked()
		{
			if (inputField.gameObject.activeSelf && messageRegEx.IsMatch(inputField.text))
			{
				Send(inputField.text);
			}
			else
			{
				inputField.gameObject.Enable();
			}
		}

		private void OnMoveDownClicked()
		{
			scrollRect.ScrollToBottom();
		}

		private void OnInputValueChanged(String value)
		{
		}

		/// <summary>
		/// On error this shows a notification and logs, and no views are created. On success each
		/// entry is routed by type into its pool in feed order.
		/// </summary>
		private void OnRequestMessageComplete(Promise<ClanMessageFeedResponse> promise)
		{
			if (promise.HasErrors)
			{
				UiManager.PopUpHelper.Notification("OnRequestMessageComplete error",
					$"OnRequestMessageComplete ended with error: \n{promise.Error}",
					Localization.OkButton());
				Log.Error($"OnRequestMessageComplete is ended with error: {promise.Error}");
				return;
			}
			
			List<ClanMessageInfo> messages = promise.GetResult().Messages;
			ClanMessageInfo lastMessageOfTheDay = null;

			foreach (ClanMessageInfo message in messages)
			{
				if (message.Type == ClanMessageType.PlaycardAsked)
				{
					ClanPlaycardAskedEvent ev = (ClanPlaycardAskedEvent) message.Content;
					askPlaycardMessagePool.GetNextElement().SetEvent(ev);
				}
				else if (message.Type == ClanMessageType.MemberJoined)
				{
					ClanMemberJoinedEvent ev = (ClanMemberJoinedEvent) message.Content;
					joinMessagePool.GetNextElement().SetMessage(ev);
					
				}
				else if (message.Type == ClanMessageType.MemberKicked)
				{
					ClanMemberKickedEvent ev = (ClanMemberKickedEvent) message.Content;
					joinMessagePool.GetNextElement().SetMessage(ev);
				}
				else if (message.Type == ClanMessageType.ChatMessage)
				{
					if (message.MemberId == StrategyGameInstance.AccountId)
					{
						myTextMessagePool.GetNextElement().SetMessage(message);
					}
					else
					{
						textMessagePool.GetNextElement().SetMessage(message);
					}
				}
				else if (message.Type == ClanMessageType.ChatMessageOfTheDayChanged ||
				         message.Type == ClanMessageType.PlaycardRequestCooldown)
				{
					// Skips these types entirely, including the log line below.
					continue;
				}
				else if (message.Type == ClanMessageType.MessageOfTheDay)
				{
					lastMessageOfTheDay = message;
				}

				Log.Info($"message type: {message.Type}, content: {message.Content.ToString()}");
			}

			// Only the last message of the day in the feed is shown, and it goes after every other
			// entry so it sits at the bottom.
			if (lastMessageOfTheDay != null)
			{
				textMessagePool.GetNextElement().SetMessage(lastMessageOfTheDay);
			}
			
			scrollRect.ScrollToBottom();
		}

		private void OnAskClicked()
		{
			// Any card may be chosen and none is preselected. The picked entity is passed to
			// AskPlaycards.
			UiInformantPlaycardChoise choiseUi = UiCanvasManager.GetOrCreatePopup<UiInformantPlaycardChoise>();
			choiseUi.SetSimpleChoiceMode(e => true);
			choiseUi.SetSelectedCards(new Entity[0]);
			choiseUi.OnChoiseAction = AskPlaycards;
		}

		private void AskPlaycards(Entity entity)
		{
			if (UiManager.ClanInfo != null)
			{
				// The button stays disabled until UpdateCooldown runs again: on a cooldown event,
				// on the per-second tick while already on cooldown, or on the next Initialize.
				askPlaycardButton.Interactable = false;
				string templateId = GameWorld.Strategy.Items.GetPlaycard(entity).TemplateId;
				int level = GameWorld.Strategy.Items.GetPlaycard(entity).Level;
				int rarityLevel = GameWorld.Strategy.Items.GetQuantity(templateId);

				ClanMembershipInfo member = UiManager.ClanInfo.Members.FirstOrDefault(m => m.Id == StrategyGameInstance.AccountId);
				if (member != null)
				{
					// Membership date minus now, so a member who joined 10 days ago gives about
					// -10 days.
					TimeSpan period = member.MembershipDate - DateTime.UtcNow;
					UiManager.AnaliticsController.TryClanCardRequest(templateId, level, rarityLevel,
						(float) period.TotalDays);
				}
				else
				{
					Log.Error("AskPlaycards while member is Null");
				}

				// The request is sent even when the member lookup failed; only the analytics call
				// is skipped then.
				StrategyGameInstance.Clan.AskPlaycards(templateId, GameData.ClanSettings.MaxPlaycardsPerRequest).ContinueWith(OnAskPlaycardComplete);
			}
			else
			{
				Log.Error("AskPlaycards while clanInfo is Null");
			}
		}

		/// <summary>
		/// After an error nothing else runs. Otherwise the success analytics are recorded whatever
		/// the Success flag says.
		/// </summary>
		private void OnAskPlaycardComplete(Promise<SuccessResponse> promise)
		{
			if (promise.HasErrors)
			{
				UiManager.PopUpHelper.Notification("OnAskPlaycardComplete error",
					$"OnAskPlaycardComplete ended with error: \n{promise.Error}",
					Localization.OkButton());
				
				Log.Error($"OnAskPlaycardComplete is ended with error: {promise.Error}");
				return;
			}

			bool result = promise.GetResult().Success;
			
			Log.Info($"OnAskPlaycardComplete complete with result: {result}");
			
			UiManager.AnaliticsController.ClanCardRequestSuccess();
		}

		/// <summary>
		/// Holds the field's focus from the previous frame, so Enter still counts in the frame
		/// where the field has just lost focus.
		/// </summary>
		private bool inputWasFocused = false;

		private void Update()
		{
			if (inputWasFocused)
			{
				// GetKey is true on every frame the key is held. A successful Send clears and
				// hides the input, so the next frame no longer counts as focused.
				if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
				{
					Send(inputField.text);
				}
			}

			inputWasFocused = inputField.isFocused;
		}

		public override void OnEvent(IEvent eventObject)
		{
			base.OnEvent(eventObject);
			
			// Read before any view is added. If the list was at or near the bottom (0 is the
			// bottom), it is pinned there again afterwards. If the user had scrolled up, the
			// position is kept.
			bool scroll = scrollRect.verticalNormalizedPosition <= 0.02f;
			
			if (eventObject is ClanChatMessagePostedEvent)
			{
				ClanChatMessagePostedEvent message = (ClanChatMessagePostedEvent) eventObject;

				// Chat messages are handled apart from the chain below, which covers the other
				// types.
				if (message.Message.Type == ClanMessageType.ChatMessage)
				{
					if (message.Message.MemberId == StrategyGameInstance.AccountId)
					{
						myTextMessagePool.GetNextElement().SetMessage(message.Message);
					}
					else
					{
						textMessagePool.GetNextElement().SetMessage(message.Message);
					}
				}
				if (message.Message.Type == ClanMessageType.PlaycardAsked)
				{
					ClanPlaycardAskedEvent ev = (ClanPlaycardAskedEvent) message.Message.Content;
					askPlaycardMessagePool.GetNextElement().SetEvent(ev);
				}
				else if (message.Message.Type == ClanMessageType.MemberJoined)
				{
					ClanMemberJoinedEvent ev = (ClanMemberJoinedEvent) message.Message.Content;
					joinMessagePool.GetNextElement().SetMessage(ev);
				}
				else if (message.Message.Type == ClanMessageType.MemberKicked)
				{
					ClanMemberKickedEvent ev = (ClanMemberKickedEvent) message.Message.Content;
					joinMessagePool.GetNextElement().SetMessage(ev);
				}
				else if (message.Message.Type == ClanMessageType.PlaycardDonated)
				{
					ClanPlaycardDonatedEvent ev = (ClanPlaycardDonatedEvent) message.Message.Content;
					// A donation updates the most recent ask from the same asking player. If no
					// such ask is shown, the donation is ignored.
					UiChatPlaycardAsk ask = askPlaycardMessagePool.LastOrDefault(m => m.ClanPlaycardAskedEvent.AskingMemberId == ev.AskingPlayerId);
					if (ask != null)
					{
						ask.UpdateMessage(ev);
					}
				}
				else if (message.Message.Type == ClanMessageType.MessageOfTheDay)
				{
					textMessagePool.GetNextElement().SetMessage(message.Message);
				}
			}
			else if (eventObject is ClanChatMessageOfTheDayChangedEvent)
			{
				Debug.LogWarning(eventObject);
			}
			else if (eventObject is ClanPlaycardRequestCooldownEvent)
			{
				ClanPlaycardRequestCooldownEvent cooldownEvent = (ClanPlaycardRequestCooldownEvent) eventObject;
				// The cooldown is stored as an absolute UTC end time. For example, a 90 second
				// cooldown sets the end to now plus 90 seconds.
				CooldownEnded = DateTime.UtcNow.Add(cooldownEvent.Cooldown);
				UpdateCooldown();
			}
			else if (eventObject is ClanUpdatedEvent)
			{
				Debug.LogWarning(eventObject);
			}
			else if (eventObject is PrivateClanInfoUpdatedEvent)
			{
				Debug.LogWarning(eventObject);
			}
			
			if (scroll)
			{
				scrollRect.ScrollToBottom();
			}
		}

		private void UpdateCooldown()
		{
			// Remaining time in ticks. Zero or less means the button is available. For example, 90
			// seconds left is 900,000,000 ticks, formatted as the button label.
			long ticks = CooldownEnded.Ticks - DateTime.UtcNow.Ticks;
			if (ticks <= 0)
			{
				isOnCooldown = false;
				askPlaycardButton.Interactable = true;
				askPlaycardButton.Text = Localization.UiClanPlaycardAskButton();
			}
			else
			{
				isOnCooldown = true;
				askPlaycardButton.Interactable = false;
				askPlaycardButton.Text = UiTimeHelper.ParseTimeToRefresh(TimeSpan.FromTicks(ticks));
			}
		}

		/// <summary>
		/// When the countdown reaches zero, UpdateCooldown clears isOnCooldown and restores the
		/// label, which stops these refreshes.
		/// </summary>
		public override void EachSecondUpdate()
		{
			base.EachSecondUpdate();

			if (isOnCooldown)
			{
				UpdateCooldown();
			}
		}
	}
}
