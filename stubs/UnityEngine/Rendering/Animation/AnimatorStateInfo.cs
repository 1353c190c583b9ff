// Stand-in for the Unity engine: what an Animator reports about a layer's state.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int fullPath;
        private readonly int shortName;
        private readonly int tag;
        private readonly float normalized;
        private readonly float stateLength;

        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, int tagHash, float normalizedTime, float length)
        {
            fullPath = fullPathHash;
            shortName = shortNameHash;
            tag = tagHash;
            normalized = normalizedTime;
            stateLength = length;
        }

        public int fullPathHash { get { return fullPath; } }

        public int shortNameHash { get { return shortName; } }

        public int tagHash { get { return tag; } }

        public float normalizedTime { get { return normalized; } }

        public float length { get { return stateLength; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == fullPath || hash == shortName;
        }

        public bool IsTag(string tag)
        {
            return Animator.StringToHash(tag) == this.tag;
        }
    }
}
