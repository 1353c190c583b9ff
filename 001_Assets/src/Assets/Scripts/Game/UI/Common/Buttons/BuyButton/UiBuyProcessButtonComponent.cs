/*
 * Buy button with an extra label for a process duration. SetTime shows the formatted time and
 * RemoveTime hides it, while price updates leave the label as it is.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    using System;
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.UI.Common.Labels;
    using Assets.Scripts.Game.UI.Helpers;
    using UnityEngine;
    using UnityEngine.UI;

    [UiResource("Components/BuyButton")]
    [RequireComponent(typeof(Button))]
    public class UiBuyProcessButtonComponent : UiBuyButtonComponent
    {
        [UnityEngine.SerializeField]
        private UiLabel timeRequirements;

        public UiBuyProcessButtonComponent()
        {
        }

        /// <summary>
        /// Enables the label and writes the time text through UiTimeHelper.ParseProcessTime.
        /// </summary>
        public void SetTime(TimeSpan time)
        {
            this.timeRequirements.gameObject.Enable();
            this.timeRequirements.Text = UiTimeHelper.ParseProcessTime(time);
        }

        public void RemoveTime()
        {
            this.timeRequirements.gameObject.Disable();
        }
    }
}
