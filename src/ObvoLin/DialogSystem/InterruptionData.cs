using System;
using UnityEngine;
namespace ObvoLin.DialogSystem
{
    [Serializable]
    public struct InterruptionData
    {
        /// <summary>
        /// Interruption stays off unless enabled is passed as true, so a default-built value never
        /// interrupts.
        /// </summary>
        public InterruptionData(int e, bool m, bool w = true, bool enabled = false)
        {
            Enabled = enabled;
            Entry = e;
            MainBranch = m;
            WaitForInterruption = w;
        }
        public bool Enabled;
        public int Entry;
        public bool MainBranch;
        public bool WaitForInterruption;
    }
}
