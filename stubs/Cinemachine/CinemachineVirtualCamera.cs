// Stand-in for Cinemachine 2's CinemachineVirtualCamera with no body or aim: its pose is its own transform, Follow is held for callers.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_Follow;

        public override Transform Follow
        {
            get => m_Follow;
            set => m_Follow = value;
        }

        protected override CameraState CalculateNewState(float deltaTime)
        {
            return new CameraState { RawPosition = transform.position, RawOrientation = transform.rotation };
        }
    }
}
