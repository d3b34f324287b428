// Stand-in for UnityEngine.CullingGroup: each frame tests its bounding spheres against the target camera's view and reports the ones whose visibility changed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private static readonly List<CullingGroup> s_live = new List<CullingGroup>();

        private BoundingSphere[] m_spheres;
        private int m_count;
        private bool[] m_visible = new bool[0];

        static CullingGroup()
        {
            Host.AddFrameCallback(UpdateAll);
        }

        public CullingGroup()
        {
            s_live.Add(this);
        }

        public Camera targetCamera { get; set; }
        public StateChanged onStateChanged { get; set; }

        /// <summary>The array is kept by reference, so later writes to it are seen on the next frame.</summary>
        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            m_spheres = array;
            m_count = array == null ? 0 : array.Length;
            m_visible = new bool[m_count];
        }

        /// <summary>Only the first count spheres are tested; spheres past it start invisible again when counted later.</summary>
        public void SetBoundingSphereCount(int count)
        {
            if (m_spheres == null || count < 0 || count > m_spheres.Length)
                throw new ArgumentOutOfRangeException(nameof(count));
            for (int i = count; i < m_count; i++)
                m_visible[i] = false;
            m_count = count;
        }

        public void Dispose()
        {
            s_live.Remove(this);
            m_spheres = null;
            m_count = 0;
            onStateChanged = null;
            targetCamera = null;
        }

        private static void UpdateAll(float deltaTime)
        {
            foreach (var g in s_live.ToArray())
                g.Cull();
        }

        /// <summary>
        /// Spheres are tested only while the target camera is live (it would not render otherwise).
        /// No bounding distances are set by the callers, so every sphere stays in distance band 0.
        /// </summary>
        private void Cull()
        {
            Camera cam = targetCamera;
            if (m_spheres == null || cam == null || !cam.isActiveAndEnabled)
                return;
            for (int i = 0; i < m_count; i++)
            {
                bool visible = cam.IsSphereVisible(m_spheres[i].position, m_spheres[i].radius);
                bool was = m_visible[i];
                if (visible == was)
                    continue;
                m_visible[i] = visible;
                onStateChanged?.Invoke(new CullingGroupEvent(i, visible, was, 0));
                if (m_spheres == null)
                    return;
            }
        }
    }
}
