// Stand-in for the Unity engine: an audio mixer asset; no mixing happens.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal AudioMixer()
        {
        }
    }
}
