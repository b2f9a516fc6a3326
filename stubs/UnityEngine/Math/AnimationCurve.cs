// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe (Unity engine): a curve through keys, Hermite between them.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys) => _keys = keys.OrderBy(k => k.time).ToArray();

        // Clamped outside the first and last key; between keys a cubic Hermite over the keys' tangents.
        public Keyframe[] keys { get => (Keyframe[])_keys.Clone(); set => _keys = value.OrderBy(k => k.time).ToArray(); }
        public int length => _keys.Length;

        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
            {
                return 0f;
            }

            // Outside the keys the curve always clamps here, while Unity's curve follows its
            // preWrapMode and postWrapMode, which can also loop or ping-pong.
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }

            for (int i = 1; i < _keys.Length; i++)
            {
                Keyframe k0 = _keys[i - 1], k1 = _keys[i];
                if (time > k1.time)
                {
                    continue;
                }

                float dt = k1.time - k0.time;
                if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                {
                    return dt <= 0f ? k1.value : k0.value;
                }

                float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                    + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
            }

            return _keys[_keys.Length - 1].value;
        }
    }
}
