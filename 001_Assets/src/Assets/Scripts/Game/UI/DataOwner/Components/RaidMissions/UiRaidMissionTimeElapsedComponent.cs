/*
 * Counts down the time left on a raid mission's timer. OnDataUpdated only decides visibility.
 * Update checks a TimeElapser every frame and runs EachSecondUpdate when it reports elapsed.
 * EachSecondUpdate reads the TimerComponent from the owner's entity and subtracts the game world's
 * current time in ticks. When the result reaches zero, it hides the label and asks the optional
 * informant to refresh its lots.
 */
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Strategy;
using System;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.RaidMissions
{
    [RequireComponent(typeof(UiLabel))]
    public class UiRaidMissionTimeElapsedComponent : UiDataOwnerComponent
    {
        /// <summary>
        /// Optional. When set, it is told to update its lots each time the countdown is found
        /// expired.
        /// </summary>
        [SerializeField]
        private UiInformant informant;

        /// <summary>
        /// Kept across frames so that the per-second text refresh runs only when TimeIsElapsed(1f)
        /// reports true, not on every frame.
        /// </summary>
        private readonly TimeElapser timeElapser = new TimeElapser(false);

        [SerializeField]
        private int fontSizeLetters = 1;

        #region private methods

        /// <summary>
        /// Only toggles visibility, shown while the mission's timer runs; the text itself is written by the
        /// per-second update.
        /// </summary>
        public override void OnDataUpdated()
        {
            var owner = DataOwner as UiRaidMissionDataOwner;
            // The timer's Ticks hold the end moment on the game clock. If the end is at or before
            // the current game time, there is nothing to count down. For example, end 5,000 and
            // now 5,000 hides the label.
            if (owner == null || owner.RaidMissionComponent == null || owner.TimerComponent == null
                || owner.TimerComponent.Ticks <= DataOwner.GameWorld.Time.Span.Ticks)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();
        }

        protected void Update()
        {
            if (timeElapser.TimeIsElapsed(1f))
                EachSecondUpdate();
        }

        protected void EachSecondUpdate()
        {
            var owner = DataOwner as UiRaidMissionDataOwner;
            if (owner == null || owner.Entity == null)
            {
                gameObject.Disable();
                return;
            }

            // Find if this item is busy...
            var timerComponent = owner.Entity.GetComponent<TimerComponent>();
            if (timerComponent == null)
            {
                gameObject.Disable();
                return;
            }

            // Ticks left until the end. For example, end 600,000,000 and now 300,000,000 give
            // 300,000,000 ticks, which is 30 seconds as a TimeSpan.
            var time = timerComponent.Ticks - DataOwner.GameWorld.Time.Span.Ticks;
            var duration = TimeSpan.FromTicks(time);

            // Hide the timer when the time has passed...
            if (duration <= TimeSpan.Zero)
            {
                gameObject.Disable();

                // Runs on each tick that finds the time passed, so the informant may be asked more
                // than once. With no informant, nothing is notified.
                if (informant != null)
                    informant.NeedUpdateLots();

                return;
            }

            gameObject.Enable();

            // Update the text...
            var mySelectableLabel = GetComponent<UiLabel>();

            mySelectableLabel.Text = UiTimeHelper.ParseProcessTime(duration, fontSizeLetters);
        }

        #endregion private methods
    }
}
