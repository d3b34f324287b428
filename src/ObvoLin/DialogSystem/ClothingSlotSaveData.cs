namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Saved state of one gear slot: its slot type and the clothing ID worn there (-1 for none).
    /// </summary>
    [System.Serializable]
    public class ClothingSlotSaveData
    {
        public int SlotType;
        public int ItemID;
    }
}
