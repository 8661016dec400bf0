// Stand-in for Unity's UnityEngine.AnimationCurve, Keyframe and WeightedMode: not the engine; only the members this project calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WeightedMode
    {
        None = 0,
        In = 1,
        Out = 2,
        Both = 3,
    }

    public partial struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public float inWeight;
        public float outWeight;
        public WeightedMode weightedMode;

        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
            this.inWeight = inWeight;
            this.outWeight = outWeight;
            weightedMode = WeightedMode.None;
        }
    }

    public partial class AnimationCurve
    {
        readonly List<Keyframe> keyList = new();

        // A copy, as in Unity.
        public Keyframe[] keys => keyList.ToArray();

        // Keeps keys sorted by time; a key at an existing time is refused with -1.
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < keyList.Count && keyList[i].time < key.time)
                i++;
            if (i < keyList.Count && keyList[i].time == key.time)
                return -1;
            keyList.Insert(i, key);
            return i;
        }

        // Cubic Hermite between neighbouring keys with their tangents; held flat outside the keys.
        // Weights are not applied.
        public float Evaluate(float time)
        {
            if (keyList.Count == 0)
                return 0;
            if (time <= keyList[0].time)
                return keyList[0].value;
            int i = 1;
            while (i < keyList.Count && keyList[i].time < time)
                i++;
            if (i == keyList.Count)
                return keyList[i - 1].value;
            Keyframe k0 = keyList[i - 1], k1 = keyList[i];
            // An infinite tangent makes a step.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;
            float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent
                + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }
}
