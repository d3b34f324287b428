using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;

namespace ObvoLin.Splines
{
    /// <summary>
    /// A path: a spline in this object's space, with a width and a colour along it and named points
    /// on it. Positions along the path are given either as normalized t (0 at the start, 1 at the
    /// end, by arc length) or as a world distance from the start.
    /// </summary>
    public class PPSplineContainer : SplineContainer
    {
        [Serializable]
        public struct ColorKey
        {
            [Range(0, 1)]
            public float Time;
            public Color Color;
        }

        /// <summary>
        /// Width multiplier over normalized t.
        /// </summary>
        [SerializeField]
        private AnimationCurve _width = AnimationCurve.Constant(0f, 1f, 1f);
        /// <summary>
        /// Colour keys over normalized t, in increasing Time.
        /// </summary>
        [SerializeField]
        private List<ColorKey> _colors = new List<ColorKey>();
        [SerializeField]
        private NamedPointsData _namedPoints = new NamedPointsData();

        public Spline spline => Spline;
        public NamedPointsData namedPointsData => _namedPoints;

        /// <summary>
        /// World position at normalized t.
        /// </summary>
        public Vector3 Evaluate(float t)
        {
            return EvaluatePosition(t);
        }

        /// <summary>
        /// World position at a world distance from the start; distances past either end give the
        /// end point on an open spline.
        /// </summary>
        public Vector3 EvaluateAtDistance(float d)
        {
            return Evaluate(d / CalculateLength());
        }

        /// <summary>
        /// World distance from the start to normalized t.
        /// </summary>
        public float GetDistanceAlongPath(float normalized)
        {
            return normalized * CalculateLength();
        }

        public float EvaluateWidth(float t)
        {
            return _width.Evaluate(t);
        }

        /// <summary>
        /// Blends linearly between the keys around t and holds the end keys' colours past them.
        /// White when there are no keys.
        /// </summary>
        public Color EvaluateColor(float t)
        {
            if (_colors.Count == 0)
                return Color.white;
            if (t <= _colors[0].Time)
                return _colors[0].Color;
            for (int i = 1; i < _colors.Count; i++)
            {
                if (t <= _colors[i].Time)
                {
                    ColorKey a = _colors[i - 1];
                    ColorKey b = _colors[i];
                    return Color.Lerp(a.Color, b.Color, (t - a.Time) / (b.Time - a.Time));
                }
            }
            return _colors[_colors.Count - 1].Color;
        }
    }
}
