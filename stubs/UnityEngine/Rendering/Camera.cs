// Stand-in for UnityEngine.Camera: lens settings and the world/viewport/screen conversions for orthographic and perspective views.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        /// <summary>The part of the screen the camera draws to, in pixels.</summary>
        public Rect pixelRect { get; set; } = new Rect(0f, 0f, 1920f, 1080f);

        /// <summary>Width over height of pixelRect.</summary>
        public float aspect => pixelRect.width / pixelRect.height;

        /// <summary>x and y from 0 to 1 across the view, z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = WorldToCameraSpace(position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>Pixels from the bottom-left of the screen, z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        /// <summary>A point in the camera's own axes: x right, y up, z along the view.</summary>
        internal Vector3 WorldToCameraSpace(Vector3 position)
        {
            return Quaternion.Inverse(transform.rotation) * (position - transform.position);
        }

        /// <summary>Half the height of the view at the given distance.</summary>
        private float HalfHeightAt(float depth)
        {
            if (orthographic)
                return orthographicSize;
            return depth * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
        }

        /// <summary>Whether a sphere touches the view volume between the clip planes.</summary>
        internal bool IsSphereVisible(Vector3 center, float radius)
        {
            Vector3 p = WorldToCameraSpace(center);
            if (p.z < nearClipPlane - radius || p.z > farClipPlane + radius)
                return false;
            if (orthographic)
            {
                float halfHeight = orthographicSize;
                float halfWidth = halfHeight * aspect;
                return Math.Abs(p.x) <= halfWidth + radius && Math.Abs(p.y) <= halfHeight + radius;
            }
            // The four side planes pass through the eye; a sphere is outside when it lies wholly
            // behind one of them.
            float tanY = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            float tanX = tanY * aspect;
            return SideDistance(p.x, p.z, tanX) >= -radius && SideDistance(-p.x, p.z, tanX) >= -radius
                && SideDistance(p.y, p.z, tanY) >= -radius && SideDistance(-p.y, p.z, tanY) >= -radius;
        }

        /// <summary>Signed distance from a point to the side plane a = tan * z, positive inside.</summary>
        private static float SideDistance(float a, float z, float tan)
        {
            return (tan * z - a) / (float)Math.Sqrt(1.0 + tan * tan);
        }
    }
}
