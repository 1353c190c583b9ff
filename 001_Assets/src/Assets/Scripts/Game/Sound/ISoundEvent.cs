/*
 * A sound event known by id, with the list of audio sources it may play.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.Sound
{
    public interface ISoundEvent
    {
        string Id { get; }

        List<IAudioSource> AudioSourcesList { get; }
    }
}
