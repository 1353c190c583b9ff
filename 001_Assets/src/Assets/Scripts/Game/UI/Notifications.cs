/*
 * Polls the player's notification feed and passes each new message to the UI as events. Update
 * asks the server for messages created strictly after the newest one already held.
 * OnNotificationsLoaded appends each batch to a shared list, and the next Update reads its
 * starting time from that list, so the last entry acts as the feed cursor. A mission-completed
 * notice for the battle named in CurrentBattle goes to the battle canvas, or sends the player back
 * to the city when that canvas is gone. Server messages with a countdown are raised again as UI
 * events, and several other types are only announced.
 */
namespace Assets.Scripts.Game.UI
{
	using System;
	using System.Linq;
	using Assets.Scripts.Game.Events;
	using Assets.Scripts.Game.UI.Common.Canvas;
	using Plugins.Async;
	using Evrino.MadDogs.GameParameters;
	using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;
	using Evrino.MadDogs.Server.Api.Rest;
	using Evrino.MadDogs;
	using Evrino.MadDogs.Game;
	using Evrino.MadDogs.Game.Events;
	using System.Collections.Generic;
	using UnityEngine;
	using Assets.Scripts.Game.UI.DataOwner.Owners;
	using Canvases;
	using Canvases.Battle;
	using Common;
	using Events;
	using Utils;

	public class Notifications
	{
		/// <summary>
		/// Owner of the game instance and canvases; the constructor checks it for null once.
		/// </summary>
		private readonly UiManager uiManager;
		/// <summary>
		/// Every message received so far, in arrival order; the last element sets the start time of
		/// the next request.
		/// </summary>
		private readonly List<NotificationMessageInfo> notifications = new List<NotificationMessageInfo>();

		/// <summary>
		/// Ид боевки, в которой мы сейчас находимся
		/// </summary>
		public string CurrentBattle {
			get;
			set;
		}

		public Notifications(UiManager uiManager)
		{
			if (uiManager == null) {
				throw new ArgumentNullException("uiManager");
			}

			this.uiManager = uiManager;
		}

		public void Update()
		{
			// With no messages yet, the start time is DateTime.MinValue plus one tick, which asks
			// for the whole feed up to the 100-message limit.
			var notification = notifications.LastOrDefault();

			var lastDate = notification != null ?
				notification.CreationDate : DateTime.MinValue;

			if (uiManager.RealStrategyGameInstance == null
				|| uiManager.RealStrategyGameInstance.Player == null
				|| uiManager.RealStrategyGameInstance.Player.IsAbandoned) {

				return;
			}

			try {
				// One tick is added so the newest held message is not returned again; the result
				// arrives later through OnNotificationsLoaded.
				var promiseNotifications = uiManager.RealStrategyGameInstance.Player.RequestNotifications(
					fromTime: lastDate.AddTicks(1),
					toTime: DateTime.MaxValue,
					limitCount: 100);
				promiseNotifications.ContinueWith(new ActionContinuation<NotificationFeedResponse>(OnNotificationsLoaded));
			} catch (Exception ex) {
				Debug.LogError ("Notiviaction cant update " + ex);
			}
		}

		private void OnNotificationsLoaded(Promise<NotificationFeedResponse> promise)
		{
			if (promise.HasErrors) {
				return;
			}

			var messages = promise.GetResult().Messages;

			if (!messages.Any()) {
				return;
			}

			// The batch is stored before dispatch, so these messages are not fetched again even if
			// the loop below returns early.
			notifications.AddRange(messages);

			foreach (var message in messages) {
				// Raised for every message, including the types the loop skips below.
				UiManager.RaiseUiEvent(new UiNotificationGettedEvent(message));

				if (message.Type == NotificationMessageType.MissionCompleted) {
					var missionComplete = (MissionCompletedEvent)message.Content;

					// Completions of other missions are announced above but otherwise ignored.
					if (missionComplete.MissionUniqueId == CurrentBattle) {
						var uiBattle = uiManager.UiCanvasManager.FindCanvas<UiBattle> ();

						// Returning here ends the whole handler, so later messages in the batch
						// and the count event at the end are not raised.
						if (uiBattle == null || uiBattle.IsDestroyed) {
							if (uiManager.UiScreenManager.IsBattle) {
								uiManager.LoadCity ();
							}

							return;
						}

						uiBattle.OnEvent (missionComplete);

						if (UiTutorial.IsTutorial) {
							uiManager.UiTutorial.OnEvent (missionComplete);
						}

						UiManager.RaiseUiEvent (new UiBattleCompleteEvent ());
					}
				} else if (message.Type == NotificationMessageType.EmailMessage) {
					continue;
				} else if (message.Type == NotificationMessageType.ClanActionMessage) {
					continue;
				} else if (message.Type == NotificationMessageType.ChatAdminMessage) {
					continue;
				} else if (message.Type == NotificationMessageType.MissionShutdown) {
					continue;
				} else if (message.Type == NotificationMessageType.MissionAlert) {
					continue;
				} else if (message.Type == NotificationMessageType.ServerMessage
					|| message.Type == NotificationMessageType.EventsDisabledServerMessage) {
					var serverMessage = message.Content as ServerMessageEvent;

					// A server message without a positive countdown is dropped.
					if (serverMessage != null && serverMessage.Countdown > TimeSpan.Zero) {
						UiManager.RaiseUiEvent(new UiServerMessageEvent(serverMessage.Message, serverMessage.Countdown, serverMessage.ServerTime));
					}
				} else {
					Debug.LogError("Met unknown NotificationMessageType: " + message.Type);
				}
			}

			// Carries the size of this batch, not the total held.
			UiManager.RaiseUiEvent(new UiNotificationsChangedEvent(messages.Count));
		}
	}
}
