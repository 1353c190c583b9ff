/*
 * Shows the time left on the process as hours, minutes and seconds in a UiLabel. Once none
 * remains, it hides and clears process, which stops the per-second updates.
 */
using System;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Evrino.MadDogs.Utils;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cases
{
    
    
    [RequireComponent(typeof(UiLabel))]
    public class UiCaseProcessTimerComponent : UiCaseProcessBaseComponent
    {
        protected override void EachSecondUpdate()
        {
            var ticks = process.EndTime - DataOwner.GameWorld.Time.Span.Ticks;
            var ts = TimeSpan.FromTicks(ticks);
            if (ts <= TimeSpan.Zero)
            {
                process = null;
                gameObject.Disable();
                return;
            }
            gameObject.Enable();
            // Hours come from TotalHours, so they do not wrap at a day. For example, 3725 s left
            // gives 01:02:05, and 26 h left gives 26:00:00.
            var hrs = (int) ts.TotalHours;
            var mins = ts.Minutes;
            var secs = ts.Seconds;
            string str = string.Format("{0:D2}:{1:D2}:{2:D2}", hrs, mins, secs);
            GetComponent<UiLabel>().Text = str;
        }

    }
}
