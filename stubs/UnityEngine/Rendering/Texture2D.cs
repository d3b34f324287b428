// Stand-in for UnityEngine.Texture2D: a CPU pixel buffer with SetPixel/GetPixel and Apply's readability rule.
using System;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private readonly Color[] m_pixels;
        private bool m_readable = true;

        /// <summary>
        /// Unity uses format to pick the texture's pixel format and flags for options such as a mip
        /// chain; this stub ignores both and keeps one Color per pixel.
        /// </summary>
        public Texture2D(int width, int height, DefaultFormat format, TextureCreationFlags flags)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        /// <summary>Coordinates outside the texture are ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (!m_readable)
                throw new InvalidOperationException("Texture '" + name + "' is not readable.");
            if (x < 0 || y < 0 || x >= width || y >= height)
                return;
            m_pixels[y * width + x] = color;
        }

        /// <summary>Coordinates outside the texture are wrapped by wrapMode, as in Unity.</summary>
        public Color GetPixel(int x, int y)
        {
            if (!m_readable)
                throw new InvalidOperationException("Texture '" + name + "' is not readable.");
            return m_pixels[Wrap(y, height) * width + Wrap(x, width)];
        }

        /// <summary>Uploads nothing; makeNoLongerReadable drops CPU access as in Unity.</summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            if (makeNoLongerReadable)
                m_readable = false;
        }

        private int Wrap(int v, int size)
        {
            switch (wrapMode)
            {
                case TextureWrapMode.Repeat:
                    return ((v % size) + size) % size;
                case TextureWrapMode.Mirror:
                {
                    int period = size * 2;
                    int m = ((v % period) + period) % period;
                    return m < size ? m : period - 1 - m;
                }
                case TextureWrapMode.MirrorOnce:
                {
                    int a = v < 0 ? -v - 1 : v;
                    return Math.Min(a, size - 1);
                }
                default:
                    return Math.Clamp(v, 0, size - 1);
            }
        }
    }
}
