// Stand-in for Cinemachine 2's CinemachineCore: the pipeline stages, the camera-updated event and the list of live virtual cameras.
using System.Collections.Generic;

namespace Cinemachine
{
    public sealed class CinemachineCore
    {
        public enum Stage
        {
            Body,
            Aim,
            Noise,
            Finalize
        }

        /// <summary>Fired by each brain after it has placed its camera for the frame.</summary>
        public static CinemachineBrain.BrainEvent CameraUpdatedEvent = new CinemachineBrain.BrainEvent();

        /// <summary>Live virtual cameras in the order they became live.</summary>
        private static readonly List<CinemachineVirtualCameraBase> s_active = new List<CinemachineVirtualCameraBase>();

        internal static void AddActiveCamera(CinemachineVirtualCameraBase vcam)
        {
            s_active.Remove(vcam);
            s_active.Add(vcam);
        }

        internal static void RemoveActiveCamera(CinemachineVirtualCameraBase vcam)
        {
            s_active.Remove(vcam);
        }

        /// <summary>The highest priority live camera; among equals, the one that became live last.</summary>
        internal static CinemachineVirtualCameraBase TopCamera()
        {
            CinemachineVirtualCameraBase best = null;
            foreach (var vcam in s_active)
            {
                if (vcam.isActiveAndEnabled && (best == null || vcam.Priority >= best.Priority))
                    best = vcam;
            }
            return best;
        }
    }
}
