/*
 * Pairs a live Unity AudioSource with its IAudioSource description, an end time and a group id.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Sound.Players
{
    public struct AudioSourceData
    {
        public AudioSource AudioSource;
        public IAudioSource IAudioSource;
        public long TimeToEnd;
        public int GroupId;
    }
}
