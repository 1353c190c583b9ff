// Stand-in for the Unity engine: a playable that plays an animator controller.
namespace UnityEngine.Experimental.Director
{
    public class AnimatorControllerPlayable : Playable
    {
        public RuntimeAnimatorController animatorController { get; private set; }

        public static AnimatorControllerPlayable Create(RuntimeAnimatorController controller)
        {
            var playable = new AnimatorControllerPlayable();
            playable.animatorController = controller;
            return playable;
        }
    }
}
