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
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n - 1 && time > m_ColorKeys[i + 1].time)
                {
                    i++;
                }
                GradientColorKey k0 = m_ColorKeys[i];
                GradientColorKey k1 = m_ColorKeys[Math.Min(i + 1, n - 1)];
                c = Color.Lerp(k0.color, k1.color, Blend(k0.time, k1.time, time));
            }
            float alpha = 1f;
            int m = m_AlphaKeys.Length;
            if (m > 0)
            {
                int i = 0;
                while (i < m - 1 && time > m_AlphaKeys[i + 1].time)
                {
                    i++;
                }
                GradientAlphaKey k0 = m_AlphaKeys[i];
                GradientAlphaKey k1 = m_AlphaKeys[Math.Min(i + 1, m - 1)];
                alpha = Mathf.Lerp(k0.alpha, k1.alpha, Blend(k0.time, k1.time, time));
            }
            c.a = alpha;
            return c;
        }

        private static float Blend(float t0, float t1, float time)
        {
            return t1 > t0 ? Mathf.Clamp01((time - t0) / (t1 - t0)) : (time <= t0 ? 0f : 1f);
        }
    }
}
