/*
 * The battle HUD canvas. Initialize hides it and starts InitializeBattle. That coroutine waits for
 * the tactical view and its map, subscribes to the tactical event queue, fills the left and right
 * avatar pools from the playcards, and then shows the canvas. During play, Offer handles
 * world-state and battle-resolution events from that queue. OnEvent routes UI events to the
 * avatars and the ability panel, and drives the tutorial highlight steps. A battle ends only once
 * both MissionCompletedEvent and UiBattleCompleteEvent have arrived, in either order;
 * CompleteMission then opens the Win, Lose or Draw canvas. Destroy removes the timer canvas and
 * unsubscribes under the same "UiBattle" key used when subscribing.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Custom.Tabs;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Evrino.MadDogs.Server.Api.Rest;
using Game.Tactical.View;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
	[UiResource("Battle/UiBattle")]
	[UiTopPanelDisabled]
	[UiBackButtonDisabled]
	public class UiBattle : UiCanvas, IEventSubscriber
	{
		[SerializeField] private Button leftProfileButton;
		[SerializeField] private Button rightProfileButton;

		[SerializeField] private Text leftProfileName;
		[SerializeField] private Text rightProfileName;

		[SerializeField] UiBattleAvatar leftAvatar;
		[SerializeField] UiBattleAvatar rightAvatar;
		[SerializeField]
		private Button backButton;

		[SerializeField]
		private GameObject blocker;

		[SerializeField]
		private GameObject enemySurrenderedGameObject;

		[SerializeField]
		private UiBattleAbilitiesPanel abilityPanel;
		[SerializeField]
		private Button reloadButton;
		[SerializeField]
		private Button utilityItemButton;
		[SerializeField]
		private Button abilityButton;
		[SerializeField]
		private Button overwatchButton;
		public enum BattleEquipmentType
		{
			Melee,
			Ranged,
			Utility
		}

		/// <summary>
		/// Only SetTurnOwner writes CurrentCharacter and CurrentEntityInfo, and only for a non-null
		/// character; a null character leaves the previous values in place.
		/// </summary>
		public ICharacter CurrentCharacter { get; private set; }
		public EntityInfo CurrentEntityInfo { get; private set; }
		/// <summary>
		/// IsInitialized becomes true at the end of InitializeBattle, and ShowTurnPointsHint polls
		/// it. IsLoaded becomes true as soon as the event queue subscription is made.
		/// </summary>
		public bool IsInitialized { get; private set; }
		public bool IsLoaded { get; private set; }
		/// <summary>
		/// Set by Offer on BattleResolutionEvent; no code in this class clears it.
		/// </summary>
		public bool BattleIsComplete { get; private set; }
		public string RightPlayerName
		{
			set { rightProfileName.text = value; }
		}

		public string LeftPlayerName {
			set {
				leftProfileName.text = value;
			}
		}
		UiPool<UiBattleAvatar> leftAvatars;
		UiPool<UiBattleAvatar> rightAvatars;
		/// <summary>
		/// Set by UiBattleCompleteEvent and cleared by CompleteMission, so each completion runs
		/// once. EndMissionAnyway also checks it to see whether completion has happened yet.
		/// </summary>
		private bool battleCompleteEventIsCome;
		/// <summary>
		/// Stored from OnEvent; its IsVictory, VictoryType and Reward decide and fill the result
		/// canvas.
		/// </summary>
		private MissionCompletedEvent missionCompletedEvent;

		public override void Initialize()
		{
			base.Initialize();
			leftProfileName.text = UiManager.CustomState.GetString("ProfileName", "DefaultValue");
			// Both pools are built from the serialized template avatars, so UpdateAvatars and the
			// selection loops can use them before InitializeBattle finishes.
			leftAvatars = new UiPool<UiBattleAvatar>(leftAvatar, true);
			rightAvatars = new UiPool<UiBattleAvatar>(rightAvatar, true);
			// The canvas stays hidden until InitializeBattle calls Show after the avatars are
			// filled.
			Hide();
			StartCoroutine(InitializeBattle());
			// In the tutorial the back button is disabled, and neither profile button gets a
			// listener.
			if (UiTutorial.IsTutorial)
			{
				backButton.gameObject.Disable();
			}
			else
			{
				backButton.onClick.AddListener(OnBackButtonClicked);
				// The left button uses the string overload with the own account id. The right
				// button uses the ProfileInfo overload, and its lambda reads otherPlayerProfile at
				// click time, so a later SetOtherPlayerProfile still applies.
				leftProfileButton.onClick.AddListener(() => ShopUserProfile(StrategyGameInstance.AccountId));
				rightProfileButton.onClick.AddListener(() => ShopUserProfile(otherPlayerProfile));
			}
		}

		public IEnumerator InitializeBattle()
		{
			// The timer canvas is created hidden here and only gets Init after this canvas is
			// shown.
			var timers = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiBattleTimer>();
			timers.Hide(false);

			Log.Info("InitializeBattle");

			// Each wait below polls once per frame, with no timeout.
			while (UiManager.TacticalViewInstance==null)
			{
				yield return new WaitForEndOfFrame();
			}

			Log.Info("wait map initialization");
			//Ждем пока карта проинициализируется
			while (!UiManager.TacticalViewInstance.IsMapInitialized)
			{
				yield return new WaitForEndOfFrame();
			}

			Log.Info("wait is initialization");
			// From here Offer and the event handlers can run, even though isReady may still be
			// false.
			TacticalGameInstance.EventQueue.Subscribe("UiBattle", this);
			IsLoaded = true;

			//Ждем пока загрузятся окна для персонажей
			Log.Info("wait UiManager.TacticalViewInstance ready");
			while (!UiManager.TacticalViewInstance.isReady)
			{
				yield return new WaitForEndOfFrame();
			}

			// Avatars are filled before SetTurnOwner, so the selection pass that follows can match
			// the turn owner's id against existing avatars.
			UpdateAvatars();

			SetTurnOwner(UiManager.TacticalViewInstance.CurrentPlaycard);
				
			UiCanvasManager.DestroyCanvas<UiBattleLoadScreen>();
				
			Show();

			UpdateCardSelection();

			timers.Init();

			IsInitialized = true;
			Log.Info("is initialized");
		}

		/// <summary>
		/// Clears the static AccountToShow and hands the profile straight to the popup.
		/// </summary>
		void ShopUserProfile(ProfileInfo info)
		{
			SoundManager.PlayUiSound(UiSound.BattleUserProfileClick);

			UiMyProfilePlayer.AccountToShow = null;
			UiCanvasManager.GetOrCreatePopup<UiMyProfilePlayer>().ShowPlayerProfile(info);
		}

		/// <summary>
		/// Sets the static AccountToShow before creating the popup, so the popup reads which
		/// account to show from there.
		/// </summary>
		void ShopUserProfile(string accountIdToShow = null)
		{
			SoundManager.PlayUiSound(UiSound.BattleUserProfileClick);

			UiMyProfilePlayer.AccountToShow = accountIdToShow;
			UiCanvasManager.GetOrCreatePopup<UiMyProfilePlayer>();
		}

		/// <summary>
		/// When the opponent is known, a confirmation first shows the score that leaving costs. For
		/// example, if ScoreLossFormula returns -12, the dialog shows "-" with "12". Without an
		/// opponent profile the surrender happens at once.
		/// </summary>
		void OnBackButtonClicked()
		{
			SoundManager.PlayUiSound(UiSound.BattleBackButtonClicked);
			if (otherPlayerProfile != null)
			{
				var lost = (int)Math.Abs(GameData.BattleSettings.ScoreLossFormula(GameWorld.Strategy.Player.Score, otherPlayerProfile.Score));
				UiManager.PopUpHelper.ConfirmWithIcon(Localization.BattleLeaveTitle(), "Graphics/Common/Icons/MapRatingScoreIcon", "-", lost.ToString(), Color.red, Localization.BattleLeaveButton(), OnSurrenderClicked);
			}
			else OnSurrenderClicked();
		}

		void OnSurrenderClicked()
		{
			// The blocker is enabled before the surrender call so the HUD stops taking input.
			blocker.Enable();
			TacticalViewInstance.Instance.Surrender();
		}

		/// <summary>
		/// Rebuilds both avatar rows from scratch. A playcard on the player's team goes to the left
		/// pool, and any other goes to the right. Each playcard takes the next pooled element and
		/// gets the small icon from its template.
		/// </summary>
		void UpdateAvatars()
		{
			leftAvatars.Reset();
			rightAvatars.Reset();

			var playcards = TacticalGameInstance.GameWorld.Tactical.Playcards.List();
		
			foreach (Entity playcard in playcards)
			{
				var info = new EntityInfo(playcard);
				var isLeft = info.Team.Id == TacticalGameInstance.PlayerTeam;
				var avatar = isLeft ? leftAvatars.GetNextElement() : rightAvatars.GetNextElement();
				
				avatar.SetPlayCardInfo(info, isLeft);

				var template = GameData.GetPlaycardTemplate(info.Playcard.TemplateId);
				avatar.SetSprite(UiIconHelper.LoadSmallIcon(template));
			}
		}

        public void ShowPlaycardInfo(EntityInfo info)
        {
	        UiCanvasManager.TryDestroyLastPopup();
            // Shows the info with every non-null EntityInfo from the same side as the chosen
            // playcard, so the popup can list that side's cards.
            var uiBattleAvatars = (info.Team.Id != TacticalGameInstance.PlayerTeam) ? rightAvatars.GetAllElements() : leftAvatars.GetAllElements();
            UiManager.ShowBattlePlaycardInfo(info, uiBattleAvatars.Select(a => a.EntityInfo).Where(e => e != null).ToList());
        }

		void SetTurnOwner(ICharacter character)
		{
			// A null turn owner clears every highlight and the ability panel.
			if (character == null)
			{
				DropSelection();
				abilityPanel.SetPlaycard(null);
				return;
			}

			CurrentCharacter = character;
			CurrentEntityInfo = character.cacheInfo.data;

			UpdateCardSelection();
		}
		/// <summary>
		/// Highlights the avatar on either side whose Id matches CurrentEntityInfo and hands that
		/// entity to the ability panel; CurrentEntityInfo must already be set.
		/// </summary>
		void UpdateCardSelection()
		{
			foreach (var avatar in leftAvatars)
			{
				avatar.SetSelection(avatar.Id == CurrentEntityInfo.Id);
			}
			foreach (var avatar in rightAvatars)
			{
				avatar.SetSelection(avatar.Id == CurrentEntityInfo.Id);
			}

			abilityPanel.SetPlaycard(CurrentEntityInfo);
		}
		void DropSelection()
		{
			foreach (var avatar in leftAvatars)
			{
				avatar.SetSelection(false);
			}
			foreach (var avatar in rightAvatars)
			{
				avatar.SetSelection(false);
			}

			abilityPanel.SetPlaycard(null);
		}

		public void SelectDefaultWeapon()
		{
			// A playcard with any ranged weapon defaults to "RangedAttack"; one with none defaults
			// to "MeleeAttack".
			var defaultAbilityType = (CurrentEntityInfo.RangedWeapon != null) ? "RangedAttack" : "MeleeAttack";
			UiManager.TacticalViewInstance.SetCurrentAbility(defaultAbilityType);
		}

		UiBattleAvatar FindAvatar(int id)
		{
			var left = leftAvatars.FirstOrDefault(av => av.Id == id);
			var right = rightAvatars.FirstOrDefault(av => av.Id == id);
			// When an id is on both sides, the left match wins; when it is on neither, the result
			// is null.
			return left ?? right;
		}

		public UiBattleAvatar CurrentAvatar { get { return FindAvatar(CurrentEntityInfo.Id); } }

		/// <summary>
		/// Started when UiBattleCompleteEvent arrives without a MissionCompletedEvent. After 10
		/// seconds, if CompleteMission still has not cleared the flag and the canvas is alive, it
		/// falls back to the battle-lost popup.
		/// </summary>
		public IEnumerator EndMissionAnyway()
		{
			yield return new WaitForSeconds(10f);
			if(IsDestroyed || !battleCompleteEventIsCome)
				yield break;
			UiManager.PopUpHelper.BattleLost();
		}

		private void CompleteMission()
		{
			// Both events must have arrived; whichever arrives second triggers this.
			if (missionCompletedEvent == null || !battleCompleteEventIsCome)
				return;
			// Open popups and the confirm canvas, such as the leave confirmation, are removed
			// before the result is shown.
			UiManager.UiCanvasManager.TryDestroyAllPopups();
			UiManager.UiCanvasManager.DestroyCanvas<UiConfirm>();
			battleCompleteEventIsCome = false;
			int timeOutInSeconds = 0;
			var isVictory = missionCompletedEvent.IsVictory;
			var victoryType = missionCompletedEvent.VictoryType;
			// Only a victory by Demoralize or Combat shows the enemy-surrendered banner and waits
			// 4 seconds.
			if (isVictory && (victoryType == MissionVictoryType.Demoralize || victoryType == MissionVictoryType.Combat))
			{
				enemySurrenderedGameObject.Enable();
				timeOutInSeconds = 4;
			}

			StartCoroutine(WaitToEndMission(isVictory, victoryType, timeOutInSeconds));
		}

	    /// <summary>
	    /// The analytics result is "Draw" when GetLastTeam returns TeamId.None; otherwise it is
	    /// "Win" or "Lose" from isVictory. It is reported before the wait.
	    /// </summary>
	    public IEnumerator WaitToEndMission(bool isVictory, MissionVictoryType victoryType, int timeOutInSeconds = 0)
	    {
            var endType = UiManager.TacticalViewInstance.GetLastTeam() != TeamId.None ? (isVictory ? "Win" : "Lose") : "Draw";
         
            UiManager.AnaliticsController.BattleFinished(endType);
		    yield return new WaitForSeconds(timeOutInSeconds);
            Hide(true);
            // Returns early if any result canvas already exists, so the result screen is not
            // created twice.
            if (UiCanvasManager.FindCanvas<UiWin>() != null || UiCanvasManager.FindCanvas<UiLose>() != null || UiCanvasManager.FindCanvas<UiDraw>() != null) yield break;
            UiBattleResult missionComplete;
            // A victory opens UiWin. A non-victory of type Demoralize with no last team is a draw:
            // UiDraw, or UiWin in the tutorial. Every other case opens UiLose.
            if (isVictory)
                missionComplete = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiWin>();
            else if (victoryType == MissionVictoryType.Demoralize && UiManager.TacticalViewInstance.GetLastTeam() == TeamId.None)
            {
                if (UiTutorial.IsTutorial)
                    missionComplete = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiWin>();
                else
                    missionComplete = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiDraw>();
            }
            else
                missionComplete = UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiLose>();
            missionComplete.SetData(missionCompletedEvent.Reward);
        }

		public override void Destroy()
		{
			// Each cleanup step is skipped when its manager reference is null.
			if (UiCanvasManager != null)
			{
				UiCanvasManager.DestroyCanvas<UiBattleTimer>();
			}
			if (TacticalGameInstance != null)
			{
				TacticalGameInstance.EventQueue.Unsubscribe("UiBattle");
			}
			
			base.Destroy();
		}

		public void ShootInAvatar(UiBattleAvatar uiBattleAvatar)
        {
			// Uses the current playcard's id as the actor. The target is the avatar's entity at
			// its X and Y position, with z left at 0.
			var currentPlaycard = UiManager.TacticalViewInstance.GetCurrentPlaycardInfo();
			UiManager.TacticalViewInstance.ApplyCurrentAbility(currentPlaycard.Id.ToString(), uiBattleAvatar.EntityInfo, new Vector3(uiBattleAvatar.EntityInfo.Position.X, uiBattleAvatar.EntityInfo.Position.Y));
        }

		/// <summary>
		/// The two checks are separate ifs, and every event gets EventStatus.Accepted whichever
		/// type it is.
		/// </summary>
		public EventStatus Offer(IEvent eventObject)
		{
			if (eventObject is GameWorldStateEvent )
			{
				// A world-state update refreshes notifications, rebuilds the avatars, shows the
				// timer and re-enables input.
				UiManager.Notifications.Update();
				UpdateAvatars();
                UiManager.UiCanvasManager.TryToShowCanvas<UiBattleTimer>();
                Interactable = true;
			}

			if (eventObject is BattleResolutionEvent )
			{
                // Resolution hides the timer and locks input until the result screen.
                UiManager.UiCanvasManager.TryToHideCanvas<UiBattleTimer>();
                Interactable = false;
                BattleIsComplete = true;
            }
			
			return EventStatus.Accepted;
		}

		public override void OnEvent(IEvent eventObject)
		{
			// The first chain handles ammo and the two battle-completion events. The second,
			// independent chain handles HUD refreshes and tutorial steps.
			base.OnEvent(eventObject);

			if (eventObject is EntityWeaponMagazineShotsChangedEvent)
			{
				var playcard = CurrentAvatar;
				if (playcard == null)
				{
					return;
				}

				// Ammo is refreshed only when the current avatar belongs to the player's team.
				if (playcard.Team == TacticalGameInstance.PlayerTeam)
				{
					abilityPanel.MyPanel.UpdateAmmo();
				}
			}
			else if (eventObject is MissionCompletedEvent )
			{
				Log.Info(string.Format("MissionCompletedEvent battleIsComplete is:{0}", battleCompleteEventIsCome));
				// The event is kept even if it arrives first, and completion waits for
				// UiBattleCompleteEvent.
				missionCompletedEvent = (MissionCompletedEvent) eventObject;
				if(battleCompleteEventIsCome)
					CompleteMission();
			}else if (eventObject is UiBattleCompleteEvent)
			{
				Log.Info(string.Format("UiBattleCompleteEvent missionCompletedEvent is:{0}", missionCompletedEvent != null ? missionCompletedEvent.ToString() : "Null"));
				battleCompleteEventIsCome = true;
				Interactable = false;
				
				UiManager.UiCanvasManager.TryToHideCanvas<UiBattleTimer>();
				// With no mission result yet, the fallback timer starts; a MissionCompletedEvent
				// arriving within 10 seconds completes normally and clears the flag.
				if (missionCompletedEvent == null)
				{
					UiManager.Notifications.Update();
					StartCoroutine(EndMissionAnyway());
				}
				else
					CompleteMission();
			}

			if (eventObject is UiBattleSetDefaultWeaponEvent)
			{
				SelectDefaultWeapon();
			}
            else if(eventObject is UiBattleAbilityChangedEvent)
            {
	            abilityPanel.UpdateHighlight();
	            abilityPanel.UpdateTurnCost(0);
            }
			else if (eventObject is UiBattleUpdateHudEvent)
			{
				var eve = (UiBattleUpdateHudEvent)eventObject;
				var avatar = FindAvatar(eve.character.Id);
				if (avatar != null)
				{
					avatar.UpdateEffects();
				}
			}
			else if (eventObject is UiBattlePointsWillBeSpentByCountEvent)
			{
				var eve = (UiBattlePointsWillBeSpentByCountEvent)eventObject;
				abilityPanel.UpdateTurnCost(eve.pointsWillBeSpent);
			}
            else if(eventObject is UiBattleUpdateShootMarksEvent)
            {
                var eve = (UiBattleUpdateShootMarksEvent) eventObject;
                var uiBattleAvatar = FindAvatar(eve.dynamicObject.cacheInfo.data.Id);
                if (uiBattleAvatar != null)
                    uiBattleAvatar.UpdateShootIcon(eve.enoughPointsToShoot, eve.isUnderDefense);
            }
			else if (eventObject is UiBattleMovePointsChangedEvent)
			{
				var eve = (UiBattleMovePointsChangedEvent)eventObject;
				var avatar = FindAvatar(eve.character.Id);
				if (avatar != null)
				{
					avatar.UpdateMovePoints();
				}
			}
			else if (eventObject is UiBattleCharacterGetDamageEvent)
			{
				var eve = (UiBattleCharacterGetDamageEvent)eventObject;
				// Only a negative hitpoint change plays the hit reaction speech; the avatar is
				// updated either way.
				if (eve.deltaHitpointsValue < 0)
				{
					SoundManager.GetPlayer<SpeechSoundPlayer>().Play(SoundSpeech.SpeechReaction_Hit_AB.ToString(), eve.character);
				}
				
				UiBattleAvatar avatar = FindAvatar(eve.character.Id);
				if (avatar != null)
				{
					avatar.Hit(eve.hitpointsValue);
				}
			}
            else if(eventObject is UiBattleEndTurnEvent) { }
			else if (eventObject is UiBattleCurrentCharacterChangedEvent)
			{
				var eve = (UiBattleCurrentCharacterChangedEvent)eventObject;
				SetTurnOwner(eve.character);
			}
			else if (eventObject is UiBattleUpdateCharacterEvent)
			{
				var eve = (UiBattleUpdateCharacterEvent)eventObject;
				var avatar = FindAvatar(eve.character.Id);
				if (avatar != null)
				{
					avatar.UpdateMovePoints();
				}
				// The selection pass runs even when no avatar matches the updated character.
				UpdateCardSelection();
	        }
            else if (eventObject is UiTutorialUseReloadEvent)
			{
				var eve = (UiTutorialUseReloadEvent)eventObject;
				// Each tutorial step highlights one button, wraps it onto the tutorial canvas, and
				// shows the numbered hint beside it.
				Highlight(reloadButton.gameObject);
				WrapElementsToCanvas(reloadButton.gameObject);
				// This listener is added each time the event arrives. Clicking hides the
				// highlight, refreshes the abilities and unwraps straight away.
				reloadButton.onClick.AddListener(() =>
				{
					reloadButton.gameObject.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Disable();
					abilityPanel.MyPanel.UpdateAbilities();
					UnwrapCanvasElements();
				});
				UiCanvasManager.FindCanvas<UiBattleTimer>().ShowHintForUi(reloadButton.transform, eve.hintIndex);
			}
            else if (eventObject is UiTutorialUseUtilityItemEvent)
			{
				var eve = (UiTutorialUseUtilityItemEvent)eventObject;
				Highlight(utilityItemButton.gameObject);
				WrapElementsToCanvas(utilityItemButton.gameObject);
				// The utility button is switched on by itself while the rest of the canvas is
				// locked, since ShowTutorial turns it off in Battle2.
				utilityItemButton.interactable = true;
				Interactable = false;
				utilityItemButton.onClick.AddListener(OnItemAbilityClicked);
				UiCanvasManager.FindCanvas<UiBattleTimer>().ShowHintForUi(utilityItemButton.transform, eve.hintIndex);
			}
			else if (eventObject is UiTutorialUseAbilityEvent)
			{
				var eve = (UiTutorialUseAbilityEvent)eventObject;
				Highlight(abilityButton.gameObject);
				WrapElementsToCanvas(abilityButton.gameObject);
				Interactable = false;
				abilityButton.onClick.AddListener(OnAbilityClicked);
				UiCanvasManager.FindCanvas<UiBattleTimer>().ShowHintForUi(abilityButton.transform, eve.hintIndex);
			}
			else if (eventObject is UiTutorialUseOverwatchEvent)
			{
				var eve = (UiTutorialUseOverwatchEvent)eventObject;
				Highlight(overwatchButton.gameObject);
				WrapElementsToCanvas(overwatchButton.gameObject);
				Interactable = false;
				overwatchButton.onClick.AddListener(OnOverwatchClicked);
				UiCanvasManager.FindCanvas<UiBattleTimer>().ShowHintForUi(overwatchButton.transform, eve.hintIndex);
			}
            else if (eventObject is UiTutorialUnlockUiEvent)
            {
                // Calls the base ShowTutorial directly, so this class's locking rules for the step
                // are not applied.
                base.ShowTutorial(TutorialStep.None);
                Interactable = true;
            }
            else if (eventObject is UiTutorialBattle1TurnPointsHintEvent)
            {
                // The hint needs the first left avatar, so the coroutine waits for initialization
                // first.
                StartCoroutine(ShowTurnPointsHint(eventObject as UiTutorialBattle1TurnPointsHintEvent));
            }
            else if (eventObject is UiTutorialBattle1EndTurnHintEvent)
			{
				var eve = eventObject as UiTutorialBattle1EndTurnHintEvent;
				// First() assumes the player side has at least one avatar.
				var uiBattleAvatar = leftAvatars.First();
				UiCanvasManager.FindCanvas<UiBattleTimer>().ShowTurnsPoints(uiBattleAvatar, eve.hintIndex);
			}
		}

		private IEnumerator ShowTurnPointsHint(UiTutorialBattle1TurnPointsHintEvent eventObject)
		{
			// In an iterator this check only runs when StartCoroutine first advances it.
			if (eventObject == null) throw new ArgumentNullException("eventObject");
			while (!IsInitialized)
	        {
	            yield return new WaitForEndOfFrame();
	        }
            var uiBattleAvatar = leftAvatars.First();
            UiCanvasManager.FindCanvas<UiBattleTimer>().ShowHintForUi(uiBattleAvatar.HighlightTurnPoints(), eventObject.hintIndex);
        }

		private ProfileInfo otherPlayerProfile;

		public void SetOtherPlayerProfile(ProfileInfo playerProfile)
		{
			otherPlayerProfile = playerProfile;
			// Analytics gets both players' level and score, and only when a controller and a
			// non-null opponent profile exist.
			if (UiManager.AnaliticsController != null && otherPlayerProfile != null)
            {
                UiManager.AnaliticsController.BattleStarted(this.StrategyGameInstance.ProfileInfo.Level, this.StrategyGameInstance.ProfileInfo.Score, otherPlayerProfile.Level, otherPlayerProfile.Score);
            }
		}

		public override void ShowTutorial(TutorialStep step)
		{
			base.ShowTutorial(step);
			// Steps before Battle1 lock the whole canvas. Battle2 disables the utility button
			// until UiTutorialUseUtilityItemEvent turns it back on.
			if (step < TutorialStep.Battle1)
				Interactable = false;
			if (step == TutorialStep.Battle2)
				utilityItemButton.interactable = false;
		}

        protected override void Highlight(GameObject go)
		{
			// Ability buttons recolour their back and icon images. Other buttons recolour their
			// own Image and the child named "Image".
			var uiAbilityButton = go.GetComponent<UiAbilityButton>();
			if (uiAbilityButton != null)
			{
				uiAbilityButton.AbilityBackImage.color = Color.black;
				uiAbilityButton.IconImage.color = UiColor.TutorialTextColor;
			}
            else
            {
                go.GetComponent<Image>().color = Color.black;
                go.transform.FindChild("Image").GetComponent<Image>().color = UiColor.TutorialTextColor;
            }

            // The highlight child may be inactive, which is why inactive children are searched.
            go.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
		}

		public void OnItemAbilityClicked()
		{
			// Each tutorial click handler removes itself, so it runs only once per registration.
			// It hides the highlight, disables the button's GraphicRaycaster and unwraps at frame
			// end.
			utilityItemButton.onClick.RemoveListener(OnItemAbilityClicked);
			utilityItemButton.gameObject.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Disable();
			utilityItemButton.gameObject.GetComponentInChildren<GraphicRaycaster>().enabled = false;
			StartCoroutine(Unwrap());
		}

		public void OnAbilityClicked()
		{
			abilityButton.onClick.RemoveListener(OnAbilityClicked);
			abilityButton.gameObject.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Disable();
			abilityButton.gameObject.GetComponentInChildren<GraphicRaycaster>().enabled = false;
			UiCanvasManager.FindCanvas<UiBattleTimer>().HideHint();
			StartCoroutine(Unwrap());
		}
		public void OnOverwatchClicked()
		{
			overwatchButton.onClick.RemoveListener(OnOverwatchClicked);
			overwatchButton.gameObject.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Disable();
			overwatchButton.gameObject.GetComponentInChildren<GraphicRaycaster>().enabled = false;
			UiCanvasManager.FindCanvas<UiBattleTimer>().HideHint();
			StartCoroutine(Unwrap());
		}
        protected IEnumerator Unwrap()
		{
			// UnwrapCanvasElements runs at the end of the frame, not inside the click callback.
			yield return new WaitForEndOfFrame();
			UnwrapCanvasElements();
		}
	}
}
