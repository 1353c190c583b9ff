/*
 * One playable source of a sound event: its prefab, candidate clips with a random pick, and loop,
 * volume, pitch and optional delay settings.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.Sound
{
    public interface IAudioSource
    {
        string SoundEventId { get; set; }

        IAudioSourcePrefab Prefab { get; }

        List<IAudioClip> Clips { get; }

        IAudioClip RandomClip { get; }

        bool IsLooped { get; }

        float Volume { get; }

        float Pitch { get; }

        float? Delay { get; }
    }
}
