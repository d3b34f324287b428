// Stand-in for Cinemachine 2's CinemachineConfiner2D: keeps the camera position inside its bounding shape's bounds.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineConfiner2D : CinemachineExtension
    {
        public Collider2D m_BoundingShape2D;

        /// <summary>After the body stage, moves the position by the least amount that puts it inside the shape's box.</summary>
        protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (stage != CinemachineCore.Stage.Body || m_BoundingShape2D == null)
                return;
            Bounds b = m_BoundingShape2D.bounds;
            Vector3 p = state.FinalPosition;
            var confined = new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), p.z);
            state.PositionCorrection += confined - p;
        }
    }
}
