// Stand-in for the Unity engine: a ragdoll joint; keeps its settings.
namespace UnityEngine
{
    public sealed class CharacterJoint : Component
    {
        public bool enablePreprocessing { get; set; } = true;

        public bool enableProjection { get; set; }
    }
}
