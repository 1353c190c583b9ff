/*
 * Switches a character between animator-driven motion and a physics ragdoll. Start indexes the
 * child rigidbodies by name and makes them kinematic, with gravity and collisions off. Setting
 * Enable to true gives each body gravity and collisions and turns the animator off, and false
 * reverses both. AddForce pushes the rigidbody on a humanoid bone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tactical.View
{
    public class RagDoll : MonoBehaviour 
    {
        public Transform root;

        Dictionary<string, Rigidbody> _rigibodies = new Dictionary<string, Rigidbody>();
        private Animator _animator;
        private bool _enable;

        void Start() 
        {
            _animator = GetComponent<Animator>();

            var _joints = GetComponentsInChildren<Rigidbody>();
            for (int i = 0; i < _joints.Length; i++)
            {
                // Dictionary.Add throws if two child bodies share a name.
                _rigibodies.Add(_joints[i].name, _joints[i]);
                EnablePhysic(_joints[i], false);
            }

            CharacterJoint[] _jointss = GetComponentsInChildren<CharacterJoint>();
            foreach (var joint in _jointss)
            {
                joint.enablePreprocessing = false;
                joint.enableProjection = true;
            }
        }

        void EnablePhysic(Rigidbody rb, bool enable)
        {
            rb.useGravity = enable;
            rb.isKinematic = !enable;
            rb.detectCollisions = enable;
        }

        /// <summary>
        /// Defaults to an impulse on the spine bone, and logs an error when that bone has no
        /// Rigidbody.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Impulse, HumanBodyBones bone = HumanBodyBones.Spine)
        {
            Rigidbody rb = _animator.GetBoneTransform(bone).GetComponent<Rigidbody>();

            if (rb != null)
            {
                rb.AddForce(force, mode);
            }
            else
            {
                Debug.LogError("Rigidbody at " + bone + " not found!");
            }
        }

        public bool Enable
        {
            get
            {
                return _enable;
            }

            // Before Start runs, the dictionary is empty and the animator is null, so only the
            // flag changes.
            set
            {
                _enable = value;
                foreach (var rb in _rigibodies)
                {
                    EnablePhysic(rb.Value, value);
                }

                if (_animator != null)
                {
                    _animator.enabled = !value;
                }
            }
        }

        void OnRagdoll()
        {
        }
    }
}
