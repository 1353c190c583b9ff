// Stand-in for the Unity engine: what an Animator reports about a layer's transition.
namespace UnityEngine
{
    public struct AnimatorTransitionInfo
    {
        private readonly int userName;

        internal AnimatorTransitionInfo(int userNameHash)
        {
            userName = userNameHash;
        }

        public int userNameHash { get { return userName; } }

        public bool IsUserName(string name)
        {
            return Animator.StringToHash(name) == userName;
        }
    }
}
