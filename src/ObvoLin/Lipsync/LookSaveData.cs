using System;
using UnityEngine;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// One saved look slot: whether it is valid, and its target as an actor ID (A), another
    /// target's ID (O) or a direction (D). An ID of -1 means none.
    /// </summary>
    [Serializable]
    public struct LookSaveData
    {
        public bool V;
        public int A;
        public int O;
        public Vector2 D;

        /// <summary>
        /// A slot with no look target.
        /// </summary>
        public static LookSaveData defaultData => new LookSaveData
        {
            V = false,
            A = -1,
            O = -1,
            D = Vector2.zero
        };
    }
}
