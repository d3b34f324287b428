using System;
using UnityEngine;

namespace ObvoLin
{
    /// <summary>
    /// Marks a string field that holds a sorting layer name, so the editor can offer the
    /// project's sorting layers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class SortingLayerAttribute : PropertyAttribute
    {
    }
}
