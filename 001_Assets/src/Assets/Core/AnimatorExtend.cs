/*
 * Static helpers that query and restore a Unity Animator. They check whether a parameter with a
 * given name and type exists, and test a layer's current state by name or hash. They also take a
 * per-layer snapshot of state hash and normalized time, which SetLayerState later replays.
 * GetState and SetLayerState work as a pair, and the array index is the layer index.
 */
using System;
using System.Linq;
using Game.Tactical.View;
using UnityEngine;

namespace Assets.Core
{
    public static class AnimatorExtend
    {
        public static bool HasParameter(Animator animator, string name, AnimatorControllerParameterType type)
        {
            // Hashes the name the same way the Animator does, so both overloads end up comparing
            // nameHash values.
            return HasParameter(animator, Animator.StringToHash(name), type);
        }

        public static bool HasParameter(Animator animator, int nameHash, AnimatorControllerParameterType type)
        {
            if (animator == null) throw new ArgumentNullException("animator");
            // A match needs both the hash and the type, so a Float parameter with the wanted name
            // still gives false when a Bool is asked for.
            return animator.parameters.Any(parameter => parameter.nameHash == nameHash && parameter.type == type);
        }

        public static bool IsState(this Animator animator, string name, int layer = 0, bool fullPath = false)
        {
            if (animator == null) throw new ArgumentNullException("animator");
            var state = animator.GetCurrentAnimatorStateInfo(layer);
            // With fullPath the name must be the layer-qualified path and is compared by hash;
            // otherwise StateInfo.IsName does the match.
            return fullPath ? state.fullPathHash == Animator.StringToHash(name) : state.IsName(name);
        }

        public static bool IsState(this Animator animator, int stateHash, int layer = 0)
        {
            if (animator == null) throw new ArgumentNullException("animator");
            var state = animator.GetCurrentAnimatorStateInfo(layer);
            // The hash may be either the short-name hash or the full-path hash, so callers can
            // pass whichever one they computed.
            return state.shortNameHash == stateHash || state.fullPathHash == stateHash;
        }

        public static AnimatorLayerState[] GetState(this Animator animator)
        {
            if (animator == null) throw new ArgumentNullException("animator");
            var states = new AnimatorLayerState[animator.layerCount];
            for (var layer = 0; layer < states.Length; layer++)
            {
                var state = animator.GetCurrentAnimatorStateInfo(layer);
                states[layer] = new AnimatorLayerState(state.fullPathHash, state.normalizedTime);
            }
            return states;
        }

        public static void SetLayerState(this Animator animator, AnimatorLayerState[] states)
        {
            if (animator == null) throw new ArgumentNullException("animator");
            if (states == null) throw new ArgumentNullException("states");
            for (var layer = 0; layer < states.Length; layer++)
            {
                // A zero hash marks a layer with no recorded state, and that layer is left as it
                // is.
                if (states[layer].FullPathHash != 0)
                {
                    animator.Play(states[layer].FullPathHash, layer, states[layer].NormalizedTime);
                }
            }
        }
    }
}
