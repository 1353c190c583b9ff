/*
 * Drives the casual matchmaking button on the city map. A click starts or cancels a search, and
 * the server status events passed into Offer decide what the button, texts, spinner and blocker
 * show. Start stops any earlier search and asks for the current status, so the screen is rebuilt
 * from the reply rather than from local state. isSearching, battlePrepared and currentStatus are
 * shared by the click path, Offer and OnDestroy. While a search is queued, the back button, city
 * map, top panel and battle prepare canvases stop taking raycasts, and they take them again when
 * the search ends.
 */
using System;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Canvases.Messages;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Events;
using static Evrino.MadDogs.GameParameters.GameData;
using Evrino.MadDogs.Server.Api.Channels.Matchmaker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Component = UnityEngine.Component;

namespace Assets.Scripts.Game.UI.Canvases.CityMap
{
	public class UiMatchmaker : MonoBehaviour
	{
		public static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(UiMatchmaker));

		public LocalizationStringsGetter Localization => UiManager.StrategyGameInstance.GameData.LocalizationStrings;


		/// <summary>
		/// Set from code, not the inspector; it must be assigned before Start, since Start and
		/// Localization read it.
		/// </summary>
		[NonSerialized]
		public UiManager UiManager;

		[SerializeField]
		private Button battleButton;

		[SerializeField]
		private Text searchText;

		[SerializeField]
		private Text buttonText;

		[SerializeField]
		private GameObject timeSpinner;

		[SerializeField]
		private GameObject blocker;

		/// <summary>
		/// Becomes true only on a Queued status and false on NotQueued; StartSearch does not set
		/// it, so it follows the server rather than the click.
		/// </summary>
		private bool isSearching;
		/// <summary>
		/// Keeps the battle start sound from playing twice: set when a battle-created event
		/// arrives, cleared by Queued, NotQueued, match found and dropped-from-queue events.
		/// </summary>
		private bool battlePrepared;
		private MatchmakingStatus currentStatus;

		public void Start()
		{
			timeSpinner.Disable();
			buttonText.text = Localization.BattlePrepareSearchButton();
			battleButton.onClick.AddListener(OnClick);
			battleButton.interactable = true;
			searchText.text = Localization.BattlePreparePressToSearch();
			// Stops any search left from before, then asks for status, so the reply handled in
			// Offer sets the real state.
			UiManager.Matchmaker.StopSearchingMatch();
			UiManager.Matchmaker.RequestStatus();
			ChangeBlockerState(false);
		}

		private void OnClick()
		{
			if (isSearching)
			{
				Log.Info("Cancel search by user click");
				CancelSearch();
			}
			else
			{
				StartSearch();
			}
		}

		private void StartSearch()
		{
			// While a restart notice blocks battles, the click plays the cancel sound and shows
			// the server message instead of searching.
			if (UiManager.BlockBattleBecauseOfRestartMessage)
			{
				SoundManager.PlayUiSound(UiSound.BattlePrepareBattleCancelSearch);
				UiManager.ShowServerMessagePopUp(null);
				return;
			}
			SoundManager.PlayUiSound(UiSound.BattlePrepareBattleSearch);
			// The continuation only handles failure: on error it logs and runs CancelSearch, which
			// turns the canvases disabled below back on.
			UiManager.Matchmaker.FindGame(MatchType.Casual, null)
				.ContinueWith(new ActionContinuation<MatchmakerMatchFoundEvent>(p =>
				{
					if (p.HasErrors)
					{
						Log.Warn(p.Error);
						CancelSearch();
					}
				}));
			// Runs right after the request is sent, without waiting for the match result.
			DisableUi();
		}

		private void CancelSearch()
		{
			SoundManager.PlayUiSound(UiSound.BattlePrepareBattleCancelSearch);
			// Texts, spinner and isSearching are not reset here; they change when the NotQueued
			// status arrives in Offer.
			UiManager.Matchmaker.StopSearchingMatch();
			EnableUi();
		}

		private void EnableUi()
		{
			UiManager.UiCanvasManager.TryEnableRaycastCanvas<UiBackButton>();
			UiManager.UiCanvasManager.TryEnableRaycastCanvas<UiCityMapCanvas>();
			UiManager.UiCanvasManager.TryEnableRaycastCanvas<UiTopPanel>();
			UiManager.UiCanvasManager.TryEnableRaycastCanvas<UiBattlePrepare>();
		}

