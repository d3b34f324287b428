using System;
using UnityEngine;

namespace ObvoLin.Lipsync
{
    /// <summary>
    /// Marks an int field that holds a mood, an index into the moods of LipsyncPreferences, so
    /// the editor can show the mood names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class MoodDefinitionAttribute : PropertyAttribute
    {
    }
}
