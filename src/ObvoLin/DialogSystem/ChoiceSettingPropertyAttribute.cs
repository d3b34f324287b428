using UnityEngine;

namespace ObvoLin.DialogSystem
{
    /// <summary>
    /// Marks an int field that holds a choice setting preset ID, so the editor shows the
    /// conversation's choice presets; dataField names the field holding the conversation, empty for
    /// the owning one.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class ChoiceSettingPropertyAttribute : PropertyAttribute
    {
        public string dataField = "";

        public ChoiceSettingPropertyAttribute(string dataField = "")
        {
            this.dataField = dataField;
        }
    }
}
