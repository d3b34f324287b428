// Stand-in for UnityEngine.Gradient (with GradientColorKey, GradientAlphaKey): color and alpha keys blended linearly over time.
using System;

namespace UnityEngine
{
    [Serializable]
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

    [Serializable]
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
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>Replaces the keys (a new gradient is white and opaque over its whole range).</summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (GradientColorKey[])colorKeys.Clone();
            m_AlphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>
        /// The color at a time: rgb blended linearly between the two color keys around it and alpha between the
        /// two alpha keys around it; before the first key or after the last one, that key's value.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                float t = Between(m_ColorKeys, k => k.time, time, out GradientColorKey k0, out GradientColorKey k1);
                c = Color.Lerp(k0.color, k1.color, t);
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                float t = Between(m_AlphaKeys, k => k.time, time, out GradientAlphaKey k0, out GradientAlphaKey k1);
                alpha = Mathf.Lerp(k0.alpha, k1.alpha, t);
            }
            c.a = alpha;
            return c;
        }

        /// <summary>The keys around the time (the first or last key twice outside them) and how far the time is from k0 to k1.</summary>
        private static float Between<TKey>(TKey[] keys, Func<TKey, float> timeOf, float time, out TKey k0, out TKey k1)
        {
            int n = keys.Length;
            int i = 0;
            while (i < n - 1 && time > timeOf(keys[i + 1]))
            {
                i++;
            }
            k0 = keys[i];
            k1 = keys[Math.Min(i + 1, n - 1)];
            float t0 = timeOf(k0);
            float t1 = timeOf(k1);
            return t1 > t0 ? Mathf.Clamp01((time - t0) / (t1 - t0)) : (time <= t0 ? 0f : 1f);
        }
    }
}
