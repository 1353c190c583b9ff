// Stand-in for the Unity engine: a light keeps its colour and intensity; nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;
    }
}
