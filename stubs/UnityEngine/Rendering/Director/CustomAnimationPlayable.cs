// Stand-in for the Unity engine: a playable whose PrepareFrame a script overrides.
namespace UnityEngine.Experimental.Director
{
    public class CustomAnimationPlayable : Playable
    {
        public virtual void PrepareFrame(FrameData info)
        {
        }

        internal override void OnPrepareFrame(FrameData info)
        {
            PrepareFrame(info);
        }
    }
}
