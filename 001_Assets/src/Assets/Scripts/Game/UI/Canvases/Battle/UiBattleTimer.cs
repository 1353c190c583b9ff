/*
 * Drives the battle-turn HUD: a countdown to the end of the current turn, an end-turn button,
 * your-turn and enemy-turn bars, and tutorial hints anchored to scene or UI targets. The turn
 * deadline lives in the static EndTurnTime. UpdateEndTurnTimer moves it, and Update reads it to
 * render the countdown and to auto-end an expired player turn. After Init, OnEvent is the main
 * entry point: heartbeat events correct the deadline, end-turn events switch the current team, and
 * tutorial events show, hide or lock parts of the UI. Update does nothing until Init has set
 * isInitialized.
 */
using System;
using System.Collections;
using System.Linq;

using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;

using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Helpers;

using UnityEngine;
using UnityEngine.UI;

using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
    [UiResource("Battle/UiBattleTimer")]
    [UiTopPanelDisabled]
    [UiBackButtonDisabled]
    public class UiBattleTimer : UiCanvas
    {
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text timer;

        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button endTurnButton;

        [UnityEngine.SerializeField]
        private GameObject youTurnGameObject;

        [UnityEngine.SerializeField]
        private GameObject enemyTurnGameObject;

        [UnityEngine.SerializeField]
        private UiLabel tutorialHint;

        [UnityEngine.SerializeField]
        private UiRectTransformFollower tutorialHintTransformFollower;

        [UnityEngine.SerializeField]
        private GameObject darkLayer;

        /// <summary>
        /// Static, so every instance and UiBattleTimerElement read the same UTC deadline. It starts
        /// at DateTime.MaxValue, so the first UpdateEndTurnTimer call replaces it even without
        /// itsRealTime.
        /// </summary>
        public static DateTime EndTurnTime = DateTime.MaxValue;

        private TimeElapser timeElapser = new TimeElapser(true);

        /// <summary>
        /// Set when the game reports the turn has ended, and cleared by UpdateEndTurn on each new
        /// turn. It stops Update and TryEndTurn from ending the same turn twice.
        /// </summary>
        private bool turnIsEnded;

        private TeamId currentTurnTeam;

        private bool isTutorialMission;

        private bool isInitialized;

        /// <summary>
        /// While true, HideHint does nothing. The five-second coroutines clear it before hiding the
        /// hint themselves.
        /// </summary>
        private bool isAutoHiddenHint;

        /// <summary>
        /// Order matters here. UpdateEndTurn(team) sets currentTurnTeam and a real-time deadline
        /// before the button state is computed from that team. The later non-real-time timer call
        /// only applies if it would pull the deadline more than 10 seconds earlier, so it normally
        /// leaves the deadline just set.
        /// </summary>
        public void Init()
        {
            Show(false);

            this.isInitialized = true;
            // Tutorial missions never show the countdown, because Update checks this flag.
            this.isTutorialMission = GameData.GetMissionTemplate(this.TacticalGameInstance.Resolve<GridHelper>().GetMission().TemplateId).Type == MissionType.Tutorial;

            this.endTurnButton.onClick.AddListener(this.OnEndTurnClicked);
            this.UpdateEndTurn(this.UiManager.TacticalViewInstance.CurrentTeamID);

            this.UpdateEndTurnTimer((int)GameData.BattleSettings.TurnTime.TotalSeconds);

            UpdateEndTurnButton(this.currentTurnTeam == this.TacticalGameInstance.PlayerTeam);
        }

        void OnEndTurnClicked()
        {
            // The click sound depends on whether TryEndTurn accepted the request.
            if (this.TryEndTurn())
                Sound.SoundManager.PlayUiSound(Sound.UiSound.BattleEndTurnClick);
            else
                Sound.SoundManager.PlayUiSound(Sound.UiSound.BattleEndTurnFailClick);
        }

        public void Update()
        {
            // The countdown stays hidden before Init and in every tutorial context.
            if (!this.isInitialized || UiTutorial.IsTutorial || this.isTutorialMission)
            {
                this.timer.gameObject.Disable();
                return;
            }

            // The text refresh is gated by the elapser with a 0.25 argument rather than done
            // unconditionally each frame.
            if (this.timeElapser.TimeIsElapsed(0.25f))
            {
                // Examples: 125.9 s left shows "2:05", 45.7 s shows "45", and 5.3 s shows "05"
                // because of the D2 format.
                double timeTillEnd = (EndTurnTime - DateTime.UtcNow).TotalSeconds;
                if (timeTillEnd < 0)
                {
                    this.timer.text = String.Empty;
                    this.timer.gameObject.Disable();

                    // Only the player's own turn is auto-ended. TryEndTurn resets EndTurnTime to a
                    // full turn, so the next pass no longer sees a negative time and does not call
                    // it again.
                    if (!this.turnIsEnded && this.currentTurnTeam == this.TacticalGameInstance.PlayerTeam)
                        this.TryEndTurn();
                }
                else if (timeTillEnd < 60)
                {
                    this.timer.gameObject.Enable();
                    this.timer.text = $"{(int)timeTillEnd:D2}";
                }
                else
                {
                    this.timer.gameObject.Enable();
                    // The cast binds before / and %, so both operate on whole seconds as integers.
                    this.timer.text = $"{(int)timeTillEnd / 60}:{(int)timeTillEnd % 60:D2}";
                }
            }
        }

        public override void OnEvent(Evrino.MadDogs.Game.Events.IEvent eventObject)
        {
            base.OnEvent(eventObject);

            if (eventObject is BattleHeartbeatEvent)
            {
                var battleHeartbeatEvent = (BattleHeartbeatEvent)eventObject;
                // Heartbeats are not real-time updates, so they can only bring the deadline
                // forward, never extend it.
                UpdateEndTurnTimer((int)battleHeartbeatEvent.TimeTillEndOfTurn.TotalSeconds);
            }
            else if (eventObject is UiBattleEndTurnEvent)
            {
                var uiBattleEndTurnEvent = (UiBattleEndTurnEvent)eventObject;
                UpdateEndTurn(uiBattleEndTurnEvent.nextTeam);
                // This also restores interaction that tutorial events may have switched off.
                this.Interactable = true;
            }
            else if (eventObject is UiTutorialUnlockUiEvent)
                this.Interactable = true;
            else if (eventObject is UiBattleOnTurnIsEndEvent)
            {
                // Marks the turn as ended, so the auto-end in Update and TryEndTurn stop acting
                // until UpdateEndTurn starts the next turn.
                this.turnIsEnded = true;

                var timer = UiCanvasManager.FindCanvas<UiBattleTimer>();
                if (timer != null)
                    timer.UpdateEndTurnButton(false);

                // If the end-turn button was wrapped onto the canvas for a tutorial highlight,
                // restore its normal colours, hide its highlight and unwrap it.
                if (UiTutorial.IsTutorial && this.WrappedElements.Any())
                {
                    var tutorialButtonTexts = this.endTurnButton.gameObject.GetComponentsInChildren<Graphic>();
                    foreach (var tutorialButtonText in tutorialButtonTexts)
                        tutorialButtonText.color = Color.black;

                    this.endTurnButton.gameObject.GetComponent<Image>().color = Color.white;
                    this.endTurnButton.gameObject.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Disable();

                    this.UnwrapCanvasElements();
                }
            }
            else if (eventObject is UiTutorialBattleCommandExecutedEvent)
            {
                if (UiTutorial.IsTutorial)
                {
                    HideHint();
                    darkLayer.Disable();
                }
            }
            else if (eventObject is UiTutorialBattle3EndTurnHintEvent)
            {
                var uiTutorialBattle3EndTurnHintEvent = (UiTutorialBattle3EndTurnHintEvent)eventObject;

                // In the third battle tutorial, the hint is anchored to the end-turn button, which
                // is shown, highlighted and wrapped. The wrap is undone when the turn ends.
                this.ShowHintForUi(this.endTurnButton.transform, uiTutorialBattle3EndTurnHintEvent.hintIndex);
                this.endTurnButton.gameObject.Enable();
                this.Highlight(this.endTurnButton.gameObject);
                this.WrapElementsToCanvas(this.endTurnButton.gameObject);
            }
            else if (eventObject is UiTutorialBattle1EnemyTurnEvent)
            {
                // Set first, so HideHint calls cannot close this hint before RemoveHint does after
                // five seconds.
                this.isAutoHiddenHint = true;
                var uiTutorialBattle1EnemyTurnEvent = (UiTutorialBattle1EnemyTurnEvent)eventObject;
                this.ShowHintForUi(this.endTurnButton.transform, uiTutorialBattle1EnemyTurnEvent.hintIndex);
                StartCoroutine(RemoveHint());
            }
            else if (eventObject is UiTutorialUseUtilityItemEvent || eventObject is UiTutorialPrepareToUseUtilityItemEvent || eventObject is UiTutorialUseOverwatchEvent || eventObject is UiTutorialUseAbilityEvent )
            {
                // Locks this canvas while the tutorial waits for an item, overwatch or ability
                // action. UiBattleEndTurnEvent or UiTutorialUnlockUiEvent unlocks it again.
                this.Interactable = false;
            }
            else if (eventObject is UiTutorialBattleHintEvent)
            {
                var uiTutorialBattleHintEvent = (UiTutorialBattleHintEvent)eventObject;
                var target = uiTutorialBattleHintEvent.targetTransform;
                ShowHint(target, uiTutorialBattleHintEvent.hintIndex);                
            }
        }

        public void HideHint()
        {
            if (this.isAutoHiddenHint)
                return;

            Log.Info("TutorialHint: HideHint()");
            this.tutorialHint.gameObject.Disable();
        }

        /// <summary>
        /// Darkens the screen and anchors a hint to the avatar's highlighted turn points. The flag
        /// keeps that hint up until RemoveDarkLayer clears everything after five seconds and tries
        /// to end the player's turn.
        /// </summary>
        public void ShowTurnsPoints(UiBattleAvatar avatar, int eHintIndex)
        {
            this.darkLayer.Enable();
            ShowHintForUi(avatar.HighlightTurnPoints(true), eHintIndex);
            this.isAutoHiddenHint = true;
            StartCoroutine(RemoveDarkLayer(avatar));
        }

        private IEnumerator RemoveDarkLayer(UiBattleAvatar avatar)
        {
            yield return new WaitForSeconds(5f);
            // The flag is cleared before calling HideHint, because HideHint returns early while it
            // is set.
            isAutoHiddenHint = false;
            HideHint();
            darkLayer.Disable();
            avatar.HighlightTurnPoints(false);
            this.TryEndTurn();
        }
        
        private IEnumerator RemoveHint()
        {
            yield return new WaitForSeconds(5f);
            isAutoHiddenHint = false;
            HideHint();
        }

        public void ShowHint(Transform target, int index)
        {
            // Indices outside the tutorial hint list are logged and ignored. A shown hint takes
            // its text and offsets from its entry and is reported to analytics.
            Log.Info($"TutorialHint index:{index}, totalHints:{UiManager.UiTutorial.Hints.Count}");
            if (index < 0 || index >= UiManager.UiTutorial.Hints.Count)
                return;

            tutorialHintTransformFollower.SetTransformToFollow(target);

            tutorialHint.gameObject.Enable();
            var hint = this.UiManager.UiTutorial.Hints[index];
            tutorialHint.Text = hint.Message;
            tutorialHintTransformFollower.SetOffset(new Vector3(hint.scene_x, hint.scene_y, hint.scene_z));
            tutorialHintTransformFollower.SetOffset(new Vector2(hint.Ui_x, hint.Ui_y));

            this.UiManager.AnaliticsController.TutorialHintShow(index);
        }
        
        public void ShowHintForUi(Transform target, int index)
        {
            // Shows the hint with no scene target, then switches the follower to the UI transform.
            ShowHint(null, index);
            SetHintUiTarget(target);
        }

        public void SetHintUiTarget(Transform target)
        {
            // Clears the scene target so the follower tracks only the UI transform.
            tutorialHintTransformFollower.SetTransformToFollow(null);
            tutorialHintTransformFollower.SetUiTransformToFollow(target);
        }

        /// <summary>
        /// Starts a new turn: clears turnIsEnded, stores the team and plays the your-turn or
        /// enemy-turn sound. Through the timer canvas found by the manager, it then refreshes the
        /// button, the bars and a real-time deadline.
        /// </summary>
        public void UpdateEndTurn(TeamId nextTeam)
        {
            UiCanvasManager.DestroyCanvas<UiAbilityPopup>();
            this.turnIsEnded = false;
            this.currentTurnTeam = nextTeam;
            var isMyTeam = this.currentTurnTeam == this.TacticalGameInstance.PlayerTeam;

            var uiBattleTimer = UiCanvasManager.FindCanvas<UiBattleTimer>();

            Sound.SoundManager.PlayUiSound(isMyTeam ? Sound.UiSound.BattleYouTurn : Sound.UiSound.BattleEnemyTurn);

            if (uiBattleTimer != null)
                uiBattleTimer.UpdateEndTurn();
        }

        private bool TryEndTurn()
        {
            // Succeeds only on the player's own turn that has not already ended. turnIsEnded is
            // not set here; it comes later from UiBattleOnTurnIsEndEvent. The deadline is reset to
            // a full turn in real time, which bypasses the 10-second rule.
            if (this.currentTurnTeam == this.TacticalGameInstance.PlayerTeam && !this.turnIsEnded)
            {
                this.UiManager.TacticalViewInstance.EndTurn();
                UiCanvasManager.DestroyCanvas<UiAbilityPopup>();
                this.UpdateEndTurnTimer((int)GameData.BattleSettings.TurnTime.TotalSeconds, true);
                return true;
            }

            return false;
        }

        public void UpdateEndTurn()
        {
            this.UpdateEndTurnButton(this.currentTurnTeam == this.TacticalGameInstance.PlayerTeam);

            ShowTurnBar();
            UpdateEndTurnTimer((int)GameData.BattleSettings.TurnTime.TotalSeconds, true);
        }

        public void ShowTurnBar()
        {
            this.youTurnGameObject.SetActiveFast(this.currentTurnTeam == this.TacticalGameInstance.PlayerTeam);
            this.enemyTurnGameObject.SetActiveFast(!(this.currentTurnTeam == this.TacticalGameInstance.PlayerTeam));
        }

        public void UpdateEndTurnButton(bool interactable)
        {
            this.endTurnButton.interactable = interactable;

            var endTurnText = this.endTurnButton.GetComponentInChildren<Text>();
            // A non-interactable button shows the enemy-turn caption, written into the first Text
            // found under the button.
            endTurnText.text = !interactable ? GameData.LocalizationStrings.EndTurnButtonOnEnemyTurn() : GameData.LocalizationStrings.EndTurnButton();
        }

        public void UpdateEndTurnTimer(int turnTimeTotalSeconds, bool itsRealTime = false)
        {
            // itsRealTime forces the new deadline; otherwise it is taken only if it is more than
            // 10 s earlier than the current one. Example: with the deadline at now+60, a heartbeat
            // of 55 gives now+55, which is not before now+50, so it is ignored. A heartbeat of 45
            // is adopted.
            DateTime endOfTurn = DateTime.UtcNow.AddSeconds((double)turnTimeTotalSeconds);

            if (itsRealTime || endOfTurn < EndTurnTime.AddSeconds(-10))
                EndTurnTime = endOfTurn;
        }

        public override void ShowTutorial(TutorialStep step)
        {
            base.ShowTutorial(step);

            // This relies on the order of TutorialStep: every step before Battle4_0 hides the
            // end-turn button.
            if (step < TutorialStep.Battle4_0)
                endTurnButton.gameObject.Disable();
        }
    }
}
