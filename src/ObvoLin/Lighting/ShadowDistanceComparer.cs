/*
 * Sorts shadows nearest first from CamPos, which must be set before each sort.
 */
namespace ObvoLin.Lighting
{
    using System.Collections.Generic;
    using UnityEngine;

    public class ShadowDistanceComparer : IComparer<Shadow>
    {
        public Vector3 CamPos;

        public int Compare(Shadow x, Shadow y)
        {
            // Squared distances give the same order without a square root.
            float dx = (x.transform.position - CamPos).sqrMagnitude;
            return dx.CompareTo((y.transform.position - CamPos).sqrMagnitude);
        }
    }
}
