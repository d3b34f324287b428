namespace ObvoLin.Lighting
{
    using System.Collections.Generic;
    using UnityEngine;

    public class LightDistanceComparer : IComparer<Light_PP>
    {
        public Vector3 CamPos;

        public int Compare(Light_PP x, Light_PP y)
        {
            // Lights whose importance differs sort important first, so distance only orders lights
            // that share the same importance.
            if (x.Important != y.Important) return y.Important.CompareTo(x.Important);
            // Squared distance keeps the same order as true distance without a square root; nearer
            // lights sort first.
            float dx = (x.transform.position - CamPos).sqrMagnitude;
            return dx.CompareTo((y.transform.position - CamPos).sqrMagnitude);
        }
    }
}
