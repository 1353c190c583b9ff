/*
 * Countdown label for a process. OnDataUpdated caches the UiLabel, hides the optional
 * timerGameObject and clears the text. About once a second, ManualUpdate then writes the remaining
 * time as hours:minutes:seconds and shows timerGameObject again. The object hides when there is no
 * process, when the process has finished by game time, or when the remaining time reaches zero.
 */
using System;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Talents
{
    [RequireComponent(typeof(UiLabel))]
    public class UiProcessTimerComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private GameObject timerGameObject;

        private double lastUpdateTime;

        private UiLabel timer;

        private ProcessComponent ProcessComponent
        {
            get
            {
                ProcessComponent processComponent = (this.DataOwner as IProcessDataOwner).ProcessComponent;
                return processComponent;
            }
        }

        public override void OnDataUpdated()
        {
            base.OnDataUpdated();
            IProcessDataOwner processDataOwner = this.DataOwner as IProcessDataOwner;
            if (processDataOwner == null || processDataOwner.ProcessComponent == null)
            {
                this.gameObject.Disable();
            }
            else
            {
                this.gameObject.SetActiveFast(!processDataOwner.ProcessComponent.IsFinished(this.DataOwner.GameWorld.Time));

                timer = this.GetComponent<UiLabel>();
                if (timerGameObject != null)
                {
                    timerGameObject.Disable();
                }

                timer.Text = string.Empty;
            }
        }

        protected void EachSecondUpdate()
        {
            var processComponent = this.ProcessComponent;
            // Remaining time is the process end time minus the current game time, both in ticks;
            // zero or less hides the label.
            var ticks = processComponent.EndTime - this.DataOwner.GameWorld.Time.Span.Ticks;
            var timeSpan = TimeSpan.FromTicks(ticks);
            if (timeSpan <= TimeSpan.Zero)
            {
                this.gameObject.Disable();
            }
            else
            {
                this.gameObject.Enable();
                // Hours come from TotalHours, so they are not capped at 24: 1 day 2 h 5 min 9 s
                // becomes 26:05:09.
                int hours = (int) timeSpan.TotalHours;
                int minutes = timeSpan.Minutes;
                int seconds = timeSpan.Seconds;

                // timer is set only by OnDataUpdated. Until then the object is enabled here but
                // its text is left unwritten.
                if (timer == null)
                {
                    return;
                }

                timer.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours,
                    minutes, seconds);

                if (timerGameObject != null)
                {
                    timerGameObject.Enable();
                }
            }
        }

        public override void ManualUpdate()
        {
            if (this.TimeIsElapsed(1f) && this.ProcessComponent != null)
                this.EachSecondUpdate();
        }

        /// <summary>
        /// Same throttle as the boost button: it returns true once more than interval seconds'
        /// worth of ticks have passed since lastUpdateTime, which starts at 0.
        /// </summary>
        protected bool TimeIsElapsed(float interval)
        {
            if (DateTime.Now.Ticks <= this.lastUpdateTime + interval * 10000000f)
                return false;
            this.lastUpdateTime += interval;
            if (DateTime.Now.Ticks - this.lastUpdateTime > interval)
                this.lastUpdateTime = DateTime.Now.Ticks;
            return true;
        }
    }
}
