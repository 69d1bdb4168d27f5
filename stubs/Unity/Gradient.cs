// Stand-in for Unity (UnityEngine): Gradient, GradientColorKey and GradientAlphaKey. Written for this project; not Unity's code.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        // A new gradient is opaque white, as Unity's.
        [SerializeField] private GradientColorKey[] m_ColorKeys =
            { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys =
            { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        // Stores time-ordered copies (a stable sort, so keys at equal times keep their order).
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (colorKeys ?? Array.Empty<GradientColorKey>()).OrderBy(k => k.time).ToArray();
            m_AlphaKeys = (alphaKeys ?? Array.Empty<GradientAlphaKey>()).OrderBy(k => k.time).ToArray();
        }

        // Helpers for the rest of the stand-in (copies, as Unity's getters give).
        internal GradientColorKey[] colorKeys => (GradientColorKey[])m_ColorKeys.Clone();
        internal GradientAlphaKey[] alphaKeys => (GradientAlphaKey[])m_AlphaKeys.Clone();

        // Colour from the colour keys and alpha from the alpha keys, each linear between the keys
        // around time and held at the first/last key outside them. No keys: white / alpha 1.
        internal Color Evaluate(float time)
        {
            GradientColorKey[] ck = m_ColorKeys;
            GradientAlphaKey[] ak = m_AlphaKeys;
            Color c = Color.white;
            if (ck.Length > 0)
            {
                Locate(Array.ConvertAll(ck, k => k.time), time, out int i0, out int i1, out float t);
                c = Color.Lerp(ck[i0].color, ck[i1].color, t);
            }
            float a = 1f;
            if (ak.Length > 0)
            {
                Locate(Array.ConvertAll(ak, k => k.time), time, out int i0, out int i1, out float t);
                a = Mathf.Lerp(ak[i0].alpha, ak[i1].alpha, t);
            }
            return new Color(c.r, c.g, c.b, a);
        }

        // Finds the keys around time in sorted times and the blend factor between them.
        private static void Locate(float[] times, float time, out int i0, out int i1, out float t)
        {
            int last = times.Length - 1;
            if (time <= times[0]) { i0 = i1 = 0; t = 0f; return; }
            if (time >= times[last]) { i0 = i1 = last; t = 0f; return; }
            i1 = 1;
            while (times[i1] < time) i1++;
            i0 = i1 - 1;
            float span = times[i1] - times[i0];
            t = span > 0f ? (time - times[i0]) / span : 1f;
        }
    }
}
