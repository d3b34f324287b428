using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Marks an int field that holds a clothing slot ID, so the editor shows the database's slot
    /// names.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class ClothingSlotAttribute : PropertyAttribute
    {
    }
}
