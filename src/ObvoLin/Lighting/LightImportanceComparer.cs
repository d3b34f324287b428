/*
 * Sorts important lights before unimportant ones and treats lights of equal importance as equal.
 */
namespace ObvoLin.Lighting
{
    using System.Collections.Generic;

    public class LightImportanceComparer : IComparer<Light_PP>
    {
        public int Compare(Light_PP x, Light_PP y)
        {
            return y.Important.CompareTo(x.Important);
        }
    }
}
