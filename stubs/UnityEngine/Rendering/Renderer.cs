// Stand-in for the Unity engine: a renderer keeps its materials, property block and settings; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private static Material defaultMaterial;

        private Material[] assigned;
        [System.NonSerialized]
        private Material instance;
        private PropertySheet block = new PropertySheet();

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        public bool motionVectors { get; set; } = true;

        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        public Bounds bounds { get { return BoundsUtil.ToWorld(transform, LocalBounds()); } }

        public Material[] sharedMaterials
        {
            get { return (Material[])Slots().Clone(); }
            set { assigned = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get
            {
                var slots = Slots();
                return slots.Length > 0 ? slots[0] : null;
            }
            set
            {
                var slots = (Material[])Slots().Clone();
                if (slots.Length == 0) slots = new Material[1];
                slots[0] = value;
                assigned = slots;
            }
        }

        public Material material
        {
            get
            {
                var shared = sharedMaterial;
                if (shared == null) return null;
                if (!ReferenceEquals(shared, instance))
                {
                    instance = new Material(shared);
                    instance.name = shared.name + " (Instance)";
                    sharedMaterial = instance;
                }
                return instance;
            }
            set { sharedMaterial = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = properties == null ? new PropertySheet() : properties.sheet.Copy();
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.sheet = block.Copy();
        }

        /// <summary>
        /// Unless a subclass overrides it, this is the unit box that bounds carries into world
        /// space; Unity takes a renderer's bounds from what it draws.
        /// </summary>
        internal virtual Bounds LocalBounds()
        {
            return BoundsUtil.Unit;
        }

        private Material[] Slots()
        {
            if (assigned != null) return assigned;
            if (defaultMaterial == null)
            {
                defaultMaterial = new Material(Shader.Find("Standard"));
                defaultMaterial.name = "Default-Material";
            }
            return new[] { defaultMaterial };
        }
    }
}
