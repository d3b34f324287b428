/*
 * Serializable settings for one named dialog camera angle: an ease mode, a duration kept at zero
 * or above, and a flag paired with a GameCamera state.
 */
using ObvoLin.DialogSystem;
using ObvoLin.Easing;
using System;
using UnityEngine;

namespace MelvaTor
{
    [Serializable]
    public struct CameraDialogAngleData
    {
        public string AngleName;

        public EaseMode Mode;
        [Min(0f)]
        public float Duration;

        public bool SetStateOnComplete;
        public GameCamera.CameraState State;
    }
}
