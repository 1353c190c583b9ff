/*
 * Exposes serialized transforms for a body's hands, neck, spine and chest attachment points.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class BodyHolders : MonoBehaviour
    {
        public Transform RightHand;
        public Transform LeftHand;
        public Transform Neck;
        public Transform Spine;
        public Transform Chest;
    }
}
