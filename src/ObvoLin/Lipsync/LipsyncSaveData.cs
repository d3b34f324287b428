using System;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// Saved face of one actor: current expression (CL), lip shape (L), blink blocking (BB) and
    /// the primary, secondary and dart look slots.
    /// </summary>
    [Serializable]
    public struct LipsyncSaveData
    {
        public int CL;
        public byte L;
        public bool BB;
        public LookSaveData LP;
        public LookSaveData LS;
        public LookSaveData LD;

        /// <summary>
        /// The first expression, the default mouth and no look targets.
        /// </summary>
        public static LipsyncSaveData defaultData => new LipsyncSaveData
        {
            CL = 0,
            L = (byte)LipsyncLookupTable.Lips.M,
            BB = false,
            LP = LookSaveData.defaultData,
            LS = LookSaveData.defaultData,
            LD = LookSaveData.defaultData
        };
    }
}
