using Cinemachine;
using MelvaTor.Rendering;
using UnityEngine;
using UnityEngine.Events;

namespace MelvaTor
{
    [ExecuteAlways]
    public class DepthOfFieldExtension : CinemachineExtension
    {
        public float Near = 5;
        public float Far = 100;

        private static float defaultNear = 75f;
        private static float defaultFar = 250f;

        /// <summary>
        /// Each vcam contributes itself as a blendable at Finalize with weight 1, and Cinemachine
        /// scales that weight by the camera's share of any blend.
        /// </summary>
        protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (stage != CinemachineCore.Stage.Finalize) return;
            state.AddCustomBlendable(new CameraState.CustomBlendable(this, 1f));
        }

        /// <summary>
        /// This is a callback to the brain because CinemachineExtensions only detect active cameras; thus, we would get an uneven blending.
        /// This... should fix it.
        /// </summary>
        private static void StaticBlendingHandler(CinemachineBrain brain)
        {
            var state = brain.CurrentCameraState;
            var count = state.NumCustomBlendables;
            var near = 0.0f;
            var far = 0.0f;
            var remainingWeight = 1f;
            for (var i = 0; i < count; ++i)
            {
                var blendable = state.GetCustomBlendable(i);
                var extension = blendable.m_Custom as DepthOfFieldExtension;
                if (extension == null)
                    continue;
                near += extension.Near * blendable.m_Weight;
                far += extension.Far * blendable.m_Weight;
                remainingWeight -= blendable.m_Weight;
            }
            // remainingWeight is the weight left over after all extensions; with no extension
            // present it stays 1 and the defaults apply fully.
            near += defaultNear * remainingWeight;
            far += defaultFar * remainingWeight;
            DepthOfFieldFeature.nearValue = near;
            DepthOfFieldFeature.farValue = far;
        }

        [RuntimeInitializeOnLoadMethod]
        private static void InitializeModule()
        {
            // Removing before adding keeps the handler registered once even if this runs again.
            CinemachineCore.CameraUpdatedEvent.RemoveListener(StaticBlendingHandler);
            CinemachineCore.CameraUpdatedEvent.AddListener(StaticBlendingHandler);
        }
    }
}
