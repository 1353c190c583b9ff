/*
 * A prefab known by id that instantiates a new GameObject for playback.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Sound
{
    public interface IAudioSourcePrefab
    {
        string Id { get; }

        GameObject Instantiate();
    }
}
