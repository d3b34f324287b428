using System;
using System.Collections.Generic;
using ObvoLin.Animation;
using ObvoLin.Lipsync;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Saved state of one DialogActor: its ID (I), the animation tree layers (T), the worn
    /// clothing (C), the face (L) and the inventory (V).
    /// </summary>
    [Serializable]
    public class ActorSaveData
    {
        public int I;
        public List<AnimationTreeSaveData> T = new List<AnimationTreeSaveData>();
        public List<ClothingSlotSaveData> C = new List<ClothingSlotSaveData>();
        public LipsyncSaveData L = LipsyncSaveData.defaultData;
        public Inventory.InventorySaveData V = Inventory.InventorySaveData.defaultData;
    }
}
