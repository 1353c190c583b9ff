// Stand-in for the Unity engine: UnityEngine.ParticleSystemShapeType.
namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Cone = 4,
        Box = 5,
        Mesh = 6,
        SkinnedMeshRenderer = 14
    }
}
