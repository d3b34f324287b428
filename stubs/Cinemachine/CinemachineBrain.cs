// Stand-in for Cinemachine 2's CinemachineBrain: each LateUpdate makes the top live virtual camera current, blends from the last one, places this camera and fires CameraUpdatedEvent.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        [Serializable]
        public class BrainEvent : UnityEvent<CinemachineBrain>
        {
        }

        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        private CinemachineVirtualCameraBase m_active;
        private CinemachineVirtualCameraBase m_blendFrom;
        private CameraState m_blendFromState;
        private CinemachineBlendDefinition m_blend;
        private float m_blendElapsed;
        private bool m_blending;

        public CinemachineVirtualCameraBase ActiveVirtualCamera => m_active;
        public bool IsBlending => m_blending;
        public CameraState CurrentCameraState { get; private set; }

        private void LateUpdate()
        {
            float dt = Time.deltaTime;
            CinemachineVirtualCameraBase top = CinemachineCore.TopCamera();
            if (top != m_active)
            {
                bool hadCamera = m_active != null;
                // A switch during a blend starts from the blended pose; otherwise the outgoing
                // camera keeps updating while it is still live.
                m_blendFrom = m_blending ? null : m_active;
                m_blendFromState = CurrentCameraState;
                // This stub always uses m_DefaultBlend; Cinemachine's brain first looks for a
                // custom blend for the pair of cameras.
                m_blend = m_DefaultBlend;
                m_blendElapsed = 0f;
                m_blending = hadCamera && top != null && m_blend.m_Style != CinemachineBlendDefinition.Style.Cut && m_blend.m_Time > 0f;
                m_active = top;
            }
            if (m_active == null)
                return;

            m_active.UpdateCameraState(dt);
            CameraState state = m_active.State;
            if (m_blending)
            {
                m_blendElapsed += dt;
                if (m_blendElapsed >= m_blend.m_Time)
                {
                    m_blending = false;
                    m_blendFrom = null;
                }
                else
                {
                    if (m_blendFrom != null && m_blendFrom.isActiveAndEnabled)
                    {
                        m_blendFrom.UpdateCameraState(dt);
                        m_blendFromState = m_blendFrom.State;
                    }
                    state = CameraState.Lerp(m_blendFromState, state, m_blend.Evaluate(m_blendElapsed / m_blend.m_Time));
                }
            }
            CurrentCameraState = state;
            // This stub sets only the transform; Cinemachine's brain also copies the state's lens
            // to the Unity Camera.
            transform.position = state.FinalPosition;
            transform.rotation = state.FinalOrientation;
            CinemachineCore.CameraUpdatedEvent.Invoke(this);
        }
    }
}
