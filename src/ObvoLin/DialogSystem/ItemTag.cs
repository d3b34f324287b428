/*
 * An empty asset type whose instances act as item tags; InventoryItem.HasTag checks list
 * membership.
 */
using UnityEngine;

namespace ObvoLin.DialogSystem
{
    [CreateAssetMenu(menuName = "ObvoLin/DialogSystem/Item Tag")]
    public class ItemTag : ScriptableObject
    {
    }

}
