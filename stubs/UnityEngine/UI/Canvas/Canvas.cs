// Stand-in for the Unity engine: UnityEngine.Canvas. Nothing is drawn; ForceUpdateCanvases runs pending layout
// rebuilds and raises willRenderCanvases, as Unity does before each frame is drawn.
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        private RenderMode m_RenderMode;
        private Camera m_Camera;
        private float m_PlaneDistance = 100f;
        private int m_SortingOrder;
        private int m_SortingLayerID;
        private bool m_OverrideSorting;

        public delegate void WillRenderCanvases();

        public static event WillRenderCanvases willRenderCanvases;

        public RenderMode renderMode
        {
            get { return this.m_RenderMode; }
            set { this.m_RenderMode = value; }
        }

        public Camera worldCamera
        {
            get { return this.m_Camera; }
            set { this.m_Camera = value; }
        }

        public float planeDistance
        {
            get { return this.m_PlaneDistance; }
            set { this.m_PlaneDistance = value; }
        }

        public int sortingOrder
        {
            get { return this.m_SortingOrder; }
            set { this.m_SortingOrder = value; }
        }

        public int sortingLayerID
        {
            get { return this.m_SortingLayerID; }
            set { this.m_SortingLayerID = value; }
        }

        public bool overrideSorting
        {
            get { return this.m_OverrideSorting; }
            set { this.m_OverrideSorting = value; }
        }

        /// <summary>
        /// Marked layouts are rebuilt here, before the event is raised, not by a subscriber to
        /// willRenderCanvases as in Unity UI. So every handler sees layout already done.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
            LayoutRebuilder.RebuildMarked();
            WillRenderCanvases handler = willRenderCanvases;
            if (handler != null)
                handler();
        }
    }
}
