// Stand-in for FMOD for Unity's RuntimeUtils: Unity positions, transforms and bodies to FMOD vectors and 3D attributes.
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeUtils
    {
        public static FMOD.VECTOR ToFMODVector(this Vector3 vec)
        {
            FMOD.VECTOR v;
            v.x = vec.x;
            v.y = vec.y;
            v.z = vec.z;
            return v;
        }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
        {
            FMOD.ATTRIBUTES_3D a = new FMOD.ATTRIBUTES_3D();
            a.forward = Vector3.forward.ToFMODVector();
            a.up = Vector3.up.ToFMODVector();
            a.position = pos.ToFMODVector();
            return a;
        }

        /// <summary>The 2D body's velocity goes in with z = 0.</summary>
        public static FMOD.ATTRIBUTES_3D To3DAttributes(Transform transform, Rigidbody2D rigidbody)
        {
            FMOD.ATTRIBUTES_3D a = FromTransform(transform);
            if (rigidbody)
                a.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, 0f).ToFMODVector();
            return a;
        }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody2D rigidbody)
        {
            return To3DAttributes(go.transform, rigidbody);
        }

        /// <summary>Loads FMOD's libraries in order; here that is starting the studio and core systems.</summary>
        public static void EnforceLibraryOrder()
        {
            RuntimeManager.StudioSystem.isValid();
        }

        internal static FMOD.ATTRIBUTES_3D To3DAttributes(Transform transform, Rigidbody rigidbody)
        {
            FMOD.ATTRIBUTES_3D a = FromTransform(transform);
            if (rigidbody)
                a.velocity = rigidbody.velocity.ToFMODVector();
            return a;
        }

        private static FMOD.ATTRIBUTES_3D FromTransform(Transform transform)
        {
            FMOD.ATTRIBUTES_3D a = new FMOD.ATTRIBUTES_3D();
            a.forward = transform.forward.ToFMODVector();
            a.up = transform.up.ToFMODVector();
            a.position = transform.position.ToFMODVector();
            return a;
        }
    }
}
