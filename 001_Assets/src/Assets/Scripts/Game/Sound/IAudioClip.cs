/*
 * A sound clip known by id that loads its Unity AudioClip on demand.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Sound
{
    public interface IAudioClip
    {
        string Id { get; }

        AudioClip Load();
    }
}
