// Stand-in for the FastShadowReceiver asset: a receiver that shows a projector's shadow on the plane of its target; it keeps its target and projector, no shadows are drawn.
using UnityEngine;

namespace FastShadowReceiver
{
    public class InfinitePlaneShadowReceiver : MonoBehaviour
    {
        public Transform m_target;
        public LightProjector customProjector;
    }
}
