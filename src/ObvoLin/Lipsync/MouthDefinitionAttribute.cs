using System;
using UnityEngine;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// Marks an int field that holds a mouth set, an index into the mouths of
    /// LipsyncPreferences (negative: the mood's default mouth), so the editor can show the mouth
    /// names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class MouthDefinitionAttribute : PropertyAttribute
    {
    }
}
