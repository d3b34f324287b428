using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Splines
{
    /// <summary>
    /// Named places on a path, each at a normalized position (0 at the start, 1 at the end).
    /// </summary>
    [Serializable]
    public class NamedPointsData
    {
        [Serializable]
        public struct NamedPoint
        {
            public string Name;
            [Range(0, 1)]
            public float Position;
        }

        [SerializeField]
        private List<NamedPoint> _points = new List<NamedPoint>();

        /// <summary>
        /// Normalized position of the first point with that name, or -1 when there is none.
        /// </summary>
        public float GetNormalizedPercentage(string pointName, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            for (int i = 0; i < _points.Count; i++)
            {
                if (string.Equals(_points[i].Name, pointName, comparison))
                    return _points[i].Position;
            }
            return -1f;
        }
    }
}
