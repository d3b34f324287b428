/*
 * Extension helpers that turn a scaler's transform, or a bare position, into FMOD 3D attributes.
 * The z position is pushed by the configured ZScaleDistance times a scale.
 */
using UnityEngine;

namespace ObvoLin.Audio
{
    public static class FMODManagerUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(this IAudioTransformScaler transform)
        {
            FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
            attributes.forward = FMODUnity.RuntimeUtils.ToFMODVector(transform.transform.forward);
            attributes.up = FMODUnity.RuntimeUtils.ToFMODVector(transform.transform.up);
            attributes.position = ToFMODVector(transform.transform.position, transform.scale);
            return attributes;
        }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 pos, float scale)
        {
            FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
            // A bare position gets world forward and up as its orientation.
            attributes.forward = FMODUnity.RuntimeUtils.ToFMODVector(Vector3.forward);
            attributes.up = FMODUnity.RuntimeUtils.ToFMODVector(Vector3.up);
            attributes.position = ToFMODVector(pos, scale);
            return attributes;
        }

        public static FMOD.VECTOR ToFMODVector(this Vector3 vec, float s)
        {
            FMOD.VECTOR result;
            result.x = vec.x;
            result.y = vec.y;
            // Example: ZScaleDistance 10, scale 0.5 and z 2 give z 7; a scale of 0 leaves z
            // unchanged. AudioManagerInternal.settings is read on every call.
            result.z = vec.z + AudioManagerInternal.settings.ZScaleDistance * s;
            return result;
        }
    }
}
