// Stand-in for the Unity engine: the renderer of a particle system; keeps its settings.
namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; } = 2f;
    }
}
