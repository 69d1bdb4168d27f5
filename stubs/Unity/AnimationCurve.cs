// Stand-in for Unity (UnityEngine): AnimationCurve and Keyframe. Written for this project; not Unity's code.
using System;
using System.Linq;
using System.Globalization;

namespace UnityEngine
{
    public struct Keyframe
    {
        internal float time;
        internal float value;
        internal float inTangent;
        internal float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "Keyframe({0}, {1})", time, value);
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Keys;

        // Unity's serializer creates empty curves with this one.
        public AnimationCurve()
        {
            m_Keys = Array.Empty<Keyframe>();
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            // Kept in time order (a stable sort, so keys given in order stay in order).
            m_Keys = (keys ?? Array.Empty<Keyframe>()).OrderBy(k => k.time).ToArray();
        }

        // Held at the first/last key's value outside the keys; cubic Hermite between neighbours.
        public float Evaluate(float time)
        {
            Keyframe[] keys = m_Keys ?? Array.Empty<Keyframe>();
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            int last = keys.Length - 1;
            if (time >= keys[last].time) return keys[last].value;

            int i1 = 1;
            while (keys[i1].time < time) i1++;
            Keyframe k0 = keys[i1 - 1], k1 = keys[i1];

            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            // An infinite tangent makes a step: the value holds until the next key.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
