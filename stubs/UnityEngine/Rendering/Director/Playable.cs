// Stand-in for the Unity engine: a node of the experimental playable graph. Inputs, weights, play state and
// local time are kept; an Animator playing the graph prepares it on Animator.Update. Nothing is animated.
using System.Collections.Generic;

namespace UnityEngine.Experimental.Director
{
    public class Playable
    {
        private readonly List<Playable> inputs = new List<Playable>();
        private readonly List<float> weights = new List<float>();

        public static Playable Null { get { return null; } }

        public PlayState state { get; set; } = PlayState.Playing;

        public double time { get; set; }

        public static T Create<T>() where T : CustomAnimationPlayable, new()
        {
            return new T();
        }

        public static bool Connect(Playable source, Playable target)
        {
            return Connect(source, target, -1, -1);
        }

        public static bool Connect(Playable source, Playable target, int sourceOutputPort, int targetInputPort)
        {
            if (target == null) return false;
            if (targetInputPort < 0)
            {
                target.AddInput(source);
                return true;
            }
            while (target.inputs.Count <= targetInputPort) target.AddInput(null);
            target.inputs[targetInputPort] = source;
            return true;
        }

        public static void Disconnect(Playable target, int inputPort)
        {
            if (target != null && inputPort >= 0 && inputPort < target.inputs.Count) target.inputs[inputPort] = null;
        }

        public Playable GetInput(int inputPort)
        {
            return inputPort >= 0 && inputPort < inputs.Count ? inputs[inputPort] : null;
        }

        public bool SetInputWeight(int inputIndex, float weight)
        {
            if (inputIndex < 0 || inputIndex >= weights.Count) return false;
            weights[inputIndex] = weight;
            return true;
        }

        public int AddInput(Playable input)
        {
            inputs.Add(input);
            weights.Add(0f);
            return inputs.Count - 1;
        }

        public bool RemoveInput(int index)
        {
            if (index < 0 || index >= inputs.Count) return false;
            inputs.RemoveAt(index);
            weights.RemoveAt(index);
            return true;
        }

        public bool RemoveAllInputs()
        {
            inputs.Clear();
            weights.Clear();
            return true;
        }

        internal void PrepareGraph(FrameData info)
        {
            if (state == PlayState.Playing) time += info.deltaTime;
            OnPrepareFrame(info);
            foreach (var input in inputs.ToArray())
                if (input != null) input.PrepareGraph(info);
        }

        internal virtual void OnPrepareFrame(FrameData info)
        {
        }
    }
}
