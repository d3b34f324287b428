// Stand-in for UnityEngine.ContactFilter2D: which colliders a physics query keeps, by layer mask and depth.
namespace UnityEngine
{
    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public bool useDepth;
        public LayerMask layerMask;
        public float minDepth;
        public float maxDepth;

        /// <summary>Layer bit of the collider's GameObject in the mask; depth is its transform's z.</summary>
        internal bool Keeps(Collider2D collider)
        {
            if (useLayerMask && (layerMask.value & (1 << collider.gameObject.layer)) == 0)
                return false;
            if (useDepth)
            {
                float z = collider.transform.position.z;
                if (z < minDepth || z > maxDepth)
                    return false;
            }
            return true;
        }

        /// <summary>The filter Unity's older mask-and-depth overloads build.</summary>
        internal static ContactFilter2D Legacy(int layerMask, float minDepth, float maxDepth)
        {
            return new ContactFilter2D { useLayerMask = true, layerMask = layerMask, useDepth = true, minDepth = minDepth, maxDepth = maxDepth };
        }
    }
}
