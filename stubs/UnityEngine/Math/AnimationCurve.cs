// Stand-in for the Unity engine: UnityEngine.AnimationCurve (cubic Hermite between keys, clamped at the ends).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
        }

        public Keyframe[] keys
        {
            get { return keyList.ToArray(); }
            set
            {
                keyList.Clear();
                if (value != null)
                    keyList.AddRange(value);
                keyList.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return keyList.Count; } }

        public Keyframe this[int index] { get { return keyList[index]; } }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        public int AddKey(Keyframe key)
        {
            int index = keyList.FindIndex(k => k.time >= key.time);
            if (index >= 0 && keyList[index].time == key.time)
                return -1;
            if (index < 0)
                index = keyList.Count;
            keyList.Insert(index, key);
            return index;
        }

        public float Evaluate(float time)
        {
            if (keyList.Count == 0)
                return 0f;
            Keyframe first = keyList[0];
            Keyframe last = keyList[keyList.Count - 1];
            if (time <= first.time)
                return first.value;
            if (time >= last.time)
                return last.value;
            int i = 1;
            while (keyList[i].time < time)
                i++;
            Keyframe k0 = keyList[i - 1];
            Keyframe k1 = keyList[i];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent) || dt <= 0f)
                return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
