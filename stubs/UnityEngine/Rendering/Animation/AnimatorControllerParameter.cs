// Stand-in for the Unity engine: an animator parameter's name, type and default value.
namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public int nameHash { get { return Animator.StringToHash(name ?? string.Empty); } }

        public AnimatorControllerParameterType type { get; set; }

        public float defaultFloat { get; set; }

        public int defaultInt { get; set; }

        public bool defaultBool { get; set; }
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }
}
