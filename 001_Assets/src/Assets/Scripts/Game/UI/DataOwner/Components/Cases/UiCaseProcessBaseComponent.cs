/*
 * Base for case components that follow one process over time. OnDataUpdated copies the owner's
 * process or hides the object and clears it. ManualUpdate then calls EachSecondUpdate about once a
 * second while a process is held. Subclasses clear process to stop these ticks until the next data
 * update.
 */
using System;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Components.Strategy;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    public class UiCaseProcessBaseComponent : UiDataOwnerComponent
    {
        /// <summary>
        /// Taken from any owner implementing IProcessDataOwner. A null value makes ManualUpdate
        /// skip EachSecondUpdate.
        /// </summary>
        protected ProcessComponent process;
        private double lastUpdateTime = 0;
        public override void OnDataUpdated()
        {
            var dataOwner = this.DataOwner as IProcessDataOwner;
            if (dataOwner == null || dataOwner.ProcessComponent == null)
            {
                process = null;
                gameObject.Disable();
                return;
            }
            else
            {
                process = dataOwner.ProcessComponent;
            }

            // Runs one update at once, so the view is right without waiting up to a second for
            // ManualUpdate.
            EachSecondUpdate();

        }

        public override void ManualUpdate()
        {
            // The timer is checked before process, so every call advances lastUpdateTime even
            // while process is null.
            if (TimeIsElapsed(1f) && process!= null)
            {
                EachSecondUpdate();
            }
        }


        protected virtual void EachSecondUpdate() { }

        protected bool TimeIsElapsed(float interval)
        {
            DateTime now = DateTime.Now;

            // The interval in seconds is converted to ticks at 10,000,000 per second. Trace: on
            // the first call lastUpdateTime is 0, so the result is true, and the following check
            // sets lastUpdateTime to the current ticks. After that, true comes again only once a
            // further second of ticks has passed.
            if (now.Ticks > lastUpdateTime + (interval * 10000000))
            {
                lastUpdateTime += interval;

                if ((DateTime.Now.Ticks - lastUpdateTime) > interval)
                {
                    lastUpdateTime = DateTime.Now.Ticks;
                }

                return true;
            }
            return false;
        }
    }
}
