using System;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// One skip of a skip preset: skipping goes to TargetNodeID, or starts a new branch there
    /// when StartNewBranch is set.
    /// </summary>
    [Serializable]
    public struct SkipConfiguration
    {
        public SkipType SkipType;
        public int TargetNodeID;
        public bool StartNewBranch;
    }
}
