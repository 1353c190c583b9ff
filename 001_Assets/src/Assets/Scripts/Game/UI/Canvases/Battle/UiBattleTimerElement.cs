/*
 * Displays the seconds left in the turn and a your-turn or enemy-turn title. The time is read from
 * the static UiBattleTimer.EndTurnTime, so it matches the countdown canvas. Callers refresh the
 * element through UpdateTimer and UpdateTeam.
 */
using System;

using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;

using Evrino.MadDogs.Game.Components.Tactical;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
    public class UiBattleTimerElement : UiCanvasElement
    {
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text timerTitleText;

        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text timerValueText;
        
        public void UpdateTimer()
        {
            var timeLeft = UiBattleTimer.EndTurnTime - DateTime.UtcNow;
            var totalSeconds = (int)timeLeft.TotalSeconds;
            // Past deadlines show 0: for example, -3.4 s truncates to -3 and is clamped to 0.
            totalSeconds = Mathf.Clamp(totalSeconds, 0, int.MaxValue);
            this.timerValueText.text = totalSeconds.ToString();
        }

        public void UpdateTeam()
        {
            // The owning canvas is looked up from the parents when it has not been assigned.
            if (this.UiCanvas == null)
                this.UiCanvas = GetComponentInParent<UiCanvas>();

            var isMyTeam = this.UiCanvas.TacticalGameInstance.PlayerTeam == this.UiManager.TacticalViewInstance.CurrentTeamID;

            this.UpdateTeam(isMyTeam);
        }

        void UpdateTeam(bool isMyTeam)
        {
            this.timerTitleText.text = isMyTeam ? GameData.LocalizationStrings.BattleYouTurn() : GameData.LocalizationStrings.BattleEnemyTurn();
            // The player's turn uses the money colour and the enemy's turn uses the hit-points
            // colour.
            this.timerTitleText.color = isMyTeam ? UiColor.MoneyColor : UiColor.HitPointsColor;
        }

        public void UpdateTeam(TeamId nextTeam)
        {
            UpdateTeam(UiCanvas.TacticalGameInstance.PlayerTeam == nextTeam);
        }
    }
}
