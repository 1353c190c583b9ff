/*
 * Plays one speech line per call: it looks up a speech entry by name and plays one of its audio
 * sources in a new group. The source is either the variant chosen by a character's sex, played at
 * that character, or the male variant, played under the UI sound container.
 */
using System;
using Game.Tactical.View;
using UnityEngine;

namespace Assets.Scripts.Game.Sound.Players
{
    public class SpeechSoundPlayer : SoundEventPlayer
    {
        /// <summary>
        /// Speech volume starts at the global volume times the UI volume.
        /// </summary>
        public SpeechSoundPlayer(SoundManager soundManager)
            : base(soundManager, soundManager.SoundData.VolumeSettings.GlobalVolume * soundManager.SoundData.VolumeSettings.UiVolume)
        {

        }

        public void PlayDialogue(string name, Transform character, Transform opponentCharacter)
        {
        }

        public void Play(string name, ICharacter iCharacter)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (iCharacter == null) throw new ArgumentNullException("iCharacter");
            // The sex comes from the playcard template behind the character's cached data, and it
            // selects which variant of the speech is played.
            var sex = GameData.GetPlaycardTemplate(iCharacter.cacheInfo.data.TemplateId).Sex;
            var speech = SoundData.GetSpeech(name);
            SoundManager.Log.Info("PlaySpeech Speech: " + speech.Id + " sex:" + sex);

            CheckFinishedSounds();
            PlayAudioSource(speech.GetSpeech(sex), GetNextGroupId(), iCharacter.transform, Vector3.zero);
        }

        public override void Play(string eventName)
        {
            if (eventName == null) throw new ArgumentNullException("eventName");
            var speech = SoundData.GetSpeech(eventName);
            SoundManager.Log.Info("PlaySpeech Speech: " + speech.Id);

            CheckFinishedSounds();
            PlayAudioSource(speech.MyMaleSpeech, GetNextGroupId(), SoundManager.UiSoundContainer, Vector3.zero);
        }
    }
}
