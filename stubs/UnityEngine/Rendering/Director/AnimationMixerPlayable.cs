// Stand-in for the Unity engine: a playable that mixes its inputs by weight.
namespace UnityEngine.Experimental.Director
{
    public class AnimationMixerPlayable : Playable
    {
        public static AnimationMixerPlayable Create()
        {
            return new AnimationMixerPlayable();
        }
    }
}
