/*
 * Writes a TimeSpan to a Text label, formatted by UiTimeHelper.ParseProcessTime.
 */
using System;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.DataOwner.Components.Talents
{
    public class UiTalentDurationComponent : MonoBehaviour
    {
        [SerializeField]
        private Text timeLabel;

        /// <summary>
        /// Passed unchanged to ParseProcessTime on every call; defaults to 1.
        /// </summary>
        [SerializeField]
        private int fontSizeLetters = 1;

        public void SetTime(TimeSpan timeSpan)
        {
            timeLabel.text = UiTimeHelper.ParseProcessTime(timeSpan, fontSizeLetters);
        }
    }
}
