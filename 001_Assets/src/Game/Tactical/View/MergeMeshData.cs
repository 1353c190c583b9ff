/*
 * Groups mesh combine entries together with a material, a property block and an animate flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tactical.View
{
    class MergeMeshData : List<CombineInstance>
    {
        public Material material;
        public MaterialPropertyBlock property;
        public bool isAnimate;
    }
}
