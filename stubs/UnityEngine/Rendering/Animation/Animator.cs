// Stand-in for the Unity engine: an animator with no clips or state graph. It keeps its parameters by hash,
// changes state only through Play/CrossFade (at once, no transitions), and runs a state's time with
// Time.time * speed while enabled; every state is an empty one-second state.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Experimental.Director;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private const float StateLength = 1f;

        private static readonly uint[] crcTable = CrcTable();
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        private RuntimeAnimatorController controller;
        [NonSerialized]
        private Runtime runtime;
        private float animatorSpeed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                runtime = null;
            }
        }

        public float speed
        {
            get { return animatorSpeed; }
            set
            {
                Sync();
                animatorSpeed = value;
            }
        }

        public AnimatorCullingMode cullingMode { get; set; }

        public bool stabilizeFeet { get; set; }

        public bool isInitialized { get { return controller != null && isActiveAndEnabled; } }

        /// <summary>
        /// Counts only the layers that Play or CrossFade have reached, and gives at least 1 once a
        /// controller is set; Unity reports the layers defined in the controller.
        /// </summary>
        public int layerCount
        {
            get
            {
                if (controller == null) return 0;
                int count = 1;
                foreach (var layer in State.layers.Keys) count = Math.Max(count, layer + 1);
                return count;
            }
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (var p in State.parameters.Values) list.Add(p.info);
                return list.ToArray();
            }
        }

        public Vector3 rootPosition { get { return transform.position; } }

        public Quaternion rootRotation { get { return transform.rotation; } }

        /// <summary>
        /// Always zero here; Unity reports the root motion from the last evaluated frame.
        /// </summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name)) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int hash = (int)~crc;
            lock (names) names[hash] = name;
            return hash;
        }

        /// <summary>
        /// A parameter the controller lacks is created on first set here, while Unity logs a
        /// warning and changes nothing.
        /// </summary>
        public void SetFloat(string name, float value) { Param(StringToHash(name), AnimatorControllerParameterType.Float).f = value; }

        public void SetFloat(int id, float value) { Param(id, AnimatorControllerParameterType.Float).f = value; }

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }

        public float GetFloat(int id)
        {
            Parameter p;
            return State.parameters.TryGetValue(id, out p) ? p.f : 0f;
        }

        public void SetInteger(string name, int value) { Param(StringToHash(name), AnimatorControllerParameterType.Int).i = value; }

        public void SetInteger(int id, int value) { Param(id, AnimatorControllerParameterType.Int).i = value; }

        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }

        public int GetInteger(int id)
        {
            Parameter p;
            return State.parameters.TryGetValue(id, out p) ? p.i : 0;
        }

        public void SetBool(string name, bool value) { Param(StringToHash(name), AnimatorControllerParameterType.Bool).b = value; }

        public void SetBool(int id, bool value) { Param(id, AnimatorControllerParameterType.Bool).b = value; }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }

        public bool GetBool(int id)
        {
            Parameter p;
            return State.parameters.TryGetValue(id, out p) && p.b;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id) { Param(id, AnimatorControllerParameterType.Trigger).b = true; }

        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

        public void ResetTrigger(int id) { Param(id, AnimatorControllerParameterType.Trigger).b = false; }

        /// <summary>
        /// Any state name is accepted and recorded here; Unity logs a warning when the controller
        /// has no such state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(layer, StringToHash(stateName), ShortNameHash(stateName), normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(layer, stateNameHash, stateNameHash, normalizedTime);
        }

        public void Play(Playable playable)
        {
            State.playable = playable;
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTime);
        }

        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateNameHash, layer, normalizedTime);
        }

        /// <summary>
        /// Only states already entered through Play or CrossFade are known here, not every state in
        /// the controller as in Unity.
        /// </summary>
        public bool HasState(int layerIndex, int stateID)
        {
            Layer layer;
            return State.layers.TryGetValue(layerIndex, out layer) && layer.known.Contains(stateID);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            Layer layer;
            if (!State.layers.TryGetValue(layerIndex, out layer)) return default(AnimatorStateInfo);
            // The tag hash is always 0 here, where Unity passes the state's own tag.
            return new AnimatorStateInfo(layer.fullPathHash, layer.shortNameHash, 0, layer.time / StateLength, StateLength);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }

        public bool IsInTransition(int layerIndex) { return false; }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return default(AnimatorTransitionInfo); }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            if (controller == null) return null;
            foreach (var behaviour in controller.behaviours)
            {
                var match = behaviour as T;
                if (match != null) return match;
            }
            return null;
        }

        /// <summary>
        /// Returns the first descendant named like the enum value; Unity reads the humanoid
        /// avatar's bone mapping and gives null for a non-humanoid rig.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return FindDescendant(transform, humanBoneId.ToString());
        }

        public void Update(float deltaTime)
        {
            Sync();
            foreach (var layer in State.layers.Values) layer.time += deltaTime * animatorSpeed;
            if (State.playable != null) State.playable.PrepareGraph(new FrameData(deltaTime));
        }

        private Runtime State
        {
            get
            {
                if (runtime == null)
                {
                    runtime = new Runtime(Time.time);
                    if (controller != null)
                        foreach (var info in controller.parameters)
                            runtime.parameters[info.nameHash] = new Parameter(info);
                }
                return runtime;
            }
        }

        private Parameter Param(int id, AnimatorControllerParameterType type)
        {
            Parameter p;
            if (!State.parameters.TryGetValue(id, out p))
            {
                string name;
                lock (names) names.TryGetValue(id, out name);
                p = new Parameter(new AnimatorControllerParameter { name = name, type = type });
                State.parameters[id] = p;
            }
            return p;
        }

        private void Enter(int layerIndex, int fullPathHash, int shortNameHash, float normalizedTime)
        {
            Sync();
            if (layerIndex < 0) layerIndex = 0;
            Layer layer;
            if (!State.layers.TryGetValue(layerIndex, out layer))
            {
                layer = new Layer();
                State.layers[layerIndex] = layer;
            }
            layer.fullPathHash = fullPathHash;
            layer.shortNameHash = shortNameHash;
            layer.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength;
            layer.known.Add(fullPathHash);
            layer.known.Add(shortNameHash);
        }

        private void Sync()
        {
            var state = State;
            float now = Time.time;
            float elapsed = now - state.lastSync;
            state.lastSync = now;
            if (elapsed > 0f && isInitialized)
                foreach (var layer in state.layers.Values) layer.time += elapsed * animatorSpeed;
        }

        private static int ShortNameHash(string stateName)
        {
            int dot = stateName.LastIndexOf('.');
            return StringToHash(dot < 0 ? stateName : stateName.Substring(dot + 1));
        }

        private static Transform FindDescendant(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                if (child.gameObject.name == name) return child;
                var found = FindDescendant(child, name);
                if (found != null) return found;
            }
            return null;
        }

        private static uint[] CrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        private sealed class Runtime
        {
            internal readonly Dictionary<int, Parameter> parameters = new Dictionary<int, Parameter>();
            internal readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
            internal float lastSync;
            internal Playable playable;

            internal Runtime(float now)
            {
                lastSync = now;
            }
        }

        private sealed class Layer
        {
            internal readonly HashSet<int> known = new HashSet<int>();
            internal int fullPathHash;
            internal int shortNameHash;
            internal float time;
        }

        private sealed class Parameter
        {
            internal readonly AnimatorControllerParameter info;
            internal float f;
            internal int i;
            internal bool b;

            internal Parameter(AnimatorControllerParameter info)
            {
                this.info = info;
                f = info.defaultFloat;
                i = info.defaultInt;
                b = info.defaultBool;
            }
        }
    }
}
