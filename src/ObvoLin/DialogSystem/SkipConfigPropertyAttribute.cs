using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Marks an int field that holds a skip preset ID, so the editor shows the conversation's skip
    /// presets; dataField names the field holding the conversation, empty for the owning one.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class SkipConfigPropertyAttribute : PropertyAttribute
    {
        public string dataField = "";

        public SkipConfigPropertyAttribute(string dataField = "")
        {
            this.dataField = dataField;
        }
    }
}
