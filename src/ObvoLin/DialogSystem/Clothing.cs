using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// A wearable piece, worn in one gear slot (a slot ID from ItemDatabase.ClothingSlots). Animation
    /// mappings find its skin by ItemID.
    /// </summary>
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Clothing")]
    public class Clothing : ScriptableObject
    {
        [HideInInspector]
        [SerializeField]
        private int m_itemID = 0;
        [SerializeField, ClothingSlotAttribute] private int _slot = 0;

        public int ItemID
        {
            get { return m_itemID; }
        }

        public int slot
        {
            get { return _slot; }
        }
    }
}