		private void DisableUi()
		{
			UiManager.UiCanvasManager.TryDisableRaycastCanvas<UiBackButton>();
			UiManager.UiCanvasManager.TryDisableRaycastCanvas<UiCityMapCanvas>();
			UiManager.UiCanvasManager.TryDisableRaycastCanvas<UiTopPanel>();
			UiManager.UiCanvasManager.TryDisableRaycastCanvas<UiBattlePrepare>();
		}

		public void Offer(IEvent eventObject)
		{
			if (eventObject is UIConnectionToRoomEstablishedEvent) {
				var e = (UIConnectionToRoomEstablishedEvent)eventObject;
				// Only events for the matchmaker's own room count, and a null Matchmaker skips
				// them.
				if ((UiManager.Matchmaker != null) && (e.RoomId == UiManager.Matchmaker.RoomId)) {
					searchText.text = Localization.BattlePrepareWaitMatchmaker();
					battleButton.interactable = false;
					// After the room reconnects, a fresh status request lets the switch below
					// restore the button.
					UiManager.Matchmaker.RequestStatus();
				}
			}
			if (eventObject is UIConnectionToRoomLostEvent) {
				var e = (UIConnectionToRoomLostEvent)eventObject;
				if ((UiManager.Matchmaker != null) && (e.RoomId == UiManager.Matchmaker.RoomId)) {
					battleButton.interactable = false;
				}
				// Losing the room in the middle of a search raises a game-destroyed event.
				if (isSearching) {
					UiManager.RaiseUiEvent(new UiGameIsDestroyedEvent());
				}
			}
			if (eventObject is MatchmakerBattleIsCreatedEvent)
			{
				battleButton.interactable = false;
				// Repeated battle-created events keep the text updated but play the start sound
				// only the first time.
				if (!battlePrepared){
					SoundManager.PlayUiSound(UiSound.BattlePrepareBattleStart);
				}
				battlePrepared = true;
				searchText.text = Localization.BattlePrepareBattlePrepare();
			}
			if (eventObject is MatchmakerStatusEvent)
			{
				var e = (MatchmakerStatusEvent)eventObject;
				currentStatus = e.Status;

				switch (e.Status)
				{
					case MatchmakingStatus.Queued:
						battlePrepared = false;
						isSearching = true;
						searchText.text = Localization.BattlePrepareSearchMessage();
						timeSpinner.Enable();
						buttonText.text = Localization.CancelButton();
						battleButton.interactable = true;
						ChangeBlockerState(true);
						DisableUi();

						break;

					case MatchmakingStatus.NotQueued:
						battlePrepared = false;
						isSearching = false;
						searchText.text = Localization.BattlePreparePressToSearch();
						timeSpinner.Disable();
						buttonText.text = Localization.BattlePrepareSearchButton();
						battleButton.interactable = true;
						ChangeBlockerState(false);
						EnableUi();
						break;

					// The match is accepted automatically with the squad playcard ids and the
					// squad car id, and the button stays off until the next status.
					case MatchmakingStatus.MatchFoundWaitingForAccept:
						battlePrepared = false;
						var squadId = UiCarsHelper.GetSquadCarItemId(UiManager.StrategyGameInstance.GameWorld);
						var idsSquad = UiPlaycardsHelper.GetSquadPlaycardsIds(UiManager.StrategyGameInstance.GameWorld);
						UiManager.Matchmaker.AcceptMatchRequest(true, idsSquad, squadId);
						battleButton.interactable = false;
						searchText.text = Localization.BattlePrepareacceptingMessage();
						ChangeBlockerState(true);
						break;

					case MatchmakingStatus.BattleCreatingStarted:
						battleButton.interactable = false;
						searchText.text = Localization.BattlePrepareBattlePrepare();
						ChangeBlockerState(true);
						break;

					default:
						// Any status value not listed above throws.
						throw new ArgumentOutOfRangeException();
				}
			}
			if (eventObject is MatchmakerDroppedFromQueueEvent)
			{
				battlePrepared = false;
			}
		}

		void OnDestroy()
		{
			// Leaving the screen while queued stops the search so it does not outlive this UI.
			if(currentStatus == MatchmakingStatus.Queued) {
				UiManager.Matchmaker.StopSearchingMatch();
			}
		}

		/// <summary>
		/// Shows or hides the blocker object and sets the top panel's block state to the same
		/// value.
		/// </summary>
		void ChangeBlockerState(bool state)
		{
			if (state)
			{
				blocker.Enable();
			}
			else
			{
				blocker.Disable();
			}
			UiManager.UiCanvasManager.FindCanvas<UiTopPanel>().BlockState(state);
		}
	}
}
