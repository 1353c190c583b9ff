// Stand-in for the FastShadowReceiver asset: a projector that casts its target's shadow from a light; it keeps its light and target, no shadows are drawn.
using UnityEngine;

namespace FastShadowReceiver
{
    public class LightProjector : MonoBehaviour
    {
        public Light m_light;
        public Transform m_target;
    }
}
