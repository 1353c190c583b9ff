/*
 * Fills a dropdown with the button texts of the UI speeches plus a final cancel entry, and plays
 * the chosen speech as dialogue. Start builds the options once, and OnValueChanged asks for the
 * same speech list again to turn the picked index back into a speech. It then puts the selection
 * back on cancel.
 */
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.UI.Common;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
    [RequireComponent(typeof(Dropdown))]
    public class UiSpeechButton : UiCanvasElement
    {
        private void Start()
        {
            var options = UiManager.SoundManager != null
                ? UiManager.SoundManager.SoundData.GetUiSpeeches(false)
                    .Select(speech => new Dropdown.OptionData()
                    {
                        text = speech.ButtonText
                    }).ToList()
                : new List<Dropdown.OptionData>();

            options.Add(new Dropdown.OptionData()
            {
                text = GameData.LocalizationStrings.CancelButton()
            });

            var dropdown = GetComponent<Dropdown>();
            dropdown.options = options;
            // With three speeches there are four options, so the value is 3, the cancel entry.
            dropdown.value = options.Count - 1;
            dropdown.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(int index)
        {
            // Indices only match if GetUiSpeeches(false) returns the same speeches in the same
            // order as in Start.
            var options = UiManager.SoundManager != null
                ? UiManager.SoundManager.SoundData.GetUiSpeeches(false).ToList()
                : new List<UiSpeech>();

            // The cancel entry's index equals the speech count. The reset below calls this handler
            // again with that index, and it stops here.
            if (index == options.Count)
            {
                return;
            }

            // The selection goes back to cancel, so picking the same speech again still raises a
            // change.
            GetComponent<Dropdown>().value = options.Count;
            SoundManager.GetPlayer<SpeechSoundPlayer>().PlayDialogue(options[index].Id, SoundManager.UiSoundContainer, SoundManager.UiSoundContainer);
        }
    }
}
