// Stand-in for Cinemachine 2's CinemachineVirtualCameraBase: priority, follow target, live registration and the state pipeline with its extensions.
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int m_Priority = 10;

        public int Priority
        {
            get => m_Priority;
            set => m_Priority = value;
        }

        public abstract Transform Follow { get; set; }

        /// <summary>False until the camera has computed a state, and whenever a caller drops its history.</summary>
        public bool PreviousStateIsValid { get; set; }

        public CameraState State { get; private set; }

        /// <summary>The pose before extensions: what the camera's body and aim produce.</summary>
        protected abstract CameraState CalculateNewState(float deltaTime);

        protected virtual void OnEnable()
        {
            CinemachineCore.AddActiveCamera(this);
        }

        protected virtual void OnDisable()
        {
            CinemachineCore.RemoveActiveCamera(this);
        }

        /// <summary>Computes the state, running the enabled extensions on this GameObject after each stage.</summary>
        internal void UpdateCameraState(float deltaTime)
        {
            CameraState state = CalculateNewState(deltaTime);
            var extensions = GetComponents<CinemachineExtension>();
            for (var stage = CinemachineCore.Stage.Body; stage <= CinemachineCore.Stage.Finalize; stage++)
            {
                foreach (var e in extensions)
                {
                    if (e.enabled)
                        e.InvokePostPipelineStageCallback(this, stage, ref state, deltaTime);
                }
            }
            State = state;
            PreviousStateIsValid = true;
        }
    }
}
