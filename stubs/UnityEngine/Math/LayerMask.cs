// Stand-in for the Unity engine: UnityEngine.LayerMask, with Unity's built-in layer names only.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>
        /// Only the six built-in layer names resolve in this stub, and any other name gives -1;
        /// Unity also finds layers named in the project settings.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            return System.Array.IndexOf(layerNames, layerName);
        }
    }
}
