// Stand-in for the Unity engine: the listener; its master volume is kept, nothing is heard.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
