using System;
using UnityEngine;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// Where a speaker's subtitle and responses go: around an anchor in the world, with a radius
    /// for the subtitle and one for the responses, the circle's centre moved by RadiusOffset and
    /// the bubble moved by Offset. Valid only while the anchor exists.
    /// </summary>
    [Serializable]
    public class SubtitlePosition
    {
        public Transform Anchor;
        public Vector2 Offset;
        public Vector3 RadiusOffset;
        public float SubtitleRadius;
        public float ResponseRadius;

        public Vector3 position => Anchor.position;

        public bool isValid()
        {
            return Anchor != null;
        }
    }
}
