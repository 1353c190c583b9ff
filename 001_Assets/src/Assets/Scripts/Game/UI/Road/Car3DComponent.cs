/*
 * Holds an inspector-assigned transform and exposes it through a read-only property.
 */
using UnityEngine;

namespace Assets.Scripts.Game.UI.Road
{
    [ExecuteInEditMode]
    public class Car3DComponent : MonoBehaviour
    {
        [SerializeField]
        private Transform carTransform;

        public Transform CarTransform
        {
            get { return carTransform; }
        }
    }
}
